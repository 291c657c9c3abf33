/*
 * Contract for a named, sized block converted to and from bytes and objects.
 */
using BrameLix.message;

namespace BrameLix.data
{
    public interface IDataSerialize
    {
        string getName();
        int getSize();
        void fromObject(object obj);
        void fromBuffer(byte[] buffer, int position);
        byte[] getBuffer();
        void setDefaultValues();
    }
}
