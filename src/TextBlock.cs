/*
 * Draws one string with a SpriteFont through a SpriteBatch supplied by the caller, applying
 * position, origin, rotation, scale and tint in a single DrawString call. Width and Height measure
 * the current text each time they are read and multiply it by scale, so they follow changes to the
 * text. Render never calls Begin or End, so it must run between the caller's Begin and End on that
 * batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame {
  /// <summary>
  /// Draws a block of text to the screen.
  /// </summary>
  public class TextBlock : IRenderable {
    #region Variables
    /// <summary>
    /// The height of this TextBlock.
    /// </summary>
    public float Height { get { return font.MeasureString(text).Y * scale.Y; } }

    /// <summary>
    /// The origin of this TextBlock. By default is the upper-left corner.
    /// </summary>
    public Vector2 Origin { get { return origin; } set { origin = value; } }

    /// <summary>
    /// The position of this TextBlock.
    /// </summary>
    public Vector2 Position { get { return position; } set { position = value; } }

    /// <summary>
    /// The rotation of this TextBlock in radians.
    /// </summary>
    public float Rotation { get { return rotation; } set { rotation = MathHelper.WrapAngle(value); } }

    /// <summary>
    /// The scale of this TextBlock.
    /// </summary>
    public Vector2 Scale { get { return scale; } set { scale = value; } }

    /// <summary>
    /// The text to draw.
    /// </summary>
    public string Text { get { return text; } set { text = value; } }

    /// <summary>
    /// The color to tint this TextBlock.
    /// </summary>
    public Color Tint { get { return tint; } set { tint = value; } }

    /// <summary>
    /// The width of this TextBlock.
    /// </summary>
    public float Width { get { return font.MeasureString(text).X * scale.X; } }

    /// <summary>
    /// Calculates and returns the destinationRectangle of this TextBlock.
    /// </summary>
    public Rectangle DestinationRectangle { get { return new Rectangle((int)(position.X - origin.X * scale.X), (int)(position.Y - origin.Y * scale.Y), (int)Width, (int)Height); } }

    SpriteBatch spriteBatch;
    SpriteFont font;

    /// <summary>
    /// Given in unscaled text units; DestinationRectangle multiplies it by scale to find the
    /// top-left corner, so origin (10,5), scale 2 and position (100,100) give a corner at (80,90).
    /// </summary>
    Vector2 origin;
    Vector2 position;
    /// <summary>
    /// The Rotation setter keeps this within -π to π, so 4 becomes about -2.28; the constructor
    /// stores its argument unwrapped.
    /// </summary>
    float rotation;
    Vector2 scale;
    string text;
    Color tint;
    #endregion
    public TextBlock(SpriteBatch spriteBatch, SpriteFont font, Vector2 origin, Vector2 position, float rotation, Vector2 scale, string text, Color tint) {
      this.spriteBatch = spriteBatch;
      this.font = font;
      this.origin = origin;
      this.position = position;
      this.rotation = rotation;
      this.scale = scale;
      this.text = text;
      this.tint = tint;
    }

    public TextBlock(SpriteBatch spriteBatch, SpriteFont font, string text)
      : this(spriteBatch, font, Vector2.Zero, Vector2.Zero, 0f, Vector2.One, text, Color.White) {

    }

    public TextBlock(SpriteBatch spriteBatch, SpriteFont font)
      : this(spriteBatch, font, String.Empty) {
    }

    public void Render() {
      this.spriteBatch.DrawString(this.font, this.text, this.position, this.tint, this.rotation, this.origin, this.scale, SpriteEffects.None, 0f);
    }

    /// <summary>
    /// Sets this TextBlock's origin to its center.
    /// </summary>
    public void CenterOrigin() {
      // Measures the text as it is now, so it must be called again after Text changes. The
      // origin is in unscaled text units, so the scale is left out.
      origin = font.MeasureString(text) / 2;
    }
  }
}
