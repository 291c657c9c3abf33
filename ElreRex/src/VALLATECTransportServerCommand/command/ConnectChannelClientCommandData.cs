/*
 * The body of the server's CONNECTCHANNEL: the channel the client is to open, and who asked for it.
 */
namespace VALLATECTransportServerCommand.command
{
    public class ConnectChannelClientCommandData
    {
        public string ChannelID { get; set; }
        public string ChannelName { get; set; }
        public string ControlID { get; set; }
    }
}
