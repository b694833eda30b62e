/*
 * Declares platform-invoke entry points into libsvclient: filter_create returns a long handle that
 * filter_update, filter_process and filter_delete take back, while filter_toFloat and filter_toInt
 * move samples between Byte[] buffers and float arrays of a given length.
 */
using System;
using System.Runtime.InteropServices;

namespace Quaravel.Tools
{
	public class Filter
	{
        [DllImport("libsvclient")]
        public static extern long filter_create();

        [DllImport("libsvclient")]
        public static extern void filter_delete(long p);

        [DllImport("libsvclient")]
        public static extern void filter_update(long fs, float f, float q, int lowpass, int samplerate);

        [DllImport("libsvclient")]
        public static extern void filter_process(long fs, float [] input, float [] output, float result_factor, int len);

        [DllImport("libsvclient")]
        public static extern void filter_toFloat(Byte[] data, float[] output, int len);
        
        [DllImport("libsvclient")]
        public static extern void filter_toInt(float[] data, Byte[] output, int len);
	}
}
