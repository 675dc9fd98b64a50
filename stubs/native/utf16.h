/* UTF-16 (wchar_t on Windows) to a malloc'ed UTF-8 string, for the C stand-ins in this folder;
 * surrogate pairs become one 4-byte sequence, a null string gives "". */
#ifndef STUBS_UTF16_H
#define STUBS_UTF16_H
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static char *narrow(const uint16_t *w)
{
    if (!w)
        return strdup("");
    size_t n = 0;
    while (w[n])
        n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) {
            *o++ = c;
        } else if (c < 0x800) {
            *o++ = 0xC0 | c >> 6;
            *o++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *o++ = 0xE0 | c >> 12;
            *o++ = 0x80 | (c >> 6 & 0x3F);
            *o++ = 0x80 | (c & 0x3F);
        } else {
            *o++ = 0xF0 | c >> 18;
            *o++ = 0x80 | (c >> 12 & 0x3F);
            *o++ = 0x80 | (c >> 6 & 0x3F);
            *o++ = 0x80 | (c & 0x3F);
        }
    }
    *o = 0;
    return out;
}

#endif
