/*
 * Shows the main menu: a background stretched to the window, a logo, and Play, Credits and Quit
 * labels with a highlight under the one the mouse is over. LoadContent builds the sprites. Each
 * frame, Update rescales and repositions them from the preferred back-buffer size and picks the
 * highlight, and Draw renders them in one sprite batch. A menu-select input pushes the setup or
 * credits state or removes this one, and a menu-back input removes it. Initialize subscribes those
 * handlers and Deinitialize detaches them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZeroGame
{

    public sealed class MainMenuState : GameState
    {
        #region Fields
        /// <summary>
        /// Taken from the game's services in the constructor. Update reads its preferred
        /// back-buffer size for all scaling and layout, so the service must be a
        /// GraphicsDeviceManager or the cast throws.
        /// </summary>
        private GraphicsDeviceManager graphics = null;
        private SpriteBatch spriteBatch;
        private Texture2D backgroundTexture;
        private Texture2D blueLogoTexture;
        private Texture2D selectTexture;
        private SpriteFont font;
        private Sprite background;
        private Sprite logo;
        private Sprite select;
        private Song music;
        private TextBlock play;
        private TextBlock credits;
        private TextBlock quit;
        #endregion

        private float xScale;
        private float yScale;

        /// <summary>
        /// Set by Update's hover test; Draw shows the highlight only while it is true.
        /// </summary>
        private bool isSelected = false;

        #region Initialization

        public MainMenuState(Game game)
            : base(game)
        {
            consumesUpdate = true;
            consumesDraw = true;

            graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceService));
        }

        public override void Initialize()
        {

            // show mouse
            LocalInput.ShowMouse = true;

            // subscribe MenuSelectEvent and MenuBackEvent.  These should be unsubscribed in
            // the Deinitialize method. 
            InputManager.MenuSelectEvent += new EventHandler<InputEventArgs>(InputManager_MenuSelectEvent);
            InputManager.MenuBackEvent += new EventHandler<InputEventArgs>(InputManager_MenuBackEvent);
            
            // Start the menu track only when playback sits within its first second. Coming back to
            // the menu while music is already running does not restart it.
            if (MediaPlayer.PlayPosition.TotalSeconds < 1)
            {
                music = Game.Content.Load<Song>("Sounds/Menu");
                MediaPlayer.Volume = 1f;
                MediaPlayer.Play(music);
            }
            
            base.Initialize();
        }

        public override void Deinitialize()
        {
            // Removing a new delegate works because delegates compare equal when their target and
            // method match, so each handler is detached.
            InputManager.MenuSelectEvent -= new EventHandler<InputEventArgs>(InputManager_MenuSelectEvent);
            InputManager.MenuBackEvent -= new EventHandler<InputEventArgs>(InputManager_MenuBackEvent);

            base.Deinitialize();
        }

        public override void LoadContent()
        {

            // The textures and font must be loaded before the first Update, which divides by the
            // background texture's size.
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            backgroundTexture = Game.Content.Load<Texture2D>("Textures/Background");
            blueLogoTexture = Game.Content.Load<Texture2D>("Textures/blueLogo");
            font = Game.Content.Load<SpriteFont>("Fonts/ArialBold");
            selectTexture = Game.Content.Load<Texture2D>("Textures/Select");

            background = new Sprite(spriteBatch, backgroundTexture);
            logo = new Sprite(spriteBatch, blueLogoTexture);
            select = new Sprite(spriteBatch, selectTexture);
            select.Tint = Color.Blue;
            play = new TextBlock(spriteBatch, font, "Play");
            credits = new TextBlock(spriteBatch, font, "Credits");            
            quit = new TextBlock(spriteBatch, font, "Quit");

            // should call the CenterOrigin method of each sprite
            logo.CenterOrigin();
            play.CenterOrigin();
            credits.CenterOrigin();
            quit.CenterOrigin();
            select.CenterOrigin();

            base.LoadContent();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // Checked every frame, so whenever playback stops, including after the menu track
            // ends, the background track starts.
            if (MediaPlayer.State.Equals(MediaState.Stopped))
            {
                music = Game.Content.Load<Song>("Sounds/background");
                MediaPlayer.Volume = 1f;
                MediaPlayer.Play(music);
            }
            // update scale to match the resolution, relative to the default
            // back buffer size.
            xScale = (float)graphics.PreferredBackBufferWidth / GraphicsDeviceManager.DefaultBackBufferWidth;
            yScale = (float)graphics.PreferredBackBufferHeight / GraphicsDeviceManager.DefaultBackBufferHeight;
            // The background gets its own scale on each axis, so it exactly fills the buffer
            // whatever the texture's size.
            float backgroundScaleX = (float)graphics.PreferredBackBufferWidth / backgroundTexture.Width;
            float backgroundScaleY = (float)graphics.PreferredBackBufferHeight / backgroundTexture.Height;
            
            // set scale of each sprite
            background.Scale = new Vector2(backgroundScaleX, backgroundScaleY);

            Vector2 UIScale = new Vector2(xScale, yScale);
            // The logo uses 40 percent of the UI scale.
            logo.Scale = new Vector2(xScale * 0.4f, yScale * 0.4f);
            play.Scale = UIScale;
            credits.Scale = UIScale;
            quit.Scale = UIScale;
            select.Scale = UIScale;

            logo.Position = new Vector2((graphics.PreferredBackBufferWidth / 3.5f), (graphics.PreferredBackBufferHeight / 2f));
            // The labels sit in a column at 72 percent of the width and at 40, 50 and 60 percent
            // of the height; at 1600x900 Play is centred on (1152, 360).
            play.Position = new Vector2(graphics.PreferredBackBufferWidth * .72f, graphics.PreferredBackBufferHeight * .4f);
            credits.Position = new Vector2(graphics.PreferredBackBufferWidth * .72f, graphics.PreferredBackBufferHeight * .5f);
            quit.Position = new Vector2(graphics.PreferredBackBufferWidth * .72f, graphics.PreferredBackBufferHeight * .6f);

            // The first matching label wins, in the order Play, Credits, Quit. The rectangles come
            // from the positions and scales set just above.
            if(LocalInput.MouseInRect(play.DestinationRectangle))
            {
                select.Position = play.Position;
                isSelected = true;
            }
            else if(LocalInput.MouseInRect(credits.DestinationRectangle))
            {
                select.Position = credits.Position;
                isSelected = true;
            }
            else if(LocalInput.MouseInRect(quit.DestinationRectangle))
            {
                select.Position = quit.Position;
                isSelected = true;
            }
            else isSelected = false;


            base.Update(gameTime);
        }
        #endregion
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            // should call Render method of each Sprite object
            background.Render();
            logo.Render();
            // Drawn before the labels, so the text stays visible over the highlight.
            if (isSelected) select.Render();

            play.Render();
            credits.Render();
            quit.Render();

            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion

        /// <summary>
        /// Tests each label's rectangle on its own and acts only on the one under the mouse.
        /// Clearing isSelected hides the highlight until the next Update.
        /// </summary>
        private void InputManager_MenuSelectEvent(object sender, InputEventArgs e)
        {
            isSelected = false;
            if(LocalInput.MouseInRect(play.DestinationRectangle))
            {
                GameStateManager.AddGameState(new SetupState(Game));
            }
            if(LocalInput.MouseInRect(credits.DestinationRectangle))
            {
                GameStateManager.AddGameState(new CreditsState(Game));
            }
            if(LocalInput.MouseInRect(quit.DestinationRectangle))
            {
                GameStateManager.RemoveGameState(this);
            }
        }

        private void AddPlayState()
        {
            // MainMenuState is responsible for creating the PlayState, adding it to the game state stack
            // and removing the loading state
            PlayState playState = new PlayState(Game);
            GameStateManager.AddGameState(playState);
            playState.Deinitialize();
            GameStateManager.RemoveGameState(GameStateManager.CurrentLoadingState);
        }

        /// <summary>
        /// Removes this state on a back input.
        /// </summary>
        private void InputManager_MenuBackEvent(object sender, InputEventArgs e)
        {
            GameStateManager.RemoveGameState(this);
        }
    }
}
