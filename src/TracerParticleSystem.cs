/*
 * TracerParticleSystem sets the particle settings for the tracer system that Weapon.Fire feeds
 * through ParticleManager. Its particles are small and fixed in size and live briefly, so each
 * shot leaves a thin, short-lived streak.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Particle3DSample;
#endregion

namespace ZeroGame
{    
    #region TracerParticleSystem class
    /// <summary>
    /// Custom particle system for rockettrail tracers.
    /// </summary>
    public class TracerParticleSystem : ParticleSystem
    {
        #region Initialization


        /// <summary>
        /// Creates the tracer particle system.
        /// </summary>
        public TracerParticleSystem(Game game, Microsoft.Xna.Framework.Content.ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Sets the particle settings for the shared tracer particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";           

            // The cap is high so that many bursts' tracers can be alive at once.
            settings.MaxParticles = 10000;

            // At 0, particles take none of the emitter's velocity.
            settings.EmitterVelocitySensitivity = 0f;

            // The start and end sizes are all 0.05, so particles neither grow nor shrink over
            // their 0.2-second life.
            settings.MinStartSize = .05f;
            settings.MaxStartSize = .05f;

            settings.MinEndSize = .05f;
            settings.MaxEndSize = .05f;
            settings.Duration = TimeSpan.FromSeconds(.2);

            settings.ProjectileParticlesPerSecond = 5000;
        }

        #endregion
    }


    #endregion
}
