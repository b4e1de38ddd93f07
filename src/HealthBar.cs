/*
 * Draws a health gauge on the HUD: an empty bar, a filled slice of a second texture over it, and
 * the number as text. Health changes arrive through a network event. The handler rebuilds the
 * filled sprite from the bottom part of the texture and sets the vertical offset that keeps it
 * aligned to the bar's bottom. Draw positions everything from the viewport each frame and queues
 * it for deferred rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZeroGame
{
    public class HealthBar : DrawableZeroGameComponent
    {
        private TextBlock output;
        private Sprite empty, full;
        private float scale = 0.4f;
        private int width, height;
        private int offset;

        public HealthBar(Game game)
            : base(game)
        {
            
        }

        public override void Initialize()
        {
            NetworkManager.HealthChanged += NetworkManager_HealthChanged;
            base.Initialize();
        }

        public override void Deinitialize()
        {
            NetworkManager.HealthChanged -= NetworkManager_HealthChanged;
            base.Deinitialize();
        }

        public override void LoadContent()
        {
            output = new TextBlock(HUDManager.SpriteBatch, ContentManager.Font("Health"), "100");
            output.Tint = Color.DarkCyan;
            empty = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("emptyhealth"));
            // Width and height are read before the scale is set, and the health handler uses them
            // as texture pixel sizes.
            height = (int)empty.Height;
            width = (int)empty.Width;
            empty.Scale = new Vector2(scale, scale);
            full = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("fullhealth"));
            full.Scale = new Vector2(scale, scale);
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            empty.Position = new Vector2(30, (GraphicsDevice.Viewport.Height - empty.Height) - 30);
            // offset is in texture pixels, so it is scaled like the sprite; full stays level with
            // empty until the first health change.
            full.Position = new Vector2(empty.Position.X, empty.Position.Y + offset * scale);
            output.Position = new Vector2(empty.Position.X + ((empty.Width) / 3), (empty.Position.Y + (empty.Height / 3)) + 2);


            HUDManager.DoDeferedRender(empty);
            HUDManager.DoDeferedRender(full);
            HUDManager.DoDeferedRender(output);
            base.Draw(gameTime);
        }
        
        /// <summary>
        /// Relies on LoadContent having created output and set height. Values below 10 get a
        /// leading space so one and two digits take the same width: 7 shows " 7" and 42 shows "42".
        /// </summary>
        public void NetworkManager_HealthChanged(object sender, IntEventArgs e)
        {
            if (e.Integer > 0)
            {
                output.Text = "";
                if (e.Integer < 10)
                {
                    output.Text = " ";
                }
                output.Text = output.Text + e.Integer.ToString();
            }
            else
            {
                output.Text = " 0";
            }
            // MaxHealth is a float, so the ratio keeps its fraction: 50 of 100 gives half the height.
            float length = height * (e.Integer / PlayerVariables.MaxHealth);
            // Takes the bottom rows of the texture. With height 200 and health 25 of 100, length
            // is 50 and the slice starts at row 150. An offset of 150 then moves the sprite down
            // 60 pixels at scale 0.4.
            Rectangle slice = new Rectangle(0, height - (int)length, width, (int)length);
            full = new Sprite(HUDManager.SpriteBatch, ContentManager.Texture("fullhealth"), slice);
            full.Scale = new Vector2(scale, scale);
            offset = height - (int)length;
        }






    }
}
