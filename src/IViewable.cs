namespace ZeroGame
{
    /// <summary>
    /// Determines if a camera can be set.
    /// </summary>
    public interface IViewable
    {
        /// <summary>
        /// Assigns the camera this object is viewed through.
        /// </summary>
        void SetCamera(ICamera camera);
    }
}
