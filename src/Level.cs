/*
 * Serializable level description holding box positions, wall shapes, spawn points and the asset
 * names for the box model and wall texture. The static Get methods turn a loaded Level into game
 * objects: one Cube per box position sharing the BoxAssetName model, and one Wall per LevelWall
 * sharing the WallAssetName texture. Each GetWalls call constructs new walls, and the Wall
 * constructor registers each of them for collision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame {
  /// <summary>
  /// Contains information about walls, the ground, and collidable items.
  /// </summary>
  [Serializable]
  public class Level {
    public List<Vector3> Boxes;
    public List<LevelWall> Walls;
    public List<SpawnPoint> SpawnPoints;
    public string BoxAssetName;
    public string WallAssetName;

    /// <summary>
    /// Converts a level object into the appropriate in-game items.
    /// </summary>
    public static List<Cube> GetBoxes(Game game, Level level) {
      List<Cube> ls = new List<Cube>(level.Boxes.Count);
      foreach (Vector3 v in level.Boxes) {
        ls.Add(new Cube(game, ContentManager.Model(level.BoxAssetName), v));
      }
      return ls;
    }

    /// <summary>
    /// Converts a level object into the appropriate in-game items.
    /// </summary>
    public static List<Wall> GetWalls(Level level) {
      List<Wall> ls = new List<Wall>(level.Walls.Count);
      foreach (LevelWall v in level.Walls) {
        ls.Add(new Wall(ContentManager.Texture(level.WallAssetName), v.Width, v.Height, v.Origin, v.Normal, v.Up));
      }
      return ls;
    }

    /// <summary>
    /// Converts a level object into the appropriate in-game items.
    /// </summary>
    public static List<SpawnPoint> GetSpawns(Level level) {
      List<SpawnPoint> ls = new List<SpawnPoint>(level.SpawnPoints.Count);
      foreach (SpawnPoint v in level.SpawnPoints) {
        // Builds a new SpawnPoint from each stored one's Location and Direction instead of
        // returning the stored objects.
        ls.Add(new SpawnPoint(v.Location, v.Direction));
      }
      return ls;
    }
  }
}
