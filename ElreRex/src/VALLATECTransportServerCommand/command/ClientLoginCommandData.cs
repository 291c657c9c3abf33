/*
 * The body of LOGIN: who the client is and what it runs on.
 */
using System.Collections.Generic;

namespace VALLATECTransportServerCommand.command
{
    public class ClientLoginCommandData
    {
        public string ID { get; set; }
        public string Application { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string HostName { get; set; }
        public string UserName { get; set; }
        public string OSType { get; set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public Dictionary<string, string> Info { get; set; } = new Dictionary<string, string>();
    }
}
