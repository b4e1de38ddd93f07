/*
 * Stand-in for the XNA Particle3DSample's ParticleEmitter: each Update leaves particles spread
 * evenly along the path from the last position to the new one, as many as its rate gives for the
 * elapsed time, carrying fractions over to the next frame.
 */
using Microsoft.Xna.Framework;

namespace Particle3DSample
{
    public class ParticleEmitter
    {
        private ParticleSystem particleSystem;
        private float particlesPerSecond;
        private Vector3 position;
        private float pending;

        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            this.particlesPerSecond = particlesPerSecond;
            this.position = initialPosition;
        }

        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            pending += particlesPerSecond * seconds;
            int count = (int)pending;
            pending -= count;

            Vector3 velocity = seconds > 0 ? (newPosition - position) / seconds : Vector3.Zero;
            for (int i = 1; i <= count; i++)
                particleSystem.AddParticle(Vector3.Lerp(position, newPosition, (float)i / count), velocity);

            position = newPosition;
        }
    }
}
