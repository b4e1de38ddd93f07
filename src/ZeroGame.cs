/*
 * The Game class: owns the graphics device manager, creates every manager the other classes reach
 * through a static singleton, registers the particle systems and pushes the first game states.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public class ZeroGame : Game
    {
        private static ScriptingEngine scriptingEngine = new ScriptingEngine();

        private GraphicsDeviceManager graphics;

        public ZeroGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        public static ScriptingEngine GetScriptingEngine()
        {
            return scriptingEngine;
        }

        /// <summary>
        /// Runs once the graphics device exists. The managers add themselves to Components, and
        /// base.Initialize then loads their content in the order they were created. Players move
        /// before collisions are tested, so a jump leaves the ground before the floor is checked.
        /// </summary>
        protected override void Initialize()
        {
            new LocalInput(this);
            new InputManager(this);
            new NetworkManager(this);
            new ClientVariables(this);
            new PlayerVariables(this);
            new ContentManager(this);
            new SpawnManager(this);
            new CameraManager(this);
            new HUDManager(this);
            new PlayerManager(this);
            new CollisionManager(this);
            new GameStateManager(this);
            new ParticleManager(this);
            new SoundManager(this);
            new WeaponManager(this);
            new GameConsole(this);

            ParticleManager.AddParticleSystem(ParticleSystems.Tracer, new TracerParticleSystem(this, Content));
            ParticleManager.AddParticleSystem(ParticleSystems.HumanHit, new HumanHitSystem(this, Content));

            base.Initialize();

            // Leaving the main menu falls through to QuitState, which saves Client.txt and exits.
            GameStateManager.AddGameState(new QuitState(this));
            GameStateManager.AddGameState(new MainMenuState(this));
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
