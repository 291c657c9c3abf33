/*
 * Stand-in for the transport (relay) server, which is not part of this project: a small server on
 * 127.0.0.1 that speaks the line protocol of ../shared/DESIGN.md. It logs clients in (refusing a
 * LOGIN without the password it was started with), answers PING, DISCOVERY and SET, sends PING to
 * idle clients, and pairs channels: a connection opening with "OPEN: <client id> <channel name>"
 * makes it send CONNECTCHANNEL to that client, wait for the client's "CHANNELID:" connection,
 * answer CONNECTED to both and relay bytes both ways.
 *
 * Start: TransportServer.exe [port, default 7070] [password]
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TransportServer
{
    public class Server
    {
        public const string VERSION = "1.0";

        /// <summary>A logged-in client: its main connection and the Info it has SET.</summary>
        public class Client
        {
            public string ID;
            public JObject Login;
            public NetworkStream Stream;
            public ConcurrentDictionary<string, string> Info = new ConcurrentDictionary<string, string>();
            public bool Discovery;

            public void send(string line)
            {
                lock (this) sendLine(Stream, line);
            }
        }

        private readonly TcpListener listener;
        private readonly string password;
        private readonly List<TcpClient> connections = new List<TcpClient>();
        private readonly ConcurrentDictionary<string, PendingChannel> pendingChannels = new ConcurrentDictionary<string, PendingChannel>();

        /// <summary>A channel asked for by OPEN: the client's connection arrives in Stream; Done ends it.</summary>
        private class PendingChannel
        {
            public readonly TaskCompletionSource<NetworkStream> Stream = new TaskCompletionSource<NetworkStream>();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        public ConcurrentDictionary<string, Client> Clients { get; } = new ConcurrentDictionary<string, Client>();
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
        public TimeSpan PingInterval { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ChannelTimeout { get; set; } = TimeSpan.FromSeconds(10);

        public Server(int port, string password = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.password = string.IsNullOrEmpty(password) ? null : password;
        }

        public void start()
        {
            listener.Start();
            Task.Run(acceptLoop);
        }

        public void stop()
        {
            listener.Stop();
            lock (connections)
            {
                foreach (var connection in connections) connection.Close();
                connections.Clear();
            }
            Clients.Clear();
        }

        private async Task acceptLoop()
        {
            while (true)
            {
                TcpClient connection;
                try
                {
                    connection = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (connections) connections.Add(connection);
                var thread = new Thread(() => handle(connection)) { IsBackground = true };
                thread.Start();
            }
        }

        private static void sendLine(NetworkStream stream, string line)
        {
            var data = Encoding.UTF8.GetBytes(line + "\n");
            stream.Write(data, 0, data.Length);
        }

        /// <summary>Reads one line byte by byte, so no byte behind it is taken from the stream.</summary>
        private static string readLine(NetworkStream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                bytes.Add((byte)b);
            }
            if (b < 0 && bytes.Count == 0) return null;
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        private static string word(string line, out string arg)
        {
            int brace = line.IndexOf('{');
            int colon = line.IndexOf(':');
            int split = brace >= 0 && (colon < 0 || brace < colon) ? brace : colon;
            if (split < 0)
            {
                arg = "";
                return line.Trim();
            }
            arg = line.Substring(split == colon ? split + 1 : split).Trim();
            return line.Substring(0, split).Trim();
        }

        private void handle(TcpClient connection)
        {
            try
            {
                var stream = connection.GetStream();
                sendLine(stream, "TRANSPORTSERVER: " + VERSION);
                string line = readLine(stream);
                if (line == null) return;
                string cmd = word(line, out string arg);
                if (cmd == "CLIENTID") handleClient(stream, arg);
                else if (cmd == "CHANNELID") handleChannel(stream, arg);
                else if (cmd == "OPEN") handleOpen(stream, arg);
            }
            catch (Exception)
            {
            }
            finally
            {
                connection.Close();
                lock (connections) connections.Remove(connection);
            }
        }

        private void handleClient(NetworkStream stream, string id)
        {
            string line = readLine(stream);
            if (line == null || word(line, out string body) != "LOGIN") return;
            var login = JObject.Parse(body);
            if (password != null && (string)login["Password"] != password)
            {
                sendLine(stream, "LOGIN REJECTED");
                return;
            }
            var client = new Client { ID = id, Login = login, Stream = stream };
            foreach (var info in (JObject)login["Info"] ?? new JObject()) client.Info[info.Key] = (string)info.Value;
            Clients[id] = client;
            client.send("CONNECTED");
            using (var ping = new Timer(_ => { try { client.send("PING"); } catch { } }, null, PingInterval, PingInterval))
            {
                try
                {
                    while ((line = readLine(stream)) != null)
                    {
                        string cmd = word(line, out string arg);
                        if (cmd == "DISCONNECT") break;
                        if (cmd == "PING") client.send("PONG");
                        if (cmd == "DISCOVERY")
                        {
                            client.Discovery = (bool)JObject.Parse(arg)["Discovery"];
                            client.send("DISCOVERY" + JsonConvert.SerializeObject(new { Discovery = client.Discovery }));
                        }
                        if (cmd == "SET")
                        {
                            var set = JObject.Parse(arg);
                            string name = (string)set["Name"], value = (string)set["Value"];
                            if (value == null) client.Info.TryRemove(name, out _);
                            else client.Info[name] = value;
                        }
                    }
                }
                finally
                {
                    Clients.TryRemove(id, out _);
                }
            }
        }

        private void handleChannel(NetworkStream stream, string channelID)
        {
            if (!pendingChannels.TryRemove(channelID, out var pending))
            {
                sendLine(stream, "CHANNELID NOT FOUND");
                return;
            }
            // The supporter's thread relays; this one keeps the socket open until the relay ends.
            pending.Stream.SetResult(stream);
            pending.Done.Wait();
        }

        private void handleOpen(NetworkStream stream, string arg)
        {
            var parts = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || !Clients.TryGetValue(parts[0], out var client))
            {
                sendLine(stream, "CLIENTID NOT FOUND");
                return;
            }
            string channelID = Guid.NewGuid().ToString("N");
            var pending = new PendingChannel();
            pendingChannels[channelID] = pending;
            client.send("CONNECTCHANNEL" + JsonConvert.SerializeObject(new { ChannelID = channelID, ChannelName = parts[1], ControlID = Guid.NewGuid().ToString("N") }));
            if (!pending.Stream.Task.Wait(ChannelTimeout))
            {
                pendingChannels.TryRemove(channelID, out _);
                sendLine(stream, "REJECTED");
                return;
            }
            var channel = pending.Stream.Task.Result;
            try
            {
                sendLine(channel, "CONNECTED");
                sendLine(stream, "CONNECTED");
                var toClient = Task.Run(() => copy(stream, channel));
                var toSupporter = Task.Run(() => copy(channel, stream));
                Task.WaitAny(toClient, toSupporter);
            }
            finally
            {
                pending.Done.Set();
            }
        }

        private static void copy(Stream from, Stream to)
        {
            try
            {
                from.CopyTo(to);
            }
            catch (Exception)
            {
            }
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7070;
            var server = new Server(port, args.Length > 1 ? args[1] : null);
            server.start();
            Console.WriteLine("Transport server stand-in on 127.0.0.1:" + server.Port + " (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
