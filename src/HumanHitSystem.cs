/*
 * Sets up the particle system used for hit effects. It draws the "fire" texture with additive
 * blending and allows up to 10000 particles. Each particle grows from size 1 to an end size
 * between 2 and 5, and 100 are emitted per hit.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particle3DSample;

namespace ZeroGame
{
    public class HumanHitSystem : ParticleSystem
    {
        public HumanHitSystem(Game game, Microsoft.Xna.Framework.Content.ContentManager content)
            : base(game, content)
        {

        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            settings.MaxParticles = 10000;

            settings.MinStartSize = 1;
            settings.MaxStartSize = 1;

            settings.MinEndSize = 2;
            settings.MaxEndSize = 5;

            settings.BlendState = BlendState.Additive;

            // Sets how many particles a single hit emits.
            settings.OnHitParticles = 100;
        }
    }
}
