/*
 * Carries the Human player that an event concerns to its handlers.
 */
using System;

namespace ZeroGame
{
	public class PlayerEventArgs : EventArgs
	{
		public Human Player;

		public PlayerEventArgs(Human player)
		{
			Player = player;
		}
	}
}
