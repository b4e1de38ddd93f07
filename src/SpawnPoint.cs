/*
 * SpawnPoint is a serializable value holding where a player appears and which way the player
 * faces.
 */
using Microsoft.Xna.Framework;
using System;
namespace ZeroGame
{
    /// <summary>
    /// The data for a spawn point
    /// </summary>
    [Serializable]
    public struct SpawnPoint
    {
        /// <summary>
        /// The cartitian location of the spawn point
        /// </summary>
        public Vector3 Location;

        /// <summary>
        /// The initial direction of the player after spawning
        /// </summary>
        public Vector3 Direction;

        public SpawnPoint(Vector3 location, Vector3 direction)
        {
            Location = location;
            Direction = direction;
        }
    }
}
