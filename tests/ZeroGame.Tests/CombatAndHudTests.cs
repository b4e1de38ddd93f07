/*
 * Tests that drive the running game with key presses, mouse moves and clicks, and read private
 * state by reflection through Field and Static. Together they cover shooting, reloading, scoping,
 * the HUD, the debug camera, the scoreboard, the console, players pushing each other and leaving
 * play. All of them work on one shared game and one local player, so some expectations are set by
 * earlier tests: the 5 and 9 that B07 reads are the magazine and reserve that B05 leaves.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Particle3DSample;
using Xunit;
using static ZeroGame.Tests.GameHost;

namespace ZeroGame.Tests
{
    public partial class GameTests
    {
        /// <summary>
        /// Reads the play state's private list of boxes and takes the one closest to the local
        /// player; First throws if the level has no boxes.
        /// </summary>
        private static Cube NearestBox()
        {
            return Field<System.Collections.Generic.List<Cube>>(Play, "boxes")
                .OrderBy(c => Vector3.Distance(c.Position, Me.Position)).First();
        }

        /// <summary>Adds another player to the level, built as NetworkManager builds one.</summary>
        private static Human AddOtherPlayer(Vector3 position, Matrix orientation, long id)
        {
            // B11 removes this player again with PlayerManager.RemovePlayer once it is done with
            // it.
            Human other = new Human(TheGame, ContentManager.Model("soldier"), new Vector3(0, 0.05f, 0), new Vector3(0, 0, 1),
                position, orientation, new Vector3(0.4f, 0.4f, 0.4f));
            other.ID = id;
            PlayerManager.AddPlayer(other);
            return other;
        }

        private static ParticleSystem Particles(ParticleSystems system)
        {
            // Goes through ParticleManager's private static singleton to reach its particleSystems
            // dictionary; the indexer throws for any system that was not registered, and
            // ZeroGame.Initialize registers Tracer and HumanHit.
            return Field<System.Collections.Generic.Dictionary<ParticleSystems, ParticleSystem>>(
                Static<object>(typeof(ParticleManager), "singleton"), "particleSystems")[system];
        }

        [Fact]
        public void B04_ShootingSpendsAmmoFliesATracerAndMarksTheCube()
        {
            Key("1");
            Assert.IsType<Sniper>(Run(() => Me.CurrentGun));
            Run(() => PlayerManager.SpawnPlayer(Me));
            Assert.True(WaitFor(() => Me.Attached));
            Cube box = Run(() => NearestBox());
            LookAt(Run(() => box.Position));

            Press(1);
            // One shot takes a full sniper magazine of 5 down to 4.
            Assert.Equal(4, Run(() => Me.CurrentGun.CurrentMagazineCapacity));
            Assert.Contains("Sniper", Run(() => PlayingCues()));
            Assert.True(Run(() => Field<IList>(Particles(ParticleSystems.Tracer), "particles").Count > 0));
            // The hit first pushes the cube's hue Y below 0.5 and then lets it return above 0.9,
            // so the mark is checked both appearing and fading.
            Assert.True(WaitFor(() => box.Hue.Y < 0.5f, 120));
            Assert.True(WaitFor(() => box.Hue.Y > 0.9f, 600));
        }

        [Fact]
        public void B05_ReloadByKeyAndWhenTheMagazineEmpties()
        {
            Key("r");
            Assert.True(Run(() => Me.CurrentGun.IsReloading));
            Assert.True(WaitFor(() => !Me.CurrentGun.IsReloading));
            Assert.Equal(5, Run(() => Me.CurrentGun.CurrentMagazineCapacity));
            // A reload from 4 tops the magazine up to 5 and takes only 1 round from the reserve,
            // so the reserve was 15 before and is 14 after.
            Assert.Equal(14, Run(() => Me.CurrentGun.CurrentAmmoCapacity));

            Run(() => Me.CurrentGun.CurrentMagazineCapacity = 1);
            Press(1);
            Assert.Equal(0, Run(() => Me.CurrentGun.CurrentMagazineCapacity));
            Assert.True(Run(() => Me.CurrentGun.IsReloading));
            Assert.True(WaitFor(() => !Me.CurrentGun.IsReloading));
            Assert.Equal(5, Run(() => Me.CurrentGun.CurrentMagazineCapacity));
            // Reloading from an empty magazine takes 5 rounds, so the reserve goes from 14 to 9.
            Assert.Equal(9, Run(() => Me.CurrentGun.CurrentAmmoCapacity));
        }

        [Fact]
        public void B06_SwitchScopeAndAutomaticFire()
        {
            Matrix wide = Run(() => Me.FirstPersonCamera.ProjectionMatrix);
            Press(3);
            Assert.True(Run(() => Me.Scoped));
            // Scoping with the sniper must more than double M11, which means a field of view much
            // narrower than unscoped, and unscoping must give back exactly the same matrix.
            Assert.True(Run(() => Me.FirstPersonCamera.ProjectionMatrix.M11 > wide.M11 * 2));
            Press(3);
            Assert.False(Run(() => Me.Scoped));
            Assert.Equal(wide, Run(() => Me.FirstPersonCamera.ProjectionMatrix));

            Key("2");
            Assert.Same(Run(() => Me.Secondary), Run(() => Me.CurrentGun));
            Assert.IsType<Shotgun>(Run(() => Me.CurrentGun));
            Press(3);
            // The shotgun scopes too, but only a narrower view is required, not the sniper's
            // twofold zoom.
            Assert.True(Run(() => Me.FirstPersonCamera.ProjectionMatrix.M11 > wide.M11));
            Press(3);
            // Automatic fire is checked only through the magazine count that the held button
            // leaves.
            Press(1, 80);
            Assert.Equal(6, Run(() => Me.CurrentGun.CurrentMagazineCapacity));
            Key("1");
            Assert.Same(Run(() => Me.Primary), Run(() => Me.CurrentGun));
        }

        [Fact]
        public void B07_HudShowsHealthAmmoCrosshairAndFrameRate()
        {
            WeaponHUD hud = Run(() => Field<WeaponHUD>(Play, "weaponHud"));
            Frames(2);
            // These are the magazine 5 and reserve 9 left by B05, zero padded to two and three
            // digits.
            Assert.Equal("05/", Run(() => Field<TextBlock>(hud, "magazine").Text));
            Assert.Equal("009", Run(() => Field<TextBlock>(hud, "totalAmmo").Text));
            Assert.Equal("100", Run(() => Field<TextBlock>(Field<HealthBar>(Play, "healthBar"), "output").Text));
            Assert.True(Run(() => TheGame.Components.OfType<FrameRateCounter>().Any()));

            // The right half of the crosshair is expected to move outward while the player walks
            // with d held.
            float still = Run(() => Field<Sprite>(hud, "crosshairR").Position.X);
            Xdotool("keydown d");
            Frames(5);
            float moving = Run(() => Field<Sprite>(hud, "crosshairR").Position.X);
            Xdotool("keyup d");
            Frames(2);
            Assert.True(moving > still);

            // Two notifications in one frame both leave when their time is up.
            NotificationArea area = Run(() => Field<NotificationArea>(Play, "notificationArea"));
            ScrollingTextBlock lines = Run(() => Field<ScrollingTextBlock>(area, "output"));
            Run(() =>
            {
                // A one-second interval lets both lines expire inside the wait; 5 is put back
                // afterwards so the shared game keeps its usual timing.
                lines.SecInterval = 1;
                area.NetworkManager_NotificationMessage(null, new TextEventArgs("first"));
                area.NetworkManager_NotificationMessage(null, new TextEventArgs("second"));
            });
            Assert.True(WaitFor(() => !lines.Text.Contains("first") && !lines.Text.Contains("second"), 300));
            Run(() => lines.SecInterval = 5);
        }

        [Fact]
        public void B08_DebugCameraAndCollisionSkins()
        {
            // Switching to the debug camera also shows the local player's model and hides the HUD,
            // and v switches both back.
            Key("v");
            Assert.IsType<DebugCamera>(Run(() => CameraManager.ActiveCamera));
            Assert.True(Run(() => PlayerManager.RenderLocalPlayer && !HUDManager.DrawHUD));
            Vector3 from = Run(() => CameraManager.ActiveCamera.Position);
            Key("Up");
            Assert.NotEqual(from, Run(() => CameraManager.ActiveCamera.Position));
            // 50 pixels down pitch the view down by 50 * LookSpeed radians, once.
            System.Func<float> pitch = () => Run(() => (float)System.Math.Acos(Vector3.Dot(Vector3.Normalize(CameraManager.ActiveCamera.Forward), Vector3.Up)));
            float level = pitch();
            Xdotool("mousemove_relative -- 0 50");
            Frames(5);
            // The acos against Up grows as the view tilts down, and the range brackets 0.15, which
            // is 50 × 0.003.
            Assert.InRange(pitch() - level, 0.14f, 0.16f);
            Key("v");
            Assert.IsType<FirstPersonCamera>(Run(() => CameraManager.ActiveCamera));
            Assert.True(Run(() => !PlayerManager.RenderLocalPlayer && HUDManager.DrawHUD));

            Key("c");
            Assert.True(Run(() => CollisionManager.RenderSkins));
            Key("c");
            Assert.False(Run(() => CollisionManager.RenderSkins));
        }

        [Fact]
        public void B09_TabShowsTheScoreboard()
        {
            string score = Run(() => NetworkManager.GenerateScoreDisplay());
            // Columns are fixed width: "Name" plus 16 spaces fills 20 characters and "Kills" plus
            // 5 spaces fills 10, so "Player" with 0 kills and 0 deaths lines up under the headers.
            Assert.StartsWith("Name                Kills     Deaths", score);
            Assert.Contains("Player              0         0", score);

            Scoreboard board = Run(() => Field<Scoreboard>(Play, "scoreboard"));
            Xdotool("keydown Tab");
            Frames(3);
            Assert.True(Run(() =>
            {
                board.Draw(new GameTime());
                // The check passes only if drawing the scoreboard while Tab is held puts its score
                // block into HUDManager's private hudelements list.
                return Field<System.Collections.Generic.List<IRenderable>>(Static<object>(typeof(HUDManager), "singleton"), "hudelements")
                    .Contains(Field<TextBlock>(board, "score"));
            }));
            Xdotool("keyup Tab");
            Frames(2);
        }

        [Fact]
        public void B10_ConsoleOpensShowsLogAndClosesWithEscape()
        {
            Key("grave");
            ConsoleState console = Assert.IsType<ConsoleState>(TopState);
            // Sends "run level", then "jumpx" with the x erased, so "jump" is what gets entered.
            Type("r u n space l e v e l Return j u m p x BackSpace Return");
            Frames(2);
            string shown = Run(() => Field<TextBlock>(console, "textBlock").Text);
            // The text must end with an unknown-command line and a fresh "> " prompt.
            Assert.EndsWith("Command\nUnknown Command\n> ", shown);
            Key("Escape");
            Assert.IsType<PlayState>(TopState);
            Key("grave");
            Assert.IsType<ConsoleState>(TopState);
            Key("grave");
            Assert.IsType<PlayState>(TopState);
        }

        [Fact]
        public void B11_TouchingPlayersArePushedApartAndShotPlayersBurst()
        {
            // The other player starts 0.3 units to the right and is expected to push the local
            // player more than 0.05 away.
            Human other = Run(() => AddOtherPlayer(Me.Position + Me.Orientation.Right * 0.3f, Me.Orientation, 99));
            Vector3 start = Run(() => Me.Position);
            Assert.True(WaitFor(() => Vector3.Distance(Me.Position, start) > 0.05f, 30));
            Assert.True(Run(() => Vector3.Distance(Me.Position, other.Position) > Vector3.Distance(start, other.Position)));
            Run(() => other.Position = Me.Position);
            Frames(5);
            // Placing both players on the same point checks that the push still yields a number,
            // since normalizing a zero offset gives NaN in XNA.
            Assert.True(Run(() => !float.IsNaN(Me.Position.Length()) && Me.Position != other.Position));

            Run(() => other.Position = Me.Position + Me.LookForward * 3);
            LookAt(Run(() => other.Position));
            Frames(70);
            Press(1);
            ParticleSystem burst = Run(() => Particles(ParticleSystems.HumanHit));
            // The shot at the other player must leave exactly 100 particles in the HumanHit
            // system.
            Assert.True(WaitFor(() => Field<IList>(burst, "particles").Count == 100, 30));

            // In the air, a player flying into another bounces back.
            Vector3 right = Run(() => Me.Orientation.Right);
            Run(() =>
            {
                // The player is lifted off the ground and sent sideways into the other at speed 1,
                // and must bounce back and then land again.
                Me.Attached = false;
                Me.Position += Me.Up;
                other.Position = Me.Position + right * 0.25f;
                Me.Velocity = right;
            });
            Assert.True(WaitFor(() => Vector3.Dot(Me.Velocity, right) < 0, 10));
            Assert.True(WaitFor(() => Me.Attached, 300));
            Run(() => PlayerManager.RemovePlayer(other));
        }

        [Fact]
        public void B20_EscapeLeavesPlayAndConnectWorksAgain()
        {
            // Leaving while the shotgun loads its last shell.
            Key("2");
            // One shell short of full, so pressing r leaves the shotgun loading its last shell
            // when Escape is pressed.
            Run(() => Me.CurrentGun.CurrentMagazineCapacity = Me.CurrentGun.MaxMagazineCapacity - 1);
            Key("r");
            Assert.IsType<Shotgun>(Run(() => Me.CurrentGun));
            Key("Escape");
            Assert.IsType<SetupState>(TopState);
            // Leaving play must clear the local player and remove the frame rate counter.
            Assert.Null(Run(() => Me));
            Assert.Equal(0, Run(() => TheGame.Components.OfType<FrameRateCounter>().Count()));
            System.Threading.Thread.Sleep(1000);

            // The click is expected to connect again, since the wait that follows is for PlayState
            // to load and the loadout choice to open.
            Click(0.72f, 0.6f);
            Assert.True(WaitFor(() => PlayState.Loaded && Me != null && Me.ChoosingLoadout));
            // Connecting a second time must not leave two frame rate counters.
            Assert.Equal(1, Run(() => TheGame.Components.OfType<FrameRateCounter>().Count()));
            // BackSpace closes the loadout choice, and then two presses of Escape step back
            // through the setup state to the main menu.
            Key("BackSpace");
            Assert.IsType<PlayState>(TopState);
            Key("Escape");
            Assert.IsType<SetupState>(TopState);
            Key("Escape");
            Assert.IsType<MainMenuState>(TopState);
        }
    }
}
