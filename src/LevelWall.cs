/*
 * A serializable wall record with origin, facing normal, up direction, width and height, plus the
 * public parameterless constructor that XmlSerializer requires.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    [Serializable]
    public class LevelWall
    {
        public float Height;
        public Vector3 Normal;
        public Vector3 Origin;
        public Vector3 Up;
        public float Width;

        public LevelWall() { }
    }
}
