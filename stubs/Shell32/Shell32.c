/*
 * Stand-in for Windows' Shell32.dll on other systems: only SHGetKnownFolderPath, the one function
 * that BasicVirusCheckAPI.Logger calls, and only for FOLDERID_ProgramData, which it answers with the
 * value of the ProgramData environment variable. Shell32.targets builds it with gcc as Shell32.dll.so.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define E_FAIL ((int)0x80004005)

/* {62AB5D82-FDC1-4DC3-A9DD-070D1D495D97} as it lies in memory */
static const unsigned char FOLDERID_PROGRAMDATA[16] =
{
    0x82, 0x5D, 0xAB, 0x62, 0xC1, 0xFD, 0xC3, 0x4D, 0xA9, 0xDD, 0x07, 0x0D, 0x1D, 0x49, 0x5D, 0x97
};

/* Answers the folder as a NUL-ended UTF-16 string allocated with malloc; the caller frees it. */
int SHGetKnownFolderPath(const void *rfid, unsigned flags, void *token, uint16_t **path)
{
    const unsigned char *value = (const unsigned char *)getenv("ProgramData");
    uint16_t *result;
    size_t length = 0;

    (void)flags;
    (void)token;
    *path = NULL;
    if (rfid == NULL || memcmp(rfid, FOLDERID_PROGRAMDATA, sizeof FOLDERID_PROGRAMDATA) != 0 || value == NULL)
    {
        return E_FAIL;
    }

    /* UTF-16 never needs more units than UTF-8 needs bytes. */
    result = malloc((strlen((const char *)value) + 1) * sizeof *result);
    if (result == NULL)
    {
        return E_FAIL;
    }

    while (*value != 0)
    {
        uint32_t codePoint = *value++;
        int more = codePoint >= 0xF0 ? 3 : codePoint >= 0xE0 ? 2 : codePoint >= 0xC0 ? 1 : 0;

        codePoint &= more == 0 ? 0x7F : 0xFF >> (more + 2);
        while (more-- > 0 && (*value & 0xC0) == 0x80)
        {
            codePoint = (codePoint << 6) | (*value++ & 0x3F);
        }

        if (codePoint >= 0x10000)
        {
            codePoint -= 0x10000;
            result[length++] = (uint16_t)(0xD800 | (codePoint >> 10));
            codePoint = 0xDC00 | (codePoint & 0x3FF);
        }
        result[length++] = (uint16_t)codePoint;
    }

    result[length] = 0;
    *path = result;
    return 0;
}
