/*
 * Stand-in for the native PDF engine igpdfnu / igPDFnu.dll, as the managed PDF library
 * (054_A) and the document comparison (036_A) call it. It keeps handles and answers so the
 * managed code runs; it renders and parses nothing.
 *
 * The entry points written by hand: the engine's start and stop, documents and their pages
 * (media box, crop box, rotation, annotations, content), the AcroForm with its fields, widgets,
 * values and choice options. A document opened from a file or a buffer is refused (nothing is
 * parsed), and so is saving: the refusal is the document's error state, which 054 reads with
 * CPDFBase_GetErrorStatus after every call. Everything else is in entries_gen.c.
 */
#include "igpdfnu.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FIXED_ONE 0x10000
#define LETTER_WIDTH  (612 * FIXED_ONE)
#define LETTER_HEIGHT (792 * FIXED_ONE)

/* ---------- engine ---------- */

IGAPI void *CPDFEngine_Create(uint32_t reserved, int32_t option)
{
	(void)reserved;
	(void)option;
	ig_trace("CPDFEngine_Create");
	return ig_new("CPDFEngine", NULL);
}

IGAPI void CPDFEngine_InitializePDF(int32_t flag, void *handle)
{
	(void)flag;
	ig_trace("CPDFEngine_InitializePDF");
	ig_set_int(handle, "InitCount", ig_prop_int(handle, "InitCount") + 1);
}

IGAPI void CPDFEngine_TerminatePDF(void *handle)
{
	ig_trace("CPDFEngine_TerminatePDF");
	long long n = ig_prop_int(handle, "InitCount");
	ig_set_int(handle, "InitCount", n > 0 ? n - 1 : 0);
}

IGAPI int32_t CPDFEngine_GetInitCount(void *handle)
{
	ig_trace("CPDFEngine_GetInitCount");
	return (int32_t)ig_prop_int(handle, "InitCount");
}

/* whether XFA forms are read: the PDF filter's "XFAAllowed" parameter, kept for the process */
static int32_t xfa_allowed;

IGAPI int32_t CPDFEngine_GetXFAAllowed(void)
{
	ig_trace("CPDFEngine_GetXFAAllowed");
	return xfa_allowed;
}

IGAPI void CPDFEngine_SetXFAAllowed(int32_t allowed)
{
	ig_trace("CPDFEngine_SetXFAAllowed");
	xfa_allowed = allowed != 0;
}

/* ---------- documents ---------- */

static ig_obj *doc_of(void *handle)
{
	return ig_is(handle, "CPDDoc") ? ig_get(handle) : NULL;
}

static void modified(ig_obj *doc)
{
	if (doc != NULL)
		ig_set_int(doc, "Modified", 1);
}

IGAPI void *CPDFDocument_Create(void)
{
	ig_trace("CPDFDocument_Create");
	ig_obj *doc = ig_new("CPDDoc", NULL);
	/* a new document is a PDF: the engine's format code 56, which 054 reads as ImGearFormats.PDF */
	ig_set_int(doc, "Format", 56);
	return doc;
}

/* Opening is refused: the document comes back in error state, as the engine reports a file it
 * cannot read, so the managed constructor throws with this message. */
static void *refused_document(const char *entry)
{
	ig_obj *doc = ig_new("CPDDoc", NULL);
	ig_fail(doc, IG_STATUS_REFUSED, "%s: the igpdfnu stand-in parses no PDF", entry);
	return doc;
}

IGAPI void *CPDFDocument_OpenFileName(int32_t format, const char *fileName, const char *password,
	void *authCallback)
{
	(void)format;
	(void)fileName;
	(void)password;
	(void)authCallback;
	ig_trace("CPDFDocument_OpenFileName");
	return refused_document("CPDFDocument_OpenFileName");
}

IGAPI void *CPDFDocument_OpenBuffer(int32_t format, uint8_t *buffer, int32_t length,
	const char *password, void *authCallback)
{
	(void)format;
	(void)buffer;
	(void)length;
	(void)password;
	(void)authCallback;
	ig_trace("CPDFDocument_OpenBuffer");
	return refused_document("CPDFDocument_OpenBuffer");
}

IGAPI void CPDFDocument_Delete(void *doc)
{
	ig_trace("CPDFDocument_Delete");
	ig_delete(doc_of(doc));
}

/* a reference the managed side lets go of; the document goes with CPDFDocument_Delete */
IGAPI void CPDDoc_Release(void *doc)
{
	(void)doc;
	ig_trace("CPDDoc_Release");
}

IGAPI int32_t CPDDoc_GetRefCount(void *doc)
{
	ig_trace("CPDDoc_GetRefCount");
	return doc_of(doc) != NULL ? 1 : 0;
}

IGAPI int32_t CPDDoc_GetPageCount(void *doc)
{
	ig_trace("CPDDoc_GetPageCount");
	ig_obj *d = doc_of(doc);
	return d != NULL ? d->nitems : 0;
}

IGAPI int32_t CPDFDocument_IsModified(void *doc)
{
	ig_trace("CPDFDocument_IsModified");
	return (int32_t)ig_prop_int(doc, "Modified");
}

IGAPI void CPDFDocument_ClearModified(void *doc)
{
	ig_trace("CPDFDocument_ClearModified");
	ig_set_int(doc, "Modified", 0);
}

static void info_key(char *buf, size_t size, const char *key)
{
	snprintf(buf, size, "Info/%s", key != NULL ? key : "");
}

IGAPI void CPDFDocument_SetInfoAuto(void *doc, const char *key, const char *value, int32_t length)
{
	char k[128];
	ig_trace("CPDFDocument_SetInfoAuto");
	info_key(k, sizeof k, key);
	long n = value != NULL ? (long)strlen(value) : 0;
	if (length >= 0 && length < n)
		n = length;
	ig_set_strn(doc, k, value, n, 1);
	modified(doc_of(doc));
}

/* returns the size the value needs, terminator included */
IGAPI int32_t CPDFDocument_GetInfoAuto(void *doc, const char *key, char *value, int32_t length)
{
	char k[128];
	ig_trace("CPDFDocument_GetInfoAuto");
	info_key(k, sizeof k, key);
	return (int32_t)ig_prop_str_out(doc, k, value, length, 1) + 1;
}

IGAPI int32_t CPDFDocument_GetInfoNonXmp(void *doc, const char *key, uint8_t *value, int32_t length)
{
	char k[128];
	ig_trace("CPDFDocument_GetInfoNonXmp");
	info_key(k, sizeof k, key);
	if (!ig_has_prop(doc, k))
		return 0;
	return (int32_t)ig_prop_str_out(doc, k, value, length, 1) + 1;
}

static void save_refused(void *doc, const char *entry)
{
	ig_fail(doc, IG_STATUS_REFUSED, "%s: the igpdfnu stand-in writes no PDF", entry);
}

IGAPI void CPDFDocument_SaveToPDFFile(void *doc, const char *fileName, int32_t format,
	int32_t flags, int32_t flags2, int32_t version)
{
	(void)fileName;
	(void)format;
	(void)flags;
	(void)flags2;
	(void)version;
	ig_trace("CPDFDocument_SaveToPDFFile");
	save_refused(doc, "CPDFDocument_SaveToPDFFile");
}

IGAPI void CPDFDocument_SaveCopyToTemp(void *doc, int32_t flags, int32_t flags2, int32_t version,
	void **stream, void **file)
{
	(void)flags;
	(void)flags2;
	(void)version;
	ig_trace("CPDFDocument_SaveCopyToTemp");
	if (stream != NULL) *stream = NULL;
	if (file != NULL) *file = NULL;
	save_refused(doc, "CPDFDocument_SaveCopyToTemp");
}

IGAPI void CPDFDocument_SaveCompressedToPDFFileEx(void *doc, const char *fileName, int32_t format,
	int32_t flags, int32_t flags2, int32_t version, void *options)
{
	(void)fileName;
	(void)format;
	(void)flags;
	(void)flags2;
	(void)version;
	(void)options;
	ig_trace("CPDFDocument_SaveCompressedToPDFFileEx");
	save_refused(doc, "CPDFDocument_SaveCompressedToPDFFileEx");
}

IGAPI void CPDFDocument_SaveCompressedCopyToTempEx(void *doc, int32_t flags, int32_t flags2,
	int32_t version, void **stream, void **file, void *options)
{
	(void)flags;
	(void)flags2;
	(void)version;
	(void)options;
	ig_trace("CPDFDocument_SaveCompressedCopyToTempEx");
	if (stream != NULL) *stream = NULL;
	if (file != NULL) *file = NULL;
	save_refused(doc, "CPDFDocument_SaveCompressedCopyToTempEx");
}

/* ---------- pages ----------
 * A document holds its pages' data ("CPDPageData": boxes, rotation, annotations, content) as
 * its items. CPDPage_Acquire / CPDPage_Create hand out a page handle ("CPDPage") that points
 * at the data; deleting the handle leaves the page in its document. */

static ig_obj *page_data(void *handle)
{
	ig_obj *o = ig_get(handle);
	if (o == NULL)
		return NULL;
	if (strcmp(o->kind, "CPDPageData") == 0)
		return o;
	if (strcmp(o->kind, "CPDPage") == 0)
		return ig_prop_ptr(o, "Data");
	return NULL;
}

static ig_obj *page_handle(ig_obj *data)
{
	ig_obj *page = ig_new("CPDPage", data != NULL ? data->owner : NULL);
	ig_set_ptr(page, "Data", data);
	return page;
}

static ig_obj *new_page_data(const IGFixedRect *mediaBox)
{
	IGFixedRect letter = { 0, LETTER_HEIGHT, LETTER_WIDTH, 0 };
	ig_obj *data = ig_new("CPDPageData", NULL);
	ig_set_bytes(data, "MediaBox", mediaBox != NULL ? mediaBox : &letter, sizeof letter);
	return data;
}

/* a copy of a page for another document: boxes and rotation (it holds no content to copy) */
static ig_obj *copy_page_data(ig_obj *src)
{
	IGFixedRect box;
	ig_obj *data = new_page_data(NULL);
	if (ig_prop_bytes_out(src, "MediaBox", &box, sizeof box))
		ig_set_bytes(data, "MediaBox", &box, sizeof box);
	if (ig_prop_bytes_out(src, "CropBox", &box, sizeof box))
		ig_set_bytes(data, "CropBox", &box, sizeof box);
	ig_set_int(data, "Rotation", ig_prop_int(src, "Rotation"));
	return data;
}

static void page_box(ig_obj *data, IGFixedRect *box, int crop)
{
	if (crop && ig_prop_bytes_out(data, "CropBox", box, sizeof *box))
		return;
	if (!ig_prop_bytes_out(data, "MediaBox", box, sizeof *box)) {
		IGFixedRect letter = { 0, LETTER_HEIGHT, LETTER_WIDTH, 0 };
		*box = letter;
	}
}

IGAPI void *CPDPage_Create(void *pDocument, int32_t nPageNumber, IGFixedRect *pMediaBox)
{
	ig_trace("CPDPage_Create");
	ig_obj *doc = doc_of(pDocument);
	if (doc == NULL)
		return NULL;
	/* the new page follows page nPageNumber; -1 puts it first */
	if (nPageNumber < -1 || nPageNumber >= doc->nitems) {
		ig_index_error(doc, "CPDPage_Create", nPageNumber);
		return NULL;
	}
	ig_obj *data = new_page_data(pMediaBox);
	ig_insert(doc, nPageNumber + 1, data);
	modified(doc);
	return page_handle(data);
}

static void *acquire_page(void *pDocument, int32_t n, const char *entry)
{
	ig_obj *doc = doc_of(pDocument);
	if (doc == NULL)
		return NULL;
	ig_obj *data = ig_item(doc, n);
	if (data == NULL) {
		ig_index_error(doc, entry, n);
		return NULL;
	}
	return page_handle(data);
}

IGAPI void *CPDPage_Acquire(void *pDocument, int32_t nPageNumber)
{
	ig_trace("CPDPage_Acquire");
	return acquire_page(pDocument, nPageNumber, "CPDPage_Acquire");
}

IGAPI void *CPDDoc_AcquirePDPage(void *doc, int32_t pageNumber)
{
	ig_trace("CPDDoc_AcquirePDPage");
	return acquire_page(doc, pageNumber, "CPDDoc_AcquirePDPage");
}

IGAPI void CPDPage_Release(void *pPage)
{
	(void)pPage;
	ig_trace("CPDPage_Release");
}

IGAPI void CPDPage_Delete(void *pPage)
{
	ig_trace("CPDPage_Delete");
	if (ig_is(pPage, "CPDPage"))
		ig_delete(pPage);
}

IGAPI void CPDDoc_InsertPages(void *doc, int32_t afterPage, void *sourceDoc, int32_t startPage,
	int32_t pageCount, uint16_t flags)
{
	(void)flags;
	ig_trace("CPDDoc_InsertPages");
	ig_obj *d = doc_of(doc), *src = doc_of(sourceDoc);
	if (d == NULL)
		return;
	if (src == NULL) {
		ig_fail(d, IG_STATUS_ARGUMENT, "CPDDoc_InsertPages: the source is no document");
		return;
	}
	if (pageCount < 0)
		pageCount = src->nitems - startPage;
	if (startPage < 0 || startPage + pageCount > src->nitems) {
		ig_index_error(d, "CPDDoc_InsertPages", startPage + pageCount - 1);
		return;
	}
	/* -2: after the last page (the library's LAST_PAGE) */
	if (afterPage == -2)
		afterPage = (int32_t)d->nitems - 1;
	if (afterPage < -1 || afterPage >= d->nitems) {
		ig_index_error(d, "CPDDoc_InsertPages", afterPage);
		return;
	}
	/* copied first, so a document can take its own pages */
	ig_obj **copies = malloc(sizeof *copies * (size_t)(pageCount > 0 ? pageCount : 1));
	for (int i = 0; i < pageCount; i++)
		copies[i] = copy_page_data(src->items[startPage + i]);
	for (int i = 0; i < pageCount; i++)
		ig_insert(d, afterPage + 1 + i, copies[i]);
	free(copies);
	modified(d);
}

IGAPI void CPDDoc_ReplacePages(void *doc, int32_t startPage, void *sourceDoc,
	int32_t sourceStartPage, int32_t pageCount, uint16_t mergeTextAnnots)
{
	(void)mergeTextAnnots;
	ig_trace("CPDDoc_ReplacePages");
	ig_obj *d = doc_of(doc), *src = doc_of(sourceDoc);
	if (d == NULL)
		return;
	if (src == NULL) {
		ig_fail(d, IG_STATUS_ARGUMENT, "CPDDoc_ReplacePages: the source is no document");
		return;
	}
	if (startPage < 0 || sourceStartPage < 0 || pageCount < 0
		|| startPage + pageCount > d->nitems || sourceStartPage + pageCount > src->nitems) {
		ig_index_error(d, "CPDDoc_ReplacePages", startPage + pageCount - 1);
		return;
	}
	for (int i = 0; i < pageCount; i++) {
		ig_obj *data = copy_page_data(src->items[sourceStartPage + i]);
		ig_obj *old = d->items[startPage + i];
		ig_remove_at(d, startPage + i);
		ig_free(old);
		ig_insert(d, startPage + i, data);
	}
	modified(d);
}

IGAPI void CPDDoc_DeletePages(void *doc, int32_t firstPage, int32_t lastPage)
{
	ig_trace("CPDDoc_DeletePages");
	ig_obj *d = doc_of(doc);
	if (d == NULL)
		return;
	if (firstPage < 0 || lastPage < firstPage || lastPage >= d->nitems) {
		ig_index_error(d, "CPDDoc_DeletePages", firstPage < 0 ? firstPage : lastPage);
		return;
	}
	for (int i = lastPage; i >= firstPage; i--) {
		ig_obj *old = d->items[i];
		ig_remove_at(d, i);
		ig_free(old);   /* page handles still out answer as no page from now on */
	}
	modified(d);
}

IGAPI void CPDPage_GetMediaBox(void *pPage, IGFixedRect *pMediaBox)
{
	ig_trace("CPDPage_GetMediaBox");
	ig_obj *data = page_data(pPage);
	if (data != NULL && pMediaBox != NULL)
		page_box(data, pMediaBox, 0);
}

IGAPI void CPDPage_SetMediaBox(void *pPage, IGFixedRect *pMediaBox)
{
	ig_trace("CPDPage_SetMediaBox");
	ig_obj *data = page_data(pPage);
	if (data != NULL && pMediaBox != NULL) {
		ig_set_bytes(data, "MediaBox", pMediaBox, sizeof *pMediaBox);
		modified(data->owner);
	}
}

IGAPI void CPDPage_GetCropBox(void *pPage, IGFixedRect *pCropBox)
{
	ig_trace("CPDPage_GetCropBox");
	ig_obj *data = page_data(pPage);
	if (data != NULL && pCropBox != NULL)
		page_box(data, pCropBox, 1);
}

IGAPI void CPDPage_SetCropBox(void *pPage, IGFixedRect *pCropBox)
{
	ig_trace("CPDPage_SetCropBox");
	ig_obj *data = page_data(pPage);
	if (data != NULL && pCropBox != NULL) {
		ig_set_bytes(data, "CropBox", pCropBox, sizeof *pCropBox);
		modified(data->owner);
	}
}

IGAPI int16_t CPDPage_GetRotation(void *pPage)
{
	ig_trace("CPDPage_GetRotation");
	return (int16_t)ig_prop_int(page_data(pPage), "Rotation");
}

IGAPI void CPDPage_SetRotation(void *pPage, int16_t nRotation)
{
	ig_trace("CPDPage_SetRotation");
	ig_obj *data = page_data(pPage);
	if (data == NULL)
		return;
	if (nRotation % 90 != 0) {
		ig_fail(pPage, IG_STATUS_ARGUMENT, "CPDPage_SetRotation: %d is no multiple of 90", nRotation);
		return;
	}
	ig_set_int(data, "Rotation", ((nRotation % 360) + 360) % 360);
	modified(data->owner);
}

IGAPI void CPDPage_Rotate90(void *pPage)
{
	ig_trace("CPDPage_Rotate90");
	ig_obj *data = page_data(pPage);
	if (data == NULL)
		return;
	ig_set_int(data, "Rotation", (ig_prop_int(data, "Rotation") + 90) % 360);
	modified(data->owner);
}

/* user space to device space at 72 dpi: the crop box's corner at the origin, y down */
static IGFixedMatrix default_matrix(ig_obj *data)
{
	IGFixedRect r;
	IGFixedMatrix m = { 0, 0, 0, 0, 0, 0 };
	page_box(data, &r, 1);
	switch (ig_prop_int(data, "Rotation")) {
	case 90:
		m.b = FIXED_ONE; m.c = FIXED_ONE; m.h = -r.bottom; m.v = -r.left;
		break;
	case 180:
		m.a = -FIXED_ONE; m.d = FIXED_ONE; m.h = r.right; m.v = -r.bottom;
		break;
	case 270:
		m.b = -FIXED_ONE; m.c = -FIXED_ONE; m.h = r.top; m.v = r.right;
		break;
	default:
		m.a = FIXED_ONE; m.d = -FIXED_ONE; m.h = -r.left; m.v = r.top;
		break;
	}
	return m;
}

IGAPI void CPDPage_GetDefaultMatrix(void *pPage, IGFixedMatrix *pDefaultMatrix)
{
	ig_trace("CPDPage_GetDefaultMatrix");
	ig_obj *data = page_data(pPage);
	if (data != NULL && pDefaultMatrix != NULL)
		*pDefaultMatrix = default_matrix(data);
}

/* the default matrix with y up: flipped over the device height */
IGAPI void CPDPage_GetFlippedMatrix(void *pPage, IGFixedMatrix *pFlippedMatrix)
{
	ig_trace("CPDPage_GetFlippedMatrix");
	ig_obj *data = page_data(pPage);
	if (data == NULL || pFlippedMatrix == NULL)
		return;
	IGFixedRect r;
	page_box(data, &r, 1);
	long long rot = ig_prop_int(data, "Rotation");
	int32_t height = (rot == 90 || rot == 270) ? r.right - r.left : r.top - r.bottom;
	IGFixedMatrix m = default_matrix(data);
	m.b = -m.b;
	m.d = -m.d;
	m.v = height - m.v;
	*pFlippedMatrix = m;
}

IGAPI void *CPDPage_AcquireContent(void *pPage)
{
	ig_trace("CPDPage_AcquireContent");
	return ig_child(page_data(pPage), "Content", "CPDEContent");
}

IGAPI void CPDPage_ReleaseContent(void *pContent)
{
	(void)pContent;
	ig_trace("CPDPage_ReleaseContent");
}

/* writes the page's content back: it is kept as it is, so this succeeds */
IGAPI int32_t CPDPage_SetContent(void *pPage)
{
	ig_trace("CPDPage_SetContent");
	ig_obj *data = page_data(pPage);
	if (data != NULL)
		modified(data->owner);
	return data != NULL;
}

/* the catalog, part of the document */
IGAPI void CPDDoc_GetRoot(void *doc, void **root)
{
	ig_trace("CPDDoc_GetRoot");
	if (root != NULL)
		*root = ig_child(doc_of(doc), "Root", "CCosDict");
}

IGAPI void CPDPage_GetDictionary(void *pPage, void **ppDictionary)
{
	ig_trace("CPDPage_GetDictionary");
	if (ppDictionary != NULL)
		*ppDictionary = ig_child(page_data(pPage), "Dictionary", "CCosDict");
}

/* annotations: the page data's items */

IGAPI int32_t CPDPage_GetAnnotationCount(void *pPage)
{
	ig_trace("CPDPage_GetAnnotationCount");
	ig_obj *data = page_data(pPage);
	return data != NULL ? data->nitems : 0;
}

IGAPI void *CPDPage_GetAnnotation(void *pPage, int32_t nPos)
{
	ig_trace("CPDPage_GetAnnotation");
	ig_obj *a = ig_item(page_data(pPage), nPos);
	if (a == NULL)
		ig_index_error(pPage, "CPDPage_GetAnnotation", nPos);
	return a;
}

IGAPI void *CPDPage_CreateAnnotation(void *pPage, void *pAtom, IGFixedRect *pRect)
{
	ig_trace("CPDPage_CreateAnnotation");
	ig_obj *data = page_data(pPage);
	if (data == NULL)
		return NULL;
	/* made for the page; CPDPage_AddAnnotation puts it on it */
	ig_obj *a = ig_new("CPDAnnot", data);
	ig_set_ptr(a, "Subtype", pAtom);
	if (pRect != NULL)
		ig_set_bytes(a, "Rect", pRect, sizeof *pRect);
	return a;
}

IGAPI void CPDPage_AddAnnotation(void *pPage, int32_t nPos, void *pAnnot)
{
	ig_trace("CPDPage_AddAnnotation");
	ig_obj *data = page_data(pPage), *a = ig_get(pAnnot);
	if (data == NULL)
		return;
	if (a == NULL) {
		ig_fail(pPage, IG_STATUS_ARGUMENT, "CPDPage_AddAnnotation: no annotation");
		return;
	}
	if (ig_index_of(data, a) < 0) {
		ig_insert(data, nPos, a);
		a->parent = data;
		modified(data->owner);
	}
}

IGAPI void CPDPage_RemoveAnnotation(void *pPage, int32_t nPos)
{
	ig_trace("CPDPage_RemoveAnnotation");
	ig_obj *data = page_data(pPage);
	if (data == NULL)
		return;
	if (ig_item(data, nPos) == NULL) {
		ig_index_error(pPage, "CPDPage_RemoveAnnotation", nPos);
		return;
	}
	ig_remove_at(data, nPos);
	modified(data->owner);
}

/* ---------- page content: its elements in order ---------- */

IGAPI int32_t CPDEContent_GetElementCount(void *content)
{
	ig_trace("CPDEContent_GetElementCount");
	ig_obj *c = ig_get(content);
	return c != NULL ? c->nitems : 0;
}

IGAPI void *CPDEContent_GetElement(void *content, int32_t index)
{
	ig_trace("CPDEContent_GetElement");
	ig_obj *e = ig_item(ig_get(content), index);
	if (e == NULL)
		ig_index_error(content, "CPDEContent_GetElement", index);
	return e;
}

IGAPI void CPDEContent_AddElement(void *content, int32_t precedingIndex, void *element)
{
	ig_trace("CPDEContent_AddElement");
	ig_obj *c = ig_get(content), *e = ig_get(element);
	if (c == NULL)
		return;
	if (e == NULL) {
		ig_fail(c, IG_STATUS_ARGUMENT, "CPDEContent_AddElement: no element");
		return;
	}
	/* after the element at precedingIndex; -1 puts it first, an index past the last element
	 * appends (the callers pass 2147483646 for "after the last") */
	if (precedingIndex < -1) {
		ig_index_error(c, "CPDEContent_AddElement", precedingIndex);
		return;
	}
	if (precedingIndex >= c->nitems)
		precedingIndex = c->nitems - 1;
	ig_insert(c, precedingIndex + 1, e);
}

IGAPI void CPDEContent_RemoveElement(void *content, int32_t index)
{
	ig_trace("CPDEContent_RemoveElement");
	ig_obj *c = ig_get(content);
	if (c == NULL)
		return;
	if (ig_item(c, index) == NULL) {
		ig_index_error(c, "CPDEContent_RemoveElement", index);
		return;
	}
	ig_remove_at(c, index);
}

/* ImGearPDEType of the object, read from the kind of handle */
IGAPI int32_t CPDEObject_GetType(void *pdeObj)
{
	static const struct { const char *kind; int32_t type; } types[] = {
		{ "CPDEContent", 0 }, { "CPDEText", 1 }, { "CPDEPath", 2 }, { "CPDEImage", 3 },
		{ "CPDEForm", 4 }, { "CPDEPS", 5 }, { "CPDEXObject", 6 }, { "CPDEClip", 7 },
		{ "CPDEFont", 8 }, { "CPDEColorSpace", 9 }, { "CPDEPlace", 11 }, { "CPDEContainer", 12 },
		{ "CPDFSysFont", 13 }, { "CPDEPattern", 14 }, { "CPDEShading", 16 }, { "CPDEGroup", 17 },
		{ "CPDEXGroup", 23 }, { "CPDESoftMask", 24 }, { "CPDFSysEncoding", 25 },
		{ "CPDDoc", 26 }, { "CPDPage", 27 }, { "CPDETextItem", 30 },
	};
	ig_trace("CPDEObject_GetType");
	ig_obj *o = ig_get(pdeObj);
	if (o == NULL)
		return 18;   /* UNKNOWN */
	for (size_t i = 0; i < sizeof types / sizeof types[0]; i++)
		if (strcmp(types[i].kind, o->kind) == 0)
			return types[i].type;
	return 18;
}

/* ---------- AcroForm ----------
 * The form is part of its document; its items are the fields. A field's items are its widget
 * annotations, which also sit on their pages; its choice options are the items of its part
 * "Options". Names and values are UTF-32 (054's StringMarshaler on Linux). */

enum { FT_PUSHBUTTON = 1, FT_RADIO, FT_CHECKBOX, FT_TEXT, FT_COMBO, FT_LIST, FT_SIGNATURE };

IGAPI void *CPDFAcroform_Create(void *hDoc)
{
	ig_trace("CPDFAcroform_Create");
	ig_obj *doc = doc_of(hDoc);
	if (doc == NULL)
		return NULL;
	modified(doc);
	return ig_child(doc, "Acroform", "CPDFAcroform");
}

IGAPI void *CPDFAcroform_Get(void *hDoc)
{
	ig_trace("CPDFAcroform_Get");
	return ig_prop_ptr(doc_of(hDoc), "Acroform");
}

/* the managed form lets go of its handle; the form stays in its document */
IGAPI void CPDFAcroform_Delete(void *hDoc)
{
	(void)hDoc;
	ig_trace("CPDFAcroform_Delete");
}

IGAPI void CPDDoc_DeleteAcroform(void *doc)
{
	ig_trace("CPDDoc_DeleteAcroform");
	ig_obj *d = doc_of(doc);
	if (d == NULL || ig_prop_ptr(d, "Acroform") == NULL)
		return;
	ig_drop_child(d, "Acroform");
	modified(d);
}

static ig_obj *form_of(void *handle)
{
	return ig_is(handle, "CPDFAcroform") ? ig_get(handle) : NULL;
}

static ig_obj *field_of(void *handle)
{
	return ig_is(handle, "CPDFAcroformField") ? ig_get(handle) : NULL;
}

static ig_obj *new_widget(ig_obj *pageData, const IGFixedRect *rect, int32_t kind)
{
	ig_obj *w = ig_new("CPDFWidgetAnnotation", pageData);
	if (rect != NULL)
		ig_set_bytes(w, "Rect", rect, sizeof *rect);
	ig_set_int(w, "Kind", kind);
	if (pageData != NULL) {
		ig_insert(pageData, -1, w);
		modified(pageData->owner);
	}
	return w;
}

static void attach_widget(ig_obj *field, ig_obj *widget)
{
	ig_obj *old = ig_prop_ptr(widget, "Field");
	if (old == field)
		return;
	if (old != NULL)
		ig_remove_item(old, widget);
	ig_insert(field, -1, widget);
	ig_set_ptr(widget, "Field", field);
}

static void detach_widget(ig_obj *field, ig_obj *widget)
{
	ig_remove_item(field, widget);
	if (ig_prop_ptr(widget, "Field") == field)
		ig_set_ptr(widget, "Field", NULL);
}

/* A field made in a form under its full name; with a page and a rectangle it gets a new widget
 * there, with a widget it takes that one. */
static ig_obj *new_field(void *hForm, const char *entry, int type, const wchar_t *fullName,
	void *hPage, const IGFixedRect *rect, void *hWidget, int makeWidget)
{
	ig_obj *form = form_of(hForm);
	if (form == NULL)
		return NULL;
	if (fullName == NULL || fullName[0] == 0) {
		ig_fail(form, IG_STATUS_ARGUMENT, "%s: a field needs a name", entry);
		return NULL;
	}
	ig_obj *pageData = NULL, *widget = NULL;
	if (makeWidget) {
		pageData = page_data(hPage);
		if (pageData == NULL) {
			ig_fail(form, IG_STATUS_ARGUMENT, "%s: no page", entry);
			return NULL;
		}
	} else if (hWidget != NULL) {
		widget = ig_is(hWidget, "CPDFWidgetAnnotation") ? ig_get(hWidget) : NULL;
		if (widget == NULL) {
			ig_fail(form, IG_STATUS_ARGUMENT, "%s: no widget", entry);
			return NULL;
		}
	}
	ig_obj *field = ig_new("CPDFAcroformField", form);
	ig_set_int(field, "FieldType", type);
	ig_set_str(field, "FullName", fullName, 4);
	if (makeWidget)
		widget = new_widget(pageData, rect, type);
	if (widget != NULL)
		attach_widget(field, widget);
	ig_insert(form, -1, field);
	modified(form->parent);
	return field;
}

IGAPI void *CPDFTextAcroformField_Create(void *hField, const wchar_t *fullName, void *hPage,
	IGFixedRect *nativeRect)
{
	ig_trace("CPDFTextAcroformField_Create");
	return new_field(hField, "CPDFTextAcroformField_Create", FT_TEXT, fullName, hPage, nativeRect, NULL, 1);
}

IGAPI void *CPDFTextAcroformField_CreateWithWidget(void *hField, const wchar_t *fullName, void *hWidget)
{
	ig_trace("CPDFTextAcroformField_CreateWithWidget");
	return new_field(hField, "CPDFTextAcroformField_CreateWithWidget", FT_TEXT, fullName, NULL, NULL, hWidget, 0);
}

static ig_obj *new_option(void *field, const wchar_t *exportValue, const wchar_t *label);

/* the export value is the option of the new widget, as CPDFAcroformButtonChoiceField_AddChoiceOption keeps it */
IGAPI void *CPDFCheckBoxAcroformField_Create(void *hField, const wchar_t *fullName, void *hPage,
	IGFixedRect *nativeRect, const wchar_t *exportValue)
{
	ig_trace("CPDFCheckBoxAcroformField_Create");
	ig_obj *f = new_field(hField, "CPDFCheckBoxAcroformField_Create", FT_CHECKBOX, fullName, hPage, nativeRect, NULL, 1);
	ig_obj *o = f != NULL ? new_option(f, exportValue, NULL) : NULL;
	if (o != NULL)
		ig_set_ptr(o, "Widget", ig_item(f, 0));
	return f;
}

IGAPI void *CPDFCheckBoxAcroformField_CreateWithWidget(void *hField, const wchar_t *fullName, void *hWidget)
{
	ig_trace("CPDFCheckBoxAcroformField_CreateWithWidget");
	return new_field(hField, "CPDFCheckBoxAcroformField_CreateWithWidget", FT_CHECKBOX, fullName, NULL, NULL, hWidget, 0);
}

IGAPI void *CPDFRadioGroupAcroformField_Create(void *hField, const wchar_t *fullName)
{
	ig_trace("CPDFRadioGroupAcroformField_Create");
	return new_field(hField, "CPDFRadioGroupAcroformField_Create", FT_RADIO, fullName, NULL, NULL, NULL, 0);
}

IGAPI void *CPDFListBoxAcroformField_Create(void *hField, const wchar_t *fullName, void *hPage,
	IGFixedRect *nativeRect)
{
	ig_trace("CPDFListBoxAcroformField_Create");
	return new_field(hField, "CPDFListBoxAcroformField_Create", FT_LIST, fullName, hPage, nativeRect, NULL, 1);
}

IGAPI void *CPDFListBoxAcroformField_CreateWithWidget(void *hField, const wchar_t *fullName,
	int32_t length, void *hWidget)
{
	(void)length;
	ig_trace("CPDFListBoxAcroformField_CreateWithWidget");
	return new_field(hField, "CPDFListBoxAcroformField_CreateWithWidget", FT_LIST, fullName, NULL, NULL, hWidget, 0);
}

IGAPI void *CPDFComboBoxAcroformField_Create(void *hField, const wchar_t *fullName, void *hPage,
	IGFixedRect *nativeRect)
{
	ig_trace("CPDFComboBoxAcroformField_Create");
	return new_field(hField, "CPDFComboBoxAcroformField_Create", FT_COMBO, fullName, hPage, nativeRect, NULL, 1);
}

IGAPI void *CPDFComboBoxAcroformField_CreateWithWidget(void *hField, const wchar_t *fullName, void *hWidget)
{
	ig_trace("CPDFComboBoxAcroformField_CreateWithWidget");
	return new_field(hField, "CPDFComboBoxAcroformField_CreateWithWidget", FT_COMBO, fullName, NULL, NULL, hWidget, 0);
}

IGAPI void *CPDFSignatureAcroformField_Create(void *hField, const wchar_t *fullName, void *hPage,
	IGFixedRect *nativeRect)
{
	ig_trace("CPDFSignatureAcroformField_Create");
	return new_field(hField, "CPDFSignatureAcroformField_Create", FT_SIGNATURE, fullName, hPage, nativeRect, NULL, 1);
}

IGAPI void *CPDFSignatureAcroformField_CreateWithWidget(void *hField, const wchar_t *fullName, void *hWidget)
{
	ig_trace("CPDFSignatureAcroformField_CreateWithWidget");
	return new_field(hField, "CPDFSignatureAcroformField_CreateWithWidget", FT_SIGNATURE, fullName, NULL, NULL, hWidget, 0);
}

IGAPI void *CPDFPushButtonAcroformField_Create(void *hField, const wchar_t *fullName, void *hPage,
	IGFixedRect *nativeRect, const wchar_t *caption)
{
	ig_trace("CPDFPushButtonAcroformField_Create");
	ig_obj *f = new_field(hField, "CPDFPushButtonAcroformField_Create", FT_PUSHBUTTON, fullName, hPage, nativeRect, NULL, 1);
	if (f != NULL && caption != NULL)
		ig_set_str(ig_item(f, 0), "ButtonNormalCaption", caption, 4);
	return f;
}

IGAPI void *CPDFPushButtonAcroformField_CreateWithWidget(void *hField, const wchar_t *fullName, void *hWidget)
{
	ig_trace("CPDFPushButtonAcroformField_CreateWithWidget");
	return new_field(hField, "CPDFPushButtonAcroformField_CreateWithWidget", FT_PUSHBUTTON, fullName, NULL, NULL, hWidget, 0);
}

IGAPI int32_t CPDFAcroform_GetFieldCount(void *hForm)
{
	ig_trace("CPDFAcroform_GetFieldCount");
	ig_obj *form = form_of(hForm);
	return form != NULL ? form->nitems : 0;
}

IGAPI void *CPDFAcroform_GetField(void *hForm, int32_t nField)
{
	ig_trace("CPDFAcroform_GetField");
	ig_obj *f = ig_item(form_of(hForm), nField);
	if (f == NULL)
		ig_index_error(hForm, "CPDFAcroform_GetField", nField);
	return f;
}

IGAPI int32_t CPDFAcroform_IndexOfFieldByName(void *hForm, const wchar_t *fullName)
{
	ig_trace("CPDFAcroform_IndexOfFieldByName");
	ig_obj *form = form_of(hForm);
	for (int i = 0; form != NULL && fullName != NULL && i < form->nitems; i++) {
		uint32_t name[1024];
		ig_prop_str_out(form->items[i], "FullName", name, 1024, 4);
		if (ig_text_eq(name, fullName, 4))
			return i;
	}
	return -1;
}

IGAPI void *CPDFAcroform_FindField(void *hForm, const wchar_t *fullName)
{
	ig_trace("CPDFAcroform_FindField");
	return ig_item(form_of(hForm), CPDFAcroform_IndexOfFieldByName(hForm, fullName));
}

IGAPI int32_t CPDFAcroform_IndexOfFieldByValue(void *hForm, void *hField)
{
	ig_trace("CPDFAcroform_IndexOfFieldByValue");
	return ig_index_of(form_of(hForm), ig_get(hField));
}

IGAPI void CPDFAcroform_AddField(void *hForm, void *hField, const wchar_t *fullName, int32_t length)
{
	ig_trace("CPDFAcroform_AddField");
	ig_obj *form = form_of(hForm), *field = field_of(hField);
	if (form == NULL)
		return;
	if (field == NULL) {
		ig_fail(form, IG_STATUS_ARGUMENT, "CPDFAcroform_AddField: no field");
		return;
	}
	if (fullName != NULL)
		ig_set_strn(field, "FullName", fullName, length >= 0 ? length : ig_text_len(fullName, 4), 4);
	if (ig_index_of(form, field) < 0) {
		ig_obj *old = field->owner;
		if (old != NULL)
			ig_remove_item(old, field);
		ig_insert(form, -1, field);
		field->parent = form;
	}
	modified(form->parent);
}

/* the field leaves the form and its widgets leave their pages */
IGAPI void CPDFAcroform_RemoveField(void *hForm, void *hField)
{
	ig_trace("CPDFAcroform_RemoveField");
	ig_obj *form = form_of(hForm), *field = field_of(hField);
	if (form == NULL)
		return;
	if (field == NULL || ig_index_of(form, field) < 0) {
		ig_fail(form, IG_STATUS_ARGUMENT, "CPDFAcroform_RemoveField: the field is not in the form");
		return;
	}
	for (int i = 0; i < field->nitems; i++) {
		ig_obj *w = field->items[i];
		ig_obj *pageData = ig_get(w->parent);
		if (pageData != NULL)
			ig_remove_item(pageData, w);
	}
	ig_remove_item(form, field);
	modified(form->parent);
}

IGAPI int32_t CPDFAcroform_HasSignatureFields(void *hForm)
{
	ig_trace("CPDFAcroform_HasSignatureFields");
	ig_obj *form = form_of(hForm);
	for (int i = 0; form != NULL && i < form->nitems; i++)
		if (ig_prop_int(form->items[i], "FieldType") == FT_SIGNATURE)
			return 1;
	return 0;
}

/* field names: the full name as made, the partial name its last part */

IGAPI int32_t CPDFAcroformField_GetFullName(void *field, void *strOut, int32_t pMaxSize)
{
	ig_trace("CPDFAcroformField_GetFullName");
	return (int32_t)ig_prop_str_out(field_of(field), "FullName", strOut, pMaxSize, 4);
}

IGAPI int32_t CPDFAcroformField_GetPartialName(void *field, void *strOut, int32_t pMaxSize)
{
	ig_trace("CPDFAcroformField_GetPartialName");
	ig_obj *f = field_of(field);
	long n = ig_prop_str_len(f, "FullName");
	uint32_t *full = calloc((size_t)n + 1, sizeof *full);
	ig_prop_str_out(f, "FullName", full, n + 1, 4);
	long start = n;
	while (start > 0 && full[start - 1] != '.')
		start--;
	long len = ig_text_out(full + start, strOut, pMaxSize, 4);
	free(full);
	return (int32_t)len;
}

IGAPI int32_t CPDFAcroformField_GetFieldType(void *field)
{
	ig_trace("CPDFAcroformField_GetFieldType");
	return (int32_t)ig_prop_int(field_of(field), "FieldType");
}

/* values: "Value<n>" and "ValueCount" (as set), "Default<n>" and "DefaultCount" (as default) */

static const char *value_prefix(int32_t fDefault)
{
	return fDefault ? "Default" : "Value";
}

IGAPI int32_t CPDFAcroformField_GetValueCount(void *field, int32_t fDefault)
{
	char k[32];
	ig_trace("CPDFAcroformField_GetValueCount");
	snprintf(k, sizeof k, "%sCount", value_prefix(fDefault));
	return (int32_t)ig_prop_int(field_of(field), k);
}

IGAPI int32_t CPDFAcroformField_GetValue(void *field, int32_t fDefault, int32_t nIndex,
	void *pValueOut, int32_t pMaxSize)
{
	char k[32];
	ig_trace("CPDFAcroformField_GetValue");
	ig_obj *f = field_of(field);
	if (f == NULL)
		return 0;
	if (nIndex < 0 || nIndex >= CPDFAcroformField_GetValueCount(f, fDefault)) {
		ig_index_error(f, "CPDFAcroformField_GetValue", nIndex);
		return 0;
	}
	snprintf(k, sizeof k, "%s%d", value_prefix(fDefault), nIndex);
	return (int32_t)ig_prop_str_out(f, k, pValueOut, pMaxSize, 4);
}

IGAPI void CPDFAcroformField_AddValue(void *field, int32_t fDefault, const wchar_t *pVal)
{
	char k[32], c[32];
	ig_trace("CPDFAcroformField_AddValue");
	ig_obj *f = field_of(field);
	if (f == NULL)
		return;
	snprintf(c, sizeof c, "%sCount", value_prefix(fDefault));
	int n = (int)ig_prop_int(f, c);
	snprintf(k, sizeof k, "%s%d", value_prefix(fDefault), n);
	ig_set_str(f, k, pVal, 4);
	ig_set_int(f, c, n + 1);
	modified(f->parent != NULL ? f->parent->parent : NULL);
}

IGAPI void CPDFAcroformField_ClearValues(void *field, int32_t fDefault)
{
	char c[32];
	ig_trace("CPDFAcroformField_ClearValues");
	snprintf(c, sizeof c, "%sCount", value_prefix(fDefault));
	ig_set_int(field_of(field), c, 0);
}

/* any value given is valid, and any count of values */
IGAPI int32_t CPDFAcroformField_IsValidValue(void *field, const wchar_t *pValue)
{
	ig_trace("CPDFAcroformField_IsValidValue");
	(void)field;
	return pValue != NULL;
}

IGAPI int32_t CPDFAcroformField_IsValidValueCount(void *field, int32_t nCount)
{
	ig_trace("CPDFAcroformField_IsValidValueCount");
	(void)field;
	return nCount >= 0;
}

/* the value goes back to the default value */
IGAPI void CPDFAcroformField_ResetValue(void *field)
{
	ig_trace("CPDFAcroformField_ResetValue");
	ig_obj *f = field_of(field);
	if (f == NULL)
		return;
	int n = (int)ig_prop_int(f, "DefaultCount");
	for (int i = 0; i < n; i++) {
		char d[32], v[32];
		snprintf(d, sizeof d, "Default%d", i);
		snprintf(v, sizeof v, "Value%d", i);
		long len = ig_prop_str_len(f, d);
		uint32_t *text = calloc((size_t)len + 1, sizeof *text);
		ig_prop_str_out(f, d, text, len + 1, 4);
		ig_set_str(f, v, text, 4);
		free(text);
	}
	ig_set_int(f, "ValueCount", n);
}

/* widgets */

IGAPI int32_t CPDFAcroformField_GetWidgetCount(void *field)
{
	ig_trace("CPDFAcroformField_GetWidgetCount");
	ig_obj *f = field_of(field);
	return f != NULL ? f->nitems : 0;
}

IGAPI void *CPDFAcroformField_GetWidget(void *field, int32_t index)
{
	ig_trace("CPDFAcroformField_GetWidget");
	ig_obj *w = ig_item(field_of(field), index);
	if (w == NULL)
		ig_index_error(field, "CPDFAcroformField_GetWidget", index);
	return w;
}

IGAPI int32_t CPDFAcroformField_IndexOfWidget(void *field, void *widget)
{
	ig_trace("CPDFAcroformField_IndexOfWidget");
	return ig_index_of(field_of(field), ig_get(widget));
}

IGAPI void *CPDFAcroformField_AttachNewWidget(void *field, void *page, IGFixedRect *rect)
{
	ig_trace("CPDFAcroformField_AttachNewWidget");
	ig_obj *f = field_of(field), *pageData = page_data(page);
	if (f == NULL)
		return NULL;
	if (pageData == NULL) {
		ig_fail(f, IG_STATUS_ARGUMENT, "CPDFAcroformField_AttachNewWidget: no page");
		return NULL;
	}
	ig_obj *w = new_widget(pageData, rect, (int32_t)ig_prop_int(f, "FieldType"));
	attach_widget(f, w);
	/* a radio button added to a group is one more option of it, in the order the widgets come */
	if (ig_prop_int(f, "FieldType") == FT_RADIO) {
		ig_obj *o = new_option(field, NULL, NULL);
		if (o != NULL)
			ig_set_ptr(o, "Widget", w);
	}
	return w;
}

IGAPI void CPDFAcroformField_AttachWidget(void *field, void *widget)
{
	ig_trace("CPDFAcroformField_AttachWidget");
	ig_obj *f = field_of(field);
	if (f == NULL)
		return;
	if (!ig_is(widget, "CPDFWidgetAnnotation")) {
		ig_fail(f, IG_STATUS_ARGUMENT, "CPDFAcroformField_AttachWidget: no widget");
		return;
	}
	attach_widget(f, ig_get(widget));
}

IGAPI void CPDFAcroformField_DetachWidget(void *field, void *widget)
{
	ig_trace("CPDFAcroformField_DetachWidget");
	ig_obj *f = field_of(field), *w = ig_get(widget);
	if (f != NULL && w != NULL)
		detach_widget(f, w);
}

/* widget annotations */

IGAPI void *CPDFWidgetAnnotation_Create(void *page, IGFixedRect *rect, int32_t type)
{
	ig_trace("CPDFWidgetAnnotation_Create");
	ig_obj *pageData = page_data(page);
	if (pageData == NULL)
		return NULL;
	return new_widget(pageData, rect, type);
}

IGAPI void *CPDFWidgetAnnotation_GetField(void *annot)
{
	ig_trace("CPDFWidgetAnnotation_GetField");
	return ig_prop_ptr(annot, "Field");
}

/* the widget leaves its page and its field */
IGAPI int32_t CPDFWidgetAnnotation_RemoveFromPageAndDetach(void *widget)
{
	ig_trace("CPDFWidgetAnnotation_RemoveFromPageAndDetach");
	ig_obj *w = ig_get(widget);
	if (w == NULL)
		return 0;
	ig_obj *field = ig_prop_ptr(w, "Field");
	if (field != NULL)
		detach_widget(field, w);
	ig_obj *pageData = ig_get(w->parent);
	if (pageData != NULL) {
		ig_remove_item(pageData, w);
		modified(pageData->owner);
	}
	return 1;
}

/* a widget's colours: the colour record the library passes (its kind and four components) is kept as it is;
   null clears it. Border style and width answer PDF's defaults (solid, 1) until they are set. */
#define IG_COLOR_SIZE (5 * sizeof(int32_t))

static void set_widget_color(void *annot, const char *key, const char *flag, const void *color)
{
	if (color != NULL)
		ig_set_bytes(annot, key, color, IG_COLOR_SIZE);
	ig_set_int(annot, flag, color != NULL);
}

IGAPI void CPDFWidgetAnnotation_SetFillColor(void *annot, void *color)
{
	ig_trace("CPDFWidgetAnnotation_SetFillColor");
	set_widget_color(annot, "FillColor", "HasFillColor", color);
}

IGAPI void CPDFWidgetAnnotation_SetBorderColor(void *annot, void *color)
{
	ig_trace("CPDFWidgetAnnotation_SetBorderColor");
	set_widget_color(annot, "BorderColor", "HasBorderColor", color);
}

IGAPI int32_t CPDFWidgetAnnotation_GetFillColor(void *annot, void *rgbQuad)
{
	ig_trace("CPDFWidgetAnnotation_GetFillColor");
	return ig_prop_int(annot, "HasFillColor") && ig_prop_bytes_out(annot, "FillColor", rgbQuad, IG_COLOR_SIZE);
}

IGAPI int32_t CPDFWidgetAnnotation_GetBorderColor(void *annot, void *rgbQuad)
{
	ig_trace("CPDFWidgetAnnotation_GetBorderColor");
	return ig_prop_int(annot, "HasBorderColor") && ig_prop_bytes_out(annot, "BorderColor", rgbQuad, IG_COLOR_SIZE);
}

IGAPI int32_t CPDFWidgetAnnotation_GetBorderStyle(void *annot)
{
	ig_trace("CPDFWidgetAnnotation_GetBorderStyle");
	return ig_has_prop(annot, "BorderStyle") ? (int32_t)ig_prop_int(annot, "BorderStyle") : 1;
}

IGAPI int32_t CPDFWidgetAnnotation_GetBorderWidth(void *annot)
{
	ig_trace("CPDFWidgetAnnotation_GetBorderWidth");
	return ig_has_prop(annot, "BorderWidth") ? (int32_t)ig_prop_int(annot, "BorderWidth") : 1;
}

/* choice options: the items of the field's part "Options" */

static ig_obj *options_of(void *field)
{
	ig_obj *f = field_of(field);
	return f != NULL ? ig_child(f, "Options", "CPDFAcroformChoiceOptions") : NULL;
}

static ig_obj *new_option(void *field, const wchar_t *exportValue, const wchar_t *label)
{
	ig_obj *opts = options_of(field);
	if (opts == NULL)
		return NULL;
	ig_obj *o = ig_new("CPDFAcroformChoiceOption", field_of(field));
	ig_set_str(o, "ExportValue", exportValue, 4);
	ig_set_str(o, "Label", label != NULL ? label : exportValue, 4);
	ig_insert(opts, -1, o);
	return o;
}

/* 054's ComboBox and ListBox pass the label first, then the export value */
IGAPI void *CPDFAcroformTextChoiceField_AddChoiceOption(void *field, const wchar_t *label,
	const wchar_t *exportValue)
{
	ig_trace("CPDFAcroformTextChoiceField_AddChoiceOption");
	return new_option(field, exportValue, label);
}

IGAPI void *CPDFAcroformButtonChoiceField_AddChoiceOption(void *choiceField, void *widget,
	const wchar_t *csExportValue)
{
	ig_trace("CPDFAcroformButtonChoiceField_AddChoiceOption");
	ig_obj *f = field_of(choiceField);
	if (f != NULL && ig_is(widget, "CPDFWidgetAnnotation"))
		attach_widget(f, ig_get(widget));
	ig_obj *o = new_option(choiceField, csExportValue, NULL);
	if (o != NULL)
		ig_set_ptr(o, "Widget", widget);
	return o;
}

IGAPI int32_t CPDFAcroformChoiceField_GetChoiceOptionCount(void *field)
{
	ig_trace("CPDFAcroformChoiceField_GetChoiceOptionCount");
	ig_obj *opts = options_of(field);
	return opts != NULL ? opts->nitems : 0;
}

IGAPI void *CPDFAcroformChoiceField_GetChoiceOption(void *field, int32_t index)
{
	ig_trace("CPDFAcroformChoiceField_GetChoiceOption");
	ig_obj *o = ig_item(options_of(field), index);
	if (o == NULL)
		ig_index_error(field, "CPDFAcroformChoiceField_GetChoiceOption", index);
	return o;
}

IGAPI int32_t CPDFAcroformChoiceField_IndexOfOption(void *field, void *option)
{
	ig_trace("CPDFAcroformChoiceField_IndexOfOption");
	return ig_index_of(options_of(field), ig_get(option));
}

IGAPI void CPDFAcroformChoiceField_RemoveChoiceOption(void *field, int32_t index)
{
	ig_trace("CPDFAcroformChoiceField_RemoveChoiceOption");
	ig_obj *opts = options_of(field);
	if (opts == NULL)
		return;
	if (ig_item(opts, index) == NULL) {
		ig_index_error(field, "CPDFAcroformChoiceField_RemoveChoiceOption", index);
		return;
	}
	ig_remove_at(opts, index);
}

IGAPI void CPDFAcroformChoiceField_RemoveAllChoiceOptions(void *field)
{
	ig_trace("CPDFAcroformChoiceField_RemoveAllChoiceOptions");
	ig_obj *opts = options_of(field);
	while (opts != NULL && opts->nitems > 0)
		ig_remove_at(opts, opts->nitems - 1);
}

/* selections: "Selected" and "DefaultSelected" on the options */

static int32_t count_selected(void *field, const char *key)
{
	ig_obj *opts = options_of(field);
	int32_t n = 0;
	for (int i = 0; opts != NULL && i < opts->nitems; i++)
		n += ig_prop_int(opts->items[i], key) != 0;
	return n;
}

static int32_t nth_selected(void *field, const char *key, int32_t nth, const char *entry)
{
	ig_obj *opts = options_of(field);
	for (int i = 0, n = 0; opts != NULL && i < opts->nitems; i++)
		if (ig_prop_int(opts->items[i], key) != 0 && n++ == nth)
			return i;
	ig_index_error(field, entry, nth);
	return -1;
}

static void clear_selected(void *field, const char *key)
{
	ig_obj *opts = options_of(field);
	for (int i = 0; opts != NULL && i < opts->nitems; i++)
		ig_set_int(opts->items[i], key, 0);
}

static void select_option(void *field, const char *key, int32_t index, int select, const char *entry)
{
	ig_obj *o = ig_item(options_of(field), index);
	if (o == NULL) {
		ig_index_error(field, entry, index);
		return;
	}
	ig_set_int(o, key, select != 0);
}

IGAPI int32_t CPDFAcroformChoiceField_GetSelectedIndicesCount(void *field)
{
	ig_trace("CPDFAcroformChoiceField_GetSelectedIndicesCount");
	return count_selected(field, "Selected");
}

IGAPI int32_t CPDFAcroformChoiceField_GetSelectedIndices(void *field, int32_t index)
{
	ig_trace("CPDFAcroformChoiceField_GetSelectedIndices");
	return nth_selected(field, "Selected", index, "CPDFAcroformChoiceField_GetSelectedIndices");
}

IGAPI void CPDFAcroformChoiceField_SelectOption(void *field, int32_t index, int32_t select)
{
	ig_trace("CPDFAcroformChoiceField_SelectOption");
	select_option(field, "Selected", index, select, "CPDFAcroformChoiceField_SelectOption");
}

IGAPI void CPDFAcroformChoiceField_ClearSelection(void *field)
{
	ig_trace("CPDFAcroformChoiceField_ClearSelection");
	clear_selected(field, "Selected");
}

IGAPI int32_t CPDFAcroformChoiceField_GetDefaultSelectionCount(void *field)
{
	ig_trace("CPDFAcroformChoiceField_GetDefaultSelectionCount");
	return count_selected(field, "DefaultSelected");
}

IGAPI int32_t CPDFAcroformChoiceField_GetDefaultSelectionIndices(void *field, int32_t index)
{
	ig_trace("CPDFAcroformChoiceField_GetDefaultSelectionIndices");
	return nth_selected(field, "DefaultSelected", index, "CPDFAcroformChoiceField_GetDefaultSelectionIndices");
}

IGAPI void CPDFAcroformChoiceField_AddOptionToDefaultSelection(void *field, int32_t index)
{
	ig_trace("CPDFAcroformChoiceField_AddOptionToDefaultSelection");
	select_option(field, "DefaultSelected", index, 1, "CPDFAcroformChoiceField_AddOptionToDefaultSelection");
}

IGAPI void CPDFAcroformChoiceField_ClearDefaultSelection(void *field)
{
	ig_trace("CPDFAcroformChoiceField_ClearDefaultSelection");
	clear_selected(field, "DefaultSelected");
}

/* a checkbox checked has its export value (its first option's) as its value, unchecked no value */
IGAPI void CPDFCheckBoxAcroformField_SetChecked(void *cbHandle, int32_t isDefault, int32_t value)
{
	ig_trace("CPDFCheckBoxAcroformField_SetChecked");
	CPDFAcroformField_ClearValues(cbHandle, isDefault);
	if (!value)
		return;
	ig_obj *o = ig_item(options_of(cbHandle), 0);
	long n = ig_prop_str_len(o, "ExportValue");
	uint32_t *text = calloc((size_t)n + 1, sizeof *text);
	ig_prop_str_out(o, "ExportValue", text, n + 1, 4);
	CPDFAcroformField_AddValue(cbHandle, isDefault, (const wchar_t *)text);
	free(text);
}

/* ---------- atoms: names kept once, handed out as their number ---------- */

static char **atoms;
static long natoms;

IGAPI void *AtomFromString(const char *param0)
{
	ig_trace("AtomFromString");
	if (param0 == NULL)
		return NULL;
	for (long i = 0; i < natoms; i++)
		if (strcmp(atoms[i], param0) == 0)
			return (void *)(intptr_t)(i + 1);
	atoms = realloc(atoms, (size_t)(natoms + 1) * sizeof *atoms);
	atoms[natoms++] = ig_strdup8(param0);
	return (void *)(intptr_t)natoms;
}

/* the caller frees the text it gets (an LPStr return value) */
IGAPI char *AtomGetString(void *param0)
{
	ig_trace("AtomGetString");
	intptr_t i = (intptr_t)param0;
	return ig_strdup8(i >= 1 && i <= natoms ? atoms[i - 1] : "");
}
