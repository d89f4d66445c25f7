/*
 * Stand-in for the program's native fingerprint library IPSxFingerprint.dll, which is not in the
 * tree: the 12 functions IPSxCore's XFingerPrint (XFingerprint.cs) imports.
 *
 * A fingerprint is the ink layout of a page: the 1-bit page (a set bit is black, the rows of
 * buffer size / height bytes, as the IDRSNET stand-in keeps them) cut into a GRID x GRID grid, the
 * share of black pixels in each cell. Training keeps named fingerprints and writes or reads them
 * as a repository file; classifying compares a page's fingerprint with every trained one, with a
 * confidence of 100 * sum(min) / sum(max) over the cells (100 for two empty pages), best first,
 * and matches the best one when it reaches MATCH. The execution time limit and the working
 * directory are not needed here. Strings are UTF-16 (CharSet.Unicode), the error text ANSI; a
 * returned string is allocated with malloc, which the runtime frees.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define GRID 32
#define CELLS (GRID * GRID)
#define MATCH 50

typedef struct {
    uint16_t *name;
    float cells[CELLS];
} print_t;

typedef struct {
    print_t *items;
    int count;
} set_t;

typedef struct {
    set_t train, classify;
    float page[CELLS];
    int *order, *score;
    int matches;
} engine_t;

static char last_error[512] = "";
static const uint16_t empty[1] = { 0 };

static void fail(const char *what, const char *detail)
{
    snprintf(last_error, sizeof last_error, "%s%s%s", what, detail ? ": " : "", detail ? detail : "");
}

static size_t length16(const uint16_t *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

static uint16_t *copy16(const uint16_t *s, size_t n)
{
    uint16_t *copy = malloc((n + 1) * sizeof *copy);
    memcpy(copy, s, n * sizeof *copy);
    copy[n] = 0;
    return copy;
}

/* UTF-16 path to the UTF-8 one the file system takes. */
static char *utf8(const uint16_t *s)
{
    size_t n = length16(s), o = 0;
    char *out = malloc(4 * n + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80)
            out[o++] = (char)c;
        else if (c < 0x800) {
            out[o++] = (char)(0xC0 | c >> 6);
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | c >> 12);
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | c >> 18);
            out[o++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

static void clear(set_t *set)
{
    for (int i = 0; i < set->count; i++)
        free(set->items[i].name);
    free(set->items);
    set->items = NULL;
    set->count = 0;
}

static void add(set_t *set, const uint16_t *name, size_t n, const float *cells)
{
    set->items = realloc(set->items, (set->count + 1) * sizeof *set->items);
    print_t *p = &set->items[set->count++];
    p->name = copy16(name, n);
    memcpy(p->cells, cells, sizeof p->cells);
}

/* The share of black pixels in each grid cell; 0 when the buffer does not fit the size. */
static int layout(const uint8_t *pixels, int size, int width, int height, float *cells)
{
    static long black[CELLS], total[CELLS];
    if (!pixels || width <= 0 || height <= 0 || size < height || (size / height) * 8 < width) {
        fail("Invalid pixel array", NULL);
        return 0;
    }
    int stride = size / height;
    memset(black, 0, sizeof black);
    memset(total, 0, sizeof total);
    for (int y = 0; y < height; y++) {
        const uint8_t *row = pixels + (long)y * stride;
        int cy = (int)((long)y * GRID / height) * GRID;
        for (int x = 0; x < width; x++) {
            int c = cy + (int)((long)x * GRID / width);
            total[c]++;
            if (row[x >> 3] & (0x80 >> (x & 7)))
                black[c]++;
        }
    }
    for (int c = 0; c < CELLS; c++)
        cells[c] = total[c] ? (float)black[c] / total[c] : 0;
    return 1;
}

static int similarity(const float *a, const float *b)
{
    double low = 0, high = 0;
    for (int c = 0; c < CELLS; c++) {
        low += a[c] < b[c] ? a[c] : b[c];
        high += a[c] > b[c] ? a[c] : b[c];
    }
    return high > 0 ? (int)(100 * low / high + 0.5) : 100;
}

static int write_set(const set_t *set, const uint16_t *path16)
{
    char *path = utf8(path16);
    FILE *f = fopen(path, "wb");
    if (!f) {
        fail("Cannot write the repository", path);
        free(path);
        return 0;
    }
    fwrite("IPSXFP01", 1, 8, f);
    int32_t count = set->count;
    fwrite(&count, sizeof count, 1, f);
    for (int i = 0; i < set->count; i++) {
        int32_t n = (int32_t)length16(set->items[i].name);
        fwrite(&n, sizeof n, 1, f);
        fwrite(set->items[i].name, sizeof(uint16_t), n, f);
        fwrite(set->items[i].cells, sizeof(float), CELLS, f);
    }
    fclose(f);
    free(path);
    return 1;
}

static int read_set(set_t *set, const uint16_t *path16)
{
    char *path = utf8(path16);
    FILE *f = fopen(path, "rb");
    char magic[8];
    int32_t count = 0;
    int ok = f && fread(magic, 1, 8, f) == 8 && !memcmp(magic, "IPSXFP01", 8) && fread(&count, sizeof count, 1, f) == 1 && count >= 0;
    for (int i = 0; ok && i < count; i++) {
        int32_t n;
        float cells[CELLS];
        ok = fread(&n, sizeof n, 1, f) == 1 && n >= 0 && n < 4096;
        uint16_t *name = ok ? malloc((n + 1) * sizeof *name) : NULL;
        ok = ok && fread(name, sizeof *name, n, f) == (size_t)n && fread(cells, sizeof(float), CELLS, f) == CELLS;
        if (ok)
            add(set, name, n, cells);
        free(name);
    }
    if (!ok)
        fail("Cannot read the repository", path);
    if (f)
        fclose(f);
    free(path);
    return ok;
}

static void copy_name(const uint16_t *name, uint16_t *out, int size)
{
    if (!out || size <= 0)
        return;
    size_t n = length16(name);
    if (n > (size_t)size - 1)
        n = size - 1;
    memcpy(out, name, n * sizeof *out);
    out[n] = 0;
}

char *fnIPSxFingerprintGetLastError(void)
{
    return strdup(last_error);
}

void *fnIPSxFingerprintInitialise(int limitExecutionTime, const uint16_t *workingDirectory)
{
    (void)limitExecutionTime;
    (void)workingDirectory;
    return calloc(1, sizeof(engine_t));
}

void fnIPSxFingerprintTrainAddFingerprintFromArray(engine_t *e, const uint16_t *name, const uint8_t *pixels, int size, int width, int height, int resolutionX, int resolutionY)
{
    float cells[CELLS];
    (void)resolutionX;
    (void)resolutionY;
    if (e && name && layout(pixels, size, width, height, cells))
        add(&e->train, name, length16(name), cells);
}

void fnIPSxFingerprintTrainReadRepositoryFile(engine_t *e, const uint16_t *path)
{
    if (e && path)
        read_set(&e->train, path);
}

void fnIPSxFingerprintTrainClearFingerprints(engine_t *e)
{
    if (e)
        clear(&e->train);
}

void fnIPSxFingerprintTrainWriteRepositoryFile(engine_t *e, const uint16_t *path, int loadInClassify)
{
    if (!e || !path || !write_set(&e->train, path) || !loadInClassify)
        return;
    clear(&e->classify);
    for (int i = 0; i < e->train.count; i++)
        add(&e->classify, e->train.items[i].name, length16(e->train.items[i].name), e->train.items[i].cells);
}

void fnIPSxFingerprintClassifyReadRepositoryFile(engine_t *e, const uint16_t *path)
{
    if (!e || !path)
        return;
    clear(&e->classify);
    read_set(&e->classify, path);
}

int fnIPSxFingerprintClassifyCreateFingerprintFromArray(engine_t *e, const uint8_t *pixels, int size, int width, int height, int resolutionX, int resolutionY)
{
    (void)resolutionX;
    (void)resolutionY;
    if (!e)
        return 0;
    e->matches = 0;
    return layout(pixels, size, width, height, e->page);
}

/* Scores the page against every trained fingerprint, best first; the best one's name when it
   reaches MATCH. */
int fnIPSxFingerprintClassifyMatchFingerprints(engine_t *e, uint16_t *name, int size)
{
    if (!e)
        return 0;
    int n = e->classify.count;
    e->order = realloc(e->order, (n + 1) * sizeof(int));
    e->score = realloc(e->score, (n + 1) * sizeof(int));
    for (int i = 0; i < n; i++) {
        int s = similarity(e->page, e->classify.items[i].cells), j = i;
        for (; j > 0 && e->score[j - 1] < s; j--) {
            e->score[j] = e->score[j - 1];
            e->order[j] = e->order[j - 1];
        }
        e->score[j] = s;
        e->order[j] = i;
    }
    e->matches = n;
    copy_name(empty, name, size);
    if (n == 0 || e->score[0] < MATCH)
        return 0;
    copy_name(e->classify.items[e->order[0]].name, name, size);
    return 1;
}

int fnIPSxFingerprintClassifyGetMatchCount(engine_t *e)
{
    return e ? e->matches : 0;
}

int fnIPSxFingerprintClassifyGetMatchResult(engine_t *e, int index)
{
    return e && index >= 0 && index < e->matches ? e->score[index] : 0;
}

void fnIPSxFingerprintClassifyGetMatchName(engine_t *e, int index, uint16_t *name, int size)
{
    if (e && index >= 0 && index < e->matches)
        copy_name(e->classify.items[e->order[index]].name, name, size);
    else
        copy_name(empty, name, size);
}
