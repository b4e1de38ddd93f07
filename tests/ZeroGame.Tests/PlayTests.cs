/*
 * Connects to the bundled level and drives the local player with real input. Reflection helpers
 * read private fields of states and managers, ClickSprite and Press click where the game draws or
 * points, and LookAt turns the camera on the game thread. B01 to B03b run in name order, so each
 * starts where the last left the player.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;
using static ZeroGame.Tests.GameHost;

namespace ZeroGame.Tests
{
    public partial class GameTests
    {
        /// <summary>
        /// Walks up from the runtime type until one declares the private instance field, so fields
        /// of a base class are found too.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            System.Type type = o.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Clicks the middle of a sprite that a state keeps in a field.</summary>
        private static void ClickSprite(object state, string field)
        {
            Rectangle r = Run(() => Field<Sprite>(state, field).DestinationRectangle);
            Rectangle w = Run(() => TheGame.Window.ClientBounds);
            // The sprite's centre over the window size gives the fractions Click wants; a centre
            // at (400, 240) in an 800 by 480 window gives (0.5, 0.5).
            Click((float)r.Center.X / w.Width, (float)r.Center.Y / w.Height);
        }

        /// <summary>
        /// Reads the statics directly, so it belongs inside Run or WaitFor lambdas.
        /// </summary>
        private static Human Me { get { return PlayerManager.LocalPlayer; } }

        private static T Static<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static PlayState Play
        {
            get
            {
                object manager = Static<object>(typeof(GameStateManager), "singleton");
                // Takes the first PlayState on the stack rather than the top, so its fields can be
                // read while weapon select sits above it.
                return Field<System.Collections.Generic.List<GameState>>(manager, "gameStates").OfType<PlayState>().First();
            }
        }

        private static System.Collections.Generic.List<string> PlayingCues()
        {
            return Static<System.Collections.Generic.List<ZeroSound>>(typeof(SoundManager), "instanceQueue").Select(s => s.Cue.Name).ToList();
        }

        /// <summary>Presses a mouse button where the pointer is, so the view does not turn.</summary>
        private static void Press(int button, int frames = 3)
        {
            Xdotool("mousedown " + button);
            Frames(frames);
            Xdotool("mouseup " + button);
            Frames(2);
        }

        /// <summary>Turns the first-person camera toward a point, as looking with the mouse does.</summary>
        private static void LookAt(Vector3 target)
        {
            Run(() =>
            {
                FirstPersonCamera camera = (FirstPersonCamera)Me.FirstPersonCamera;
                // Only Forward is set; the two frames after let the game take up the new view
                // before the caller presses.
                camera.Forward = Vector3.Normalize(target - camera.Position);
            });
            Frames(2);
        }

        [Fact]
        public void B01_ConnectShowsLoadingAndLoadsTheBundledLevel()
        {
            Click(0.72f, 0.4f);
            Click(0.72f, 0.6f);
            // Loading is on top right after the connect click, before PlayState.Loaded turns true.
            Assert.IsType<LoadingState>(TopState);
            Assert.True(WaitFor(() => PlayState.Loaded));
            Assert.Equal("Grave_level.xml", Run(() => ContentManager.CurrentLevel));
            Assert.Equal(14, Run(() => CollisionManager.Standables.Count));
            Assert.NotNull(Run(() => Me));
        }

        [Fact]
        public void B02_LoadoutPicksAndConfirmsThenAppliesAtNextSpawn()
        {
            GameState select = TopState;
            Assert.IsType<WeaponSelectState>(select);
            Assert.True(Run(() => Me.ChoosingLoadout));
            // The sprite fields name the choices; BackSpace confirms and closes weapon select.
            ClickSprite(select, "m16P");
            ClickSprite(select, "shotgunS");
            Key("BackSpace");
            Assert.IsType<PlayState>(TopState);
            Assert.IsType<AssaultRifle>(Run(() => Me.CurrentGun));
            Assert.IsType<Shotgun>(Run(() => Me.Secondary));

            // BackSpace in play reopens weapon select; a primary picked now goes to NextPrimary
            // while Primary stays the rifle.
            Key("BackSpace");
            select = TopState;
            Assert.IsType<WeaponSelectState>(select);
            ClickSprite(select, "barretP");
            Key("BackSpace");
            Assert.IsType<AssaultRifle>(Run(() => Me.Primary));
            Assert.IsType<Sniper>(Run(() => Me.NextPrimary));

            // Suicide then a click respawns, and the new spawn carries the sniper chosen above.
            Run(() => PlayerVariables.Suicide());
            Click(0.5f, 0.5f);
            Assert.True(Run(() => !PlayerManager.LocalPlayerDead));
            Assert.IsType<Sniper>(Run(() => Me.CurrentGun));
        }

        [Fact]
        public void B03_WalkLookAndJump()
        {
            Assert.True(WaitFor(() => Me.Attached));
            Vector3 start = Run(() => Me.Position);
            Vector3 look = Run(() => Me.LookForward);
            Xdotool("keydown w");
            Frames(20);
            Xdotool("keyup w");
            Frames(2);
            Vector3 moved = Run(() => Me.Position) - start;
            Assert.True(moved.Length() > 0.5f, "walked " + moved);
            // A dot product above 0.5 keeps the walk within 60 degrees of the look direction.
            Assert.True(Vector3.Dot(Vector3.Normalize(moved), look) > 0.5f);

            Xdotool("mousemove_relative -- 40 0");
            Assert.True(WaitFor(() => Me.LookForward != look, 30));

            // The player must leave the surface within 10 frames of space, land within 300, and
            // play the Land cue.
            LookAt(Run(() => Me.Position + Me.LookForward + Vector3.Up));
            Xdotool("keydown space");
            Assert.True(WaitFor(() => !Me.Attached, 10));
            Xdotool("keyup space");
            Assert.True(WaitFor(() => Me.Attached, 300));
            Assert.Contains("Land", Run(() => PlayingCues()));

            // A camera whose up is the opposite of the surface's turns over without NaN.
            FirstPersonCamera camera = Run(() => (FirstPersonCamera)Me.FirstPersonCamera);
            // Each of the three reads runs after another Update, so the check spans three frames
            // of the flipped camera.
            Run(() => camera.Up = -Me.Up);
            for (int i = 0; i < 3; i++)
                Assert.False(Run(() => float.IsNaN(camera.Up.X)));
        }

        [Fact]
        public void B03b_WalkingOffABoxEdgeWrapsOntoItsSide()
        {
            Run(() =>
            {
                Me.Position = new Vector3(16, 1.6f, 8);
                // Placed above the cube at (16, 0.5, 8), facing -X and falling, the player first
                // lands on its top, shown by Up.Y above 0.99.
                Me.Orientation = Matrix.CreateWorld(Vector3.Zero, -Vector3.UnitX, Vector3.Up);
                Me.Velocity = new Vector3(0, -0.15f, 0);
                Me.Attached = false;
            });
            Assert.True(WaitFor(() => Me.Attached && Me.Up.Y > 0.99f, 120));
            // Looking toward +X and down while holding w walks off the top edge; Up.X above 0.9
            // means the player now stands on the +X side.
            LookAt(Run(() => Me.FirstPersonCamera.Position + new Vector3(1, -0.5f, 0)));
            Xdotool("keydown w");
            bool wrapped = WaitFor(() => Me.Up.X > 0.9f, 120);
            // The key is released before the asserts, so a failure does not leave w held for the
            // tests after.
            Xdotool("keyup w");
            Frames(2);
            Assert.True(wrapped);
            Assert.True(Run(() => Me.Attached && Math.Abs(Me.Position.X - 16.835f) < 0.05f));
        }
    }
}
