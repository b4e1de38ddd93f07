/*
 * Keeps one scene camera active and drives it every frame. The constructor records the single
 * allowed instance and adds it to the game's components, so XNA calls Update, which passes the
 * frame time on to the active camera. Changing ActiveCamera deinitializes the old camera before
 * initializing the new one, so each camera can attach and detach its own input handlers.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    #region CameraManager Class
    /// <summary>
    /// Manages scene cameras. Scene cameras must be registered here in order to be active.
    /// </summary>
    public class CameraManager : GameComponent
    {
        #region Static Camera Management
        /// <summary>
        /// The constructor sets this once. Both static ActiveCamera accessors read through it, so a
        /// CameraManager must be constructed before either one is used.
        /// </summary>
        private static CameraManager singleton = null;

        private ICamera activeCamera = null;

        /// <summary>
        /// Gets or sets the active scene camera.
        /// </summary>
        public static ICamera ActiveCamera
        {
            get { return singleton.activeCamera; }
            set
            {
                // Assigning the camera that is already active still deinitializes it and then
                // initializes it again. Assigning null only deinitializes the old camera.
                if (singleton.activeCamera != null)
                    singleton.activeCamera.Deinitialize();

                singleton.activeCamera = value;

                if (singleton.activeCamera != null)
                    singleton.activeCamera.Initialize();
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the CameraManager class.
        /// </summary>
        /// <param name="game">The Game instance this component is to be created for.</param>
        public CameraManager(Game game)
            : base(game)
        {
            if (singleton != null)
                throw new SingletonException(this.GetType());

            singleton = this;

            game.Components.Add(this);
        }

        /// <summary>
        /// Update the CameraManager class.
        /// </summary>
        /// <param name="gameTime">Current game timing state.</param>
        public override void Update(GameTime gameTime)
        {
            if (this.activeCamera != null)
                this.activeCamera.Update(gameTime);            

            base.Update(gameTime);
        }
    }
    #endregion
}
