/*
 * NotificationArea shows network notification messages in a scrolling text block in the lower
 * third of the screen. Loading content creates the block and subscribes to the network
 * notification event; unloading unsubscribes. Each frame, Update advances the scroll and Draw
 * queues the block with HUDManager, so LoadContent must run before Update or Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    public class NotificationArea : DrawableZeroGameComponent
    {
        #region Members

        ScrollingTextBlock output;

        #endregion

        #region Constructor

        public NotificationArea(Game game)
            : base(game)
        {
        }

        #endregion

        #region Initialization/Deinitialization

        public override void LoadContent()
        {
            output = new ScrollingTextBlock(HUDManager.SpriteBatch, HUDManager.DefaultFont);
            // The block starts 10 pixels from the left and two thirds down, using integer
            // division; on a 720-pixel-high viewport that is 480.
            output.Position = new Vector2(10.0f, 2 * this.GraphicsDevice.Viewport.Height / 3);
            NetworkManager.NotificationMessage += new EventHandler<TextEventArgs>(NetworkManager_NotificationMessage);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Removal works with a new delegate because delegates compare equal when they have the
            // same method and target.
            NetworkManager.NotificationMessage -= new EventHandler<TextEventArgs>(NetworkManager_NotificationMessage);
            base.UnloadContent();
        }

        #endregion

        #region Functionality

        public override void Update(GameTime gameTime)
        {
            output.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // The block is handed to HUDManager for deferred rendering rather than drawn here.
            HUDManager.DoDeferedRender(output);
            base.Draw(gameTime);
        }

        #endregion

        #region Events



        public void NetworkManager_NotificationMessage(object sender, TextEventArgs e)
        {
            // Each event's text is appended as one line to the scrolling block.
            output.AddTextLine(e.Text);
        }

        #endregion
    }
}
