using System;
using System.Linq;
using System.Text;

namespace Quaravel.Tools
{
    /// <summary>
    /// This class manages the packages used by Quaravel.
    /// It is responsible for packing and unpacking the messages sent between server / client
    /// </summary>
	public class Package
	{
        /// <summary>
        /// Types of packages
        /// </summary>
            public enum Type
            {
                UNKNOWN = 0,
                MESSAGE = 1,
                BINARY = 2,
            };

        protected Byte[] data = null;
        protected Encryption crypt = null;
        protected Type type = Type.UNKNOWN;
        protected int length = 0;

        /// <summary>
        /// Reads a package from a data buffer
        /// </summary>
        /// <param name="enc">Encryption</param>
        /// <param name="data">Data</param>
        /// <param name="len">Data Length</param>
        /// <param name="offset">Data Offset Position, advanced past the package when read</param>
        /// <returns>Package or null if no complete package was available</returns>
        public static Package read(Encryption enc, byte[] data, int len, ref int offset)
        {
            Package p = new Package(enc);
            int consumed = p.setFrame(data, len, offset);
            if (consumed < 0) return null;
            offset = offset + consumed;
            return p;
        }

        /// <summary>
        /// Creates a message protocol
        /// </summary>
        /// <param name="enc">Encryption settings</param>
        /// <param name="msg">Message</param>
        public Package(Encryption enc, string msg)
        {
            if (msg == null) throw new Exception("data cannot be null!");
            if (msg.Length == 0) throw new Exception("message cannot be empty!");
            crypt = enc;
            type = Type.MESSAGE;
            setMessage(msg);
        }

        /// <summary>
        /// Creates a binary data protocol
        /// </summary>
        /// <param name="enc">Encryption</param>
        /// <param name="binary">Binary data</param>
        /// <param name="t">Type</param>
        public Package(Encryption enc, byte[] binary, Type t)
        {
            if (binary == null) throw new Exception("data cannot be null!");
            crypt = enc;
            type = t;
            setData(binary,binary.Length);
        }

        /// <summary>
        /// Creates a binary data protocol
        /// </summary>
        /// <param name="enc">Encryption</param>
        /// <param name="binary">Binary data</param>
        /// <param name="length">Length of data</param>
        /// <param name="t">Type</param>
        public Package(Encryption enc, byte[] binary, int length, Type t)
        {
            if (binary == null) throw new Exception("data cannot be null!");
            if (length == 0) throw new Exception("length cannot be zero!");
            crypt = enc;
            type = t;
            setData(binary,length);
        }

        /// <summary>
        /// Creates an empty protocol
        /// </summary>
        /// <param name="enc">Encryption</param>
        public Package(Encryption enc)
        {
            crypt = enc;
        }

        /// <summary>
        /// Sets the packages encryption
        /// </summary>
        /// <param name="enc">Encryption</param>
        public void setEncryption(Encryption enc)
        {
            crypt = enc;
        }

        /// <summary>
        /// Gets the packages encryption
        /// </summary>
        public Encryption getEncryption()
        {
            return crypt;
        }

        /// <summary>
        /// Decodes the data into a protocol
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="len">Data Length</param>
        /// <returns>Data Offset Position</returns>
        public int setFrame(byte[] data, int len)
        {
            return setFrame(data, len,0);
        }

        /// <summary>
        /// Decodes the data into a protocol
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="len">Data Length</param>
        /// <param name="offset">Data Offset Position</param>
        /// <returns>Update Data Offset</returns>
        public int setFrame(byte[] data, int len, int offset)
        {
            if (data == null) throw new Exception("data cannot be null!");
            if (len - offset <= 3) return -1;
            type = (Type)data[offset];
            length = BitConverter.ToUInt16(data, offset + 1);

            //Incomplete frame
            if (offset + length + 3 > len) return -2;

            //Allocate the data buffer
            Byte [] d = new Byte[length];

            //Shift the frame's data
            Array.Copy(data, offset + 3, d, 0, length);

            //Decrypt
            if (crypt != null) this.data = crypt.decode(d);
            else this.data = d;

            //Calculate the amount of frame data consumed
            int consumed = length + 3;

            length = this.data.Length;

            //All finished here
            return consumed;
        }

        /// <summary>
        /// Gets the protocol as a serialized byte array
        /// </summary>
        public Byte[] getFrame()
        {
            if (data == null) throw new Exception("data cannot be null!");

            //Encrypt
            Byte[] d = null;
            if (crypt != null) d = crypt.encode(data);
            else d = data;

            Byte[] frame = new Byte[d.Length + 3];
            //Copy the payload
            Array.Copy(d, 0, frame, 3, d.Length);

            //Write the type
            frame[0] = (byte)type;

            //Write the length as a 16bit word
            Byte[] len = BitConverter.GetBytes((short)d.Length);
            frame[1] = len[0];
            frame[2] = len[1];

            return frame;
        }

        /// <summary>
        /// Sets the message string
        /// </summary>
        /// <param name="msg">Message</param>
        public void setMessage(string msg)
        {
            Byte[] bytes = Encoding.UTF8.GetBytes(msg);
            setData(bytes,bytes.Length);
        }
        
        /// <summary>
        /// Gets the message string
        /// </summary>
        public string getMessage()
        {
            string m = Encoding.UTF8.GetString(getData());
            for (int i = 0; i < m.Length; i++)
            {
                char c = m[i];
                if (c == 0 || c == '\r' || c == '\n')
                {
                    return m.Substring(0, i);
                }
                else if (c < 32 || c > 127)
                {
                    return null;
                }
            }
            return m;
        }

        /// <summary>
        /// Sets the data in the package
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="length">Length of data</param>
        public void setData(Byte[] data,int length)
        {
            this.data = new Byte[length];
            Array.Copy(data, this.data, length);
            this.length = length;
        }

        /// <summary>
        /// Gets the data in the package
        /// </summary>
        public Byte[] getData()
        {
            return data;
        }

        /// <summary>
        /// Gets the length of the data
        /// </summary>
        public int getLength()
        {
            return length;
        }

        /// <summary>
        /// Sets hint to data length
        /// </summary>
        /// <param name="length">Length</param>
        public void setLength(int length)
        {
            this.length = length;
        }
        
        /// <summary>
        /// Gets the protocol type
        /// </summary>
        public Type getType()
        {
            return type;
        }

        /// <summary>
        /// Sets the protocol type
        /// </summary>
        /// <param name="t">Type</param>
        public void setType(Type t)
        {
            this.type = t;
        }
	}
}
