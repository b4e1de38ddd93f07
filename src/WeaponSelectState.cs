/*
 * Shows a loadout screen where the player clicks one of three weapon pictures in a left column and
 * one in a right column, with the current choice of each highlighted in red. Creating the state
 * detaches the local player and its camera input and unhooks the parent PlayState's back handler.
 * The ChangeLoadout event reverses those steps, gives the chosen weapons to the local player and
 * removes the state, and UnloadContent restores the back handler. Update recomputes the layout
 * every frame from the back-buffer size, and both Draw and the click handler use the resulting
 * sprite rectangles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{ 
    public sealed class WeaponSelectState : GameState
    {
        /// <summary>
        /// When true, confirming replaces the player's current weapons as well as those for the
        /// next spawn.
        /// </summary>
        private bool changesInstantly = false;

        SpriteBatch spriteBatch;

        SpriteFont font;

        Texture2D background;
        Texture2D red;

        Sprite m16P;
        Sprite barretP;
        Sprite shotgunP;

        Sprite m16S;
        Sprite barretS;
        Sprite shotgunS;

        Rectangle spriteArea;

        Rectangle selectedP;
        Rectangle selectedS;

        Weapon primary;
        Weapon secondary;

        TextBlock pText;
        TextBlock sText;

        GraphicsDeviceManager graphics;
        PlayState parentState;

        float xScale;
        float yScale;

        public WeaponSelectState(Game game, Weapon primary, Weapon secondary, PlayState parentState, bool changesInstantly)
            : base(game)
        {
            this.consumesUpdate = false;
            this.consumesDraw = false;

            this.changesInstantly = changesInstantly;

            this.parentState = parentState;

            // The parent's back handler stays removed while this screen exists and is added back
            // in UnloadContent.
            InputManager.MenuBackEvent -= this.parentState.InputManager_MenuBackEvent;

            // InputManager_ChangeLoadoutEvent undoes these three steps: it removes the collisions
            // set up here, reinitializes the player and reinitializes the camera.
            PlayerManager.DeinitializeLocalPlayer();
            PlayerManager.InitLocalPlayerCollisions();

            PlayerManager.LocalPlayer.FirstPersonCamera.Deinitialize();

            // The cast throws InvalidCastException if the registered graphics service is not a
            // GraphicsDeviceManager. Update reads its preferred back-buffer size every frame.
            graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceService));

            this.primary = primary;
            this.secondary = secondary;
        }

        public WeaponSelectState(Game game, Weapon primary, Weapon secondary, PlayState parentState)
            : this(game, primary, secondary, parentState, false)
        {
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(this.Game.GraphicsDevice);

            font = ContentManager.Font("Courier");

            // Insets the viewport by 20 pixels on every side. For example, an 800x480 viewport at
            // (0,0) gives (20,20,760,440).
            spriteArea = new Rectangle(this.GraphicsDevice.Viewport.X + 20, this.GraphicsDevice.Viewport.Y + 20, this.GraphicsDevice.Viewport.Width - 40, this.GraphicsDevice.Viewport.Height - 40);

            pText = new TextBlock(spriteBatch, font, "Primary");
            pText.Tint = Color.Black;
            pText.CenterOrigin();

            sText = new TextBlock(spriteBatch, font, "Secondary");
            sText.Tint = Color.Black;
            sText.CenterOrigin();

            // Each weapon gets a separate sprite per column because each column needs its own
            // Position. Scale /= 2 halves the default scale of One, so each picture draws at half
            // its pixel size.
            m16P = new Sprite(spriteBatch, this.Game.Content.Load<Texture2D>("Textures/m16"));
            m16P.Scale /= 2;

            barretP = new Sprite(spriteBatch, this.Game.Content.Load<Texture2D>("Textures/barret"));
            barretP.Scale /= 2;

            shotgunP = new Sprite(spriteBatch, this.Game.Content.Load<Texture2D>("Textures/shotgun"));
            shotgunP.Scale /= 2;

            m16S = new Sprite(spriteBatch, this.Game.Content.Load<Texture2D>("Textures/m16"));
            m16S.Scale /= 2;

            barretS = new Sprite(spriteBatch, this.Game.Content.Load<Texture2D>("Textures/barret"));
            barretS.Scale /= 2;

            shotgunS = new Sprite(spriteBatch, this.Game.Content.Load<Texture2D>("Textures/shotgun"));
            shotgunS.Scale /= 2;

            // These are one-pixel textures that SpriteBatch.Draw stretches to whatever rectangle
            // it is given: a translucent fill for the whole area and solid red for the highlights.
            background = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            background.SetData(new Color[] { new Color(1, 1, 1, 75) });

            red = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            red.SetData(new Color[] { new Color(255, 1, 1, 255) });

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            InputManager.MenuBackEvent += this.parentState.InputManager_MenuBackEvent;

            background.Dispose();
            red.Dispose();
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The ratio of the preferred back buffer to the XNA default size. A buffer twice the
            // default in both directions gives 2 and 2, so the labels are drawn at scale 4.
            xScale = (float)graphics.PreferredBackBufferWidth / GraphicsDeviceManager.DefaultBackBufferWidth;
            yScale = (float)graphics.PreferredBackBufferHeight / GraphicsDeviceManager.DefaultBackBufferHeight;

            pText.Scale = 2 * new Vector2(xScale, yScale);
            sText.Scale = 2 * new Vector2(xScale, yScale);

            // pText sits half an M16 picture width in from the left edge. The sprites keep a zero
            // origin, so each Position is a top-left corner and each picture starts where the one
            // above ends.
            pText.Position = new Vector2(spriteArea.Left + m16P.Width / 2, spriteArea.Top + pText.Height / 2);

            m16P.Position = new Vector2(spriteArea.Left, pText.Position.Y + pText.Height);
            barretP.Position = new Vector2(m16P.Position.X, m16P.Position.Y + m16P.Height);
            shotgunP.Position = new Vector2(barretP.Position.X, barretP.Position.Y + barretP.Height);
            
            sText.Position = new Vector2(spriteArea.Right - m16S.Width / 2, spriteArea.Top + sText.Height / 2);

            // The secondary column mirrors the primary one: every picture starts at the area's
            // right edge minus the M16 width, so the M16 picture sits flush right.
            m16S.Position = new Vector2(spriteArea.Right - m16S.Width, sText.Position.Y + sText.Height);
            barretS.Position = new Vector2(m16S.Position.X, m16S.Position.Y + m16S.Height);
            shotgunS.Position = new Vector2(barretS.Position.X, barretS.Position.Y + barretS.Height);

            base.Update(gameTime);
        }

        /// <summary>
        /// The else-if chain means one click changes at most one slot. Pictures are tested shotgun,
        /// M16, then barret, primary column first, and a click outside every picture leaves both
        /// choices unchanged. Each hit stores a new weapon object.
        /// </summary>
        void InputManager_MenuSelectEvent(object sender, InputEventArgs e)
        {
            // PRIMARY
            if (LocalInput.MouseInRect(shotgunP.DestinationRectangle))
            {
                primary = new Shotgun();
            }
            else if (LocalInput.MouseInRect(m16P.DestinationRectangle))
            {
                primary = new AssaultRifle();
            }
            else if (LocalInput.MouseInRect(barretP.DestinationRectangle))
            {
                primary = new Sniper();
            }

            // SECONDARY

            else if (LocalInput.MouseInRect(shotgunS.DestinationRectangle))
            {
                secondary = new Shotgun();
            }
            else if (LocalInput.MouseInRect(m16S.DestinationRectangle))
            {
                secondary = new AssaultRifle();
            }
            else if (LocalInput.MouseInRect(barretS.DestinationRectangle))
            {
                secondary = new Sniper();
            }
        }

        public override void Draw(GameTime gameTime)
        {

            spriteBatch.Begin();

            // Begin uses the default deferred mode, so draws appear in call order and this
            // translucent fill, drawn first, lies behind the highlights, pictures and labels.
            spriteBatch.Draw(background, spriteArea, Color.White);

            // Picks the highlight by the weapon's full type name. A type outside these three cases
            // keeps the previous rectangle, which starts empty and so draws nothing.
            switch (primary.GetType().ToString())
            {
                case "ZeroGame.AssaultRifle":
                    // Built from Position and size the same way DestinationRectangle is for a zero
                    // origin, so the red block lies under exactly the area the click handler
                    // tests.
                    selectedP = new Rectangle((int)m16P.Position.X, (int)m16P.Position.Y, (int)m16P.Width, (int)m16P.Height);
                    break;
                case "ZeroGame.Sniper":
                    selectedP = new Rectangle((int)barretP.Position.X, (int)barretP.Position.Y, (int)barretP.Width, (int)barretP.Height);
                    break;
                case "ZeroGame.Shotgun":
                    selectedP = new Rectangle((int)shotgunP.Position.X, (int)shotgunP.Position.Y, (int)shotgunP.Width, (int)shotgunP.Height);
                    break;
            }

            spriteBatch.Draw(red, selectedP, Color.White);

            switch (secondary.GetType().ToString())
            {
                case "ZeroGame.AssaultRifle":
                    selectedS = new Rectangle((int)m16S.Position.X, (int)m16S.Position.Y, (int)m16S.Width, (int)m16S.Height);
                    break;
                case "ZeroGame.Sniper":
                    selectedS = new Rectangle((int)barretS.Position.X, (int)barretS.Position.Y, (int)barretS.Width, (int)barretS.Height);
                    break;
                case "ZeroGame.Shotgun":
                    selectedS = new Rectangle((int)shotgunS.Position.X, (int)shotgunS.Position.Y, (int)shotgunS.Width, (int)shotgunS.Height);
                    break;
            }

            spriteBatch.Draw(red, selectedS, Color.White);

            m16P.Render();
            barretP.Render();
            shotgunP.Render();
            pText.Render();

            m16S.Render();
            barretS.Render();
            shotgunS.Render();
            sText.Render();

            spriteBatch.End();

            base.Draw(gameTime);
        }

        public override void Initialize()
        {
            // Shows the cursor for clicking. Deinitialize hides it again and removes both
            // handlers.
            LocalInput.ShowMouse = true;

            InputManager.MenuSelectEvent += new EventHandler<InputEventArgs>(this.InputManager_MenuSelectEvent);
            InputManager.ChangeLoadoutEvent += new EventHandler<InputEventArgs>(this.InputManager_ChangeLoadoutEvent);

            base.Initialize();
        }

        public override void Deinitialize()
        {
            LocalInput.ShowMouse = false;

            InputManager.MenuSelectEvent -= this.InputManager_MenuSelectEvent;
            InputManager.ChangeLoadoutEvent -= this.InputManager_ChangeLoadoutEvent;

            base.Deinitialize();
        }

        public void InputManager_ChangeLoadoutEvent(object sender, InputEventArgs e)
        {
            // Reverses the constructor's steps: the collisions it set up are removed, the local
            // player is reinitialized and its camera input is reattached.
            PlayerManager.DeInitLocalPlayerCollisions();
            PlayerManager.InitializeLocalPlayer();
            PlayerManager.LocalPlayer.FirstPersonCamera.Initialize();

            PlayerManager.LocalPlayer.ChoosingLoadout = false;

            if (changesInstantly)
            {
                // When changesInstantly is true, the same weapon objects go into the current and
                // the next slots, so Primary and NextPrimary refer to one instance and CurrentGun
                // starts as the primary.
                PlayerManager.LocalPlayer.Primary = primary;
                PlayerManager.LocalPlayer.Primary.Owner = PlayerManager.LocalPlayer;

                PlayerManager.LocalPlayer.Secondary = secondary;
                PlayerManager.LocalPlayer.Secondary.Owner = PlayerManager.LocalPlayer;

                PlayerManager.LocalPlayer.CurrentGun = primary;
            }

            // Always set, so the choice takes effect at the next spawn even when it is not applied
            // now. Each weapon's Owner is set to the local player.
            PlayerManager.LocalPlayer.NextPrimary = primary;
            PlayerManager.LocalPlayer.NextPrimary.Owner = PlayerManager.LocalPlayer;

            PlayerManager.LocalPlayer.NextSecondary = secondary;
            PlayerManager.LocalPlayer.NextSecondary.Owner = PlayerManager.LocalPlayer;

            GameStateManager.RemoveGameState(this);
        }
    }
}
