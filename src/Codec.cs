/*
 * Declares static platform-invoke entry points into the native libsvclient library; no managed
 * logic runs here, so every call goes straight to native code with the arrays and lengths the
 * caller supplies. Most routines take Byte[] buffers plus an explicit length, while
 * signal_get_energy takes a float[] instead.
 */
using System;
using System.Runtime.InteropServices;

namespace Quaravel.Tools
{
	public class Codec
	{
        /// <summary>
        /// The library name carries no extension, so the runtime probes for the platform's file
        /// name and loads it on the first call to any of these methods, throwing
        /// DllNotFoundException there if it cannot be found.
        /// </summary>
        [DllImport("libsvclient")]
        public static extern void init_denoise(int datalen, int samplerate);

        [DllImport("libsvclient")]
        public static extern void exit_denoise();

        [DllImport("libsvclient")]
        public static extern void denoise(Byte[] data);

        [DllImport("libsvclient")]
        public static extern void init_echocancellation(int echolen, int datalen, int samplerate);

        [DllImport("libsvclient")]
        public static extern void exit_echocancellation();

        [DllImport("libsvclient")]
        public static extern void echo_cancel(Byte[] echo, Byte[] data_in, Byte[] data_out);

        [DllImport("libsvclient")]
        public static extern float signal_get_energy(float[] stream, int len);

        [DllImport("libsvclient")]
        public static extern void zero_signal(Byte[] stream, int len);

        [DllImport("libsvclient")]
        public static extern void mix(Byte[] stream1, Byte[] stream2, int len);

        [DllImport("libsvclient")]
        public static extern void subtract(Byte[] stream1, Byte[] stream2, int len);

        [DllImport("libsvclient")]
        public static extern void adjust_volume_db(Byte[] stream, int db, int len);

        [DllImport("libsvclient")]
        public static extern void adjust_volume(Byte[] stream, float factor, int len);

        [DllImport("libsvclient")]
        public static extern float get_average_amp(Byte[] stream, int len);

        [DllImport("libsvclient")]
        public static extern float get_maximum_amp(Byte[] stream, int len);

        [DllImport("libsvclient")]
        public static extern double get_time();
	}
}
