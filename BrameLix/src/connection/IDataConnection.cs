/*
 * Adds message exchange on top of the byte link: messages are sent by ID with an optional payload,
 * read back, and counted in bytes.
 */
using BrameLix.connection.provider;
using BrameLix.message;

namespace BrameLix.connection
{
    public interface IDataConnection : IConnection
    {
        Message sendMessageAndReceive(byte messageID, byte[] data = null, bool retry = true);
        bool sendMessage(byte messageID, byte[] data = null);
        Message readMessage(bool retry = true);

        bool SingleWire { get; set; }
        int BytesSend { get; }
        int BytesReceived { get; }
    }

}
