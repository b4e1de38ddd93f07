/*
 * Base for drawable model objects: it holds position, orientation, scale and a model offset,
 * builds a world matrix from them, and draws every mesh of the model with BasicEffect. Setting
 * Position or Orientation to a value with a NaN element throws. The world matrix is rebuilt on
 * each Update and again at the start of Render, so drawing uses the current transform. Render
 * takes view and projection from the active camera and applies the entity's cull mode and tint. It
 * restores counter-clockwise culling afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    public abstract class Entity : ZeroGameComponent, ICollidable, IWorldObject, IRenderable, IViewable
    {
        private Matrix projection;
        private Matrix view;
        private Matrix world;
        private Model model;
        /// <summary>
        /// Absolute bone transforms, copied once in the constructor; Render places each mesh by its
        /// parent bone's matrix times world.
        /// </summary>
        private Matrix[] bones;
        private RasterizerState cullMode;
        /// <summary>
        /// Direction the model faces in its own space; Forward turns it by orientation.
        /// </summary>
        private Vector3 modelFacing;
        private Vector3 modelOffset;
        private Vector3 com;
        private Vector3 position;
        private Matrix orientation;
        private Vector3 scale;
        private Vector3 velocity;
        /// <summary>
        /// Diffuse colour used by Render; one in every channel leaves the model untinted.
        /// </summary>
        private Vector3 color = Vector3.One;
        private ParticleSystems onHitParticles;
        private ICamera fpCamera;
     
   
        public ParticleSystems OnHitParticles
        {
            get
            {
                return onHitParticles;
            }
            protected set
            {
                onHitParticles = value;
            }
        }

        public RasterizerState CullMode
        {
            get { return cullMode; }
            set { cullMode = value; }
        }

        public Model Model
        {
            get { return model; }
            set { model = value; }
        }

        public ICamera FirstPersonCamera
        {
            get { return fpCamera; }
            set { fpCamera = value; }
        }
        public Vector3 ModelOffset
        {
            get { return modelOffset; }
            set { modelOffset = value; }
        }

        public Matrix World
        {
            get { return world; }
            set { world = value; }
        }

        public Vector3 Hue
        {
            get { return color; }
            set { color = value; }
        }
        public Vector3 Forward
        {
            get
            {
                // TransformNormal ignores translation, so only the rotation part of orientation
                // turns modelFacing.
                return Vector3.TransformNormal(modelFacing, orientation);
            }
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                if (float.IsNaN(position.X) || float.IsNaN(position.Y) || float.IsNaN(position.Z))
                {
                    throw new ArgumentException("YOU FUCKING BROKE EVERYTHING");
                }
            }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public Vector3 Scale
        {
            get { return scale; }
        }

        public Matrix Orientation
        {
            get { return orientation; }
            set
            {
                // Checks all sixteen elements and throws before storing, so this setter never
                // leaves NaN in orientation.
                if (float.IsNaN(value.M11) || float.IsNaN(value.M12) || float.IsNaN(value.M13)
                || float.IsNaN(value.M14) || float.IsNaN(value.M21) || float.IsNaN(value.M22)
                || float.IsNaN(value.M23) || float.IsNaN(value.M24) || float.IsNaN(value.M31)
                || float.IsNaN(value.M32) || float.IsNaN(value.M33) || float.IsNaN(value.M34)
                || float.IsNaN(value.M41) || float.IsNaN(value.M42) || float.IsNaN(value.M43) || float.IsNaN(value.M44))
                    {
                        throw new ArgumentException("WHAT THE FUCK ARE YOU DOING?");
                }
                orientation = value;
            }
        }
        public Vector3 Up
        {
            get
            {
                // The matrix's Up row; with an identity orientation it is (0,1,0).
                return orientation.Up;
            }
        }
        public Entity(Game game, Model model, Vector3 modelOffset, Vector3 modelFacing, Vector3 position, Matrix orientation, Vector3 scale)
            : base(game)
        {
            this.model = model;
            this.modelFacing = modelFacing;
            this.modelOffset = modelOffset;
            this.scale = scale;
          
            velocity = Vector3.Zero;
            // Position and Orientation go through their setters so the NaN checks apply, and both
            // must be set before CalcWorld reads them.
            Position = position;
            Orientation = orientation;
            CalcWorld();
            // model must be non-null here; Bones.Count sizes the array before the copy fills it.
            bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);
       
            cullMode = RasterizerState.CullCounterClockwise;

            onHitParticles = ParticleSystems.None;

              
           
        }

        public Entity(Game game, Model model, Vector3 modelOffset, Vector3 modelFacing)
            : this(game, model, modelOffset, modelFacing, Vector3.Zero, Matrix.Identity, Vector3.One)
        {

        }

        public override void Update(GameTime gameTime)
        {
            CalcWorld();
            base.Update(gameTime);
        }

        public void CalcWorld()
        {
            // Scale, then rotate, then move, with the offset rotated along with the entity before
            // it is added to position. For example, modelOffset (0,1,0), identity orientation and
            // position (5,0,0) give translation (5,1,0).
            world   =  Matrix.CreateScale(scale) * orientation * Matrix.CreateTranslation(position + Vector3.Transform(modelOffset, orientation));
        }

        public void SetCamera(ICamera camera)
        {
            projection = camera.ProjectionMatrix;
            view = camera.ViewMatrix;
        }

        public virtual void Render()
        {

            // Camera matrices are refreshed on every draw, so a change of active camera takes
            // effect on the next frame.
            SetCamera(CameraManager.ActiveCamera);
            CalcWorld();
            Game.GraphicsDevice.RasterizerState = cullMode;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.DiffuseColor = color;
                    effect.EnableDefaultLighting(); 
                    effect.View = view;
                    effect.Projection = projection;
                    effect.World = bones[mesh.ParentBone.Index] * world;

                    // Only an exact Cube takes this path; subclasses of Cube fail the type test.
                    // It puts a wrapping anisotropic sampler in slot 0 and applies the "aluminum"
                    // texture.
                    if (GetType() == typeof(Cube))
                    {
                        effect.TextureEnabled = true;
                        SamplerState ss = new SamplerState();
                        ss.AddressU = TextureAddressMode.Wrap;
                        ss.AddressV = TextureAddressMode.Wrap;
                        ss.AddressW = TextureAddressMode.Wrap;
                        ss.Filter = TextureFilter.Anisotropic;
                        ss.MaxAnisotropy = 16;
                        ss.MaxMipLevel = 8;
                        ss.MipMapLevelOfDetailBias = 8;
                        effect.GraphicsDevice.SamplerStates[0] = ss;

                        effect.Texture = ContentManager.Texture("aluminum");
                    }
                }
                mesh.Draw();
            }
            // Restores the default so later draws are not affected by this entity's cull mode.
            Game.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
