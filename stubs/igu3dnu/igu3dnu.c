/* Stand-in for the absent native U3D engine igu3dnu.dll (028_ImageGear, A.U3DNativeMethods).
 * It is no U3D engine: it recognizes no stream, refuses to read or write one, and reports that through the
 * engine's own error list (U3D_get_error_count / U3D_get_error), which the managed code reads back. The
 * callbacks the managed side registers are kept and never called. */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t width, height, color_space, depth; uint8_t palette[1024]; void *document; void *output; } u3d_load_result;

static const char *stand_in_error = "U3D engine stand-in: U3D reading and writing are not available";
static int32_t error_count = 0;
static void *callbacks[4];

static int32_t fail(void) { error_count = 1; return -1; }

void U3D_init(void) { error_count = 0; }
void U3D_deinit(void) { memset(callbacks, 0, sizeof callbacks); }
void U3D_register_setbufsize_proc(void *cb) { callbacks[0] = cb; }
void U3D_register_addtexdata_proc(void *cb) { callbacks[1] = cb; }
void U3D_register_parsetex_proc(void *cb) { callbacks[2] = cb; }
void U3D_register_encodetex_proc(void *cb) { callbacks[3] = cb; }
int32_t U3D_read_memory_dotnet(const uint8_t *buf, int32_t size, int32_t width, int32_t pages, float scale,
                               u3d_load_result *result)
{ (void)buf; (void)size; (void)width; (void)pages; (void)scale; (void)result; return fail(); }
int32_t U3D_write_dotnet(void *document, int32_t format, void **out_buf, int32_t *out_size)
{ (void)document; (void)format; if (out_buf) *out_buf = NULL; if (out_size) *out_size = 0; return fail(); }
void U3DBUF_copyto(void *buf, uint8_t *out, int32_t size) { (void)buf; (void)out; (void)size; }
void U3DBUF_destroy(void *buf) { (void)buf; }
int32_t U3D_detect(void *engine, const uint8_t *buf, uint32_t size) { (void)engine; (void)buf; (void)size; return 0; }
/* No licence is accepted: the engine stays refusing whatever it is given. */
int32_t U3D_set_license_info(const char *license) { (void)license; return -1; }
int32_t U3D_get_error_count(void) { return error_count; }
int32_t U3D_get_error(int32_t index, int32_t *code, uint8_t *description, int32_t size)
{
    int32_t n = (int32_t)strlen(stand_in_error);
    if (index < 0 || index >= error_count) { if (code) *code = 0; return -1; }
    if (code) *code = -1;
    if (n > size - 1) n = size - 1;
    if (description && n > 0) { memcpy(description, stand_in_error, (size_t)n); description[n] = 0; }
    return 0;
}
