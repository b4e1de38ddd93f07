/*
 * Draws a frames-per-second figure near the top-left corner. Draw counts frames, and Update turns
 * that count into the rate once more than a second of game time has gathered. The number is drawn
 * twice to give it a dark shadow. Update also keeps DrawHelp true only while the H key is held.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZeroGame
{
	/// <summary>
	/// This is a game component that implements IUpdateable.
	/// </summary>
	public class FrameRateCounter : DrawableGameComponent
	{
		SpriteBatch spriteBatch;
		SpriteFont spriteFont;

		int frameRate = 0;
		int frameCounter = 0;
		TimeSpan elapsedTime = TimeSpan.Zero;

		int bbWidth;
		int bbHeight;

		public FrameRateCounter (Game game)
			: base(game)
		{
			// Draws after components with a lower DrawOrder, such as HUDManager's 1, so the rate
			// appears on top of the HUD.
			this.DrawOrder = 2;
		}

		void GraphicsDevice_DeviceReset (object sender, EventArgs e)
		{
			bbWidth = GraphicsDevice.PresentationParameters.BackBufferWidth;
			bbHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;
		}

		protected override void LoadContent ()
		{
			GraphicsDevice.DeviceReset += new EventHandler<EventArgs>(GraphicsDevice_DeviceReset);

			// Called directly so the back-buffer size is read now, since the event only fires on
			// later resets.
			GraphicsDevice_DeviceReset(null, null);

			spriteBatch = new SpriteBatch(GraphicsDevice);
			spriteFont = Game.Content.Load<SpriteFont>("Fonts/ArialBold");
		}

		public override void Update (GameTime gameTime)
		{
			elapsedTime += gameTime.ElapsedGameTime;

			if (elapsedTime > TimeSpan.FromSeconds(1)) {
				// Subtracting rather than zeroing keeps the spill-over: 1.02 s leaves 0.02 s
				// toward the next second.
				elapsedTime -= TimeSpan.FromSeconds(1);
				frameRate = frameCounter;
				frameCounter = 0;
			}

			KeyboardState eKeyState = Keyboard.GetState();
			if (!DrawHelp && eKeyState.IsKeyDown(Keys.H))
				DrawHelp = true;
			if (DrawHelp && eKeyState.IsKeyUp(Keys.H))
				DrawHelp = false;
		}

		public bool DrawHelp { get; internal set; }

		public override void Draw (GameTime gameTime)
		{
			frameCounter++;
			string fps = frameRate.ToString();

			spriteBatch.Begin();
			spriteBatch.DrawString(spriteFont, fps, new Vector2(11f, 6f), Color.Black);
			spriteBatch.DrawString(spriteFont, fps, new Vector2(12f, 7f), Color.Yellow);
			spriteBatch.End();
			// SpriteBatch leaves its own states on the device, and restoring them here keeps later
			// 3D drawing depth-tested.
			GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			GraphicsDevice.BlendState = BlendState.AlphaBlend;
		}
	}
}
