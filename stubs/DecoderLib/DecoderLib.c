/*
 * Stand-in for the native audio codec library DecoderLib.dll (not the vendor's library). It holds the
 * four calls the gateway declares (DEC_CreateAudio, DEC_Release, DEC_DecodeAudio, DEC_EncodeAudio)
 * and does real G.711 coding between 16-bit little-endian PCM and one byte per sample:
 * codec id 4096 is mu-law, 4097 is A-law (the ids AudioCapture passes). Other ids are not
 * supported: DEC_CreateAudio returns NULL for them. Built as libDecoderLib.so, the name Mono finds
 * for DllImport("DecoderLib.dll") beside the calling assembly.
 */
#include <stdlib.h>

#define DEC_G711_ULAW 4096
#define DEC_G711_ALAW 4097

typedef struct { int nType; } DEC_AUDIO;

static int segment(int val, const int *end)
{
    int i;
    for (i = 0; i < 8; i++)
        if (val <= end[i])
            return i;
    return 8;
}

static unsigned char linear2ulaw(int pcm)
{
    static const int seg_uend[8] = { 0x3F, 0x7F, 0xFF, 0x1FF, 0x3FF, 0x7FF, 0xFFF, 0x1FFF };
    int mask, seg;

    pcm >>= 2;
    if (pcm < 0) { pcm = -pcm; mask = 0x7F; } else mask = 0xFF;
    if (pcm > 8159) pcm = 8159;
    pcm += 0x84 >> 2;
    seg = segment(pcm, seg_uend);
    if (seg >= 8)
        return (unsigned char)(0x7F ^ mask);
    return (unsigned char)(((seg << 4) | ((pcm >> (seg + 1)) & 0xF)) ^ mask);
}

static int ulaw2linear(unsigned char u)
{
    int t;
    u = ~u;
    t = ((u & 0x0F) << 3) + 0x84;
    t <<= (u & 0x70) >> 4;
    return (u & 0x80) ? (0x84 - t) : (t - 0x84);
}

static unsigned char linear2alaw(int pcm)
{
    static const int seg_aend[8] = { 0x1F, 0x3F, 0x7F, 0xFF, 0x1FF, 0x3FF, 0x7FF, 0xFFF };
    int mask, seg, aval;

    pcm >>= 3;
    if (pcm >= 0) mask = 0xD5; else { mask = 0x55; pcm = -pcm - 1; }
    seg = segment(pcm, seg_aend);
    if (seg >= 8)
        return (unsigned char)(0x7F ^ mask);
    aval = seg << 4;
    aval |= (seg < 2) ? ((pcm >> 1) & 0x0F) : ((pcm >> seg) & 0x0F);
    return (unsigned char)(aval ^ mask);
}

static int alaw2linear(unsigned char a)
{
    int t, seg;
    a ^= 0x55;
    t = (a & 0x0F) << 4;
    seg = (a & 0x70) >> 4;
    if (seg == 0) t += 8;
    else { t += 0x108; if (seg > 1) t <<= seg - 1; }
    return (a & 0x80) ? t : -t;
}

void *DEC_CreateAudio(int nDecType)
{
    DEC_AUDIO *dec;
    if (nDecType != DEC_G711_ULAW && nDecType != DEC_G711_ALAW)
        return NULL;
    dec = (DEC_AUDIO *)malloc(sizeof(DEC_AUDIO));
    if (dec != NULL)
        dec->nType = nDecType;
    return dec;
}

void DEC_Release(void *hDecID)
{
    free(hDecID);
}

/* G.711 bytes to PCM. *pnOutLength: room in pOutBuf on entry, bytes written on return.
   Returns 0, or -1 for a bad argument or too little room (then *pnOutLength is the room needed).
   nKbps and nHz are fixed for G.711 (64 kbps, 8000 Hz) and not needed. */
int DEC_DecodeAudio(void *hDecID, int nKbps, int nHz, const unsigned char *pInBuf, int nInLength,
                    unsigned char *pOutBuf, int *pnOutLength)
{
    DEC_AUDIO *dec = (DEC_AUDIO *)hDecID;
    int i, s;
    if (dec == NULL || pInBuf == NULL || pOutBuf == NULL || pnOutLength == NULL || nInLength < 0)
        return -1;
    if (*pnOutLength < nInLength * 2) { *pnOutLength = nInLength * 2; return -1; }
    for (i = 0; i < nInLength; i++)
    {
        s = dec->nType == DEC_G711_ULAW ? ulaw2linear(pInBuf[i]) : alaw2linear(pInBuf[i]);
        pOutBuf[2 * i] = (unsigned char)(s & 0xFF);
        pOutBuf[2 * i + 1] = (unsigned char)((s >> 8) & 0xFF);
    }
    *pnOutLength = nInLength * 2;
    return 0;
}

/* PCM to G.711 bytes, one per 16-bit sample (an odd last byte is left out). *pnOutLength as above. */
int DEC_EncodeAudio(void *hDecID, const unsigned char *pInBuf, int nInLength, unsigned char *pOutBuf,
                    int *pnOutLength)
{
    DEC_AUDIO *dec = (DEC_AUDIO *)hDecID;
    int i, n = nInLength / 2;
    short s;
    if (dec == NULL || pInBuf == NULL || pOutBuf == NULL || pnOutLength == NULL || nInLength < 0)
        return -1;
    if (*pnOutLength < n) { *pnOutLength = n; return -1; }
    for (i = 0; i < n; i++)
    {
        s = (short)(pInBuf[2 * i] | (pInBuf[2 * i + 1] << 8));
        pOutBuf[i] = dec->nType == DEC_G711_ULAW ? linear2ulaw(s) : linear2alaw(s);
    }
    *pnOutLength = n;
    return 0;
}
