/*
 * The body of the client's DISCOVERY: whether the client asks to be discoverable.
 */
namespace VALLATECTransportServerCommand.command
{
    public class DiscoveryCommandData
    {
        public bool Discovery { get; set; }
    }
}
