/*
 * Models one player as an Entity whose state changes through input handlers, collision-manager
 * callbacks and a per-frame Update. Input handlers only add to Velocity or flip flags. Update
 * turns that Velocity into a fixed-speed step, probes for ground, re-aligns Orientation to the
 * surface and then zeroes Velocity while attached. The standable-collision callback is what sets
 * attached and lastCollided, so walking and jumping stay disabled until the first landing. The
 * current weapon is published to the scripting engine as "gun" and must be published again
 * whenever currentGun changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZeroGame
{
    public class Human : Entity
    {
        #region Members
        private string name;
		
		private long id;
		
        private int kills;

        private int deaths;

        /// <summary>
        /// True while standing on a surface. Movement, strafe and jump input are ignored while
        /// false, and Update chooses walk speed or jump speed from it.
        /// </summary>
        private bool attached;

        private bool choosingLoadout;

        private bool scoped;

		private bool wallRunning;

		/// <summary>
		/// Look direction used for walking, strafing, jumping and rebuilding Orientation. Nothing
		/// in this class sets it except the initial Vector3.Forward, so callers must keep it
		/// current through LookForward.
		/// </summary>
		private Vector3 lookForward;

        /// <summary>
        /// Surface accepted by the most recent standable collision. The callback compares its
        /// normal against each new surface to detect a wall transition.
        /// </summary>
        private IStandable lastCollided;

        /// <summary>
        /// Surface the player is treated as standing on. Update snaps to it when both ground probes
        /// miss, so it must be set before that branch runs.
        /// </summary>
        private IStandable lastBelow;

        private Weapon currentGun;
		
        private Weapon primary;
		
        private Weapon secondary;

		private Weapon nextPrimary;
		
		private Weapon nextSecondary;
        #endregion

        #region Properties
        /// <summary>
        /// The name of the player.
        /// </summary>
        /// <value>Player name</value>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        		
		/// <summary>
        /// The ID of the player.
        /// </summary>
        /// <value>Player ID</value>
        public long ID
        {
            get { return id; }
            set { id = value; }
        }
        
        /// <summary>
        /// Number of kills by this player
        /// </summary>
        public int Kills
        {
            get { return kills; }
            set { kills = value; }
        }

        /// <summary>
        /// Has this player scoped
        /// </summary>
        public bool Scoped
        {
            get { return scoped; }
            set { scoped = value; }
        }

        /// <summary>
        /// Number of deaths of this player
        /// </summary>
        public int Deaths
        {
            get { return deaths; }
            set { deaths = value; }
        }

        /// <summary>
        /// The direction the player is looking.
        /// </summary>
        public Vector3 LookForward
        {
            get { return lookForward; }
            set { lookForward = value; }
        }

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public new Vector3 Position
		{
			get { return base.Position; }
			set
			{
				base.Position = value;
			}
		}

		/// <summary>
		/// Gets or sets the Primary Weapon.
		/// </summary>
		/// <value>The Primary weapon.</value>
		public Weapon Primary
		{
			get { return primary; }
			set 
            { 
                primary = value;
            }
		}

		/// <summary>
		/// Gets or sets the Secondary Weapon.
		/// </summary>
		/// <value>The Secondary.</value>
		public Weapon Secondary
		{
			get { return secondary; }
			set 
            { 
                secondary = value;
            }
		}

		/// <summary>
		/// Gets or sets the Next Primary.
		/// </summary>
		/// <value>The Next Primary.</value>
		public Weapon NextPrimary
		{
			get { return nextPrimary; }
			set { nextPrimary = value; }
		}

		/// <summary>
		/// Gets or sets the Next Secondary.
		/// </summary>
		/// <value>The Next Secondary.</value>
		public Weapon NextSecondary
		{
			get { return nextSecondary; }
			set { nextSecondary = value; }
		}

		/// <summary>
		/// Gets or sets current Gun.
		/// </summary>
		/// <value>The current gun.</value>
		public Weapon CurrentGun
		{
			get { return currentGun; }
			set 
            { 
                currentGun = value;
            }
		}

		/// <summary>
		/// Gets or sets the orientation.
		/// </summary>
		/// <value>The orientation.</value>
		public new Matrix Orientation
		{
			get { return base.Orientation; }
			set
			{
				base.Orientation = value;
			}
		}

		public IStandable LastCollided
		{
			get { return lastCollided; }
			set { lastCollided = value; }
		}

		/// <summary>
		/// Is this player attached to a ground
		/// </summary>
		public bool Attached
		{
			get { return attached; }
			set { attached = value; }
		}

        public bool ChoosingLoadout
        {
            get { return choosingLoadout; }
            set { choosingLoadout = value; }
        }
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Human"/> class.
		/// </summary>
		/// <param name="game">Game.</param>
		/// <param name="model">Model.</param>
		/// <param name="modelOffset">Model offset.</param>
		/// <param name="modelFacing">Model facing.</param>
		/// <param name="position">Position.</param>
		/// <param name="orientation">Orientation.</param>
		/// <param name="scale">Scale.</param>
		public Human(Game game, Model model, Vector3 modelOffset, Vector3 modelFacing, Vector3 position, Matrix orientation, Vector3 scale)
			: base(game, model, scale * modelOffset, modelFacing, position, orientation, new Vector3(scale.X / -6, scale.Y / 6, scale.Z / 6))
		{
			// Back faces are culled with the clockwise rule for this model.
			CullMode = RasterizerState.CullClockwise;

			wallRunning = false;
            attached = false;
            scoped = false;

			lookForward = Vector3.Forward;
			// Starts with a small downward push so a new player falls until the first standable
			// collision attaches it. While detached, Update rescales this to jump speed.
			Velocity = orientation.Down * .2f;

            // Every player starts with the "shotgun" as primary and the "sniper" as secondary, and
            // holds the primary. Spread starts at base because no movement has happened yet.
            primary = WeaponManager.GetWeapon("shotgun", this);
            secondary = WeaponManager.GetWeapon("sniper", this);
            currentGun = primary;
            currentGun.CurrentSpread = currentGun.BaseSpread;
            
            // Scripts reach the held weapon through this global. InputManager_WeaponChangeEvent
            // republishes it after every switch.
            ZeroGame.GetScriptingEngine().AddGlobal("gun", currentGun);

            name = String.Empty;
            id = 0;
            kills = 0;
            deaths = 0;

            Hue = new Vector3(1.0f, 0.25f, 0.25f);
            
            OnHitParticles = ParticleSystems.HumanHit;
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public override void Initialize()
		{
			// Registration makes this player visible to collision tests against other players.
			// Deinitialize removes it, so the two calls must stay paired.
			CollisionManager.AllPlayers.Add(this);
			base.Initialize();
		}

        /// <summary>
        /// Deinitializes this instance.
        /// </summary>
        public override void Deinitialize()
        {
            CollisionManager.AllPlayers.Remove(this);
            base.Deinitialize();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
		#endregion

        #region Update
        /// <summary>
        /// Moves the player by its velocity and keeps it on the surface below.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Update(GameTime gameTime)
        {
            // adjust player's position with velocity
            if (Velocity != Vector3.Zero)
            {
                // Normalizing makes speed constant however much input piled up this frame. For
                // example, move plus strafe of magnitude 1 each gives length √2, which is
                // normalized and then scaled to GetSpeed. The zero check above keeps Normalize
                // away from a zero vector.
                if (attached)
                    Velocity = Vector3.Normalize(Velocity) * PlayerVariables.GetSpeed();
                else
                    Velocity = Vector3.Normalize(Velocity) * PlayerVariables.GetJump();

                // Moving doubles spread and scoping divides by 1.5. With a base of 0.03, moving
                // gives 0.06, moving while scoped gives 0.04, and standing still while scoped
                // gives 0.02.
                currentGun.CurrentSpread = currentGun.BaseSpread * 2;
                if (scoped)
                    currentGun.CurrentSpread /= 1.5f;
            }
            else
            {
                // if not moving, auto shots are accurate
                currentGun.CurrentSpread = currentGun.BaseSpread;
                if (scoped)
                    currentGun.CurrentSpread /= 1.5f;
            }
            
            // Velocity is a per-frame displacement and is not scaled by elapsed time.
            Position += Velocity;

            bool topCollided, bottomCollided;

            // Probes a point 0.35 units below along the local Up to find the surface under the
            // player.
            IStandable top = CollisionManager.PointCollideStandable(Position - (Orientation.Up * 0.35f), out topCollided);

            // A second probe sits 0.05 further along Forward, so the edge test below only fires
            // when both the centre point and the point just ahead have lost the surface.
            IStandable bottom = CollisionManager.PointCollideStandable(Position - (Orientation.Up * 0.35f) + (Orientation.Forward *.05f), out bottomCollided);

            // Walked off an edge while attached. Orientation is rebuilt around lastBelow's
            // relative up at the current position, which lets the player wrap round the edge onto
            // the next face instead of falling.
            if (attached && topCollided == false && bottomCollided == false )
            {
                Matrix orientation = Orientation;
                
                orientation.Up = lastBelow.GetRelativeUp(Position);
                orientation.Forward = -lookForward;
                // Two cross products re-orthogonalize the basis: Right is made perpendicular to Up
                // and the look direction, and Forward is recomputed from Up and Right.
                orientation.Right = Vector3.Normalize(Vector3.Cross(orientation.Forward, orientation.Up));
                orientation.Forward = Vector3.Normalize(Vector3.Cross(orientation.Up, orientation.Right));

                // The new basis is accepted only if Right turns by less than 0.6π (108°), which
                // rejects near-reversals. Even when it is rejected, the position is still snapped
                // to lastBelow.
                if (Math.Acos(Vector3.Dot(orientation.Right, Orientation.Right)) < MathHelper.Pi * .6f)
                {
                    Orientation = orientation;
                }
                CorrectPosition(.335f, lastBelow);
			}
			else if (top != null)
			{
                lastBelow = top;
            }

            CalcWorld();

            // While attached, Velocity is spent each frame, so walking needs fresh input every
            // frame. In the air it persists, so a jump keeps a straight line until the next
            // collision.
            if (attached)
                Velocity = Vector3.Zero;

            // update gun timers
            currentGun.GameTime = (int)gameTime.TotalGameTime.TotalMilliseconds;

            // The gun's clock is set before base.Update runs.
            base.Update(gameTime);
        }
        #endregion

        #region Event Listeners
        #region Collisions
        /// <summary>
		/// Handles the collision manager's standable collision event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public void CollisioManager_StandableCollisionEvent(object sender, StandableCollisionEventArgs e)
		{
			// The collision manager raises this for every collider, so only events where this
			// player is the collider are handled.
			if (e.Collider == this)
			{
				Matrix orientation = Orientation;

                // An attached player meeting a surface whose normal has a dot product below
                // PiOver4 (about 0.785) with the current surface's normal is treated as a
                // transition onto a new face, such as a wall. Otherwise the collision is a landing
                // or another contact with the same surface. lastCollided is set in the landing
                // branch.
                if (attached && Vector3.Dot(lastCollided.CollidedNormal, e.Collidee.CollidedNormal) < MathHelper.PiOver4)
				{
					Matrix test = orientation;

					test.Up = e.Collidee.GetRelativeUp(Position);
					test.Forward = -lookForward;
					test.Right = Vector3.Normalize(Vector3.Cross(test.Forward, test.Up));
					test.Forward = Vector3.Normalize(Vector3.Cross(test.Up, test.Right));

                    // The same 108° limit as in Update. When the turn is too sharp, Orientation
                    // and lastCollided stay as they were and the player is snapped back onto the
                    // old surface.
                    if (Math.Acos(Vector3.Dot(test.Right, orientation.Right)) < MathHelper.Pi * .6f)
					{
						// Lifts the player 0.1 along the old Up before adopting the new frame, so
						// the snap onto the new face does not start from inside the corner.
						Position = Vector3.Transform(Position, Matrix.CreateTranslation(orientation.Up * .1f));
						orientation = test;
						lastCollided = e.Collidee;
                    }
                }
				else
				{
					// The landing sound plays locally and over the network only on the change from
					// airborne to attached, not on every contact while walking.
					if (!attached)
					{
						SoundManager.PlayCue("Land", Position);
						NetworkManager.PlayNetworkSound("Land", Position);
					}
					attached = true;

					orientation.Up = e.Collidee.GetRelativeUp(Position);

					// If Forward equals Up, their cross product is zero and cannot be normalized,
					// so a fixed arbitrary Right is used instead.
					if (!orientation.Forward.Equals(orientation.Up))
                    {
						orientation.Right = Vector3.Normalize(Vector3.Cross(orientation.Forward, orientation.Up));
                    }
                    else
                    {
                        orientation.Right = Vector3.Normalize(new Vector3(.1f, .2f, -.1f));
                    }
                    orientation.Forward = Vector3.Cross(orientation.Up, orientation.Right);
                    lastCollided = e.Collidee;
                }

				// Whichever branch ran, the player ends up snapped 0.335 off lastCollided's plane.
				// This is the same distance Update uses for edge wrapping.
				lastBelow = lastCollided;
                Orientation = orientation;
                CorrectPosition(.335f, lastBelow);

                CalcWorld();
            }
        }
        #endregion

        #region Player collisions

        public void CollisioManager_PlayerCollisionEvent(object sender, PlayerCollisionEventArgs e)
        {
            if (e.Collider == this)
            {
                // Players on the very same spot have no direction between them, so one is picked.
                Vector3 difference = Position - e.Collidee.Position;
                if (difference == Vector3.Zero)
                    difference = Vector3.UnitX;

                // An attached player is pushed directly away from the other by one walking step
                // each time the event fires.
                if (attached)
                {
                    Position += PlayerVariables.GetSpeed() * Vector3.Normalize(difference);
				}
                else
                {
					Vector3 n = Vector3.Normalize(difference);
                    
                    // In the air, speed is kept and a velocity toward the other player is reflected
                    // off the plane whose normal is n, the unit vector from the other player to this
                    // one, using v − 2(v·n)n; one already moving away is left as it is.
                    Velocity = Velocity - 2 * Math.Min(Vector3.Dot(Velocity, n), 0) * n;
                }
            }
        }
        #endregion

        #region Input
        /// <summary>
        /// Handles the input manager's move event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void InputManager_MoveEvent(object sender, InputEventArgs e)
        {
            if (attached)
            {
                // Zeroes every component of lookForward on an axis where Up is non-zero. This
                // flattens the look direction onto the surface plane for axis-aligned surfaces:
                // with Up (0,1,0), a look of (0.3,0.5,-0.8) becomes (0.3,0,-0.8). Update
                // renormalizes afterwards, so only direction matters.
                Vector3 move = lookForward;

                if ((Up.X) != 0)
                    move.X = 0;
                if ((Up.Y) != 0)
                    move.Y = 0;
                if ((Up.Z) != 0)
                    move.Z = 0;

                Velocity += move * e.Magnitude;
				SoundManager.Walk();
            }
        }

		/// <summary>
		/// Handles the input manager's strafe event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public void InputManager_StrafeEvent(object sender, InputEventArgs e)
		{
			if (attached)
			{
                // The cross product of look and Up gives the sideways direction, and the sign of
                // Magnitude picks which side.
                Velocity += (Vector3.Cross(lookForward, Up)) * e.Magnitude;
				SoundManager.Walk();
			}
		}

		/// <summary>
		/// Handles the input manager's jump event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public void InputManager_JumpEvent(object sender, InputEventArgs e)
		{
			if (attached)
			{
				Matrix orientation = Orientation;
				// The body turns to face along the look direction and Up is rebuilt from Right so
				// the frame stays consistent before launch.
				orientation.Forward = -lookForward;
				orientation.Up = Vector3.Cross(orientation.Right, orientation.Forward);
				Orientation = orientation;
				Velocity = lookForward;

				// An immediate push of twice the jump speed moves the player off the surface.
				// Because attached is cleared, Update then carries the player along lookForward at
				// jump speed.
				Position += Velocity * 2 * PlayerVariables.GetJump();
				attached = false;
			}
        }

        public void InputManager_ShootEvent(object sender, InputEventArgs e)
        {
			// A single press fires whatever gun is held. The continuous handler below fires only
			// automatic guns, so semi-automatic weapons need a fresh press for each shot.
			currentGun.Fire();
        }

        public void InputManager_ContinuousShootEvent(object sender, InputEventArgs e)
        {
            if (currentGun.IsAutomatic)
            {
                currentGun.Fire();
            }
        }

        /// <summary>
        /// Handles the input manager's reload event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void InputManager_ReloadEvent(object sender, InputEventArgs e)
        {
            // Reloads only when no reload is running, there is reserve ammunition, and the
            // magazine is not already full.
            if (!currentGun.IsReloading && currentGun.CurrentAmmoCapacity != 0 && currentGun.CurrentMagazineCapacity != currentGun.MaxMagazineCapacity)
                currentGun.Reload();
        }

        /// <summary>
        /// Handles the input manager's weapon change event to switch weapons.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void InputManager_WeaponChangeEvent(object sender, InputEventArgs e)
        {
            // Magnitude is truncated to select the slot: 1 is primary, 2 is secondary, and any
            // other value changes nothing but still republishes the global.
            switch ((int)e.Magnitude)
            {
                   
                case 1:
                    {
                        if (currentGun != Primary)
                        {
                            // Calling the scope handler while scoped toggles it off, which
                            // restores the normal field of view before the gun changes.
                            if (scoped)
                                InputManager_ScopeEvent(sender, e);
                            currentGun = Primary;
                        }
                        break;
                    }
                case 2:
                    {
                        if (currentGun != Secondary)
                        {
                            if (scoped)
                                InputManager_ScopeEvent(sender, e);
                            currentGun = Secondary;
                        }
                        break;
                    }
                default: break;
            }
            ZeroGame.GetScriptingEngine().AddGlobal("gun", currentGun);
        }

        /// <summary>
        /// Handles the input manager's scope event for weapon scoping.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void InputManager_ScopeEvent(object sender, InputEventArgs e)
        {
            if (scoped)
            {
                // Unscoped field of view is π/4 (45°).
                FirstPersonCamera.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, Game.GraphicsDevice.Viewport.AspectRatio, 0.01f, 1000.0f);
                scoped = false;
            }
            else
            {
                // The sniper zooms to π/10 (18°) and every other gun to π/5.2 (about 34.6°).
                if (currentGun.GetType() == typeof(Sniper))
                    FirstPersonCamera.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2 / 5, Game.GraphicsDevice.Viewport.AspectRatio, 0.01f, 1000.0f);
                else
                    FirstPersonCamera.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 / 1.3f, Game.GraphicsDevice.Viewport.AspectRatio, 0.01f, 1000.0f);
                scoped = true;
            }
        }

		public void InputManager_MovementToggleEvent(object sender, InputEventArgs e)
        {
			// Flips the wallRunning flag.
			wallRunning = !wallRunning;
        }

        #endregion
        #endregion

        #region Functions
        /// <summary>
        /// Determines whether this instance collides with the specified standable.
        /// </summary>
        /// <returns><c>true</c> if this instance collides with the specified standable; otherwise, <c>false</c>.</returns>
        /// <param name="standable">Standable.</param>
        public bool CollidesWith(IStandable standable)
        {
            foreach (ModelMesh mesh in Model.Meshes)
            {
                // Mesh spheres are moved into world space. While airborne they shrink by 10%, so a
                // falling player has to overlap a surface further before it counts.
                BoundingSphere boundingSphere = mesh.BoundingSphere.Transform(World);
                
                if (!attached)
                {
					boundingSphere.Radius = boundingSphere.Radius * .9f;
				}
				if (boundingSphere.Intersects(standable.BoundingBox))
				{
					// The first overlapping mesh snaps the player to one sphere radius off the
					// surface plane before returning, so this test moves the player as a side
					// effect.
					CorrectPosition(boundingSphere.Radius, standable);
					return true;
				}
			}
            return false;
        }

        /// <summary>
        /// Determines whether this instance collides with the specified human.
        /// </summary>
        /// <returns><c>true</c> if this instance collides with the specified human; otherwise, <c>false</c>.</returns>
        /// <param name="human">Human.</param>
        public bool CollidesWith(Human human)
        {
            foreach (ModelMesh mesh1 in Model.Meshes)
            {
                // Both players' mesh spheres are compared in world space, and the first overlapping
                // pair returns true without moving either player.
                BoundingSphere boundingSphere = mesh1.BoundingSphere.Transform(World);
                
				if (!attached)
				{
					boundingSphere.Radius = boundingSphere.Radius * .9f;
				}

				foreach (ModelMesh mesh2 in human.Model.Meshes)
                {
                    if (boundingSphere.Intersects(mesh2.BoundingSphere.Transform(human.World)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds where the ray first meets one of this player's bounding spheres.
        /// </summary>
        /// <returns>float? to determine where intersects between human and projectile.</returns>
        /// <param name="r">Ray.</param>
        public float? RayIntersect(Ray r)
        {
            float? dist = null;
            foreach (ModelMesh mesh in Model.Meshes)
            {
                BoundingSphere boundingSphere = mesh.BoundingSphere.Transform(World);
                float? hitDist = r.Intersects(boundingSphere);
                // Keeps the smallest hit distance among all mesh spheres, so the result is the
                // nearest hit along the ray, or null if the ray misses every sphere.
                if ((!dist.HasValue && hitDist.HasValue) || (hitDist.HasValue && dist.HasValue && hitDist.Value < dist.Value))
                    dist = hitDist;
            }
            return dist;
        }

		/// <summary>
		/// Queues the player's bounding spheres and box for the debug shape renderer.
		/// </summary>
		public void RenderBoundingSphere()
		{
			// Debug shapes are queued only while the collision manager's RenderSkins flag is on.
			if (CollisionManager.RenderSkins)
			{
				foreach (ModelMesh mesh in Model.Meshes)
				{
					DebugShapeRenderer.AddBoundingSphere(mesh.BoundingSphere.Transform(World), Color.Blue);
					DebugShapeRenderer.AddBoundingBox(ContentManager.BoundingBox("soldier", World), Color.Green);
				}
			}
		}

        /// <summary>
        /// Corrects the position.
        /// </summary>
        /// <param name="correctionDistance">Correction distance.</param>
        /// <param name="standable">Standable.</param>
        public void CorrectPosition(float correctionDistance, IStandable standable)
        {
            // Only the first non-zero normal component, checked in X, Y, Z order, is used. One
            // coordinate is set to the plane point's coordinate plus the distance times that
            // component. For example, a normal of (0,1,0) with a PointOnPlane Y of 10 and a
            // distance of 0.335 sets Y to 10.335. A zero normal leaves Position unchanged.
            Vector3 normal = standable.CollidedNormal;

            if (normal.X != 0)
            {
                Position = new Vector3(correctionDistance * normal.X + standable.PointOnPlane.X, Position.Y, Position.Z);
            }
            else if (normal.Y != 0)
            {
                Position = new Vector3(Position.X, correctionDistance * normal.Y + standable.PointOnPlane.Y, Position.Z);
            }
            else if (normal.Z != 0)
            {
                Position = new Vector3(Position.X, Position.Y, correctionDistance * normal.Z + standable.PointOnPlane.Z);
            }
        }

        /// <summary>
        /// Set Gun to full Ammo and Magazine
        /// </summary>
        public void FullAmmo()
        {
            // Both slots are refilled to maximum reserve and a full magazine, and an empty slot is
            // skipped. currentGun is one of these slots after every switch in this class, so it is
            // refilled too.
            if (primary != null)
            {
                primary.CurrentAmmoCapacity = primary.MaxAmmoCapacity;
                primary.CurrentMagazineCapacity = primary.MaxMagazineCapacity;
            }

            if (secondary != null)
            {
                secondary.CurrentAmmoCapacity = secondary.MaxAmmoCapacity;
                secondary.CurrentMagazineCapacity = secondary.MaxMagazineCapacity;
            }
        }

     #endregion
    }
}
