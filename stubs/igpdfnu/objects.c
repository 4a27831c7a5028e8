/*
 * Stand-in for the native PDF engine igpdfnu / igPDFnu.dll, as the managed PDF library
 * (054_A) and the document comparison (036_A) call it. It keeps handles and answers so the
 * managed code runs; it renders and parses nothing.
 *
 * Objects the managed code builds and reads back, kept by hand: Cos values (numbers, names,
 * strings, dictionaries, arrays), bookmarks, PDE text with its runs and text items, clips.
 */
#include "igpdfnu.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* ---------- Cos values ----------
 * A scalar keeps "Val"; a dictionary keeps its entries as properties named by the key's atom; an
 * array keeps its elements as items. Values made by Put* belong to their container. */

enum { COS_NULL, COS_INTEGER, COS_FIXED, COS_BOOLEAN, COS_NAME, COS_STRING, COS_DICTIONARY,
	COS_ARRAY, COS_STREAM };

static ig_obj *cos_scalar(const char *kind, long long value)
{
	ig_obj *o = ig_new(kind, NULL);
	ig_set_int(o, "Val", value);
	return o;
}

IGAPI void *CCosNull_Create(void)
{
	ig_trace("CCosNull_Create");
	return ig_new("CCosNull", NULL);
}

IGAPI void *CCosInt_Create(void *param0, uint16_t param1, int32_t param2)
{
	(void)param0;
	(void)param1;
	ig_trace("CCosInt_Create");
	return cos_scalar("CCosInt", param2);
}

IGAPI void *CCosFixed_Create(void *param0, uint16_t param1, int32_t param2)
{
	(void)param0;
	(void)param1;
	ig_trace("CCosFixed_Create");
	return cos_scalar("CCosFixed", param2);
}

IGAPI void *CCosBool_Create(void *param0, uint16_t param1, uint16_t param2)
{
	(void)param0;
	(void)param1;
	ig_trace("CCosBool_Create");
	return cos_scalar("CCosBool", param2 != 0);
}

IGAPI void *CCosName_Create(void *param0, uint16_t param1, void *param2)
{
	(void)param0;
	(void)param1;
	ig_trace("CCosName_Create");
	return cos_scalar("CCosName", (intptr_t)param2);
}

IGAPI int32_t CCosInt_GetVal(void *param0)
{
	ig_trace("CCosInt_GetVal");
	return (int32_t)ig_prop_int(param0, "Val");
}

IGAPI int32_t CCosFixed_GetVal(void *param0)
{
	ig_trace("CCosFixed_GetVal");
	return (int32_t)ig_prop_int(param0, "Val");
}

IGAPI int32_t CCosBool_GetVal(void *param0)
{
	ig_trace("CCosBool_GetVal");
	return (int32_t)ig_prop_int(param0, "Val");
}

/* the name's atom */
IGAPI void *CCosName_GetVal(void *param0)
{
	ig_trace("CCosName_GetVal");
	return (void *)(intptr_t)ig_prop_int(param0, "Val");
}

IGAPI void *CCosString_Create(void *param0, uint16_t param1, const char *param2, int32_t param3)
{
	(void)param0;
	(void)param1;
	ig_trace("CCosString_Create");
	ig_obj *o = ig_new("CCosString", NULL);
	long n = param2 != NULL ? (long)strlen(param2) : 0;
	ig_set_strn(o, "Val", param2, param3 >= 0 && param3 < n ? param3 : n, 1);
	return o;
}

/* copies the text into the buffer (size bytes); returns and reports its length */
IGAPI int32_t CCosString_GetVal(void *param0, char *param1, int32_t param2, int32_t *param3)
{
	ig_trace("CCosString_GetVal");
	long n = ig_prop_str_out(param0, "Val", param1, param2, 1);
	if (param3 != NULL)
		*param3 = (int32_t)n;
	return (int32_t)n;
}

IGAPI int32_t CCosObj_GetType(void *param0)
{
	static const struct { const char *kind; int32_t type; } types[] = {
		{ "CCosNull", COS_NULL }, { "CCosInt", COS_INTEGER }, { "CCosFixed", COS_FIXED },
		{ "CCosBool", COS_BOOLEAN }, { "CCosName", COS_NAME }, { "CCosString", COS_STRING },
		{ "CCosDict", COS_DICTIONARY }, { "CCosObj", COS_DICTIONARY }, { "CCosArray", COS_ARRAY },
		{ "CCosStream", COS_STREAM },
	};
	ig_trace("CCosObj_GetType");
	ig_obj *o = ig_get(param0);
	for (size_t i = 0; o != NULL && i < sizeof types / sizeof types[0]; i++)
		if (strcmp(types[i].kind, o->kind) == 0)
			return types[i].type;
	return COS_NULL;
}

/* dictionaries */

static void dict_key(char *buf, size_t size, void *atom)
{
	snprintf(buf, size, "K%ld", (long)(intptr_t)atom);
}

static ig_obj *dict_of(void *handle)
{
	ig_obj *o = ig_get(handle);
	return (o != NULL && (strcmp(o->kind, "CCosDict") == 0 || strcmp(o->kind, "CCosObj") == 0)) ? o : NULL;
}

static void dict_put(void *pDict, void *key, ig_obj *value, int owned)
{
	char k[32];
	ig_obj *d = dict_of(pDict);
	if (d == NULL) {
		if (owned)
			ig_free(value);
		return;
	}
	dict_key(k, sizeof k, key);
	ig_set_ptr(d, k, value);
	if (owned) {
		/* kept with the dictionary: its items hold what it owns, in no order that is read */
		ig_insert(d, -1, value);
	}
}

IGAPI void CCosDict_Put(void *pDict, void *key, void *value)
{
	ig_trace("CCosDict_Put");
	dict_put(pDict, key, ig_get(value), 0);
}

IGAPI void CCosDict_PutInt(void *pDict, void *key, uint16_t isIndirect, int32_t value)
{
	(void)isIndirect;
	ig_trace("CCosDict_PutInt");
	dict_put(pDict, key, cos_scalar("CCosInt", value), 1);
}

IGAPI void CCosDict_PutFixed(void *pDict, void *key, uint16_t isIndirect, int32_t value)
{
	(void)isIndirect;
	ig_trace("CCosDict_PutFixed");
	dict_put(pDict, key, cos_scalar("CCosFixed", value), 1);
}

IGAPI void CCosDict_PutBool(void *pDict, void *key, uint16_t isIndirect, uint16_t value)
{
	(void)isIndirect;
	ig_trace("CCosDict_PutBool");
	dict_put(pDict, key, cos_scalar("CCosBool", value != 0), 1);
}

IGAPI void CCosDict_PutName(void *pDict, void *key, uint16_t isIndirect, void *name)
{
	(void)isIndirect;
	ig_trace("CCosDict_PutName");
	dict_put(pDict, key, cos_scalar("CCosName", (intptr_t)name), 1);
}

IGAPI void *CCosDict_Get(void *pDict, void *key)
{
	char k[32];
	ig_trace("CCosDict_Get");
	dict_key(k, sizeof k, key);
	return ig_prop_ptr(dict_of(pDict), k);
}

IGAPI int32_t CCosDict_Known(void *pDict, void *key)
{
	ig_trace("CCosDict_Known");
	char k[32];
	dict_key(k, sizeof k, key);
	return ig_prop_ptr(dict_of(pDict), k) != NULL;
}

IGAPI void CCosDict_Remove(void *pDict, void *key)
{
	char k[32];
	ig_trace("CCosDict_Remove");
	ig_obj *d = dict_of(pDict);
	dict_key(k, sizeof k, key);
	ig_obj *v = ig_prop_ptr(d, k);
	if (v == NULL)
		return;
	ig_set_ptr(d, k, NULL);
	if (v->owner == d) {
		ig_remove_item(d, v);
		ig_free(v);
	}
}

/* arrays */

static ig_obj *array_of(void *handle)
{
	return ig_is(handle, "CCosArray") ? ig_get(handle) : NULL;
}

/* sets element index: past the end it is appended */
static void array_put(void *pArray, int32_t index, ig_obj *value, const char *entry)
{
	ig_obj *a = array_of(pArray);
	if (a == NULL || value == NULL)
		return;
	if (index < 0 || index > a->nitems) {
		ig_index_error(a, entry, index);
		if (value->owner == NULL && strcmp(entry, "CCosArray_Put") != 0)
			ig_free(value);
		return;
	}
	if (index < a->nitems) {
		ig_obj *old = a->items[index];
		ig_remove_at(a, index);
		if (old->owner == NULL && old != value)
			ig_free(old);
	}
	ig_insert(a, index, value);
}

IGAPI void CCosArray_Put(void *pArray, int32_t index, void *value)
{
	ig_trace("CCosArray_Put");
	array_put(pArray, index, ig_get(value), "CCosArray_Put");
}

IGAPI void CCosArray_PutInt(void *pArray, int32_t index, uint16_t isIndirect, int32_t value)
{
	(void)isIndirect;
	ig_trace("CCosArray_PutInt");
	array_put(pArray, index, cos_scalar("CCosInt", value), "CCosArray_PutInt");
}

IGAPI void CCosArray_PutFixed(void *pArray, int32_t index, uint16_t isIndirect, int32_t value)
{
	(void)isIndirect;
	ig_trace("CCosArray_PutFixed");
	array_put(pArray, index, cos_scalar("CCosFixed", value), "CCosArray_PutFixed");
}

IGAPI void CCosArray_PutBool(void *pArray, int32_t index, uint16_t isIndirect, uint16_t value)
{
	(void)isIndirect;
	ig_trace("CCosArray_PutBool");
	array_put(pArray, index, cos_scalar("CCosBool", value != 0), "CCosArray_PutBool");
}

IGAPI void CCosArray_PutName(void *pArray, int32_t index, uint16_t isIndirect, void *name)
{
	(void)isIndirect;
	ig_trace("CCosArray_PutName");
	array_put(pArray, index, cos_scalar("CCosName", (intptr_t)name), "CCosArray_PutName");
}

IGAPI void *CCosArray_Get(void *pArray, uint32_t index)
{
	ig_trace("CCosArray_Get");
	ig_obj *v = ig_item(array_of(pArray), (int)index);
	if (v == NULL)
		ig_index_error(pArray, "CCosArray_Get", (long)index);
	return v;
}

IGAPI int32_t CCosArray_GetLength(void *pArray)
{
	ig_trace("CCosArray_GetLength");
	ig_obj *a = array_of(pArray);
	return a != NULL ? a->nitems : 0;
}

IGAPI void CCosArray_Remove(void *pArray, void *value)
{
	ig_trace("CCosArray_Remove");
	ig_remove_item(array_of(pArray), ig_get(value));
}

IGAPI void CCosArray_RemoveNth(void *pArray, int32_t index)
{
	ig_trace("CCosArray_RemoveNth");
	ig_obj *a = array_of(pArray);
	if (a == NULL)
		return;
	if (ig_item(a, index) == NULL) {
		ig_index_error(a, "CCosArray_RemoveNth", index);
		return;
	}
	ig_remove_at(a, index);
}

/* ---------- text objects ---------- */

IGAPI void *CASText_Create(const char *text, int32_t length)
{
	ig_trace("CASText_Create");
	ig_obj *o = ig_new("CASText", NULL);
	long n = text != NULL ? (long)strlen(text) : 0;
	ig_set_strn(o, "Text", text, length >= 0 && length < n ? length : n, 1);
	return o;
}

/* copies the text into the buffer (size bytes) and reports its length */
IGAPI void CASText_GetText(void *handle, char *buffer, int32_t size, int32_t *length)
{
	ig_trace("CASText_GetText");
	long n = ig_prop_str_out(handle, "Text", buffer, size, 1);
	if (length != NULL)
		*length = (int32_t)n;
}

/* ---------- bookmarks ----------
 * A tree: a bookmark's children are its items, its parent the bookmark that owns it. The root
 * is part of its document. */

static ig_obj *bm_of(void *handle)
{
	return ig_is(handle, "CPDBookmark") ? ig_get(handle) : NULL;
}

static ig_obj *bm_parent(ig_obj *bm)
{
	return (bm != NULL && bm->owner != NULL && strcmp(bm->owner->kind, "CPDBookmark") == 0) ? bm->owner : NULL;
}

static ig_obj *bm_new(const char *title)
{
	ig_obj *bm = ig_new("CPDBookmark", NULL);
	ig_set_str(bm, "Title", title != NULL ? title : "", 1);
	return bm;
}

static void bm_unlink(ig_obj *bm)
{
	ig_obj *p = bm_parent(bm);
	if (p != NULL)
		ig_remove_item(p, bm);
}

/* a bookmark cannot go under itself or its own descendants */
static int bm_within(ig_obj *bm, ig_obj *ancestor)
{
	for (ig_obj *p = bm; p != NULL; p = bm_parent(p))
		if (p == ancestor)
			return 1;
	return 0;
}

static void bm_place(ig_obj *where, int index, ig_obj *bm, const char *entry, void *caller)
{
	if (where == NULL || bm == NULL)
		return;
	if (bm_within(where, bm)) {
		ig_fail(caller, IG_STATUS_ARGUMENT, "%s: a bookmark cannot go under itself", entry);
		return;
	}
	bm_unlink(bm);
	ig_insert(where, index, bm);
}

IGAPI void *CPDBookmark_AddNewChild(void *p_this, const char *text)
{
	ig_trace("CPDBookmark_AddNewChild");
	ig_obj *bm = bm_of(p_this);
	if (bm == NULL)
		return NULL;
	ig_obj *c = bm_new(text);
	ig_insert(bm, -1, c);
	return c;
}

IGAPI void *CPDBookmark_AddNewSibling(void *p_this, const char *text)
{
	ig_trace("CPDBookmark_AddNewSibling");
	ig_obj *bm = bm_of(p_this), *p = bm_parent(bm);
	if (bm == NULL)
		return NULL;
	if (p == NULL) {
		ig_fail(bm, IG_STATUS_ARGUMENT, "CPDBookmark_AddNewSibling: the root has no siblings");
		return NULL;
	}
	ig_obj *s = bm_new(text);
	ig_insert(p, ig_index_of(p, bm) + 1, s);
	return s;
}

IGAPI void CPDBookmark_AddChild(void *p_this, void *child)
{
	ig_trace("CPDBookmark_AddChild");
	bm_place(bm_of(p_this), -1, bm_of(child), "CPDBookmark_AddChild", p_this);
}

IGAPI void CPDBookmark_AddNext(void *p_this, void *bookmark)
{
	ig_trace("CPDBookmark_AddNext");
	ig_obj *bm = bm_of(p_this), *other = bm_of(bookmark), *p = bm_parent(bm);
	if (bm != NULL && p == NULL) {
		ig_fail(bm, IG_STATUS_ARGUMENT, "CPDBookmark_AddNext: the root has no siblings");
		return;
	}
	if (other == bm)
		return;
	bm_unlink(other);
	bm_place(p, ig_index_of(p, bm) + 1, other, "CPDBookmark_AddNext", p_this);
}

IGAPI void CPDBookmark_AddPrev(void *p_this, void *bookmark)
{
	ig_trace("CPDBookmark_AddPrev");
	ig_obj *bm = bm_of(p_this), *other = bm_of(bookmark), *p = bm_parent(bm);
	if (bm != NULL && p == NULL) {
		ig_fail(bm, IG_STATUS_ARGUMENT, "CPDBookmark_AddPrev: the root has no siblings");
		return;
	}
	if (other == bm)
		return;
	bm_unlink(other);
	bm_place(p, ig_index_of(p, bm), other, "CPDBookmark_AddPrev", p_this);
}

static ig_obj *bm_copy(ig_obj *src, const char *title)
{
	char *t = NULL;
	if (title == NULL) {
		long n = ig_prop_str_len(src, "Title");
		t = malloc((size_t)n * 4 + 1);
		ig_prop_str_out(src, "Title", t, n * 4 + 1, 1);
	}
	ig_obj *c = bm_new(title != NULL ? title : t);
	free(t);
	for (int i = 0; i < src->nitems; i++)
		ig_insert(c, -1, bm_copy(src->items[i], NULL));
	return c;
}

/* a copy of the subtree goes under this bookmark, its top titled sourceTitle */
IGAPI void CPDBookmark_AddSubtree(void *p_this, void *subtree, const char *sourceTitle)
{
	ig_trace("CPDBookmark_AddSubtree");
	ig_obj *bm = bm_of(p_this), *src = bm_of(subtree);
	if (bm == NULL)
		return;
	if (src == NULL) {
		ig_fail(bm, IG_STATUS_ARGUMENT, "CPDBookmark_AddSubtree: no subtree");
		return;
	}
	ig_insert(bm, -1, bm_copy(src, sourceTitle));
}

/* out of the tree and gone, with its subtree */
IGAPI void CPDBookmark_Remove(void *p_this)
{
	ig_trace("CPDBookmark_Remove");
	ig_obj *bm = bm_of(p_this);
	if (bm == NULL || bm_parent(bm) == NULL)
		return;
	bm_unlink(bm);
	ig_free(bm);
}

/* out of the tree, kept */
IGAPI void CPDBookmark_Unlink(void *p_this)
{
	ig_trace("CPDBookmark_Unlink");
	bm_unlink(bm_of(p_this));
}

IGAPI void *CPDBookmark_GetParent(void *p_this)
{
	ig_trace("CPDBookmark_GetParent");
	return bm_parent(bm_of(p_this));
}

IGAPI void *CPDBookmark_GetFirstChild(void *p_this)
{
	ig_trace("CPDBookmark_GetFirstChild");
	return ig_item(bm_of(p_this), 0);
}

IGAPI void *CPDBookmark_GetLastChild(void *p_this)
{
	ig_trace("CPDBookmark_GetLastChild");
	ig_obj *bm = bm_of(p_this);
	return bm != NULL ? ig_item(bm, bm->nitems - 1) : NULL;
}

IGAPI void *CPDBookmark_GetNext(void *p_this)
{
	ig_trace("CPDBookmark_GetNext");
	ig_obj *bm = bm_of(p_this), *p = bm_parent(bm);
	return p != NULL ? ig_item(p, ig_index_of(p, bm) + 1) : NULL;
}

IGAPI void *CPDBookmark_GetPrev(void *p_this)
{
	ig_trace("CPDBookmark_GetPrev");
	ig_obj *bm = bm_of(p_this), *p = bm_parent(bm);
	return p != NULL ? ig_item(p, ig_index_of(p, bm) - 1) : NULL;
}

IGAPI int32_t CPDBookmark_HasChildren(void *p_this)
{
	ig_trace("CPDBookmark_HasChildren");
	ig_obj *bm = bm_of(p_this);
	return bm != NULL && bm->nitems > 0;
}

static int32_t bm_visible(ig_obj *bm)
{
	int32_t n = 0;
	for (int i = 0; i < bm->nitems; i++)
		n += 1 + (ig_prop_int(bm->items[i], "Open") ? bm_visible(bm->items[i]) : 0);
	return n;
}

/* the descendants shown: negative while the bookmark is closed */
IGAPI int32_t CPDBookmark_GetCount(void *p_this)
{
	ig_trace("CPDBookmark_GetCount");
	ig_obj *bm = bm_of(p_this);
	if (bm == NULL)
		return 0;
	int32_t n = bm_visible(bm);
	return (ig_prop_int(bm, "Open") || bm_parent(bm) == NULL) ? n : -n;
}

/* the depth below the root */
IGAPI int32_t CPDBookmark_GetIndent(void *p_this)
{
	ig_trace("CPDBookmark_GetIndent");
	int32_t n = 0;
	for (ig_obj *p = bm_parent(bm_of(p_this)); p != NULL; p = bm_parent(p))
		n++;
	return n;
}

IGAPI void CPDBookmark_SetTitle(void *p_this, const char *title, int32_t length)
{
	ig_trace("CPDBookmark_SetTitle");
	long n = title != NULL ? (long)strlen(title) : 0;
	ig_set_strn(bm_of(p_this), "Title", title, length >= 0 && length < n ? length : n, 1);
}

IGAPI int32_t CPDBookmark_GetTitle(void *p_this, char *buffer, int32_t bufferSize)
{
	ig_trace("CPDBookmark_GetTitle");
	return (int32_t)ig_prop_str_out(bm_of(p_this), "Title", buffer, bufferSize, 1);
}

static ig_obj *bm_find(ig_obj *bm, const uint32_t *title, int depth)
{
	long n = ig_prop_str_len(bm, "Title");
	uint32_t *t = calloc((size_t)n + 1, sizeof *t);
	ig_prop_str_out(bm, "Title", t, n + 1, 4);
	int eq = ig_text_eq(t, title, 4);
	free(t);
	if (eq)
		return bm;
	if (depth == 0)
		return NULL;
	for (int i = 0; i < bm->nitems; i++) {
		ig_obj *f = bm_find(bm->items[i], title, depth < 0 ? -1 : depth - 1);
		if (f != NULL)
			return f;
	}
	return NULL;
}

/* maxDepth: 0 this bookmark only, 1 also its children, ..., -1 the whole subtree */
IGAPI void *CPDBookmark_GetByTitle(void *p_this, const char *title, int32_t titleLength, int32_t maxDepth)
{
	ig_trace("CPDBookmark_GetByTitle");
	ig_obj *bm = bm_of(p_this);
	if (bm == NULL || title == NULL)
		return NULL;
	long n = (long)strlen(title);
	uint32_t *t = ig_text_dup32(title, titleLength >= 0 && titleLength < n ? titleLength : n, 1);
	ig_obj *f = bm_find(bm, t, maxDepth);
	free(t);
	return f;
}

/* ---------- PDE text ----------
 * A text object's runs are its items (text items: "Text" and "Font"); characters are counted
 * in the text as the managed side passed it. */

static ig_obj *text_of(void *handle)
{
	return ig_is(handle, "CPDEText") ? ig_get(handle) : NULL;
}

static ig_obj *new_text_item(const char *text, int32_t length, void *font, const IGFixedMatrix *m)
{
	ig_obj *item = ig_new("CPDETextItem", NULL);
	long n = text != NULL ? (long)strlen(text) : 0;
	ig_set_strn(item, "Text", text, length >= 0 && length < n ? length : n, 1);
	ig_set_ptr(item, "Font", font);
	if (m != NULL)
		ig_set_bytes(item, "TextMatrix", m, sizeof *m);
	return item;
}

IGAPI void *CPDETextItem_Create(const char *text, int32_t length, void *font, void *graphicsState,
	void *textState, IGFixedMatrix *textMatrix)
{
	(void)graphicsState;
	(void)textState;
	ig_trace("CPDETextItem_Create");
	return new_text_item(text, length, font, textMatrix);
}

IGAPI int32_t CPDETextItem_GetTextLen(void *item)
{
	ig_trace("CPDETextItem_GetTextLen");
	return (int32_t)ig_prop_str_len(item, "Text");
}

/* UTF-32, as 054's StringMarshaler reads it back */
IGAPI int32_t CPDETextItem_CopyText(void *item, void *buffer, int32_t bufferSize)
{
	ig_trace("CPDETextItem_CopyText");
	return (int32_t)ig_prop_str_out(item, "Text", buffer, bufferSize, 4);
}

IGAPI void *CPDETextItem_GetFont(void *item)
{
	ig_trace("CPDETextItem_GetFont");
	return ig_prop_ptr(item, "Font");
}

IGAPI void CPDETextItem_SetFont(void *item, void *font)
{
	ig_trace("CPDETextItem_SetFont");
	ig_set_ptr(item, "Font", font);
}

IGAPI void CPDETextItem_ReplaceText(void *item, const char *text, int32_t length)
{
	ig_trace("CPDETextItem_ReplaceText");
	long n = text != NULL ? (long)strlen(text) : 0;
	ig_set_strn(ig_get(item), "Text", text, length >= 0 && length < n ? length : n, 1);
}

/* the item's text as code points, to cut and paste */
static uint32_t *item_text(ig_obj *item, long *len)
{
	*len = ig_prop_str_len(item, "Text");
	uint32_t *t = calloc((size_t)*len + 1, sizeof *t);
	ig_prop_str_out(item, "Text", t, *len + 1, 4);
	return t;
}

static int splice(ig_obj *item, long start, long count, const uint32_t *ins, long nins, const char *entry)
{
	long len;
	uint32_t *t = item_text(item, &len);
	if (start < 0 || count < 0 || start + count > len) {
		free(t);
		ig_index_error(item, entry, start < 0 ? start : start + count);
		return 0;
	}
	uint32_t *r = calloc((size_t)(len - count + nins) + 1, sizeof *r);
	memcpy(r, t, (size_t)start * sizeof *r);
	if (nins > 0)
		memcpy(r + start, ins, (size_t)nins * sizeof *r);
	memcpy(r + start + nins, t + start + count, (size_t)(len - start - count) * sizeof *r);
	ig_set_strn(item, "Text", r, len - count + nins, 4);
	free(t);
	free(r);
	return 1;
}

IGAPI void CPDETextItem_RemoveChars(void *item, int32_t startIndex, int32_t count)
{
	ig_trace("CPDETextItem_RemoveChars");
	ig_obj *it = ig_get(item);
	if (it != NULL)
		splice(it, startIndex, count, NULL, 0, "CPDETextItem_RemoveChars");
}

IGAPI void CPDETextItem_ReplaceChars(void *item, int32_t startIndex, const char *text, int32_t length)
{
	ig_trace("CPDETextItem_ReplaceChars");
	ig_obj *it = ig_get(item);
	if (it == NULL)
		return;
	long n = text != NULL ? (long)strlen(text) : 0;
	uint32_t *ins = ig_text_dup32(text, length >= 0 && length < n ? length : n, 1);
	long nins = ig_text_len(ins, 4);
	long len = ig_prop_str_len(it, "Text");
	/* the new characters take the places of as many old ones, as far as the text goes */
	long count = startIndex + nins > len ? len - startIndex : nins;
	splice(it, startIndex, count < 0 ? 0 : count, ins, nins, "CPDETextItem_ReplaceChars");
	free(ins);
}

IGAPI int32_t CPDEText_Add(void *text, int32_t options, int32_t index, const char *value,
	int32_t length, void *font, void *graphicsState, void *textState, IGFixedMatrix *textMatrix,
	IGFixedMatrix *strokeMatrix)
{
	(void)options;
	(void)graphicsState;
	(void)textState;
	(void)strokeMatrix;
	ig_trace("CPDEText_Add");
	ig_obj *t = text_of(text);
	if (t == NULL)
		return 0;
	ig_insert(t, index, new_text_item(value, length, font, textMatrix));
	return 1;
}

IGAPI void CPDEText_AddItem(void *text, int32_t index, void *item)
{
	ig_trace("CPDEText_AddItem");
	ig_obj *t = text_of(text), *it = ig_get(item);
	if (t == NULL)
		return;
	if (it == NULL || strcmp(it->kind, "CPDETextItem") != 0) {
		ig_fail(t, IG_STATUS_ARGUMENT, "CPDEText_AddItem: no text item");
		return;
	}
	ig_insert(t, index, it);
}

IGAPI void *CPDEText_GetItem(void *text, int32_t index)
{
	ig_trace("CPDEText_GetItem");
	ig_obj *it = ig_item(text_of(text), index);
	if (it == NULL)
		ig_index_error(text, "CPDEText_GetItem", index);
	return it;
}

IGAPI int32_t CPDEText_GetRunsCount(void *text)
{
	ig_trace("CPDEText_GetRunsCount");
	ig_obj *t = text_of(text);
	return t != NULL ? t->nitems : 0;
}

IGAPI int32_t CPDEText_GetCharCount(void *text)
{
	ig_trace("CPDEText_GetCharCount");
	ig_obj *t = text_of(text);
	int32_t n = 0;
	for (int i = 0; t != NULL && i < t->nitems; i++)
		n += (int32_t)ig_prop_str_len(t->items[i], "Text");
	return n;
}

/* the run holding character ci, and the character's place in it */
static int run_for_char(ig_obj *t, long ci, long *offset)
{
	long start = 0;
	for (int i = 0; t != NULL && i < t->nitems; i++) {
		long n = ig_prop_str_len(t->items[i], "Text");
		if (ci >= start && ci < start + n) {
			if (offset != NULL)
				*offset = ci - start;
			return i;
		}
		start += n;
	}
	return -1;
}

IGAPI int32_t CPDEText_GetRunForChar(void *text, int32_t characterIndex)
{
	ig_trace("CPDEText_GetRunForChar");
	int r = run_for_char(text_of(text), characterIndex, NULL);
	if (r < 0)
		ig_index_error(text, "CPDEText_GetRunForChar", characterIndex);
	return r;
}

IGAPI int32_t CPDEText_RunGetCharCount(void *text, int32_t index)
{
	ig_trace("CPDEText_RunGetCharCount");
	ig_obj *it = ig_item(text_of(text), index);
	if (it == NULL) {
		ig_index_error(text, "CPDEText_RunGetCharCount", index);
		return 0;
	}
	return (int32_t)ig_prop_str_len(it, "Text");
}

IGAPI int32_t CPDEText_RunGetCharOffset(void *text, int32_t index)
{
	ig_trace("CPDEText_RunGetCharOffset");
	ig_obj *t = text_of(text);
	if (ig_item(t, index) == NULL) {
		ig_index_error(text, "CPDEText_RunGetCharOffset", index);
		return 0;
	}
	int32_t n = 0;
	for (int i = 0; i < index; i++)
		n += (int32_t)ig_prop_str_len(t->items[i], "Text");
	return n;
}

/* RUN (1): the text of run index; CHAR (2): character index */
static long text_out(void *text, int32_t options, int32_t index, void *buf, long size, int width,
	int terminate, const char *entry)
{
	ig_obj *t = text_of(text);
	if (t == NULL)
		return 0;
	long len, off = 0;
	int run = (options & 2) ? run_for_char(t, index, &off) : index;
	ig_obj *it = ig_item(t, run);
	if (it == NULL) {
		ig_index_error(text, entry, index);
		return 0;
	}
	uint32_t *all = item_text(it, &len);
	uint32_t *part = all;
	if (options & 2) {
		part = all + off;
		part[1] = 0;
	}
	long n;
	if (terminate) {
		n = ig_text_out(part, buf, size, width);
	} else {
		/* bytes only, no terminator: the managed side asks the exact size first */
		n = ig_text_out(part, NULL, 0, width);
		if (buf != NULL && size > 0) {
			char *tmp = malloc((size_t)n * (size_t)width + 4);
			ig_text_out(part, tmp, n + 1, width);
			memcpy(buf, tmp, (size_t)(size < n ? size : n) * (size_t)width);
			free(tmp);
		}
	}
	free(all);
	return n;
}

IGAPI int32_t CPDEText_GetText(void *text, int32_t options, int32_t index, uint8_t *buffer, int32_t bufferSize)
{
	ig_trace("CPDEText_GetText");
	return (int32_t)text_out(text, options, index, buffer, bufferSize, 1, 0, "CPDEText_GetText");
}

IGAPI int32_t CPDEText_GetTextUnicode(void *text, int32_t options, int32_t index, void *buffer, int32_t bufferSize)
{
	ig_trace("CPDEText_GetTextUnicode");
	return (int32_t)text_out(text, options, index, buffer, bufferSize, 4, 1, "CPDEText_GetTextUnicode");
}

IGAPI int32_t CPDEText_GetByteCount(void *text, int32_t options, int32_t index)
{
	ig_trace("CPDEText_GetByteCount");
	return (int32_t)text_out(text, options, index, NULL, 0, 1, 0, "CPDEText_GetByteCount");
}

IGAPI void *CPDEText_GetFont(void *text, int32_t options, int32_t index)
{
	ig_trace("CPDEText_GetFont");
	ig_obj *t = text_of(text);
	int run = (options & 2) ? run_for_char(t, index, NULL) : index;
	ig_obj *it = ig_item(t, run);
	if (it == NULL) {
		ig_index_error(text, "CPDEText_GetFont", index);
		return NULL;
	}
	return ig_prop_ptr(it, "Font");
}

IGAPI void CPDEText_RunSetFont(void *text, int32_t index, void *font)
{
	ig_trace("CPDEText_RunSetFont");
	ig_obj *it = ig_item(text_of(text), index);
	if (it == NULL) {
		ig_index_error(text, "CPDEText_RunSetFont", index);
		return;
	}
	ig_set_ptr(it, "Font", font);
}

static void remove_runs(ig_obj *t, int32_t index, int32_t count, const char *entry)
{
	if (index < 0 || count < 0 || index + count > t->nitems) {
		ig_index_error(t, entry, index);
		return;
	}
	for (int i = 0; i < count; i++) {
		ig_obj *it = t->items[index];
		ig_remove_at(t, index);
		if (it->owner == NULL)
			ig_free(it);
	}
}

IGAPI void CPDEText_RemoveItems(void *text, int32_t index, int32_t count)
{
	ig_trace("CPDEText_RemoveItems");
	ig_obj *t = text_of(text);
	if (t != NULL)
		remove_runs(t, index, count, "CPDEText_RemoveItems");
}

/* RUN: count runs from index; CHAR: count characters from index, across runs */
IGAPI void CPDEText_Remove(void *text, int32_t options, int32_t index, int32_t count)
{
	ig_trace("CPDEText_Remove");
	ig_obj *t = text_of(text);
	if (t == NULL)
		return;
	if (!(options & 2)) {
		remove_runs(t, index, count, "CPDEText_Remove");
		return;
	}
	if (index < 0 || count < 0 || index + count > CPDEText_GetCharCount(t)) {
		ig_index_error(t, "CPDEText_Remove", index);
		return;
	}
	while (count > 0) {
		long off;
		int run = run_for_char(t, index, &off);
		ig_obj *it = t->items[run];
		long len = ig_prop_str_len(it, "Text");
		long k = len - off < count ? len - off : count;
		splice(it, off, k, NULL, 0, "CPDEText_Remove");
		if (len == k)
			remove_runs(t, run, 1, "CPDEText_Remove");
		count -= (int32_t)k;
	}
}

/* ---------- clips: their elements in order ---------- */

static ig_obj *clip_of(void *handle)
{
	return ig_is(handle, "CPDEClip") ? ig_get(handle) : NULL;
}

IGAPI void CPDEClip_AddElem(void *pdeClip, int32_t precedingIdx, void *pdeElement)
{
	ig_trace("CPDEClip_AddElem");
	ig_obj *c = clip_of(pdeClip), *e = ig_get(pdeElement);
	if (c == NULL)
		return;
	if (e == NULL) {
		ig_fail(c, IG_STATUS_ARGUMENT, "CPDEClip_AddElem: no element");
		return;
	}
	if (precedingIdx < -1 || precedingIdx >= c->nitems) {
		ig_index_error(c, "CPDEClip_AddElem", precedingIdx);
		return;
	}
	ig_insert(c, precedingIdx + 1, e);
}

IGAPI int32_t CPDEClip_GetElementCount(void *pdeClip)
{
	ig_trace("CPDEClip_GetElementCount");
	ig_obj *c = clip_of(pdeClip);
	return c != NULL ? c->nitems : 0;
}

IGAPI int32_t CPDEClip_GetElementCountNoThrow(void *pdeClip)
{
	ig_trace("CPDEClip_GetElementCountNoThrow");
	ig_obj *c = clip_of(pdeClip);
	return c != NULL ? c->nitems : 0;
}

IGAPI void *CPDEClip_GetElement(void *pdeClip, int32_t index)
{
	ig_trace("CPDEClip_GetElement");
	ig_obj *e = ig_item(clip_of(pdeClip), index);
	if (e == NULL)
		ig_index_error(pdeClip, "CPDEClip_GetElement", index);
	return e;
}

IGAPI void CPDEClip_RemoveElements(void *pdeClip, int32_t index, int32_t nCount)
{
	ig_trace("CPDEClip_RemoveElements");
	ig_obj *c = clip_of(pdeClip);
	if (c == NULL)
		return;
	if (index < 0 || nCount < 0 || index + nCount > c->nitems) {
		ig_index_error(c, "CPDEClip_RemoveElements", index);
		return;
	}
	for (int i = 0; i < nCount; i++)
		ig_remove_at(c, index);
}

/* a new clip holding the same elements */
IGAPI void *CPDEClip_Copy(void *pdeClip)
{
	ig_trace("CPDEClip_Copy");
	ig_obj *c = clip_of(pdeClip);
	if (c == NULL)
		return NULL;
	ig_obj *copy = ig_new("CPDEClip", NULL);
	for (int i = 0; i < c->nitems; i++)
		ig_insert(copy, -1, c->items[i]);
	return copy;
}
