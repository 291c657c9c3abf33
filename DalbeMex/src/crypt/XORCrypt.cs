/*
 * XORs bytes with a repeating key, and because XOR undoes itself, the same call both encodes and
 * decodes. The key position carries over between calls, so data split into chunks gives the same
 * result as one call. Decoding needs a fresh instance or a reset.
 */
namespace DalbeMex.crypt
{
    /// <summary>
    /// Simple way of protect bytearray (just only if you need some protection. It is not very secure)
    /// </summary>
    public class XORCrypt
    {

        private byte[] key;
        private int keyPosition;

        public XORCrypt(byte[] key)
        {
            this.key = key;
            this.keyPosition = 0;
        }

        public byte[]  crypt(byte[] data)
        {
            var buffer = new byte[data.Length];

            for (int i=0; i< data.Length; i++)
            {
                // Example: key 0F F0 and data 01 02 03 give 0E F2 0C and leave the position at 1.
                // An empty key throws IndexOutOfRangeException for any non-empty data.
                buffer[i] = (byte)(data[i] ^ key[keyPosition]);

                keyPosition++;
                if (keyPosition >= key.Length)
                {
                    keyPosition = 0;
                }
            }

            return buffer;
        }

        public void reset()
        {
            this.keyPosition = 0;
        }
    }
}
