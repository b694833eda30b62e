/*
 * Stand-in for the AES part of the native libraries libsvclient and libsvserver, which can't be
 * had here. Built into both, so client and server interoperate: AES-128 in CBC mode with a zero
 * IV and PKCS#7 padding, through OpenSSL's libcrypto. Only 128-bit keys and blocks, as the callers use.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>

typedef struct
{
	unsigned char encrypt_key[16];
	unsigned char decrypt_key[16];
} aes_t;

/* runs len bytes (a multiple of 16) through the cipher, in place when in == out */
static int aes_run(const unsigned char *key, int encrypt, const unsigned char *in, unsigned char *out, int len)
{
	unsigned char iv[16] = {0};
	int done = 0;
	EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
	int ok = ctx && EVP_CipherInit_ex(ctx, EVP_aes_128_cbc(), NULL, key, iv, encrypt)
		&& EVP_CIPHER_CTX_set_padding(ctx, 0) && EVP_CipherUpdate(ctx, out, &done, in, len);
	EVP_CIPHER_CTX_free(ctx);
	return ok ? done : -1;
}

uint64_t crypt_aes_create(int keylength, int blocklength)
{
	(void)keylength;
	(void)blocklength;
	return (uint64_t)(uintptr_t)calloc(1, sizeof(aes_t));
}

void crypt_aes_destroy(uint64_t handle)
{
	free((void *)(uintptr_t)handle);
}

void crypt_aes_setEncryptKey(uint64_t handle, const unsigned char *key)
{
	memcpy(((aes_t *)(uintptr_t)handle)->encrypt_key, key, 16);
}

void crypt_aes_setDecryptKey(uint64_t handle, const unsigned char *key)
{
	memcpy(((aes_t *)(uintptr_t)handle)->decrypt_key, key, 16);
}

/* writes len plus 1..16 bytes of padding to dataout and returns that length */
int crypt_aes_encrypt(uint64_t handle, const unsigned char *datain, unsigned char *dataout, int length)
{
	int padding = 16 - length % 16;
	memmove(dataout, datain, length);
	memset(dataout + length, padding, padding);
	return aes_run(((aes_t *)(uintptr_t)handle)->encrypt_key, 1, dataout, dataout, length + padding);
}

/* returns the plaintext length, or -1 when the data is not a valid encryption */
int crypt_aes_decrypt(uint64_t handle, const unsigned char *datain, unsigned char *dataout, int length)
{
	int i, padding;
	if (length <= 0 || length % 16 != 0) return -1;
	if (aes_run(((aes_t *)(uintptr_t)handle)->decrypt_key, 0, datain, dataout, length) != length) return -1;
	padding = dataout[length - 1];
	if (padding < 1 || padding > 16) return -1;
	for (i = length - padding; i < length; i++)
		if (dataout[i] != padding) return -1;
	return length - padding;
}
