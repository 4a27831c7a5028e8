/*
 * Stand-in for the native PDF engine igpdfnu / igPDFnu.dll, as the managed PDF library
 * (054_A) and the document comparison (036_A) call it. It keeps handles and answers so the
 * managed code runs; it renders and parses nothing.
 *
 * Shared declarations: the object every handle points at, the handle table, the error state
 * that CPDFBase_GetErrorStatus / CPDFBase_GetErrorLevel / CPDFBase_ClearError report, and the
 * small property store behind the Set/Get pairs.
 */
#ifndef IGPDFNU_H
#define IGPDFNU_H

#include <stddef.h>
#include <stdint.h>
#include <wchar.h>

/* Only the entry points are exported (the library is built with -fvisibility=hidden). */
#define IGAPI __attribute__((visibility("default")))

/* Error levels as 054 reads them (Core.Direction): 1 is an error (the call throws),
 * 2 a warning. A status of 0 means no error. */
#define IG_ERROR_LEVEL_ERROR   1
#define IG_ERROR_LEVEL_WARNING 2
/* The status the stand-in reports for whatever it refuses or cannot find. */
#define IG_STATUS_REFUSED      1
#define IG_STATUS_RANGE        2
#define IG_STATUS_ARGUMENT     3

/* Formatted classes of 054 whose fields the stand-in reads or writes: sequential Int32 fields
 * of 16.16 fixed-point values, passed by reference. */
typedef struct { int32_t left, top, right, bottom; } IGFixedRect;
typedef struct { int32_t a, b, c, d, h, v; } IGFixedMatrix;
typedef struct { int32_t h, v; } IGFixedPoint;
typedef struct { IGFixedPoint tl, tr, bl, br; } IGFixedQuad;

typedef struct ig_prop ig_prop;
typedef struct ig_obj ig_obj;

struct ig_obj {
	uint32_t magic;
	const char *kind;          /* the entry points' class name, e.g. "CPDDoc", "CPDPage" */
	int32_t err_status;
	int32_t err_level;
	char err_msg[256];
	ig_obj *parent;            /* the object it was made for (a page's document, ...) */
	ig_obj *owner;             /* the container that holds it in its items, or NULL */
	ig_obj **items;            /* ordered contents: pages, annotations, elements, fields, ... */
	int nitems, capitems;
	ig_obj **kids;             /* parts made for it on demand (ig_child), freed with it */
	int nkids;
	ig_prop *props;
	int refs;                  /* acquisitions not yet released (documents, pages) */
};

/* every entry point begins with it: a call other than the CPDFBase_ error calls clears the error that
 * CPDFBase_GetErrorStatus last reported on the thread; when IGPDFNU_TRACE names a file, the entry point's name is
 * appended to it */
void ig_trace(const char *entry);

/* handles */
ig_obj *ig_new(const char *kind, ig_obj *parent);
ig_obj *ig_get(const void *handle);            /* NULL unless the handle is a live object */
int ig_is(const void *handle, const char *kind);
void ig_delete(void *handle);                  /* frees it unless a container still holds it */
void ig_free(ig_obj *o);                       /* frees it and what it holds */

/* the part of an object kept under key (its content, its dictionary, ...): made on first call */
void *ig_child(void *handle, const char *key, const char *kind);

void ig_drop_child(void *handle, const char *key);   /* frees that part */

/* ordered contents */
int ig_insert(ig_obj *container, int index, ig_obj *item);   /* index < 0 or past the end: append */
ig_obj *ig_item(const ig_obj *container, int index);
int ig_index_of(const ig_obj *container, const ig_obj *item);
void ig_remove_at(ig_obj *container, int index);            /* detaches the item, keeps it alive */
void ig_remove_item(ig_obj *container, ig_obj *item);

/* error state */
void ig_fail(const void *handle, int32_t status, const char *fmt, ...)
	__attribute__((format(printf, 3, 4)));
void ig_refuse(const void *handle, const char *entry);
void ig_index_error(const void *handle, const char *entry, long index);

/* properties */
void ig_set_int(const void *handle, const char *key, long long value);
long long ig_prop_int(const void *handle, const char *key);
int ig_has_prop(const void *handle, const char *key);
void ig_set_real(const void *handle, const char *key, double value);
double ig_prop_real(const void *handle, const char *key);
void ig_set_ptr(const void *handle, const char *key, void *value);
void *ig_prop_ptr(const void *handle, const char *key);
/* text: width is the character size of the caller's encoding: 1 (UTF-8, LPStr), 2 (UTF-16,
 * LPWStr) or 4 (UTF-32, 054's StringMarshaler on Linux) */
void ig_set_str(const void *handle, const char *key, const void *text, int width);
void ig_set_strn(const void *handle, const char *key, const void *text, long length, int width);
long ig_prop_str_len(const void *handle, const char *key);
/* copies the stored text (or nothing) into buf of size characters, terminated; returns the
 * text's length in characters */
long ig_prop_str_out(const void *handle, const char *key, void *buf, long size, int width);
void ig_set_bytes(const void *handle, const char *key, const void *data, size_t size);
int ig_prop_bytes_out(const void *handle, const char *key, void *out, size_t size);

/* text helpers */
long ig_text_len(const void *text, int width);
int ig_text_eq(const uint32_t *a, const void *b, int width);
uint32_t *ig_text_dup32(const void *text, long length, int width);
long ig_text_out(const uint32_t *text, void *buf, long size, int width);
char *ig_strdup8(const char *s);                 /* malloc'd: LPStr return values are freed by the caller */

#endif
