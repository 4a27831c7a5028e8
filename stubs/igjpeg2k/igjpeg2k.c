/*
 * Stand-in for igjpeg2knu.dll, the native JPEG 2000 codec that 059_ImageGear (Grading.Jpeg2kNative)
 * calls. It is a small working replacement: the 11 entry points 059 imports, reading and writing
 * JP2 and JPX files and raw J2K codestreams for real, handing the codestream coding on to Debian's
 * OpenJPEG (libopenjp2-7). The JP2/JPX boxes around the codestream are read and written here.
 *
 * The codec reaches the managed side only through the callbacks init_j2k8 registers and the
 * GCHandle pointers 059 passes in (`ios` for its Jpeg2kNative.PageContext, `dib` for a
 * Jpeg2kNative.DibHandle). The 36 callback slots keep init_j2k8's parameter order; what each slot
 * does is what 059 registers in it (several of its parameter names say otherwise):
 *
 *   1 read(ios, buf, n) -> bytes read      2 write(ios, buf, n) -> n, 0 on failure
 *   3 seek                                 4 tell(ios) -> stream position
 *   5 create dib(&dib, w, h, colorSpace, channelCount, int depths[channelCount]) -> 0
 *   6 free dib(dib)                        7 dib of the page to save(ios, &dib, 0, 0, compression, 0)
 *   8 set resolution(dib, int[5])          12 width(dib)   13 height(dib)   14 depth(dib)
 *   15 colour space(dib)                   16 channel count(dib)            11 signed(dib, &int)
 *   10 set signed(dib, int)                21 metadata event(ios, tag, format, name, id, type, ...)
 *   24 row write(ios, row bytes, row, byte count)    25 row read(ios, row, &row bytes) -> 0 = ok
 *   26 page attribute(ios, 4, int[5]): resolution    27 set palette(dib, entries, count)
 *   28 get palette(dib, entries, count)   29 palette size in bytes(dib)
 *   30 error(code, text): raises the managed error (does not return)
 *   33 set page ICC profile(ios, icc, size)          34 get page ICC profile(ios, &icc, &size)
 * The other slots (metadata walk and update, ICC colour space, row conversions, warnings, ...)
 * are registered but not needed here.
 *
 * Rows, both ways (the layout of the page's DIB rows, as 059's row read hands them over):
 * channels interleaved; 16-bit samples as host-order 16-bit words; 8-bit samples as bytes;
 * samples of 1 or 4 bits packed, first pixel in the high bits. A row written to the page carries
 * ceil(width * channels * depth / 8) bytes.
 *
 * Reading: the file is taken whole from the stream (from its current position), its boxes are
 * parsed here (colr, pclr/cmap, cdef, res, and the jp2c codestreams, one per JPX page), and the
 * chosen codestream is decoded by OpenJPEG. Channel depths are reported as 1, 4, 8 or 16, samples
 * of other precisions being scaled to that; a palette (pclr) gives an indexed image with the
 * palette set on the dib; an ICC profile goes to the page. The header call also reports the
 * page's metadata root to the metadata callback: one tree (native tag 100) with no leaves.
 * Writing: the page is read row by row, encoded as a codestream by OpenJPEG and, unless a raw
 * codestream is asked for (JP2 with FileFormat CODESTREAM), wrapped in JP2 boxes (JPX: brand
 * "jpx ", with a reader requirements box): ihdr, colr (enumerated, or the page's ICC profile),
 * pclr/cmap for indexed pages, cdef for alpha, res when the page has a resolution. Page metadata
 * is not written, and the update-metadata calls copy the file unchanged.
 *
 * Options (059's ImGearJPEG2K.NativeOptions): Filter REVERSIBLE/IRREVERSIBLE picks the 5-3 or
 * 9-7 wavelet (AUTO: 9-7 when a rate is asked for, else 5-3); TargetRatio > 0 is a compression
 * ratio; LayerRates are compression ratios, one quality layer each (decreasing, as OpenJPEG
 * takes them); the JPX call's LOSSLESS forces 5-3 without rates, and so does an indexed page.
 * ProgressionOrder, ResolutionLevels (clamped to what the image allows), CodeBlockWidth/Height,
 * PrecinctWidth/Height, CodeBlockStyle (the codestream's code-block style bits), Mode RESILIENT
 * (SOP and EPH markers), Threads and, on reading, Layers (quality layers decoded) are passed on.
 *
 * Return values: 0 for success; on failure everything is freed, the error callback is called
 * with the reason and, should it return, the call returns nonzero. ig_net_jpx_count_pages
 * returns the page count.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openjpeg.h>

/* ---- 059's NativeOptions (LayoutKind.Sequential) ---- */

struct native_options {
	int Identifier;
	int Mode;
	int FileFormat;
	int Filter;
	int Enabled;
	int ProgressionOrder;
	int Layers;
	int ResolutionLevels;
	int CodeBlockStyle;
	int LayerRateCount;
	int Resolution;
	double TargetRatio;
	int CodeBlockWidth;
	int CodeBlockHeight;
	int PrecinctWidth;
	int PrecinctHeight;
	int Padding;
	int Threads;
	int CpuOptimization;
	int Compression;
	int ImageIndex;
};

enum { FILE_FORMAT_CODESTREAM = 0 };
enum { FILTER_REVERSIBLE = 0, FILTER_IRREVERSIBLE = 1 };
enum { MODE_RESILIENT = 2 };
enum { COMPRESSION_LOSSLESS = 1 };

/* ImGearColorSpaceIDs */
enum {
	CS_RGB = 1, CS_GRAY = 2, CS_INDEXED = 3, CS_CMYK = 9, CS_YCBCR = 10,
	CS_BASE_MASK = 0xff, CS_ALPHA = 0x100, CS_PREMULTIPLIED = 0x200
};

/* ImGearResolutionUnits */
enum { UNITS_NO_ABS, UNITS_METERS, UNITS_INCHES, UNITS_CENTIMETERS, UNITS_TEN_INCHES, UNITS_TEN_CENTIMETERS };

/* Metadata events (059's MetadataAction) and the native tag/format of the JP2 root tree. */
enum { META_ENTER_TREE = 1, META_EXIT_TREE = 3 };
enum { META_FORMAT_JP2 = 100, META_TAG_ROOT = 100 };

enum { ATTRIBUTE_RESOLUTION = 4 };

/* ---- the callbacks init_j2k8 registers ---- */

typedef int (*ios_read_fn)(void *ios, void *buffer, int count);
typedef int (*ios_write_fn)(void *ios, const void *buffer, int count);
typedef int (*create_dib_fn)(void **dib, int width, int height, int colorSpace, int channelCount, const int *channelDepths);
typedef int (*dib_fn)(void *dib);
typedef int (*save_dib_fn)(void *ios, void **dib, void *prepareSavingParams, void *imageControl, int compression, int useRunEnds);
typedef int (*set_resolution_fn)(void *dib, const int *resolution);
typedef int (*set_sign_fn)(void *dib, int sign);
typedef int (*get_sign_fn)(void *dib, int *sign);
typedef int (*metadata_event_fn)(void *ios, int memTag, int formatId, const char *itemName, unsigned itemId, unsigned itemType, const void *itemValue, unsigned valueType, int valueLength, int readOnly);
typedef int (*row_write_fn)(void *ios, const void *buffer, int row, int length);
typedef unsigned char (*row_read_fn)(void *ios, int row, const void **raster);
typedef unsigned char (*attribute_fn)(void *ios, int attributeId, void *value);
typedef int (*palette_fn)(void *dib, void *entries, int count);
typedef int (*message_fn)(int code, const char *text);
typedef void (*icc_to_page_fn)(void *ios, const void *icc, int size);
typedef void (*icc_from_page_fn)(void *ios, void **icc, int *size);

static struct {
	ios_read_fn read;
	ios_write_fn write;
	create_dib_fn create_dib;
	dib_fn free_dib;
	save_dib_fn page_dib;
	set_resolution_fn set_resolution;
	set_sign_fn set_signed;
	get_sign_fn get_signed;
	dib_fn width, height, depth, color_space, channel_count;
	metadata_event_fn metadata_event;
	row_write_fn row_write;
	row_read_fn row_read;
	attribute_fn attribute;
	palette_fn set_palette, get_palette;
	dib_fn palette_size;
	message_fn error;
	icc_to_page_fn icc_to_page;
	icc_from_page_fn icc_from_page;
} cb;

void init_j2k8(void *iosRead, void *iosWrite, void *iosSeek, void *iosTell,
	       void *createDib, void *freeDib, void *saveOptions, void *setDibResolution,
	       void *setIccProfile, void *setDibSign, void *getDibSign, void *dibWidth,
	       void *dibHeight, void *dibDepth, void *dibColorSpace, void *dibChannelCount,
	       void *dibChannelDepths, void *attributeRead, void *metadataUpdate,
	       void *metadataEnum, void *metadataWrite, void *metadataRead, void *itemRead,
	       void *rowWrite, void *rasterRead, void *attribute, void *dibRead, void *dibWrite,
	       void *dibSize, void *error, void *warning, void *iccColorSpace, void *iccRelease,
	       void *iccGet, void *convertRow, void *convertRowBack)
{
	(void)iosSeek; (void)iosTell; (void)setIccProfile; (void)dibChannelDepths;
	(void)attributeRead; (void)metadataUpdate; (void)metadataEnum; (void)metadataRead;
	(void)itemRead; (void)warning; (void)iccColorSpace; (void)convertRow; (void)convertRowBack;
	cb.read = (ios_read_fn)iosRead;
	cb.write = (ios_write_fn)iosWrite;
	cb.create_dib = (create_dib_fn)createDib;
	cb.free_dib = (dib_fn)freeDib;
	cb.page_dib = (save_dib_fn)saveOptions;
	cb.set_resolution = (set_resolution_fn)setDibResolution;
	cb.set_signed = (set_sign_fn)setDibSign;
	cb.get_signed = (get_sign_fn)getDibSign;
	cb.width = (dib_fn)dibWidth;
	cb.height = (dib_fn)dibHeight;
	cb.depth = (dib_fn)dibDepth;
	cb.color_space = (dib_fn)dibColorSpace;
	cb.channel_count = (dib_fn)dibChannelCount;
	cb.metadata_event = (metadata_event_fn)metadataWrite;
	cb.row_write = (row_write_fn)rowWrite;
	cb.row_read = (row_read_fn)rasterRead;
	cb.attribute = (attribute_fn)attribute;
	cb.set_palette = (palette_fn)dibRead;
	cb.get_palette = (palette_fn)dibWrite;
	cb.palette_size = (dib_fn)dibSize;
	cb.error = (message_fn)error;
	cb.icc_to_page = (icc_to_page_fn)iccRelease;
	cb.icc_from_page = (icc_from_page_fn)iccGet;
}

/* The managed side allocates with this what the codec frees (ICC profiles, metadata values). */
void *exported_malloc(int size)
{
	return malloc(size > 0 ? (size_t)size : 1);
}

/* ---- errors ---- */

struct failure {
	char text[512];
};

static int fail(struct failure *f, const char *what)
{
	if (f->text[0] == 0)
		snprintf(f->text, sizeof f->text, "JPEG 2000: %s", what);
	return -1;
}

/* Called last, after everything is freed: the managed error callback throws. */
static int report(struct failure *f)
{
	if (cb.error != NULL)
		cb.error(1, f->text[0] ? f->text : "JPEG 2000: failed");
	return 1;
}

static void opj_error_to_failure(const char *msg, void *data)
{
	struct failure *f = data;
	size_t n;

	if (f->text[0] != 0)
		return;
	snprintf(f->text, sizeof f->text, "JPEG 2000: %s", msg);
	n = strlen(f->text);
	while (n > 0 && (f->text[n - 1] == '\n' || f->text[n - 1] == '\r'))
		f->text[--n] = 0;
}

static void opj_quiet(const char *msg, void *data)
{
	(void)msg; (void)data;
}

static void quiet_codec(opj_codec_t *codec, struct failure *f)
{
	opj_set_error_handler(codec, opj_error_to_failure, f);
	opj_set_warning_handler(codec, opj_quiet, NULL);
	opj_set_info_handler(codec, opj_quiet, NULL);
}

/* ---- memory buffers and OpenJPEG streams over them ---- */

struct buffer {
	unsigned char *data;
	size_t size, cap, pos;
};

static int buffer_reserve(struct buffer *b, size_t size)
{
	unsigned char *p;
	size_t cap;

	if (size <= b->cap)
		return 0;
	cap = b->cap ? b->cap : 65536;
	while (cap < size)
		cap *= 2;
	p = realloc(b->data, cap);
	if (p == NULL)
		return -1;
	memset(p + b->cap, 0, cap - b->cap);
	b->data = p;
	b->cap = cap;
	return 0;
}

static int buffer_append(struct buffer *b, const void *data, size_t n)
{
	if (buffer_reserve(b, b->size + n) != 0)
		return -1;
	memcpy(b->data + b->size, data, n);
	b->size += n;
	return 0;
}

static OPJ_SIZE_T stream_read(void *out, OPJ_SIZE_T n, void *user)
{
	struct buffer *b = user;
	size_t left;

	if (b->pos >= b->size)
		return (OPJ_SIZE_T)-1;
	left = b->size - b->pos;
	if (n > left)
		n = left;
	memcpy(out, b->data + b->pos, n);
	b->pos += n;
	return n;
}

static OPJ_SIZE_T stream_write(void *in, OPJ_SIZE_T n, void *user)
{
	struct buffer *b = user;

	if (buffer_reserve(b, b->pos + n) != 0)
		return (OPJ_SIZE_T)-1;
	memcpy(b->data + b->pos, in, n);
	b->pos += n;
	if (b->pos > b->size)
		b->size = b->pos;
	return n;
}

static OPJ_OFF_T stream_skip(OPJ_OFF_T n, void *user)
{
	struct buffer *b = user;

	if (n < 0 && (size_t)-n > b->pos)
		return -1;
	b->pos += n;
	return n;
}

static OPJ_BOOL stream_seek(OPJ_OFF_T n, void *user)
{
	struct buffer *b = user;

	if (n < 0)
		return OPJ_FALSE;
	b->pos = (size_t)n;
	return OPJ_TRUE;
}

static opj_stream_t *open_stream(struct buffer *b, int input)
{
	opj_stream_t *s = opj_stream_create(OPJ_J2K_STREAM_CHUNK_SIZE, input ? OPJ_TRUE : OPJ_FALSE);

	if (s == NULL)
		return NULL;
	opj_stream_set_user_data(s, b, NULL);
	if (input) {
		opj_stream_set_user_data_length(s, b->size);
		opj_stream_set_read_function(s, stream_read);
	} else {
		opj_stream_set_write_function(s, stream_write);
	}
	opj_stream_set_skip_function(s, stream_skip);
	opj_stream_set_seek_function(s, stream_seek);
	return s;
}

/* The stream of `ios`, from its current position to its end. */
static int read_all(void *ios, struct buffer *b, struct failure *f)
{
	int n;

	if (cb.read == NULL)
		return fail(f, "codec not initialised");
	for (;;) {
		if (buffer_reserve(b, b->size + 65536) != 0)
			return fail(f, "out of memory");
		n = cb.read(ios, b->data + b->size, 65536);
		if (n <= 0)
			break;
		b->size += (size_t)n;
	}
	if (b->size == 0)
		return fail(f, "empty stream");
	return 0;
}

static int write_all(void *ios, const unsigned char *data, size_t size, struct failure *f)
{
	while (size > 0) {
		int chunk = size > 1048576 ? 1048576 : (int)size;

		if (cb.write == NULL || cb.write(ios, data, chunk) != chunk)
			return fail(f, "cannot write the stream");
		data += chunk;
		size -= (size_t)chunk;
	}
	return 0;
}

/* ---- JP2/JPX boxes ---- */

static uint32_t be32(const unsigned char *p)
{
	return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3];
}

static unsigned be16(const unsigned char *p)
{
	return (unsigned)p[0] << 8 | p[1];
}

#define BOX(a, b, c, d) ((uint32_t)(a) << 24 | (uint32_t)(b) << 16 | (uint32_t)(c) << 8 | (uint32_t)(d))

/* Next box in [*p, end): its type and payload. Returns 0 at the end or on a broken box. */
static int next_box(const unsigned char **p, const unsigned char *end, uint32_t *type,
		    const unsigned char **payload, size_t *length)
{
	const unsigned char *q = *p;
	uint64_t size;
	size_t header = 8;

	if (end - q < 8)
		return 0;
	size = be32(q);
	*type = be32(q + 4);
	if (size == 1) {
		if (end - q < 16)
			return 0;
		size = (uint64_t)be32(q + 8) << 32 | be32(q + 12);
		header = 16;
	} else if (size == 0) {
		size = (uint64_t)(end - q);
	}
	if (size < header || size > (uint64_t)(end - q))
		return 0;
	*payload = q + header;
	*length = (size_t)size - header;
	*p = q + size;
	return 1;
}

struct palette {
	unsigned entries;	/* 0: none */
	unsigned columns;
	unsigned bits[3];
	unsigned char rgb[1024][3];	/* scaled to 8 bits */
	unsigned short rgb16[1024][3];	/* full precision, up to 16 bits */
};

struct file_info {
	int is_file;			/* boxes (JP2/JPX), not a raw codestream */
	int method;			/* colr: 1 enumerated, 2/3 ICC, 0 none */
	uint32_t enumcs;
	const unsigned char *icc;
	size_t icc_size;
	struct palette pal;
	int alpha_channels;
	int premultiplied;
	int has_resolution;
	int resolution[5];
	size_t pages;			/* codestreams */
	const unsigned char *stream;	/* the chosen one */
	size_t stream_size;
};

static void read_resolution(const unsigned char *p, size_t n, int *out)
{
	unsigned vn, vd, hn, hd;
	int ve, he;
	long long x, y;
	long long xd, yd;

	if (n < 10)
		return;
	vn = be16(p); vd = be16(p + 2); hn = be16(p + 4); hd = be16(p + 6);
	ve = (signed char)p[8]; he = (signed char)p[9];
	if (vn == 0 || vd == 0 || hn == 0 || hd == 0)
		return;
	/* grid points per metre: N / D * 10^E */
	x = hn; xd = hd; y = vn; yd = vd;
	for (; he > 0 && x < 100000000; he--) x *= 10;
	for (; he < 0 && xd < 100000000; he++) xd *= 10;
	for (; ve > 0 && y < 100000000; ve--) y *= 10;
	for (; ve < 0 && yd < 100000000; ve++) yd *= 10;
	out[0] = (int)x; out[1] = (int)xd; out[2] = (int)y; out[3] = (int)yd;
	out[4] = UNITS_METERS;
}

static void read_jp2h(const unsigned char *p, const unsigned char *end, struct file_info *fi)
{
	uint32_t type;
	const unsigned char *b;
	size_t n;

	while (next_box(&p, end, &type, &b, &n)) {
		if (type == BOX('c', 'o', 'l', 'r') && n >= 3 && fi->method == 0) {
			fi->method = b[0];
			if (b[0] == 1 && n >= 7)
				fi->enumcs = be32(b + 3);
			else if ((b[0] == 2 || b[0] == 3) && n > 3) {
				fi->icc = b + 3;
				fi->icc_size = n - 3;
			} else
				fi->method = 0;
		} else if (type == BOX('p', 'c', 'l', 'r') && n >= 3) {
			unsigned ne = be16(b), npc = b[2], i, c, width = 0;
			unsigned bytes[3] = { 0, 0, 0 };

			if (ne == 0 || ne > 1024 || npc == 0 || n < 3 + npc)
				continue;
			for (c = 0; c < npc; c++) {
				unsigned bits = (b[3 + c] & 0x7f) + 1;

				if (c < 3) {
					fi->pal.bits[c] = bits;
					bytes[c] = (bits + 7) / 8;
				}
				width += (bits + 7) / 8;
			}
			if (n < 3 + npc + (size_t)ne * width)
				continue;
			for (i = 0; i < ne; i++) {
				const unsigned char *e = b + 3 + npc + (size_t)i * width;
				unsigned v[3] = { 0, 0, 0 };

				for (c = 0; c < 3 && c < npc; c++) {
					unsigned k;

					for (k = 0; k < bytes[c]; k++)
						v[c] = v[c] << 8 | *e++;
				}
				for (c = 0; c < 3; c++) {
					unsigned src = c < npc ? c : 0;
					unsigned bits = fi->pal.bits[src];
					unsigned value = v[src] & ((1u << bits) - 1);

					fi->pal.rgb16[i][c] = (unsigned short)(bits > 16 ? value >> (bits - 16) : value);
					fi->pal.rgb[i][c] = (unsigned char)(bits > 8 ? value >> (bits - 8) : value * 255 / ((1u << bits) - 1));
				}
			}
			if (npc < 3)
				fi->pal.bits[1] = fi->pal.bits[2] = fi->pal.bits[0];
			fi->pal.columns = npc;
			fi->pal.entries = ne;
		} else if (type == BOX('c', 'd', 'e', 'f') && n >= 2) {
			unsigned count = be16(b), i;

			for (i = 0; i < count && 2 + (size_t)i * 6 + 6 <= n; i++) {
				unsigned typ = be16(b + 2 + i * 6 + 2);

				if (typ == 1 || typ == 2)
					fi->alpha_channels++;
				if (typ == 2)
					fi->premultiplied = 1;
			}
		} else if (type == BOX('r', 'e', 's', ' ')) {
			const unsigned char *q = b, *qend = b + n, *r;
			uint32_t t;
			size_t m;

			while (next_box(&q, qend, &t, &r, &m)) {
				if (t == BOX('r', 'e', 's', 'c') || (t == BOX('r', 'e', 's', 'd') && !fi->has_resolution)) {
					fi->resolution[4] = -1;
					read_resolution(r, m, fi->resolution);
					if (fi->resolution[4] == UNITS_METERS)
						fi->has_resolution = 1;
				}
			}
		}
	}
}

/* Parses the file and picks codestream `page`. */
static int read_file(const struct buffer *file, int page, struct file_info *fi, struct failure *f)
{
	const unsigned char *p = file->data, *end = file->data + file->size, *b;
	uint32_t type;
	size_t n;

	memset(fi, 0, sizeof *fi);
	if (file->size >= 4 && p[0] == 0xff && p[1] == 0x4f && p[2] == 0xff && p[3] == 0x51) {
		fi->pages = 1;
		if (page == 0) {
			fi->stream = p;
			fi->stream_size = file->size;
		}
	} else {
		if (file->size < 12 || be32(p + 4) != BOX('j', 'P', ' ', ' '))
			return fail(f, "not a JPEG 2000 file");
		fi->is_file = 1;
		while (next_box(&p, end, &type, &b, &n)) {
			if (type == BOX('j', 'p', '2', 'h'))
				read_jp2h(b, b + n, fi);
			else if (type == BOX('j', 'p', '2', 'c')) {
				if (fi->pages == (size_t)page) {
					fi->stream = b;
					fi->stream_size = n;
				}
				fi->pages++;
			}
		}
	}
	if (page >= 0 && fi->stream == NULL)
		return fail(f, fi->pages == 0 ? "no codestream in the file" : "no such page");
	return 0;
}

/* ---- decoding ---- */

struct decoded {
	opj_image_t *image;
	int width, height;
	int channels;		/* channels handed to the page */
	int depth;		/* 1, 4, 8 or 16 */
	int color_space;	/* ImGearColorSpaceIDs */
	int is_signed;
	int indexed;		/* channel 0 holds palette indexes */
	int expand_palette;	/* indexes looked up into 3 channels */
};

static int container_depth(int prec, int channels)
{
	if (prec <= 1 && channels == 1)
		return 1;
	if (prec <= 4 && channels == 1)
		return 4;
	return prec <= 8 ? 8 : 16;
}

static int icc_color_space(const unsigned char *icc, size_t size)
{
	uint32_t sig;

	if (icc == NULL || size < 20)
		return 0;
	sig = be32(icc + 16);
	if (sig == BOX('R', 'G', 'B', ' '))
		return CS_RGB;
	if (sig == BOX('G', 'R', 'A', 'Y'))
		return CS_GRAY;
	if (sig == BOX('C', 'M', 'Y', 'K'))
		return CS_CMYK;
	if (sig == BOX('Y', 'C', 'b', 'r'))
		return CS_YCBCR;
	return 0;
}

static int color_channels(int cs)
{
	switch (cs) {
	case CS_GRAY: return 1;
	case CS_CMYK: return 4;
	default: return 3;
	}
}

static int decode(void *ios, const struct native_options *opt, int page, struct buffer *file,
		  struct file_info *fi, struct decoded *d, struct failure *f)
{
	opj_dparameters_t param;
	opj_codec_t *codec;
	opj_stream_t *stream;
	struct buffer cs;
	opj_image_t *image = NULL;
	int ok, i, cs_id = 0, colour, prec = 0;

	memset(d, 0, sizeof *d);
	if (read_all(ios, file, f) != 0 || read_file(file, page, fi, f) != 0)
		return -1;

	cs.data = (unsigned char *)fi->stream;
	cs.size = fi->stream_size;
	cs.cap = cs.size;
	cs.pos = 0;
	opj_set_default_decoder_parameters(&param);
	if (opt != NULL && opt->Layers > 0)
		param.cp_layer = (OPJ_UINT32)opt->Layers;
	codec = opj_create_decompress(OPJ_CODEC_J2K);
	stream = open_stream(&cs, 1);
	if (codec == NULL || stream == NULL) {
		if (codec) opj_destroy_codec(codec);
		if (stream) opj_stream_destroy(stream);
		return fail(f, "out of memory");
	}
	quiet_codec(codec, f);
	ok = opj_setup_decoder(codec, &param);
	if (ok && opt != NULL && opt->Threads > 0)
		opj_codec_set_threads(codec, opt->Threads);
	ok = ok && opj_read_header(stream, codec, &image);
	ok = ok && opj_decode(codec, stream, image);
	ok = ok && opj_end_decompress(codec, stream);
	opj_stream_destroy(stream);
	opj_destroy_codec(codec);
	if (!ok || image == NULL || image->numcomps == 0 || image->comps[0].data == NULL) {
		if (image)
			opj_image_destroy(image);
		return fail(f, "cannot decode the codestream");
	}

	d->image = image;
	d->width = (int)image->comps[0].w;
	d->height = (int)image->comps[0].h;
	for (i = 0; i < (int)image->numcomps; i++) {
		if ((int)image->comps[i].prec > prec)
			prec = (int)image->comps[i].prec;
		if (image->comps[i].sgnd)
			d->is_signed = 1;
		if (image->comps[i].data == NULL) {
			opj_image_destroy(image);
			d->image = NULL;
			return fail(f, "cannot decode the codestream");
		}
	}
	if (prec > 16)
		prec = 16;

	if (fi->pal.entries > 0) {
		if (image->comps[0].prec <= 8 && !image->comps[0].sgnd) {
			d->indexed = 1;
			d->channels = 1;
			d->color_space = CS_INDEXED;
			d->depth = container_depth((int)image->comps[0].prec, 1);
			d->is_signed = 0;
			return 0;
		}
		d->expand_palette = 1;
		d->channels = 3;
		d->color_space = CS_RGB;
		prec = (int)(fi->pal.bits[0] > 16 ? 16 : fi->pal.bits[0]);
		d->depth = container_depth(prec, 3);
		d->is_signed = 0;
		return 0;
	}

	if (fi->method == 1) {
		switch (fi->enumcs) {
		case 16: cs_id = CS_RGB; break;
		case 17: cs_id = CS_GRAY; break;
		case 12: cs_id = CS_CMYK; break;
		case 18: case 24: cs_id = CS_YCBCR; break;
		}
	} else if (fi->method == 2 || fi->method == 3)
		cs_id = icc_color_space(fi->icc, fi->icc_size);
	if (cs_id == 0 || color_channels(cs_id) > (int)image->numcomps)
		cs_id = image->numcomps >= 3 ? CS_RGB : CS_GRAY;
	colour = color_channels(cs_id);
	d->channels = (int)image->numcomps;
	d->color_space = cs_id;
	if (d->channels > colour)
		d->color_space |= fi->premultiplied ? CS_PREMULTIPLIED : CS_ALPHA;
	d->depth = container_depth(prec, d->channels);
	return 0;
}

/* Sample of component `c` at pixel (x, y), scaled from its precision to `depth` bits. */
static uint32_t sample(const struct decoded *d, int c, int x, int y)
{
	const opj_image_comp_t *comp = &d->image->comps[c];
	int cx = (int)((long long)x * comp->w / d->width);
	int cy = (int)((long long)y * comp->h / d->height);
	int32_t v = comp->data[(size_t)cy * comp->w + cx];
	int prec = (int)comp->prec;
	uint32_t mask = d->depth == 32 ? 0xffffffffu : (1u << d->depth) - 1;

	if (comp->sgnd) {
		if (prec < d->depth)
			v = (int32_t)((uint32_t)v << (d->depth - prec));
		else if (prec > d->depth)
			v >>= prec - d->depth;
		return (uint32_t)v & mask;
	}
	if (v < 0)
		v = 0;
	if (prec > 31)
		prec = 31;
	if ((uint32_t)v > (1u << prec) - 1)
		v = (int32_t)((1u << prec) - 1);
	if (prec == d->depth)
		return (uint32_t)v;
	if (prec > d->depth)
		return (uint32_t)v >> (prec - d->depth);
	return (uint32_t)(((uint64_t)(uint32_t)v * mask + ((1u << prec) - 1) / 2) / ((1u << prec) - 1));
}

static void put_sample(unsigned char *row, size_t index, int depth, uint32_t v)
{
	if (depth == 16) {
		uint16_t w = (uint16_t)v;

		memcpy(row + index * 2, &w, 2);
	} else if (depth == 8) {
		row[index] = (unsigned char)v;
	} else {
		size_t bit = index * (size_t)depth;
		int shift = 8 - depth - (int)(bit % 8);

		row[bit / 8] |= (unsigned char)((v & ((1u << depth) - 1)) << shift);
	}
}

static uint32_t get_sample(const unsigned char *row, size_t index, int depth)
{
	if (depth == 16) {
		uint16_t w;

		memcpy(&w, row + index * 2, 2);
		return w;
	}
	if (depth == 8)
		return row[index];
	{
		size_t bit = index * (size_t)depth;
		int shift = 8 - depth - (int)(bit % 8);

		return (uint32_t)(row[bit / 8] >> shift) & ((1u << depth) - 1);
	}
}

static size_t row_bytes(int width, int channels, int depth)
{
	return ((size_t)width * (size_t)channels * (size_t)depth + 7) / 8;
}

static void make_row(const struct decoded *d, const struct file_info *fi, int y, unsigned char *row)
{
	int x, c;
	size_t i = 0;

	memset(row, 0, row_bytes(d->width, d->channels, d->depth));
	for (x = 0; x < d->width; x++) {
		if (d->expand_palette) {
			int32_t index = d->image->comps[0].data[(size_t)y * d->image->comps[0].w + x];

			if (index < 0 || (unsigned)index >= fi->pal.entries)
				index = 0;
			for (c = 0; c < 3; c++) {
				uint32_t v = d->depth == 16 ? fi->pal.rgb16[index][c] : fi->pal.rgb[index][c];

				put_sample(row, i++, d->depth, v);
			}
		} else if (d->indexed) {
			put_sample(row, i++, d->depth, (uint32_t)d->image->comps[0].data[(size_t)y * d->image->comps[0].w + x]);
		} else {
			for (c = 0; c < d->channels; c++)
				put_sample(row, i++, d->depth, sample(d, c, x, y));
		}
	}
}

static void report_metadata_root(void *ios)
{
	if (cb.metadata_event == NULL)
		return;
	cb.metadata_event(ios, 0, META_FORMAT_JP2, NULL, META_TAG_ROOT, META_ENTER_TREE, NULL, 0, 0, 0);
	cb.metadata_event(ios, 0, META_FORMAT_JP2, NULL, META_TAG_ROOT, META_EXIT_TREE, NULL, 0, 0, 0);
}

static int read_header(void *ios, const struct native_options *opt, void **dib_out)
{
	struct failure f = { { 0 } };
	struct buffer file = { 0 };
	struct file_info fi;
	struct decoded d;
	int depths[64], i, channels, width, height, depth, cs_id, is_signed, has_resolution;
	int resolution[5];
	unsigned entries = 0;
	unsigned char palette[1024 * 4];
	void *dib = NULL;

	if (dib_out != NULL)
		*dib_out = NULL;
	if (decode(ios, opt, opt != NULL ? opt->ImageIndex : 0, &file, &fi, &d, &f) != 0) {
		free(file.data);
		return report(&f);
	}
	/* Everything the managed side is told is gathered first, so nothing is left to free
	 * should a callback throw. */
	channels = d.channels > 64 ? 64 : d.channels;
	width = d.width;
	height = d.height;
	depth = d.depth;
	cs_id = d.color_space;
	is_signed = d.is_signed;
	has_resolution = fi.has_resolution;
	memcpy(resolution, fi.resolution, sizeof resolution);
	if (d.indexed) {
		entries = fi.pal.entries;
		for (i = 0; i < (int)entries; i++) {
			palette[i * 4] = fi.pal.rgb[i][2];
			palette[i * 4 + 1] = fi.pal.rgb[i][1];
			palette[i * 4 + 2] = fi.pal.rgb[i][0];
			palette[i * 4 + 3] = 0;
		}
	}
	opj_image_destroy(d.image);
	free(file.data);
	for (i = 0; i < channels; i++)
		depths[i] = depth;

	report_metadata_root(ios);
	if (cb.create_dib == NULL || cb.create_dib(&dib, width, height, cs_id, channels, depths) != 0 || dib == NULL) {
		fail(&f, "cannot create the image");
		return report(&f);
	}
	if (is_signed && cb.set_signed != NULL)
		cb.set_signed(dib, 1);
	if (has_resolution && cb.set_resolution != NULL)
		cb.set_resolution(dib, resolution);
	if (entries > 0 && cb.set_palette != NULL)
		cb.set_palette(dib, palette, (int)entries);
	if (dib_out != NULL)
		*dib_out = dib;
	return 0;
}

static int read_pixels(void *ios, const struct native_options *opt)
{
	struct failure f = { { 0 } };
	struct buffer file = { 0 };
	struct file_info fi;
	struct decoded d;
	unsigned char *row, *icc = NULL;
	int y, icc_size = 0;

	if (decode(ios, opt, opt != NULL ? opt->ImageIndex : 0, &file, &fi, &d, &f) != 0) {
		free(file.data);
		return report(&f);
	}
	row = malloc(row_bytes(d.width, d.channels, d.depth) + 4);
	if (fi.icc != NULL && fi.icc_size > 0 && fi.icc_size < 0x7fffffff) {
		icc = malloc(fi.icc_size);
		if (icc != NULL) {
			memcpy(icc, fi.icc, fi.icc_size);
			icc_size = (int)fi.icc_size;
		}
	}
	free(file.data);
	file.data = NULL;
	if (row == NULL) {
		opj_image_destroy(d.image);
		free(icc);
		fail(&f, "out of memory");
		return report(&f);
	}
	if (icc != NULL && cb.icc_to_page != NULL)
		cb.icc_to_page(ios, icc, icc_size);
	free(icc);
	if (cb.row_write != NULL) {
		for (y = 0; y < d.height; y++) {
			make_row(&d, &fi, y, row);
			cb.row_write(ios, row, y, (int)row_bytes(d.width, d.channels, d.depth));
		}
	}
	free(row);
	opj_image_destroy(d.image);
	return 0;
}

/* ---- encoding ---- */

struct page {
	int width, height, depth, storage, channels, color_space, is_signed;
	unsigned entries;
	unsigned char palette[1024 * 4];	/* B, G, R, reserved */
	unsigned char *icc;
	int icc_size;
	int has_resolution;
	int resolution[5];
};

static int storage_depth(int depth)
{
	if (depth <= 1)
		return 1;
	if (depth <= 4)
		return 4;
	return depth <= 8 ? 8 : 16;
}

static int describe_page(void *ios, int compression, struct page *pg, struct failure *f)
{
	void *dib = NULL;
	int sign = 0;

	memset(pg, 0, sizeof *pg);
	if (cb.page_dib == NULL || cb.page_dib(ios, &dib, NULL, NULL, compression, 0) != 0 || dib == NULL)
		return fail(f, "no page to save");
	pg->width = cb.width(dib);
	pg->height = cb.height(dib);
	pg->depth = cb.depth(dib);
	pg->color_space = cb.color_space(dib);
	pg->channels = cb.channel_count(dib);
	if (cb.get_signed != NULL && cb.get_signed(dib, &sign) == 0)
		pg->is_signed = sign != 0;
	if ((pg->color_space & CS_BASE_MASK) == CS_INDEXED && cb.palette_size != NULL && cb.get_palette != NULL) {
		int bytes = cb.palette_size(dib);

		if (bytes > 0) {
			pg->entries = (unsigned)(bytes / 4 > 1024 ? 1024 : bytes / 4);
			cb.get_palette(dib, pg->palette, (int)pg->entries);
		}
	}
	cb.free_dib(dib);

	if (cb.icc_from_page != NULL) {
		void *icc = NULL;
		int size = 0;

		cb.icc_from_page(ios, &icc, &size);
		if (icc != NULL && size > 0) {
			pg->icc = icc;
			pg->icc_size = size;
		} else
			free(icc);
	}
	if (cb.attribute != NULL) {
		int r[5] = { 0, 0, 0, 0, 0 };

		cb.attribute(ios, ATTRIBUTE_RESOLUTION, r);
		if (r[0] > 0 && r[1] > 0 && r[2] > 0 && r[3] > 0 && r[4] > UNITS_NO_ABS && r[4] <= UNITS_TEN_CENTIMETERS) {
			memcpy(pg->resolution, r, sizeof r);
			pg->has_resolution = 1;
		}
	}
	if (pg->width <= 0 || pg->height <= 0 || pg->channels <= 0 || pg->channels > 64
	    || pg->depth <= 0 || pg->depth > 16)
		return fail(f, "unsupported image layout");
	pg->storage = storage_depth(pg->depth);
	return 0;
}

static int is_power_of_two(int v)
{
	return v > 0 && (v & (v - 1)) == 0;
}

static void set_encoder_options(opj_cparameters_t *p, const struct native_options *opt,
				const double *rates, int compression, const struct page *pg)
{
	int irreversible, lossless, levels, smallest, i;
	int use_rates = opt->LayerRateCount > 0 && rates != NULL;
	int use_ratio = !use_rates && opt->TargetRatio > 0;

	lossless = compression == COMPRESSION_LOSSLESS || (pg->color_space & CS_BASE_MASK) == CS_INDEXED;
	if (opt->Filter == FILTER_REVERSIBLE)
		irreversible = 0;
	else if (opt->Filter == FILTER_IRREVERSIBLE)
		irreversible = 1;
	else
		irreversible = use_rates || use_ratio;
	if (lossless) {
		irreversible = 0;
		use_rates = use_ratio = 0;
	}
	p->irreversible = irreversible;
	p->cp_disto_alloc = 1;
	p->tcp_numlayers = 1;
	p->tcp_rates[0] = 0;
	if (use_rates) {
		p->tcp_numlayers = opt->LayerRateCount > 100 ? 100 : opt->LayerRateCount;
		for (i = 0; i < p->tcp_numlayers; i++)
			p->tcp_rates[i] = rates[i] > 0 ? (float)rates[i] : 0;
	} else if (use_ratio) {
		p->tcp_rates[0] = (float)opt->TargetRatio;
	}

	smallest = pg->width < pg->height ? pg->width : pg->height;
	levels = opt->ResolutionLevels > 0 ? opt->ResolutionLevels : 6;
	if (levels > OPJ_J2K_MAXRLVLS)
		levels = OPJ_J2K_MAXRLVLS;
	while (levels > 1 && (levels > 31 || (smallest >> (levels - 1)) < 1))
		levels--;
	p->numresolution = levels;

	if (is_power_of_two(opt->CodeBlockWidth) && is_power_of_two(opt->CodeBlockHeight)
	    && opt->CodeBlockWidth >= 4 && opt->CodeBlockWidth <= 1024
	    && opt->CodeBlockHeight >= 4 && opt->CodeBlockHeight <= 1024
	    && opt->CodeBlockWidth * opt->CodeBlockHeight <= 4096) {
		p->cblockw_init = opt->CodeBlockWidth;
		p->cblockh_init = opt->CodeBlockHeight;
	}
	if (is_power_of_two(opt->PrecinctWidth) && is_power_of_two(opt->PrecinctHeight)) {
		p->res_spec = 1;
		p->prcw_init[0] = opt->PrecinctWidth;
		p->prch_init[0] = opt->PrecinctHeight;
		p->csty |= 0x01;
	}
	if (opt->Mode == MODE_RESILIENT)
		p->csty |= 0x02 | 0x04;
	p->mode = opt->CodeBlockStyle & 0x3f;
	if (opt->ProgressionOrder >= OPJ_LRCP && opt->ProgressionOrder <= OPJ_CPRL)
		p->prog_order = (OPJ_PROG_ORDER)opt->ProgressionOrder;
	p->tcp_mct = (char)((pg->color_space & CS_BASE_MASK) == CS_RGB && pg->channels >= 3);
}

static int encode_codestream(void *ios, const struct native_options *opt, const double *rates,
			     int compression, const struct page *pg, struct buffer *out,
			     struct failure *f)
{
	opj_image_cmptparm_t parm[64];
	opj_cparameters_t param;
	opj_image_t *image;
	opj_codec_t *codec;
	opj_stream_t *stream;
	OPJ_COLOR_SPACE space;
	int c, x, y, ok;
	const unsigned char *row;

	switch (pg->color_space & CS_BASE_MASK) {
	case CS_RGB: space = OPJ_CLRSPC_SRGB; break;
	case CS_GRAY: space = OPJ_CLRSPC_GRAY; break;
	case CS_CMYK: space = OPJ_CLRSPC_CMYK; break;
	case CS_YCBCR: space = OPJ_CLRSPC_SYCC; break;
	default: space = OPJ_CLRSPC_UNSPECIFIED; break;
	}
	memset(parm, 0, sizeof parm);
	for (c = 0; c < pg->channels; c++) {
		parm[c].dx = parm[c].dy = 1;
		parm[c].w = (OPJ_UINT32)pg->width;
		parm[c].h = (OPJ_UINT32)pg->height;
		parm[c].prec = (OPJ_UINT32)pg->depth;
		parm[c].sgnd = (OPJ_UINT32)pg->is_signed;
	}
	image = opj_image_create((OPJ_UINT32)pg->channels, parm, space);
	if (image == NULL)
		return fail(f, "out of memory");
	image->x0 = image->y0 = 0;
	image->x1 = (OPJ_UINT32)pg->width;
	image->y1 = (OPJ_UINT32)pg->height;

	for (y = 0; y < pg->height; y++) {
		row = NULL;
		if (cb.row_read == NULL || cb.row_read(ios, y, (const void **)&row) != 0 || row == NULL) {
			opj_image_destroy(image);
			return fail(f, "cannot read the page's rows");
		}
		for (x = 0; x < pg->width; x++) {
			for (c = 0; c < pg->channels; c++) {
				uint32_t v = get_sample(row, (size_t)x * pg->channels + c, pg->storage);
				int32_t s;

				if (pg->depth < pg->storage)
					v &= (1u << pg->depth) - 1;
				s = (int32_t)v;
				if (pg->is_signed && (v & (1u << (pg->depth - 1))))
					s = (int32_t)(v | ~((1u << pg->depth) - 1));
				image->comps[c].data[(size_t)y * pg->width + x] = s;
			}
		}
	}

	opj_set_default_encoder_parameters(&param);
	set_encoder_options(&param, opt, rates, compression, pg);
	codec = opj_create_compress(OPJ_CODEC_J2K);
	stream = open_stream(out, 0);
	if (codec == NULL || stream == NULL) {
		if (codec) opj_destroy_codec(codec);
		if (stream) opj_stream_destroy(stream);
		opj_image_destroy(image);
		return fail(f, "out of memory");
	}
	quiet_codec(codec, f);
	ok = opj_setup_encoder(codec, &param, image);
	if (ok && opt->Threads > 0)
		opj_codec_set_threads(codec, opt->Threads);
	ok = ok && opj_start_compress(codec, image, stream);
	ok = ok && opj_encode(codec, stream);
	ok = ok && opj_end_compress(codec, stream);
	opj_stream_destroy(stream);
	opj_destroy_codec(codec);
	opj_image_destroy(image);
	if (!ok || out->size == 0)
		return fail(f, "cannot encode the image");
	return 0;
}

static void put16(unsigned char *p, unsigned v)
{
	p[0] = (unsigned char)(v >> 8);
	p[1] = (unsigned char)v;
}

static void put32(unsigned char *p, uint32_t v)
{
	p[0] = (unsigned char)(v >> 24);
	p[1] = (unsigned char)(v >> 16);
	p[2] = (unsigned char)(v >> 8);
	p[3] = (unsigned char)v;
}

static int add_box(struct buffer *b, uint32_t type, const void *payload, size_t n)
{
	unsigned char h[16];

	if (n + 8 > 0xffffffffu) {
		put32(h, 1);
		put32(h + 4, type);
		put32(h + 8, (uint32_t)((uint64_t)(n + 16) >> 32));
		put32(h + 12, (uint32_t)(n + 16));
		return buffer_append(b, h, 16) || buffer_append(b, payload, n);
	}
	put32(h, (uint32_t)(n + 8));
	put32(h + 4, type);
	return buffer_append(b, h, 8) || buffer_append(b, payload, n);
}

/* Pixels per metre as N/D * 10^E with 16-bit N, D=1. */
static void put_resolution(unsigned char *p, double ppm)
{
	int e = 0;

	while (ppm >= 65535.0 && e < 127) {
		ppm /= 10;
		e++;
	}
	while (ppm > 0 && ppm < 6553.5 && e > -128) {
		ppm *= 10;
		e--;
	}
	put16(p, (unsigned)(ppm + 0.5));
	put16(p + 2, 1);
	p[4] = (unsigned char)(signed char)e;
}

static double per_metre(int num, int den, int units)
{
	double v = (double)num / den;

	switch (units) {
	case UNITS_INCHES: return v / 0.0254;
	case UNITS_CENTIMETERS: return v * 100;
	case UNITS_TEN_INCHES: return v / 0.254;
	case UNITS_TEN_CENTIMETERS: return v * 10;
	default: return v;
	}
}

static int wrap_file(const struct page *pg, int jpx, const struct buffer *codestream, struct buffer *out)
{
	static const unsigned char signature[4] = { 0x0d, 0x0a, 0x87, 0x0a };
	unsigned char ftyp[16], ihdr[14], colr[7], pclr[3 + 3 + 1024 * 3], cmap[12], cdef[2 + 64 * 6];
	unsigned char res[18], rreq[10];
	struct buffer h = { 0 };
	int base = pg->color_space & CS_BASE_MASK;
	int indexed = base == CS_INDEXED && pg->entries > 0;
	int colour, c, err = 0;
	unsigned i;
	uint32_t enumcs;

	/* signature, file type, reader requirements (JPX) */
	err |= add_box(out, BOX('j', 'P', ' ', ' '), signature, 4);
	put32(ftyp, jpx ? BOX('j', 'p', 'x', ' ') : BOX('j', 'p', '2', ' '));
	put32(ftyp + 4, 0);
	put32(ftyp + 8, BOX('j', 'p', '2', ' '));
	put32(ftyp + 12, BOX('j', 'p', 'x', ' '));
	err |= add_box(out, BOX('f', 't', 'y', 'p'), ftyp, jpx ? 16 : 12);
	if (jpx) {
		/* one-byte masks; standard feature 5: an unrestricted JPEG 2000 Part 1 codestream */
		rreq[0] = 1;
		rreq[1] = 0x80;
		rreq[2] = 0x80;
		put16(rreq + 3, 1);
		put16(rreq + 5, 5);
		rreq[7] = 0x80;
		put16(rreq + 8, 0);
		err |= add_box(out, BOX('r', 'r', 'e', 'q'), rreq, 10);
	}

	/* JP2 header */
	put32(ihdr, (uint32_t)pg->height);
	put32(ihdr + 4, (uint32_t)pg->width);
	put16(ihdr + 8, (unsigned)pg->channels);
	ihdr[10] = (unsigned char)((pg->depth - 1) | (pg->is_signed ? 0x80 : 0));
	ihdr[11] = 7;
	ihdr[12] = 0;
	ihdr[13] = 0;
	err |= add_box(&h, BOX('i', 'h', 'd', 'r'), ihdr, 14);

	if (pg->icc != NULL && !indexed) {
		unsigned char *icc = malloc((size_t)pg->icc_size + 3);

		if (icc == NULL) {
			free(h.data);
			return -1;
		}
		icc[0] = 2;
		icc[1] = 0;
		icc[2] = 0;
		memcpy(icc + 3, pg->icc, (size_t)pg->icc_size);
		err |= add_box(&h, BOX('c', 'o', 'l', 'r'), icc, (size_t)pg->icc_size + 3);
		free(icc);
	} else {
		switch (base) {
		case CS_GRAY: enumcs = 17; break;
		case CS_CMYK: enumcs = 12; break;
		case CS_YCBCR: enumcs = 18; break;
		case CS_RGB: enumcs = 16; break;
		case CS_INDEXED: enumcs = indexed ? 16 : 17; break;
		default: enumcs = pg->channels >= 3 ? 16 : 17; break;
		}
		colr[0] = 1;
		colr[1] = 0;
		colr[2] = 0;
		put32(colr + 3, enumcs);
		err |= add_box(&h, BOX('c', 'o', 'l', 'r'), colr, 7);
	}

	if (indexed) {
		put16(pclr, pg->entries);
		pclr[2] = 3;
		pclr[3] = pclr[4] = pclr[5] = 7;
		for (i = 0; i < pg->entries; i++) {
			pclr[6 + i * 3] = pg->palette[i * 4 + 2];
			pclr[6 + i * 3 + 1] = pg->palette[i * 4 + 1];
			pclr[6 + i * 3 + 2] = pg->palette[i * 4];
		}
		err |= add_box(&h, BOX('p', 'c', 'l', 'r'), pclr, 6 + (size_t)pg->entries * 3);
		for (c = 0; c < 3; c++) {
			put16(cmap + c * 4, 0);
			cmap[c * 4 + 2] = 1;
			cmap[c * 4 + 3] = (unsigned char)c;
		}
		err |= add_box(&h, BOX('c', 'm', 'a', 'p'), cmap, 12);
	} else {
		colour = base == CS_GRAY ? 1 : base == CS_CMYK ? 4 : 3;
		if (pg->channels > colour && (pg->color_space & (CS_ALPHA | CS_PREMULTIPLIED))) {
			put16(cdef, (unsigned)pg->channels);
			for (c = 0; c < pg->channels; c++) {
				unsigned char *e = cdef + 2 + c * 6;

				put16(e, (unsigned)c);
				if (c < colour) {
					put16(e + 2, 0);
					put16(e + 4, (unsigned)c + 1);
				} else if (c == colour) {
					put16(e + 2, (pg->color_space & CS_PREMULTIPLIED) ? 2 : 1);
					put16(e + 4, 0);
				} else {
					put16(e + 2, 65535);
					put16(e + 4, 65535);
				}
			}
			err |= add_box(&h, BOX('c', 'd', 'e', 'f'), cdef, 2 + (size_t)pg->channels * 6);
		}
	}

	if (pg->has_resolution) {
		unsigned char v[5], hz[5];

		put_resolution(v, per_metre(pg->resolution[2], pg->resolution[3], pg->resolution[4]));
		put_resolution(hz, per_metre(pg->resolution[0], pg->resolution[1], pg->resolution[4]));
		put32(res, 18);
		put32(res + 4, BOX('r', 'e', 's', 'c'));
		memcpy(res + 8, v, 4);
		memcpy(res + 12, hz, 4);
		res[16] = v[4];
		res[17] = hz[4];
		err |= add_box(&h, BOX('r', 'e', 's', ' '), res, 18);
	}

	err |= add_box(out, BOX('j', 'p', '2', 'h'), h.data, h.size);
	free(h.data);
	err |= add_box(out, BOX('j', 'p', '2', 'c'), codestream->data, codestream->size);
	return err ? -1 : 0;
}

static int write_image(void *ios, const struct native_options *opt, const double *rates,
		       int compression, int jpx)
{
	struct failure f = { { 0 } };
	struct page *pg = calloc(1, sizeof *pg);
	struct buffer codestream = { 0 }, file = { 0 };
	int r = 0;

	if (pg == NULL) {
		fail(&f, "out of memory");
		return report(&f);
	}
	if (opt == NULL)
		r = fail(&f, "no options");
	if (r == 0)
		r = describe_page(ios, compression, pg, &f);
	if (r == 0)
		r = encode_codestream(ios, opt, rates, compression, pg, &codestream, &f);
	if (r == 0 && (jpx || opt->FileFormat != FILE_FORMAT_CODESTREAM)) {
		if (wrap_file(pg, jpx, &codestream, &file) != 0)
			r = fail(&f, "out of memory");
	} else if (r == 0) {
		file = codestream;
		codestream.data = NULL;
	}
	free(codestream.data);
	free(pg->icc);
	free(pg);
	if (r == 0)
		r = write_all(ios, file.data, file.size, &f);
	free(file.data);
	return r == 0 ? 0 : report(&f);
}

/* The file from `source` to `destination` unchanged: page metadata is not written. */
static int copy_file(void *source, void *destination)
{
	struct failure f = { { 0 } };
	struct buffer file = { 0 };
	int r = read_all(source, &file, &f);

	if (r == 0)
		r = write_all(destination, file.data, file.size, &f);
	free(file.data);
	return r == 0 ? 0 : report(&f);
}

/* ---- entry points ---- */

int get_ig_jp2_net_header(void *ios, struct native_options *opt, const double *alpha, void **header)
{
	(void)alpha;
	return read_header(ios, opt, header);
}

int ig_net_jp2_read(void *ios, struct native_options *opt, const double *alpha, int alpha_size)
{
	(void)alpha; (void)alpha_size;
	return read_pixels(ios, opt);
}

int ig_net_jp2_write(void *ios, struct native_options *opt, const double *alpha)
{
	return write_image(ios, opt, alpha, opt != NULL ? opt->Compression : 0, 0);
}

int ig_net_jp2_update_page_metadata(void *head_ptr, void *itemID, struct native_options *opt, int write_all_jp2_header)
{
	(void)opt; (void)write_all_jp2_header;
	return copy_file(head_ptr, itemID);
}

int get_ig_jpx_net_header(void *ios, struct native_options *opt, const double *alpha, void **header)
{
	(void)alpha;
	return read_header(ios, opt, header);
}

int ig_net_jpx_read(void *ios, struct native_options *opt, const double *alpha, int alpha_size)
{
	(void)alpha; (void)alpha_size;
	return read_pixels(ios, opt);
}

int ig_net_jpx_write(void *ios, int compression, struct native_options *opt, const double *alpha,
		     int reusecolcodes, int enableShortBoxContent)
{
	(void)reusecolcodes; (void)enableShortBoxContent;
	return write_image(ios, opt, alpha, compression, 1);
}

int ig_net_jpx_update_page_metadata(void *head_ptr, void *itemID, struct native_options *opt, int write_all_jp2_header)
{
	(void)opt; (void)write_all_jp2_header;
	return copy_file(head_ptr, itemID);
}

int ig_net_jpx_count_pages(void *ios, struct native_options *opt)
{
	struct failure f = { { 0 } };
	struct buffer file = { 0 };
	struct file_info fi;
	int r;

	(void)opt;
	r = read_all(ios, &file, &f);
	if (r == 0)
		r = read_file(&file, -1, &fi, &f);
	free(file.data);
	if (r != 0) {
		report(&f);
		return 0;
	}
	return (int)fi.pages;
}
