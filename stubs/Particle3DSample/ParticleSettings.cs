/*
 * Stand-in for the XNA Particle3DSample's ParticleSettings: only the settings this game's particle
 * systems set or read, with plain defaults.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    public class ParticleSettings
    {
        /// <summary>Texture under Content/Textures.</summary>
        public string TextureName = null;

        public int MaxParticles = 100;

        /// <summary>How long each particle lives.</summary>
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        /// <summary>Share of the emitter's velocity a particle keeps.</summary>
        public float EmitterVelocitySensitivity = 1;

        public float MinStartSize = 1;
        public float MaxStartSize = 1;
        public float MinEndSize = 1;
        public float MaxEndSize = 1;

        public BlendState BlendState = BlendState.NonPremultiplied;

        /// <summary>Rate at which a projectile's trail emitter leaves particles.</summary>
        public float ProjectileParticlesPerSecond = 100;

        /// <summary>Distance a projectile flies each frame.</summary>
        public float ProjectileSpeed = 1;

        /// <summary>Particles emitted where a shot strikes.</summary>
        public int OnHitParticles = 0;
    }
}
