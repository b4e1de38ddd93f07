/*
 * Camera contract that the game can initialize and update like a component, exposing view,
 * projection and orientation.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public interface ICamera : IGameComponent, IUpdateable
    {
        Matrix ViewMatrix { get; }
        Matrix ProjectionMatrix { get; set; }
        Vector3 Forward { get; set; }
        Vector3 Position { get; }
        Vector3 Up { get; set; }

        void Deinitialize();
    }
}
