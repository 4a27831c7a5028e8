/*
 * Stand-in for IgOcrIpc.dll, the native OCR recognition engine that 050_A (A.EUD) drives. The
 * engine can't be had; this is a plain stand-in that recognises nothing. It keeps an instance
 * per InitOCR, accepts the images and settings it is handed, and answers every call with
 * success (0), so the OCR code runs through. Its result is an empty protocol buffer message
 * (zero bytes, a well-formed message with every field at its default): a page with no
 * regions, no text, no languages and no rotation.
 *
 *   InitOCR(out instance, enginePath)          new instance (enginePath is UTF-16, not used)
 *   TerminateOCR(instance)                     frees it
 *   AnalyzeBitmap(instance, bits, w, h, ...)   takes the image; recognises nothing
 *   AnalyzeGDIObject(instance, dib, w, h, ...) the same for a 1-bit DIB handle
 *   GetLastRunnerError(instance, buf, size)    the last error text, UTF-16 (always empty)
 *   GetResultProtocolBufferSize(instance, out) size of the result message: 0
 *   GetResultProtocolBuffer(instance, buf, n)  the result message: no bytes
 *
 * Result codes are 050's BUD values: 0 is success; 1 is returned for a missing instance.
 */
#include <stdint.h>
#include <stdlib.h>

#define OCR_OK 0
#define OCR_NO_INSTANCE 1

struct ocr_instance {
	int last_width;
	int last_height;
};

int InitOCR(struct ocr_instance **instance, const uint16_t *enginePath)
{
	(void)enginePath;
	if (instance == NULL)
		return OCR_NO_INSTANCE;
	*instance = calloc(1, sizeof **instance);
	return *instance != NULL ? OCR_OK : OCR_NO_INSTANCE;
}

int TerminateOCR(struct ocr_instance *instance)
{
	if (instance == NULL)
		return OCR_NO_INSTANCE;
	free(instance);
	return OCR_OK;
}

int AnalyzeBitmap(struct ocr_instance *instance, const void *bits, int width, int height,
		  int stride, int bitsPerPixel, int resolution,
		  const uint8_t *settings, int settingsLength)
{
	(void)bits; (void)stride; (void)bitsPerPixel; (void)resolution;
	(void)settings; (void)settingsLength;
	if (instance == NULL)
		return OCR_NO_INSTANCE;
	instance->last_width = width;
	instance->last_height = height;
	return OCR_OK;
}

int AnalyzeGDIObject(struct ocr_instance *instance, void *gdiObject, int width, int height,
		     const uint8_t *settings, int settingsLength)
{
	(void)gdiObject; (void)settings; (void)settingsLength;
	if (instance == NULL)
		return OCR_NO_INSTANCE;
	instance->last_width = width;
	instance->last_height = height;
	return OCR_OK;
}

int GetLastRunnerError(struct ocr_instance *instance, uint16_t *buffer, int bufferSize)
{
	if (instance == NULL)
		return OCR_NO_INSTANCE;
	if (buffer != NULL && bufferSize > 0)
		buffer[0] = 0;
	return OCR_OK;
}

int GetResultProtocolBufferSize(struct ocr_instance *instance, int *size)
{
	if (instance == NULL)
		return OCR_NO_INSTANCE;
	if (size != NULL)
		*size = 0;
	return OCR_OK;
}

int GetResultProtocolBuffer(struct ocr_instance *instance, uint8_t *buffer, int bufferSize)
{
	(void)buffer; (void)bufferSize;
	if (instance == NULL)
		return OCR_NO_INSTANCE;
	return OCR_OK;
}
