/*
 * The base class for the game's drawable components runs the framework's component initialization
 * once, in the constructor, and gives subclasses public virtual load, unload and deinitialize
 * hooks.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    public abstract class DrawableZeroGameComponent : DrawableGameComponent
    {
        public DrawableZeroGameComponent(Game game)
            : base(game)
        {
            // Necessary due to how the Initialize methods are overriden (see below)
            base.Initialize();
        }

        public virtual void Deinitialize()
        {
        }

        /// <summary>
        /// This empty override runs when the game later calls Initialize on its components, so the
        /// base setup done in the constructor is not repeated.
        /// </summary>
        public override void Initialize()
        {
            // This method may be overridden in subclasses
        }

        public virtual void LoadContent()
        {

            // Note this base method must be called from the child class
            base.LoadContent();
        }

        public virtual void UnloadContent()
        {

            // Note this base method must be called from the child class
            base.UnloadContent();
        }
    }
}
