namespace ZeroGame
{
    /// <summary>
    /// Objects that should render themselves.
    /// </summary>
    public interface IRenderable
    {
        /// <summary>
        /// Renders the object.
        /// </summary>
        void Render();
    }
}
