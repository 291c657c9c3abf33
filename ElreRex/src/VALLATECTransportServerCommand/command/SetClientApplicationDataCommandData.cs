/*
 * The body of SET: one entry of the client's Info; a null Value removes it.
 */
namespace VALLATECTransportServerCommand.command
{
    public class SetClientApplicationDataCommandData
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
