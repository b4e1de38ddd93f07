/*
 * Mouse buttons and scroll directions, with Left fixed at zero.
 */
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    public enum MouseButtons
    {
        Left = 0,
        Middle,
        None,
        Right,
        ScrollUp,
        ScrollDown,
        X1,
        X2
    }
}
