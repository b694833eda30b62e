using System;

namespace Quaravel.Tools
{
    /// <summary>
    /// Encryption used to communicate between client and server
    /// </summary>
	public abstract class Encryption
	{
        /// <summary>
        /// Gets the key
        /// </summary>
        /// <returns>Key</returns>
        public abstract string getKey();

        /// <summary>
        /// Sets key
        /// </summary>
        /// <param name="key">Key</param>
        public abstract void setKey(string key);

        /// <summary>
        /// Encodes data
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Encoded data</returns>
        public abstract Byte [] encode(Byte [] data);

        /// <summary>
        /// Decodes data
        /// </summary>
        /// <param name="data">Encoded data</param>
        /// <returns>Data</returns>
        public abstract Byte [] decode(Byte [] data);

        /// <summary>
        /// Create an Encryption Class by referring to it by string
        /// </summary>
        /// <param name="type">Crypt Name</param>
        public static Encryption create(string type)
        {
            if (type == "rsa") return new EncryptionRSA();
            else if (type == "aes") return new EncryptionAES();
            else if (type == "des") return new EncryptionDES();
            else return null;
        }

        /// <summary>
        /// Returns a string of available cyphers in the format cypher,cypher,cypher
        /// </summary>
        public static string getAvailableCyphers()
        {
            return "rsa, aes";
        }
    }
}
