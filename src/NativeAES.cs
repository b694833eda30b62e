/*
 * Wraps a pair of native AES contexts from libsvserver, one for encryption and one for decryption,
 * both keyed from the same random 16-byte key, and applies them to package handles passed in as
 * UInt64 values through NPackage. Each context is used only inside a lock on its own object, so an
 * encode and a decode may run at once while two calls in the same direction wait for each other.
 * The finalizer destroys both contexts.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Quaravel.Tools
{
	public class NativeAES
	{
        //Imports from the library
        [DllImport("libsvserver")]
        public static extern UInt64 crypt_aes_create(int keylength, int blocklength);

        [DllImport("libsvserver")]
        public static extern void crypt_aes_destroy(UInt64 handle);

        [DllImport("libsvserver")]
        public static extern void crypt_aes_setEncryptKey(UInt64 handle, Byte[] key);

        [DllImport("libsvserver")]
        public static extern void crypt_aes_setDecryptKey(UInt64 handle, Byte[] key);

        [DllImport("libsvserver")]
        public static extern int crypt_aes_encrypt(UInt64 handle, Byte[] datain, Byte[] dataout, int length);

        [DllImport("libsvserver")]
        public static extern int crypt_aes_decrypt(UInt64 handle, Byte[] datain, Byte[] dataout, int length);

        //Keylength / Blocklength
        private const int keylength = 128;
        private const int blocklength = 128;

        private UInt64 handle_encode;

        private UInt64 handle_decode;

        /// <summary>
        /// Both lock objects are string literals, which the runtime interns, so every NativeAES
        /// instance locks the same two objects and same-direction calls are serialized across all
        /// instances.
        /// </summary>
        object obj_encode = "ENC";
        object obj_decode = "DEC";

        private Byte[] key = Crypt.randomKey(16);

        public NativeAES()
        {
            lock (obj_decode)
            {
                handle_decode = crypt_aes_create(keylength, blocklength);
                crypt_aes_setDecryptKey(handle_decode, key);
            }
            lock (obj_encode)
            {
                handle_encode = crypt_aes_create(keylength, blocklength);
                crypt_aes_setEncryptKey(handle_encode, key);
            }
        }

        /// <summary>
        /// Runs on the finalizer thread at an unspecified time after the object becomes
        /// unreachable, so the native contexts stay allocated until then.
        /// </summary>
        ~NativeAES()
        {
            lock (obj_encode)
            {
                crypt_aes_destroy(handle_encode);
            }
            lock (obj_decode)
            {
                crypt_aes_destroy(handle_decode);
            }
        }

        /// <summary>
        /// Gets the key
        /// </summary>
        public string getKey()
        {
            return Crypt.keyToHex(key);
        }

        /// <summary>
        /// Sets key
        /// </summary>
        /// <param name="key">Hexadecimal key</param>
        public void setKey(string key)
        {
            this.key = Crypt.keyFromHex(key);
            // Only a 32-character hex string gives 16 bytes; otherwise both contexts keep their
            // previous key. Each context is re-keyed under its own lock so its key never changes
            // during an encode or decode.
            if (this.key.Length == 16)
            {
                lock (obj_decode)
                {
                    crypt_aes_setDecryptKey(handle_decode, this.key);
                }
                lock (obj_encode)
                {
                    crypt_aes_setEncryptKey(handle_encode, this.key);
                }
            }
        }

        /// <summary>
        /// Decodes a native package
        /// </summary>
        /// <param name="package">Native package handle</param>
        public void decode(UInt64 package)
        {
            lock (obj_decode)
            {
                NPackage.package_decrypt(package, handle_decode);
            }
        }

        /// <summary>
        /// Encodes a native package
        /// </summary>
        /// <param name="package">Native package handle</param>
        public void encode(UInt64 package)
        {
            lock (obj_encode)
            {
                NPackage.package_encrypt(package, handle_encode);
            }
        }
	}
}
