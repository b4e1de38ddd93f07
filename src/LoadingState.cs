using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace ZeroGame
{
    /// <summary>
    /// A gamestate specifically for loading content.
    /// </summary>
    public sealed class LoadingState : GameState
    {
        private SpriteBatch spriteBatch;
        private Texture2D backgroundTexture, loadingTexture;
        private SpriteFont font;
        private Sprite background, loadingBar;
        private float scaleX;
        private int totalItems, numLoaded;

        /// <summary>
        /// Gets or sets the number of items counted by LoadingState.IncrementLoadingBar()
        /// </summary>
        public int TotalItems
        {
            get { return totalItems; }
            set { totalItems = value; }
        }

        /// <summary>
        /// Creates a new LoadingState.
        /// </summary>
        /// <param name="game">The game this state will be used in.</param>
        public LoadingState(Game game)
            : base(game)
        {
            this.consumesUpdate = true;
            this.consumesDraw = true;
        }

        /// <summary>
        /// Initializes the state - hooks events to events, sets some variables.
        /// </summary>
        public override void Initialize()
        {
            LocalInput.ShowMouse = false;
            numLoaded = 0;
            base.Initialize();
        }

        /// <summary>
        /// Loads game content.
        /// </summary>
        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            backgroundTexture = Game.Content.Load<Texture2D>("Textures/Loading");
            loadingTexture = Game.Content.Load<Texture2D>("Textures/yellow");
            font = Game.Content.Load<SpriteFont>("Fonts/ArialBold");
            background = new Sprite(spriteBatch, backgroundTexture);
            // Stretches the background to the full resolution.
            background.Scale = new Vector2(ClientVariables.resolutionX, ClientVariables.resolutionY) / new Vector2(backgroundTexture.Width, backgroundTexture.Height);
            loadingBar = new Sprite(spriteBatch, loadingTexture);
            // Bar width grows with scaleX, which is 0 at load time, so the bar starts empty.
            loadingBar.Scale = new Vector2(0.48f * ClientVariables.resolutionX * scaleX, (float)ClientVariables.resolutionY / backgroundTexture.Height);
            loadingBar.Position = new Vector2(0.178f * ClientVariables.resolutionX, 0.875f * ClientVariables.resolutionY);

            base.LoadContent();
        }

        /// <summary>
        /// Allows the state to run logic, such as updating the world, 
        /// checking for collisions, and other updates.
        /// </summary>
        /// <param name="gameTime">A representation of game time.</param>
        public override void Update(GameTime gameTime)
        {
            // The bar is only resized when TotalItems is set, so the float overload alone does not
            // visibly grow it.
            if (totalItems != 0)
            {
                loadingBar.Scale = new Vector2(0.48f * ClientVariables.resolutionX * scaleX, (float)ClientVariables.resolutionY / backgroundTexture.Height);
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
            loadingBar.Render();
            spriteBatch.End();
            
            base.Draw(gameTime);
        }
        /// <summary>
        /// Increments the loading bar by one item's share.
        /// </summary>
        public void IncrementLoadingBar()
        {
            numLoaded++;
            // Item count maps to 70% of full width; with TotalItems 10 each call adds 0.07.
            // TotalItems must be nonzero first, or this adds infinity.
            scaleX += 1f / totalItems * 0.7f;
        }
        /// <summary>
        /// Increments the loading bar to 'percentage' + old.
        /// </summary>
        public void IncrementLoadingBar(float percentage)
        {
            // Adds straight to the width factor with no upper limit.
            scaleX += percentage;
        }
    }
}
