using Microsoft.Xna.Framework;


namespace ZeroGame
{
    public abstract class ZeroGameComponent : GameComponent
    {
        /// <summary>
        /// Initialize is called here, from the constructor, so a component is set up as soon as it
        /// is created.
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
