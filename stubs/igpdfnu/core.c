/*
 * Stand-in for the native PDF engine igpdfnu / igPDFnu.dll, as the managed PDF library
 * (054_A) and the document comparison (036_A) call it. It keeps handles and answers so the
 * managed code runs; it renders and parses nothing.
 *
 * The machinery under the entry points: the handle table (a handle is valid only while its
 * object lives, so a stale or foreign pointer is answered as "no object" instead of being
 * followed), each object's error state, its ordered contents and its property store.
 */
#define _GNU_SOURCE
#include "igpdfnu.h"

#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IG_MAGIC 0x69675044u   /* "igPD" */

static pthread_mutex_t ig_lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;

/* ---------- tracing ---------- */

/* the object whose error CPDFBase_GetErrorStatus last reported on this thread: the refused call has reported
 * it, so it is cleared when the thread's next call begins */
static __thread ig_obj *ig_reported;
static void clear_error(ig_obj *o);

/* every entry point begins here: a new call (one other than those reading or clearing the error) clears the
 * error last reported */
void ig_trace(const char *entry)
{
	if (ig_reported != NULL && strncmp(entry, "CPDFBase_", 9) != 0) {
		clear_error(ig_get(ig_reported));
		ig_reported = NULL;
	}
	const char *path = getenv("IGPDFNU_TRACE");
	if (path == NULL || *path == '\0')
		return;
	pthread_mutex_lock(&ig_lock);
	FILE *f = fopen(path, "a");
	if (f != NULL) {
		fprintf(f, "%s\n", entry);
		fclose(f);
	}
	pthread_mutex_unlock(&ig_lock);
}

/* ---------- handle table: open addressing on the pointer value ---------- */

static ig_obj **table;
static size_t table_cap, table_used;   /* used counts live entries and tombstones */
#define TOMB ((ig_obj *)1)

static size_t slot_of(const void *p, size_t cap)
{
	uintptr_t x = (uintptr_t)p;
	x ^= x >> 17;
	x *= 0x9E3779B97F4A7C15ull;
	return (size_t)(x >> 7) & (cap - 1);
}

static void table_put(ig_obj *o);

static void table_grow(void)
{
	ig_obj **old = table;
	size_t oldcap = table_cap;
	table_cap = oldcap ? oldcap * 2 : 1024;
	table = calloc(table_cap, sizeof *table);
	table_used = 0;
	for (size_t i = 0; i < oldcap; i++)
		if (old[i] != NULL && old[i] != TOMB)
			table_put(old[i]);
	free(old);
}

static void table_put(ig_obj *o)
{
	if ((table_used + 1) * 2 > table_cap)
		table_grow();
	size_t i = slot_of(o, table_cap);
	while (table[i] != NULL && table[i] != TOMB)
		i = (i + 1) & (table_cap - 1);
	if (table[i] == NULL)
		table_used++;
	table[i] = o;
}

static size_t table_find(const void *p)
{
	if (table_cap == 0)
		return (size_t)-1;
	size_t i = slot_of(p, table_cap);
	while (table[i] != NULL) {
		if (table[i] == p)
			return i;
		i = (i + 1) & (table_cap - 1);
	}
	return (size_t)-1;
}

ig_obj *ig_new(const char *kind, ig_obj *parent)
{
	ig_obj *o = calloc(1, sizeof *o);
	o->magic = IG_MAGIC;
	o->kind = kind;
	o->parent = parent;
	pthread_mutex_lock(&ig_lock);
	table_put(o);
	pthread_mutex_unlock(&ig_lock);
	return o;
}

ig_obj *ig_get(const void *handle)
{
	if (handle == NULL)
		return NULL;
	pthread_mutex_lock(&ig_lock);
	size_t i = table_find(handle);
	pthread_mutex_unlock(&ig_lock);
	return i == (size_t)-1 ? NULL : (ig_obj *)handle;
}

int ig_is(const void *handle, const char *kind)
{
	ig_obj *o = ig_get(handle);
	return o != NULL && strcmp(o->kind, kind) == 0;
}

/* ---------- properties ---------- */

enum { P_INT, P_REAL, P_PTR, P_TEXT, P_BYTES };

struct ig_prop {
	ig_prop *next;
	char *key;
	int type;
	long long i;
	double r;
	void *p;
	uint32_t *text;
	long textlen;
	void *bytes;
	size_t nbytes;
};

static void prop_clear(ig_prop *p)
{
	free(p->text);
	free(p->bytes);
	p->text = NULL;
	p->bytes = NULL;
	p->textlen = 0;
	p->nbytes = 0;
}

void ig_free(ig_obj *o)
{
	if (o == NULL)
		return;
	pthread_mutex_lock(&ig_lock);
	size_t i = table_find(o);
	if (i == (size_t)-1) {
		pthread_mutex_unlock(&ig_lock);
		return;
	}
	table[i] = TOMB;
	for (int k = 0; k < o->nitems; k++)
		if (o->items[k] != NULL && o->items[k]->owner == o) {
			o->items[k]->owner = NULL;
			ig_free(o->items[k]);
		}
	for (int k = 0; k < o->nkids; k++) {
		o->kids[k]->owner = NULL;
		ig_free(o->kids[k]);
	}
	pthread_mutex_unlock(&ig_lock);
	free(o->items);
	free(o->kids);
	for (ig_prop *p = o->props, *n; p != NULL; p = n) {
		n = p->next;
		prop_clear(p);
		free(p->key);
		free(p);
	}
	o->magic = 0;
	free(o);
}

void ig_delete(void *handle)
{
	ig_obj *o = ig_get(handle);
	if (o == NULL || o->owner != NULL)
		return;   /* held by its container: it goes with it */
	ig_free(o);
}

void *ig_child(void *handle, const char *key, const char *kind)
{
	ig_obj *o = ig_get(handle);
	if (o == NULL)
		return NULL;
	void *p = ig_prop_ptr(o, key);
	if (p != NULL)
		return p;
	ig_obj *k = ig_new(kind, o);
	k->owner = o;
	o->kids = realloc(o->kids, (size_t)(o->nkids + 1) * sizeof *o->kids);
	o->kids[o->nkids++] = k;
	ig_set_ptr(o, key, k);
	return k;
}

void ig_drop_child(void *handle, const char *key)
{
	ig_obj *o = ig_get(handle);
	ig_obj *k = ig_prop_ptr(o, key);
	if (o == NULL || k == NULL)
		return;
	for (int i = 0; i < o->nkids; i++)
		if (o->kids[i] == k) {
			o->kids[i] = o->kids[--o->nkids];
			break;
		}
	k->owner = NULL;
	ig_free(k);
	ig_set_ptr(o, key, NULL);
}

/* ---------- contents ---------- */

int ig_insert(ig_obj *c, int index, ig_obj *item)
{
	if (c == NULL || item == NULL)
		return -1;
	if (c->nitems == c->capitems) {
		c->capitems = c->capitems ? c->capitems * 2 : 8;
		c->items = realloc(c->items, (size_t)c->capitems * sizeof *c->items);
	}
	if (index < 0 || index > c->nitems)
		index = c->nitems;
	memmove(c->items + index + 1, c->items + index, (size_t)(c->nitems - index) * sizeof *c->items);
	c->items[index] = item;
	c->nitems++;
	if (item->owner == NULL)
		item->owner = c;
	return index;
}

ig_obj *ig_item(const ig_obj *c, int index)
{
	if (c == NULL || index < 0 || index >= c->nitems)
		return NULL;
	return c->items[index];
}

int ig_index_of(const ig_obj *c, const ig_obj *item)
{
	if (c == NULL)
		return -1;
	for (int i = 0; i < c->nitems; i++)
		if (c->items[i] == item)
			return i;
	return -1;
}

void ig_remove_at(ig_obj *c, int index)
{
	if (c == NULL || index < 0 || index >= c->nitems)
		return;
	ig_obj *item = c->items[index];
	memmove(c->items + index, c->items + index + 1, (size_t)(c->nitems - index - 1) * sizeof *c->items);
	c->nitems--;
	if (item != NULL && item->owner == c)
		item->owner = NULL;
}

void ig_remove_item(ig_obj *c, ig_obj *item)
{
	ig_remove_at(c, ig_index_of(c, item));
}

/* ---------- error state ---------- */

void ig_fail(const void *handle, int32_t status, const char *fmt, ...)
{
	ig_obj *o = ig_get(handle);
	if (o == NULL)
		return;
	va_list ap;
	va_start(ap, fmt);
	vsnprintf(o->err_msg, sizeof o->err_msg, fmt, ap);
	va_end(ap);
	o->err_status = status;
	o->err_level = IG_ERROR_LEVEL_ERROR;
}

void ig_refuse(const void *handle, const char *entry)
{
	ig_fail(handle, IG_STATUS_REFUSED,
		"%s: the igpdfnu stand-in renders, parses and writes no PDF", entry);
}

void ig_index_error(const void *handle, const char *entry, long index)
{
	ig_fail(handle, IG_STATUS_RANGE, "%s: index %ld is out of range", entry, index);
}

IGAPI int32_t CPDFBase_GetErrorStatus(void *nativeObject, char *errorBuffer, uint32_t size)
{
	ig_trace("CPDFBase_GetErrorStatus");
	ig_obj *o = ig_get(nativeObject);
	if (o != NULL && o->err_status != 0)
		ig_reported = o;
	if (errorBuffer != NULL && size > 0) {
		const char *msg = (o != NULL && o->err_status != 0) ? o->err_msg : "";
		snprintf(errorBuffer, size, "%s", msg);
	}
	return o != NULL ? o->err_status : 0;
}

IGAPI int32_t CPDFBase_GetErrorLevel(void *nativePDFBase)
{
	ig_trace("CPDFBase_GetErrorLevel");
	ig_obj *o = ig_get(nativePDFBase);
	return (o != NULL && o->err_status != 0) ? o->err_level : 0;
}

static void clear_error(ig_obj *o)
{
	if (o != NULL) {
		o->err_status = 0;
		o->err_level = 0;
		o->err_msg[0] = '\0';
	}
}

IGAPI void CPDFBase_ClearError(void *nativePDFBase)
{
	ig_trace("CPDFBase_ClearError");
	clear_error(ig_get(nativePDFBase));
}

/* ---------- text ---------- */

long ig_text_len(const void *text, int width)
{
	long n = 0;
	if (text == NULL)
		return 0;
	if (width == 1)
		return (long)strlen(text);
	if (width == 2)
		while (((const uint16_t *)text)[n] != 0) n++;
	else
		while (((const uint32_t *)text)[n] != 0) n++;
	return n;
}

/* decodes UTF-8 / UTF-16 / UTF-32 into code points; length in units of the source */
uint32_t *ig_text_dup32(const void *text, long length, int width)
{
	uint32_t *out = malloc(((size_t)(length > 0 ? length : 0) + 1) * sizeof *out);
	long n = 0;
	for (long i = 0; text != NULL && i < length; ) {
		uint32_t c;
		if (width == 1) {
			const unsigned char *s = text;
			c = s[i++];
			int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
			if (more)
				c &= 0x3F >> more;
			while (more-- > 0 && i < length)
				c = (c << 6) | (s[i++] & 0x3F);
		} else if (width == 2) {
			const uint16_t *s = text;
			c = s[i++];
			if (c >= 0xD800 && c < 0xDC00 && i < length && s[i] >= 0xDC00 && s[i] < 0xE000)
				c = 0x10000 + ((c - 0xD800) << 10) + (s[i++] - 0xDC00);
		} else {
			c = ((const uint32_t *)text)[i++];
		}
		out[n++] = c;
	}
	out[n] = 0;
	return out;
}

int ig_text_eq(const uint32_t *a, const void *b, int width)
{
	static const uint32_t empty[1] = { 0 };
	uint32_t *bb = ig_text_dup32(b, ig_text_len(b, width), width);
	const uint32_t *aa = a != NULL ? a : empty;
	long i = 0;
	while (aa[i] != 0 && aa[i] == bb[i]) i++;
	int eq = aa[i] == bb[i];
	free(bb);
	return eq;
}

/* encodes code points into buf of size units (terminator included); returns the length of the
 * whole text in units of the target encoding */
long ig_text_out(const uint32_t *text, void *buf, long size, int width)
{
	long need = 0, n = 0;
	for (long i = 0; text != NULL && text[i] != 0; i++) {
		uint32_t c = text[i];
		unsigned char u[4];
		int k;
		if (width == 1) {
			if (c < 0x80) { u[0] = (unsigned char)c; k = 1; }
			else if (c < 0x800) { u[0] = 0xC0 | (c >> 6); u[1] = 0x80 | (c & 0x3F); k = 2; }
			else if (c < 0x10000) { u[0] = 0xE0 | (c >> 12); u[1] = 0x80 | ((c >> 6) & 0x3F); u[2] = 0x80 | (c & 0x3F); k = 3; }
			else { u[0] = 0xF0 | (c >> 18); u[1] = 0x80 | ((c >> 12) & 0x3F); u[2] = 0x80 | ((c >> 6) & 0x3F); u[3] = 0x80 | (c & 0x3F); k = 4; }
			need += k;
			if (buf != NULL && n + k < size)
				for (int j = 0; j < k; j++) ((char *)buf)[n++] = (char)u[j];
		} else if (width == 2) {
			k = c >= 0x10000 ? 2 : 1;
			need += k;
			if (buf != NULL && n + k < size) {
				if (k == 2) {
					((uint16_t *)buf)[n++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
					((uint16_t *)buf)[n++] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
				} else {
					((uint16_t *)buf)[n++] = (uint16_t)c;
				}
			}
		} else {
			need++;
			if (buf != NULL && n + 1 < size)
				((uint32_t *)buf)[n++] = c;
		}
	}
	if (buf != NULL && size > 0) {
		if (width == 1) ((char *)buf)[n] = 0;
		else if (width == 2) ((uint16_t *)buf)[n] = 0;
		else ((uint32_t *)buf)[n] = 0;
	}
	return need;
}

char *ig_strdup8(const char *s)
{
	size_t n = strlen(s) + 1;
	char *d = malloc(n);
	memcpy(d, s, n);
	return d;
}

/* ---------- property store ---------- */

static ig_prop *prop_find(const void *handle, const char *key, int create)
{
	ig_obj *o = ig_get(handle);
	if (o == NULL)
		return NULL;
	for (ig_prop *p = o->props; p != NULL; p = p->next)
		if (strcmp(p->key, key) == 0)
			return p;
	if (!create)
		return NULL;
	ig_prop *p = calloc(1, sizeof *p);
	p->key = ig_strdup8(key);
	p->next = o->props;
	o->props = p;
	return p;
}

int ig_has_prop(const void *handle, const char *key)
{
	return prop_find(handle, key, 0) != NULL;
}

void ig_set_int(const void *handle, const char *key, long long value)
{
	ig_prop *p = prop_find(handle, key, 1);
	if (p != NULL) { prop_clear(p); p->type = P_INT; p->i = value; p->r = (double)value; }
}

long long ig_prop_int(const void *handle, const char *key)
{
	ig_prop *p = prop_find(handle, key, 0);
	if (p == NULL) return 0;
	return p->type == P_REAL ? (long long)p->r : p->type == P_INT ? p->i : 0;
}

void ig_set_real(const void *handle, const char *key, double value)
{
	ig_prop *p = prop_find(handle, key, 1);
	if (p != NULL) { prop_clear(p); p->type = P_REAL; p->r = value; p->i = (long long)value; }
}

double ig_prop_real(const void *handle, const char *key)
{
	ig_prop *p = prop_find(handle, key, 0);
	if (p == NULL) return 0.0;
	return p->type == P_REAL ? p->r : p->type == P_INT ? (double)p->i : 0.0;
}

void ig_set_ptr(const void *handle, const char *key, void *value)
{
	ig_prop *p = prop_find(handle, key, 1);
	if (p != NULL) { prop_clear(p); p->type = P_PTR; p->p = value; }
}

void *ig_prop_ptr(const void *handle, const char *key)
{
	ig_prop *p = prop_find(handle, key, 0);
	if (p == NULL || p->type != P_PTR)
		return NULL;
	/* a stored handle is answered only while its object lives */
	return ig_get(p->p) != NULL ? p->p : NULL;
}

void ig_set_strn(const void *handle, const char *key, const void *text, long length, int width)
{
	ig_prop *p = prop_find(handle, key, 1);
	if (p == NULL) return;
	prop_clear(p);
	p->type = P_TEXT;
	p->text = ig_text_dup32(text, length, width);
	p->textlen = ig_text_len(p->text, 4);
}

void ig_set_str(const void *handle, const char *key, const void *text, int width)
{
	ig_set_strn(handle, key, text, ig_text_len(text, width), width);
}

long ig_prop_str_len(const void *handle, const char *key)
{
	ig_prop *p = prop_find(handle, key, 0);
	return (p != NULL && p->type == P_TEXT) ? p->textlen : 0;
}

long ig_prop_str_out(const void *handle, const char *key, void *buf, long size, int width)
{
	ig_prop *p = prop_find(handle, key, 0);
	const uint32_t *text = (p != NULL && p->type == P_TEXT) ? p->text : NULL;
	return ig_text_out(text, buf, size, width);
}

void ig_set_bytes(const void *handle, const char *key, const void *data, size_t size)
{
	ig_prop *p = prop_find(handle, key, 1);
	if (p == NULL) return;
	prop_clear(p);
	p->type = P_BYTES;
	p->bytes = malloc(size);
	memcpy(p->bytes, data, size);
	p->nbytes = size;
}

int ig_prop_bytes_out(const void *handle, const char *key, void *out, size_t size)
{
	ig_prop *p = prop_find(handle, key, 0);
	if (p == NULL || p->type != P_BYTES || out == NULL)
		return 0;
	memcpy(out, p->bytes, size < p->nbytes ? size : p->nbytes);
	return 1;
}
