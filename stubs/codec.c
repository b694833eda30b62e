/*
 * Stand-in for the audio part of the native library libsvclient, which can't be had here.
 * Byte buffers are 16-bit signed little-endian PCM whose len counts bytes; float buffers count
 * samples. Denoise and echo cancellation hand on to speexdsp.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <speex/speex_echo.h>
#include <speex/speex_preprocess.h>

static SpeexPreprocessState *denoiser = NULL;
static SpeexEchoState *echo_canceller = NULL;

static int16_t clip(float v)
{
	return v > 32767 ? 32767 : v < -32768 ? -32768 : (int16_t)v;
}

/* datalen bytes a frame */
void init_denoise(int datalen, int samplerate)
{
	int on = 1;
	denoiser = speex_preprocess_state_init(datalen / 2, samplerate);
	speex_preprocess_ctl(denoiser, SPEEX_PREPROCESS_SET_DENOISE, &on);
}

void exit_denoise(void)
{
	if (denoiser) speex_preprocess_state_destroy(denoiser);
	denoiser = NULL;
}

void denoise(int16_t *data)
{
	speex_preprocess_run(denoiser, data);
}

/* echolen bytes of echo tail, datalen bytes a frame */
void init_echocancellation(int echolen, int datalen, int samplerate)
{
	echo_canceller = speex_echo_state_init(datalen / 2, echolen / 2);
	speex_echo_ctl(echo_canceller, SPEEX_ECHO_SET_SAMPLING_RATE, &samplerate);
}

void exit_echocancellation(void)
{
	if (echo_canceller) speex_echo_state_destroy(echo_canceller);
	echo_canceller = NULL;
}

/* data_out is data_in less the echo of what was played, echo */
void echo_cancel(const int16_t *echo, const int16_t *data_in, int16_t *data_out)
{
	speex_echo_cancellation(echo_canceller, data_in, echo, data_out);
}

float signal_get_energy(const float *stream, int len)
{
	float energy = 0;
	for (int i = 0; i < len; i++) energy += stream[i] * stream[i];
	return energy;
}

void zero_signal(int16_t *stream, int len)
{
	memset(stream, 0, len);
}

void mix(int16_t *stream1, const int16_t *stream2, int len)
{
	for (int i = 0; i < len / 2; i++) stream1[i] = clip((float)stream1[i] + stream2[i]);
}

void subtract(int16_t *stream1, const int16_t *stream2, int len)
{
	for (int i = 0; i < len / 2; i++) stream1[i] = clip((float)stream1[i] - stream2[i]);
}

void adjust_volume(int16_t *stream, float factor, int len)
{
	for (int i = 0; i < len / 2; i++) stream[i] = clip(stream[i] * factor);
}

void adjust_volume_db(int16_t *stream, int db, int len)
{
	adjust_volume(stream, powf(10, db / 20.0f), len);
}

float get_average_amp(const int16_t *stream, int len)
{
	float sum = 0;
	for (int i = 0; i < len / 2; i++) sum += abs(stream[i]);
	return len >= 2 ? sum / (len / 2) : 0;
}

float get_maximum_amp(const int16_t *stream, int len)
{
	int max = 0;
	for (int i = 0; i < len / 2; i++)
		if (abs(stream[i]) > max) max = abs(stream[i]);
	return max;
}

/* seconds from a monotonic clock */
double get_time(void)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return now.tv_sec + now.tv_nsec / 1e9;
}
