/*
 * Draws a centered score table over a translucent backdrop while Tab is held, or for one frame
 * after ForceShowScoreboardOneFrame. LoadContent must run before Update, which rebuilds the text
 * from NetworkManager each frame and re-centers and resizes the backdrop. Draw then queues both
 * for deferred HUD rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    public class Scoreboard: DrawableZeroGameComponent
    {
        private TextBlock score;
        private Sprite background;

        public Scoreboard(Game game): base(game)
        {
        }

        public override void LoadContent()
        {
            score = new TextBlock(HUDManager.SpriteBatch, HUDManager.DefaultFont);
            score.Scale = new Vector2(1.5f, 1.5f);
            score.Tint = Color.Yellow;

            // A 1x1 texture, nearly black at alpha 75 of 255, becomes the backdrop once it is
            // scaled to the text size.
            Texture2D shadow = new Texture2D(GraphicsDevice, 1, 1);
            shadow.SetData(new Color[] { new Color(1, 1, 1, 75) });
            
            background = new Sprite(HUDManager.SpriteBatch, shadow, true);
            background.Position = new Vector2(GraphicsDevice.Viewport.Width / 2, GraphicsDevice.Viewport.Height / 2);

            base.LoadContent();
        }
        public override void Update(GameTime gameTime)
        {
            score.Text = NetworkManager.GenerateScoreDisplay();

            // Centers the text, so an 800x600 viewport with 200x100 text gives the position (300,
            // 250).
            score.Position = new Vector2(GraphicsDevice.Viewport.Width / 2 - score.Width / 2f, GraphicsDevice.Viewport.Height / 2 - score.Height / 2f);
            background.Scale = new Vector2(score.Width, score.Height);

            base.Update(gameTime);
        }

        /// <summary>
        /// Static, so one force request reaches every Scoreboard instance, and the first one to
        /// draw clears it.
        /// </summary>
        private static bool forceShow = false;
        public override void Draw(GameTime gameTime)
        {
            if (forceShow || LocalInput.KeyboardKeyPressed(Keys.Tab))
            {
                HUDManager.DoDeferedRender(background);
                HUDManager.DoDeferedRender(score);
                forceShow = false;
            }
            

            base.Draw(gameTime);
        }

        public static void ForceShowScoreboardOneFrame()
        {
            forceShow = true;
        }
    }
}
