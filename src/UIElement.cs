/*
 * Serializable data holding an asset name and a screen location, with no behaviour.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame {
  [Serializable]
  public class UIElement {
    public string AssetName;
    public Vector2 Location;

    public UIElement() { }
  }
}
