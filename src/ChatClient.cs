using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    /// <summary>
    /// The ChatClient class is responsible for handling text-based communications between clients.
    /// </summary>
    public class ChatClient : DrawableZeroGameComponent
    {
        /// <summary>
        /// ScrollingTextBlock that will hold our incoming text.
        /// </summary>
        private ScrollingTextBlock chatOutput;
        /// <summary>
        /// TextBlock that will hold our outgoing text.
        /// </summary>
        private TextBlock chatInput;
        /// <summary>
        /// SpriteFont
        /// </summary>
        private SpriteFont font;
        /// <summary>
        /// True while we're typing.
        /// </summary>
        private bool typing;
        /// <summary>
        /// Makes sure we don't get that chat bug again.
        /// </summary>
        private bool doOnce = false;

        /// <summary>
        /// Creates a new ChatClient.
        /// </summary>
        /// <param name="game">The game this component will be added to.</param>
        public ChatClient(Game game) : base(game)
        {
            // Chat starts closed; InputManager_ChatEvent opens it.
            this.typing = false;
        }

        /// <summary>
        /// Initializes the component - hooks and stuff.
        /// </summary>
        public override void Initialize()
        {
            InputManager.ChatEvent += new System.EventHandler<InputEventArgs>(InputManager_ChatEvent);
            base.Initialize();
        }

        /// <summary>
        /// Deinitializes the component - unhooks stuff.
        /// </summary>
        public override void Deinitialize()
        {
            InputManager.ChatEvent -= new System.EventHandler<InputEventArgs>(InputManager_ChatEvent);
            base.Deinitialize();
        }

        /// <summary>
        /// Loads component content.
        /// </summary>
        public override void LoadContent()
        {
            this.font = ContentManager.Font("Chat");
            this.chatOutput = new ScrollingTextBlock(HUDManager.SpriteBatch, this.font);
            this.chatOutput.Tint = Color.Yellow;
            this.chatOutput.Position = new Vector2(10, Game.GraphicsDevice.Viewport.Height / 3);
            this.chatInput = new TextBlock(HUDManager.SpriteBatch, this.font);
            this.chatInput.Tint = Color.Yellow;
            // Subscribes here and unsubscribes in UnloadContent, so incoming chat is only listened
            // for while content is loaded.
            NetworkManager.ChatRecieved += new System.EventHandler<TextEventArgs>(NetworkManager_ChatRecieved);
            base.LoadContent();
        }

        /// <summary>
        /// Unloads component content.
        /// </summary>
        public override void UnloadContent()
        {
            NetworkManager.ChatRecieved -= new System.EventHandler<TextEventArgs>(NetworkManager_ChatRecieved);
            base.UnloadContent();
        }

        /// <summary>
        /// Updates the component.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Update(GameTime gameTime)
        {
            this.chatOutput.Update(gameTime);

            if (this.typing)
            {
                string input = this.chatInput.Text;
                LocalInput.ReadKeyboardInput(ref input);
                // The T key that opens chat is also read as typed text on the first frame. While
                // doOnce is set, a lone "t" is dropped, and the flag is cleared only once that
                // happens.
                if (this.doOnce && input == "t")
                {
                    input = "";
                    this.doOnce = false;
                }

                // Enter sends non-empty text, then closes chat and gives keys back to the game; an
                // empty line just closes it.
                if (LocalInput.KeyboardKeyJustPressed(Keys.Enter))
                {
                    if (input != "")
                    {
                        NetworkManager.SendChatMessage(input);
                        input = "";
                    }

                    this.typing = false;
                    InputManager.Active = true;
                }

                this.chatInput.Text = input;

            }
            // The input line follows the bottom of the output block, which moves as lines scroll
            // in.
            this.chatInput.Position = new Vector2(10, this.chatOutput.DestinationRectangle.Bottom);

            base.Update(gameTime);
        }

        /// <summary>
        /// Renders the component.
        /// </summary>
        /// <param name="gameTime">A GameTime object representing the game time data.</param>
        public override void Draw(GameTime gameTime)
        {
            // Rendering is deferred to the HUD manager, which owns the shared sprite batch these
            // blocks were built with.
            HUDManager.DoDeferedRender(chatOutput);
            HUDManager.DoDeferedRender(chatInput);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Event fires when T key is pressed.
        /// </summary>
        public void InputManager_ChatEvent(object sender, InputEventArgs e)
        {
            this.doOnce = true;
            this.typing = true;
            // Turns off game input so typed keys do not move the player or trigger actions.
            InputManager.Active = false;
        }

        /// <summary>
        /// Event fires when chat has been recieved.
        /// </summary>
        public void NetworkManager_ChatRecieved(object sender, TextEventArgs e)
        {
            this.chatOutput.AddTextLine(e.Text);
        }
    }
}
