using Microsoft.Xna.Framework;

namespace ZeroGame
{
    /// <summary>
    /// Objects to stand on.
    /// </summary>
    public interface IStandable : ICollidable
    {
        /// <summary>
        /// Method to check what up direction a stable interface has at the position.
        /// </summary>
        /// <param name="checkPosition">Exact position to check.</param>
        /// <returns>Normalized upwards floor direction.</returns>
        Vector3 GetRelativeUp(Vector3 checkPosition);

        /// <summary>
        /// Encapulates the physical body of the object.
        /// </summary>
        BoundingBox BoundingBox { get; set; }

        /// <summary>
        /// The normal of the surface of the object that collided with another object.
        /// </summary>
        Vector3 CollidedNormal { get; set; }

        /// <summary>
        /// The point on the surface of the object that collided with anothe robject.
        /// </summary>
        Vector3 PointOnPlane { get; set; }
    }

}
