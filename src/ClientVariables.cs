/*
 * Loads display and connection settings from Client.txt on construction and applies them to the
 * game's GraphicsDeviceManager, writing defaults back when the file is missing or unreadable. The
 * file holds six lines in order: width, height, antialiasing flag, fullscreen flag, connect
 * address and client name. The setters apply changes to the device at once but do not save them;
 * SaveClientVaraibles writes the current values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace ZeroGame {
  [Serializable]
  class ClientVariables : GameComponent {
    static ClientVariables singleton = null;
    GraphicsDeviceManager graphics;
    public static int resolutionX;
    public static int resolutionY;
    static bool AA;
    static bool fullscreen;

    string connectIp;

    public ClientVariables(Game game)
      : base(game) {
      if (ClientVariables.singleton != null) {
        throw new SingletonException(this.GetType());
      } else {
        ClientVariables.singleton = this;
      }
      // Expects the game to have registered a GraphicsDeviceManager as its graphics device
      // service, since the cast needs that concrete type.
      this.graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceService));
      // Must follow the singleton assignment, because loading sets ConnectIP through the static
      // property, which reads singleton.
      LoadClientVariables();
      game.Components.Add(this);
    }

    private void LoadClientVariables() {
      if (File.Exists("Client.txt")) {
        try {
          string[] lines = File.ReadAllLines("Client.txt");
          resolutionX = Convert.ToInt32(lines[0]);
          resolutionY = Convert.ToInt32(lines[1]);
          AA = Convert.ToBoolean(lines[2]);
          fullscreen = Convert.ToBoolean(lines[3]);
          ConnectIP = lines[4];
          NetworkManager.ClientName = lines[5];
        } catch (FormatException) {
          Default();
        } catch (IndexOutOfRangeException) {
          Default();
        }
      } else {
        Default();
      }
      graphics.PreferredBackBufferWidth = resolutionX;
      graphics.PreferredBackBufferHeight = resolutionY;
      graphics.PreferMultiSampling = AA;
      graphics.IsFullScreen = fullscreen;
      graphics.ApplyChanges();
    }

    /// <summary>
    /// Sets the X and Y resolution variables.
    /// </summary>
    public void SetResolution(int width, int height) {
      resolutionX = width;
      resolutionY = height;
      graphics.PreferredBackBufferWidth = resolutionX;
      graphics.PreferredBackBufferHeight = resolutionY;
      graphics.ApplyChanges();
    }

    /// <summary>
    /// Toggles client mutlisample AA.
    /// </summary>
    public void ToggleAA() {
      AA = !AA;
      graphics.PreferMultiSampling = AA;
      graphics.ApplyChanges();
    }

    /// <summary>
    /// Toggles client fullscreen.
    /// </summary>
    public void Fullscreen() {
      fullscreen = !fullscreen;
      graphics.IsFullScreen = fullscreen;
      graphics.ApplyChanges();
    }

    public static string ConnectIP { get { return singleton.connectIp; } set { singleton.connectIp = value; } }

    /// <summary>
    /// Writes the Client.txt file.
    /// </summary>
    public static void SaveClientVaraibles() {
      // Overwrites the whole file in the order LoadClientVariables reads it; the flags are written
      // as True or False, which Convert.ToBoolean reads back.
      TextWriter clientFile = new StreamWriter("Client.txt");
      clientFile.WriteLine(resolutionX);
      clientFile.WriteLine(resolutionY);
      clientFile.WriteLine(AA);
      clientFile.WriteLine(fullscreen);
      clientFile.WriteLine(ConnectIP);
      clientFile.WriteLine(NetworkManager.ClientName);
      clientFile.Close();
    }

    /// <summary>
    /// Sets the default variables.
    /// </summary>
    private void Default() {
      resolutionX = GraphicsDeviceManager.DefaultBackBufferWidth;
      resolutionY = GraphicsDeviceManager.DefaultBackBufferHeight;
      AA = true;
      fullscreen = false;
      ConnectIP = "127.0.0.1";
      NetworkManager.ClientName = "Player";
      SaveClientVaraibles();
    }
  }
}
