/*
 * Stand-in for the XNA Particle3DSample's ParticleSystem: a subclass fills in the settings; live
 * particles move with their velocity, grow from their start size to their end size and age out
 * after Duration; they are drawn as camera-facing quads of the settings' texture with its blend
 * state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    public abstract class ParticleSystem : DrawableGameComponent
    {
        private struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public TimeSpan Born;
            public float StartSize;
            public float EndSize;
        }

        private ParticleSettings settings = new ParticleSettings();
        private ContentManager content;
        private BasicEffect effect;
        private List<Particle> particles = new List<Particle>();
        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.Identity;
        private TimeSpan now;
        private Random random = new Random();

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        public ParticleSettings Settings
        {
            get { return settings; }
        }

        public override void Initialize()
        {
            InitializeSettings(settings);
            base.Initialize();
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public new void LoadContent()
        {
            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.Texture = content.Load<Texture2D>("Textures/" + settings.TextureName);
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particles.Count >= settings.MaxParticles)
                return;

            Particle particle = new Particle();
            particle.Position = position;
            particle.Velocity = velocity * settings.EmitterVelocitySensitivity;
            particle.Born = now;
            particle.StartSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, (float)random.NextDouble());
            particle.EndSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, (float)random.NextDouble());
            particles.Add(particle);
        }

        public override void Update(GameTime gameTime)
        {
            now = gameTime.TotalGameTime;
            particles.RemoveAll(p => now - p.Born > settings.Duration);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (particles.Count == 0)
                return;

            Matrix camera = Matrix.Invert(view);
            VertexPositionTexture[] vertices = new VertexPositionTexture[particles.Count * 6];
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                float age = (float)((now - p.Born).TotalSeconds / settings.Duration.TotalSeconds);
                float half = MathHelper.Lerp(p.StartSize, p.EndSize, age) / 2;
                // Particles here keep a constant velocity and carry no gravity, rotation, colour
                // or random velocity, while the sample's ParticleSystem moves them in a vertex
                // shader using the gravity, velocity and rotation settings.
                Vector3 centre = p.Position + p.Velocity * (float)(now - p.Born).TotalSeconds;
                Vector3 right = camera.Right * half, up = camera.Up * half;

                vertices[i * 6] = new VertexPositionTexture(centre - right + up, new Vector2(0, 0));
                vertices[i * 6 + 1] = new VertexPositionTexture(centre + right + up, new Vector2(1, 0));
                vertices[i * 6 + 2] = new VertexPositionTexture(centre - right - up, new Vector2(0, 1));
                vertices[i * 6 + 3] = vertices[i * 6 + 2];
                vertices[i * 6 + 4] = vertices[i * 6 + 1];
                vertices[i * 6 + 5] = new VertexPositionTexture(centre + right - up, new Vector2(1, 1));
            }

            GraphicsDevice.BlendState = settings.BlendState;
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            effect.View = view;
            effect.Projection = projection;
            effect.World = Matrix.Identity;
            effect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, particles.Count * 2);

            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
