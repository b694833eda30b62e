using System;
using System.Linq;
using System.Text;
using System.IO;

using System.Security;
using System.Security.Cryptography;

namespace Quaravel.Tools
{
    /// <summary>
    /// Triple-DES encrypts data using Triple-DES
    /// </summary>
	public class EncryptionDES : Encryption
	{
        private string key = Crypt.nonce(32);
        private TripleDESCryptoServiceProvider crypt = new TripleDESCryptoServiceProvider();
        private ICryptoTransform transform_encrypt = null;
        private ICryptoTransform transform_decrypt = null;
        
        /// <summary>
        /// Creates a Triple-DES Encryption Class
        /// </summary>
        public EncryptionDES()
        {
            setKey(key);
        }

        /// <summary>
        /// Gets the key
        /// </summary>
        public override string getKey()
        {
            return key;
        }
        
        /// <summary>
        /// Sets key
        /// </summary>
        /// <param name="key">Key passphrase</param>
        public override void setKey(string key)
        {
            byte[] salt = { 
                0x00, 0x00, 0x00, 0x00, 
                0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00 };
            
            Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, salt);
            crypt.Key = derive.GetBytes(16);
            crypt.IV = derive.GetBytes(8);
            this.key = key;

            //Transforms made with the old key are made anew
            transform_encrypt = null;
            transform_decrypt = null;
        }

        /// <summary>
        /// Encodes data
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Encoded data</returns>
        public override byte[] encode(byte[] data)
        {
            //Create a new memory stream
            MemoryStream mem = new MemoryStream();

            //Create an encoder if one does not exist or cannot be reused
            if (transform_encrypt == null || !transform_encrypt.CanReuseTransform)
            {
                transform_encrypt = crypt.CreateEncryptor();
            }

            //Create crypto encryption stream
            CryptoStream stream = new CryptoStream(mem, transform_encrypt, CryptoStreamMode.Write);

            //Write the data
            stream.Write(data, 0, data.Length);

            //Flush the data
            stream.FlushFinalBlock();

            //Copy data out
            byte[] ret = mem.ToArray();

            //Release resources
            stream.Close();
            mem.Close();

            if (!transform_encrypt.CanReuseTransform)
            {
                transform_encrypt.Dispose();
                transform_encrypt = null;
            }

            //All done!
            return ret;
        }

        /// <summary>
        /// Decodes data
        /// </summary>
        /// <param name="data">Encoded data</param>
        /// <returns>Data</returns>
        public override byte[] decode(byte[] data)
        {
            //Create a new memory stream
            MemoryStream mem = new MemoryStream(data);

            //Create a decoder if one does not exist or cannot be reused
            if (transform_decrypt == null || !transform_decrypt.CanReuseTransform)
            {
                transform_decrypt = crypt.CreateDecryptor();
            }

            //Allocate room for the decrypted data, it will be smaller or equal to the encrypted data size
            Byte[] ret = new Byte[data.Length];

            //Create a crypto read stream
            CryptoStream stream = new CryptoStream(mem, transform_decrypt, CryptoStreamMode.Read);

            //Retrieve the decrypted data up to the end of the stream
            int count = stream.ReadAtLeast(ret, ret.Length, false);
            Array.Resize(ref ret, count);

            //Release resources
            stream.Close();
            mem.Close();

            if (!transform_decrypt.CanReuseTransform)
            {
                transform_decrypt.Dispose();
                transform_decrypt = null;
            }

            //All done!
            return ret;
        }
	}
}
