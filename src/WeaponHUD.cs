/*
 * Draws the first-person weapon HUD: four crosshair bars, the held weapon model, the ammo counter
 * and, when a scoped sniper is in hand, the scope overlay with black side bands. LoadContent
 * builds every sprite and text block once. Update positions them against the current viewport each
 * frame. Draw picks scope or crosshair, refreshes the ammo text and hands everything to
 * HUDManager's deferred render queue. The crosshair gap follows the local gun's CurrentSpread, so
 * UpdateCrosshair needs PlayerManager.LocalPlayer and its CurrentGun to be set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZeroGame
{
    public class WeaponHUD : DrawableZeroGameComponent
    {
        /// <summary>
        /// The four crosshair bars share the "black" texture and are placed around the screen
        /// center by UpdateCrosshair.
        /// </summary>
        private Sprite crosshairT;
        private Sprite crosshairB;
        private Sprite crosshairL;
        private Sprite crosshairR;
        private Sprite sniperScoped;
        /// <summary>
        /// For when the scope is zoomed, black sprites to the left and right of the sniper.
        /// </summary>
        private Sprite blackL;
        private Sprite blackR;
        /// <summary>
        /// The magazine count is drawn directly left of totalAmmo, so the two read as one string
        /// such as "05/015".
        /// </summary>
        private TextBlock magazine;
        private TextBlock totalAmmo;
        /// <summary>
        /// The first-person weapon model, queued for drawing only when the scope overlay is not
        /// shown.
        /// </summary>
        private FPWeapon weapon;

        public WeaponHUD(Game game)
            : base(game)
        {
        }

        public override void LoadContent()
        {
            sniperScoped = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("SniperScoped"), true);
            weapon = new FPWeapon();
            totalAmmo = new TextBlock(HUDManager.SpriteBatch, ContentManager.Font("Weapon"), "100");
            totalAmmo.Scale = 0.75f * Vector2.One;
            magazine = new TextBlock(HUDManager.SpriteBatch, ContentManager.Font("Weapon"), "00/");
            blackL = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("black"));
            blackR = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("black"));
            // The vertical pair gets (3, 10) and the horizontal pair gets (10, 3), so each bar is
            // oriented along its own axis.
            crosshairB = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("black"), true, new Vector2(3, 10));
            crosshairL = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("black"), true, new Vector2(10, 3));
            crosshairR = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("black"), true, new Vector2(10, 3));
            crosshairT = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("black"), true, new Vector2(3, 10));

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            Vector2 centerOfScreen = new Vector2(GraphicsDevice.Viewport.Width / 2f, GraphicsDevice.Viewport.Height / 2f);
            // Right-aligns the reserve count 20 pixels from the right edge. Its Y uses the
            // magazine's height so both texts sit on the same bottom line.
            totalAmmo.Position = new Vector2(GraphicsDevice.Viewport.Width - totalAmmo.Width - 20, GraphicsDevice.Viewport.Height - magazine.Height);
            magazine.Position = new Vector2(totalAmmo.Position.X - magazine.Width, GraphicsDevice.Viewport.Height - magazine.Height);
            sniperScoped.Position = centerOfScreen;
            blackL.Position = Vector2.Zero;
            // Puts the right band at the scope's right edge, its center plus half its width. The
            // width is the one set by the last ScopedSniper call.
            blackR.Position = new Vector2(sniperScoped.Position.X + sniperScoped.Width / 2f, 0);
            UpdateCrosshair(centerOfScreen);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // A dead local player gets no HUD at all, not even the ammo counter.
            if (!PlayerManager.LocalPlayerDead)
            {
                // The overlay replaces both the crosshair and the weapon model only while the
                // player holds the sniper and is also scoped.
                if (PlayerManager.LocalPlayer.CurrentGun.GetType() == typeof(Sniper) && PlayerManager.LocalPlayer.Scoped)
                {
                    ScopedSniper();
                }
                else
                {
                    HUDManager.DoDeferedRender(crosshairB);
                    HUDManager.DoDeferedRender(crosshairL);
                    HUDManager.DoDeferedRender(crosshairT);
                    HUDManager.DoDeferedRender(crosshairR);
                    HUDManager.DoDeferedRender(weapon);
                }
                Weapon currentGun = PlayerManager.LocalPlayer.CurrentGun;
                if (currentGun != null)
                {
                    int current = currentGun.CurrentMagazineCapacity, total = currentGun.CurrentAmmoCapacity;
                    // Pads the magazine count to two digits, so 5 becomes "05/" and 12 becomes
                    // "12/".
                    if (current < 10)
                        magazine.Text = "0" + current + "/";
                    else
                        magazine.Text = current + "/";
                    // Pads the reserve count to three digits: 7 gives "007", 42 gives "042", and
                    // 150 stays "150".
                    if (total < 10)
                        totalAmmo.Text = "00" + total;
                    else
                    if (total < 100)
                        totalAmmo.Text = "0" + total;
                    else
                        totalAmmo.Text = "" + total;
                }
                HUDManager.DoDeferedRender(magazine);
                HUDManager.DoDeferedRender(totalAmmo);
            }

            base.Draw(gameTime);
        }

        private void UpdateCrosshair(Vector2 centerOfScreen)
        {
            // The gap from the center is 20 pixels per unit of spread. A spread of 0.5 moves each
            // bar 10 pixels plus one bar length away from the center.
            float spreadAdjusted = 20f * PlayerManager.LocalPlayer.CurrentGun.CurrentSpread;
            // Adding the bar's own length keeps the bars off the center point even at zero spread.
            float textureLength = crosshairB.Height;
            crosshairB.Position = new Vector2(centerOfScreen.X, centerOfScreen.Y - spreadAdjusted - textureLength);
            crosshairL.Position = new Vector2(centerOfScreen.X - spreadAdjusted - textureLength, centerOfScreen.Y);
            crosshairR.Position = new Vector2(centerOfScreen.X + spreadAdjusted + textureLength, centerOfScreen.Y);
            crosshairT.Position = new Vector2(centerOfScreen.X, centerOfScreen.Y + spreadAdjusted + textureLength);
        }

        public void ScopedSniper()
        {
            // The scope scale follows the viewport height over 512. A 720-pixel-high viewport
            // gives a scale of 1.40625.
            sniperScoped.Scale = Vector2.One * GraphicsDevice.Viewport.Height / 512f;

            // Each band covers half the horizontal space the scope leaves free, plus one extra
            // unit, and the full screen height. With a 1280-wide viewport and a 720-wide scope,
            // each band gets (1280 - 720) / 2 + 1 = 281.
            Vector2 scale = new Vector2((GraphicsDevice.Viewport.Width - sniperScoped.Width) / 2f + 1, GraphicsDevice.Viewport.Height);
            blackL.Scale = scale;
            blackR.Scale = scale;

            HUDManager.DoDeferedRender(sniperScoped);
            HUDManager.DoDeferedRender(blackL);
            HUDManager.DoDeferedRender(blackR);
        }
    }
}
