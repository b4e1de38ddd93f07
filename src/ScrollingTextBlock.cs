/*
 * Keeps a log of lines in the inherited Text, one per newline, alongside a list of the times at
 * which the lines arrived. AddTextLine appends a line and counts it, and the next Update stamps
 * each counted line with the current game time, so Update must run every frame. Update drops the
 * first line of Text and one time whenever more than MaxNum times are held or a line is older
 * than SecInterval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame {
  /// <summary>
  /// A TextBlock designed to work as a scrolling textbox. AddTextLine method adds a line of text;
  /// the oldest line is removed when it has been shown too long or too many lines are shown.
  /// </summary>
  public class ScrollingTextBlock : TextBlock {
    List<TimeSpan> times;
    int addTime;
    int maxNum = 5; // Number of lines to keep on screen at once.
    int secInterval = 5; // Number of seconds each line should be visible before clearing.
    public int MaxNum { get { return maxNum; } set { maxNum = value; } }
    public int SecInterval { get { return secInterval; } set { secInterval = value; } }

    public ScrollingTextBlock(SpriteBatch spriteBatch, SpriteFont font, Vector2 origin, Vector2 position, float rotation,
      Vector2 scale, string text, Color tint) : base(spriteBatch, font, origin, position, rotation,
        scale, text, tint) {
      times = new List<TimeSpan>();
      addTime = 0;
    }

    public ScrollingTextBlock(SpriteBatch spriteBatch, SpriteFont font, string text)
      : this(spriteBatch, font, Vector2.Zero, Vector2.Zero, 0f, Vector2.One, text, Color.White) {

    }

    public ScrollingTextBlock(SpriteBatch spriteBatch, SpriteFont font)
      : this(spriteBatch, font, String.Empty) {
    }
    /// <summary>
    /// Per frame, adds new time if AddTextLine has been called, then checks to see if
    /// lines should be removed due to time. Removes if passed.
    /// </summary>
    public void Update(GameTime gameTime) {
      for (; addTime > 0; addTime--) {
        times.Add(gameTime.TotalGameTime);
      }
      for (int i = 0; i < times.Count; i++) {
        // i-- re-examines the index that shifted down; with MaxNum 5 and six times, the first pass
        // removes the oldest line and its time, after which the count check passes.
        if (!(times.Count <= maxNum && (gameTime.TotalGameTime.Subtract(times[i])).TotalSeconds <= secInterval)) {
          // When the first newline is the last character, only one line remains and Text becomes
          // empty; otherwise everything up to and including the first newline is cut, so "a\nb\n"
          // becomes "b\n".
          Text = Text.IndexOf('\n') != Text.Length - 1 ? Text.Substring(Text.IndexOf('\n') + 1) : "";
          times.RemoveAt(i);
          i--;
        }
      }
    }
    /// <summary>
    /// Adds to the scrollTextBlock a new line of text.
    /// </summary>
    /// <param name="text">The line of text to add</param>
    public void AddTextLine(String text) {
      Text += text + "\n";
      addTime++;
    }
  }
}
