/*
 * Shows the connection menu. The player hovers over labels with the mouse, clicks to edit the name
 * or IP, and clicks Connect to start a game. Hovering moves a single highlight sprite onto the
 * label under the cursor. Clicking an entry clears it and turns InputManager off, and Update then
 * reads typed keys into that entry until Enter commits the text or a fallback value. Connect stops
 * the music, pushes a LoadingState and starts a thread that builds and adds a PlayState, then
 * removes the loading state. Layout is recomputed from the preferred back buffer size on every
 * Update.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Net;
using System.Threading;

namespace ZeroGame
{
    /// <summary>
    /// A GameState specifically for the connection setup screen.
    /// </summary>
    public sealed class SetupState : GameState
    {
        /// <summary>
        /// Read in Scale for the preferred back buffer size; the constructor gets it by casting the
        /// graphics service.
        /// </summary>
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private Texture2D backgroundTexture, blueLogoTexture, selectTexture;
        private SpriteFont font;
        private Sprite background, logo, select;
        private Song music;
        private TextBlock back, connect, name, ip, nameEntry, ipEntry;
        /// <summary>
        /// Ratios of the preferred back buffer size to GraphicsDeviceManager's default size,
        /// recomputed in Scale.
        /// </summary>
        private float xScale, yScale;

        /// <summary>
        /// True when the mouse was last over a label; Draw shows the highlight only then.
        /// </summary>
        bool isSelected;
        /// <summary>
        /// Set by clicking an entry and cleared by Enter. While either is set, hover tracking stops
        /// and keys go into that entry.
        /// </summary>
        bool isTypingName, isTypingIP;

        /// <summary>
        /// Creates a new SetupState.
        /// </summary>
        /// <param name="game">The game this state will be used in.</param>
        public SetupState(Game game)
            : base(game)
        {
            this.consumesUpdate = true;
            this.consumesDraw = true;

            graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceService));
        }

        /// <summary>
        /// Initializes the state - hooks events to events, sets some variables.
        /// </summary>
        public override void Initialize()
        {
            LocalInput.ShowMouse = true;

            InputManager.MenuSelectEvent += new EventHandler<InputEventArgs>(InputManager_MenuSelectEvent);
            InputManager.MenuBackEvent += new EventHandler<InputEventArgs>(InputManager_MenuBackEvent);

            // Music starts only when the player sits within its first second, so returning to this
            // menu while the song plays does not restart it.
            if (MediaPlayer.PlayPosition.TotalSeconds < 1)
            {
                music = Game.Content.Load<Song>("Sounds/Menu");
                MediaPlayer.Volume = 1f;
                MediaPlayer.Play(music);
            }
            
            base.Initialize();
        }

        /// <summary>
        /// Deinitializes the state - unhooks events from events.
        /// </summary>
        public override void Deinitialize()
        {
            InputManager.MenuSelectEvent -= new EventHandler<InputEventArgs>(InputManager_MenuSelectEvent);
            InputManager.MenuBackEvent -= new EventHandler<InputEventArgs>(InputManager_MenuBackEvent);
            base.Deinitialize();
        }

        /// <summary>
        /// Loads game content.
        /// </summary>
        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            backgroundTexture = Game.Content.Load<Texture2D>("Textures/Background");
            blueLogoTexture = Game.Content.Load<Texture2D>("Textures/blueLogo");
            font = Game.Content.Load<SpriteFont>("Fonts/ArialBold");
            selectTexture = Game.Content.Load<Texture2D>("Textures/Select");

            background = new Sprite(spriteBatch, backgroundTexture);
            logo = new Sprite(spriteBatch, blueLogoTexture);
            select = new Sprite(spriteBatch, selectTexture);

            back = new TextBlock(
                spriteBatch,
                font,
                "Back");

            connect = new TextBlock(
                spriteBatch,
                font,
                "Connect");

            name = new TextBlock(
                spriteBatch,
                font,
                "Name:");

            ip = new TextBlock(
                spriteBatch,
                font,
                "IP:");

            ipEntry = new TextBlock(
                spriteBatch,
                font,
                ClientVariables.ConnectIP);

            nameEntry = new TextBlock(
                spriteBatch,
                font,
                NetworkManager.ClientName);

            // The logo, highlight and labels are centred on their positions, so the highlight
            // lines up over a label when it copies that label's Position. The two entry fields are
            // not centred.
            logo.CenterOrigin();
            select.CenterOrigin();
            back.CenterOrigin();
            connect.CenterOrigin();
            name.CenterOrigin();
            ip.CenterOrigin();
            // Scale reads the background texture's size, so it runs only after the textures are
            // loaded above.
            Scale();

            base.LoadContent();
        }

        /// <summary>
        /// Allows the state to run logic, such as updating the world, 
        /// checking for collisions, and other updates.
        /// </summary>
        /// <param name="gameTime">A representation of game time.</param>
        public override void Update(GameTime gameTime)
        {
            // Restarts the menu song whenever playback has stopped, for example after PlayState's
            // Deinitialize stops it.
            if (MediaPlayer.State.Equals(MediaState.Stopped))
            {
                Song menuMusic = Game.Content.Load<Song>("Sounds/Menu");
                MediaPlayer.Volume = 1f;
                MediaPlayer.Play(menuMusic);
            }

            // Called every frame so that positions and scales follow any change to the preferred
            // back buffer size.
            Scale();

            // Hover tracking is frozen while typing, which keeps the highlight on the entry being
            // edited.
            if (!isTypingIP && !isTypingName)
            {
                select.Tint = Color.Blue;
                if (LocalInput.MouseInRect(back.DestinationRectangle))
                {
                    select.Position = back.Position;
                    select.Scale = back.Scale;
                    isSelected = true;
                }
                else if (LocalInput.MouseInRect(connect.DestinationRectangle))
                {
                    select.Position = connect.Position;
                    select.Scale = connect.Scale;
                    isSelected = true;
                }
                else if (LocalInput.MouseInRect(nameEntry.DestinationRectangle))
                {
                    select.Position = name.Position;
                    // The Scale.X factors cancel, leaving 1.5 times name.Width over the texture
                    // width. For example, a Width of 60 and a 120-wide texture give 0.75. The
                    // height follows the label's vertical scale.
                    select.Scale = new Vector2(name.Width * 1.5f / name.Scale.X / selectTexture.Width * name.Scale.X, name.Scale.Y);
                    isSelected = true;
                }
                else if (LocalInput.MouseInRect(ipEntry.DestinationRectangle))
                {
                    select.Position = ip.Position;
                    select.Scale = new Vector2(ip.Width * 1.5f / ip.Scale.X / selectTexture.Width * ip.Scale.X, ip.Scale.Y);

                    isSelected = true;
                }
                else
                    isSelected = false;
            }

            string entry;
            // ReadKeyboardInput edits the string through ref. The result is written back to the
            // entry every frame, so partial text shows while typing.
            if (isTypingName)
            {
                entry = nameEntry.Text;
                LocalInput.ReadKeyboardInput(ref entry);
                if (LocalInput.KeyboardKeyJustPressed(Keys.Enter))
                {
                    // An empty name on Enter becomes "Player" in both the client name and the
                    // field.
                    if (entry != "")
                        NetworkManager.ClientName = entry;
                    else
                    {
                        NetworkManager.ClientName = "Player";
                        entry = "Player";
                    }
                    isTypingName = false;

                    InputManager.Active = true;
                }
                nameEntry.Text = entry;
            }

            if (isTypingIP)
            {
                entry = ipEntry.Text;
                LocalInput.ReadKeyboardInput(ref entry);
                if (LocalInput.KeyboardKeyJustPressed(Keys.Enter))
                {
                    // Invalid text falls back to the loopback address, which PlayState treats as a
                    // local game using the bundled level.
                    if (isValidIP(entry))
                        ClientVariables.ConnectIP = entry;
                    else
                    {
                        ClientVariables.ConnectIP = "127.0.0.1";
                        entry = "127.0.0.1";
                    }
                    isTypingIP = false;

                    // Re-enables the input that was turned off when the entry was clicked.
                    InputManager.Active = true;
                }
                ipEntry.Text = entry;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Renders the state.
        /// </summary>
        /// <param name="gameTime">A representation of game time.</param>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            background.Render();
            logo.Render();
            if (isSelected)
                select.Render();
            back.Render();
            connect.Render();
            name.Render();
            ip.Render();
            nameEntry.Render();
            ipEntry.Render();
            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Handles menu select actions.
        /// </summary>
        public void InputManager_MenuSelectEvent(object sender, InputEventArgs e)
        {
            // Back is checked first and wins outright; the other three checks are independent ifs,
            // each testing its own rectangle.
            if (LocalInput.MouseInRect(back.DestinationRectangle))
                GameStateManager.RemoveGameState(this);
            else
            {
                if (LocalInput.MouseInRect(connect.DestinationRectangle))
                {
                    MediaPlayer.Stop();
                    LoadingState loadingState = new LoadingState(Game);
                    // The thread starts before CurrentLoadingState is set. PlayState's constructor
                    // spins until that assignment happens, and AddPlayState later removes
                    // whichever loading state is current.
                    new Thread(new ThreadStart(AddPlayState)).Start();
                    GameStateManager.AddGameState(loadingState);
                    GameStateManager.CurrentLoadingState = loadingState;
                }
                if (LocalInput.MouseInRect(nameEntry.DestinationRectangle))
                {
                    isTypingName = true;
                    // Cleared so typing starts fresh. InputManager stays off until Enter turns it
                    // back on, and the red tint marks edit mode.
                    nameEntry.Text = "";
                    InputManager.Active = false;
                    select.Tint = Color.Red;
                }
                if (LocalInput.MouseInRect(ipEntry.DestinationRectangle))
                {
                    isTypingIP = true;
                    ipEntry.Text = "";
                    InputManager.Active = false;
                    select.Tint = Color.Red;
                }
            }
        }

        /// <summary>
        /// Handles game quit actions.
        /// </summary>
        public void InputManager_MenuBackEvent(object sender, InputEventArgs e)
        {
            GameStateManager.RemoveGameState(this);
        }

        /// <summary>
        /// Scales the backgrounds and stuff based on resolution.
        /// </summary>
        private void Scale()
        {
            // The background is stretched to fill the preferred back buffer exactly, whatever its
            // aspect ratio.
            float bkgdX = (float)this.graphics.PreferredBackBufferWidth / this.backgroundTexture.Width;
            float bkgdY = (float)this.graphics.PreferredBackBufferHeight / this.backgroundTexture.Height;

            background.Scale = new Vector2(bkgdX, bkgdY);

            // Text scales with resolution relative to the default back buffer; a buffer twice the
            // default width gives an xScale of 2.
            xScale = (float)this.graphics.PreferredBackBufferWidth / GraphicsDeviceManager.DefaultBackBufferWidth;
            yScale = (float)this.graphics.PreferredBackBufferHeight / GraphicsDeviceManager.DefaultBackBufferHeight;

            Vector2 scale = new Vector2(xScale, yScale);

            logo.Scale = new Vector2(xScale * 0.4f, yScale * 0.4f);
            back.Scale = scale;
            connect.Scale = scale;
            name.Scale = scale;
            ip.Scale = scale;
            nameEntry.Scale = scale;
            ipEntry.Scale = scale;
            // Positions are fractions of the buffer size, so the layout keeps its proportions. For
            // example, Back sits centred horizontally at 93% of the height.
            logo.Position = new Vector2(this.graphics.PreferredBackBufferWidth / 3.5f, this.graphics.PreferredBackBufferHeight / 2.0f);
            back.Position = new Vector2(this.graphics.PreferredBackBufferWidth / 2.0f, this.graphics.PreferredBackBufferHeight * 0.93f);
            connect.Position = new Vector2(this.graphics.PreferredBackBufferWidth * 0.72f, this.graphics.PreferredBackBufferHeight * 0.6f);
            name.Position = new Vector2(this.graphics.PreferredBackBufferWidth * 0.6f, this.graphics.PreferredBackBufferHeight * 0.4f);
            ip.Position = new Vector2(this.graphics.PreferredBackBufferWidth * 0.62f, this.graphics.PreferredBackBufferHeight * 0.5f);
            nameEntry.Position = new Vector2(this.graphics.PreferredBackBufferWidth * 0.67f, this.graphics.PreferredBackBufferHeight * 0.375f);
            ipEntry.Position = new Vector2(this.graphics.PreferredBackBufferWidth * 0.67f, this.graphics.PreferredBackBufferHeight * 0.475f);
        }

        /// <summary>
        /// Adds the play state. To be used on another thread.
        /// </summary>
        private void AddPlayState()
        {
            // Runs on the thread started by the Connect click, so PlayState's constructor and the
            // manager calls here run off the main thread.
            PlayState playState = new PlayState(Game);
            GameStateManager.AddGameState(playState);
            // Removes the state that is CurrentLoadingState at this moment, once the play state
            // has been added.
            GameStateManager.RemoveGameState(GameStateManager.CurrentLoadingState);
        }
        private bool isValidIP(string input)
        {
            try
            {
                // Throws FormatException on text it cannot parse, which is caught below and
                // treated as invalid.
                IPAddress.Parse(input);
                int dots = 0;
                foreach (char c in input)
                {
                    if (c == '.')
                        dots++;
                }
                if (dots == 3)
                    return true;
                else
                    return false;
            }
            catch (System.FormatException)
            {
                return false;
            }
        }
    }
}
