/*
 * Binds one action to both a keyboard key and a mouse button; Pressed and JustPressed are true
 * when either input is, as LocalInput reports it.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    [Serializable]
    public class Control
    {
        public Keys Key;
        public MouseButtons MouseButton;

        public bool Pressed
        {
            get { return LocalInput.KeyboardKeyPressed(Key) || LocalInput.MouseButtonPressed(MouseButton); }
        }

        public bool JustPressed
        {
            get { return LocalInput.KeyboardKeyJustPressed(Key) || LocalInput.MouseButtonJustPressed(MouseButton); }
        }

        public Control(Keys key, MouseButtons mouseButton)
        {
            Key = key;
            MouseButton = mouseButton;
        }
    }
}
