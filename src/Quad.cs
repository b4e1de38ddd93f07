/*
 * Draws a flat textured rectangle in 3D from a width, a height, a center origin, a facing normal
 * and an up vector. The constructor allocates four vertices, a fixed two-triangle index list and a
 * BasicEffect bound to the texture, then builds the corners through CalcVerticies, which every
 * geometry setter calls again. Render reads the active camera's matrices each frame, installs a
 * wrapping point sampler and draws the two triangles.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ZeroGame {
  public class Quad : IRenderable, IViewable {
    #region Variables
    public float Width {
      get { return width; }
      set {
        width = value;
        CalcVerticies();
      }
    }

    /// <summary>
    /// Computed once in the constructor from the first corner positions; the geometry setters
    /// rebuild only the vertices, so this box keeps its old extent unless it is assigned.
    /// </summary>
    public BoundingBox BoundingBox {
      get { return boundingBox; }
      set { boundingBox = value; }
    }

    public float Height {
      get { return height; }
      set {
        height = value;
        CalcVerticies();
      }
    }

    public Vector3 Origin {
      get { return origin; }
      set {
        origin = value;
        CalcVerticies();
      }
    }

    public Vector3 Normal {
      get { return normal; }
      set {
        normal = value;
        CalcVerticies();
      }
    }

    public Vector3 Up {
      get { return up; }
      set {
        up = value;
        CalcVerticies();
      }
    }

    int TEXTURESIZE = 5;
    VertexPositionNormalTexture[] vertices;
    short[] indexes;
    BasicEffect effect;
    Texture2D texture;
    float width;
    float height;
    Vector3 normal;
    Vector3 origin;
    Vector3 up;
    /// <summary>
    /// Diffuse tint given to the effect on each pass; only the constructor sets it, to white.
    /// </summary>
    Vector3 color;
    BoundingBox boundingBox;
    Random random = new Random();
    #endregion

    public Quad(Texture2D texture, float width, float height, Vector3 origin, Vector3 normal, Vector3 up) {
      this.texture = texture;
      this.width = width;
      this.height = height;
      this.origin = origin;
      this.normal = normal;
      this.up = up;
      vertices = new VertexPositionNormalTexture[4];
      indexes = new short[6];
      effect = new BasicEffect(texture.GraphicsDevice);
      effect.TextureEnabled = true;
      effect.Texture = texture;
      effect.World = Matrix.Identity;
      // Must run after the vertex array is allocated, because it writes into that array.
      CalcVerticies();
      // Triangles 0-1-2 and 2-1-3 split the quad along the diagonal from corner 1 to corner 2.
      indexes[0] = 0;
      indexes[1] = 1;
      indexes[2] = 2;
      indexes[3] = 2;
      indexes[4] = 1;
      indexes[5] = 3;
      color = Vector3.One; 
      List<Vector3> points = new List<Vector3>();
      foreach (VertexPositionNormalTexture v in vertices) {
        points.Add(v.Position);
      }
      boundingBox = BoundingBox.CreateFromPoints(points);
    }

    public Quad(Texture2D texture, float width, float height)
      : this(texture, width, height, Vector3.Zero, Vector3.Backward, Vector3.Up) {

    }

    private void CalcVerticies() {
      Vector3 right = Vector3.Cross(normal, up); // direction pointing "right" from the normal
      // With origin zero, width 10, height 4, normal Backward and up Up, right is (-1,0,0), so
      // corners 1 and 3 are (-5,2,0) and (5,2,0), and corners 0 and 2 drop by the height to
      // (-5,-2,0) and (5,-2,0).
      Vector3 topCenter = (up * height / 2) + origin;
      vertices[1].Position = topCenter + right * width / 2;
      vertices[3].Position = topCenter - right * width / 2;
      vertices[0].Position = vertices[1].Position - Up * height;
      vertices[2].Position = vertices[3].Position - Up * height;
      vertices[0].Normal = normal;
      vertices[1].Normal = normal;
      vertices[2].Normal = normal;
      vertices[3].Normal = normal;
      // Tile counts truncate: width 12 casts to 12 and divides to 2, and any height under 5 gives
      // 0. U runs along the height and V along the width, each reaching its tile count at the far
      // edge.
      int widthTiles = (int)width / TEXTURESIZE;
      int heightTiles = (int)height / TEXTURESIZE;
      vertices[0].TextureCoordinate = new Vector2(0, 0);
      vertices[1].TextureCoordinate = new Vector2(heightTiles, 0);
      vertices[2].TextureCoordinate = new Vector2(0, widthTiles);
      vertices[3].TextureCoordinate = new Vector2(heightTiles, widthTiles);
    }

    /// <summary>
    /// World stays identity, so the corners are already in world space.
    /// </summary>
    public void SetCamera(ICamera camera) {
      effect.Projection = camera.ProjectionMatrix;
      effect.View = camera.ViewMatrix;
    }

    public void Render()
    {
        SetCamera(CameraManager.ActiveCamera);
        foreach (EffectPass pass in effect.CurrentTechnique.Passes)
        {
            pass.Apply();
            effect.DiffuseColor = color;
            // Wrap addressing is what lets texture coordinates above 1 repeat the texture across
            // the quad.
            SamplerState samplerState = new SamplerState();
            samplerState.AddressU = TextureAddressMode.Wrap;
            samplerState.AddressV = TextureAddressMode.Wrap;
            samplerState.AddressW = TextureAddressMode.Wrap;
            samplerState.Filter = TextureFilter.Point;
            samplerState.MaxAnisotropy = 16;
            samplerState.MaxMipLevel=8;
            samplerState.MipMapLevelOfDetailBias = 8;
            effect.GraphicsDevice.SamplerStates[0] = samplerState;
            effect.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, indexes, 0, 2);
        }
    }
  }
}
