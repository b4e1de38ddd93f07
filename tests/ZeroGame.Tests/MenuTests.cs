/*
 * Menu tests, run in name order on the one shared game, so A1 to A3 see a fresh start and Z9 runs
 * after every other test and ends the game. Each step waits a few frames through Click or Key,
 * then reads the top state on the game thread.
 */
using System.IO;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static ZeroGame.Tests.GameHost;

namespace ZeroGame.Tests
{
    [TestCaseOrderer("ZeroGame.Tests.ByName", "ZeroGame.Tests")]
    public partial class GameTests
    {
        [Fact]
        public void A1_StartsOnTheMainMenuAndWritesDefaultClientTxt()
        {
            // Start deletes Client.txt before the game first runs, so the lines read here are the
            // ones the game writes itself; the sixth holds the player name.
            Start();
            Assert.IsType<MainMenuState>(TopState);
            Assert.Equal(new[] { "800", "480", "True", "False", "127.0.0.1", "Player" }, File.ReadAllLines("Client.txt"));
            Assert.Equal("Player", Run(() => NetworkManager.ClientName));
            Assert.Equal(MediaState.Playing, Run(() => MediaPlayer.State));
        }

        [Fact]
        public void A2_CreditsShowsAndBackOrEscapeReturns()
        {
            // The point at 72% of the width and half the height opens credits, and the one near
            // the bottom centre goes back.
            Click(0.72f, 0.5f);
            Assert.IsType<CreditsState>(TopState);
            Click(0.5f, 0.93f);
            Assert.IsType<MainMenuState>(TopState);

            Click(0.72f, 0.5f);
            Assert.IsType<CreditsState>(TopState);
            Key("Escape");
            Assert.IsType<MainMenuState>(TopState);
        }

        [Fact]
        public void A3_SetupTakesNameAndAddress()
        {
            Click(0.72f, 0.4f);
            Assert.IsType<SetupState>(TopState);

            Click(0.69f, 0.4f);
            Type("b o b Return");
            Assert.Equal("bob", Run(() => NetworkManager.ClientName));
            Click(0.69f, 0.4f);
            // BackSpace erases the character from shift+minus, so B, o, b, !, then 2 leave Bob!2.
            Type("shift+b o b shift+1 shift+minus BackSpace 2 Return");
            Assert.Equal("Bob!2", Run(() => NetworkManager.ClientName));
            Click(0.69f, 0.4f);
            // Return with nothing typed ends with the default name Player, not the Bob!2 set
            // before.
            Key("Return");
            Assert.Equal("Player", Run(() => NetworkManager.ClientName));

            Click(0.69f, 0.5f);
            Type("1 2 7 period 0 period 0 period 2 Return");
            Assert.Equal("127.0.0.2", Run(() => ClientVariables.ConnectIP));
            Click(0.69f, 0.5f);
            Type("x 1 2 Return");
            Assert.Equal("127.0.0.1", Run(() => ClientVariables.ConnectIP));

            Click(0.5f, 0.93f);
            Assert.IsType<MainMenuState>(TopState);
            Click(0.72f, 0.4f);
            Key("Escape");
            Assert.IsType<MainMenuState>(TopState);
        }

        [Fact]
        public void Z9_QuitSavesClientTxtAndEndsTheGame()
        {
            Click(0.72f, 0.4f);
            Click(0.69f, 0.4f);
            // Saving q as the name lets the last check find it at index 5 of Client.txt once the
            // game has exited.
            Type("q Return");
            Key("Escape");
            Assert.IsType<MainMenuState>(TopState);

            Click(0.72f, 0.6f);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => Exited, 30000));
            Assert.Equal("q", File.ReadAllLines("Client.txt")[5]);
            // The servers started in C01 and C09 are killed here, as this test sorts last.
            Rival.StopServers();
        }
    }
}
