using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ElreRex;
using ElreRex.util;
using STHLogging;
using STHLogging.implementation;
using TransportServer;
using VALLATECTransportServerCommand;
using Xunit;
using State = ElreRex.TransportServerClient.ConnectionState;

namespace Fernwartung.Tests
{
    public class ElreRexTests : IDisposable
    {
        private readonly Server server;

        public ElreRexTests()
        {
            server = new Server(0);
            server.start();
        }

        public void Dispose()
        {
            server.stop();
        }

        /// <summary>The supporter side of a channel: OPEN, then the CONNECTED line; the stream then carries raw bytes.</summary>
        public static NetworkStream open(int port, string clientID, string channelName, out string answer)
        {
            var supporter = new TcpClient("127.0.0.1", port);
            var stream = supporter.GetStream();
            readLine(stream);
            var line = Encoding.UTF8.GetBytes("OPEN: " + clientID + " " + channelName + "\n");
            stream.Write(line, 0, line.Length);
            answer = readLine(stream);
            return stream;
        }

        private static string readLine(NetworkStream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n') bytes.Add((byte)b);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private TransportServerClient connect(List<State> states = null)
        {
            var client = new TransportServerClient("127.0.0.1", server.Port);
            client.ClientData.Application = "Fernwartung";
            client.ClientData.Info["Version"] = "2";
            client.ConnectionChanged += (s, e) => { lock (states ?? new List<State>()) states?.Add(e.State); };
            client.connect();
            Assert.True(Wait.Until(() => client.State == State.CONNECTED));
            return client;
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            var states = new List<State>();
            var client = connect(states);
            Assert.Equal("CONNECTING,CONNECTED", string.Join(",", states));
            Assert.True(client.Connected);
            Assert.Equal(Server.VERSION, client.ServerVersion);
            var login = server.Clients[client.ClientData.ID].Login;
            Assert.Equal("Fernwartung", (string)login["Application"]);
            Assert.Equal(client.ClientData.HostName, (string)login["HostName"]);
            Assert.Equal("2", (string)login["Info"]["Version"]);
            client.disconnect();
        }

        [Fact]
        public void LoginRejectedWithoutThePassword()
        {
            var guarded = new Server(0, "secret");
            guarded.start();
            try
            {
                var client = new TransportServerClient("127.0.0.1", guarded.Port);
                client.ClientData.Password = "wrong";
                client.connect();
                Assert.True(Wait.Until(() => client.State == State.DISCONNECTED_LOGIN_REJECTED));
                Assert.True(Wait.Until(() => !client.Connected));
                Assert.Equal(State.DISCONNECTED_LOGIN_REJECTED, client.State);

                var allowed = new TransportServerClient("127.0.0.1", guarded.Port);
                allowed.ClientData.Password = "secret";
                allowed.connect();
                Assert.True(Wait.Until(() => allowed.State == State.CONNECTED));
                allowed.disconnect();
            }
            finally
            {
                guarded.stop();
            }
        }

        [Fact]
        public void UnreachableServerEndsInError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var client = new TransportServerClient("127.0.0.1", port);
            client.connect();
            Assert.True(Wait.Until(() => client.State == State.DISCONNECTED_ERROR));
        }

        [Fact]
        public void ChannelsConnectAndCarryBytes()
        {
            var client = connect();
            var changes = new BlockingCollection<TransportServerClient.ChannelConnectionState>();
            var received = new BlockingCollection<string>();
            client.ChannelConnectionChanged += (s, e) => changes.Add(e.State);
            // The handler owns the channel's stream until it returns, as FileTransfer does.
            client.ChannelConnectionHandler += (s, e) =>
            {
                e.Handled = true;
                var buffer = new byte[3];
                int read = 0;
                e.Channel.Stream.ReadTimeout = 5000;
                while (read < 3) read += e.Channel.Stream.Read(buffer, read, 3 - read);
                e.Channel.Stream.Write(new byte[] { 4 }, 0, 1);
                received.Add(e.Channel.ChannelName + ":" + string.Join(",", buffer));
            };

            for (int round = 0; round < 3; round++)
            {
                var supporter = open(server.Port, client.ClientData.ID, "filetransfer", out string answer);
                Assert.Equal("CONNECTED", answer);
                supporter.Write(new byte[] { 1, 2, 3 }, 0, 3);
                Assert.Equal(4, supporter.ReadByte());
                Assert.True(received.TryTake(out var text, 10000));
                Assert.Equal("filetransfer:1,2,3", text);
                Assert.True(changes.TryTake(out var state, 1000));
                Assert.Equal(TransportServerClient.ChannelConnectionState.CONNECTED, state);
                Assert.True(changes.TryTake(out state, 10000));
                Assert.Equal(TransportServerClient.ChannelConnectionState.DISCONNECTED, state);
                supporter.Close();
            }

            open(server.Port, "unknown", "filetransfer", out string notFound);
            Assert.Equal("CLIENTID NOT FOUND", notFound);
            client.disconnect();
        }

        [Fact]
        public void UnknownChannelIdIsReported()
        {
            var client = connect();
            var changes = new BlockingCollection<TransportServerClient.ChannelConnectionState>();
            client.ChannelConnectionChanged += (s, e) => changes.Add(e.State);
            var channel = new TransportServerChannel(client, "nope", "filetransfer", "control");
            client.ChannelList[channel.ChannelID] = channel;
            channel.connect();
            Assert.True(changes.TryTake(out var state, 10000));
            Assert.Equal(TransportServerClient.ChannelConnectionState.ERROR, state);
            Assert.True(changes.TryTake(out state, 10000));
            Assert.Equal(TransportServerClient.ChannelConnectionState.DISCONNECTED, state);
            Assert.True(Wait.Until(() => client.ChannelList.IsEmpty));
            client.disconnect();
        }

        /// <summary>A server of one connection that greets and hands its raw stream to the test.</summary>
        private static NetworkStream accept(TcpListener listener)
        {
            var stream = listener.AcceptTcpClient().GetStream();
            stream.ReadTimeout = 5000;
            var greeting = Encoding.UTF8.GetBytes("TRANSPORTSERVER: 1.0\n");
            stream.Write(greeting, 0, greeting.Length);
            return stream;
        }

        [Fact]
        public void BytesSentWithTheConnectedLineReachTheHandler()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new TransportServerClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            var received = new BlockingCollection<string>();
            client.ChannelConnectionHandler += (s, e) =>
            {
                var buffer = new byte[3];
                int read = 0;
                e.Channel.Stream.ReadTimeout = 5000;
                while (read < 3) read += e.Channel.Stream.Read(buffer, read, 3 - read);
                received.Add(string.Join(",", buffer));
            };
            new TransportServerChannel(client, "c1", "filetransfer", "control").connect();
            var stream = accept(listener);
            Assert.Equal("CHANNELID: c1", readLine(stream));
            var packet = Encoding.UTF8.GetBytes("CONNECTED\n").Concat(new byte[] { 1, 2, 3 }).ToArray();
            stream.Write(packet, 0, packet.Length);
            Assert.True(received.TryTake(out var text, 10000));
            Assert.Equal("1,2,3", text);
            listener.Stop();
        }

        [Fact]
        public void SessionEndClosesTheSocketAndConnectWorksAgain()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new TransportServerClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // Before connect there is no stream yet: nothing is sent.
            client.Discovery = true;
            client.connect();
            var stream = accept(listener);
            Assert.StartsWith("CLIENTID: ", readLine(stream));
            Assert.StartsWith("LOGIN{", readLine(stream));
            var line = Encoding.UTF8.GetBytes("DISCONNECT\n");
            stream.Write(line, 0, line.Length);
            Assert.Equal(-1, stream.ReadByte());
            Assert.True(Wait.Until(() => client.State == State.DISCONNECTED));
            listener.Stop();

            client = connect();
            client.disconnect();
            client.connect();
            Assert.True(Wait.Until(() => client.State == State.CONNECTED));
            client.disconnect();
        }

        [Fact]
        public void InfoChangesReachTheServerAsSet()
        {
            var client = connect();
            var info = server.Clients[client.ClientData.ID].Info;
            client.ClientData.Info["Status"] = "idle";
            Assert.True(Wait.Until(() => info.TryGetValue("Status", out var v) && v == "idle"));
            client.ClientData.Info["Status"] = "busy";
            Assert.True(Wait.Until(() => info.TryGetValue("Status", out var v) && v == "busy"));
            client.ClientData.Info.Remove("Status");
            Assert.True(Wait.Until(() => !info.ContainsKey("Status")));
            client.disconnect();
        }

        [Fact]
        public void DiscoveryIsConfirmedAndDisconnectDropsChannels()
        {
            var states = new List<State>();
            var client = connect(states);
            client.Discovery = true;
            Assert.True(Wait.Until(() => client.Discovery));
            Assert.True(server.Clients[client.ClientData.ID].Discovery);

            var handled = new BlockingCollection<TransportServerChannel>();
            client.ChannelConnectionHandler += (s, e) => handled.Add(e.Channel);
            open(server.Port, client.ClientData.ID, "filetransfer", out _);
            Assert.True(handled.TryTake(out _, 10000));

            client.disconnect();
            Assert.True(Wait.Until(() => client.State == State.DISCONNECTED));
            Assert.False(client.Connected);
            Assert.Empty(client.ChannelList);
            Assert.Equal("DISCONNECTED", states.Last().ToString());
            Assert.True(Wait.Until(() => !server.Clients.ContainsKey(client.ClientData.ID)));
        }

        [Fact]
        public void SplitCommandAndLogging()
        {
            string cmd = null, arg = null;
            CommunicationUtil.splitCommand("LOGIN{\"ID\":\"a\"}", ref cmd, ref arg);
            Assert.Equal(("LOGIN", "{\"ID\":\"a\"}"), (cmd, arg));
            CommunicationUtil.splitCommand("CLIENTID: abc", ref cmd, ref arg);
            Assert.Equal(("CLIENTID", "abc"), (cmd, arg));
            CommunicationUtil.splitCommand("LOGIN REJECTED", ref cmd, ref arg);
            Assert.Equal(("LOGIN REJECTED", ""), (cmd, arg));

            using (var dir = new TestDir())
            {
                var logger = new FileLogger(dir.File("log.txt")) { LogLevel = Log.LOGLEVEL.INFO };
                Log.LoggerList.Add(logger);
                try
                {
                    Log.logDebug("hidden");
                    Log.logInfo("shown");
                    Log.logFatal("fatal");
                }
                finally
                {
                    Log.LoggerList.Remove(logger);
                }
                var lines = File.ReadAllLines(dir.File("log.txt"));
                Assert.Equal(2, lines.Length);
                Assert.EndsWith("INFO: shown", lines[0]);
                Assert.EndsWith("FATAL: fatal", lines[1]);
            }
        }

        [Fact]
        public void ObservableDictionaryRaisesEvents()
        {
            var dict = new ObservableDictionary<string, string>();
            var events = new List<ObservableDictionaryEventArgs<string, string>>();
            dict.Changed += (s, e) => events.Add(e);
            dict.Add("a", "1");
            dict["a"] = "2";
            dict["b"] = "3";
            Assert.True(dict.Remove("a"));
            Assert.False(dict.Remove("missing"));
            Assert.Equal("ADDED,CHANGED,ADDED,REMOVED", string.Join(",", events.Select(e => e.EventType)));
            Assert.Equal("1", events[1].OldValue);
            Assert.Equal("2", events[3].OldValue);
        }

        [Fact]
        public void AssemblyResolverFindsEmbeddedAssemblies()
        {
            // init also adds the entry assembly, which the test host does not have: seed its cache here.
            typeof(ElreRex.util.AssemblyResolver).GetField("assemblyList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Dictionary<string, System.Reflection.Assembly>());
            ElreRex.util.AssemblyResolver.addAssembly(typeof(ElreRexTests).Assembly);
            var handler = typeof(ElreRex.util.AssemblyResolver).GetMethod("AssemblyResolveEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var resolved = (System.Reflection.Assembly)handler.Invoke(null, new object[] { null, new ResolveEventArgs("Embedded.Lib") });
            Assert.Equal("Newtonsoft.Json", resolved.GetName().Name);
            Assert.Null(handler.Invoke(null, new object[] { null, new ResolveEventArgs("Not.There") }));
        }
    }
}
