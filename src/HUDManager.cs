/*
 * Collects HUD elements submitted during a frame and renders them together in one SpriteBatch pass
 * when the component draws, then empties the queue. Only one instance is allowed. The static
 * properties and DoDeferedRender reach it through the singleton field, so they need the
 * constructor to have run first.
 */
using System.Collections.Generic;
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
	public class HUDManager : DrawableGameComponent
	{
		static HUDManager singleton = null;

		List<IRenderable> hudelements;

		static public SpriteBatch SpriteBatch
		{
			get { return singleton.spriteBatch; }
			set { singleton.spriteBatch = value; }
		}

		static public SpriteFont DefaultFont
		{
			get { return singleton.defaultFont; }
			set { singleton.defaultFont = value; }
		}

		static public bool DrawHUD
		{
			get { return singleton.enabled; }
			set { singleton.enabled = value; }
		}

		SpriteBatch spriteBatch;
		SpriteFont defaultFont;

		bool enabled;

		public HUDManager(Game game) : base(game)
		{
			if(singleton != null)
				throw new SingletonException(this.GetType());
			singleton = this;

			hudelements = new List<IRenderable>();
			enabled = true;

			DrawOrder = 1;

			game.Components.Add(this);
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);

			defaultFont = ContentManager.Font("Courier");

			base.LoadContent();
		}

		public override void Draw(GameTime gameTime)
		{
			if(enabled)
			{
				// Nothing is drawn without a local player, or while that player is choosing a
				// loadout.
				if(PlayerManager.LocalPlayer != null && !PlayerManager.LocalPlayer.ChoosingLoadout)
				{
					spriteBatch.Begin();
					foreach(IRenderable r in hudelements)
						r.Render();
					spriteBatch.End();
				}
			}

			// The list is cleared even when nothing was drawn, so elements must be resubmitted
			// each frame and never pile up.
			hudelements.Clear();

			GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			GraphicsDevice.BlendState = BlendState.AlphaBlend;

			base.Draw(gameTime);
		}

		public static void DoDeferedRender(IRenderable renderable)
		{
			singleton.hudelements.Add(renderable);
		}
	}
}
