/*
 * Polls the keyboard and mouse once per frame and exposes the results through static members that
 * read the single instance. The constructor allows only one instance, sets a low UpdateOrder and
 * adds itself to the game's components, so input is captured before components with a higher order
 * read it. Update shifts this frame's states into last frame's slots, then derives the mouse
 * delta, the scroll delta and the cursor position. The "just pressed" checks and ReadKeyboardInput
 * compare the two snapshots, and PauseInput freezes all of them until ResumeInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame {
  /// <summary>
  /// Handles client keyboard and mouse input.
  /// </summary>
  public sealed class LocalInput : GameComponent {
    /// <summary>
    /// Set by the constructor; every static member reads through it, so none of them can be used
    /// before a LocalInput is constructed.
    /// </summary>
    static LocalInput singleton = null;
    /// <summary>
    /// While true, Update skips all work, so the snapshots and deltas stay as last computed: a key
    /// held when input paused still reads as pressed, and the last mouse delta keeps being
    /// returned.
    /// </summary>
    static bool paused = false;

    KeyboardState keyboardStateLastFrame;
    KeyboardState keyboardStateThisFrame;
    MouseState mouseStateLastFrame;
    MouseState mouseStateThisFrame;
    /// <summary>
    /// The reported cursor position follows the real cursor while the mouse is visible; otherwise
    /// it stays fixed as the point the hidden cursor is pulled back to.
    /// </summary>
    Vector2 mousePos;
    Vector2 mouseDelta = new Vector2();
    /// <summary>
    /// Change in the cumulative wheel value since last frame; positive means scrolled up and
    /// negative means scrolled down.
    /// </summary>
    int scrollWheelDelta;

    /// <summary>
    /// The keyboard keys that are currently being pressed.
    /// </summary>
    public static Keys[] KeysPressed { get { return singleton.keyboardStateThisFrame.GetPressedKeys(); } }

    /// <summary>
    /// The mouse buttons that are currently being pressed.
    /// </summary>
    public static List<MouseButtons> MouseButtonsPressed {
      get {
        // Checks every MouseButtons value, so ScrollUp or ScrollDown is included in any frame in
        // which the wheel moved.
        List<MouseButtons> buttons = new List<MouseButtons>();
        foreach (MouseButtons m in Enum.GetValues(typeof(MouseButtons))) {
          if (LocalInput.MouseButtonPressed(m)) {
            buttons.Add(m);
          }
        }
        return buttons;
      }
    }
    public static void PauseInput() {
      LocalInput.paused = true;
    }
    public static void ResumeInput() {
      LocalInput.paused = false;
    }
    /// <summary>
    /// Determines whether the mouse is shown by the game.
    /// </summary>
    public static bool ShowMouse {
      get { return singleton.Game.IsMouseVisible; }
      set { singleton.Game.IsMouseVisible = value; }
    }

    /// <summary>
    /// The mouse's position on the screen this frame.
    /// </summary>
    public static Vector2 MousePosition { get { return singleton.mousePos; } }

    /// <summary>
    /// The mouse's position this frame versus last frames mouse position.
    /// </summary>
    public static Vector2 MouseDelta { get { return singleton.mouseDelta; } }

    /// <summary>
    /// The change of the scroll wheel value since last frame.
    /// </summary>
    public static int ScrollWheelDelta { get { return singleton.scrollWheelDelta; } }

    public LocalInput(Game game)
      : base(game) {
      // A second construction throws, so the static members always refer to the first instance.
      if (LocalInput.singleton != null) {
        throw new SingletonException(this.GetType());
      } else {
        LocalInput.singleton = this;
      }
      mousePos = new Vector2();
      mouseDelta = new Vector2();

      // The game expects us to call "Update" first.
      UpdateOrder = -2;
      // Adds itself to the game's components, so callers only construct it and never call Update
      // themselves.
      game.Components.Add(this);
    }

    /// <summary>
    /// Seeds the current snapshot, which the first Update moves into the last-frame slot; without
    /// it, the first mouse delta would be measured from the default state at (0,0).
    /// </summary>
    public override void Initialize() {
      keyboardStateThisFrame = Keyboard.GetState();
      mouseStateThisFrame = Mouse.GetState();
      mousePos.X = mouseStateThisFrame.X;
      mousePos.Y = mouseStateThisFrame.Y;
    }

    public override void Update(GameTime gameTime) {
      if (!paused) {
        keyboardStateLastFrame = keyboardStateThisFrame;
        keyboardStateThisFrame = Keyboard.GetState();
        mouseStateLastFrame = mouseStateThisFrame;
        mouseStateThisFrame = Mouse.GetState();
        // Deltas are taken before the cursor is pulled back: with a hidden mouse held at
        // (400,240), moving to (410,235) gives a delta of (10,-5), and SetPosition returns the
        // cursor to (400,240).
        mouseDelta.X = mouseStateThisFrame.X - mouseStateLastFrame.X;
        mouseDelta.Y = mouseStateThisFrame.Y - mouseStateLastFrame.Y;
        scrollWheelDelta = mouseStateThisFrame.ScrollWheelValue - mouseStateLastFrame.ScrollWheelValue;
        if (Game.IsMouseVisible) {
          mousePos.X = mouseStateThisFrame.X;
          mousePos.Y = mouseStateThisFrame.Y;
        } else {
          Mouse.SetPosition((int)mousePos.X, (int)mousePos.Y);
          // Re-read after the warp so that next frame's delta starts from the recentred position
          // rather than from where the user moved the cursor.
          mouseStateThisFrame = Mouse.GetState();
        }
      }
    }

    /// <summary>
    /// Returns whether or not a key is pressed.
    /// </summary>
    public static bool KeyboardKeyPressed(Keys key) {
      return singleton.keyboardStateThisFrame.IsKeyDown(key);
    }

    /// <summary>
    /// Returns whether or not a key was just pressed.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool KeyboardKeyJustPressed(Keys key) {
      // True only in the first polled frame the key is down; a held key returns false after that.
      return singleton.keyboardStateThisFrame.IsKeyDown(key) && singleton.keyboardStateLastFrame.IsKeyUp(key);
    }

    /// <summary>
    /// Returns true if the given mouse button is pressed down.
    /// </summary>
    public static bool MouseButtonPressed(MouseButtons button) {
      switch (button) {
        case MouseButtons.Left:
          return (singleton.mouseStateThisFrame.LeftButton == ButtonState.Pressed);
        case MouseButtons.Middle:
          return (singleton.mouseStateThisFrame.MiddleButton == ButtonState.Pressed);
        case MouseButtons.Right:
          return (singleton.mouseStateThisFrame.RightButton == ButtonState.Pressed);
        case MouseButtons.ScrollUp:
          // The wheel has no held state, so a scroll counts as pressed only for the frame in which
          // the value changed.
          return (singleton.scrollWheelDelta > 0);
        case MouseButtons.ScrollDown:
          return (singleton.scrollWheelDelta < 0);
        case MouseButtons.X1:
          return (singleton.mouseStateThisFrame.XButton1 == ButtonState.Pressed);
        case MouseButtons.X2:
          return (singleton.mouseStateThisFrame.XButton2 == ButtonState.Pressed);
        default:
          return false;
      }
    }

    /// <summary>
    /// Returns true if the given mouse button was just pressed in the current frame.
    /// </summary>
    public static bool MouseButtonJustPressed(MouseButtons button) {
      switch (button) {
        case MouseButtons.Left:
          return (singleton.mouseStateThisFrame.LeftButton == ButtonState.Pressed &&
              singleton.mouseStateLastFrame.LeftButton == ButtonState.Released);
        case MouseButtons.Middle:
          return (singleton.mouseStateThisFrame.MiddleButton == ButtonState.Pressed &&
              singleton.mouseStateLastFrame.MiddleButton == ButtonState.Released);
        case MouseButtons.Right:
          return (singleton.mouseStateThisFrame.RightButton == ButtonState.Pressed &&
              singleton.mouseStateLastFrame.RightButton == ButtonState.Released);
        case MouseButtons.ScrollUp:
          return (singleton.scrollWheelDelta > 0);
        case MouseButtons.ScrollDown:
          return (singleton.scrollWheelDelta < 0);
        case MouseButtons.X1:
          return (singleton.mouseStateThisFrame.XButton1 == ButtonState.Pressed &&
              singleton.mouseStateLastFrame.XButton1 == ButtonState.Released);
        case MouseButtons.X2:
          return (singleton.mouseStateThisFrame.XButton2 == ButtonState.Pressed &&
              singleton.mouseStateLastFrame.XButton2 == ButtonState.Released);
        default:
          return false;
      }
    }

    /// <summary>
    /// Returns true if the mouse is within a rectangle.
    /// </summary>
    public static bool MouseInRect(Rectangle rect) {
      // rect.Right and rect.Bottom lie one past the last pixel, so they count as outside.
      return (singleton.mousePos.X >= rect.Left && singleton.mousePos.X < rect.Right &&
          singleton.mousePos.Y >= rect.Top && singleton.mousePos.Y < rect.Bottom);
    }

    /// <summary>
    /// Calculates a ray in 3D space from the cursor, according to the current projection and view matrices.
    /// This is used for 3D picking.
    /// </summary>
    /// <param name="projection">The projection matrix.</param>
    /// <param name="view">The view matrix.</param>
    /// <returns>A ray from the cursor that can be used for picking.</returns>
    public static Ray CalculateCursorRay(Matrix projection, Matrix view) {
      // Unprojecting screen depths 0 and 1 gives the cursor's points on the near and far planes,
      // and the ray runs between them.
      Vector3 nearPoint = singleton.Game.GraphicsDevice.Viewport.Unproject(
          new Vector3(singleton.mousePos, 0.0f), // Nearest possible point, representing the mouse.
          projection,
          view,
          Matrix.Identity // Game objects MUST BE IMMOVABLE for this to work properly.
                                                 // If you really need them to move, make sure
                                                 // this matrix gets updated!
                                                 );

      Vector3 farPoint = singleton.Game.GraphicsDevice.Viewport.Unproject(
          new Vector3(singleton.mousePos, 1.0f), // Farthest possible point
          projection,
          view,
          Matrix.Identity // Same as above.
                                                 );

      // Direction is from the mouse pos to the far pos
      Vector3 direction = farPoint - nearPoint;
      // Unit length, so intersection distances returned for this ray are in world units.
      direction.Normalize();

      return new Ray(nearPoint, direction);
    }
    /// <summary>
    /// Edits input using the keys that went down this frame: Backspace removes the last character,
    /// mapped keys append one character each, and all other keys are ignored. Keys held over from
    /// last frame add nothing, so holding a key never repeats it. Shift is read from this frame's
    /// state and applies to every new key.
    /// </summary>
    public static void ReadKeyboardInput(ref string input) {
      List<Keys> newKeys = new List<Keys>();
      List<Keys> lastFrame = new List<Keys>(singleton.keyboardStateLastFrame.GetPressedKeys());

      foreach (Keys key in singleton.keyboardStateThisFrame.GetPressedKeys()) {
        // New keys are handled in the order GetPressedKeys returns them, which need not be the
        // order in which they were typed within one frame.
        if (!lastFrame.Contains(key)) {
          newKeys.Add(key);
        }
      }

      foreach (Keys key in newKeys) {
        if (key == Keys.Back) {
          // Backspace on empty input does nothing.
          if (input.Length > 0)
            input = input.Remove(input.Length - 1);
        } else {
          char c = '\0';

          bool shift = KeyboardKeyPressed(Keys.LeftShift) || KeyboardKeyPressed(Keys.RightShift);
          // Relies on Keys.A to Keys.Z being consecutive; the key's name is the capital letter,
          // which is lowercased when Shift is up.
          if ((int)key >= (int)Keys.A && (int)key <= (int)Keys.Z) {
            // Letters
            if (shift)
              c = key.ToString()[0];
            else
              c = key.ToString().ToLower()[0];
          } else if ((int)key >= (int)Keys.D0 && (int)key <= (int)Keys.D9) {
            // Numbers
            if (shift) {
              // Shifted digits give the symbols above them, with D0 reaching the final else as
              // ')'; unshifted, D7 minus D0 is 7, whose text gives '7'.
              if (key == Keys.D1)
                c = '!';
              else if (key == Keys.D2)
                c = '@';
              else if (key == Keys.D3)
                c = '#';
              else if (key == Keys.D4)
                c = '$';
              else if (key == Keys.D5)
                c = '%';
              else if (key == Keys.D6)
                c = '^';
              else if (key == Keys.D7)
                c = '&';
              else if (key == Keys.D8)
                c = '*';
              else if (key == Keys.D9)
                c = '(';
              else
                c = ')';
            } else
              c = (((int)key) - (int)Keys.D0).ToString()[0];
          } else if (key == Keys.OemMinus) { // Oem keys.
            c = shift ? '_' : '-';
          } else if (key == Keys.OemPipe) {
            c = shift ? '|' : '\\';
          } else if (key == Keys.OemOpenBrackets) {
            c = shift ? '{' : '[';
          } else if (key == Keys.OemCloseBrackets) {
            c = shift ? '}' : ']';
          } else if (key == Keys.OemSemicolon) {
            c = shift ? ':' : ';';
          } else if (key == Keys.OemQuotes) {
            c = shift ? '"' : '\'';
          } else if (key == Keys.OemComma) {
            c = shift ? '<' : ',';
          } else if (key == Keys.OemPeriod) {
            c = shift ? '>' : '.';
          } else if (key == Keys.OemQuestion) {
            c = shift ? '?' : '/';
          } else if (key == Keys.OemPlus) {
            c = shift ? '+' : '=';
          } else if (key == Keys.Space) {
            c = ' ';
          }

          // A null character marks keys with no mapping, such as Enter, Tab or the arrows, so they
          // leave input unchanged.
          if (c != '\0') input += c;
        }
      }
    }
  }
}
