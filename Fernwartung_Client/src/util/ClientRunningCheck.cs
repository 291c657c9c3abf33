using System.Threading;
using ElreRex;
using State = ElreRex.TransportServerClient.ConnectionState;

namespace Fernwartung_Client.util
{
    /// <summary>
    /// Keeps the program's client logged in: every few seconds, in the background, a client that
    /// has dropped (DISCONNECTED or DISCONNECTED_ERROR, not a rejected login) is connected again.
    /// MainWindow hands the client in.
    /// </summary>
    public class ClientRunningCheck
    {
        private const int INTERVAL_MS = 5000;

        private static Timer timer;

        public static TransportServerClient Client { get; set; }

        public static void start()
        {
            timer = new Timer(state =>
            {
                var client = Client;
                if (client != null && (client.State == State.DISCONNECTED || client.State == State.DISCONNECTED_ERROR))
                {
                    client.connect();
                }
            }, null, INTERVAL_MS, INTERVAL_MS);
        }
    }
}
