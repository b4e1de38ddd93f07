/*
 * Owns the player list and the local player, updating and drawing them each frame once PlayState
 * reports the level loaded. The local player's life cycle runs through shared state:
 * KillLocalPlayer sets the dead flag, strips the player's event handlers and drops it from the
 * list. A left click then respawns the same object through SpawnPlayer, AddPlayer and
 * InitializeLocalPlayer, in that order, and informs NetworkManager. The local ID reaches the
 * player whichever of the player or the ID is set first. Like the other managers, it is a
 * singleton whose constructor adds it to the game's components.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    public class PlayerManager : DrawableGameComponent
    {
        private static PlayerManager singleton = null;

        private Human localPlayer = null;
        private List<Human> players;
        private bool gameOver = false;
        private long localPlayerId = 0;
        private bool renderLocalPlayer;
        private bool localPlayerDead;

        private TextBlock respawnText;
        private TextBlock gameOverText;

        public static Human LocalPlayer
        {
            get { return singleton.localPlayer; }
            set 
            { 
                // Setting a player stamps the stored local ID on it at once; setting null only
                // clears the reference and leaves any event subscriptions in place.
                singleton.localPlayer = value; 
                if(singleton.localPlayer != null)
                    singleton.localPlayer.ID = singleton.localPlayerId;
            }
        }

        public static bool GameOver
        {
            get { return singleton.gameOver; }
            set { singleton.gameOver = value; }
        }

        public static List<Human> PlayerList
        {
            get { return singleton.players; }
        }

        /// <summary>
        /// Also stamps a local player that already exists, since the id can arrive after the local
        /// player was set.
        /// </summary>
        public static long LocalPlayerId
        {
            set
            {
                singleton.localPlayerId = value;
                if (singleton.localPlayer != null)
                    singleton.localPlayer.ID = value;
            }
        }
        public static bool RenderLocalPlayer
        {
            get { return singleton.renderLocalPlayer; }
            set { singleton.renderLocalPlayer = value; }
        }

        public static bool LocalPlayerDead
        {
            get { return singleton.localPlayerDead; }
        }


        public PlayerManager(Game game)
            : base(game)
        {
            if (singleton != null)
            {
                throw new SingletonException(this.GetType());
            }

            singleton = this;
            players = new List<Human>();

            // Adds itself to game.Components so that the framework calls Update and Draw; callers
            // must not add it again.
            game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            respawnText = new TextBlock(HUDManager.SpriteBatch, HUDManager.DefaultFont, "Click to respawn");
            respawnText.Scale = new Vector2(2f);
            // Width includes the scale, so the text is centred at twice its size.
            respawnText.Position = new Vector2(
                (GraphicsDevice.Viewport.Width - respawnText.Width) / 2f,
                GraphicsDevice.Viewport.Height / 3);

            gameOverText = new TextBlock(HUDManager.SpriteBatch, HUDManager.DefaultFont, "Game Over (Press Esc to exit)");
            gameOverText.Scale = new Vector2(2f);
            // Uses the same layout as the respawn text, centred horizontally a third of the way
            // down. For example, on a 1280-wide viewport with text 400 wide at double scale, x is
            // 440, and a height of 720 gives y 240 through integer division.
            gameOverText.Position = new Vector2(
                (GraphicsDevice.Viewport.Width - gameOverText.Width) / 2f,
                GraphicsDevice.Viewport.Height / 3);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (!PlayState.Loaded) return;

            foreach (var player in players)
            {
                // Every player other than the local one has its velocity zeroed before updating,
                // so in this loop only the local player moves by its own velocity.
                if (!player.Equals(localPlayer))
                    player.Velocity = Vector3.Zero;

                player.Update(gameTime);
                player.RenderBoundingSphere();
            }

            // Respawns only while the local player is dead, the game is not over, and the left
            // button goes down on this frame. The order matters: the position is set before the
            // player rejoins the list, and its handlers are hooked up again after KillLocalPlayer
            // removed them.
            if (localPlayerDead && !gameOver && LocalInput.MouseButtonJustPressed(MouseButtons.Left))
            {
                localPlayerDead = false;

                SpawnPlayer(localPlayer);
                AddPlayer(localPlayer);
                InitializeLocalPlayer();
                NetworkManager.LocalPlayerRespawned();
            }

            base.Update(gameTime);
        }

        public static void SpawnPlayer(Human player)
        {
            // Works on any player, not only the local one: it places the player at a spawn point
            // from SpawnManager and turns it so its up direction matches the spawn direction.
            SpawnPoint spawn = SpawnManager.GetSpawn();
            player.Position = spawn.Location;

            Matrix ori = player.Orientation;
            ori.Up = spawn.Direction;
            // The small offset keeps each cross product from being zero, and its normalisation
            // from failing, when the two vectors are parallel, for example when the old Forward
            // already lies along the new Up.
            ori.Right = Vector3.Normalize(Vector3.Cross(ori.Forward + new Vector3(.0001f), ori.Up));
            ori.Forward = Vector3.Normalize(Vector3.Cross(ori.Up + new Vector3(.0001f), ori.Right));

            // The player starts moving at 0.15 opposite its new up direction, with Attached
            // cleared.
            player.Velocity = -ori.Up * 0.15f;

            player.Attached = false;
            player.Orientation = ori;

            // if player has been selected a new weapon, change it
            if (player.NextPrimary != null)
            {
                player.Primary = player.NextPrimary;
            }

            if (player.NextSecondary != null)
            {
                player.Secondary = player.NextSecondary;
            }

            // CurrentGun is reset to the primary on every spawn when a primary exists; otherwise
            // the previous CurrentGun remains.
            if (player.Primary != null)
            {
                player.CurrentGun = player.Primary;
            }

            player.FullAmmo();
        }

        public override void Draw(GameTime gameTime)
        {
            if (!PlayState.Loaded) return;

            foreach (var player in players)
            {
                // The local player is skipped unless renderLocalPlayer is set, and every player
                // that is drawn must have a CurrentGun, since Render is called on it.
                if (renderLocalPlayer || player != localPlayer)
                {
                    player.Render();
                    player.CurrentGun.Render();
                }
            }

            // At most one of the two messages appears, because game over suppresses the respawn
            // prompt.
            if (singleton.localPlayer != null && localPlayerDead && !gameOver)
            {
                HUDManager.DoDeferedRender(respawnText);
            }

            if (gameOver)
            {
                HUDManager.DoDeferedRender(gameOverText);
                // Called on every drawn frame while the game is over, so the scoreboard stays on
                // screen for as long as that lasts.
                Scoreboard.ForceShowScoreboardOneFrame();
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Subscribes the local player's two collision handlers and nine input handlers. C# events
        /// accept the same handler more than once, so calling this again without
        /// DeinitializeLocalPlayer in between makes each event reach the player twice.
        /// </summary>
        public static void InitializeLocalPlayer()
        {
            if (singleton.localPlayer == null)
            {
                throw new NullReferenceException("Local player is null");
            }
            else
            {
                CollisionManager.StandableCollisionEvent +=
                    new EventHandler<StandableCollisionEventArgs>(
                        singleton.localPlayer.CollisioManager_StandableCollisionEvent);

                CollisionManager.PlayerCollisionEvent +=
                    new EventHandler<PlayerCollisionEventArgs>(
                        singleton.localPlayer.CollisioManager_PlayerCollisionEvent);

                InputManager.MoveEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_MoveEvent);

                InputManager.StrafeEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_StrafeEvent);

                InputManager.JumpEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_JumpEvent);

                InputManager.ShootEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ShootEvent);

                InputManager.ContinuousShootEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ContinuousShootEvent);

                InputManager.WeaponChangeEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_WeaponChangeEvent);

                InputManager.ReloadEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ReloadEvent);

                InputManager.ScopeEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ScopeEvent);

                InputManager.MovementToggleEvent +=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_MovementToggleEvent);
            }
        }

        /// <summary>
        /// Subscribes only the two collision handlers and has no null check, so localPlayer must
        /// already be set; DeInitLocalPlayerCollisions reverses it.
        /// </summary>
        public static void InitLocalPlayerCollisions()
        {
            CollisionManager.StandableCollisionEvent +=
                new EventHandler<StandableCollisionEventArgs>(
                    singleton.localPlayer.CollisioManager_StandableCollisionEvent);

            CollisionManager.PlayerCollisionEvent +=
                new EventHandler<PlayerCollisionEventArgs>(
                    singleton.localPlayer.CollisioManager_PlayerCollisionEvent);

        }
        public static void DeInitLocalPlayerCollisions()
        {
            // A newly created delegate still removes the earlier subscription, because delegates
            // compare equal when their target and method match; removing a handler that was never
            // added does nothing.
            CollisionManager.StandableCollisionEvent -=
         new EventHandler<StandableCollisionEventArgs>(
             singleton.localPlayer.CollisioManager_StandableCollisionEvent);

            CollisionManager.PlayerCollisionEvent -=
                new EventHandler<PlayerCollisionEventArgs>(
                    singleton.localPlayer.CollisioManager_PlayerCollisionEvent);
        }
        /// <summary>
        /// Reverses InitializeLocalPlayer by removing the same eleven handlers, and throws when
        /// there is no local player.
        /// </summary>
        public static void DeinitializeLocalPlayer()
        {
            if (singleton.localPlayer == null)
            {
                throw new NullReferenceException("Local player is null");
            }
            else
            {
                CollisionManager.StandableCollisionEvent -=
                    new EventHandler<StandableCollisionEventArgs>(
                        singleton.localPlayer.CollisioManager_StandableCollisionEvent);

                CollisionManager.PlayerCollisionEvent -=
                    new EventHandler<PlayerCollisionEventArgs>(
                        singleton.localPlayer.CollisioManager_PlayerCollisionEvent);

                InputManager.MoveEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_MoveEvent);

                InputManager.StrafeEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_StrafeEvent);

                InputManager.JumpEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_JumpEvent);

                InputManager.ShootEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ShootEvent);

                InputManager.ContinuousShootEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ContinuousShootEvent);

                InputManager.WeaponChangeEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_WeaponChangeEvent);

                InputManager.ReloadEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ReloadEvent);

                InputManager.ScopeEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_ScopeEvent);

                InputManager.MovementToggleEvent -=
                    new EventHandler<InputEventArgs>(
                        singleton.localPlayer.InputManager_MovementToggleEvent);
            }
        }

        /// <summary>
        /// Initializes the player before listing it. Nothing checks for duplicates, so a player
        /// added twice is updated and drawn twice per frame.
        /// </summary>
        public static void AddPlayer(Human player)
        {
            player.Initialize();
            singleton.players.Add(player);
        }

        /// <summary>
        /// For the local player, its event handlers are removed and the local reference and dead
        /// flag cleared before deinitializing.
        /// </summary>
        public static void RemovePlayer(Human player)
        {
            if (player == singleton.localPlayer)
            {
                DeinitializeLocalPlayer();
                singleton.localPlayer = null;
                // A local player that leaves while dead no longer waits for a respawn click.
                singleton.localPlayerDead = false;
            }

            // Other players skip handler removal, because in this class only the local player is
            // subscribed, through InitializeLocalPlayer.
            player.Deinitialize();
            singleton.players.Remove(player);
        }

        /// <summary>
        /// Keeps the localPlayer reference so the same object can be respawned; it only leaves the
        /// player and collision lists, which AddPlayer joins again, and loses its handlers.
        /// </summary>
        public static void KillLocalPlayer()
        {
            // Requires a local player: DeinitializeLocalPlayer throws otherwise, by which point
            // the dead flag has already been set.
            singleton.localPlayerDead = true;
            DeinitializeLocalPlayer();
            singleton.localPlayer.Deinitialize();
            singleton.players.Remove(singleton.localPlayer);
        }

    }
}
