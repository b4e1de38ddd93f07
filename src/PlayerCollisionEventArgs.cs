/*
 * Carries the two humans in a player collision as public fields that the constructor fills.
 */
using System;

using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public class PlayerCollisionEventArgs : EventArgs
    {
        public Human Collider;
        public Human Collidee;
        public PlayerCollisionEventArgs(Human collider, Human collidee)
        {
            this.Collider = collider;
            this.Collidee = collidee;
        }
    }
}
