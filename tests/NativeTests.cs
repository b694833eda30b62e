/*
 * Tests the Codec and Filter routines on 16-bit PCM and float samples, and NativeAES working in
 * place on unmanaged memory. The helpers convert between short samples and byte arrays in the
 * machine's byte order. Codec is checked for saturating mix and subtract, amplitude and volume
 * arithmetic, and a timer. Echo cancellation and denoise must each halve the signal once they have
 * had time to adapt. A frame encrypted by NativeAES must be readable by EncryptionAES, and the
 * reverse.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Quaravel.Tools;
using Xunit;

namespace Quaravel.Tools.Tests
{
    public class CodecTests
    {
        static byte[] pcm(params short[] samples)
        {
            // Reinterprets the short array as bytes, two per sample, and copies them into a new
            // array.
            return MemoryMarshal.AsBytes<short>(samples).ToArray();
        }

        static short[] samples(byte[] data)
        {
            return MemoryMarshal.Cast<byte, short>(data).ToArray();
        }

        static byte[] noise(Random random, int count)
        {
            // The samples are random in the range [-4000, 4000). The seeded Random in the caller
            // makes runs repeatable.
            return pcm(Enumerable.Range(0, count).Select(i => (short)random.Next(-4000, 4000)).ToArray());
        }

        [Fact]
        public void pcmArithmeticClipsAndMeasures()
        {
            // Lengths are given in bytes: 8 is four samples. The third sample gives 30000 + 10000
            // = 40000, which saturates at 32767. In the subtract, -30000 - 10000 saturates at
            // -32768.
            byte[] a = pcm(100, -300, 30000, -30000);
            Codec.mix(a, pcm(10, 10, 10000, 0), 8);
            Assert.Equal(new short[] { 110, -290, 32767, -30000 }, samples(a));
            Codec.subtract(a, pcm(10, 10, 0, 10000), 8);
            Assert.Equal(new short[] { 100, -300, 32767, -32768 }, samples(a));

            byte[] v = pcm(100, -300);
            // The length 4 is two samples. The average uses absolute values, (100 + 300) / 2 =
            // 200, and the maximum is 300.
            Assert.Equal(200f, Codec.get_average_amp(v, 4));
            Assert.Equal(300f, Codec.get_maximum_amp(v, 4));
            Codec.adjust_volume(v, 0.5f, 4);
            Assert.Equal(new short[] { 50, -150 }, samples(v));
            // A gain of +20 dB is a factor of 10, so 50 and -150 become 500 and -1500.
            Codec.adjust_volume_db(v, 20, 4);
            Assert.Equal(new short[] { 500, -1500 }, samples(v));
            Codec.zero_signal(v, 4);
            Assert.Equal(0f, Codec.get_maximum_amp(v, 4));

            // The energy is the sum of squares, 1 + 4 = 5. get_time returns seconds, so a 20 ms
            // sleep must measure between 0.015 and 5.
            Assert.Equal(5f, Codec.signal_get_energy(new float[] { 1, 2 }, 2));
            double start = Codec.get_time();
            System.Threading.Thread.Sleep(20);
            Assert.InRange(Codec.get_time() - start, 0.015, 5);
        }

        [Fact]
        public void denoiseAndEchoCancellationLowerTheirSignals()
        {
            const int frame = 320; // bytes, 160 samples at 8 kHz
            Random random = new Random(1);
            float heard = 0, left = 0;
            Codec.init_echocancellation(frame * 8, frame, 8000);
            for (int i = 0; i < 300; i++)
            {
                byte[] played = noise(random, frame / 2), output = new byte[frame];
                // The same buffer is passed as both inputs, which makes it a perfect echo. Of the
                // 300 frames, the first 250 let the canceller adapt and only the last 50 are
                // measured.
                Codec.echo_cancel(played, played, output);
                if (i < 250) continue;
                heard += Codec.get_average_amp(played, frame);
                left += Codec.get_average_amp(output, frame);
            }
            Codec.exit_echocancellation();
            Assert.True(left < heard / 2, $"echo {heard} left {left}");

            heard = left = 0;
            Codec.init_denoise(frame, 8000);
            for (int i = 0; i < 100; i++)
            {
                byte[] data = noise(random, frame / 2);
                if (i >= 50) heard += Codec.get_average_amp(data, frame);
                // Denoise works in place. The amplitude is measured before and after it, only over
                // the last 50 frames.
                Codec.denoise(data);
                if (i >= 50) left += Codec.get_average_amp(data, frame);
            }
            // Each init call is paired with its exit call so the native state is released before
            // the next test.
            Codec.exit_denoise();
            Assert.True(left < heard / 2, $"noise {heard} left {left}");
        }
    }

    public class FilterTests
    {
        static float energyAfterLowPass(float frequency)
        {
            // The returned handle must reach filter_delete. The 8000 matches the rate used to
            // sample the test sine.
            long fs = Filter.filter_create();
            Filter.filter_update(fs, 500, 0.707f, 1, 8000);
            float[] input = Enumerable.Range(0, 800).Select(i => (float)Math.Sin(2 * Math.PI * frequency * i / 8000)).ToArray();
            float[] output = new float[800];
            // The 800 samples are fed in two calls of 400, so the filter state carries from one
            // call to the next. The second call overwrites output, so the energy covers samples
            // 400 to 799, after the filter has settled.
            Filter.filter_process(fs, input, output, 1, 400);
            Filter.filter_process(fs, input.Skip(400).ToArray(), output, 1, 400);
            Filter.filter_delete(fs);
            return Codec.signal_get_energy(output, 400);
        }

        [Fact]
        public void lowPassKeepsALowToneAndCutsAHighOne()
        {
            // A unit sine over 400 samples has an energy of about 400 × 0.5 = 200. A tone that
            // passes stays above 150, and a tone that is cut drops below 5.
            Assert.True(energyAfterLowPass(100) > 150);
            Assert.True(energyAfterLowPass(3000) < 5);
        }

        [Fact]
        public void pcmSurvivesFloatAndBack()
        {
            byte[] data = MemoryMarshal.AsBytes<short>(new short[] { 0, 16384, -32768, 32767 }).ToArray();
            float[] floats = new float[4];
            Filter.filter_toFloat(data, floats, 4);
            // toFloat divides by 32768, so 16384 becomes 0.5 and -32768 becomes -1. toInt must
            // then restore the exact original bytes.
            Assert.Equal(new float[] { 0, 0.5f, -1, 32767 / 32768f }, floats);
            byte[] back = new byte[8];
            Filter.filter_toInt(floats, back, 4);
            Assert.Equal(data, back);
        }
    }

    public class NativeAESTests
    {
        [Fact]
        public void nativePackageFramesInteroperateWithEncryptionAES()
        {
            NativeAES server = new NativeAES();
            EncryptionAES client = new EncryptionAES();
            // The client copies the NativeAES key, so EncryptionAES can read what the native side
            // writes.
            client.setKey(server.getKey());
            byte[] frame = new Package(null, "hello client").getFrame();

            // The 16 extra bytes leave room for the frame to grow by one AES block when encode
            // rewrites it in place.
            IntPtr memory = Marshal.AllocHGlobal(frame.Length + 16);
            try
            {
                Marshal.Copy(frame, 0, memory, frame.Length);
                server.encode((UInt64)memory);
                // The encrypted length is read from bytes 1 and 2 of the frame in memory, and 3 is
                // added to cover those header bytes.
                byte[] sent = new byte[3 + BitConverter.ToUInt16(new[] { Marshal.ReadByte(memory, 1), Marshal.ReadByte(memory, 2) })];
                Marshal.Copy(memory, sent, 0, sent.Length);
                int offset = 0;
                Assert.Equal("hello client", Package.read(client, sent, sent.Length, ref offset).getMessage());

                server.decode((UInt64)memory);
                byte[] restored = new byte[frame.Length];
                Marshal.Copy(memory, restored, 0, restored.Length);
                Assert.Equal(frame, restored);

                byte[] reply = new Package(client, "hello server").getFrame();
                Marshal.Copy(reply, 0, memory, reply.Length);
                // The client's encrypted reply is decrypted in place. The 15 bytes are 3 header
                // bytes plus the 12 characters of "hello server", read without a cypher.
                server.decode((UInt64)memory);
                Marshal.Copy(memory, restored, 0, 15);
                offset = 0;
                Assert.Equal("hello server", Package.read(null, restored, 15, ref offset).getMessage());
            }
            finally
            {
                // The memory is freed in finally, so a failed assertion does not leak it.
                Marshal.FreeHGlobal(memory);
            }
        }
    }
}
