/*
 * Splits a line of the transport-server protocol into its command word and argument.
 */
namespace VALLATECTransportServerCommand
{
    public class CommunicationUtil
    {
        /// <summary>
        /// "LOGIN{...}" gives LOGIN and the JSON body, "CLIENTID: abc" gives CLIENTID and abc, and a
        /// line with neither, such as "LOGIN REJECTED", is the command with an empty argument.
        /// Whichever of '{' and ':' comes first decides, so a colon inside a JSON body is kept.
        /// </summary>
        public static void splitCommand(string line, ref string cmd, ref string arg)
        {
            int brace = line.IndexOf('{');
            int colon = line.IndexOf(':');
            if (brace >= 0 && (colon < 0 || brace < colon))
            {
                cmd = line.Substring(0, brace).Trim();
                arg = line.Substring(brace);
            }
            else if (colon >= 0)
            {
                cmd = line.Substring(0, colon).Trim();
                arg = line.Substring(colon + 1).Trim();
            }
            else
            {
                cmd = line.Trim();
                arg = "";
            }
        }
    }
}
