/*
 * Base for a screen-level state that owns a list of child components and forwards each lifecycle
 * call to them after running its own base version. Subclasses fill childComponents and may clear
 * consumesUpdate or consumesDraw; here the flags are only stored and exposed.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public abstract class GameState : DrawableZeroGameComponent
    {
        // Members

        // if true then update is not propogated any further.
        protected bool consumesUpdate;
        // if true then draw is not propogated any further.
        protected bool consumesDraw;
        // list of child components belonging to this GameState.  Different
        // GameStates will likely have different child components.
        protected List<DrawableZeroGameComponent> childComponents;

        // Properties

        public bool ConsumesUpdate
        {
            get { return consumesUpdate; }
        }

        public bool ConsumesDraw
        {
            get { return consumesDraw; }
        }

        public GameState(Game game)
            : base(game)
        {
            childComponents = new List<DrawableZeroGameComponent>();

            // Both flags start true, so a new state stops updates and draws from going further
            // unless a subclass clears them.
            consumesUpdate = true;
            consumesDraw = true;
        }

        public override void Initialize()
        {
            base.Initialize();

            foreach (DrawableZeroGameComponent c in childComponents)
                c.Initialize();
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            foreach (DrawableZeroGameComponent c in childComponents)
                c.Deinitialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            foreach (DrawableZeroGameComponent c in childComponents)
                c.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();

            foreach (DrawableZeroGameComponent c in childComponents)
                c.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The state updates before its children, and the children run in list order; Draw and
            // the other overrides follow the same order.
            base.Update(gameTime);

            foreach (DrawableZeroGameComponent c in childComponents)
                c.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            foreach (DrawableZeroGameComponent c in childComponents)
                c.Draw(gameTime);
        }

    }
}
