/*
 * Picks a random spawn point from a static list shared by the whole game. It falls back to a fixed
 * point when the list is empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    class SpawnManager
    {
        private static SpawnManager singleton = null;

        private static Random randGenerator = null;
        public static List<SpawnPoint> Points
        {
            get { return SpawnManager.points; }
            set { SpawnManager.points = value; }
        }


        private static List<SpawnPoint> points = null;
        public SpawnManager(Game game)
        {
            if (SpawnManager.singleton != null)
            {
                // Only one SpawnManager may be built; a second construction throws.
                throw new SingletonException(GetType());
            }
            else
            {
                SpawnManager.singleton = this;
            }
            // GetSpawn uses this generator, so it needs a SpawnManager to have been constructed
            // first.
            randGenerator = new Random();
        }

        public static SpawnPoint GetSpawn()
        {
            // Points must be assigned before GetSpawn is called, since the list starts out null.
            if (points.Count > 0)
            {
                // Next() is never negative, so the modulo always gives a valid index. For example,
                // 7 % 3 picks index 1.
                return points[randGenerator.Next() % points.Count];
            }
            else
            {
                return new SpawnPoint(new Vector3(0.5f), Vector3.Up);
            }
        }
    }
}
