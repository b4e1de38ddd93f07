/*
 * Stand-in for the XNA sample's DebugShapeRenderer: boxes and spheres queued during a frame are
 * drawn as coloured lines on the next Draw, and the queue is then cleared.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Shapes added between two calls to Draw are shown for that one Draw and then dropped, so anything
/// that must stay visible has to be added again every frame.
/// </summary>
public static class DebugShapeRenderer
{
    private const int SphereSegments = 24;

    private static GraphicsDevice graphics;
    private static BasicEffect effect;
    private static List<VertexPositionColor> lines = new List<VertexPositionColor>();

    public static void Initialize(GraphicsDevice graphicsDevice)
    {
        graphics = graphicsDevice;
        effect = new BasicEffect(graphicsDevice);
        effect.VertexColorEnabled = true;
        effect.LightingEnabled = false;
    }

    public static void AddBoundingBox(BoundingBox box, Color color)
    {
        Vector3[] c = box.GetCorners();
        // Corners 0-3 are the near face and 4-7 the far face, each in the same winding.
        for (int i = 0; i < 4; i++)
        {
            AddLine(c[i], c[(i + 1) % 4], color);
            AddLine(c[i + 4], c[(i + 1) % 4 + 4], color);
            AddLine(c[i], c[i + 4], color);
        }
    }

    public static void AddBoundingSphere(BoundingSphere sphere, Color color)
    {
        // One circle in each axis plane.
        for (int i = 0; i < SphereSegments; i++)
        {
            float a = MathHelper.TwoPi * i / SphereSegments;
            float b = MathHelper.TwoPi * (i + 1) / SphereSegments;
            Vector2 p = new Vector2((float)System.Math.Cos(a), (float)System.Math.Sin(a)) * sphere.Radius;
            Vector2 q = new Vector2((float)System.Math.Cos(b), (float)System.Math.Sin(b)) * sphere.Radius;
            AddLine(sphere.Center + new Vector3(p.X, p.Y, 0), sphere.Center + new Vector3(q.X, q.Y, 0), color);
            AddLine(sphere.Center + new Vector3(p.X, 0, p.Y), sphere.Center + new Vector3(q.X, 0, q.Y), color);
            AddLine(sphere.Center + new Vector3(0, p.X, p.Y), sphere.Center + new Vector3(0, q.X, q.Y), color);
        }
    }

    public static void Draw(GameTime gameTime, Matrix view, Matrix projection)
    {
        if (lines.Count > 0)
        {
            effect.View = view;
            effect.Projection = projection;
            effect.World = Matrix.Identity;
            effect.CurrentTechnique.Passes[0].Apply();
            graphics.DrawUserPrimitives(PrimitiveType.LineList, lines.ToArray(), 0, lines.Count / 2);
        }
        lines.Clear();
    }

    private static void AddLine(Vector3 start, Vector3 end, Color color)
    {
        lines.Add(new VertexPositionColor(start, color));
        lines.Add(new VertexPositionColor(end, color));
    }
}
