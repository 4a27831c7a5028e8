/*
 * Stand-in for the native office conversion worker of 052_A ("ImageGear.Formats.Office.Resources.workerexport.dll",
 * 25 entry points; the loader's other two calls, LoadLibrary and FreeLibrary, go to the kernel32 stand-in in
 * stubs/BarcodeWorker). This is not an office engine: it keeps a handle per loaded document (the document's
 * bytes in a cache file), reports one Letter-size page (or the conversion page size set on it), and its
 * "conversion" writes a fixed, valid, empty one-page PDF of that size to a cache file. Saving writes the
 * document's bytes back out as they were loaded. Strings cross as UTF-16 (CharSet.Unicode); bool as a 4-byte
 * BOOL. Status: 0 on success, negative on error.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16;

typedef struct Worker {
    char cachePath[256];       /* the loaded document's bytes */
    char convertedPath[256];   /* the PDF the last conversion wrote */
    wchar16 *cacheName;
    wchar16 *convertedName;
    double pageWidth, pageHeight; /* inches */
    int pageOrder, usePrintArea, renderOptions, pageStart, pageCount, spreadsheet, sheetAsSinglePage;
} Worker;

static int coreInitialised;
static const wchar16 emptyText[1] = { 0 };
static wchar16 errorText[64];

static char *from_utf16(const wchar16 *s)
{
    size_t n = 0, i, o = 0;
    char *out;
    if (!s) return NULL;
    while (s[n]) n++;
    out = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = (char)(0xC0 | (c >> 6)); out[o++] = (char)(0x80 | (c & 0x3F)); }
        else { out[o++] = (char)(0xE0 | (c >> 12)); out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[o] = 0;
    for (i = 0; i < o; i++) if (out[i] == '\\') out[i] = '/';
    return out;
}

static wchar16 *to_utf16(const char *s)
{
    size_t n = strlen(s), i;
    wchar16 *out = malloc((n + 1) * sizeof(wchar16));
    for (i = 0; i < n; i++) out[i] = (unsigned char)s[i];
    out[n] = 0;
    return out;
}

static int copy_file(const char *from, const char *to)
{
    char buf[8192];
    size_t n;
    FILE *in = fopen(from, "rb"), *out;
    if (!in) return -1;
    out = fopen(to, "wb");
    if (!out) { fclose(in); return -1; }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    fclose(out);
    return 0;
}

static Worker *new_worker(void)
{
    Worker *w = calloc(1, sizeof(Worker));
    const char *tmp = getenv("TMPDIR");
    int fd;
    snprintf(w->cachePath, sizeof w->cachePath, "%s/officeworker-XXXXXX", tmp && *tmp ? tmp : "/tmp");
    fd = mkstemp(w->cachePath);
    if (fd < 0) { free(w); return NULL; }
    close(fd);
    w->pageWidth = 8.5;
    w->pageHeight = 11.0;
    w->pageCount = -1;
    w->cacheName = to_utf16(w->cachePath);
    return w;
}

static void set_error(const char *text)
{
    size_t i;
    for (i = 0; text[i] && i < 63; i++) errorText[i] = (unsigned char)text[i];
    errorText[i] = 0;
}

EXPORT int WorkerInitOfficeCore(const wchar16 *flagFilePath) { (void)flagFilePath; coreInitialised = 1; return 0; }
EXPORT int WorkerFreeOfficeCore(void) { coreInitialised = 0; return 0; }

EXPORT int WorkerLoadDocument(const wchar16 *path, Worker **worker, int64_t cacheSize)
{
    char *p = from_utf16(path);
    Worker *w;
    (void)cacheSize;
    if (!p || !worker) { free(p); set_error("no document"); return -1; }
    w = new_worker();
    if (!w || copy_file(p, w->cachePath) != 0) { free(p); free(w); set_error("cannot read the document"); return -1; }
    free(p);
    *worker = w;
    return 0;
}

EXPORT int WorkerLoadDocumentFromBuffer(const uint8_t *buffer, int32_t length, Worker **worker, int64_t cacheSize)
{
    Worker *w;
    FILE *f;
    (void)cacheSize;
    if (!buffer || length < 0 || !worker) { set_error("no document"); return -1; }
    w = new_worker();
    if (!w) { set_error("cannot make the cache file"); return -1; }
    f = fopen(w->cachePath, "wb");
    if (!f) { free(w); set_error("cannot make the cache file"); return -1; }
    fwrite(buffer, 1, (size_t)length, f);
    fclose(f);
    *worker = w;
    return 0;
}

EXPORT int WorkerCloseDocument(Worker *w)
{
    if (!w) return -1;
    unlink(w->cachePath);
    if (w->convertedPath[0]) unlink(w->convertedPath);
    free(w->cacheName);
    free(w->convertedName);
    free(w);
    return 0;
}

EXPORT int WorkerGetCacheFileName(Worker *w, const wchar16 **fileName)
{
    if (!w || !fileName) return -1;
    *fileName = w->cacheName;
    return 0;
}

EXPORT int WorkerGetConvertedCacheFileName(Worker *w, const wchar16 **fileName)
{
    if (!w || !fileName || !w->convertedName) { set_error("nothing converted"); return -1; }
    *fileName = w->convertedName;
    return 0;
}

/* Writes one empty page of the conversion page size as a PDF, with its cross-reference table. */
EXPORT int WorkerConvertDocument(Worker *w, int32_t flags)
{
    char objs[3][160];
    long offs[3], xref;
    FILE *f;
    int i, fd;
    const char *tmp = getenv("TMPDIR");
    (void)flags;
    if (!w) return -1;
    if (!w->convertedPath[0]) {
        snprintf(w->convertedPath, sizeof w->convertedPath, "%s/officeworker-XXXXXX", tmp && *tmp ? tmp : "/tmp");
        fd = mkstemp(w->convertedPath);
        if (fd < 0) { w->convertedPath[0] = 0; set_error("cannot make the PDF file"); return -1; }
        close(fd);
        w->convertedName = to_utf16(w->convertedPath);
    }
    f = fopen(w->convertedPath, "wb");
    if (!f) { set_error("cannot write the PDF file"); return -1; }
    snprintf(objs[0], sizeof objs[0], "<< /Type /Catalog /Pages 2 0 R >>");
    snprintf(objs[1], sizeof objs[1], "<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
    snprintf(objs[2], sizeof objs[2], "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 %d %d] /Resources << >> >>",
             (int)(w->pageWidth * 72 + 0.5), (int)(w->pageHeight * 72 + 0.5));
    fputs("%PDF-1.4\n", f);
    for (i = 0; i < 3; i++) {
        offs[i] = ftell(f);
        fprintf(f, "%d 0 obj\n%s\nendobj\n", i + 1, objs[i]);
    }
    xref = ftell(f);
    fputs("xref\n0 4\n0000000000 65535 f \n", f);
    for (i = 0; i < 3; i++) fprintf(f, "%010ld 00000 n \n", offs[i]);
    fprintf(f, "trailer\n<< /Size 4 /Root 1 0 R >>\nstartxref\n%ld\n%%%%EOF\n", xref);
    fclose(f);
    return 0;
}

EXPORT int WorkerGetPageCount(Worker *w, int16_t *pageCount)
{
    if (!w || !pageCount) return -1;
    *pageCount = 1;
    return 0;
}

EXPORT int WorkerGetPageSize(Worker *w, int32_t pageNumber, double *width, double *height)
{
    if (!w || !width || !height || pageNumber < 0) return -1;
    *width = w->pageWidth;
    *height = w->pageHeight;
    return 0;
}

EXPORT int WorkerIsPageHidden(Worker *w, int32_t pageNumber, int32_t *hidden)
{
    if (!w || !hidden || pageNumber < 0) return -1;
    *hidden = 0;
    return 0;
}

EXPORT int GetPageHeader(Worker *w, int32_t pageNumber, const wchar16 **header)
{
    if (!w || !header) return -1;
    (void)pageNumber;
    *header = emptyText;
    return 0;
}

EXPORT int GetPageFooter(Worker *w, int32_t pageNumber, const wchar16 **footer)
{
    if (!w || !footer) return -1;
    (void)pageNumber;
    *footer = emptyText;
    return 0;
}

EXPORT const wchar16 *GetErrorDescription(Worker *w)
{
    (void)w;
    return errorText;
}

EXPORT int WorkerGetSpreadsheetMargins(Worker *w, int32_t *top, int32_t *bottom, int32_t *left, int32_t *right,
                                       int32_t *topRow, int32_t *leftColumn)
{
    if (!w || !top || !bottom || !left || !right || !topRow || !leftColumn) return -1;
    *top = *bottom = *left = *right = 0;
    *topRow = *leftColumn = 0;
    return 0;
}

EXPORT int WorkerSaveDocument(Worker *w, const wchar16 *path, int32_t documentType)
{
    char *p = from_utf16(path);
    int rc;
    (void)documentType;
    if (!w || !p) { free(p); return -1; }
    rc = copy_file(w->cachePath, p);
    free(p);
    if (rc != 0) set_error("cannot write the document");
    return rc;
}

#define SETTER(name, field, type) \
    EXPORT int name(Worker *w, type value) { if (!w) return -1; w->field = value; return 0; }
SETTER(SetConversionPageWidth, pageWidth, double)
SETTER(SetConversionPageHeight, pageHeight, double)
SETTER(SetConversionPageOrder, pageOrder, int32_t)
SETTER(SetConversionUsePrintArea, usePrintArea, int32_t)
SETTER(SetConversionWordRenderOptions, renderOptions, int32_t)
SETTER(SetConversionPageStart, pageStart, int32_t)
SETTER(SetConversionPageCount, pageCount, int32_t)
SETTER(SetConversionSpreadsheet, spreadsheet, int32_t)
SETTER(SetConversionSheetAsSinglePage, sheetAsSinglePage, int32_t)
