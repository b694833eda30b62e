using System.Security;
using System.Security.Cryptography;

namespace Quaravel.Tools
{
    /// <summary>
    /// RSA encrypts data using RSA
    /// </summary>
	public sealed class EncryptionRSA : Encryption
	{
        private RSACryptoServiceProvider crypt_encoder;
        private RSACryptoServiceProvider crypt_decoder;

        /// <summary>
        /// Creates an RSA Encryption Class
        /// </summary>
        public EncryptionRSA()
		{
            //Create an encryption crypto service provider
            crypt_encoder = new RSACryptoServiceProvider();

            //Create a decryption crypto service provider
            crypt_decoder = new RSACryptoServiceProvider();
        }

        /// <summary>
        /// Gets the public key
        /// </summary>
        public override string getKey()
        {
            lock (crypt_decoder)
            {
                return crypt_decoder.ToXmlString(false);
            }
        }

        /// <summary>
        /// Sets the public key
        /// </summary>
        /// <param name="key">Public key in XML format</param>
        public override void setKey(string key)
        {
            lock (crypt_encoder)
            {
                crypt_encoder.FromXmlString(key);
            }
        }

        /// <summary>
        /// Encodes data
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Encoded data</returns>
        public override byte[] encode(byte[] data)
        {
            lock (crypt_encoder)
            {
                //Encrypt the data
                return crypt_encoder.Encrypt(data, false);
            }
        }

        /// <summary>
        /// Decodes data
        /// </summary>
        /// <param name="data">Encoded data</param>
        /// <returns>Data</returns>
        public override byte[] decode(byte[] data)
        {
            lock (crypt_decoder)
            {
                //Decrypt the data
                return crypt_decoder.Decrypt(data, false);
            }
        }
	}
}
