using Microsoft.Xna.Framework;


namespace ZeroGame
{
    public abstract class ZeroGameComponent : GameComponent
    {
        /// <summary>
        /// The framework's own Initialize runs here, from the constructor. A subclass's Initialize
        /// runs when its owner activates it, paired with Deinitialize.
        /// </summary>
        public ZeroGameComponent(Game game)
            : base(game)
        {
            base.Initialize();
        }

        /// <summary>
        /// Undoes Initialize. Subclasses that subscribe to events unsubscribe here.
        /// </summary>
        public virtual void Deinitialize()
        {
            
        }

        public override void Initialize()
        {
        }
    }
}
