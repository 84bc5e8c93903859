/*
 * Stand-in for the Windows Installer engine (msi.dll), which is not on this machine: only
 * MsiGetPropertyW, the one function that the DTF Session.CustomActionData property calls.
 * A property's value is the environment variable of the same name (empty when unset), returned
 * as UTF-16 with the engine's buffer-size protocol. Built with gcc into libmsi.so, which Mono
 * loads for DllImport("msi.dll").
 */
#include <stdint.h>
#include <stdlib.h>

#define ERROR_SUCCESS 0u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_MORE_DATA 234u

typedef uint16_t WCHAR;

/* Decodes UTF-8 into UTF-16; counts the code units when out is NULL. */
static size_t utf8_to_utf16(const unsigned char *in, WCHAR *out)
{
    size_t n = 0;
    while (*in) {
        uint32_t c = *in++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= extra ? (0x3Fu >> extra) : 0x7Fu;
        for (; extra > 0 && (*in & 0xC0) == 0x80; extra--)
            c = (c << 6) | (*in++ & 0x3Fu);
        if (c >= 0x10000) {
            if (out) {
                out[n] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
                out[n + 1] = (WCHAR)(0xDC00 + ((c - 0x10000) & 0x3FF));
            }
            n += 2;
        } else {
            if (out)
                out[n] = (WCHAR)c;
            n++;
        }
    }
    return n;
}

uint32_t MsiGetPropertyW(uint32_t hInstall, const WCHAR *szName, WCHAR *szValueBuf, uint32_t *pcchValueBuf)
{
    char name[256];
    size_t i;
    (void)hInstall;

    if (szName == NULL)
        return ERROR_INVALID_PARAMETER;
    for (i = 0; szName[i] != 0 && i < sizeof(name) - 1; i++)
        name[i] = (char)szName[i];
    name[i] = '\0';

    const char *value = getenv(name);
    if (value == NULL)
        value = "";

    WCHAR *wide = malloc((utf8_to_utf16((const unsigned char *)value, NULL) + 1) * sizeof(WCHAR));
    if (wide == NULL)
        return ERROR_INVALID_PARAMETER;
    size_t length = utf8_to_utf16((const unsigned char *)value, wide);

    uint32_t result = ERROR_SUCCESS;
    if (szValueBuf != NULL) {
        if (pcchValueBuf == NULL) {
            free(wide);
            return ERROR_INVALID_PARAMETER;
        }
        /* The buffer holds *pcchValueBuf characters, the terminating null included. */
        size_t copied = length;
        if (*pcchValueBuf <= length) {
            result = ERROR_MORE_DATA;
            copied = *pcchValueBuf > 0 ? *pcchValueBuf - 1 : 0;
        }
        if (*pcchValueBuf > 0) {
            for (i = 0; i < copied; i++)
                szValueBuf[i] = wide[i];
            szValueBuf[copied] = 0;
        }
    }
    if (pcchValueBuf != NULL)
        *pcchValueBuf = (uint32_t)length;
    free(wide);
    return result;
}
