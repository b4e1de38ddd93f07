/*
 * Plays against a second client. StartServer runs ZeroServer on an address, the game joins it
 * through the setup menu, and a Rival joins the same server, sends the game's messages and records
 * what the server relays about each player. The static rival made in C01 is used through C08, so
 * these tests hold only in name order. Results are read on the game thread from the play state's
 * notification, chat and health text blocks.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using static ZeroGame.Tests.GameHost;

namespace ZeroGame.Tests
{
    public partial class GameTests
    {
        /// <summary>
        /// Created by C01; later tests send through it and read what it has received.
        /// </summary>
        private static Rival rival;

        /// <summary>
        /// Gives null when no player has the name; callers use it inside Run or WaitFor so the list
        /// is read on the game thread.
        /// </summary>
        private static Human Remote(string name)
        {
            return PlayerManager.PlayerList.FirstOrDefault(h => h.Name == name);
        }

        private static string Notes
        {
            // Field finds the private block inside the first PlayState on the stack, and the
            // asserts search its Text for a notice.
            get { return Run(() => Field<TextBlock>(Field<NotificationArea>(Play, "notificationArea"), "output").Text); }
        }

        private static string Chat
        {
            get { return Run(() => Field<TextBlock>(Field<ChatClient>(Play, "chatClient"), "chatOutput").Text); }
        }

        private static string Health
        {
            get { return Run(() => Field<TextBlock>(Field<HealthBar>(Play, "healthBar"), "output").Text); }
        }

        [Fact]
        public void C01_OtherPlayersAppearAndMove()
        {
            Rival.StartServer("127.0.0.1", "Grave_level.xml");
            Click(0.72f, 0.4f);
            Click(0.72f, 0.6f);
            // Joining opens the loadout choice; BackSpace confirms it, and the server's ID has
            // arrived once Me.ID is no longer zero.
            Assert.True(WaitFor(() => Me != null && Me.ChoosingLoadout));
            Key("BackSpace");
            Assert.True(WaitFor(() => Me.ID != 0));
            Assert.Contains("Connected to server", Notes);

            rival = new Rival("Rival", "127.0.0.1");
            // Got pumps the rival's messages until one of this type whose leading Int64 is the
            // game player's ID arrives, or ten seconds pass.
            Assert.True(rival.Got(ZeroMessageTypes.AddExistingPlayer, Run(() => Me.ID)));
            Assert.True(WaitFor(() => Remote("Rival") != null));
            Assert.Contains("Rival connected.", Notes);

            rival.Move(new Vector3(5, 0.335f, 5), Matrix.Identity);
            Assert.True(WaitFor(() => Remote("Rival").Position == new Vector3(5, 0.335f, 5)));
        }

        [Fact]
        public void C02_ChatReachesEveryoneTheSenderToo()
        {
            Key("t");
            Type("h i Return");
            Assert.True(WaitFor(() => Chat.Contains("Player: hi")));
            // The server sends the game's own chat back to the rival as well, tagged with the game
            // player's ID.
            Assert.True(rival.Got(ZeroMessageTypes.Chat, Run(() => Me.ID)));

            rival.Send(ZeroMessageTypes.Chat, m => m.Write("yo"));
            Assert.True(WaitFor(() => Chat.Contains("Rival: yo")));
        }

        [Fact]
        public void C03_OtherPlayersSoundsAndTracersArrive()
        {
            // A Sound payload is the cue name then its position; within 60 frames the cue must be
            // in SoundManager's instance queue.
            rival.Send(ZeroMessageTypes.Sound, m => { m.Write("Shotgun"); Lidgren.Network.Xna.XnaExtensions.Write(m, new Vector3(5, 0.5f, 5)); });
            Assert.True(WaitFor(() => PlayingCues().Contains("Shotgun"), 60));
            // A Projectile payload is the particle system as a short, then origin and direction,
            // and must give the tracer system at least one particle.
            rival.Send(ZeroMessageTypes.Projectile, m =>
            {
                m.Write((short)ParticleSystems.Tracer);
                Lidgren.Network.Xna.XnaExtensions.Write(m, new Vector3(5.025f, 0.635f, 5.275f));
                Lidgren.Network.Xna.XnaExtensions.Write(m, new Vector3(0, 0, 1));
            });
            Assert.True(WaitFor(() => Field<System.Collections.IList>(Particles(ParticleSystems.Tracer), "particles").Count > 0, 60));

            // Walking for a second sends a footstep every fifth of one.
            long me = Run(() => Me.ID);
            // The count taken before walking means only sounds sent during the walk count, and the
            // wait runs on the rival's side for up to five seconds after keyup.
            int steps = rival.Count(ZeroMessageTypes.Sound, me);
            Xdotool("keydown w");
            Frames(60);
            Xdotool("keyup w");
            Assert.True(System.Threading.SpinWait.SpinUntil(() => rival.Count(ZeroMessageTypes.Sound, me) - steps >= 4, 5000));
        }

        [Fact]
        public void C04_HitsLowerHealthAndAKillIsCounted()
        {
            long me = Run(() => Me.ID);
            // A Hit payload is the target ID then the damage, so full health of 100 less 30 reads
            // 70.
            rival.Send(ZeroMessageTypes.Hit, m => { m.Write(me); m.Write(30); });
            Assert.True(WaitFor(() => Health == "70"));

            Key("2");
            Assert.IsType<Sniper>(Run(() => Me.CurrentGun));
            // The spot lies 2 units from the player toward (12, y, 12) at the player's height:
            // from (8, y, 12) the offset (4, 0, 0) normalizes to (1, 0, 0), giving (10, y, 12).
            Vector3 spot = Run(() =>
            {
                Vector3 toCentre = new Vector3(12, Me.Position.Y, 12) - Me.Position;
                return Me.Position + Vector3.Normalize(toCentre) * 2;
            });
            rival.Move(spot, Run(() => Me.Orientation));
            Assert.True(WaitFor(() => Remote("Rival").Position == spot));
            LookAt(spot + new Vector3(0, 0.1f, 0));
            // Press clicks without moving the pointer, so the view LookAt set, just above the
            // rival, stays on target when the sniper fires.
            Press(1);
            Assert.True(WaitFor(() => Me.Kills == 1));
            Assert.Contains("Player killed Rival", Notes);
            Assert.True(rival.Got(ZeroMessageTypes.Killed, me));
            Assert.Contains("Rival               0         1", Run(() => NetworkManager.GenerateScoreDisplay()));

            rival.Send(ZeroMessageTypes.Respawned, m => { });
            Assert.True(WaitFor(() => Remote("Rival") != null && Remote("Rival").Deaths == 1));
        }

        [Fact]
        public void C05_AKilledPlayerClicksToRespawn()
        {
            long me = Run(() => Me.ID);
            // 100 damage is more than the 70 left from C04, so the local player dies.
            rival.Send(ZeroMessageTypes.Hit, m => { m.Write(me); m.Write(100); });
            Assert.True(WaitFor(() => PlayerManager.LocalPlayerDead));
            Assert.DoesNotContain(Run(() => Me), Run(() => CollisionManager.AllPlayers));
            Assert.Contains("Rival killed Player", Notes);
            Assert.Equal(1, Run(() => Me.Deaths));
            Assert.Equal(1, Run(() => Remote("Rival").Kills));

            // A click while dead respawns at once: the player is back in the collision list
            // exactly once, and the rival hears Respawned about it.
            Press(1);
            Assert.False(Run(() => PlayerManager.LocalPlayerDead));
            Assert.Single(Run(() => CollisionManager.AllPlayers.Where(h => h == Me).ToList()));
            Assert.True(rival.Got(ZeroMessageTypes.Respawned, me));
            Assert.True(WaitFor(() => Health == "100"));
        }

        [Fact]
        public void C06_ANameChangeIsAnnounced()
        {
            rival.Send(ZeroMessageTypes.NameChanged, m => m.Write("Ace"));
            Assert.True(WaitFor(() => Remote("Ace") != null));
            Assert.Contains("Rival name changed to Ace", Notes);
        }

        [Fact]
        public void C07_TenKillsEndTheGame()
        {
            // The loop starts from the kills already counted, one after C04, and calls Hit
            // directly so no aiming is needed; from 1 it hits nine times. Ace respawns after every
            // kill but the tenth, so it stays dead at game over.
            for (int kills = Run(() => Me.Kills); kills < 10; kills++)
            {
                Run(() => NetworkManager.Hit(Remote("Ace"), 100));
                Assert.True(WaitFor(() => Me.Kills == kills + 1));
                if (kills + 1 < 10)
                {
                    rival.Send(ZeroMessageTypes.Respawned, m => { });
                    Assert.True(WaitFor(() => Remote("Ace") != null));
                }
            }
            // Once the game is over the local player stays dead and a click no longer respawns it.
            Assert.True(Run(() => PlayerManager.GameOver && PlayerManager.LocalPlayerDead));
            Press(1);
            Assert.True(Run(() => PlayerManager.LocalPlayerDead));
        }

        [Fact]
        public void C08_ALeavingPlayerIsAnnounced()
        {
            // Ace was left dead by C07, so it respawns before leaving.
            rival.Send(ZeroMessageTypes.Respawned, m => { });
            Assert.True(WaitFor(() => Remote("Ace") != null));
            rival.Client.Shutdown("bye");
            Assert.True(WaitFor(() => Remote("Ace") == null));
            Assert.Contains("Ace disconnected.", Notes);
            Key("Escape");
            Assert.IsType<SetupState>(TopState);
        }

        [Fact]
        public void C09_AnotherAddressLoadsTheLevelTheServerNames()
        {
            // Empty_level.xml is Grave_level.xml with every Boxes child removed, written into
            // Content/Levels so the game can load it by the name the server gives.
            XDocument level = XDocument.Load("Content/Levels/Grave_level.xml");
            level.Root.Element("Boxes").RemoveNodes();
            level.Save("Content/Levels/Empty_level.xml");
            Rival.StartServer("127.0.0.2", "Empty_level.xml");

            Click(0.69f, 0.5f);
            Type("1 2 7 period 0 period 0 period 2 Return");
            Click(0.72f, 0.6f);
            Assert.True(WaitFor(() => PlayState.Loaded && Me != null && Me.ChoosingLoadout));
            Assert.Equal("Empty_level.xml", Run(() => ContentManager.CurrentLevel));
            // With the boxes gone the standable count falls from the 14 of B01 to 6.
            Assert.Equal(6, Run(() => CollisionManager.Standables.Count));
            // BackSpace confirms the loadout, and the two Escapes go back to setup and then to the
            // main menu, where Z9 begins.
            Key("BackSpace");
            Key("Escape");
            Assert.IsType<SetupState>(TopState);
            Key("Escape");
        }
    }
}
