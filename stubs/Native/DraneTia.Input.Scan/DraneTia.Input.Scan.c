/* Stand-in for the native scanner plug-in DraneTia.Input.Scan.dll (which drives a scanner through
 * its driver), built for Linux as bin/DraneTia.Input.Scan.dll. It exports only what IPSxCore's
 * BridgeCFactory and BridgeC call, under the names they look up in a 64-bit process.
 *
 * Its scanners are the folders under <root>, the environment variable SCANNER_STANDIN_ROOT or else
 * <temp>/scanner-standin: the scanner setting names the folder, whose TIFF files (in name order)
 * are the sides it feeds, one a Run, each handed in as a copy in <temp> that the core moves away.
 * Simplex: each sheet is frontStreams files; duplex (side Duplex or FlatbedDuplex): frontStreams
 * front files, then rearStreams rear files. After the last file Run hands in nothing (end of the
 * feed). Errors use the codes of ScannerException's table: an unknown scanner "Not found" (3) at
 * Begin, no first file within ScannerTimeout seconds "Time out" (5), a Run that Abort stopped (the
 * user's stop, from another thread while Run waits for paper) or that comes after it "UserCancel"
 * (1). The window handle and abort event handle that Initialize gets are Windows handles: unused.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include <tiffio.h>

enum { USER_CANCEL = 1, NOT_FOUND = 3, TIME_OUT = 5 };

#define MAX_PATH 260

#pragma pack(push, 2)
typedef struct { int16_t Whole; uint16_t Frac; } Fix32;

typedef struct {
	Fix32 XResolution, YResolution;
	int32_t ImageWidth, ImageLength;
	int16_t SamplesPerPixel, BitsPerSample[8], BitsPerPixel;
	uint16_t Planar;
	int16_t PixelType;
	uint16_t Compression;
} ImageInfo;

typedef struct {
	Fix32 Left, Top, Right, Bottom;
	uint32_t DocumentNumber, PageNumber, FrameNumber;
} ImageLayout;

typedef struct {
	uint16_t PixelFlavor, OverScan, Orientation, CameraSide;
	ImageInfo Info;
	ImageLayout Layout;
	uint16_t FileFormat;
	uint16_t EndorserText[512], BarcodeText[1024];
} ScanImageInfo;
#pragma pack(pop)

/* BridgeC's PluginContext, followed by this plug-in's own state. */
typedef struct {
	uint16_t ImageFilePath[MAX_PATH];
	void *Handle;
	ScanImageInfo Info;
	int32_t Error, ExtendedError;
	char **files;
	int count, next, handed, duplex, front, rear, timeout;
	volatile int aborted;
	char folder[4096];
} Context;

typedef struct {
	char scanner[1024];
	int duplex, front, rear, timeout;
} Settings;

static char selected[1024];

/* UTF-16 (what the core passes as LPWStr) to UTF-8, and back. */
static void to_utf8(const uint16_t *s, char *out, size_t size)
{
	size_t n = 0;
	for (; s && *s && n + 4 < size; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (c < 0x80)
			out[n++] = (char)c;
		else if (c < 0x800) {
			out[n++] = (char)(0xC0 | c >> 6);
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			out[n++] = (char)(0xE0 | c >> 12);
			out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			out[n++] = (char)(0xF0 | c >> 18);
			out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
			out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	out[n] = 0;
}

static void to_utf16(const char *s, uint16_t *out, size_t size)
{
	const unsigned char *p = (const unsigned char *)s;
	size_t n = 0;
	while (*p && n + 2 < size) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		c &= more ? 0x3F >> more : 0x7F;
		while (more-- && (*p & 0xC0) == 0x80)
			c = c << 6 | (*p++ & 0x3F);
		if (c >= 0x10000) {
			out[n++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
			out[n++] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
		} else
			out[n++] = (uint16_t)c;
	}
	out[n] = 0;
}

static const char *root(void)
{
	static char path[4096];
	const char *env = getenv("SCANNER_STANDIN_ROOT");
	if (env && *env)
		return env;
	const char *tmp = getenv("TMPDIR");
	snprintf(path, sizeof path, "%s/scanner-standin", tmp && *tmp ? tmp : "/tmp");
	return path;
}

void *DraneTiaCreateSettings(void)
{
	Settings *settings = calloc(1, sizeof(Settings));
	settings->front = settings->rear = settings->timeout = 1;
	return settings;
}

const char *DraneTiaGetCategory(void)
{
	return "Input";
}

void DraneTiaInitialize(void *parameters)
{
	(void)parameters;
}

void DraneTiaDispose(void)
{
}

static void set_scanner(Settings *settings, const char *name)
{
	snprintf(settings->scanner, sizeof settings->scanner, "%s", name);
	snprintf(selected, sizeof selected, "%s", name);
}

int DraneTiaSetOption(Settings *settings, const uint16_t *name, const uint16_t *value)
{
	char option[256], text[1024];
	to_utf8(name, option, sizeof option);
	to_utf8(value, text, sizeof text);
	if (!strcmp(option, "Scanner"))
		set_scanner(settings, text);
	else if (!strcmp(option, "ScannerTimeout"))
		settings->timeout = value ? atoi(text) : settings->timeout;
	else
		return 0;
	return 1;
}

/* An attribute of the first Plugin element of an XML file the core wrote (XmlWriter: double
 * quotes, the XML escapes), or NULL. */
static char *attribute(const char *xml, const char *name, char *out, size_t size)
{
	const char *element = strstr(xml, "<Plugin"), *end = element ? strchr(element, '>') : NULL;
	char key[128];
	snprintf(key, sizeof key, " %s=\"", name);
	const char *p = element ? strstr(element, key) : NULL;
	if (!p || p > end)
		return NULL;
	size_t n = 0;
	for (p += strlen(key); *p && *p != '"' && n + 5 < size; p++) {
		if (*p != '&') {
			out[n++] = *p;
			continue;
		}
		static const char *names[] = { "&amp;", "&lt;", "&gt;", "&quot;", "&apos;" }, chars[] = "&<>\"'";
		int i = 0;
		while (i < 5 && strncmp(p, names[i], strlen(names[i])))
			i++;
		if (i < 5) {
			out[n++] = chars[i];
			p += strlen(names[i]) - 1;
		} else if (p[1] == '#') {
			unsigned c = p[2] == 'x' ? (unsigned)strtoul(p + 3, NULL, 16) : (unsigned)strtoul(p + 2, NULL, 10);
			uint16_t wide[2] = { (uint16_t)c, 0 };
			char utf8[8];
			to_utf8(wide, utf8, sizeof utf8);
			for (char *u = utf8; *u; u++)
				out[n++] = *u;
			p = strchr(p, ';');
		}
	}
	out[n] = 0;
	return out;
}

/* The options the core writes for the plug-in (SendOptionsToScanner): scanner, side, streams. */
int DraneTiaLoadSettings(Settings *settings, const uint16_t *path, const uint16_t *guid)
{
	char name[4096], value[1024];
	(void)guid;
	to_utf8(path, name, sizeof name);
	FILE *file = fopen(name, "rb");
	if (!file)
		return 0;
	char *xml = calloc(1, 1 << 20);
	fread(xml, 1, (1 << 20) - 1, file);
	fclose(file);
	if (attribute(xml, "scanner", value, sizeof value))
		set_scanner(settings, value);
	if (attribute(xml, "side", value, sizeof value))
		settings->duplex = !strcmp(value, "Duplex") || !strcmp(value, "FlatbedDuplex");
	if (attribute(xml, "frontStreams", value, sizeof value))
		settings->front = atoi(value) > 0 ? atoi(value) : 1;
	if (attribute(xml, "rearStreams", value, sizeof value))
		settings->rear = atoi(value) > 0 ? atoi(value) : 1;
	free(xml);
	return 1;
}

/* The scanners: the folders under the root, as a NULL-ended array the core frees. */
char **DraneTiaGetScannerList(int option)
{
	(void)option;
	struct dirent **entries;
	int count = scandir(root(), &entries, NULL, alphasort), n = 0;
	char **list = calloc(count > 0 ? count + 1 : 1, sizeof(char *));
	for (int i = 0; i < count; i++) {
		char path[4096];
		struct stat st;
		snprintf(path, sizeof path, "%s/%s", root(), entries[i]->d_name);
		if (entries[i]->d_name[0] != '.' && !stat(path, &st) && S_ISDIR(st.st_mode))
			list[n++] = strdup(entries[i]->d_name);
		free(entries[i]);
	}
	if (count > 0)
		free(entries);
	return list;
}

char *DraneTiaGetSelectedScanner(void)
{
	return *selected ? strdup(selected) : NULL;
}

static void list_files(Context *context)
{
	struct dirent **entries;
	for (int i = 0; i < context->count; i++)
		free(context->files[i]);
	free(context->files);
	context->files = NULL;
	context->count = context->next = 0;
	int count = scandir(context->folder, &entries, NULL, alphasort);
	if (count <= 0)
		return;
	context->files = calloc(count, sizeof(char *));
	for (int i = 0; i < count; i++) {
		char path[sizeof context->folder + 256];
		struct stat st;
		snprintf(path, sizeof path, "%s/%s", context->folder, entries[i]->d_name);
		if (!stat(path, &st) && S_ISREG(st.st_mode))
			context->files[context->count++] = strdup(path);
		free(entries[i]);
	}
	free(entries);
}

void *DraneTiaBegin(Settings *settings)
{
	Context *context = calloc(1, sizeof(Context));
	struct stat st;
	context->duplex = settings->duplex;
	context->front = settings->front;
	context->rear = settings->rear;
	context->timeout = settings->timeout;
	snprintf(context->folder, sizeof context->folder, "%s/%s", root(), settings->scanner);
	if (!*settings->scanner || strchr(settings->scanner, '/') || stat(context->folder, &st) || !S_ISDIR(st.st_mode))
		context->Error = NOT_FOUND;
	else
		list_files(context);
	TIFFSetErrorHandler(NULL);
	TIFFSetWarningHandler(NULL);
	return context;
}

/* One side: the next TIFF file, its image information read with libtiff. */
void DraneTiaRun(Context *context)
{
	ScanImageInfo *info = &context->Info;
	memset(context->ImageFilePath, 0, sizeof context->ImageFilePath);
	memset(info, 0, sizeof *info);
	/* Waiting for the first sheet up to the timeout; after one, no file left is the end of the feed. */
	time_t start = time(NULL);
	TIFF *tiff = NULL;
	for (;;) {
		if (context->aborted) {
			context->Error = USER_CANCEL;
			return;
		}
		while (!tiff && context->next < context->count)
			tiff = TIFFOpen(context->files[context->next++], "r");
		if (tiff || context->handed)
			break;
		if (time(NULL) - start >= context->timeout) {
			context->Error = TIME_OUT;
			return;
		}
		usleep(100000);
		list_files(context);
	}
	if (!tiff)
		return;
	const char *source = context->files[context->next - 1];
	uint32_t width = 0, length = 0;
	uint16_t bits = 1, samples = 1, compression = 1, unit = RESUNIT_INCH;
	float xres = 0, yres = 0;
	TIFFGetField(tiff, TIFFTAG_IMAGEWIDTH, &width);
	TIFFGetField(tiff, TIFFTAG_IMAGELENGTH, &length);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_BITSPERSAMPLE, &bits);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_SAMPLESPERPIXEL, &samples);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_COMPRESSION, &compression);
	TIFFGetFieldDefaulted(tiff, TIFFTAG_RESOLUTIONUNIT, &unit);
	TIFFGetField(tiff, TIFFTAG_XRESOLUTION, &xres);
	TIFFGetField(tiff, TIFFTAG_YRESOLUTION, &yres);
	TIFFClose(tiff);
	if (unit == RESUNIT_CENTIMETER) {
		xres *= 2.54f;
		yres *= 2.54f;
	}

	int sheet = context->duplex ? context->front + context->rear : context->front, side = context->handed % sheet;
	info->CameraSide = side < context->front ? 1 : 2;
	info->Layout.DocumentNumber = 1;
	info->Layout.PageNumber = (uint32_t)(context->handed / sheet + 1);
	info->Layout.FrameNumber = 1;
	info->Info.XResolution.Whole = (int16_t)(xres + 0.5f);
	info->Info.YResolution.Whole = (int16_t)(yres + 0.5f);
	info->Info.ImageWidth = (int32_t)width;
	info->Info.ImageLength = (int32_t)length;
	info->Info.SamplesPerPixel = (int16_t)samples;
	for (int i = 0; i < samples && i < 8; i++)
		info->Info.BitsPerSample[i] = (int16_t)bits;
	info->Info.BitsPerPixel = (int16_t)(bits * samples);
	info->Info.PixelType = (int16_t)(bits == 1 && samples == 1 ? 0 : samples == 1 ? 1 : 2);
	info->Info.Compression = compression;

	/* The copy the core moves into its batch. */
	char copy[4096];
	const char *tmp = getenv("TMPDIR");
	snprintf(copy, sizeof copy, "%s/scan-XXXXXX.tif", tmp && *tmp ? tmp : "/tmp");
	int out = mkstemps(copy, 4);
	FILE *in = fopen(source, "rb");
	char buffer[65536];
	size_t n;
	while (in && out >= 0 && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
		if (write(out, buffer, n) != (ssize_t)n)
			break;
	if (in)
		fclose(in);
	if (out >= 0)
		close(out);
	to_utf16(copy, context->ImageFilePath, MAX_PATH);
	context->handed++;
}

void DraneTiaAbort(Context *context)
{
	context->aborted = 1;
}

void DraneTiaEnd(Context *context)
{
	(void)context;
}

void DraneTiaFree(Context *context)
{
	if (!context)
		return;
	for (int i = 0; i < context->count; i++)
		free(context->files[i]);
	free(context->files);
	free(context);
}
