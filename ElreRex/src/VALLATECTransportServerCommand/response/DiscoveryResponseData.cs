/*
 * The body of the server's DISCOVERY: whether the client is discoverable now.
 */
namespace VALLATECTransportServerCommand.response
{
    public class DiscoveryResponseData
    {
        public bool Discovery { get; set; }
    }
}
