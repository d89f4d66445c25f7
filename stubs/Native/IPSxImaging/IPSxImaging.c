/* Stand-in for the program's native imaging library IPSxImaging.dll (unpacked from
   Plugins/plugins.zip on a real installation): only IPSxSave, which IPSxCore's IdrsImage.Extensions.Save
   calls to write an engine image's pixels into a TIFF file with libtiff. A page saved into a file
   that already holds pages is added after them, so one file a document becomes multi-page.
   The pixels are as the engine image keeps them: 1 bpp rows with a set bit meaning black, 8 bpp
   grey, 24 bpp R, G, B; each row `stride` bytes. `format` 0 is TIFF, the only one callers pass;
   `compression` is the TIFF compression code (1 none, 4 Group 4, 5 LZW, 7 JPEG...) and `quality`
   the JPEG quality. Gives a non-zero value when the page was written, zero otherwise. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <tiffio.h>

/* The file name comes as UTF-16 (CharSet.Unicode); libtiff takes UTF-8. A backslash separates
   folders, as in the Windows paths the callers build. */
static char *to_utf8(const uint16_t *s)
{
    size_t n = 0, i = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1);
    if (!out) return NULL;
    for (size_t k = 0; k < n; k++) {
        uint32_t c = s[k];
        if (c >= 0xD800 && c < 0xDC00 && k + 1 < n && s[k + 1] >= 0xDC00 && s[k + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++k] - 0xDC00);
        if (c == '\\') out[i++] = '/';
        else if (c < 0x80) out[i++] = (char)c;
        else if (c < 0x800) { out[i++] = 0xC0 | (c >> 6); out[i++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[i++] = 0xE0 | (c >> 12); out[i++] = 0x80 | ((c >> 6) & 0x3F); out[i++] = 0x80 | (c & 0x3F); }
        else { out[i++] = 0xF0 | (c >> 18); out[i++] = 0x80 | ((c >> 12) & 0x3F); out[i++] = 0x80 | ((c >> 6) & 0x3F); out[i++] = 0x80 | (c & 0x3F); }
    }
    out[i] = 0;
    return out;
}

void *IPSxSave(const uint8_t *buffer, const uint16_t *filename, int bpp, int width, int height, int stride,
               int resolution, int format, unsigned int compression, unsigned int quality)
{
    if (!buffer || !filename || format != 0 || width <= 0 || height <= 0 || (bpp != 1 && bpp != 8 && bpp != 24))
        return NULL;
    /* The CCITT codings hold 1 bpp pages only, JPEG grey and colour ones only; a page the
       compression can't hold, or one this libtiff lacks, is written uncompressed. */
    int ccitt = compression == COMPRESSION_CCITTRLE || compression == COMPRESSION_CCITTFAX3 ||
                compression == COMPRESSION_CCITTFAX4 || compression == COMPRESSION_CCITTRLEW;
    int jpeg = compression == COMPRESSION_JPEG || compression == COMPRESSION_OJPEG;
    if (compression == COMPRESSION_OJPEG)
        compression = COMPRESSION_JPEG;
    if ((ccitt && bpp != 1) || (jpeg && bpp == 1) || !TIFFIsCODECConfigured((uint16_t)compression))
        compression = COMPRESSION_NONE;

    char *path = to_utf8(filename);
    if (!path) return NULL;
    TIFF *tif = TIFFOpen(path, "a");
    free(path);
    if (!tif) return NULL;

    int ok = 1;
    TIFFSetField(tif, TIFFTAG_SUBFILETYPE, FILETYPE_PAGE);
    TIFFSetField(tif, TIFFTAG_IMAGEWIDTH, (uint32_t)width);
    TIFFSetField(tif, TIFFTAG_IMAGELENGTH, (uint32_t)height);
    TIFFSetField(tif, TIFFTAG_BITSPERSAMPLE, bpp == 1 ? 1 : 8);
    TIFFSetField(tif, TIFFTAG_SAMPLESPERPIXEL, bpp == 24 ? 3 : 1);
    TIFFSetField(tif, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
    TIFFSetField(tif, TIFFTAG_PHOTOMETRIC, bpp == 1 ? PHOTOMETRIC_MINISWHITE : bpp == 8 ? PHOTOMETRIC_MINISBLACK : PHOTOMETRIC_RGB);
    TIFFSetField(tif, TIFFTAG_COMPRESSION, (uint16_t)compression);
    if (compression == COMPRESSION_JPEG && quality > 0 && quality <= 100)
        TIFFSetField(tif, TIFFTAG_JPEGQUALITY, (int)quality);
    if (resolution > 0) {
        TIFFSetField(tif, TIFFTAG_XRESOLUTION, (float)resolution);
        TIFFSetField(tif, TIFFTAG_YRESOLUTION, (float)resolution);
        TIFFSetField(tif, TIFFTAG_RESOLUTIONUNIT, RESUNIT_INCH);
    }
    TIFFSetField(tif, TIFFTAG_ROWSPERSTRIP, TIFFDefaultStripSize(tif, 0));

    /* Encoders may change the row they are given: each row is copied first. */
    tmsize_t size = TIFFScanlineSize(tif);
    uint8_t *row = malloc(size);
    if (!row || size > stride) ok = 0;
    for (int y = 0; ok && y < height; y++) {
        memcpy(row, buffer + (size_t)y * stride, size);
        if (TIFFWriteScanline(tif, row, (uint32_t)y, 0) < 0)
            ok = 0;
    }
    free(row);
    if (ok && !TIFFWriteDirectory(tif))
        ok = 0;
    TIFFClose(tif);
    return ok ? (void *)1 : NULL;
}
