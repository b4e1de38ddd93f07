/*
 * Serializable list of the UI elements whose textures ContentManager.LoadUI preloads.
 */
using System;
using System.Collections.Generic;

namespace ZeroGame
{
    [Serializable]
    public class UI
    {
        public List<UIElement> UIElements;
    }
}
