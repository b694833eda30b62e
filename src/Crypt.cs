using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Quaravel.Tools
{
    public sealed class Crypt
    {
        /// <summary>
        /// Creates MD5 Hash in Hexadecimal Text
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>MD5 Hash Hexadecimal Text</returns>
        public static String md5(String data)
        {
            Byte[] buf = Encoding.ASCII.GetBytes(data);
            MD5 hasher = new MD5CryptoServiceProvider();
            Byte[] ret = hasher.ComputeHash(buf);
            return toHex(ret);
        }

        /// <summary>
        /// Creates SHA1 Hash in Hexadecimal Text
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>SHA1 Hash Hexadecimal Text</returns>
        public static String sha1(String data)
        {
            Byte[] buf = Encoding.ASCII.GetBytes(data);
            SHA1 hasher = new SHA1CryptoServiceProvider();
            Byte[] ret = hasher.ComputeHash(buf);
            return toHex(ret);
        }

        /// <summary>
        /// Creates SHA256 Hash in Hexadecimal Text
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>SHA256 Hash Hexadecimal Text</returns>
        public static String sha256(String data)
        {
            Byte[] buf = Encoding.ASCII.GetBytes(data);
            SHA256Managed hasher = new SHA256Managed();
            Byte[] ret = hasher.ComputeHash(buf);
            return toHex(ret);
        }

        /// <summary>
        /// Gets MD5 Hash in Binary Format
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>MD5 Hash in Binary Format</returns>
        public static Byte[] md5Binary(String data)
        {
            Byte[] buf = Encoding.ASCII.GetBytes(data);
            MD5 hasher = new MD5CryptoServiceProvider();
            return hasher.ComputeHash(buf);
        }

        /// <summary>
        /// Gets SHA1 Hash in Binary Format
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>SHA1 Hash in Binary Format</returns>
        public static Byte[] sha1Binary(String data)
        {
            Byte[] buf = Encoding.ASCII.GetBytes(data);
            SHA1 hasher = new SHA1CryptoServiceProvider();
            return hasher.ComputeHash(buf);
        }

        /// <summary>
        /// Gets SHA256 Hash in Binary Format
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>SHA256 in Binary Format</returns>
        public static Byte[] sha256Binary(String data)
        {
            Byte[] buf = Encoding.ASCII.GetBytes(data);
            SHA256Managed hasher = new SHA256Managed();
            return hasher.ComputeHash(buf);
        }

        /// <summary>
        /// Converts a Binary Block of Data to Hexadecimal Text
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Hexadecimal representation</returns>
        public static String toHex(Byte[] data)
        {
            String hex = "";
            for (int i = 0; i < data.Length; i++)
                hex += data[i].ToString("x").PadLeft(2, '0');
            return hex;
        }

        /// <summary>
        /// Gets a block of Random Data in Hexadecimal Text Format
        /// </summary>
        /// <param name="len">Length</param>
        /// <returns>Random Hexadecimal String</returns>
        public static String nonce(int len)
        {
            String ret = "";
            Byte[] bytes = new Byte[Math.Max(len, 0)];
            using (RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider())
            {
                rand.GetBytes(bytes);
            }
            for (int i = 0; i < len; i++)
            {
                ret += bytes[i].ToString("x").PadLeft(2, '0');
            }
            return ret;
        }

        /// <summary>
        /// Gets a block of Random Data in Binary Format
        /// </summary>
        /// <param name="len">Length</param>
        /// <returns>Random Binary Block</returns>
        public static byte[] randomKey(int len)
        {
            byte[] ret = new Byte[len];
            using (RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider())
            {
                rand.GetBytes(ret);
            }
            return ret;
        }

        /// <summary>
        /// Converts a binary key to a hex key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Hex Key</returns>
        public static string keyToHex(byte[] key)
        {
            StringBuilder str = new StringBuilder(key.Length * 2);
            for (int i = 0; i < key.Length; i++)
            {
                str.Append(key[i].ToString("x").PadLeft(2, '0'));
            }
            return str.ToString();
        }

        /// <summary>
        /// Converts a hex key to a binary key
        /// </summary>
        /// <param name="hex">Hex Key</param>
        /// <returns>Binary Key</returns>
        public static byte[] keyFromHex(string hex)
        {
            int len = hex.Length / 2;
            byte[] key = new Byte[len];
            for (int i = 0; i < len; i++)
            {
                int byt;
                if (int.TryParse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out byt))
                {
                    key[i] = (byte)byt;
                }
                else
                {
                    key[i] = 0;
                }
            }
            return key;
        }

        /// <summary>
        /// Creates signature keys
        /// </summary>
        /// <param name="key_private">Private key</param>
        /// <param name="key_pub">Public key</param>
        public static void signatureKeys(out string key_private, out string key_pub)
        {
            DSACryptoServiceProvider crypt = new DSACryptoServiceProvider();
            key_private = crypt.ToXmlString(true);
            key_pub = crypt.ToXmlString(false);
        }

        /// <summary>
        /// Creates signature using private key
        /// </summary>
        /// <param name="key_private">Private key</param>
        /// <param name="hash">Hash of data</param>
        /// <param name="algorithm">Hash algorithm</param>
        /// <returns>Digital Signature</returns>
        public static byte[] signatureCreate(string key_private, byte[] hash, string algorithm)
        {
            DSACryptoServiceProvider crypt = new DSACryptoServiceProvider();
            crypt.FromXmlString(key_private);
            DSASignatureFormatter fmt = new DSASignatureFormatter(crypt);
            fmt.SetHashAlgorithm(algorithm);
            return fmt.CreateSignature(hash);
        }

        /// <summary>
        /// Verifies signature using public key
        /// </summary>
        /// <param name="key_pub">Public key</param>
        /// <param name="signature">Digital Signature</param>
        /// <param name="hash">Data Hash</param>
        /// <returns>True if verified</returns>
        public static bool signatureVerify(string key_pub, byte[] signature, byte[] hash)
        {
            DSACryptoServiceProvider crypt = new DSACryptoServiceProvider();
            crypt.FromXmlString(key_pub);
            DSASignatureDeformatter fmt = new DSASignatureDeformatter(crypt);
            return fmt.VerifySignature(hash, signature);
        }
    }
}
