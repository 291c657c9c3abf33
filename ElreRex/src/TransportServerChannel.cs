/*
 * Opens one extra TCP connection, to the same server and port as its TransportServerClient, for a
 * single channel that the server announced with CONNECTCHANNEL. connect() starts threadProc on a
 * pool task. threadProc reads the server banner, sends CHANNELID and waits for one status line.
 * The result goes out through this object's ConnectionChanged and, through the client's internal
 * fire methods, through the client's events. On CONNECTED, the client's ChannelConnectionHandler
 * subscribers receive the channel and can use Stream directly. Whatever the outcome, threadProc's
 * tail marks the channel disconnected, closes the socket and removes the channel from the client's
 * ChannelList.
 */
using System;
using System.Net.Sockets;
using System.IO;
using STHLogging;
using VALLATECTransportServerCommand;
using System.Threading;
using System.Threading.Tasks;

namespace ElreRex
{
    public class TransportServerChannel
    {
        public enum ConnectionState { DISCONNECTED, DISCONNECTED_ERROR, REJECTED, CONNECTED };

        public class ConnectionChangedEventArg: EventArgs
        {
            public ConnectionChangedEventArg(ConnectionState state)
            {
                State = state;
            }
            public ConnectionState State { get; private set; }
        }

        public event EventHandler<ConnectionChangedEventArg> ConnectionChanged;

        public string ChannelID { get; private set; }
        public string ChannelName { get; private set; }
        public string ControlID { get; private set; }
        public NetworkStream Stream { get; private set; }

        private TcpClient client;
        private TextReader reader;
        private bool disconnect_tcpclient;
        /// <summary>
        /// Shared by disconnect() and threadProc. Cancelling it completes the read loop's WhenAny
        /// wait, and the loop condition then stops the loop; the source is created once per channel
        /// and never replaced.
        /// </summary>
        public CancellationTokenSource CancelToken { get; private set; } = new CancellationTokenSource();

        /// <summary>
        /// Held weakly, so a channel does not keep its client alive; the TransportServerClient
        /// property returns null once the client has been collected.
        /// </summary>
        private WeakReference<TransportServerClient> transportServerClient;

        public TransportServerClient TransportServerClient {
            get {
                TransportServerClient obj;
                transportServerClient.TryGetTarget(out obj);
                return obj;
            }
        }

        /// <summary>
        /// Only stores the identifiers; no connection is made until connect() is called.
        /// </summary>
        public TransportServerChannel(TransportServerClient client, string channelID, string channelName, string controlID)
        {
            this.transportServerClient = new WeakReference<TransportServerClient>(client);
            ChannelID = channelID;
            ChannelName = channelName;
            ControlID = controlID;
        }

        public void connect()
        {
            // Returns at once; the outcome arrives only through the events.
            Task.Run(() => threadProc());
        }

        public void disconnect()
        {
            Log.logDebug("Channel "+ChannelID+" ("+ChannelName+"): disconnect called");
            // The flag and the token stop the read loop at its next check. Closing the TcpClient
            // lets a read already blocked on the socket return, so threadProc reaches its tail,
            // which sets Connected to false.
            disconnect_tcpclient = true;
            CancelToken.Cancel();
            try
            {
                client?.Close();
            }
            catch { }

            // Polls Connected every 10 ms for about one second. If the tail resets it within 40
            // ms, this returns after about four sleeps; otherwise it logs a timeout and returns
            // while threadProc may still be running.
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (Connected)
            {
                if (stopwatch.ElapsedMilliseconds > 1000)
                {
                    Log.logDebug("Channel " + ChannelID + " (" + ChannelName + "): disconnect timed out");
                    break;
                }
                Thread.Sleep(10);
            }
            stopwatch.Stop();
        }

        public async Task threadProc()
        {
            try
            {
                // A thread's name can be set only once, so only an unnamed pool thread is named;
                // after the first await the method may continue on another thread.
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "TransportServerChannel";
                // The TcpClient constructor connects synchronously; a failure is caught and logged
                // below, and the tail still runs.
                client = new TcpClient(TransportServerClient.Server, TransportServerClient.Port);
                Stream = client.GetStream();
                reader = new LineReader(Stream);

                // The banner is read synchronously and only its prefix is checked.
                var reply = reader.ReadLine();
                if (reply == null || !reply.StartsWith("TRANSPORTSERVER: "))
                {
                    throw new Exception("Unknown server reply on connect: " + reply);
                }
                
                // Stream must already be set here, since sendLine writes to it directly.
                sendLine("CHANNELID: " + ChannelID);

                disconnect_tcpclient = false;
                // The first CONNECTED, CHANNELID NOT FOUND or REJECTED line ends the read loop
                // after it is handled.
                while (!disconnect_tcpclient && !CancelToken.IsCancellationRequested)
                {
                    // LineReader overrides only ReadLine, so this uses TextReader's own
                    // asynchronous wrapper around it. The infinite delay finishes only when
                    // CancelToken is cancelled, so WhenAny returns either the line or the
                    // cancelled delay without throwing; in the second case the loop condition ends
                    // the loop.
                    var readLineTask = reader.ReadLineAsync();
                    var completedTask = await Task.WhenAny(readLineTask, Task.Delay(Timeout.Infinite, CancelToken.Token));
                    if (completedTask == readLineTask)
                    {
                        var line = await readLineTask;

                        // null means disconnect
                        if (line == null)
                        {
                            // The server closed the connection before sending a status line.
                            break;
                        }
                        else if (line == "CONNECTED")
                        {
                            Log.logInfo("Channel " + ChannelID + ": Connected");
                            // Connected is true only while the handlers below run synchronously on
                            // this task. Once they return, the flag ends the loop and the tail
                            // closes the socket, so Stream is usable only for as long as the
                            // handlers run.
                            Connected = true;
                            ConnectionChanged?.Invoke(this, new ConnectionChangedEventArg(ConnectionState.CONNECTED));
                            TransportServerClient.fireChannelConnectionChanged(new TransportServerClient.ChannelConnectionChangedEventArgs(ChannelName, TransportServerClient.ChannelConnectionState.CONNECTED,this));
                            TransportServerClient.fireChannelConnectionHandler(new TransportServerClient.ChannelHandlerEventArgs(this));
                            disconnect_tcpclient = true;
                        }
                        else if (line == "CHANNELID NOT FOUND")
                        {
                            Log.logInfo("Channel " + ChannelID + ": Channel id not found");
                            // Connected is not touched here; the client sees this case as the
                            // ERROR channel state.
                            ConnectionChanged?.Invoke(this, new ConnectionChangedEventArg(ConnectionState.DISCONNECTED_ERROR));
                            TransportServerClient.fireChannelConnectionChanged(new TransportServerClient.ChannelConnectionChangedEventArgs(ChannelName, TransportServerClient.ChannelConnectionState.ERROR,this));
                            disconnect_tcpclient = true;
                        }
                        else if (line == "REJECTED") 
                        {
                            Log.logInfo("Channel " + ChannelID + ": Rejected");
                            ConnectionChanged?.Invoke(this, new ConnectionChangedEventArg(ConnectionState.REJECTED));
                            TransportServerClient.fireChannelConnectionChanged(new TransportServerClient.ChannelConnectionChangedEventArgs(ChannelName, TransportServerClient.ChannelConnectionState.REJECTED,this));
                            disconnect_tcpclient = true;
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception e)
            {
                // Any other failure, such as a bad banner or a failed connect, is only logged
                // here; the client event is raised by the tail.
                Log.logError(string.Format("Channel {0} ({1}): {2}", ChannelID, ChannelName, e));
            }
            // The tail runs after every exit path: resetting Connected ends disconnect()'s wait,
            // and the socket is closed.
            Connected = false;
            if (client!=null)
            {
                try
                {
                    client.Close();
                }
                catch { }
            }

            TransportServerChannel removedChannel;
            // TryRemove does nothing when disconnectChannels already removed this entry.
            TransportServerClient.ChannelList.TryRemove(ChannelID, out removedChannel);
            Log.logInfo("Channel " + ChannelID + " (" + ChannelName + "): Disconnected");
            // Every run ends with a DISCONNECTED channel state, also after CONNECTED, REJECTED or
            // ERROR was reported.
            TransportServerClient.fireChannelConnectionChanged(new TransportServerClient.ChannelConnectionChangedEventArgs(ChannelName, TransportServerClient.ChannelConnectionState.DISCONNECTED,this));
        }

        /// <summary>
        /// Stream is null until threadProc has opened the connection, so this can only write after
        /// that point; the write is synchronous.
        /// </summary>
        public void sendLine(string line)
        {
            line += "\n";
            byte[] data = System.Text.Encoding.UTF8.GetBytes(line);
            Stream.Write(data, 0, data.Length);
        }

        public bool Connected
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the protocol lines byte by byte, so the bytes the server sends right behind the
        /// CONNECTED line stay in Stream for the handlers.
        /// </summary>
        private class LineReader : TextReader
        {
            private readonly Stream stream;

            public LineReader(Stream stream)
            {
                this.stream = stream;
            }

            public override string ReadLine()
            {
                var bytes = new System.Collections.Generic.List<byte>();
                int b;
                // Reads until a newline or the end of the stream. If the stream ends after some
                // bytes, those bytes are still returned as the last line.
                while ((b = stream.ReadByte()) >= 0 && b != '\n')
                {
                    bytes.Add((byte)b);
                }
                // Returns null only when the stream ended with nothing read, which is TextReader's
                // end-of-input convention.
                if (b < 0 && bytes.Count == 0) return null;
                // Decoding the whole byte list at once keeps multi-byte UTF-8 characters intact. A
                // trailing carriage return is trimmed, so CONNECTED followed by CR LF reads as
                // CONNECTED.
                return System.Text.Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
            }
        }
    }
}
