/*
 * A game component whose Initialize and Update only call the base versions, adding no behaviour.
 */
using Microsoft.Xna.Framework;
using ZeroGame;

namespace ZeroGame.Components {
  public class Logger : GameComponent {
    public Logger(Game game) : base(game) {
    }
    public override void Initialize() {
      base.Initialize();
    }

    public override void Update(GameTime gameTime) {
      base.Update(gameTime);
    }
  }
}
