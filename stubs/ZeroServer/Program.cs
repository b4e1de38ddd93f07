/*
 * Stand-in for the game's server, which is not part of this code: a plain relay written from what
 * the client's NetworkManager sends and reads. It answers discovery on port 14242, takes each
 * connection's hail as the player's name and its RemoteUniqueIdentifier as the player's id, keeps
 * every player's name, pose, health, kills and deaths, and relays the game's messages, each
 * starting with the Int64 id of the player it is about and its Int16 ZeroMessageTypes code.
 * usage: ZeroServer [address] [level]   (defaults 127.0.0.1 and Grave_level.xml)
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Lidgren.Network;
using Lidgren.Network.Xna;
using Microsoft.Xna.Framework;
using ZeroGame;

namespace ZeroServer
{
    internal class Player
    {
        public string Name;
        public Vector3 Position;
        public Matrix Orientation = Matrix.Identity;
        public int Health = 100;
        public int Kills;
        public int Deaths;
    }

    internal static class Program
    {
        private static NetServer server;
        private static Dictionary<long, Player> players = new Dictionary<long, Player>();

        private static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            string level = args.Length > 1 ? args[1] : "Grave_level.xml";

            NetPeerConfiguration config = new NetPeerConfiguration("zerogame");
            config.Port = 14242;
            config.LocalAddress = IPAddress.Parse(address);
            config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
            server = new NetServer(config);
            server.Start();
            Console.WriteLine("ZeroServer on {0}:{1}, level {2}", address, config.Port, level);

            while (true)
            {
                NetIncomingMessage im;
                while ((im = server.ReadMessage()) != null)
                {
                    switch (im.MessageType)
                    {
                        case NetIncomingMessageType.DiscoveryRequest:
                            server.SendDiscoveryResponse(server.CreateMessage(), im.SenderEndPoint);
                            break;
                        case NetIncomingMessageType.StatusChanged:
                            StatusChanged(im.SenderConnection, (NetConnectionStatus)im.ReadByte(), level);
                            break;
                        case NetIncomingMessageType.Data:
                            Data(im.SenderConnection.RemoteUniqueIdentifier, im);
                            break;
                    }
                    server.Recycle(im);
                }
                Thread.Sleep(1);
            }
        }

        private static void StatusChanged(NetConnection connection, NetConnectionStatus status, string level)
        {
            long id = connection.RemoteUniqueIdentifier;
            if (status == NetConnectionStatus.Connected)
            {
                Player joined = new Player();
                joined.Name = connection.RemoteHailMessage.ReadString();

                NetOutgoingMessage change = Message(id, ZeroMessageTypes.ChangeLevel);
                change.Write(level);
                server.SendMessage(change, connection, NetDeliveryMethod.ReliableOrdered);
                foreach (KeyValuePair<long, Player> other in players)
                {
                    NetOutgoingMessage existing = Message(other.Key, ZeroMessageTypes.AddExistingPlayer);
                    WritePose(existing, other.Value);
                    existing.Write(other.Value.Kills);
                    existing.Write(other.Value.Deaths);
                    server.SendMessage(existing, connection, NetDeliveryMethod.ReliableOrdered);
                }

                NetOutgoingMessage added = Message(id, ZeroMessageTypes.AddPlayer);
                WritePose(added, joined);
                SendToAll(added, connection);
                players[id] = joined;
                Console.WriteLine("{0} connected", joined.Name);
            }
            else if (status == NetConnectionStatus.Disconnected && players.Remove(id))
            {
                SendToAll(Message(id, ZeroMessageTypes.RemovePlayer), connection);
                Console.WriteLine("{0} left", id);
            }
        }

        private static void Data(long id, NetIncomingMessage im)
        {
            Player sender;
            if (!players.TryGetValue(id, out sender))
                return;

            ZeroMessageTypes type = (ZeroMessageTypes)im.ReadInt16();
            NetOutgoingMessage relay = Message(id, type);
            switch (type)
            {
                case ZeroMessageTypes.MoveUpdate:
                    sender.Position = im.ReadVector3();
                    sender.Orientation = im.ReadMatrix();
                    relay.Write(sender.Position);
                    relay.WriteMatrix(sender.Orientation);
                    SendToAll(relay, null);
                    break;
                case ZeroMessageTypes.Chat:
                    relay.Write(im.ReadString());
                    SendToAll(relay, null);
                    break;
                case ZeroMessageTypes.NameChanged:
                    sender.Name = im.ReadString();
                    relay.Write(sender.Name);
                    SendToAll(relay, null);
                    break;
                case ZeroMessageTypes.Sound:
                    relay.Write(im.ReadString());
                    relay.Write(im.ReadVector3());
                    SendToAll(relay, null);
                    break;
                case ZeroMessageTypes.Projectile:
                    relay.Write(im.ReadInt16());
                    relay.Write(im.ReadVector3());
                    relay.Write(im.ReadVector3());
                    SendToAll(relay, null);
                    break;
                case ZeroMessageTypes.Hit:
                    Hit(id, sender, im.ReadInt64(), im.ReadInt32());
                    break;
                case ZeroMessageTypes.Respawned:
                    sender.Health = 100;
                    WritePose(relay, sender);
                    SendToAll(relay, null);
                    break;
            }
        }

        /// <summary>
        /// Lowers the target's health and tells it; at zero or below everyone hears of the kill. A
        /// dead player takes no more hits until it respawns.
        /// </summary>
        private static void Hit(long attackerId, Player attacker, long targetId, int damage)
        {
            Player target;
            if (!players.TryGetValue(targetId, out target) || target.Health <= 0)
                return;

            target.Health -= damage;
            NetOutgoingMessage hit = Message(attackerId, ZeroMessageTypes.Hit);
            hit.Write(target.Health);
            NetConnection targetConnection = server.Connections.Find(c => c.RemoteUniqueIdentifier == targetId);
            if (targetConnection != null)
                server.SendMessage(hit, targetConnection, NetDeliveryMethod.ReliableOrdered);

            if (target.Health <= 0)
            {
                attacker.Kills++;
                target.Deaths++;
                NetOutgoingMessage killed = Message(attackerId, ZeroMessageTypes.Killed);
                killed.Write(targetId);
                SendToAll(killed, null);
            }
        }

        private static NetOutgoingMessage Message(long id, ZeroMessageTypes type)
        {
            NetOutgoingMessage message = server.CreateMessage();
            message.Write(id);
            message.Write((Int16)type);
            return message;
        }

        private static void WritePose(NetOutgoingMessage message, Player player)
        {
            message.Write(player.Name);
            message.Write(player.Position);
            message.WriteMatrix(player.Orientation);
        }

        private static void SendToAll(NetOutgoingMessage message, NetConnection except)
        {
            List<NetConnection> recipients = server.Connections.FindAll(c => c != except);
            if (recipients.Count > 0)
                server.SendMessage(message, recipients, NetDeliveryMethod.ReliableOrdered, 0);
        }
    }
}
