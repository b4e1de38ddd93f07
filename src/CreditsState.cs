/*
 * A full-screen credits menu state. LoadContent builds the background, logo, credits text and Back
 * label; Update rescales and repositions them every frame from the preferred back-buffer size;
 * Draw renders them in one sprite batch. Initialize subscribes the menu select and back handlers
 * and Deinitialize removes them, and both handlers pop this state from GameStateManager, the
 * select handler only while the cursor is over Back. Update also restarts the background song
 * whenever the media player has stopped.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace ZeroGame
{
    public sealed class CreditsState : GameState
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Texture2D backgroundTexture, blueLogoTexture;
        SpriteFont font;
        Sprite background, logo;
        TextBlock credits, back;
        float xScale;
        float yScale;

        string creditsString = "Credits:\n\n" +
                "Zero Team:\n" +
                "Jordan Avery\n" +
                "Casey Morgan\n" +
                "Riley Parker\n" +
                "Taylor Quinn\n\n" +
                "Resources:\n" +
                "Menu Background: http://www.menuart.example/\n" +
                "MenuSound: November 20 by Screaming Field";

        public CreditsState(Game game)
            : base(game)
        {
            consumesUpdate = true;
            consumesDraw = true;
            // Fetched from the game's services and cast to the concrete GraphicsDeviceManager,
            // whose preferred back-buffer size drives the whole layout.
            graphics = (GraphicsDeviceManager)(game.Services.GetService(typeof(IGraphicsDeviceService)));
        }

        public override void Initialize()
        {
            LocalInput.ShowMouse = true;
            InputManager.MenuSelectEvent += new EventHandler<InputEventArgs>(InputManager_MenuSelectEvent);
            InputManager.MenuBackEvent += new EventHandler<InputEventArgs>(InputManager_MenuBackEvent);

            base.Initialize();
        }

        /// <summary>
        /// Mirrors Initialize; without these removals the handlers would keep being called on menu
        /// events after this state is gone.
        /// </summary>
        public override void Deinitialize()
        {
            InputManager.MenuSelectEvent -= InputManager_MenuSelectEvent;
            InputManager.MenuBackEvent -= InputManager_MenuBackEvent;

            base.Deinitialize();
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            backgroundTexture = Game.Content.Load<Texture2D>("Textures/menuBGdistort");
            blueLogoTexture = Game.Content.Load<Texture2D>("Textures/blueLogo");
            font = Game.Content.Load<SpriteFont>("Fonts/ArialBold");

            background = new Sprite(spriteBatch, backgroundTexture);
            logo = new Sprite(spriteBatch, blueLogoTexture);
            credits = new TextBlock(spriteBatch, font, creditsString);
            back = new TextBlock(spriteBatch, font, "Back");

            logo.CenterOrigin();
            credits.CenterOrigin();
            back.CenterOrigin();


            // Scale relative to the default back buffer, so the sprites stretch with the screen;
            // for example, a preferred width twice the default gives an xScale of 2.
            xScale = (float)graphics.PreferredBackBufferWidth / GraphicsDeviceManager.DefaultBackBufferWidth;
            yScale = (float)graphics.PreferredBackBufferHeight / GraphicsDeviceManager.DefaultBackBufferHeight;

            Vector2 scaleV = new Vector2(xScale, yScale);

            background.Scale = scaleV;
            logo.Scale = new Vector2(xScale * 0.25f, yScale * 0.25f);
            back.Scale = scaleV;
            credits.Scale = scaleV;

            // Positions are fractions of the buffer size: at a height of 720 the logo sits at y
            // 151.2, the credits at 302.4 and Back at 669.6, all centred horizontally.
            logo.Position = new Vector2(graphics.PreferredBackBufferWidth / 2f, graphics.PreferredBackBufferHeight * 0.21f);
            back.Position = new Vector2(graphics.PreferredBackBufferWidth / 2f, graphics.PreferredBackBufferHeight * 0.93f);
            credits.Position = new Vector2(graphics.PreferredBackBufferWidth / 2f, graphics.PreferredBackBufferHeight * 0.42f);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Checked every frame, so the song restarts as soon as it ends; after the first load
            // Game.Content returns the copy it already holds.
            if (MediaPlayer.State.Equals(MediaState.Stopped))
            {
                var music = Game.Content.Load<Song>("Sounds/background");

                MediaPlayer.Volume = 1.0f;
                MediaPlayer.Play(music);
            }

            // Repeats the LoadContent layout each frame, so a change of preferred size while this
            // state is active is applied without reloading anything.
            xScale = (float)graphics.PreferredBackBufferWidth / GraphicsDeviceManager.DefaultBackBufferWidth;
            yScale = (float)graphics.PreferredBackBufferHeight / GraphicsDeviceManager.DefaultBackBufferHeight;

            Vector2 scaleV = new Vector2(xScale, yScale);

            background.Scale = scaleV;
            logo.Scale = new Vector2(xScale * 0.25f, yScale * 0.25f);
            back.Scale = scaleV;
            credits.Scale = scaleV;

            logo.Position = new Vector2(graphics.PreferredBackBufferWidth / 2f, graphics.PreferredBackBufferHeight * 0.21f);
            back.Position = new Vector2(graphics.PreferredBackBufferWidth / 2f, graphics.PreferredBackBufferHeight * 0.93f);
            credits.Position = new Vector2(graphics.PreferredBackBufferWidth / 2f, graphics.PreferredBackBufferHeight * 0.42f);

            // The Back label turns blue while the cursor is over it, matching the area that the
            // select handler tests.
            if (LocalInput.MouseInRect(back.DestinationRectangle))
            {
                back.Tint = Color.Blue;
            }
            else
            {
                back.Tint = Color.White;
            }
       

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            background.Render();
            logo.Render();
            credits.Render();
            back.Render();
            spriteBatch.End();

            base.Draw(gameTime);
        }

        public void InputManager_MenuSelectEvent(object sender, InputEventArgs e)
        {
            // Selection acts only on Back; a select anywhere else does nothing.
            if (LocalInput.MouseInRect(back.DestinationRectangle))
            {
                GameStateManager.RemoveGameState(this);
            }
        }

        public void InputManager_MenuBackEvent(object sender, InputEventArgs e)
        {
            GameStateManager.RemoveGameState(this);
        }
    }
}
