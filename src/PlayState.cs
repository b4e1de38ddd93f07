/*
 * Runs a match. Loading content connects to the server, waits for a level name, then builds the
 * level, player and cameras while moving the shared loading bar forward in fixed steps.
 * SetupState.AddPlayState constructs this state on its own thread, and the constructor waits for
 * GameStateManager.CurrentLoadingState. Initialize and Deinitialize pair up the event hooks, HUD
 * flag, local player and music, with a flag keeping hooks from being added twice. The first Update
 * opens weapon selection; later updates fade cube tints, and Draw renders the level geometry plus
 * optional red collision boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace ZeroGame
{
    /// <summary>
    /// A GameState specifically for gameplay.
    /// </summary>
    public sealed class PlayState : GameState
    {
        /// <summary>
        /// Static, so it reflects the latest PlayState: false from construction until that state's
        /// first Update has queued weapon selection.
        /// </summary>
        public static bool Loaded { get { return !justStarted; } }
        DebugCamera debugCamera;
        FirstPersonCamera fpCamera;
        FrameRateCounter frameRateCounter;

        ChatClient chatClient;
        NotificationArea notificationArea;

        HealthBar healthBar;
        WeaponHUD weaponHud;

        Scoreboard scoreboard;

        Human human;
        Level level;
        List<Cube> boxes;
        List<Wall> walls;
        Song music;
        /// <summary>
        /// Shared across instances; each constructor sets it back to true and the first Update
        /// clears it.
        /// </summary>
        private static bool justStarted = true;
        private string localLevelPath = "Grave_level.xml";
        /// <summary>
        /// Upper bound on spins of the level-name wait in LoadContent; once it is passed, the
        /// bundled level is used.
        /// </summary>
        int maxIterations = 1234567890;
        /// <summary>
        /// Guards Initialize so that event hooks, music and the local player are set up once per
        /// Initialize/Deinitialize pair.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Creates a new PlayState.
        /// </summary>
        /// <param name="game">The game this state will be used in.</param>
        public PlayState(Game game)
            : base(game)
        {
            justStarted = true;
            // Spins until another thread assigns the loading state. SetupState starts the thread
            // that builds this object before it sets CurrentLoadingState, and LoadContent later
            // calls IncrementLoadingBar on that state.
            while (GameStateManager.CurrentLoadingState == null)
            {
            }
            this.consumesUpdate = true;
            this.consumesDraw = true;
            
            // HUD pieces live as child components of this state; ChatClient among them hooks chat
            // input and network chat itself.
            childComponents.Add(healthBar = new HealthBar(game));
            childComponents.Add(weaponHud = new WeaponHUD(game));
            childComponents.Add(notificationArea = new NotificationArea(game));
            childComponents.Add(chatClient = new ChatClient(game));
            childComponents.Add(scoreboard = new Scoreboard(game));
        }

        /// <summary>
        /// Initializes the state - hooks events to events, sets some variables.
        /// </summary>
        public override void Initialize()
        {
            // A second Initialize without a Deinitialize in between returns at once, so handlers
            // are not subscribed twice and base.Initialize runs once.
            if (!initialized)
            {
                LocalInput.ShowMouse = false;

                InputManager.MenuBackEvent += new EventHandler<InputEventArgs>(InputManager_MenuBackEvent);
                InputManager.ChangeViewEvent += new EventHandler<InputEventArgs>(InputManager_ChangeViewEvent);
                InputManager.ShowSkinsEvent += new EventHandler<InputEventArgs>(InputManager_ShowSkinsEvent);
                InputManager.ChangeLoadoutEvent += new EventHandler<InputEventArgs>(InputManager_ChangeLoadoutEvent);

                HUDManager.DrawHUD = true;

                PlayerManager.InitializeLocalPlayer();

                music = Game.Content.Load<Song>("Sounds/LevelMusic");
                MediaPlayer.Volume = 0.4f;
                MediaPlayer.Play(music);

                initialized = true;

                base.Initialize();
            }
        }

        /// <summary>
        /// Deinitializes the state - unhooks events from events.
        /// </summary>
        public override void Deinitialize()
        {
            // Removing a freshly built delegate works because delegate equality compares target
            // and method.
            InputManager.MenuBackEvent -= new EventHandler<InputEventArgs>(InputManager_MenuBackEvent);
            InputManager.ChangeViewEvent -= new EventHandler<InputEventArgs>(InputManager_ChangeViewEvent);
            InputManager.ShowSkinsEvent -= new EventHandler<InputEventArgs>(InputManager_ShowSkinsEvent);
            InputManager.ChangeLoadoutEvent -= new EventHandler<InputEventArgs>(InputManager_ChangeLoadoutEvent);

            HUDManager.DrawHUD = false;

            PlayerManager.DeinitializeLocalPlayer();
            MediaPlayer.Stop();

            // Cleared so that a later Initialize hooks everything again.
            initialized = false;

            base.Deinitialize();
        }

        /// <summary>
        /// Loads game content.
        /// </summary>
        public override void LoadContent()
        {
            PlayerManager.GameOver = false;

            // Connecting may set CurrentLevel from the server; a loopback address always uses the
            // bundled level. The last game's level is forgotten first, so the wait below is for
            // this server's answer.
            ContentManager.CurrentLevel = null;
            NetworkManager.Connect(ClientVariables.ConnectIP);

            if (ClientVariables.ConnectIP == "127.0.0.1")
            {
                ContentManager.CurrentLevel = localLevelPath;
            }

            int iterations = 0;

            // Busy-waits for CurrentLevel. After more than maxIterations spins it falls back to
            // the bundled file, so the code below always gets some level name.
            while (ContentManager.CurrentLevel == null)
            {
                if (iterations > maxIterations)
                {
                    ContentManager.CurrentLevel = localLevelPath;
                    break;
                }
                iterations++;
            }

            level = ContentManager.LoadLevel(ContentManager.CurrentLevel);
            // Six 0.05 steps in this method add 0.30 in all to the loading bar's scaleX.
            GameStateManager.CurrentLoadingState.IncrementLoadingBar(0.05f);
            boxes = Level.GetBoxes(Game, level);
            GameStateManager.CurrentLoadingState.IncrementLoadingBar(0.05f);
            walls = Level.GetWalls(level);
            GameStateManager.CurrentLoadingState.IncrementLoadingBar(0.05f);
            CollisionManager.LoadCollisionCells();
            // Spawn points are assigned before SpawnPlayer below places the new human.
            SpawnManager.Points = Level.GetSpawns(level);

            human = new Human(
                Game,
                ContentManager.Model("soldier"),
                new Vector3(0, 0.05f, 0),
                new Vector3(0, 0, 1),
                new Vector3(3, 0, 3),
                Matrix.Identity,
                new Vector3(0.4f, 0.4f, 0.4f));

            PlayerManager.SpawnPlayer(human);
            // The name comes from the setup screen, where an empty entry becomes "Player".
            human.Name = NetworkManager.ClientName;
            PlayerManager.AddPlayer(human);

            // Update reads Primary and Secondary from LocalPlayer, so this assignment must come
            // before the first Update.
            PlayerManager.LocalPlayer = human;
            GameStateManager.CurrentLoadingState.IncrementLoadingBar(0.05f);
            debugCamera = new DebugCamera(Game, Vector3.Zero, Vector3.Backward);
            debugCamera.LookSpeed = 0.003f;
            debugCamera.MoveSpeed = 0.1f;

            // Follows the human with an upward offset. It starts active with the local model
            // hidden, which matches the first-person branch of the view toggle.
            fpCamera = new FirstPersonCamera(Game, human, new Vector3(0, 0.25f, 0));
            fpCamera.LookSpeed = 0.003f;

            GameStateManager.CurrentLoadingState.IncrementLoadingBar(0.05f);

            CameraManager.ActiveCamera = fpCamera;
            PlayerManager.RenderLocalPlayer = false;

            frameRateCounter = new FrameRateCounter(Game);
            // Added to the game's global component list rather than to childComponents, so
            // UnloadContent removes and disposes it by hand.
            Game.Components.Add(frameRateCounter);

            DebugShapeRenderer.Initialize(GraphicsDevice);
            GameStateManager.CurrentLoadingState.IncrementLoadingBar(0.05f);

            RayRenderer.GraphicsDevice = GraphicsDevice;

            base.LoadContent();
        }

        /// <summary>
        /// Unloads non-essential game content.
        /// </summary>
        public override void UnloadContent()
        {
            // Tears down roughly in reverse order of LoadContent: network, level, player, frame
            // counter, collision data and particles.
            NetworkManager.Disconnect();
            ContentManager.UnloadLevel(level);

            PlayerManager.RemovePlayer(human);

            Game.Components.Remove(frameRateCounter);
            frameRateCounter.Dispose();

            CollisionManager.Reset();
            ParticleManager.RemoveAllParticles();

            base.UnloadContent();
        }

        /// <summary>
        /// Allows the state to run logic, such as updating the world, 
        /// checking for collisions, and other updates.
        /// </summary>
        /// <param name="gameTime">A representation of game time.</param>
        public override void Update(GameTime gameTime)
        {
            if (justStarted)
            {
                // Runs on the first frame only. Setting ChoosingLoadout makes
                // InputManager_ChangeLoadoutEvent ignore requests while this selection is open.
                GameStateManager.AddGameState(new WeaponSelectState(Game, PlayerManager.LocalPlayer.Primary, PlayerManager.LocalPlayer.Secondary,this, true));
                PlayerManager.LocalPlayer.ChoosingLoadout = true;
                justStarted = false;
            }

            SoundManager.UpdateEngine(gameTime);

            foreach (Cube cube in boxes)
            {
                // Fades tinted cubes back toward white. Color(0,1,1) adds 1/255 to green and blue
                // each frame, up to full; the red channel is left unchanged.
                if (cube.Hue != Vector3.One)
                {
                    cube.Hue = Vector3.Min(cube.Hue + new Color(0,1,1).ToVector3(), Vector3.One);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Renders the state.
        /// </summary>
        /// <param name="gameTime">A representation of game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // Each box and wall is queued as a red bounding box only while skins are shown. The
            // queue is drawn once below with the active camera's matrices.
            foreach (Cube cube in boxes)
            {
                cube.Render();
                if(CollisionManager.RenderSkins)DebugShapeRenderer.AddBoundingBox(cube.BoundingBox, Color.Red);
            }
            foreach (Wall wall in walls)
            {
                wall.Render();
                if (CollisionManager.RenderSkins) DebugShapeRenderer.AddBoundingBox(wall.BoundingBox, Color.Red);
            }

            if (CollisionManager.RenderSkins) DebugShapeRenderer.Draw(gameTime, CameraManager.ActiveCamera.ViewMatrix, CameraManager.ActiveCamera.ProjectionMatrix);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Leaving gameplay removes this state from the manager.
        /// </summary>
        public void InputManager_MenuBackEvent(object sender, InputEventArgs e)
        {
            GameStateManager.RemoveGameState(this);
        }
        
        public void InputManager_ChangeViewEvent(object sender, InputEventArgs e)
        {
            // Toggles between the two cameras; the debug view shows the local player and hides the
            // HUD. Any other active camera leaves everything unchanged.
            if (CameraManager.ActiveCamera == debugCamera)
            {
                CameraManager.ActiveCamera = fpCamera;
                PlayerManager.RenderLocalPlayer = false;
                HUDManager.DrawHUD = true;
            }
            else if (CameraManager.ActiveCamera == fpCamera)
            {
                CameraManager.ActiveCamera = debugCamera;
                PlayerManager.RenderLocalPlayer = true;
                HUDManager.DrawHUD = false;
            }
        }

        public void InputManager_ShowSkinsEvent(object sender, InputEventArgs e)
        {
            // Flips the shared flag that Draw checks before queuing bounding boxes.
            CollisionManager.RenderSkins = !CollisionManager.RenderSkins;
        }

        public void InputManager_ChangeLoadoutEvent(object sender, InputEventArgs e)
        {
            // Ignored while a loadout screen is already open, so only one is stacked at a time.
            if (PlayerManager.LocalPlayer.ChoosingLoadout)
                return;
            GameStateManager.AddGameState(new WeaponSelectState(Game, PlayerManager.LocalPlayer.Primary, PlayerManager.LocalPlayer.Secondary, this));
            PlayerManager.LocalPlayer.ChoosingLoadout = true;
        }
    }
}
