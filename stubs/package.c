/*
 * Stand-in for the native package API of libsvserver, which can't be had here. A package handle
 * is the address of one frame laid out as Package.getFrame writes it: [type][UInt16 little-endian
 * payload length][payload], with room for 16 more bytes after the payload.
 */
#include <stdint.h>

int crypt_aes_encrypt(uint64_t handle, const unsigned char *datain, unsigned char *dataout, int length);
int crypt_aes_decrypt(uint64_t handle, const unsigned char *datain, unsigned char *dataout, int length);

static void set_length(unsigned char *frame, int length)
{
	frame[1] = length & 0xff;
	frame[2] = (length >> 8) & 0xff;
}

/* replaces the payload by its AES encryption under crypt */
void package_encrypt(uint64_t package, uint64_t crypt)
{
	unsigned char *frame = (unsigned char *)(uintptr_t)package;
	set_length(frame, crypt_aes_encrypt(crypt, frame + 3, frame + 3, frame[1] | frame[2] << 8));
}

/* replaces the payload by its AES decryption under crypt, empty when it is not valid */
void package_decrypt(uint64_t package, uint64_t crypt)
{
	unsigned char *frame = (unsigned char *)(uintptr_t)package;
	int length = crypt_aes_decrypt(crypt, frame + 3, frame + 3, frame[1] | frame[2] << 8);
	set_length(frame, length < 0 ? 0 : length);
}
