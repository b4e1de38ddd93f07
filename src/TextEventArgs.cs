/*
 * Event payload that carries a single piece of text in a public field.
 */
using System;

namespace ZeroGame
{
    public class TextEventArgs : EventArgs
    {
        public string Text;
        public TextEventArgs(string text)
        {
            Text = text;
        }
    }
}
