using System;
using System.Windows;
using DalbeMex.settings;
using ElreRex;
using Fernwartung_Client.util;

namespace Fernwartung_Client.gui
{
    /// <summary>
    /// The program's window: it logs the client in at the transport server of the settings Server,
    /// Port and Password, shows the client's ID and its connection state, and serves each channel
    /// named filetransfer with a FileTransfer. Closing it ends the program.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly TransportServerClient client;

        public MainWindow()
        {
            InitializeComponent();

            client = new TransportServerClient(RegistryStore.get("Server", "localhost"), RegistryStore.get("Port", 7070));
            client.ClientData.Password = RegistryStore.get("Password", "");
            client.ConnectionChanged += OnConnectionChanged;
            client.ChannelConnectionHandler += OnChannelConnection;
            ClientRunningCheck.Client = client;

            clientID.Text = client.ClientData.ID;
            connectionState.Text = client.State.ToString();
            Closed += (sender, e) => ExitProgram = true;

            Show();
            client.connect();
        }

        public bool ExitProgram { get; private set; }

        public void dispose()
        {
            client.disconnect();
        }

        private void OnConnectionChanged(object sender, TransportServerClient.ConnectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => connectionState.Text = e.State.ToString()));
        }

        /// <summary>
        /// Runs on the channel's thread, which closes the channel when the handler returns, so
        /// the file transfer is served here until the channel ends.
        /// </summary>
        private void OnChannelConnection(object sender, TransportServerClient.ChannelHandlerEventArgs e)
        {
            if (e.Channel.ChannelName == "filetransfer")
            {
                e.Handled = true;
                new FileTransfer().handleFileTransfer(e.Channel).Wait();
            }
        }
    }
}
