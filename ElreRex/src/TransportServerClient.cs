/*
 * Keeps the main control connection to a transport server. connect() runs threadProc on a pool
 * task, which connects, checks the banner, and sends CLIENTID and a LOGIN built from ClientData.
 * It then loops over server lines until DISCONNECT, a closed socket, 150 s without a line, an
 * error or disconnect(). Outcomes go out through State, Connected and ConnectionChanged. A
 * CONNECTCHANNEL line creates a TransportServerChannel, stores it in ChannelList and starts its
 * own connection; channels report back through the internal fire methods, which raise
 * ChannelConnectionChanged and ChannelConnectionHandler. While a session runs, changes to
 * ClientData.Info are sent to the server as SET lines.
 */
using System;
using System.Net.Sockets;
using System.IO;
using STHLogging;
using Newtonsoft.Json;
using VALLATECTransportServerCommand.command;
using VALLATECTransportServerCommand;
using VALLATECTransportServerCommand.response;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace ElreRex
{
    public class TransportServerClient
    {
        public enum ConnectionState { DISCONNECTED, DISCONNECTED_ERROR, DISCONNECTED_LOGIN_REJECTED, CONNECTING, CONNECTED };
        public enum ChannelConnectionState { DISCONNECTED, CONNECTING, REJECTED, ERROR, CONNECTED };

        public class ConnectionChangedEventArgs: EventArgs
        {
            public ConnectionChangedEventArgs(ConnectionState state)
            {
                State = state;
            }
            public ConnectionState State { get; private set; }
        }

        /// <summary>
        /// Channel is optional and stays null when a caller passes none; a channel passes itself
        /// for every state it reports.
        /// </summary>
        public class ChannelConnectionChangedEventArgs: EventArgs
        {
            public ChannelConnectionChangedEventArgs(string channelName, ChannelConnectionState state, TransportServerChannel channel = null)
            {
                ChannelName = channelName;
                Channel = channel;
                State = state;
            }
            public string ChannelName { get; private set; }
            public TransportServerChannel Channel { get; private set; }
            public ChannelConnectionState State { get; private set; }
        }

        /// <summary>
        /// Raised once a channel's server answered CONNECTED. Subscribers run synchronously on the
        /// channel's task, and Handled starts false for each event.
        /// </summary>
        public class ChannelHandlerEventArgs : EventArgs
        {
            public ChannelHandlerEventArgs(TransportServerChannel channel)
            {
                Channel = channel;
                Handled = false;
            }
            public TransportServerChannel Channel { get; private set; }
            public bool Handled { get; set; }
        }

        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;
        public event EventHandler<ChannelConnectionChangedEventArgs> ChannelConnectionChanged;
        public event EventHandler<ChannelHandlerEventArgs> ChannelConnectionHandler;

        public string Server { get; private set; }
        public int Port { get; private set; }

        public TransportServerClientData ClientData { get; private set; }

        public string ServerVersion { get; private set; }

        private TcpClient client;
        private NetworkStream stream;
        private StreamReader reader;
        /// <summary>
        /// Set by disconnect() and reset by threadProc just before the loop; the loop condition
        /// checks it together with cancelToken.
        /// </summary>
        private bool disconnect_tcpclient;

        /// <summary>
        /// Cancelling it also completes the current inactivity delay, which wakes the read loop.
        /// </summary>
        private CancellationTokenSource cancelToken = new CancellationTokenSource();
        /// <summary>
        /// False until the first DISCOVERY reply arrives.
        /// </summary>
        private bool discovery;

        /// <summary>
        /// Keyed by ChannelID; a CONNECTCHANNEL with an ID already present replaces the stored
        /// entry. Entries leave through the channel's own tail or through disconnectChannels.
        /// </summary>
        public ConcurrentDictionary<string, TransportServerChannel> ChannelList { get; private set; }

        public TransportServerClient(string server, int port)
        {
            Server = server;
            Port = port;
            // ClientData exists from construction, so callers can fill it before connect().
            ClientData = new TransportServerClientData();

            ChannelList = new ConcurrentDictionary<string, TransportServerChannel>();
        }

        /// <summary>
        /// Returns at once; the connect, login and read loop run on a pool task, so results arrive
        /// only through ConnectionChanged and State. A token that an earlier disconnect() cancelled
        /// is replaced, so the new session's loop runs.
        /// </summary>
        public void connect()
        {
            if (cancelToken.IsCancellationRequested)
                cancelToken = new CancellationTokenSource();
            Task.Run(() => threadProc());
        }

        public void disconnect()
        {
            Log.logInfo("Client: disconnect called");
            // Channels are closed first, while the session is still up. DISCONNECT is sent only
            // when Connected is true, which also means stream is open.
            disconnectChannels();
            disconnect_tcpclient = true;
            if (Connected)
            {
                sendLine("DISCONNECT");
            }
            cancelToken.Cancel();
            // Polls Connected every 10 ms and gives up after about one second, returning while
            // threadProc may still be running.
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (Connected)
            {
                if (stopwatch.ElapsedMilliseconds > 1000)
                {
                    Log.logDebug("Client: disconnect timed out");
                    break;
                }
                Thread.Sleep(10);
            }
            stopwatch.Stop();
        }

        public void disconnectChannels()
        {
            // Iterates over a copied key list, so removing entries during the loop is allowed.
            // Only the caller whose TryRemove succeeds disconnects a given channel. Each channel's
            // disconnect() can wait about one second, so three channels whose Connected stays true
            // can hold this for about three seconds.
            foreach(var channelID in ChannelList.Keys.ToList())
            {
                TransportServerChannel channel;
                if (ChannelList.TryRemove(channelID, out channel))
                {
                    channel?.disconnect();
                }
            }
        }

        /// <summary>
        /// The getter returns the last value the server confirmed, not the value last assigned;
        /// setting only sends a request, once the server confirmed CONNECTED, and the field changes
        /// when a DISCOVERY reply arrives.
        /// </summary>
        public bool Discovery
        {
            get
            {
                return discovery;
            }
            set
            {
                DiscoveryCommandData data = new DiscoveryCommandData();
                data.Discovery = value;
                if (Connected)
                    sendLine("DISCOVERY" + JsonConvert.SerializeObject(data));
            }
        }

        /// <summary>
        /// A fresh delay starts with each read, so any received line, such as a server PING,
        /// restarts the 150 s window.
        /// </summary>
        private static readonly TimeSpan inactivityTimeout = TimeSpan.FromSeconds(150);

        private async Task threadProc()
        {
            String cmd = null, arg = null;
            try
            {
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "TransportServerClient";
                // CONNECTING is reported before the synchronous connect in the TcpClient
                // constructor; a failure there lands in the general catch and ends as
                // DISCONNECTED_ERROR.
                State = ConnectionState.CONNECTING;
                ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(ConnectionState.CONNECTING));
                client = new TcpClient(Server, Port);
                stream = client.GetStream();
                // A buffering StreamReader works here because, in this class, nothing reads the
                // control connection except this reader.
                reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                var reply = await reader.ReadLineAsync();
                if (reply == null || !reply.StartsWith("TRANSPORTSERVER: "))
                {
                    throw new Exception("Unknown server reply on connect: "+reply);
                }
                // Keeps the text after the prefix, so a banner of TRANSPORTSERVER: abc gives abc.
                ServerVersion = reply.Substring("TRANSPORTSERVER: ".Length);
                ClientLoginCommandData control = new ClientLoginCommandData();
                control.ID = ClientData.ID;
                control.Application = ClientData.Application;
                control.Name = ClientData.Name;
                control.Password = ClientData.Password;
                control.HostName = ClientData.HostName;
                control.UserName = ClientData.UserName;
                control.OSType = ClientData.OSType;
                control.OSName = ClientData.OSName;
                control.OSVersion = ClientData.OSVersion;
                control.Description = ClientData.Description;
                control.Version = ClientData.Version;
                foreach(var pair in ClientData.Info)
                {
                    control.Info[pair.Key] = pair.Value;
                }
                // CLIENTID goes before LOGIN, and both are written before any reply to the login
                // is read.
                sendLine("CLIENTID: "+ClientData.ID);
                sendLine("LOGIN" + JsonConvert.SerializeObject(control));
                // Subscribed only after stream is open and LOGIN is sent, so SET lines never
                // precede the login. The tail unsubscribes; removing a handler that was never
                // added, as when connecting failed earlier, has no effect, so repeated sessions do
                // not stack handlers.
                ClientData.ApplicationDataChanged += OnApplicationDataChanged;

                disconnect_tcpclient = false;
                while (!disconnect_tcpclient && !cancelToken.IsCancellationRequested)
                {
                    var readLineTask = reader.ReadLineAsync();
                    Task inactivity = Task.Delay(inactivityTimeout, cancelToken.Token);

                    // When the delay wins, either 150 s passed with no line or cancelToken was
                    // cancelled. Both cases take this break and log the same message, leaving the
                    // read pending.
                    var completedTask = await Task.WhenAny(readLineTask, inactivity);
                    if (completedTask!= readLineTask)
                    {
                        Log.logInfo("Client: connection inactive, assuming server is gone");
                        break;
                    }

                    var line = await readLineTask;

                    // null means disconnect
                    if (line == null)
                    {
                        // The server closed the connection; the tail then reports DISCONNECTED.
                        break;
                    }

                    CommunicationUtil.splitCommand(line, ref cmd, ref arg);
                    if (cmd == "CONNECTED")
                    {
                        Log.logInfo("Client: Connected");
                        // Connected becomes true only on the server's confirmation, not when the
                        // socket opened.
                        Connected = true;
                        State = ConnectionState.CONNECTED;
                        ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(ConnectionState.CONNECTED));
                    }
                    else if (cmd == "DISCONNECT")
                    {
                        // Thrown only to reach the silent catch, so a server-initiated disconnect
                        // skips the error state and the tail reports DISCONNECTED.
                        throw new TaskCanceledException("Got disconnect command");
                    }
                    else if (cmd == "LOGIN REJECTED") 
                    {
                        // The loop keeps reading after this. The tail keeps this state and raises
                        // no DISCONNECTED event.
                        State = ConnectionState.DISCONNECTED_LOGIN_REJECTED;
                        ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(ConnectionState.DISCONNECTED_LOGIN_REJECTED));
                        Log.logInfo("Control: Connected");
                    }
                    else if (cmd == "CONNECTCHANNEL")
                    {
                        // arg holds the JSON part of the line; a payload that fails to deserialize
                        // throws and ends the whole session with DISCONNECTED_ERROR.
                        ConnectChannelClientCommandData cmdData = JsonConvert.DeserializeObject<ConnectChannelClientCommandData>(arg);
                        TransportServerChannel channel = new TransportServerChannel(this, cmdData.ChannelID, cmdData.ChannelName, cmdData.ControlID);
                        // Stored before connect() so the channel's tail can find and remove its
                        // own entry.
                        ChannelList[channel.ChannelID] = channel;
                        channel.connect();
                    }
                    else if (cmd == "DISCOVERY")
                    {
                        DiscoveryResponseData responseData = JsonConvert.DeserializeObject<DiscoveryResponseData>(arg);
                        // This is the only place the Discovery field changes.
                        discovery = responseData.Discovery;
                        Log.logInfo("Client: Discovery is " + (discovery?"on":"off") +" now");
                    }
                    else if (cmd == "PING")
                    {
                        Log.logDebug("Client: ping received");
                        sendLine("PONG");
                    }
                    else if (cmd == "PONG")
                    {
                        Log.logDebug("Client: pong received from server");
                    }
                    // Every line is logged at debug level, including commands this loop ignores.
                    Log.logDebug("Client: "+line);
                }

            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.logError(String.Format("Client: {0}", e));
                // Any failure other than cancellation sets DISCONNECTED_ERROR, which the tail
                // keeps.
                State = ConnectionState.DISCONNECTED_ERROR;
                ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(ConnectionState.DISCONNECTED_ERROR));
            }
            // Runs after every exit path, normal or failed, so Connected is always false and the
            // socket is closed once the task ends.
            Connected = false;
            ClientData.ApplicationDataChanged -= OnApplicationDataChanged;
            // Disposing the StreamReader also disposes the network stream beneath it.
            reader?.Dispose();
            client?.Close();
            // DISCONNECTED_LOGIN_REJECTED and DISCONNECTED_ERROR stay as the final state. Any
            // other state, such as CONNECTED after a DISCONNECT command, becomes DISCONNECTED and
            // raises an event.
            if (State != ConnectionState.DISCONNECTED_LOGIN_REJECTED && State != ConnectionState.DISCONNECTED_ERROR)
            {
                State = ConnectionState.DISCONNECTED;
                ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(ConnectionState.DISCONNECTED));
            }
            // Channels of the ended session are disconnected last, and each may wait up to about
            // one second.
            disconnectChannels();
            Log.logInfo("Client: Disconnected");
        }

        /// <summary>
        /// Forwards one Info change as a SET command, with a removed key arriving as a null Value;
        /// it runs on whichever thread changed Info.
        /// </summary>
        void OnApplicationDataChanged(object sender, System.Collections.Generic.KeyValuePair<string,string> data)
        {
            SetClientApplicationDataCommandData cmdData = new SetClientApplicationDataCommandData();
            cmdData.Name = data.Key;
            cmdData.Value = data.Value;
            sendLine("SET" + JsonConvert.SerializeObject(cmdData));
        }

        /// <summary>
        /// stream is null until threadProc opens it. Every caller gets here only after that:
        /// through the Connected checks, from the session task itself, or through the Info handler
        /// subscribed after the stream opened.
        /// </summary>
        private void sendLine(string line)
        {
            line = line + "\n";
            byte[] data = System.Text.Encoding.UTF8.GetBytes(line);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// True from the server's CONNECTED line until threadProc's tail; disconnect() waits on it.
        /// </summary>
        public bool Connected
        {
            get;
            private set;
        }

        /// <summary>
        /// The tail reads this to decide whether a DISCONNECTED event is still due.
        /// </summary>
        public ConnectionState State
        {
            get;
            private set;
        }

        /// <summary>
        /// Called by channels on their own tasks, so these events are raised outside the client's
        /// session task.
        /// </summary>
        internal void fireChannelConnectionHandler(ChannelHandlerEventArgs eventArgs)
        {
            ChannelConnectionHandler?.Invoke(this, eventArgs);
        }

        internal void fireChannelConnectionChanged(ChannelConnectionChangedEventArgs eventArgs)
        {
            ChannelConnectionChanged?.Invoke(this, eventArgs);
        }
    }
}
