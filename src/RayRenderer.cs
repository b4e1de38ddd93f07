/*
 * Draws a debug ray as a line segment with a four-line arrowhead at its far end, using one shared
 * BasicEffect. GraphicsDevice must be assigned before the first Render, because the effect is
 * built from it on that call and then kept. Each call sets the color and matrices, draws, and puts
 * back the device's previous rasterizer state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    /// <summary>
    /// A class for rendering rays
    /// </summary>
    public static class RayRenderer
    {
        /// <summary>
        /// XNA line element
        /// </summary>
        static BasicEffect effect;
        /// <summary>
        /// XNA graphics device
        /// </summary>
        static GraphicsDevice graphicsDevice;
        /// <summary>
        /// List of rays
        /// </summary>
        static List<Ray> rays;
        /// <summary>
        /// XNA vertices
        /// </summary>
        private static VertexPositionColor[] verts = new VertexPositionColor[2];

        /// <summary>
        /// The arrowhead in local space has its tip at the origin and four barbs half a unit back
        /// along -Z, each offset half a unit on X or Y. Its size is in world units and does not
        /// depend on the ray's length.
        /// </summary>
        static VertexPositionColor[] arrowVerts = new VertexPositionColor[]
        {
            new VertexPositionColor(Vector3.Zero, Color.White),
            new VertexPositionColor(new Vector3(.5f, 0, -.5f), Color.White),
            new VertexPositionColor(new Vector3(-.5f, 0, -.5f), Color.White),
            new VertexPositionColor(new Vector3(0, .5f, -.5f), Color.White),
            new VertexPositionColor(new Vector3(0, -.5f, -.5f), Color.White)
        };

        static int[] arrowIndexs = new int[]
        {
            0,1,
            0,2,
            0,3,
            0,4
        };

        /// <summary>
        /// Gets or sets the graphics device of the renderer
        /// </summary>
        public static GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
            set { graphicsDevice = value; }
        }

        /// <summary>
        /// Renders a ray
        /// </summary>
        public static void Render(Ray ray, float length, Matrix view, Matrix projection, Color color)
        {
            if (effect == null)
            {
                effect = new BasicEffect(graphicsDevice);
                // With vertex colors off, the White stored in the vertices is ignored and
                // DiffuseColor plus Alpha give the drawn color. For example, A of 128 gives an
                // alpha of 128/255, about 0.5.
                effect.VertexColorEnabled = false;
                effect.LightingEnabled = false;
            }

            verts[0] = new VertexPositionColor(ray.Position, Color.White);
            verts[1] = new VertexPositionColor(ray.Position + ray.Direction * length, Color.White);

            effect.DiffuseColor = color.ToVector3();
            effect.Alpha = color.A / 255.0f;
            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;

            RasterizerState oldRS = graphicsDevice.RasterizerState;

            graphicsDevice.RasterizerState = RasterizerState.CullNone;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                effect.World = Matrix.Identity;
                pass.Apply();

                graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, verts, 0, 1);

                // Inverting a look-at view matrix from the end toward the start gives a world
                // matrix that puts the local origin at the ray's end and maps local -Z toward the
                // start, so the barbs trail back along the shaft. Left replaces Up when Direction
                // points straight up or down, because a look-at needs an up vector that is not
                // parallel to the viewing direction.
                effect.World = Matrix.Invert(Matrix.CreateLookAt(verts[1].Position, verts[0].Position, Vector3.Cross(ray.Direction, Vector3.Up) == Vector3.Zero ? Vector3.Left : Vector3.Up));
                pass.Apply();

                graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, arrowVerts, 0, 5, arrowIndexs, 0, 4);
            }
            graphicsDevice.RasterizerState = oldRS;
        }
    }
}
