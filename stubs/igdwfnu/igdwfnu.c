/* Stand-in for the absent native DWF engine igdwfnu.dll (028_ImageGear, ImageGear.Formats.DWF.DWFEngine).
 * It is no DWF engine: it recognizes no stream, refuses to open or write one, and reports that through the
 * engine's own error list (DWFGetErrorCount / DWFGetError), which the managed code reads back. */
#include <stdint.h>
#include <string.h>

static const char *stand_in_error = "DWF engine stand-in: DWF reading and writing are not available";
static int32_t error_count = 0;

static void fail(void) { error_count = 1; }

int32_t DWFDetect(const uint8_t *bitstream, int32_t len) { (void)bitstream; (void)len; return 0; }
void *DWFCreateReader(const uint8_t *bitstream, int32_t len, int32_t pdf_engine)
{ (void)bitstream; (void)len; (void)pdf_engine; fail(); return NULL; }
void DWFDestroyReader(void *reader) { (void)reader; }
int32_t DWFGetPageCount(void *reader) { (void)reader; return 0; }
void DWFGetPageType(void *reader, int32_t page, int32_t *type, int32_t *size)
{ (void)reader; (void)page; if (type) *type = 0; if (size) *size = 0; fail(); }
void DWFReadRasterPage(void *reader, int32_t page, uint8_t *buffer, int32_t len)
{ (void)reader; (void)page; (void)buffer; (void)len; fail(); }
void DWFReadVectorPage(void *reader, int32_t page, void **src, int32_t *width, int32_t *height)
{ (void)reader; (void)page; if (src) *src = NULL; if (width) *width = 0; if (height) *height = 0; fail(); }
void *DWFCreateWriter(void *vector, int32_t width, int32_t height, int32_t format, uint8_t *buffer, int32_t len)
{ (void)vector; (void)width; (void)height; (void)format; (void)buffer; (void)len; fail(); return NULL; }
void *DWFDestroyWriter(void *writer) { (void)writer; return NULL; }
int32_t DWFWriteContent(void *writer) { (void)writer; fail(); return 0; }
void DWFFlushInternalBuffer(void *writer, uint8_t *buffer, int32_t offset, int32_t size)
{ (void)writer; (void)buffer; (void)offset; (void)size; }
int32_t DWFGetErrorCount(void) { return error_count; }
int32_t DWFGetError(int32_t at, int32_t *len, uint8_t *message, int32_t max_len)
{
    int32_t n = (int32_t)strlen(stand_in_error);
    if (at < 0 || at >= error_count) { if (len) *len = 0; return -1; }
    if (n > max_len - 1) n = max_len - 1;
    if (message && n > 0) { memcpy(message, stand_in_error, (size_t)n); message[n] = 0; }
    if (len) *len = n < 0 ? 0 : n;
    return 0;
}
void DWFClearErrors(void) { error_count = 0; }
