/*
 * Holds this client's single Lidgren connection and turns server messages into changes to the
 * player lists, local health, chat and notifications. Connect only sends a discovery request; the
 * DiscoveryResponse handled in Update is what opens the connection. Each frame, Update sends the
 * local player's pose and then drains every queued incoming message. A data message starts with an
 * Int64 player id and an Int16 ZeroMessageTypes code, followed by fields read in a fixed order for
 * each type. The static senders write the type code and then the payload, all sent unreliably.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Lidgren.Network.Xna;
using System.Net;
using System.Net.Sockets;

namespace ZeroGame
{
    public class NetworkManager : GameComponent
    {
        /// <summary>
        /// All static members go through this instance, so a NetworkManager must exist before any
        /// of them is used. A second construction throws.
        /// </summary>
        private static NetworkManager singleton = null;

        /// <summary>
        /// Replaced by a freshly started client in Disconnect.
        /// </summary>
        private NetClient client;

        private const string APP_IDENTIFIER = "zerogame";
        private const int PORT = 14242;

        private bool connected = false;
        /// <summary>
        /// Until ClientName is set, this holds the client's unique identifier as text. It is the
        /// hail payload sent when connecting.
        /// </summary>
        private string name;

        public static event EventHandler<TextEventArgs> NotificationMessage;
        public static event EventHandler<TextEventArgs> ChatRecieved;
        public static event EventHandler<IntEventArgs> HealthChanged;

        /// <summary>
        /// Maps player ids to the Humans this client created for other players. The local player is
        /// never stored here, which is why GetPlayer checks it first.
        /// </summary>
        private Dictionary<long, Human> remotePlayers;

        /// <summary>
        /// The game ends when any player's kill tally reaches exactly this value.
        /// </summary>
        private int scoreToWin = 10;
        
        public NetworkManager(Game game):base(game)
        {
            if (NetworkManager.singleton != null)
            {
                throw new SingletonException(GetType());
            }
            NetworkManager.singleton = this;

            remotePlayers = new Dictionary<long, Human>();
            
            NetPeerConfiguration config = new NetPeerConfiguration(APP_IDENTIFIER);
            // Update opens the connection only on a DiscoveryResponse, so that message type is
            // enabled here and again in Disconnect.
            config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
            client = new NetClient(config);
            client.Start();

            name = client.UniqueIdentifier.ToString();

            UpdateOrder = 1;
            // Registers itself as a game component, so Update runs every frame without the caller
            // adding it.
            Game.Components.Add(this);
        }

        /// <summary>
        /// Set true when a discovery response arrives and cleared in Update once the client reports
        /// Disconnected.
        /// </summary>
        public static bool Connected { get { return singleton.connected; } set { singleton.connected = value; } }
        public static string ClientName
        {
            get { return singleton.name; }
            // Stores the name locally and sends a NameChanged message. The NameChanged case in
            // Update is what renames players on receipt.
            set
            {
                singleton.name = value;
                NetOutgoingMessage message = singleton.client.CreateMessage();
                message.Write((Int16)ZeroMessageTypes.NameChanged);
                message.Write(singleton.name);
                singleton.client.SendMessage(message, NetDeliveryMethod.Unreliable);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (PlayerManager.LocalPlayer != null)
            {
                // The pose is sent every frame whenever a local player exists, whether or not a
                // connection is up.
                SendLocalPosition();
            }

            //if we're supposed to b connected
            if (connected)
            {
                if (client.ConnectionStatus == NetConnectionStatus.Disconnected)
                {
                    connected = false;
                }
            }


            NetIncomingMessage im;
            //Null means he has no more messages for us.
            while ((im = client.ReadMessage()) != null)
            {
                // Only discovery responses and data messages are acted on; every other incoming
                // type is read and dropped.
                switch (im.MessageType)
                {
                    case NetIncomingMessageType.DiscoveryResponse:
                        //Connect him to the guy on the other side
                        NetOutgoingMessage hail = client.CreateMessage();
                        hail.Write(name);
                        // The hail message passes this client's name to the endpoint that answered
                        // discovery.
                        client.Connect(im.SenderEndPoint, hail);

                        connected = true;
                        // The id checks below compare incoming ids with this same identifier to
                        // recognise messages about the local player.
                        PlayerManager.LocalPlayerId = client.UniqueIdentifier;
                        Notify("Connected to server");
                        break;

                    case NetIncomingMessageType.Data:
                        //Retrieve his ID
                        long playerId = im.ReadInt64();

                        Human player;

                        // Each case reads its fields in exactly the order the sender wrote them. A
                        // mismatch would corrupt every later read in the message.
                        switch ((ZeroMessageTypes)im.ReadInt16())
                        {
                            case ZeroMessageTypes.AddPlayer:
                                // An announcement about ourselves is ignored. AddPlayer also
                                // returns null for an id already in the player list, so a repeated
                                // announcement adds and notifies nothing.
                                if (playerId != client.UniqueIdentifier)
                                {
                                    // C# evaluates arguments left to right, so the name, position
                                    // and orientation are read in wire order.
                                    player = AddPlayer(playerId, im.ReadString(), im.ReadVector3(), im.ReadMatrix());
                                    if (player != null)
                                    {
                                        remotePlayers[playerId] = player;
                                        Notify(player.Name + " connected.");
                                    }
                                }
                                break;
                            case ZeroMessageTypes.AddExistingPlayer:
                                if (playerId != client.UniqueIdentifier)
                                {
                                    player = AddPlayer(playerId, im.ReadString(), im.ReadVector3(), im.ReadMatrix());
                                    if (player != null)
                                    {
                                        remotePlayers[playerId] = player;
                                        // Only existing-player messages carry two more Int32
                                        // fields, kills then deaths, after the pose.
                                        player.Kills = im.ReadInt32();
                                        player.Deaths = im.ReadInt32();
                                    }
                                }
                                break;
                            case ZeroMessageTypes.Respawned:
                                if (playerId != client.UniqueIdentifier)
                                {
                                    // A respawn builds a fresh Human. AddPlayer refuses while the
                                    // old one is still in PlayerList, and the Killed case is what
                                    // removes it from that list.
                                    Human newPlayer = AddPlayer(playerId, im.ReadString(), im.ReadVector3(), im.ReadMatrix());
                                    if (newPlayer != null)
                                    {
                                        Human previous;
                                        // The dead player's earlier entry is still in
                                        // remotePlayers, so its tallies carry over to the new
                                        // Human.
                                        if (remotePlayers.TryGetValue(playerId, out previous) && previous != null)
                                        {
                                            newPlayer.Kills = previous.Kills;
                                            newPlayer.Deaths = previous.Deaths;
                                        }
                                        remotePlayers[playerId] = newPlayer;
                                    }
                                }
                                else
                                {
                                    // Our own respawn only resets health to 100; the local Human
                                    // is not rebuilt here.
                                    HealthChanged(this, new IntEventArgs(100));
                                }
                                break;
                            case ZeroMessageTypes.RemovePlayer:
                                if (remotePlayers.ContainsKey(playerId))
                                {
                                    PlayerManager.RemovePlayer(remotePlayers[playerId]);
                                    // The name is read before the entry is removed from the
                                    // dictionary on the next line.
                                    Notify(remotePlayers[playerId].Name + " disconnected.");
                                    remotePlayers.Remove(playerId);
                                }
                                break;

                            case ZeroMessageTypes.MoveUpdate:
                                // Ids not in the dictionary are skipped, and that includes the
                                // echo of our own MoveUpdate.
                                if (remotePlayers.ContainsKey(playerId))
                                {
                                    remotePlayers[playerId].Position = im.ReadVector3();
                                    remotePlayers[playerId].Orientation = im.ReadMatrix();
                                }
                                break;

                            case ZeroMessageTypes.Chat:
                                // GetPlayer also finds the local player, so our own chat lines are
                                // shown when they come back.
                                Human chatSender = GetPlayer(playerId);
                                if (ChatRecieved != null && chatSender != null)
                                {
                                    ChatRecieved(this, new TextEventArgs(chatSender.Name + ": " + im.ReadString()));
                                }
                                break;

                            case ZeroMessageTypes.Hit:
                                // The Int32 goes straight to HealthChanged, the same event
                                // Respawned raises with 100.
                                HealthChanged(this, new IntEventArgs(im.ReadInt32()));
                                break;

                            case ZeroMessageTypes.Killed:
                                //The player that has to be removed
                                long killed = im.ReadInt64();
                                if (killed == client.UniqueIdentifier)
                                {
                                    if (PlayerManager.LocalPlayerDead)
                                        break;
                                    PlayerManager.KillLocalPlayer();
                                }
                                else
                                {
                                    Human killedRemote;
                                    if (!remotePlayers.TryGetValue(killed, out killedRemote) || !PlayerManager.PlayerList.Contains(killedRemote))
                                        break;
                                    // The remote victim leaves PlayerList but stays in
                                    // remotePlayers, so its Kills and Deaths survive until the
                                    // Respawned message.
                                    PlayerManager.RemovePlayer(killedRemote);
                                }

                                // The remote victim is still found here because only its
                                // PlayerList entry was removed above.
                                Human victim = GetPlayer(killed);
                                Human killer = GetPlayer(playerId);
                                if (victim == null || killer == null)
                                    break;

                                SoundManager.PlayCue("Death", victim.Position);

                                if (NotificationMessage != null)
                                {
                                    NotificationMessage(this, new TextEventArgs(killer.Name + " killed " + victim.Name));
                                }
                                killer.Kills += 1;
                                victim.Deaths += 1;
                                // Every client keeps its own tallies. With scoreToWin at 10, the
                                // kill that takes a killer from 9 to 10 sets GameOver and kills
                                // the local player.
                                if (killer.Kills == this.scoreToWin)
                                {
                                    PlayerManager.GameOver = true;
                                    PlayerManager.KillLocalPlayer();
                                }
                                break;
                            case ZeroMessageTypes.NameChanged:
                                //Handle changing the name of a player in HUD and Player
                                string newName = im.ReadString();
                                Human renamed = GetPlayer(playerId);
                                if (renamed == null)
                                    break;
                                // The notification is built before the rename so that it shows the
                                // old name.
                                Notify(renamed.Name + " name changed to " + newName);
                                renamed.Name = newName;
                                break;
                            case ZeroMessageTypes.Sound:
                                // Our own sounds are already played locally when they are sent, so
                                // their echo is skipped.
                                if (playerId != client.UniqueIdentifier)
                                {
                                    string soundCue = im.ReadString();
                                    Vector3 pos = im.ReadVector3();
                                    Human soundSource = GetPlayer(playerId);
                                    if (soundSource != null)
                                        SoundManager.PlayCue(soundCue, soundSource.Position);
                                }
                                break;
                            case ZeroMessageTypes.Projectile:
                                if (playerId != client.UniqueIdentifier)
                                {
                                    // The Int16 is cast back to ParticleSystems to match
                                    // FireNetworkProjectile, then position and velocity are read
                                    // in that order.
                                    ParticleManager.AddProjectile((ParticleSystems)im.ReadInt16(), im.ReadVector3(), im.ReadVector3());
                                }
                                break;
                            case ZeroMessageTypes.ChangeLevel:
                                ContentManager.CurrentLevel = im.ReadString();
                                break;
                        }
                        break;

                }
            }

            base.Update(gameTime);
        }

        public static void Connect(string ip)
        {
            // IPAddress.Parse throws on text that is not an IP address. The connection itself is
            // made later, when Update handles the discovery response.
            singleton.client.DiscoverKnownPeer(new IPEndPoint(IPAddress.Parse(ip), PORT));
        }

        public static void Disconnect()
        {
            singleton.client.Shutdown("Sayonara, suckers!");
            NetPeerConfiguration config = new NetPeerConfiguration(APP_IDENTIFIER);
            config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
            // A fresh, started client replaces the shut-down one so that Connect can be called
            // again.
            singleton.client = new NetClient(config);
            singleton.client.Start();
            // Every remote Human is removed from PlayerManager before the dictionary is cleared,
            // so none is left behind in the player list.
            foreach (Human player in singleton.remotePlayers.Values)
            {
                PlayerManager.RemovePlayer(player);
            }
            singleton.remotePlayers.Clear();
        }

        private Human AddPlayer(long id, string name, Vector3 position, Matrix orientation)
        {
            // GetPlayer gives null for an unknown id, so a new id passes this check. A known id
            // passes only once its Human has left PlayerList.
            if (id == client.UniqueIdentifier || PlayerManager.PlayerList.Contains(GetPlayer(id)))
            {
                return null;
            }

            Human player = new Human(Game, ContentManager.Model("soldier"), new Vector3(0, 0.05f, 0), new Vector3(0, 0, 1), position, orientation, new Vector3(0.4f, 0.4f, 0.4f));

            player.ID = id;
            player.Name = name;

            // Adding the player to PlayerManager is what makes it appear in the game;
            // remotePlayers is filled by the callers.
            PlayerManager.AddPlayer(player);

            return player;
        }

        /// <summary>
        /// Looks at the local player first and then the remote dictionary. It returns null when
        /// neither holds the id.
        /// </summary>
        private Human GetPlayer(long id)
        {
            if (PlayerManager.LocalPlayer != null && id == PlayerManager.LocalPlayer.ID)
            {
                return PlayerManager.LocalPlayer;
            }

            Human player;
            remotePlayers.TryGetValue(id, out player);
            return player;
        }

        private void Notify(string notification)
        {
            if (NotificationMessage != null)
            {
                NotificationMessage(this, new TextEventArgs(notification));
            }
        }

        /// <summary>
        /// Sends the position and orientation of the local player to the server.
        /// </summary>
        private void SendLocalPosition()
        {
            NetOutgoingMessage message = client.CreateMessage();
            message.Write((Int16)ZeroMessageTypes.MoveUpdate);
            message.Write(PlayerManager.LocalPlayer.Position);
            message.WriteMatrix(PlayerManager.LocalPlayer.Orientation);
            // Sent unreliably every frame, so a lost pose is replaced by the next one. The
            // MoveUpdate case reads the same Vector3 then Matrix.
            client.SendMessage(message, NetDeliveryMethod.Unreliable);
        }

        /// <summary>
        /// Tell the other players about the chat message that was sent.
        /// </summary>
        /// <param name="message"></param>
        public static void SendChatMessage(string message)
        {
            NetOutgoingMessage outMsg = singleton.client.CreateMessage();
            outMsg.Write((Int16)ZeroMessageTypes.Chat);
            outMsg.Write(message);
            // The message carries only the text. Receivers prefix it with the sender's name once
            // the server relays it with the sender's id.
            singleton.client.SendMessage(outMsg, NetDeliveryMethod.Unreliable);
        }


        public static void Hit(Human target, int damage)
        {
            NetOutgoingMessage message = singleton.client.CreateMessage();
            message.Write((Int16)ZeroMessageTypes.Hit);
            // The target's id goes right after the type code, followed by the Int32 damage.
            message.Write(target.ID);
            message.Write(damage);
            singleton.client.SendMessage(message, NetDeliveryMethod.Unreliable);
        }

        public static void LocalPlayerRespawned()
        {
            NetOutgoingMessage message = singleton.client.CreateMessage();
            message.Write((Int16)ZeroMessageTypes.Respawned);
            // The message carries nothing beyond its type code.
            singleton.client.SendMessage(message, NetDeliveryMethod.Unreliable);
        }

        /// <summary>
        /// Plays a sound for the player over the network so everyone can hear it.
        /// </summary>
        public static void PlayNetworkSound(string sound, Vector3 position)
        {
            NetOutgoingMessage message = singleton.client.CreateMessage();
            message.Write((Int16)ZeroMessageTypes.Sound);
            message.Write(sound);
            // A position is written as well, though receivers play the cue at the sender's current
            // position.
            message.Write(position);
            singleton.client.SendMessage(message, NetDeliveryMethod.Unreliable);
        }

        public static void FireNetworkProjectile(ParticleSystems projectileSystem, Vector3 position, Vector3 velocity)
        {
            NetOutgoingMessage message = singleton.client.CreateMessage();
            message.Write((Int16)ZeroMessageTypes.Projectile);
            message.Write((Int16)projectileSystem);
            message.Write(position);
            message.Write(velocity);
            singleton.client.SendMessage(message, NetDeliveryMethod.Unreliable);
        }

        /// <summary>
        /// Builds a fixed-width table: the name is padded to 20 characters and kills to 10, and
        /// each row ends with a blank line. "Bob" with 3 kills becomes "Bob" plus 17 spaces, then
        /// "3" plus 9 spaces, then the deaths. PadRight never truncates, so a longer name pushes
        /// its row's columns right. The local player is listed first, then remote players in
        /// dictionary order.
        /// </summary>
        public static string GenerateScoreDisplay()
        {
            string scoreDisplay = string.Format("Name                Kills     Deaths{0}{0}", Environment.NewLine);
            scoreDisplay += string.Format("{0}{1}{2}{3}{3}",
                PlayerManager.LocalPlayer.Name.PadRight(20, ' '),
                PlayerManager.LocalPlayer.Kills.ToString().PadRight(10, ' '),
                PlayerManager.LocalPlayer.Deaths,
                Environment.NewLine);
            foreach (Human player in singleton.remotePlayers.Values)
            {
                scoreDisplay += string.Format("{0}{1}{2}{3}{3}",
                    player.Name.PadRight(20, ' '),
                    player.Kills.ToString().PadRight(10, ' '),
                    player.Deaths,
                    Environment.NewLine);
            }
            return scoreDisplay;
        }
    }
}
