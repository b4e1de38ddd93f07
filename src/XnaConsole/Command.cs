/*
 * Callback type that receives a single string of console input.
 */
using System;

namespace XnaConsole
{
    public delegate void InputHandler(String str);
}
