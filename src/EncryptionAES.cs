/*
 * Implements Encryption on top of native AES contexts from libsvclient. The constructor creates
 * two contexts, one keyed for encryption and one for decryption, both from the same random 16-byte
 * key; setKey re-keys both and the finalizer destroys both. encode sizes the output for padding
 * before the native call, and decode trims its output to the length the native call reports.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Quaravel.Tools
{
    /// <summary>
    /// The Advanced Encryption Standard (AES) encrypts data using a Rijndael Cipher
    /// </summary>
	public class EncryptionAES : Encryption
	{
        //Imports from the library
        [DllImport("libsvclient")]
        public static extern long crypt_aes_create(int keylength, int blocklength);

        [DllImport("libsvclient")]
        public static extern void crypt_aes_destroy(long handle);

        [DllImport("libsvclient")]
        public static extern void crypt_aes_setEncryptKey(long handle, Byte[] key);

        [DllImport("libsvclient")]
        public static extern void crypt_aes_setDecryptKey(long handle, Byte[] key);

        [DllImport("libsvclient")]
        public static extern int crypt_aes_encrypt(long handle, Byte[] datain, Byte[] dataout, int length);

        [DllImport("libsvclient")]
        public static extern int crypt_aes_decrypt(long handle, Byte[] datain, Byte[] dataout, int length);

        //Keylength / Blocklength
        private const int keylength = 128;
        private const int blocklength = 128;

        /// <summary>
        /// Opaque handles returned by crypt_aes_create; each is passed back on every later native
        /// call for its direction.
        /// </summary>
        private long handle_encode;

        private long handle_decode;

        /// <summary>
        /// Field initializers run before the constructor body, so this key already exists when both
        /// contexts are keyed.
        /// </summary>
        private Byte[] key = Crypt.randomKey(16);

        /// <summary>
        /// Creates an AES Encryption Class
        /// </summary>
        public EncryptionAES()
        {
            handle_encode = crypt_aes_create(keylength, blocklength);
            handle_decode = crypt_aes_create(keylength, blocklength);
            crypt_aes_setEncryptKey(handle_encode, key);
            crypt_aes_setDecryptKey(handle_decode, key);
        }

        /// <summary>
        /// Destroys an AES Encryption Class
        /// </summary>
        ~EncryptionAES()
        {
            crypt_aes_destroy(handle_encode);
            crypt_aes_destroy(handle_decode);
        }

        /// <summary>
        /// Gets the key
        /// </summary>
        public override string getKey()
        {
            return Crypt.keyToHex(key);
        }

        /// <summary>
        /// Sets key
        /// </summary>
        /// <param name="key">Hexadecimal key</param>
        public override void setKey(string key)
        {
            this.key = Crypt.keyFromHex(key);
            // keyFromHex yields hex.Length / 2 bytes, with unparsable digit pairs becoming zero,
            // so only a 32-character hex string reaches the native contexts; any other length
            // leaves them on their previous key.
            if (this.key.Length == 16)
            {
                crypt_aes_setDecryptKey(handle_decode, this.key);
                crypt_aes_setEncryptKey(handle_encode, this.key);
            }
        }

        /// <summary>
        /// Encodes data
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Encoded data</returns>
        public override byte[] encode(byte[] data)
        {
            int outlength = data.Length;
            // Rounds up to the next multiple of 16 and always adds at least one byte: 20 bytes
            // gives 20 % 16 = 4, padding 12, output 32; 32 bytes gives padding 16, output 48.
            int padding = (16 - outlength % 16);
            if (padding == 0) padding = 16;
            outlength += padding;
            Byte[] dataout = new Byte[outlength];
            crypt_aes_encrypt(handle_encode, data, dataout, data.Length);
            return dataout;
        }

        /// <summary>
        /// Decodes data
        /// </summary>
        /// <param name="data">Encoded data</param>
        /// <returns>Data</returns>
        public override byte[] decode(byte[] data)
        {
            Byte[] dataout = new Byte[data.Length];
            // The output buffer matches the input size; len is the count the native call reports,
            // and a result that is not positive yields an empty array instead of null.
            int len = crypt_aes_decrypt(handle_decode, data, dataout, data.Length);
            if (len > 0)
            {
                Array.Resize<byte>(ref dataout, len);
                return dataout;
            }
            else
            {
                return new byte[0];
            }
        }
	}
}
