/* Stand-in for crypt32.dll's data protection (CryptProtectData, CryptUnprotectData): the data
 * is sealed with a key kept on this machine, $CRYPT32_KEY_FILE else /var/lib/crypt32/machine.key
 * (32 random bytes, made by the first CryptProtectData), and the optional entropy. A blob is
 * "DPS1", an 8-byte nonce, an 8-byte check and the data XORed with a keystream; unprotecting
 * with another key or entropy fails. Output buffers come from malloc (freed with free). */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef struct { uint32_t cbData; unsigned char *pbData; } DATA_BLOB;

static const char *key_file(void)
{
    const char *path = getenv("CRYPT32_KEY_FILE");
    return path && *path ? path : "/var/lib/crypt32/machine.key";
}

static int load_key(unsigned char key[32], int create)
{
    int fd = open(key_file(), O_RDONLY), ok;
    if (fd < 0 && create) {
        char dir[4096];
        strncpy(dir, key_file(), sizeof dir - 1);
        dir[sizeof dir - 1] = 0;
        if (strrchr(dir, '/')) { *strrchr(dir, '/') = 0; mkdir(dir, 0700); }
        int rnd = open("/dev/urandom", O_RDONLY);
        ok = rnd >= 0 && read(rnd, key, 32) == 32;
        if (rnd >= 0) close(rnd);
        fd = ok ? open(key_file(), O_WRONLY | O_CREAT | O_EXCL, 0600) : -1;
        ok = fd >= 0 && write(fd, key, 32) == 32;
        if (fd >= 0) close(fd);
        return ok;
    }
    ok = fd >= 0 && read(fd, key, 32) == 32;
    if (fd >= 0) close(fd);
    return ok;
}

static uint64_t fnv(uint64_t h, const unsigned char *p, size_t n)
{
    while (n--) h = (h ^ *p++) * 0x100000001b3ULL;
    return h;
}

static uint64_t mix(uint64_t z)
{
    z = (z ^ (z >> 30)) * 0xbf58476d1ce4e5b9ULL;
    z = (z ^ (z >> 27)) * 0x94d049bb133111ebULL;
    return z ^ (z >> 31);
}

/* Seeds from key, entropy and nonce; XORs n bytes in place; returns the check over the plain data. */
static uint64_t seal(const unsigned char key[32], const DATA_BLOB *entropy, uint64_t nonce,
                     unsigned char *data, size_t n, int decrypting)
{
    uint64_t seed = fnv(0xcbf29ce484222325ULL, key, 32), check;
    if (entropy && entropy->pbData) seed = fnv(seed, entropy->pbData, entropy->cbData);
    seed = fnv(seed, (unsigned char *)&nonce, 8);
    check = seed;
    for (size_t i = 0; i < n; i++) {
        unsigned char k = (unsigned char)(mix(seed + 0x9e3779b97f4a7c15ULL * (i / 8 + 1)) >> (8 * (i % 8)));
        if (!decrypting) check = fnv(check, data + i, 1);
        data[i] ^= k;
        if (decrypting) check = fnv(check, data + i, 1);
    }
    return mix(check);
}

int CryptProtectData(DATA_BLOB *in, const void *descr, DATA_BLOB *entropy, void *reserved,
                     void *prompt, uint32_t flags, DATA_BLOB *out)
{
    unsigned char key[32];
    uint64_t nonce, check;
    if (!in || !out || !load_key(key, 1)) { errno = EACCES; return 0; }
    int rnd = open("/dev/urandom", O_RDONLY);
    if (rnd < 0 || read(rnd, &nonce, 8) != 8) { if (rnd >= 0) close(rnd); errno = EIO; return 0; }
    close(rnd);
    out->cbData = in->cbData + 20;
    out->pbData = malloc(out->cbData);
    memcpy(out->pbData, "DPS1", 4);
    memcpy(out->pbData + 4, &nonce, 8);
    memcpy(out->pbData + 20, in->pbData, in->cbData);
    check = seal(key, entropy, nonce, out->pbData + 20, in->cbData, 0);
    memcpy(out->pbData + 12, &check, 8);
    return 1;
}

int CryptUnprotectData(DATA_BLOB *in, void **descr, DATA_BLOB *entropy, void *reserved,
                       void *prompt, uint32_t flags, DATA_BLOB *out)
{
    unsigned char key[32];
    uint64_t nonce, check;
    if (!in || !out || in->cbData < 20 || memcmp(in->pbData, "DPS1", 4)) { errno = EINVAL; return 0; }
    if (!load_key(key, 0)) { errno = ENOENT; return 0; }
    memcpy(&nonce, in->pbData + 4, 8);
    memcpy(&check, in->pbData + 12, 8);
    out->cbData = in->cbData - 20;
    out->pbData = malloc(out->cbData + 1);
    memcpy(out->pbData, in->pbData + 20, out->cbData);
    if (seal(key, entropy, nonce, out->pbData, out->cbData, 1) != check) {
        free(out->pbData);
        out->pbData = NULL;
        out->cbData = 0;
        errno = EINVAL;
        return 0;
    }
    return 1;
}
