/*
 * Short-lived state that saves the client variables and removes itself on its first Update; its
 * other overrides only pass through to GameState.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    public sealed class QuitState : GameState
    {
        #region Initialization

        public QuitState(Game game)
            : base(game)
        {
            consumesUpdate = true;
            consumesDraw = true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // save information to our save file here

            ClientVariables.SaveClientVaraibles();

            // Saving comes before removal, so the values are written before this state leaves the
            // stack.
            GameStateManager.RemoveGameState(this);

            base.Update(gameTime);
        }
        #endregion
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        #endregion

    }
}
