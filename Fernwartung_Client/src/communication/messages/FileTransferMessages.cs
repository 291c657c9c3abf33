/*
 * Defines fixed-size binary messages for file transfer, each able to be built from a byte array,
 * copied from another instance, written back to bytes and compared field by field. Six of the
 * classes carry no fields and have SIZE 0, so their byte form is empty. The other two share a
 * 42-byte layout: a 33-character ASCII ID, an 8-byte offset and a 1-byte finished flag, converted
 * through NumberConvert. The byte[] constructors demand an array of exactly SIZE bytes, while
 * fromBuffer accepts any buffer with at least SIZE bytes from the given position. Output from
 * getBuffer can therefore be fed back into the byte[] constructor of the same class.
 */
using BrameLix;
using BrameLix.convert;
using System;
using System.Collections.Generic;
using System.Resources;

namespace Fernwartung_Client.communication.messages
{
    /// <summary>
    /// Message with no payload, declaring the byte code 150 for a drive information request.
    /// </summary>
    public class FileTransferDriveMessage
    {
        /// <summary>
        /// A size of zero means the byte[] constructor accepts only an empty array and getBuffer
        /// yields an empty one.
        /// </summary>
        public const int SIZE = 0;
        public const byte GET_DRIVE_INFO = 150;
        
        public FileTransferDriveMessage()
        {

        }

        /// <summary>
        /// Requires the array length to equal getSize() exactly, so with SIZE 0 any non-empty array
        /// throws before fromBuffer runs.
        /// </summary>
        public FileTransferDriveMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            // Parsing always starts at index 0 here, so the exact-length check above already
            // covers the range check inside fromBuffer.
            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Copying goes through fromObject, which copies nothing for this payload-less message.
        /// </summary>
        public FileTransferDriveMessage(FileTransferDriveMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferDriveMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        /// <summary>
        /// Rejects any object that is not a FileTransferDriveMessage with an exception; the cast
        /// then selects the typed overload below.
        /// </summary>
        public void fromObject(Object obj)
        {
            if (!(obj is FileTransferDriveMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferDriveMessage)obj);
        }

        public void fromObject(FileTransferDriveMessage obj)
        {
            
        }

        /// <summary>
        /// The range check is position + size &gt; length; with size 0, position 5 on a 5-byte
        /// buffer passes, while position 6 throws.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            //empty message
        }

        /// <summary>
        /// Returns a zero-length array, which matches SIZE and is accepted by the byte[]
        /// constructor.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> resultbuffer = new List<byte>();
            //empty message
            return resultbuffer.ToArray();
        }

        /// <summary>
        /// Objects of any other type compare unequal; matching types go to the typed overload.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is FileTransferDriveMessage)
            {
                return Equals((FileTransferDriveMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// With no fields to compare, any two instances are equal.
        /// </summary>
        public bool Equals(FileTransferDriveMessage obj)
        {
            //empty message
            return true;
        }

        /// <summary>
        /// This message offers no defaults, so every call throws.
        /// </summary>
        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }
    }

    /// <summary>
    /// Payload-less message declaring the byte code 151, built with the same empty layout as the
    /// drive message above.
    /// </summary>
    public class FileTransferStructureMessage
    {
        public const int SIZE = 0;
        public const byte GET_DIRECTORY_STRUCTURE = 151;
        
        public FileTransferStructureMessage()
        {

        }

        public FileTransferStructureMessage(byte[] buffer)
        {
            // Only a zero-length array passes, since SIZE is 0.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public FileTransferStructureMessage(FileTransferStructureMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferStructureMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        public void fromObject(Object obj)
        {
            // A wrong runtime type throws rather than returning quietly.
            if (!(obj is FileTransferStructureMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferStructureMessage)obj);
        }

        public void fromObject(FileTransferStructureMessage obj)
        {
            
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Any position up to buffer.Length passes the check because nothing is read.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            //empty message
        }

        public byte[] getBuffer()
        {
            // The empty result keeps getBuffer and SIZE in agreement.
            List<byte> resultbuffer = new List<byte>();
            //empty message
            return resultbuffer.ToArray();
        }

        public override bool Equals(Object obj)
        {
            if (obj is FileTransferStructureMessage)
            {
                return Equals((FileTransferStructureMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// No fields exist, so this always reports equality.
        /// </summary>
        public bool Equals(FileTransferStructureMessage obj)
        {
            //empty message
            return true;
        }

        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }
    }

    /// <summary>
    /// Payload-less message declaring the byte code 152.
    /// </summary>
    public class FileTransferContentMessage
    {
        public const int SIZE = 0;
        public const byte GET_DIRECTORY_CONTENT = 152;
        
        public FileTransferContentMessage()
        {

        }

        public FileTransferContentMessage(byte[] buffer)
        {
            // The exact-length rule means only an empty array is accepted.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public FileTransferContentMessage(FileTransferContentMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferContentMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        public void fromObject(Object obj)
        {
            // A non-matching type throws before the typed overload is reached.
            if (!(obj is FileTransferContentMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferContentMessage)obj);
        }

        public void fromObject(FileTransferContentMessage obj)
        {
            
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                // The check only guards position, since no bytes are consumed afterwards.
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            //empty message
        }

        public byte[] getBuffer()
        {
            List<byte> resultbuffer = new List<byte>();
            //empty message
            return resultbuffer.ToArray();
        }

        public override bool Equals(Object obj)
        {
            if (obj is FileTransferContentMessage)
            {
                return Equals((FileTransferContentMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// No fields exist, so any two instances compare equal.
        /// </summary>
        public bool Equals(FileTransferContentMessage obj)
        {
            //empty message
            return true;
        }

        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }
    }

    /// <summary>
    /// One payload-less message type declares three byte codes, 153, 154 and 155, all sharing the
    /// same empty body.
    /// </summary>
    public class FileTransferMessage
    {
        public const int SIZE = 0;
        public const byte CREATE_FOLDER = 153;
        public const byte DELETE_FILE_OR_FOLDER = 154;
        public const byte RENAME_FILE_OR_FOLDER = 155;
        
        public FileTransferMessage()
        {

        }

        public FileTransferMessage(byte[] buffer)
        {
            // With SIZE 0 the array must be empty.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public FileTransferMessage(FileTransferMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        public void fromObject(Object obj)
        {
            if (!(obj is FileTransferMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferMessage)obj);
        }

        public void fromObject(FileTransferMessage obj)
        {
            
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Nothing is read, so only position beyond the buffer end triggers the exception.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            //empty message
        }

        public byte[] getBuffer()
        {
            List<byte> resultbuffer = new List<byte>();
            //empty message
            return resultbuffer.ToArray();
        }

        public override bool Equals(Object obj)
        {
            if (obj is FileTransferMessage)
            {
                return Equals((FileTransferMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// Equality holds for any two instances because there is nothing to compare.
        /// </summary>
        public bool Equals(FileTransferMessage obj)
        {
            //empty message
            return true;
        }

        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }
    }

    /// <summary>
    /// Payload-less message declaring the byte code 160; the response class below declares the same
    /// code with a 42-byte body.
    /// </summary>
    public class FileTransferDownloadMessage
    {
        public const int SIZE = 0;
        public const byte GET_FILE = 160;
        
        public FileTransferDownloadMessage()
        {

        }

        public FileTransferDownloadMessage(byte[] buffer)
        {
            // Only an empty array is accepted here, unlike the 42 bytes demanded by the response
            // class.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public FileTransferDownloadMessage(FileTransferDownloadMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferDownloadMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        public void fromObject(Object obj)
        {
            if (!(obj is FileTransferDownloadMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferDownloadMessage)obj);
        }

        public void fromObject(FileTransferDownloadMessage obj)
        {
            
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // The range check passes for any position up to buffer.Length.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            //empty message
        }

        public byte[] getBuffer()
        {
            List<byte> resultbuffer = new List<byte>();
            //empty message
            return resultbuffer.ToArray();
        }

        public override bool Equals(Object obj)
        {
            if (obj is FileTransferDownloadMessage)
            {
                return Equals((FileTransferDownloadMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// No fields, so every comparison between two instances returns true.
        /// </summary>
        public bool Equals(FileTransferDownloadMessage obj)
        {
            //empty message
            return true;
        }

        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }
    }

    /// <summary>
    /// Message with a 42-byte body holding an ID, an offset and a finished value, declaring the
    /// same code 160 as the payload-less message above.
    /// </summary>
    public class FileTransferDownloadResponseMessage
    {
        /// <summary>
        /// 42 is the sum of the three slots written by getBuffer: 33 bytes of ID, 8 bytes of offset
        /// and 1 byte of finished.
        /// </summary>
        public const int SIZE = 42;
        public const byte GET_FILE = 160;
        
        /// <summary>
        /// Starts empty and, through the ID setter, never holds more than 33 characters.
        /// </summary>
        private string _ID = "";
        public long offset = 0;
        /// <summary>
        /// Held as a 32-bit field but read and written through a single-byte slot in the buffer
        /// layout.
        /// </summary>
        public Int32 finished = 0;

        public FileTransferDownloadResponseMessage()
        {

        }

        public FileTransferDownloadResponseMessage(byte[] buffer)
        {
            // The array must be exactly 42 bytes; a 41- or 43-byte array throws before any
            // parsing.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public FileTransferDownloadResponseMessage(FileTransferDownloadResponseMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferDownloadResponseMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        public void fromObject(Object obj)
        {
            if (!(obj is FileTransferDownloadResponseMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferDownloadResponseMessage)obj);
        }

        /// <summary>
        /// ID is copied through its setter so the 33-character limit still applies; offset and
        /// finished are copied directly.
        /// </summary>
        public void fromObject(FileTransferDownloadResponseMessage obj)
        {
            ID = obj.ID; 
            offset = obj.offset;
            finished = obj.finished;
        }

        /// <summary>
        /// Reads the three fields in fixed order from position; for position 10 in a 60-byte
        /// buffer, ID comes from bytes 10 to 42, offset from 43 to 50, finished from 51, and the
        /// check passes because 10 + 42 = 52 does not exceed 60.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            // The ID is assigned through the setter, which truncates anything longer than 33
            // characters.
            ID = NumberConvert.getStringASCII(buffer, position, 33);
            position += 33;
            offset = NumberConvert.getInt64(buffer, position);
            position += 8;
            finished = NumberConvert.getInt8(buffer, position);
            // This step changes only the method's local copy of position, so callers parsing
            // several messages must advance their own position by getSize().
            position += 1;
        }

        /// <summary>
        /// Writes the fields in the same order and widths that fromBuffer reads, so changing either
        /// method alone breaks the round trip.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> resultbuffer = new List<byte>();
            resultbuffer.AddRange(NumberConvert.toBufferStringASCII(ID, 33));
            resultbuffer.AddRange(NumberConvert.toBufferInt64(offset));
            resultbuffer.AddRange(NumberConvert.toBufferInt8(finished));
            return resultbuffer.ToArray();
        }

        public override bool Equals(Object obj)
        {
            if (obj is FileTransferDownloadResponseMessage)
            {
                return Equals((FileTransferDownloadResponseMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// Equality requires all three fields to match, with the ID compared by string.Equals,
        /// which is ordinal and case-sensitive.
        /// </summary>
        public bool Equals(FileTransferDownloadResponseMessage obj)
        {
            if(ID.Equals(obj.ID) && offset.Equals(obj.offset) && finished.Equals(obj.finished))
            {
                return true;
            }
            return false;
        }

        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }

        /// <summary>
        /// The setter keeps only the first 33 characters, so a 40-character value is stored as its
        /// first 33 and two IDs differing only after that point compare equal.
        /// </summary>
        public string ID
        {
            get { return _ID; }
            set { if (value.Length > 33) { _ID = value.Substring(0, 33); } else { _ID = value; } }
        }
    }

    /// <summary>
    /// Upload message with the same 42-byte layout as the download response, declaring the codes
    /// 161 and 162.
    /// </summary>
    public class FileTransferUploadMessage
    {
        public const int SIZE = 42;
        public const byte PUT_FILE_INIT = 161;
        public const byte PUT_FILE = 162;
        
        private string _ID = "";
        public long offset = 0;
        public Int32 finished = 0;

        public FileTransferUploadMessage()
        {

        }

        public FileTransferUploadMessage(byte[] buffer)
        {
            // The array must be exactly 42 bytes long.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public FileTransferUploadMessage(FileTransferUploadMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferUploadMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        public void fromObject(Object obj)
        {
            if (!(obj is FileTransferUploadMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferUploadMessage)obj);
        }

        /// <summary>
        /// ID goes through the setter so the 33-character cap holds for copies too.
        /// </summary>
        public void fromObject(FileTransferUploadMessage obj)
        {
            ID = obj.ID;
            offset = obj.offset;
            finished = obj.finished;
        }

        /// <summary>
        /// Parses ID, offset and finished in that order, using the same offsets as the download
        /// response.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            ID = NumberConvert.getStringASCII(buffer, position, 33);
            position += 33;
            offset = NumberConvert.getInt64(buffer, position);
            position += 8;
            finished = NumberConvert.getInt8(buffer, position);
            // Only the local position changes; callers must advance their own index by getSize().
            position += 1;
        }

        /// <summary>
        /// The field order here must mirror fromBuffer so a buffer from this method parses back to
        /// equal values.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> resultbuffer = new List<byte>();
            resultbuffer.AddRange(NumberConvert.toBufferStringASCII(ID, 33));
            resultbuffer.AddRange(NumberConvert.toBufferInt64(offset));
            resultbuffer.AddRange(NumberConvert.toBufferInt8(finished));
            return resultbuffer.ToArray();
        }

        public override bool Equals(Object obj)
        {
            if (obj is FileTransferUploadMessage)
            {
                return Equals((FileTransferUploadMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// All three fields must match, with case-sensitive ordinal comparison for the ID.
        /// </summary>
        public bool Equals(FileTransferUploadMessage obj)
        {
            if (ID.Equals(obj.ID) && offset.Equals(obj.offset) && finished.Equals(obj.finished))
            {
                return true;
            }
            return false;
        }

        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }

        /// <summary>
        /// Values longer than 33 characters are cut to their first 33 so they fit the fixed ID
        /// slot.
        /// </summary>
        public string ID
        {
            get { return _ID; }
            set { if (value.Length > 33) { _ID = value.Substring(0, 33); } else { _ID = value; } }
        }
    }

    /// <summary>
    /// Payload-less response declaring the codes 161 and 162, with an empty byte form.
    /// </summary>
    public class FileTransferUploadResponseMessage
    {
        public const int SIZE = 0;
        public const byte PUT_FILE_INIT = 161;
        public const byte PUT_FILE = 162;
        
        public FileTransferUploadResponseMessage()
        {

        }

        public FileTransferUploadResponseMessage(byte[] buffer)
        {
            // Only a zero-length array passes the exact-size check.
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }
            fromBuffer(buffer, 0);
        }

        public FileTransferUploadResponseMessage(FileTransferUploadResponseMessage obj)
        {
            fromObject(obj);
        }

        public string getName()
        {
            return "FileTransferUploadResponseMessage";
        }

        public int getSize()
        {
            return SIZE;
        }

        public void fromObject(Object obj)
        {
            if (!(obj is FileTransferUploadResponseMessage))
            {
                throw new Exception("Wrong class type");
            }
            fromObject((FileTransferUploadResponseMessage)obj);
        }

        public void fromObject(FileTransferUploadResponseMessage obj)
        {
            
        }

        public void fromBuffer(byte[] buffer, int position)
        {
            // Nothing is read, so the check only guards the position.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }
            //empty message
        }

        public byte[] getBuffer()
        {
            List<byte> resultbuffer = new List<byte>();
            //empty message
            return resultbuffer.ToArray();
        }

        public override bool Equals(Object obj)
        {
            if (obj is FileTransferUploadResponseMessage)
            {
                return Equals((FileTransferUploadResponseMessage)obj);
            }
            return false;
        }

        /// <summary>
        /// No fields, so any two instances compare equal.
        /// </summary>
        public bool Equals(FileTransferUploadResponseMessage obj)
        {
            //empty message
            return true;
        }

        /// <summary>
        /// Like every class here, this message has no defaults and throws when asked for them.
        /// </summary>
        public void setDefaultValues()
        {
            throw new Exception("No default values available for this message");
        }
    }
}
