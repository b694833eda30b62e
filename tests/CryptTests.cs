/*
 * Checks the Crypt helpers (hex and binary hashes, nonces, hex key conversion, signatures) and the
 * Encryption cyphers. Each cypher test sets up two instances that share a key, so that one end
 * encodes and the other decodes. The DES test also encrypts two Package frames into one buffer. It
 * then reads them back one at a time, with Package.read moving the offset past each frame.
 */
using System;
using System.Linq;
using Quaravel.Tools;
using Xunit;

namespace Quaravel.Tools.Tests
{
    public class CryptTests
    {
        [Fact]
        public void hashesGiveThePublishedDigestsInHexAndBinary()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypt.md5("abc"));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Crypt.sha1("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Crypt.sha256("abc"));
            // The hex and binary forms are tied together: toHex of each binary digest must equal
            // the hex string checked just above.
            Assert.Equal(Crypt.md5("abc"), Crypt.toHex(Crypt.md5Binary("abc")));
            Assert.Equal(Crypt.sha1("abc"), Crypt.toHex(Crypt.sha1Binary("abc")));
            Assert.Equal(Crypt.sha256("abc"), Crypt.toHex(Crypt.sha256Binary("abc")));
        }

        [Fact]
        public void nonceAndKeysAreRandomAndSurviveHex()
        {
            // Sixteen bytes of nonce give 32 characters, two per byte. Two calls returning
            // different values shows the output is random and not fixed.
            Assert.Equal(32, Crypt.nonce(16).Length);
            Assert.NotEqual(Crypt.nonce(16), Crypt.nonce(16));

            byte[] key = Crypt.randomKey(16);
            Assert.Equal(key, Crypt.keyFromHex(Crypt.keyToHex(key)));
            // keyFromHex reads two characters per byte. The pair "zz" becomes 0 instead of causing
            // a failure, so "0azzff" decodes to 0x0a, 0, 0xff.
            Assert.Equal(new byte[] { 0x0a, 0, 0xff }, Crypt.keyFromHex("0azzff"));
        }

        [Fact]
        public void signatureVerifiesOnlyTheSignedHash()
        {
            // The keys are returned as strings. signatureCreate signs a hash that was already
            // computed and is told its algorithm. signatureVerify is also given the hash, not the
            // original data.
            Crypt.signatureKeys(out string key_private, out string key_pub);
            byte[] hash = Crypt.sha1Binary("signed data");
            byte[] signature = Crypt.signatureCreate(key_private, hash, "SHA1");

            Assert.True(Crypt.signatureVerify(key_pub, signature, hash));
            Assert.False(Crypt.signatureVerify(key_pub, signature, Crypt.sha1Binary("other data")));
            // Flipping the lowest bit of the first signature byte must be enough to make
            // verification fail.
            signature[0] ^= 1;
            Assert.False(Crypt.signatureVerify(key_pub, signature, hash));
        }
    }

    public class EncryptionTests
    {
        [Fact]
        public void createPicksTheCypherByName()
        {
            // create chooses the class from a lowercase name and returns null for an unknown name
            // instead of throwing.
            Assert.IsType<EncryptionRSA>(Encryption.create("rsa"));
            Assert.IsType<EncryptionAES>(Encryption.create("aes"));
            Assert.IsType<EncryptionDES>(Encryption.create("des"));
            Assert.Null(Encryption.create("rot13"));
            Assert.Contains("rsa", Encryption.getAvailableCyphers());
        }

        [Fact]
        public void rsaOtherEndEncodesWithOurPublicKey()
        {
            EncryptionRSA we = new EncryptionRSA(), other = new EncryptionRSA();
            // Only we's public key goes to other. So other can encode, but only we, which holds
            // the private key, can decode.
            other.setKey(we.getKey());
            byte[] secret = Crypt.randomKey(16);
            Assert.Equal(secret, we.decode(other.encode(secret)));
        }

        [Fact]
        public void aesRoundTripsAnyLengthBetweenTwoEnds()
        {
            EncryptionAES a = new EncryptionAES(), b = new EncryptionAES();
            b.setKey(a.getKey());
            Assert.Equal(a.getKey(), b.getKey());
            // The lengths 15, 16 and 17 fall just below, on and just above the 16-byte AES block
            // size, so padding is tested at each edge.
            foreach (int n in new[] { 1, 15, 16, 17, 1000 })
            {
                byte[] data = Crypt.randomKey(n);
                Assert.Equal(data, b.decode(a.encode(data)));
            }
            // Five random bytes, less than one block, decode to an empty array rather than
            // throwing.
            Assert.Empty(b.decode(Crypt.randomKey(5)));
        }

        [Fact]
        public void desRoundTripsManyMessagesInARow()
        {
            EncryptionDES a = new EncryptionDES(), b = new EncryptionDES();
            b.encode(new byte[] { 1 }); // b's transforms exist before the new key is set
            b.setKey(a.getKey());
            Assert.Equal(a.getKey(), b.getKey());
            // The same pair handles these messages one after another. They include an empty one,
            // exactly 8 bytes (one DES block) and lengths that are not multiples of 8.
            foreach (int n in new[] { 1000, 5, 8, 0, 37 })
            {
                byte[] data = Crypt.randomKey(n);
                Assert.Equal(data, b.decode(a.encode(data)));
            }

            // Both frames are encrypted by a, and b reads them. The final offset equal to
            // buffer.Length shows that nothing is skipped or left over.
            byte[] buffer = new Package(a, "hello world").getFrame()
                .Concat(new Package(a, new byte[] { 9, 8, 7 }, Package.Type.BINARY).getFrame()).ToArray();
            int offset = 0;
            Assert.Equal("hello world", Package.read(b, buffer, buffer.Length, ref offset).getMessage());
            Assert.Equal(new byte[] { 9, 8, 7 }, Package.read(b, buffer, buffer.Length, ref offset).getData());
            Assert.Equal(buffer.Length, offset);
        }
    }
}
