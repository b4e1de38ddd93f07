/*
 * Turns a Quad into a collidable, standable world object: CollidedNormal and Forward both alias
 * the quad's Normal, and Position and PointOnPlane both alias its Origin, so setting any of them
 * rebuilds the vertices. Each wall registers itself with CollisionManager when constructed.
 * GetRelativeUp returns the normal for any point, and OnHitParticles always reports None.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ZeroGame {
  public class Wall : Quad, IStandable, ICollidable, IWorldObject {
    #region Variables
    public Vector3 CollidedNormal {
      get { return Normal; }
      set { Normal = value; }
    }
    public Vector3 Forward {
      get { return Normal; }
      set { Normal = value; }
    }
    public Vector3 Position {
      get { return Origin; }
      set { Origin = value; }
    }
    public Vector3 PointOnPlane {
      get { return Origin; }
      set { Origin = value; }
    }

    public ParticleSystems OnHitParticles {
      get { return onHitParticles; }
    }
    #endregion
    
    ParticleSystems onHitParticles = ParticleSystems.None;

    public Wall(Texture2D texture, float width, float height, Vector3 origin, Vector3 normal, Vector3 up)
      : base(texture, width, height, origin, normal, up) {
      CollisionManager.Register(this);
      // Runs after the base constructor has built the box. Each bound only grows, so the maxima
      // cover every wall built so far, and a smaller wall leaves them unchanged.
      if (BoundingBox.Max.X > CollisionManager.maxx) CollisionManager.maxx = BoundingBox.Max.X;
      if (BoundingBox.Max.Y > CollisionManager.maxy) CollisionManager.maxy = BoundingBox.Max.Y;
      if (BoundingBox.Max.Z > CollisionManager.maxz) CollisionManager.maxz = BoundingBox.Max.Z;
    }

    public Wall(Texture2D texture, float width, float height)
      : this(texture, width, height, Vector3.Zero, Vector3.Backward, Vector3.Up) {

    }
    public Vector3 GetRelativeUp(Vector3 checkPosition) {
      return Normal;
    }
  }
}
