/*
 * Builds a uniform 3D grid of cells over the level. Each cell lists the standables whose bounding
 * boxes touch it, and the grid serves per-frame player collision events plus ray and point
 * queries. Register sorts objects into players and standables. LoadCollisionCells then sizes the
 * grid from maxx, maxy and maxz, splits the standables across thread-pool work items and blocks
 * until each item has filled the grid with its share. Update scans the cells around each player
 * and raises events, and RayCollideCollidable combines a cell-by-cell ray march with a brute-force
 * player test. All state is static and shared, and the constructor allows only one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace ZeroGame
{
    public class CollisionManager : GameComponent
    {
        #region Data
        /// <summary>
        /// Edge length of one grid cell in world units. Update and PointCollideStandable floor raw
        /// coordinates without dividing by this, so their cell indices line up with the grid only
        /// while it stays 1.
        /// </summary>
        readonly static float CellSize = 1f;
        /// <summary>
        /// Distance the ray march's look-ahead advances per step, so a unit cell takes about fifty
        /// steps to cross.
        /// </summary>
        readonly static float stepSize = .02f;

        /// <summary>
        /// Set by the constructor; a second construction throws, and both events are raised with
        /// this instance as sender.
        /// </summary>
        private static CollisionManager singleton = null;

        /// <summary>
        /// Level extents read by LoadCollisionCells, which rounds each one up to get the cell count
        /// on that axis, so they must be set before it runs.
        /// </summary>
        public static float maxx = 0;
        public static float maxy = 0;
        public static float maxz = 0;

        /// <summary>
        /// Number of standable partitions and of pool work items that LoadCollisionCells queues,
        /// one item per partition.
        /// </summary>
        private static int numThreads = 5;

        private static bool renderSkins;

        private static Vector3 roomDimensions;
        private static List<Human> allPlayers;
        private static List<IStandable> standables;
        private static Dictionary<string, BoundingBox> boundingBoxes;

        // used for threaded cell loading
        private static ManualResetEvent[] resetEvents;
        /// <summary>
        /// Slot n holds the standables that work item n places into the grid, paired with
        /// resetEvents[n].
        /// </summary>
        private static List<IStandable>[] partitions;

        /// <summary>
        /// Indexed [x, y, z] from 0. A cell stays null until some standable lands in it, so every
        /// reader checks for null; the whole array is null until LoadCollisionCells runs.
        /// </summary>
        private static List<IStandable>[, ,] collisionCells;

        /// <summary>
        /// Raised from Update once per frame for each player and standable pair that collides.
        /// </summary>
        public static event EventHandler<StandableCollisionEventArgs> StandableCollisionEvent;
        public static event EventHandler<PlayerCollisionEventArgs> PlayerCollisionEvent;
        #endregion

        #region Constructors

        /// <summary>
        /// Throws SingletonException if an instance already exists, then creates the shared lists
        /// and adds itself to the game's components so that Update runs every frame.
        /// </summary>
        public CollisionManager(Game game)
            : base(game)
        {
            if (singleton != null)
            {
                throw new SingletonException(GetType());
            }
            singleton = this;

            allPlayers = new List<Human>(); //need one for standables and one for human players
            standables = new List<IStandable>();
            boundingBoxes = new Dictionary<string, BoundingBox>();
            renderSkins = false;
            
            game.Components.Add(this);
        }
        #endregion

        /// <summary>
        /// Routes players into allPlayers and everything else into standables.
        /// </summary>
        public static void Register(ICollidable collidable)
        {
            // The check is on the exact type, so only Human itself goes to allPlayers. Anything
            // else, subclasses of Human included, must be an IStandable or the cast throws
            // InvalidCastException.
            if (collidable.GetType() == typeof(Human))
                allPlayers.Add((Human)collidable);
            else standables.Add((IStandable)collidable);
        }

        #region Update
        /// <summary>
        /// Does nothing until the grid has been built and PlayState reports loaded. For each player
        /// it tests nearby standables first, then the other players.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (collisionCells == null) { return; }
            if (!PlayState.Loaded) { return; }

            Vector3 playerCell;
            foreach (Human p in allPlayers)
            {
                // Created fresh for each player, so a standable shared by several cells is skipped
                // only within that one player's scan.
                HashSet<IStandable> tested = new HashSet<IStandable>();
                // Cell index by flooring each coordinate: a player at (3.4, 0.2, 7.9) is in cell
                // (3, 0, 7).
                playerCell = new Vector3(
                                (float) Math.Floor(p.Position.X),
                                (float)Math.Floor(p.Position.Y),
                                (float) Math.Floor(p.Position.Z));
                // Scans the player's cell and its neighbours, clamped to the grid. For cell (3, 0,
                // 7) in a 10x5x10 grid, i runs 2..4, j 0..1 and k 6..8. A player far below 0 on an
                // axis gives an empty range, while one past the top edge still scans the last
                // cell.
                for (int i = (int)MathHelper.Clamp(playerCell.X - 1, 0, collisionCells.GetUpperBound(0)); i <= playerCell.X + 1 && i <= collisionCells.GetUpperBound(0); i++) 
                    for (int j = (int)MathHelper.Clamp(playerCell.Y - 1, 0, collisionCells.GetUpperBound(1)); j <= playerCell.Y + 1 && j <= collisionCells.GetUpperBound(1); j++) 
                        for (int k = (int)MathHelper.Clamp(playerCell.Z - 1, 0, collisionCells.GetUpperBound(2)); k <= playerCell.Z + 1 && k <= collisionCells.GetUpperBound(2); k++) {
                            if (collisionCells[i, j, k] != null) {
                                foreach (IStandable s in collisionCells[i, j, k]) {
                                        // A standable that spans several of the scanned cells is
                                        // tested only in the first of them.
                                        if (s != null && tested.Add(s)){
                                        if (p.CollidesWith(s)) {
                                            // Raise StandableCollisionEvent
                                            if (StandableCollisionEvent != null) {
                                                StandableCollisionEvent(singleton, new StandableCollisionEventArgs(p, s));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                // Raised once for a player that touches another player.
                foreach (Human other in allPlayers)
                {
                    // Two touching players give two events per frame, one with each as the first
                    // player. The break stops at the first other player found, so each player
                    // raises at most one event.
                    if (other != p && p.CollidesWith(other))
                    {
                        if (PlayerCollisionEvent != null)
                            PlayerCollisionEvent(singleton, new PlayerCollisionEventArgs(p, other));
                        break;
                    }
                }
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Empties every built cell and the standables list but keeps the grid's size and the
        /// players. The grid must already exist, because its bounds are read here.
        /// </summary>
        public static void Reset()
        {
            for (int i = collisionCells.GetLowerBound(0); i <= collisionCells.GetUpperBound(0); i++)
                for (int j = collisionCells.GetLowerBound(1); j <= collisionCells.GetUpperBound(1); j++)
                    for (int k = collisionCells.GetLowerBound(2); k <= collisionCells.GetUpperBound(2); k++) {
                        if (collisionCells[i, j, k] != null) { collisionCells[i, j, k].Clear(); }
                    }
            standables.Clear();
        }

        /// <summary>
        /// The setters replace the shared lists outright, while the grid cells keep whatever
        /// standables were placed at load time.
        /// </summary>
        public static List<Human> AllPlayers { get { return allPlayers; } set { allPlayers = value; } }
        public static List<IStandable> Standables { get { return standables; } set { standables = value; } }
        
        public static bool RenderSkins { get { return renderSkins; } set { renderSkins = value; } }
        #endregion

        #region Raycasting

        /// <summary>
        /// Work item body, where o is the partition index. It visits every cell of the whole grid,
        /// adds each standable of its own partition whose box intersects that cell, ticks the
        /// loading bar once per cell and finally sets its event.
        /// </summary>
        private static void LoadCellsThreaded(Object o) {
            int threadId = (int)o;
            for (int i = 0; i <= collisionCells.GetUpperBound(0); i++) {
                for (int j = 0; j <= collisionCells.GetUpperBound(1); j++) {
                    for (int k = 0; k <= collisionCells.GetUpperBound(2); k++) {
                        BoundingBox potentialCell = new BoundingBox(
                                new Vector3(i * CellSize,
                                            j * CellSize,
                                            k * CellSize),
                                new Vector3((i + 1) * CellSize,
                                            (j + 1) * CellSize,
                                            (k + 1) * CellSize));

                        foreach (IStandable s in partitions[threadId]) {
                            // Box intersection counts shared faces, so a box that ends exactly at
                            // 2.0 on an axis is also added to the cell starting at 2.
                            if (s.BoundingBox.Intersects(potentialCell)) {
                                // Several threads can reach the same null cell and the same list
                                // at once, so the lazy create and Add take the grid's lock.
                                lock (collisionCells) {
                                    if (collisionCells[i, j, k] == null) {
                                        collisionCells[i, j, k] = new List<IStandable>(30);
                                    }
                                    collisionCells[i, j, k].Add(s);
                                }
                            }
                        }
                        GameStateManager.CurrentLoadingState.IncrementLoadingBar();
                    }
                }
            }
            // LoadCollisionCells stops waiting once every work item has set its event.
            resetEvents[threadId].Set();
        }

        /// <summary>
        /// Marches along the ray cell by cell from its origin and returns the nearest standable
        /// whose box it meets. dist is that hit's distance from the ray's origin. Positions outside
        /// the grid are clamped onto the edge cells; a ray that leaves the grid for good without a
        /// hit gives null and float.MaxValue.
        /// </summary>
        public static IStandable RayCollideStandable(Ray r, out float dist)
        {
            // hit is the loop's exit flag and can be cleared again by the look-ahead check.
            // closestHit keeps the nearest distance found so far even after hit is cleared.
            IStandable hitTarget = null;
            bool hit = false;
            Vector3 position = r.Position;
            float? closestHit = null;
            // The whole grid as one box, used to decide when the march has left the grid with no
            // way back in.
            BoundingBox grid = new BoundingBox(Vector3.Zero, CellSize * new Vector3(collisionCells.GetLength(0), collisionCells.GetLength(1), collisionCells.GetLength(2)));

            while (!hit)
            {
                // Clamping keeps the march on the edge cells while position lies outside the grid.
                int cellX = (int)MathHelper.Clamp((float)Math.Floor(position.X / CellSize), 0, collisionCells.GetUpperBound(0));
                int cellY = (int)MathHelper.Clamp((float)Math.Floor(position.Y / CellSize), 0, collisionCells.GetUpperBound(1));
                int cellZ = (int)MathHelper.Clamp((float)Math.Floor(position.Z / CellSize), 0, collisionCells.GetUpperBound(2));

                if (collisionCells[cellX, cellY, cellZ] != null) {
                    foreach (IStandable s in collisionCells[cellX, cellY, cellZ]) {
                        // The distance is measured from the ray's origin, not from the current
                        // march position, so hits found in different cells compare directly.
                        float? rayIntersect = r.Intersects(s.BoundingBox);
                        if (rayIntersect.HasValue) {
                                // A later box up to .01 beyond the current best still replaces it,
                                // so near ties go to the box tested last.
                                if (!closestHit.HasValue || rayIntersect.Value < closestHit.Value + .01f) {
                                    hit = true;
                                    closestHit = rayIntersect.Value;

                                    hitTarget = s;
                                }
                        }
                    }
                }

                // Look ahead
                Vector3 lookAhead = position + (Vector3.Normalize(r.Direction) * stepSize);
                // Steps until the look-ahead point falls in a different cell, so it lands just
                // past the border and at most stepSize beyond it.
                while ((int)Math.Floor(lookAhead.X / CellSize) == cellX && (int)Math.Floor(lookAhead.Y / CellSize) == cellY && (int)Math.Floor(lookAhead.Z / CellSize) == cellZ)
                {
                    lookAhead += Vector3.Normalize(r.Direction) * stepSize;
                }

                if (hit)
                {
                    // We got a hit, so we need to check one step ahead to determine
                    // whether or not we should really accept the hit.
                    int cellXLookAhead = (int)Math.Floor(lookAhead.X / CellSize);
                    int cellYLookAhead = (int)Math.Floor(lookAhead.Y / CellSize);
                    int cellZLookAhead = (int)Math.Floor(lookAhead.Z / CellSize);

                    // Comparing each index with its clamped value tests whether the next cell is
                    // in the grid; a look-ahead outside the grid keeps the hit.
                    if (cellXLookAhead == (int)MathHelper.Clamp((float)cellXLookAhead, 0, collisionCells.GetUpperBound(0))
                        && cellYLookAhead == (int)MathHelper.Clamp((float)cellYLookAhead, 0, collisionCells.GetUpperBound(1))
                        && cellZLookAhead == (int)MathHelper.Clamp((float)cellZLookAhead, 0, collisionCells.GetUpperBound(2)))
                    {

                        BoundingBox lookAheadCell = new BoundingBox(
                                new Vector3(cellXLookAhead * CellSize,
                                            cellYLookAhead * CellSize,
                                            cellZLookAhead * CellSize),
                                new Vector3((cellXLookAhead + 1) * CellSize,
                                            (cellYLookAhead + 1) * CellSize,
                                            (cellZLookAhead + 1) * CellSize));

                            float? lookAheadIntersect = r.Intersects(lookAheadCell);
                            // If the ray enters the next cell before the hit distance, a nearer
                            // box may sit there, so the hit is withdrawn and the march goes on.
                            // For example, a hit at 3.5 with the next cell entered at 3.2 means
                            // keep marching, and later cells replace closestHit only if they are
                            // nearer.
                            if (lookAheadIntersect.HasValue && lookAheadIntersect.Value < closestHit)
                            {
                                hit = false;
                            }
                    }
                }

                if (!hit)
                {
                    // Stops only when the look-ahead point is outside the grid and a ray from it
                    // in the same direction cannot re-enter. A ray that starts outside but points
                    // at the grid keeps marching.
                    if (grid.Contains(lookAhead) == ContainmentType.Disjoint && !new Ray(lookAhead, r.Direction).Intersects(grid).HasValue)
                        break;
                    position = lookAhead;
                }
            }

            // closestHit is measured along the whole ray from its origin.
            dist = closestHit ?? float.MaxValue;
            return hitTarget;
        }

        /// <summary>
        /// Brute-force test of every player except the local one, matched by ID, so
        /// PlayerManager.LocalPlayer must be set. The strict comparison means the first of two
        /// equal distances wins, and no hit gives null and float.MaxValue.
        /// </summary>
        public static Human RayCollidePlayer(Ray r, out float dist)
        {
            Human hitTarget = null;
            float? closestHit = null;
            
            foreach(Human h in allPlayers)
            {
                //if human isnt the local player && it has a hit
                if (!(PlayerManager.LocalPlayer.ID == h.ID))
                {
                    float? rayIntersect = h.RayIntersect(r);
                    if (rayIntersect.HasValue && (!closestHit.HasValue || (rayIntersect.Value < closestHit.Value)))
                    {
                        hitTarget = h;
                        closestHit = rayIntersect;
                    }
                }
            }
            dist = closestHit ?? float.MaxValue;
            return hitTarget;
        } 

        /// <summary>
        /// Runs both queries and returns the nearer result. Ties go to the standable side,
        /// including both missing at float.MaxValue, so a double miss returns null.
        /// </summary>
        public static ICollidable RayCollideCollidable(Ray r, out float dist)
        {
            float standDistance;
            IStandable standTarget = RayCollideStandable(r, out standDistance);
            float playerDistance;
            Human playerTarget = RayCollidePlayer(r, out playerDistance);

            if (playerDistance < standDistance){
                dist = playerDistance;
                return playerTarget;
            }
            else
            {
                dist = standDistance;
                return standTarget;
            }
        }

        /// <summary>
        /// Counts any point outside the grid as a collision with no object, so (12.5, 1, 1) in a
        /// 10-wide grid gives collide true and null. Inside the grid it returns the first standable
        /// in the point's cell whose box meets a 0.01 sphere around the point, so points within
        /// 0.01 of a box also count.
        /// </summary>
        public static IStandable PointCollideStandable(Vector3 point, out bool collide)
        {
            if (collisionCells == null) { collide = false; return null; }

            int cellX = (int)Math.Floor(point.X);
            int cellY = (int)Math.Floor(point.Y);
            int cellZ = (int)Math.Floor(point.Z);

            int cellXClamp = (int)MathHelper.Clamp((float)cellX, 0, collisionCells.GetUpperBound(0));
            int cellYClamp = (int)MathHelper.Clamp((float)cellY, 0, collisionCells.GetUpperBound(1));
            int cellZClamp = (int)MathHelper.Clamp((float)cellZ, 0, collisionCells.GetUpperBound(2));

            if (cellXClamp != cellX || cellYClamp != cellY || cellZClamp != cellZ)
            {
                collide = true;
                return null;
            }
            
            if (collisionCells[cellX, cellY, cellZ] != null)
            {
                foreach (IStandable standable in collisionCells[cellX, cellY, cellZ])
                {
                    if (standable.BoundingBox.Intersects(new BoundingSphere(point, .01f))) 
                    {
                        collide = true;
                        return standable;
                    }
                }
            }

            collide = false;
            return null;
        }

        public static void LoadCollisionCells()
        {
            resetEvents = new ManualResetEvent[numThreads];
            partitions = Partition(standables, numThreads);
            
            // For example, maxx 10.3, maxy 3 and maxz 7.5 give an 11x3x8 grid of 264 cells, and
            // with five work items a loading total of 1320.
            collisionCells = new List<IStandable>[(int)(Math.Ceiling(maxx)), (int)(Math.Ceiling(maxy)), (int)(Math.Ceiling(maxz))];
            // Each thread ticks the bar once per cell.
            GameStateManager.CurrentLoadingState.TotalItems = numThreads * (collisionCells.GetLength(0) * collisionCells.GetLength(1) * collisionCells.GetLength(2));

            for (int i = 0; i < numThreads; i++) {
                resetEvents[i] = new ManualResetEvent(false);
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadCellsThreaded), i);
            }
            // Blocks the caller until all work items finish, then closes their events, so the grid
            // is complete when this method returns.
            WaitHandle.WaitAll(resetEvents);
            foreach (ManualResetEvent resetEvent in resetEvents)
                resetEvent.Close();
        }

        /// <summary>
        /// Splits list into totalPartitions contiguous chunks of ceil(count / parts) items, so the
        /// trailing chunks can be short or empty. For example, 11 items into 5 give 3, 3, 3, 2 and
        /// 0, and an empty list gives all empty lists.
        /// </summary>
        public static List<T>[] Partition<T>(List<T> list, int totalPartitions) {
            if (list == null)
                throw new ArgumentNullException("list");

            if (totalPartitions < 1)
                throw new ArgumentOutOfRangeException("totalPartitions");

            List<T>[] partitions = new List<T>[totalPartitions];

            int maxSize = (int)Math.Ceiling(list.Count / (double)totalPartitions);
            int k = 0;

            for (int i = 0; i < partitions.Length; i++) {
                partitions[i] = new List<T>();
                for (int j = k; j < k + maxSize; j++) {
                    if (j >= list.Count)
                        break;
                    partitions[i].Add(list[j]);
                }
                k += maxSize;
            }

            return partitions;
        }
        #endregion
    }
}
