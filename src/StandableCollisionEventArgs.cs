/*
 * Event data that pairs the colliding object with the IStandable it collided with.
 */
using System;

namespace ZeroGame
{
	public class StandableCollisionEventArgs : EventArgs
	{
		public ICollidable Collider;
		public IStandable Collidee;

		public StandableCollisionEventArgs(ICollidable collider, IStandable collidee)
		{
			Collider = collider;
			Collidee = collidee;
		}
	}
}
