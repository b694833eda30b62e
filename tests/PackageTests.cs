/*
 * Tests Package framing. Several frames sent back to back, with or without RSA, must read back
 * from one buffer. Incomplete frames must be left for later, getMessage must filter text, and the
 * constructors must reject missing data. It also checks that AudioPackage header fields and audio
 * bytes survive a frame, and that the destination count is clamped.
 */
using System;
using System.Linq;
using System.Text;
using Quaravel.Tools;
using Xunit;

namespace Quaravel.Tools.Tests
{
    public class PackageTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void framesBackToBackReadBackThroughOneBuffer(bool rsa)
        {
            // When rsa is false both cyphers are null and the frames go unencrypted. When it is
            // true, other encodes with we's public key and we decodes.
            EncryptionRSA we = rsa ? new EncryptionRSA() : null, other = rsa ? new EncryptionRSA() : null;
            if (rsa) other.setKey(we.getKey());

            byte[] buffer = new Package(other, "hello").getFrame()
                .Concat(new Package(other, new byte[] { 1, 2, 3, 4 }, 2, Package.Type.BINARY).getFrame()).ToArray();
            int offset = 0;
            Package message = Package.read(we, buffer, buffer.Length, ref offset);
            Assert.Equal(Package.Type.MESSAGE, message.getType());
            Assert.Equal("hello", message.getMessage());
            Package binary = Package.read(we, buffer, buffer.Length, ref offset);
            Assert.Equal(Package.Type.BINARY, binary.getType());
            Assert.Equal(new byte[] { 1, 2 }, binary.getData());
            Assert.Equal(buffer.Length, offset);
        }

        [Fact]
        public void shortOrIncompleteFramesAreLeftInTheBuffer()
        {
            byte[] frame = new Package(null, "hello").getFrame();
            // setFrame returns -1 when given only 3 bytes and -2 when the frame is missing its
            // last byte. These codes tell the two kinds of shortfall apart.
            Assert.Equal(-1, new Package(null).setFrame(frame, 3));
            Assert.Equal(-2, new Package(null).setFrame(frame, frame.Length - 1));

            int offset = 0;
            // An incomplete frame makes read return null and leaves offset at 0. The same bytes
            // can then be read again once the rest has arrived.
            Assert.Null(Package.read(null, frame, frame.Length - 1, ref offset));
            Assert.Equal(0, offset);
        }

        [Fact]
        public void getMessageStopsAtLineEndsAndRefusesControlCharacters()
        {
            // The text is cut at the first line end or NUL, so both inputs give "one". A bell
            // character or a non-ASCII character makes the whole message null.
            Assert.Equal("one", new Package(null, "one\r\ntwo").getMessage());
            Assert.Equal("one", new Package(null, "one\0two").getMessage());
            Assert.Null(new Package(null, "bell\a").getMessage());
            Assert.Null(new Package(null, "caf\u00e9").getMessage());
        }

        [Fact]
        public void constructorsRefuseMissingData()
        {
            // A null or empty string, null data, a length of 0, and a frame requested from a
            // package built with only a cypher must all throw.
            Assert.ThrowsAny<Exception>(() => new Package(null, (string)null));
            Assert.ThrowsAny<Exception>(() => new Package(null, ""));
            Assert.ThrowsAny<Exception>(() => new Package(null, null, Package.Type.BINARY));
            Assert.ThrowsAny<Exception>(() => new Package(null, new byte[1], 0, Package.Type.BINARY));
            Assert.ThrowsAny<Exception>(() => new Package(null).getFrame());
        }

        [Fact]
        public void audioPackageFieldsAndDataSurviveAFrame()
        {
            byte[] audio = { 10, 20, 30, 40, 50, 60 };
            // The package is sized for the 6 audio bytes and 2 destinations; the later asserts
            // read back both destinations.
            AudioPackage sent = new AudioPackage(null, audio.Length, 2);
            sent.setRunNumber(7);
            sent.setAudioSource(42);
            sent.setAudioCodec("spx1");
            sent.setAudioQuality(5);
            sent.setAudioDest(0, 100);
            sent.setAudioDestType(0, AudioPackage.DestType.CHANNEL);
            sent.setAudioDest(1, 200);
            sent.setAudioDestType(1, AudioPackage.DestType.VOICEGROUP);
            sent.setAudioData(audio, audio.Length);

            byte[] frame = sent.getFrame();
            int offset = 0;
            // read returns a plain Package. Wrapping it in AudioPackage decodes the audio header
            // fields from its data.
            AudioPackage got = new AudioPackage(Package.read(null, frame, frame.Length, ref offset));
            Assert.Equal(7, got.getAudioRunNumber());
            Assert.Equal(42, got.getAudioSource());
            Assert.Equal("spx1", got.getAudioCodec());
            Assert.Equal(5, got.getAudioQuality());
            Assert.Equal(2, got.getAudioDestCount());
            Assert.Equal(200, got.getAudioDest(1));
            Assert.Equal(AudioPackage.DestType.VOICEGROUP, got.getAudioDestType(1));
            Assert.Equal(AudioPackage.DestType.CHANNEL, got.getAudioDestType(0));
            byte[] read = new byte[64];
            int length = 0;
            // The read buffer is larger than the data. length receives the real byte count, so
            // only the first 6 bytes are compared.
            got.getAudioData(read, ref length);
            Assert.Equal(audio, read.Take(length));
        }

        [Fact]
        public void audioDestCountIsClampedToTheData()
        {
            AudioPackage p = new AudioPackage(null, 0, 2);
            // A request for 200 destinations is clamped to the 2 that the package was sized for.
            p.setAudioDestCount(200);
            Assert.Equal(2, p.getAudioDestCount());
        }
    }
}
