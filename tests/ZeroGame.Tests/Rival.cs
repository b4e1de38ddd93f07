/*
 * The other player in the multiplayer tests: a plain Lidgren client that joins the stand-in server
 * as the game does, sends the game's messages and keeps what the server sends it. Also starts the
 * stand-in server itself, from its build output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Lidgren.Network;
using Lidgren.Network.Xna;
using Microsoft.Xna.Framework;

namespace ZeroGame.Tests
{
    internal class Rival
    {
        public readonly NetClient Client;
        public readonly List<KeyValuePair<long, ZeroMessageTypes>> Received = new List<KeyValuePair<long, ZeroMessageTypes>>();

        public long Id { get { return Client.UniqueIdentifier; } }

        public Rival(string name, string address)
        {
            Client = new NetClient(new NetPeerConfiguration("zerogame"));
            Client.Start();
            NetOutgoingMessage hail = Client.CreateMessage();
            hail.Write(name);
            Client.Connect(new IPEndPoint(IPAddress.Parse(address), 14242), hail);
            if (!SpinWait.SpinUntil(() => { Pump(); return Client.ConnectionStatus == NetConnectionStatus.Connected; }, 10000))
                throw new TimeoutException("the rival could not join");
        }

        public void Send(ZeroMessageTypes type, Action<NetOutgoingMessage> payload)
        {
            NetOutgoingMessage message = Client.CreateMessage();
            message.Write((Int16)type);
            payload(message);
            Client.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void Move(Vector3 position, Matrix orientation)
        {
            Send(ZeroMessageTypes.MoveUpdate, m => { m.Write(position); m.WriteMatrix(orientation); });
        }

        /// <summary>Reads what has arrived until a message of the type about the player comes.</summary>
        public bool Got(ZeroMessageTypes type, long about)
        {
            return SpinWait.SpinUntil(() =>
            {
                Pump();
                return Received.Contains(new KeyValuePair<long, ZeroMessageTypes>(about, type));
            }, 10000);
        }

        /// <summary>Reads what has arrived and counts the messages of the type about the player.</summary>
        public int Count(ZeroMessageTypes type, long about)
        {
            Pump();
            return Received.Count(m => m.Key == about && m.Value == type);
        }

        /// <summary>Reads every message that has arrived; the connection's status follows the reads.</summary>
        private void Pump()
        {
            NetIncomingMessage im;
            while ((im = Client.ReadMessage()) != null)
                if (im.MessageType == NetIncomingMessageType.Data)
                    Received.Add(new KeyValuePair<long, ZeroMessageTypes>(im.ReadInt64(), (ZeroMessageTypes)im.ReadInt16()));
        }

        private static readonly List<Process> servers = new List<Process>();

        public static void StopServers()
        {
            foreach (Process server in servers)
                server.Kill();
        }

        /// <summary>Starts the stand-in server on an address, naming a level, until StopServers.</summary>
        public static void StartServer(string address, string level)
        {
            string baseDir = AppContext.BaseDirectory;
            string configuration = new DirectoryInfo(baseDir).Parent.Name;
            string dll = Path.GetFullPath(Path.Combine(baseDir, "../../../../../stubs/ZeroServer/bin", configuration, "net10.0/ZeroServer.dll"));
            // A server left over from a run that was cut short would hold the port.
            foreach (Process old in Process.GetProcessesByName("dotnet"))
            {
                string cmdline = Path.Combine("/proc", old.Id.ToString(), "cmdline");
                if (File.Exists(cmdline) && File.ReadAllText(cmdline).Contains("ZeroServer.dll\0" + address))
                {
                    old.Kill();
                    old.WaitForExit();
                }
            }
            ProcessStartInfo info = new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} {2}", dll, address, level));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process server = Process.Start(info);
            servers.Add(server);
            ManualResetEventSlim up = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) => up.Set();
            server.BeginOutputReadLine();
            if (!up.Wait(30000))
                throw new TimeoutException("the server did not start");
        }
    }
}
