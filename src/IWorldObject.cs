using Microsoft.Xna.Framework;
using System;

namespace ZeroGame
{
    /// <summary>
    /// Object to place into the game world and query for rendering.
    /// </summary>
    public interface IWorldObject
    {
        /// <summary>
        /// The place in the world this object is located at.
        /// </summary>
        Vector3 Position { get; set; }

        /// <summary>
        /// The direction this object is facting.
        /// </summary>
        Vector3 Forward { get; }
    }
}
