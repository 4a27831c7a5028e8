/*
 * Stand-in for the native barcode worker "Drarivan.BarcodeXpress12.WorkerExports.ssm", the engine that
 * 002_Drarivan's loader extracts, loads and binds (WorkerImports). The real engine can't be had; this
 * library exports every function the loader binds, with the same arguments, and answers so the code runs:
 * it keeps workspaces and barcode objects with their settings, makes a plain bar image for a value
 * (no real symbology), and "finds" a barcode only in an image it made itself. It reads no real barcodes.
 * It accepts no licence: the licence calls answer Status_Error and the worker stays in evaluation mode.
 * Status codes are BarcodeStatus: 0 OK, 1 warning, 2 error. Strings come in as UTF-16 (LPWStr) and go out
 * as 8-bit text.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))
#define STATUS_OK 0
#define STATUS_ERROR 2

typedef int (*DesignRunProc)(void *workspace);

enum Prop {
    P_AdditionalReadingPass, P_AdjustBarWidth, P_AppendCheckSum, P_AustralianPostCustomDecodeMode, P_AutoSize,
    P_BarWidth, P_BarcodeType, P_BarcodeTypes, P_CPUOptimizationEnabled, P_CheckSum, P_Debug, P_ErrorLevel,
    P_EvalMode, P_GrayscaleProcessing, P_Height, P_HorizontalTextGap, P_HorizontalWhiteSpace,
    P_IncludeControlCharacters, P_InkColor, P_MaximumBarcodes, P_MinimumBarHeight, P_MinimumBarWidth,
    P_MinimumBarcodeSize, P_Orientation, P_OutsideVerticalTextOffset, P_ReturnPossibleBarcodes,
    P_RoyalMailVariableLengthDecoding, P_ShowText, P_TextNotchPercent, P_TraceDistance, P_VerticalTextGap,
    P_VerticalWhiteSpace, P_Width, P_2DRows, P_2DColumns, P_ErrorCorrectionLevel, P_RunTime,
    P_COUNT
};

static const char *prop_names[P_COUNT] = {
    "AdditionalReadingPass", "AdjustBarWidth", "AppendCheckSum", "AustralianPostCustomDecodeMode", "AutoSize",
    "BarWidth", "BarcodeType", "BarcodeTypes", "CPUOptimizationEnabled", "CheckSum", "Debug", "ErrorLevel",
    "EvalMode", "GrayscaleProcessing", "Height", "HorizontalTextGap", "HorizontalWhiteSpace",
    "IncludeControlCharacters", "InkColor", "MaximumBarcodes", "MinimumBarHeight", "MinimumBarWidth",
    "MinimumBarcodeSize", "Orientation", "OutsideVerticalTextOffset", "ReturnPossibleBarcodes",
    "RoyalMailVariableLengthDecoding", "ShowText", "TextNotchPercent", "TraceDistance", "VerticalTextGap",
    "VerticalWhiteSpace", "Width", "2DRows", "2DColumns", "ErrorCorrectionLevel", "RunTime"
};

/* A bar image this worker made: a BITMAPINFOHEADER, a two-entry palette and 1-bit rows. */
typedef struct Made {
    unsigned char *dib;
    char *value;
    int type;
    int width, height;
    struct Made *next;
} Made;

typedef struct Result {
    char *value;
    int type;
    int width, height;
} Result;

typedef struct Workspace {
    uint32_t magic;
    DesignRunProc designRun;
    void *user;
    int barcodes;
} Workspace;

typedef struct Barcode {
    uint32_t magic;
    Workspace *workspace;
    int props[P_COUNT];
    int areaX, areaY, areaWidth, areaHeight;
    char *value;
    char *debugLogFile;
    char *stream;
    intptr_t textFont, outsideTextFont;
    unsigned char *data;
    int dataLength;
    int performance[4];
    Result *results;
    int resultCount;
} Barcode;

#define WORKSPACE_MAGIC 0x57534b31u
#define BARCODE_MAGIC 0x42434431u

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int workspaces = 0;
static Made *made = NULL;

/* Result type bit of each BarcodeType value (1..32); 0 is unknown. */
static const int type_bit[33] = { -1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 23, 9, 10, 24, 11, 12, 13, 14, 15, 16, 17, 18,
                                  19, 20, 21, 22, 25, 26, 27, 28, 29, 30, 31 };
static const char *type_name[33] = { "Unknown", "Industry2of5", "Interleaved2of5", "IATA2of5", "DataLogic2of5",
    "Invert2of5", "BCDMatrix", "Matrix2of5", "Code32", "Code39", "Code39Extended", "Codabar", "Code93",
    "Code93Extended", "Code128", "EAN13", "EAN8", "UPCA", "UPCE", "Add5", "Add2", "EAN128", "PatchCode",
    "PostNet", "PDF417", "DataMatrix", "QRCode", "IntelligentMail", "RoyalPost4State", "AustralianPost4State",
    "Aztec", "GS1DataBar", "UPU4State" };

static Barcode *barcode(void *id)
{
    Barcode *b = (Barcode *)id;
    return (b != NULL && b->magic == BARCODE_MAGIC) ? b : NULL;
}

/* UTF-16 (LPWStr) to UTF-8. */
static char *from_utf16(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    char *out;
    if (s == NULL)
        return NULL;
    while (s[n])
        n++;
    out = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 63); out[o++] = 0x80 | (c & 63); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 63); out[o++] = 0x80 | ((c >> 6) & 63); out[o++] = 0x80 | (c & 63); }
    }
    out[o] = 0;
    return out;
}

static void set_text(char **field, const uint16_t *s)
{
    free(*field);
    *field = from_utf16(s);
}

static void clear_results(Barcode *b)
{
    int i;
    for (i = 0; i < b->resultCount; i++)
        free(b->results[i].value);
    free(b->results);
    b->results = NULL;
    b->resultCount = 0;
}

/* ---- workspaces and barcode objects ---- */

EXPORT int WorkerInitialize(void **workspaceID, const uint16_t *componentName, int controlType, DesignRunProc pfnDR, void *pUser)
{
    Workspace *w = calloc(1, sizeof(Workspace));
    (void)componentName; (void)controlType;
    w->magic = WORKSPACE_MAGIC;
    w->designRun = pfnDR;
    w->user = pUser;
    pthread_mutex_lock(&lock);
    workspaces++;
    pthread_mutex_unlock(&lock);
    *workspaceID = w;
    return STATUS_OK;
}

EXPORT int WorkerInitialize2(void *workspaceID, void **dwPegID)
{
    Workspace *w = workspaceID;
    if (w == NULL || w->magic != WORKSPACE_MAGIC)
        return STATUS_ERROR;
    *dwPegID = w;
    return STATUS_OK;
}

EXPORT int WorkerInitializeBarcode(void *workspaceID, void **barcodeID)
{
    Workspace *w = workspaceID;
    Barcode *b;
    if (w == NULL || w->magic != WORKSPACE_MAGIC)
        return STATUS_ERROR;
    b = calloc(1, sizeof(Barcode));
    b->magic = BARCODE_MAGIC;
    b->workspace = w;
    b->props[P_BarcodeType] = 9;          /* Code39 */
    b->props[P_BarcodeTypes] = 0;
    b->props[P_MaximumBarcodes] = 100;
    b->props[P_MinimumBarHeight] = 30;
    b->props[P_BarWidth] = 2;
    b->props[P_Height] = 60;
    b->props[P_InkColor] = 1;             /* black */
    b->props[P_ShowText] = 1;
    b->props[P_EvalMode] = 0;
    b->props[P_ErrorCorrectionLevel] = -1;
    w->barcodes++;
    *barcodeID = b;
    return STATUS_OK;
}

EXPORT int WorkerDestroyBarcode(void *barcodeID)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    clear_results(b);
    free(b->value); free(b->debugLogFile); free(b->stream); free(b->data);
    b->workspace->barcodes--;
    b->magic = 0;
    free(b);
    return STATUS_OK;
}

EXPORT int WorkerDestroyWorkspace(void *workspaceID)
{
    Workspace *w = workspaceID;
    if (w == NULL || w->magic != WORKSPACE_MAGIC)
        return STATUS_ERROR;
    w->magic = 0;
    free(w);
    pthread_mutex_lock(&lock);
    workspaces--;
    pthread_mutex_unlock(&lock);
    return STATUS_OK;
}

/* The library may be unloaded once no workspace is alive. */
EXPORT int WorkerCanDestroy(void)
{
    int r;
    pthread_mutex_lock(&lock);
    r = workspaces == 0;
    pthread_mutex_unlock(&lock);
    return r;
}

/* ---- licence: none is accepted ---- */

EXPORT int WorkerSetSolutionName(void *barcodeID, const uint16_t *solutionName) { (void)barcodeID; (void)solutionName; return STATUS_ERROR; }
EXPORT int WorkerSetSolutionKey(void *barcodeID, uint32_t dw1, uint32_t dw2, uint32_t dw3, uint32_t dw4) { (void)barcodeID; (void)dw1; (void)dw2; (void)dw3; (void)dw4; return STATUS_ERROR; }
EXPORT int WorkerSetOEMLicenseKey(void *barcodeID, const uint16_t *unlockString) { (void)barcodeID; (void)unlockString; return STATUS_ERROR; }

EXPORT int WorkerSetRunTime(void *barcodeID, int dwMode)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    b->props[P_RunTime] = dwMode;
    return STATUS_OK;
}

EXPORT int WorkerSetEvalMode(void *barcodeID, int mode)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    b->props[P_EvalMode] = mode;
    return STATUS_OK;
}

EXPORT int WorkerGetEvalMode(void *barcodeID, int *pVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pVal = b->props[P_EvalMode];
    return STATUS_OK;
}

/* ---- plain settings ---- */

#define GET_INT(Name, prop) \
    EXPORT int WorkerGet##Name(void *barcodeID, int *pVal) \
    { Barcode *b = barcode(barcodeID); if (b == NULL) return STATUS_ERROR; *pVal = b->props[prop]; return STATUS_OK; }
#define SET_INT(Name, prop) \
    EXPORT int WorkerSet##Name(void *barcodeID, int newVal) \
    { Barcode *b = barcode(barcodeID); if (b == NULL) return STATUS_ERROR; b->props[prop] = newVal; return STATUS_OK; }
#define GET_SET_INT(Name) GET_INT(Name, P_##Name) SET_INT(Name, P_##Name)

GET_SET_INT(AdditionalReadingPass)
GET_SET_INT(AdjustBarWidth)
GET_SET_INT(AppendCheckSum)
GET_SET_INT(AustralianPostCustomDecodeMode)
GET_SET_INT(AutoSize)
GET_INT(BarWidth, P_BarWidth)
GET_SET_INT(BarcodeType)
GET_SET_INT(BarcodeTypes)
GET_SET_INT(CPUOptimizationEnabled)
GET_SET_INT(CheckSum)
GET_SET_INT(Debug)
GET_SET_INT(ErrorLevel)
GET_SET_INT(GrayscaleProcessing)
GET_SET_INT(Height)
GET_SET_INT(HorizontalTextGap)
GET_SET_INT(HorizontalWhiteSpace)
GET_SET_INT(IncludeControlCharacters)
GET_SET_INT(InkColor)
GET_SET_INT(MaximumBarcodes)
GET_SET_INT(MinimumBarHeight)
GET_SET_INT(MinimumBarWidth)
GET_SET_INT(MinimumBarcodeSize)
GET_SET_INT(Orientation)
GET_SET_INT(OutsideVerticalTextOffset)
GET_SET_INT(ReturnPossibleBarcodes)
GET_SET_INT(RoyalMailVariableLengthDecoding)
GET_SET_INT(ShowText)
GET_SET_INT(TextNotchPercent)
GET_SET_INT(TraceDistance)
GET_SET_INT(VerticalTextGap)
GET_SET_INT(VerticalWhiteSpace)
GET_SET_INT(Width)
GET_INT(MakeBarcode2DRows, P_2DRows)
SET_INT(MakeBarcode2DRows, P_2DRows)
SET_INT(MakeBarcode2DColumns, P_2DColumns)
GET_INT(MakeBarcode2DRowsCreated, P_2DRows)
GET_INT(MakeBarcode2DColumnsCreated, P_2DColumns)
GET_INT(MakeBarcodeErrorCorrectionLevel, P_ErrorCorrectionLevel)
SET_INT(MakeBarcodeErrorCorrectionLevel, P_ErrorCorrectionLevel)
GET_INT(MakeBarcodeErrorCorrectionLevelUsed, P_ErrorCorrectionLevel)

EXPORT int WorkerGetArea(void *barcodeID, int *pX, int *pY, int *pWidth, int *pHeight)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pX = b->areaX; *pY = b->areaY; *pWidth = b->areaWidth; *pHeight = b->areaHeight;
    return STATUS_OK;
}

EXPORT int WorkerSetArea(void *barcodeID, int newX, int newY, int newWidth, int newHeight)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL || newWidth < 0 || newHeight < 0)
        return STATUS_ERROR;
    b->areaX = newX; b->areaY = newY; b->areaWidth = newWidth; b->areaHeight = newHeight;
    return STATUS_OK;
}

EXPORT int WorkerSetBarcodeValue(void *barcodeID, const uint16_t *newVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    set_text(&b->value, newVal);
    return STATUS_OK;
}

EXPORT int WorkerGetBarcodeValue(void *barcodeID, const char **pVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pVal = b->value;
    return STATUS_OK;
}

EXPORT int WorkerSetDebugLogFile(void *barcodeID, const uint16_t *newVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    set_text(&b->debugLogFile, newVal);
    return STATUS_OK;
}

EXPORT int WorkerGetDebugLogFile(void *barcodeID, const char **pVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pVal = b->debugLogFile;
    return STATUS_OK;
}

EXPORT int WorkerSetTextFont(void *barcodeID, intptr_t newVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    b->textFont = newVal;
    return STATUS_OK;
}

EXPORT int WorkerGetTextFont(void *barcodeID, intptr_t *pVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pVal = b->textFont;
    return STATUS_OK;
}

EXPORT int WorkerSetOutsideTextFont(void *barcodeID, intptr_t newVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    b->outsideTextFont = newVal;
    return STATUS_OK;
}

EXPORT int WorkerGetOutsideTextFont(void *barcodeID, intptr_t *pVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pVal = b->outsideTextFont;
    return STATUS_OK;
}

/* Timings of the last analysis, in milliseconds (the stand-in takes none). */
EXPORT int WorkerGetPerformance(void *barcodeID, int **pVal)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pVal = b->performance;
    return STATUS_OK;
}

EXPORT int WorkerSetMakeBarcodeDataValue(void *barcodeID, const unsigned char *pDataValue, int length)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL || length < 0)
        return STATUS_ERROR;
    free(b->data);
    b->data = malloc(length > 0 ? length : 1);
    if (length > 0)
        memcpy(b->data, pDataValue, length);
    b->dataLength = length;
    return STATUS_OK;
}

EXPORT int WorkerGetMakeBarcodeDataValueLength(void *barcodeID, int *pDataValueLength)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL)
        return STATUS_ERROR;
    *pDataValueLength = b->dataLength;
    return STATUS_OK;
}

EXPORT int WorkerGetMakeBarcodeDataValue(void *barcodeID, unsigned char **pDataValue, int *pDataValueLength)
{
    Barcode *b = barcode(barcodeID);
    int n;
    if (b == NULL)
        return STATUS_ERROR;
    n = *pDataValueLength < b->dataLength ? *pDataValueLength : b->dataLength;
    if (pDataValue != NULL && *pDataValue != NULL && n > 0)
        memcpy(*pDataValue, b->data, n);
    *pDataValueLength = b->dataLength;
    return STATUS_OK;
}

/* Sizes a made image would have. */
static void made_size(Barcode *b, int *width, int *height)
{
    int bar = b->props[P_BarWidth] > 0 ? b->props[P_BarWidth] : 1;
    int len = b->value != NULL ? (int)strlen(b->value) : 0;
    *width = b->props[P_Width] > 0 ? b->props[P_Width] : (len * 8 + 4) * bar;
    *height = b->props[P_Height] > 0 ? b->props[P_Height] : 60;
}

GET_INT(RequiredHeight, P_Height)

EXPORT int WorkerGetRequiredWidth(void *barcodeID, int *pVal)
{
    Barcode *b = barcode(barcodeID);
    int height;
    if (b == NULL)
        return STATUS_ERROR;
    made_size(b, pVal, &height);
    return STATUS_OK;
}

/* ---- making an image ---- */

EXPORT int WorkerCreateBarcode(void *barcodeID, void **hDIB)
{
    Barcode *b = barcode(barcodeID);
    int width, height, stride, x, y, bar;
    unsigned char *dib, *bits;
    Made *m;
    if (b == NULL || b->value == NULL || b->value[0] == 0)
        return STATUS_ERROR;
    made_size(b, &width, &height);
    bar = b->props[P_BarWidth] > 0 ? b->props[P_BarWidth] : 1;
    stride = ((width + 31) / 32) * 4;
    dib = calloc(1, 40 + 8 + (size_t)stride * height);
    /* BITMAPINFOHEADER, bottom-up, 1 bit per pixel, palette black then white */
    *(uint32_t *)(dib + 0) = 40;
    *(int32_t *)(dib + 4) = width;
    *(int32_t *)(dib + 8) = height;
    *(uint16_t *)(dib + 12) = 1;
    *(uint16_t *)(dib + 14) = 1;
    *(uint32_t *)(dib + 20) = (uint32_t)stride * height;
    *(uint32_t *)(dib + 32) = 2;
    dib[40 + 4] = dib[40 + 5] = dib[40 + 6] = 0xFF;
    bits = dib + 48;
    /* white background, a dark bar for every set bit of the value, two quiet modules each side */
    memset(bits, 0xFF, (size_t)stride * height);
    for (x = 0; x < width; x++) {
        int module = x / bar - 2, ch = module / 8;
        if (module < 0 || ch >= (int)strlen(b->value) || !((b->value[ch] >> (7 - module % 8)) & 1))
            continue;
        for (y = 0; y < height; y++)
            bits[(size_t)y * stride + x / 8] &= (unsigned char)~(0x80 >> (x % 8));
    }
    m = calloc(1, sizeof(Made));
    m->dib = dib;
    m->value = strdup(b->value);
    m->type = b->props[P_BarcodeType];
    m->width = width;
    m->height = height;
    pthread_mutex_lock(&lock);
    m->next = made;
    made = m;
    pthread_mutex_unlock(&lock);
    *hDIB = dib;
    return STATUS_OK;
}

/* There are no GDI bitmaps here: the handle is the same packed image. */
EXPORT int WorkerCreateBarcodeHBitmap(void *barcodeID, void **hBitmap)
{
    return WorkerCreateBarcode(barcodeID, hBitmap);
}

/* ---- analysis: finds the value only in an image this worker made ---- */

static int analyze(Barcode *b, const void *image, int *pCount)
{
    Made *m;
    clear_results(b);
    pthread_mutex_lock(&lock);
    for (m = made; m != NULL; m = m->next) {
        if (image == m->dib || image == m->dib + 48) {
            b->results = calloc(1, sizeof(Result));
            b->results[0].value = strdup(m->value);
            b->results[0].type = m->type;
            b->results[0].width = m->width;
            b->results[0].height = m->height;
            b->resultCount = 1;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    *pCount = b->resultCount;
    return STATUS_OK;
}

EXPORT int WorkerAnalyzeBarcode(void *barcodeID, void *hDIB, int *pCount)
{
    Barcode *b = barcode(barcodeID);
    if (b == NULL || hDIB == NULL)
        return STATUS_ERROR;
    return analyze(b, hDIB, pCount);
}

EXPORT int WorkerAnalyzeBarcodeBitmap(void *barcodeID, int height, int width, int stride, int color, void *pPixels,
                                      int *pCount, int bitsPerPixel, const int *palette, int colorsUsed)
{
    Barcode *b = barcode(barcodeID);
    (void)height; (void)width; (void)stride; (void)color; (void)bitsPerPixel; (void)palette; (void)colorsUsed;
    if (b == NULL || pPixels == NULL)
        return STATUS_ERROR;
    return analyze(b, pPixels, pCount);
}

EXPORT int WorkerAnalyzeBarcodeBitmap1bpp(void *barcodeID, int height, int width, int stride, int color, void *pPixels, int *pCount)
{
    Barcode *b = barcode(barcodeID);
    (void)height; (void)width; (void)stride; (void)color;
    if (b == NULL || pPixels == NULL)
        return STATUS_ERROR;
    return analyze(b, pPixels, pCount);
}

/* ---- results ---- */

#define RESULT_OR_ERROR(b, r, id, index) \
    Barcode *b = barcode(id); Result *r; \
    if (b == NULL || index < 0 || index >= b->resultCount) return STATUS_ERROR; \
    r = &b->results[index]; (void)r;

EXPORT int WorkerGetResultArea(void *id, int index, int *pX, int *pY, int *pWidth, int *pHeight)
{
    RESULT_OR_ERROR(b, r, id, index)
    *pX = 0; *pY = 0; *pWidth = r->width; *pHeight = r->height;
    return STATUS_OK;
}

EXPORT int WorkerGetResultPoint1(void *id, int index, int *pX, int *pY) { RESULT_OR_ERROR(b, r, id, index) *pX = 0; *pY = 0; return STATUS_OK; }
EXPORT int WorkerGetResultPoint2(void *id, int index, int *pX, int *pY) { RESULT_OR_ERROR(b, r, id, index) *pX = r->width; *pY = 0; return STATUS_OK; }
EXPORT int WorkerGetResultPoint3(void *id, int index, int *pX, int *pY) { RESULT_OR_ERROR(b, r, id, index) *pX = r->width; *pY = r->height; return STATUS_OK; }
EXPORT int WorkerGetResultPoint4(void *id, int index, int *pX, int *pY) { RESULT_OR_ERROR(b, r, id, index) *pX = 0; *pY = r->height; return STATUS_OK; }
EXPORT int WorkerGetResultSkew(void *id, int index, int *pSkew) { RESULT_OR_ERROR(b, r, id, index) *pSkew = 0; return STATUS_OK; }
EXPORT int WorkerGetResultConfidence(void *id, int index, int *pConfidence) { RESULT_OR_ERROR(b, r, id, index) *pConfidence = 100; return STATUS_OK; }
EXPORT int WorkerGetResultValidCheckSum(void *id, int index, int *pValue) { RESULT_OR_ERROR(b, r, id, index) *pValue = 1; return STATUS_OK; }
EXPORT int WorkerGetResultNumberCheckSumChars(void *id, int index, int *pValue) { RESULT_OR_ERROR(b, r, id, index) *pValue = 0; return STATUS_OK; }
EXPORT int WorkerGetResultLength(void *id, int index, int *pLength) { RESULT_OR_ERROR(b, r, id, index) *pLength = (int)strlen(r->value); return STATUS_OK; }
EXPORT int WorkerGetResultValue(void *id, int index, const char **pValue) { RESULT_OR_ERROR(b, r, id, index) *pValue = r->value; return STATUS_OK; }

/* One 8-bit character: the caller's char is marshalled as ANSI. */
EXPORT int WorkerGetResultData(void *id, int index, int charIndex, char *pValue)
{
    RESULT_OR_ERROR(b, r, id, index)
    if (charIndex < 0 || charIndex >= (int)strlen(r->value))
        return STATUS_ERROR;
    *pValue = r->value[charIndex];
    return STATUS_OK;
}

EXPORT int WorkerGetResultDataAsByte(void *id, int index, int charIndex, unsigned char *pValue)
{
    RESULT_OR_ERROR(b, r, id, index)
    if (charIndex < 0 || charIndex >= (int)strlen(r->value))
        return STATUS_ERROR;
    *pValue = (unsigned char)r->value[charIndex];
    return STATUS_OK;
}

EXPORT int WorkerGetResultName(void *id, int index, const char **pName)
{
    RESULT_OR_ERROR(b, r, id, index)
    *pName = type_name[r->type >= 0 && r->type <= 32 ? r->type : 0];
    return STATUS_OK;
}

EXPORT int WorkerGetResultType(void *id, int index, int *pType)
{
    RESULT_OR_ERROR(b, r, id, index)
    *pType = (r->type >= 1 && r->type <= 32) ? (int)(1u << type_bit[r->type]) : 0;
    return STATUS_OK;
}

EXPORT int WorkerGetResultModeTransitionLength(void *id, int index, int *pLength) { RESULT_OR_ERROR(b, r, id, index) *pLength = 0; return STATUS_OK; }

EXPORT int WorkerGetResultModeTransition(void *id, int index, int transitionIndex, int *modeTransitionIndex, int *modeTransitionType)
{
    RESULT_OR_ERROR(b, r, id, index)
    (void)transitionIndex; (void)modeTransitionIndex; (void)modeTransitionType;
    return STATUS_ERROR;
}

/* 1D images only: no rows, columns or error correction. */
EXPORT int WorkerGetResult2DRowsDetected(void *id, int index, int *pCount) { RESULT_OR_ERROR(b, r, id, index) *pCount = 0; return STATUS_OK; }
EXPORT int WorkerGetResult2DColumnsDetected(void *id, int index, int *pCount) { RESULT_OR_ERROR(b, r, id, index) *pCount = 0; return STATUS_OK; }
EXPORT int WorkerGetResult2DRows(void *id, int index, int *pRows) { RESULT_OR_ERROR(b, r, id, index) *pRows = 0; return STATUS_OK; }
EXPORT int WorkerGetResult2DColumns(void *id, int index, int *pColumns) { RESULT_OR_ERROR(b, r, id, index) *pColumns = 0; return STATUS_OK; }
EXPORT int WorkerGetResult2DErrorCorrectionLevel(void *id, int index, int *pECL) { RESULT_OR_ERROR(b, r, id, index) *pECL = 0; return STATUS_OK; }

/* ---- settings as text: "Name=value;" pairs ---- */

EXPORT int WorkerBarcodeWriteToStream(void *barcodeID, const char **stream)
{
    Barcode *b = barcode(barcodeID);
    size_t size = 32 * P_COUNT + 1, used = 0;
    int i;
    if (b == NULL)
        return STATUS_ERROR;
    free(b->stream);
    b->stream = malloc(size);
    b->stream[0] = 0;
    for (i = 0; i < P_COUNT; i++)
        used += snprintf(b->stream + used, size - used, "%s=%d;", prop_names[i], b->props[i]);
    *stream = b->stream;
    return STATUS_OK;
}

EXPORT int WorkerBarcodeReadFromStream(void *barcodeID, const uint16_t *stream)
{
    Barcode *b = barcode(barcodeID);
    char *text, *pair, *save = NULL;
    int i, result = STATUS_OK;
    if (b == NULL || stream == NULL)
        return STATUS_ERROR;
    text = from_utf16(stream);
    for (pair = strtok_r(text, ";", &save); pair != NULL; pair = strtok_r(NULL, ";", &save)) {
        char *eq = strchr(pair, '=');
        if (eq == NULL) { result = STATUS_ERROR; break; }
        *eq = 0;
        for (i = 0; i < P_COUNT && strcmp(prop_names[i], pair) != 0; i++)
            ;
        if (i == P_COUNT) { result = STATUS_ERROR; break; }
        b->props[i] = atoi(eq + 1);
    }
    free(text);
    return result;
}
