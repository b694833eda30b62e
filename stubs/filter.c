/*
 * Stand-in for the filter part of the native library libsvclient, which can't be had here:
 * a biquad low-pass / high-pass (coefficients after the well-known audio EQ cookbook formulas)
 * and 16-bit PCM to float conversion.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>

typedef struct
{
	float b0, b1, b2, a1, a2; /* normalized coefficients */
	float x1, x2, y1, y2;     /* state between calls */
} filter_t;

int64_t filter_create(void)
{
	filter_t *fs = calloc(1, sizeof(filter_t));
	if (fs) fs->b0 = 1; /* passes the signal until filter_update */
	return (int64_t)(intptr_t)fs;
}

void filter_delete(int64_t p)
{
	free((void *)(intptr_t)p);
}

/* f the corner frequency, q the quality, lowpass 1 for low-pass and 0 for high-pass */
void filter_update(int64_t p, float f, float q, int lowpass, int samplerate)
{
	filter_t *fs = (filter_t *)(intptr_t)p;
	double w0 = 2 * M_PI * f / samplerate;
	double alpha = sin(w0) / (2 * q);
	double a0 = 1 + alpha;
	double edge = lowpass ? (1 - cos(w0)) / 2 : (1 + cos(w0)) / 2;
	fs->b0 = edge / a0;
	fs->b1 = (lowpass ? 2 : -2) * edge / a0;
	fs->b2 = edge / a0;
	fs->a1 = -2 * cos(w0) / a0;
	fs->a2 = (1 - alpha) / a0;
}

void filter_process(int64_t p, const float *input, float *output, float result_factor, int len)
{
	filter_t *fs = (filter_t *)(intptr_t)p;
	for (int i = 0; i < len; i++)
	{
		float x = input[i];
		float y = fs->b0 * x + fs->b1 * fs->x1 + fs->b2 * fs->x2 - fs->a1 * fs->y1 - fs->a2 * fs->y2;
		fs->x2 = fs->x1;
		fs->x1 = x;
		fs->y2 = fs->y1;
		fs->y1 = y;
		output[i] = y * result_factor;
	}
}

/* len samples of 16-bit little-endian PCM to floats in -1..1 */
void filter_toFloat(const int16_t *data, float *output, int len)
{
	for (int i = 0; i < len; i++) output[i] = data[i] / 32768.0f;
}

/* len floats to 16-bit PCM, clipped */
void filter_toInt(const float *data, int16_t *output, int len)
{
	for (int i = 0; i < len; i++)
	{
		float v = data[i] * 32768.0f;
		output[i] = v > 32767 ? 32767 : v < -32768 ? -32768 : (int16_t)v;
	}
}
