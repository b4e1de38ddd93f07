using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    public sealed class ConsoleState : GameState
    {
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private Texture2D background, m16, barret, shotgun;
        private Rectangle spriteArea;
        private TextBlock textBlock;
        private static string lineStart = "> ";
        private static string text = lineStart;

        public ConsoleState(Game game)
            : base(game)
        {
            GameConsole.LogEvent += Console_LogEvent;
            // False on both flags lets the game beneath keep updating and drawing while the
            // console is open.
            consumesUpdate = false;
            consumesDraw = false;
        }

        /// <summary>
        /// Keys go to the console while it is open, so Esc closes it without also leaving the
        /// state beneath.
        /// </summary>
        public override void Initialize()
        {
            InputManager.Active = false;
            base.Initialize();
        }

        public override void Deinitialize()
        {
            InputManager.Active = true;
            base.Deinitialize();
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            font = ContentManager.Font("Courier");
            textBlock = new TextBlock(spriteBatch, font);
            textBlock.Position = new Vector2(10, GraphicsDevice.Viewport.Height / 3);
            // The panel covers the top third of the viewport, e.g. 240 pixels of a 720-pixel-high
            // screen.
            spriteArea = new Rectangle(GraphicsDevice.Viewport.X, GraphicsDevice.Viewport.Y, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height / 3);
            // A single pixel stretched over spriteArea; alpha 75 of 255 keeps it translucent.
            background = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            background.SetData(new Color[] { new Color(1, 1, 1, 75) });
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The line being typed follows the prompt on the last line of the log; Enter hands it
            // to the console, whose answer takes its place.
            int start = text.LastIndexOf('\n') + 1 + lineStart.Length;
            string line = text.Substring(start);
            LocalInput.ReadKeyboardInput(ref line);
            text = text.Remove(start) + line;
            if (LocalInput.KeyboardKeyJustPressed(Keys.Enter))
                GameConsole.ParseCommand(line);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            // The background is drawn before the text so the text lands on top.
            spriteBatch.Draw(background, spriteArea, Color.White);
            textBlock.Text = text;
            textBlock.Render();
            spriteBatch.End();
            base.Draw(gameTime);
        }

        public void Console_LogEvent(object sender, TextEventArgs e)
        {
            // The prompt line after the last newline gives way to the message on a line of its own,
            // and a new prompt follows it.
            int offset = text.LastIndexOf('\n') + 1;
            text = text.Remove(offset);
            text = text  + e.Text + '\n' + lineStart;
        }
    }
}
