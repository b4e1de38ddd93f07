/*
 * Owns the game's particle systems, keyed by ParticleSystems, and the projectiles in flight.
 * AddProjectile casts a ray through CollisionManager to find what a shot will strike and how far
 * away it is. Update then moves each projectile one velocity step per frame with a trail emitter
 * until it covers that distance, spawns the target's hit particles there and drops the projectile.
 * Every system is updated and drawn each frame against the active camera. The static methods go
 * through the single instance, so the constructor must have run first.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Particle3DSample;

namespace ZeroGame
{
	public class ParticleManager : DrawableGameComponent
	{
        /// <summary>
        /// Velocity is the displacement per Update, so its length is the distance covered per
        /// frame; MaxDistance is where the shot stops.
        /// </summary>
        class ZeroProjectile
        {
            public ParticleEmitter TrailEmitter;

            public Vector3 Position;
            public Vector3 Velocity;
            public float CurrentDistance;
            public float MaxDistance;

            public ICollidable Target;

            public ZeroProjectile(ParticleEmitter trailEmitter, Vector3 position, Vector3 velocity, float currentDistance, float maxDistance, ICollidable target)
            {
                TrailEmitter = trailEmitter;

                Position = position;
                Velocity = velocity;
                CurrentDistance = currentDistance;
                MaxDistance = maxDistance;

                Target = target;
            }
        }

        private static ParticleManager singleton = null;
        private Dictionary<ParticleSystems, ParticleSystem> particleSystems;
        private List<ZeroProjectile> projectiles;

		/// <summary>
		/// initializes resources.
		/// </summary>
		/// <param name="game"></param>
		public ParticleManager(Game game)
			: base(game)
		{
            if (singleton != null)
            {
                throw new SingletonException(GetType());
            }
            singleton = this;

            particleSystems = new Dictionary<ParticleSystems, ParticleSystem>();
            projectiles = new List<ZeroProjectile>();
			// register this component with the game
			game.Components.Add(this);
		}

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < projectiles.Count; i++)
            {
                ZeroProjectile projectile = projectiles[i];

                projectile.CurrentDistance += projectile.Velocity.Length();
                // On arrival a Cube target is tinted red, the target's hit particles are spawned, and
                // then the projectile is removed.
                if (projectile.CurrentDistance >= projectile.MaxDistance)
                {
                    if (projectile.Target != null && projectile.Target.GetType() == typeof(Cube))
                    {
                        ((Cube)projectile.Target).Hue = new Vector3(1f, 0f, 0f);
                    }

                    // Places the projectile exactly at MaxDistance by moving only the rest of the
                    // way from its previous position. With speed 3 and MaxDistance 10 it is at 9
                    // after three frames; the fourth frame makes CurrentDistance 12 and moves it
                    // 10 - 12 + 3 = 1, so it lands at 10.
                    projectile.Position += Vector3.Normalize(projectile.Velocity) * (projectile.MaxDistance - projectile.CurrentDistance + projectile.Velocity.Length());

                    // The target's hit particles burst where the shot struck.
                    if (projectile.Target != null && projectile.Target.OnHitParticles != ParticleSystems.None)
                    {
                        // The target's OnHitParticles must name a registered system, or the
                        // dictionary lookup throws KeyNotFoundException.
                        ParticleSystem hitSystem = particleSystems[projectile.Target.OnHitParticles];
                        for (int n = 0; n < hitSystem.Settings.OnHitParticles; n++)
                            hitSystem.AddParticle(projectile.Position, Vector3.Zero);
                    }

                    projectiles.Remove(projectile);
                    // Steps back so the element that shifted into this index is not skipped.
                    i--;
                }
                else
                {
                    projectile.Position += projectile.Velocity;

                    projectile.TrailEmitter.Update(gameTime, projectile.Position);
                }
            }

            foreach (ParticleSystem particleSystem in particleSystems.Values)
            {
                if (CameraManager.ActiveCamera != null)
                {
                    particleSystem.SetCamera(CameraManager.ActiveCamera.ViewMatrix, CameraManager.ActiveCamera.ProjectionMatrix);
                }
                particleSystem.Update(gameTime);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // With no active camera nothing is drawn, and Update leaves each system's camera as it
            // was.
            if (CameraManager.ActiveCamera != null)
            {
                foreach (ParticleSystem particleSystem in particleSystems.Values)
                {
                    particleSystem.Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }

        public static void AddParticleSystem(ParticleSystems identifier, ParticleSystem system)
        {
            // Dictionary.Add throws on a duplicate identifier before the system is initialized.
            // Otherwise the system is initialized and its content loaded at once.
            singleton.particleSystems.Add(identifier, system);
            system.Initialize();
            system.LoadContent();
        }

        public static void AddProjectile(ParticleSystems particleSystem, Vector3 position, Vector3 velocity)
        {
            if (!PlayState.Loaded) { return; }
            Ray r = new Ray(position, velocity);
            float dist;
            ICollidable target = CollisionManager.RayCollideCollidable(r, out dist);
            // A ray that hits nothing gives a null target, whose trail flies on.
            if (target != null && target.GetType() == typeof(Human)) dist = Vector3.Distance(((Human)target).Position, position); //if it's a player recalculate distance

            // The trail emitter takes its rate from the chosen system's settings and starts at the
            // shot's origin. The stopping distance is the ray hit's, or the straight-line distance
            // to a player's position.
            singleton.projectiles.Add(new ZeroProjectile(new ParticleEmitter(singleton.particleSystems[particleSystem], singleton.particleSystems[particleSystem].Settings.ProjectileParticlesPerSecond, position), position, velocity, 0, dist, target));
        }

        public static void RemoveAllParticles()
        {
            // Only projectiles are dropped, and with them their trail emitters; particles already
            // in the systems are left alone.
            singleton.projectiles.Clear();
        }

        public static ParticleSettings GetSettings(ParticleSystems system)
        {
            return singleton.particleSystems[system].Settings;
        }
	}
}
