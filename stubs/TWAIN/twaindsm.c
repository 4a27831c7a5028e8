/*
 * Stand-in for the TWAIN data source manager (TWAINDSM.dll, version 2.0, and twain_32.dll, version 1.9) and a
 * scanner driven through it, a device that can't be had here. One data source stands behind the manager: a
 * sheet-fed scanner whose feeder holds two sheets each time it is enabled. The pages it hands out by native
 * transfer are made here: a gradient with the page number in large digits, 3 x 4 inches at the resolution
 * set, grey or RGB. It has no dialogs: the user interface flag of MSG_ENABLEDS is accepted and the scan
 * starts at once; MSG_USERSELECT selects its one source.
 *
 * It answers DSM_Entry with the structures as 057_ImageGear declares them (ImGearTWAIN.Twain32.cs, packed to 2
 * bytes). Capabilities: CAP_XFERCOUNT, ICAP_PIXELTYPE (grey, RGB), ICAP_XRESOLUTION and ICAP_YRESOLUTION.
 * Memory handles are plain malloc blocks (see the kernel32 stand-in in stubs/BarcodeWorker). Built twice, as
 * libTWAINDSM.so (TWAIN 2: it marks the application's identity with DF_DSM2) and libtwain_32.so (TWAIN 1.9).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

#ifndef DSM_VERSION2
#define DSM_VERSION2 1
#endif

/* the TWAIN specification's codes */
#define DG_CONTROL 0x0001
#define DG_IMAGE 0x0002
#define DF_DSM2 0x10000000
#define DF_DS2 0x40000000

#define DAT_CAPABILITY 0x0001
#define DAT_EVENT 0x0002
#define DAT_IDENTITY 0x0003
#define DAT_PARENT 0x0004
#define DAT_PENDINGXFERS 0x0005
#define DAT_STATUS 0x0008
#define DAT_USERINTERFACE 0x0009
#define DAT_IMAGENATIVEXFER 0x0104

#define MSG_NULL 0x0000
#define MSG_GET 0x0001
#define MSG_GETCURRENT 0x0002
#define MSG_GETDEFAULT 0x0003
#define MSG_GETFIRST 0x0004
#define MSG_GETNEXT 0x0005
#define MSG_SET 0x0006
#define MSG_RESET 0x0007
#define MSG_XFERREADY 0x0101
#define MSG_OPENDSM 0x0301
#define MSG_CLOSEDSM 0x0302
#define MSG_OPENDS 0x0401
#define MSG_CLOSEDS 0x0402
#define MSG_USERSELECT 0x0403
#define MSG_DISABLEDS 0x0501
#define MSG_ENABLEDS 0x0502
#define MSG_PROCESSEVENT 0x0601
#define MSG_ENDXFER 0x0701

#define TWRC_SUCCESS 0
#define TWRC_FAILURE 1
#define TWRC_DSEVENT 4
#define TWRC_NOTDSEVENT 5
#define TWRC_XFERDONE 6
#define TWRC_ENDOFLIST 7

#define TWCC_SUCCESS 0
#define TWCC_BUMMER 1
#define TWCC_LOWMEMORY 2
#define TWCC_NODS 3
#define TWCC_BADCAP 6
#define TWCC_BADPROTOCOL 9
#define TWCC_BADVALUE 10
#define TWCC_SEQERROR 11
#define TWCC_BADDEST 12

#define TWON_ENUMERATION 4
#define TWON_ONEVALUE 5

#define TWTY_INT16 0x0001
#define TWTY_UINT16 0x0004
#define TWTY_FIX32 0x0007

#define CAP_XFERCOUNT 0x0001
#define ICAP_PIXELTYPE 0x0101
#define ICAP_XRESOLUTION 0x1118
#define ICAP_YRESOLUTION 0x1119

#define TWPT_GRAY 1
#define TWPT_RGB 2

#pragma pack(push, 2)
typedef struct {
    uint16_t MajorNum, MinorNum, Language, Country;
    char Info[34];
} TW_VERSION;

typedef struct {
    uint32_t Id;
    TW_VERSION Version;
    uint16_t ProtocolMajor, ProtocolMinor;
    uint32_t SupportedGroups;
    char Manufacturer[34], ProductFamily[34], ProductName[34];
} TW_IDENTITY;

typedef struct {
    uint16_t Cap, ConType;
    void *hContainer;
} TW_CAPABILITY;

typedef struct {
    uint16_t ItemType;
    uint32_t Item;
} TW_ONEVALUE;

typedef struct {
    uint16_t ItemType;
    uint32_t NumItems, CurrentIndex, DefaultIndex;
    uint8_t ItemList[1];
} TW_ENUMERATION;

typedef struct {
    uint16_t ShowUI, ModalUI;
    void *hParent;
} TW_USERINTERFACE;

typedef struct {
    void *pEvent;
    uint16_t TWMessage;
} TW_EVENT;

typedef struct {
    uint16_t Count;
    uint32_t EOJ, Reserved;
} TW_PENDINGXFERS;

typedef struct {
    uint16_t ConditionCode, Reserved;
} TW_STATUS;
#pragma pack(pop)

#define SHEETS 2
#define PAGE_WIDTH_INCH 3
#define PAGE_HEIGHT_INCH 4

/* TWAIN states: 3 manager open, 4 source open, 5 source enabled, 6 transfer ready, 7 transferring */
static int state = 1;
static uint16_t condition = TWCC_SUCCESS;
static uint32_t appId;

/* the source's settings */
static int16_t xferCount = -1;
static uint16_t pixelType = TWPT_RGB;
static uint32_t resolution = 100; /* dpi, the same across and down */
static const uint32_t resolutions[] = {75, 100, 150, 200, 300};

/* the batch in the feeder */
static int pending;
static int pageNumber;
static int xferReadySent;

static void source_identity(TW_IDENTITY *id)
{
    memset(id, 0, sizeof(*id));
    id->Id = 2;
    id->Version.MajorNum = 1;
    id->Version.MinorNum = 0;
    strcpy(id->Version.Info, "1.0 stand-in");
    id->ProtocolMajor = DSM_VERSION2 ? 2 : 1;
    id->ProtocolMinor = DSM_VERSION2 ? 0 : 9;
    id->SupportedGroups = DG_CONTROL | DG_IMAGE | (DSM_VERSION2 ? DF_DS2 : 0);
    strcpy(id->Manufacturer, "Stand-in");
    strcpy(id->ProductFamily, "Stand-in scanner");
    strcpy(id->ProductName, "TWAIN stand-in scanner");
}

static uint16_t fail(uint16_t code)
{
    condition = code;
    return TWRC_FAILURE;
}

/* a TW_FIX32 item (Whole in the low 16 bits, Frac in the high ones) as a whole number, rounded */
static uint32_t fix32_to(uint32_t item)
{
    int16_t whole = (int16_t)(item & 0xFFFF);
    uint16_t frac = (uint16_t)(item >> 16);
    return (uint32_t)(whole + (frac >= 0x8000 ? 1 : 0));
}

static void *one_value(uint16_t type, uint32_t item)
{
    TW_ONEVALUE *v = malloc(sizeof(TW_ONEVALUE));
    if (v != NULL) {
        v->ItemType = type;
        v->Item = item;
    }
    return v;
}

/* a whole number as a TW_FIX32 item: Whole in the low 16 bits, no fraction */
static uint32_t fix32_item(uint32_t whole)
{
    return whole & 0xFFFF;
}

static void *enumeration(uint16_t type, const uint32_t *items, int count, int current, int fallback, int size)
{
    TW_ENUMERATION *e = malloc(sizeof(TW_ENUMERATION) + (size_t)(count * size));
    int i;
    if (e == NULL)
        return NULL;
    e->ItemType = type;
    e->NumItems = (uint32_t)count;
    e->CurrentIndex = (uint32_t)current;
    e->DefaultIndex = (uint32_t)fallback;
    for (i = 0; i < count; i++) {
        if (size == 2) {
            uint16_t v = (uint16_t)items[i];
            memcpy(e->ItemList + i * 2, &v, 2);
        } else {
            uint32_t v = type == TWTY_FIX32 ? fix32_item(items[i]) : items[i];
            memcpy(e->ItemList + i * 4, &v, 4);
        }
    }
    return e;
}

static int resolution_index(uint32_t dpi)
{
    int i;
    for (i = 0; i < (int)(sizeof(resolutions) / sizeof(resolutions[0])); i++)
        if (resolutions[i] == dpi)
            return i;
    return -1;
}

/* the value a MSG_SET container carries: a one-value's item, an enumeration's current item */
static int set_value(const TW_CAPABILITY *cap, uint32_t *value)
{
    if (cap->hContainer == NULL)
        return 0;
    if (cap->ConType == TWON_ONEVALUE) {
        *value = ((TW_ONEVALUE *)cap->hContainer)->Item;
        return 1;
    }
    if (cap->ConType == TWON_ENUMERATION) {
        TW_ENUMERATION *e = cap->hContainer;
        int size = e->ItemType == TWTY_UINT16 || e->ItemType == TWTY_INT16 ? 2 : 4;
        uint16_t v16;
        if (e->CurrentIndex >= e->NumItems)
            return 0;
        if (size == 2) {
            memcpy(&v16, e->ItemList + e->CurrentIndex * 2, 2);
            *value = v16;
        } else
            memcpy(value, e->ItemList + e->CurrentIndex * 4, 4);
        return 1;
    }
    return 0;
}

static uint16_t capability(uint16_t msg, TW_CAPABILITY *cap)
{
    static const uint32_t pixelTypes[] = {TWPT_GRAY, TWPT_RGB};
    uint32_t value;
    int current = msg == MSG_GETCURRENT || msg == MSG_GET;

    if (state < 4)
        return fail(TWCC_SEQERROR);
    if (msg == MSG_SET && state != 4)
        return fail(TWCC_SEQERROR);
    if (msg == MSG_RESET) {
        switch (cap->Cap) {
        case CAP_XFERCOUNT: xferCount = -1; break;
        case ICAP_PIXELTYPE: pixelType = TWPT_RGB; break;
        case ICAP_XRESOLUTION: case ICAP_YRESOLUTION: resolution = 100; break;
        default: return fail(TWCC_BADCAP);
        }
        msg = MSG_GETCURRENT;
        current = 1;
    }
    if (msg == MSG_SET) {
        if (!set_value(cap, &value))
            return fail(TWCC_BADVALUE);
        switch (cap->Cap) {
        case CAP_XFERCOUNT:
            if ((int16_t)value == 0 || (int16_t)value < -1)
                return fail(TWCC_BADVALUE);
            xferCount = (int16_t)value;
            return TWRC_SUCCESS;
        case ICAP_PIXELTYPE:
            if ((uint16_t)value != TWPT_GRAY && (uint16_t)value != TWPT_RGB)
                return fail(TWCC_BADVALUE);
            pixelType = (uint16_t)value;
            return TWRC_SUCCESS;
        case ICAP_XRESOLUTION:
        case ICAP_YRESOLUTION:
            if (resolution_index(fix32_to(value)) < 0)
                return fail(TWCC_BADVALUE);
            resolution = fix32_to(value);
            return TWRC_SUCCESS;
        default:
            return fail(TWCC_BADCAP);
        }
    }
    if (msg != MSG_GET && msg != MSG_GETCURRENT && msg != MSG_GETDEFAULT)
        return fail(TWCC_BADPROTOCOL);

    switch (cap->Cap) {
    case CAP_XFERCOUNT:
        cap->ConType = TWON_ONEVALUE;
        cap->hContainer = one_value(TWTY_INT16, (uint16_t)(current ? xferCount : -1));
        break;
    case ICAP_PIXELTYPE:
        if (msg == MSG_GET) {
            cap->ConType = TWON_ENUMERATION;
            cap->hContainer = enumeration(TWTY_UINT16, pixelTypes, 2, pixelType == TWPT_GRAY ? 0 : 1, 1, 2);
        } else {
            cap->ConType = TWON_ONEVALUE;
            cap->hContainer = one_value(TWTY_UINT16, current ? pixelType : TWPT_RGB);
        }
        break;
    case ICAP_XRESOLUTION:
    case ICAP_YRESOLUTION:
        if (msg == MSG_GET) {
            cap->ConType = TWON_ENUMERATION;
            cap->hContainer = enumeration(TWTY_FIX32, resolutions, (int)(sizeof(resolutions) / sizeof(resolutions[0])),
                                          resolution_index(resolution), resolution_index(100), 4);
        } else {
            cap->ConType = TWON_ONEVALUE;
            cap->hContainer = one_value(TWTY_FIX32, fix32_item(current ? resolution : 100));
        }
        break;
    default:
        return fail(TWCC_BADCAP);
    }
    return cap->hContainer != NULL ? TWRC_SUCCESS : fail(TWCC_LOWMEMORY);
}

/* 5 x 7 digits, one byte a row, the high five bits of the low byte */
static const uint8_t digits[10][7] = {
    {0x0E, 0x11, 0x13, 0x15, 0x19, 0x11, 0x0E}, {0x04, 0x0C, 0x04, 0x04, 0x04, 0x04, 0x0E},
    {0x0E, 0x11, 0x01, 0x02, 0x04, 0x08, 0x1F}, {0x1F, 0x02, 0x04, 0x02, 0x01, 0x11, 0x0E},
    {0x02, 0x06, 0x0A, 0x12, 0x1F, 0x02, 0x02}, {0x1F, 0x10, 0x1E, 0x01, 0x01, 0x11, 0x0E},
    {0x06, 0x08, 0x10, 0x1E, 0x11, 0x11, 0x0E}, {0x1F, 0x01, 0x02, 0x04, 0x08, 0x08, 0x08},
    {0x0E, 0x11, 0x11, 0x0E, 0x11, 0x11, 0x0E}, {0x0E, 0x11, 0x11, 0x0F, 0x01, 0x02, 0x0C},
};

/* whether pixel (x, y), counted from the top, lies on the page number drawn in the middle of the page */
static int on_number(int number, int x, int y, int width, int height)
{
    char text[12];
    int n, scale, left, top, i, cx, cy;
    text[0] = 0;
    n = 0;
    do {
        memmove(text + 1, text, (size_t)n + 1);
        text[0] = (char)('0' + number % 10);
        n++;
        number /= 10;
    } while (number > 0);
    scale = height / 21;
    if (scale * 6 * n > width * 3 / 4)
        scale = width * 3 / 4 / (6 * n);
    if (scale < 1)
        scale = 1;
    left = (width - scale * (6 * n - 1)) / 2;
    top = (height - scale * 7) / 2;
    if (x < left || y < top || y >= top + scale * 7)
        return 0;
    i = (x - left) / scale / 6;
    cx = (x - left) / scale % 6;
    cy = (y - top) / scale;
    if (i >= n || cx == 5)
        return 0;
    return (digits[text[i] - '0'][cy] >> (4 - cx)) & 1;
}

/* A bottom-up device-independent bitmap of the page: header, a grey palette for 8 bits, the rows. */
static void *make_page(int number)
{
    int width = PAGE_WIDTH_INCH * (int)resolution, height = PAGE_HEIGHT_INCH * (int)resolution;
    int bits = pixelType == TWPT_GRAY ? 8 : 24;
    int colors = bits == 8 ? 256 : 0;
    int stride = ((width * bits + 31) / 32) * 4;
    int x, y, i;
    uint8_t *dib = calloc(1, 40 + (size_t)colors * 4 + (size_t)stride * (size_t)height), *row;
    int32_t i32;
    int16_t i16;
    if (dib == NULL)
        return NULL;
    i32 = 40; memcpy(dib, &i32, 4);
    i32 = width; memcpy(dib + 4, &i32, 4);
    i32 = height; memcpy(dib + 8, &i32, 4);
    i16 = 1; memcpy(dib + 12, &i16, 2);
    i16 = (int16_t)bits; memcpy(dib + 14, &i16, 2);
    i32 = stride * height; memcpy(dib + 20, &i32, 4);
    i32 = (int32_t)(resolution / 0.0254 + 0.5); memcpy(dib + 24, &i32, 4); memcpy(dib + 28, &i32, 4);
    i32 = colors; memcpy(dib + 32, &i32, 4);
    for (i = 0; i < colors; i++)
        dib[40 + i * 4] = dib[40 + i * 4 + 1] = dib[40 + i * 4 + 2] = (uint8_t)i;
    for (y = 0; y < height; y++) {
        row = dib + 40 + colors * 4 + (size_t)(height - 1 - y) * (size_t)stride;
        for (x = 0; x < width; x++) {
            int ink = on_number(number, x, y, width, height);
            uint8_t r = (uint8_t)(x * 255 / width), g = (uint8_t)(y * 255 / height), b = (uint8_t)(96 + 64 * (number % 3));
            if (bits == 8)
                row[x] = ink ? 0 : (uint8_t)(64 + (x + y) * 191 / (width + height));
            else {
                row[x * 3] = ink ? 0 : b;
                row[x * 3 + 1] = ink ? 0 : g;
                row[x * 3 + 2] = ink ? 0 : r;
            }
        }
    }
    return dib;
}

static uint16_t source_entry(uint16_t dat, uint16_t msg, void *data)
{
    switch (dat) {
    case DAT_CAPABILITY:
        return capability(msg, data);
    case DAT_USERINTERFACE:
        if (msg == MSG_ENABLEDS) {
            /* no dialog: with or without the user interface the scan starts at once */
            if (state != 4)
                return fail(TWCC_SEQERROR);
            pending = xferCount > 0 && xferCount < SHEETS ? xferCount : SHEETS;
            pageNumber = 0;
            xferReadySent = 0;
            state = 5;
            return TWRC_SUCCESS;
        }
        if (msg == MSG_DISABLEDS) {
            if (state != 5)
                return fail(TWCC_SEQERROR);
            state = 4;
            return TWRC_SUCCESS;
        }
        return fail(TWCC_BADPROTOCOL);
    case DAT_EVENT:
        if (msg != MSG_PROCESSEVENT)
            return fail(TWCC_BADPROTOCOL);
        ((TW_EVENT *)data)->TWMessage = MSG_NULL;
        if (state == 5 && !xferReadySent && pending > 0) {
            xferReadySent = 1;
            state = 6;
            ((TW_EVENT *)data)->TWMessage = MSG_XFERREADY;
            return TWRC_DSEVENT;
        }
        return TWRC_NOTDSEVENT;
    case DAT_IMAGENATIVEXFER:
        if (msg != MSG_GET)
            return fail(TWCC_BADPROTOCOL);
        if (state != 6)
            return fail(TWCC_SEQERROR);
        *(void **)data = make_page(++pageNumber);
        if (*(void **)data == NULL)
            return fail(TWCC_LOWMEMORY);
        state = 7;
        return TWRC_XFERDONE;
    case DAT_PENDINGXFERS:
        if (msg == MSG_ENDXFER) {
            if (state != 6 && state != 7)
                return fail(TWCC_SEQERROR);
            pending--;
        } else if (msg == MSG_RESET) {
            if (state != 6)
                return fail(TWCC_SEQERROR);
            pending = 0;
        } else if (msg == MSG_GET) {
            if (state < 4)
                return fail(TWCC_SEQERROR);
        } else
            return fail(TWCC_BADPROTOCOL);
        if (msg != MSG_GET)
            state = pending > 0 ? 6 : 5;
        ((TW_PENDINGXFERS *)data)->Count = (uint16_t)(state >= 6 ? pending : 0);
        ((TW_PENDINGXFERS *)data)->EOJ = 0;
        return TWRC_SUCCESS;
    default:
        return fail(TWCC_BADPROTOCOL);
    }
}

EXPORT uint16_t DSM_Entry(TW_IDENTITY *origin, TW_IDENTITY *dest, uint32_t dg, uint16_t dat, uint16_t msg, void *data)
{
    if (origin == NULL)
        return TWRC_FAILURE;
    if (dat == DAT_STATUS) {
        if (msg != MSG_GET || data == NULL)
            return fail(TWCC_BADPROTOCOL);
        ((TW_STATUS *)data)->ConditionCode = condition;
        ((TW_STATUS *)data)->Reserved = 0;
        condition = TWCC_SUCCESS;
        return TWRC_SUCCESS;
    }
    condition = TWCC_SUCCESS;
    if (dat == DAT_PARENT) {
        if (msg == MSG_OPENDSM) {
            if (state >= 3)
                return fail(TWCC_SEQERROR);
            state = 3;
            origin->Id = appId = 1;
            if (DSM_VERSION2)
                origin->SupportedGroups |= DF_DSM2;
            return TWRC_SUCCESS;
        }
        if (msg == MSG_CLOSEDSM) {
            if (state != 3)
                return fail(TWCC_SEQERROR);
            state = 2;
            return TWRC_SUCCESS;
        }
        return fail(TWCC_BADPROTOCOL);
    }
    if (state < 3 || origin->Id != appId)
        return fail(TWCC_SEQERROR);
    if (dest != NULL) {
        TW_IDENTITY source;
        source_identity(&source);
        if (dest->Id != source.Id || state < 4)
            return fail(TWCC_BADDEST);
        if ((dg == DG_IMAGE) != (dat == DAT_IMAGENATIVEXFER))
            return fail(TWCC_BADPROTOCOL);
        return source_entry(dat, msg, data);
    }
    if (dat != DAT_IDENTITY || data == NULL)
        return fail(TWCC_BADPROTOCOL);
    switch (msg) {
    case MSG_GETFIRST:
    case MSG_GETDEFAULT:
    case MSG_USERSELECT: /* no dialog: the one source is selected */
        source_identity(data);
        return TWRC_SUCCESS;
    case MSG_GETNEXT:
        return TWRC_ENDOFLIST;
    case MSG_OPENDS: {
        TW_IDENTITY *id = data, source;
        source_identity(&source);
        if (state != 3)
            return fail(TWCC_SEQERROR);
        if (id->ProductName[0] != 0 && strcmp(id->ProductName, source.ProductName) != 0)
            return fail(TWCC_NODS);
        *id = source;
        state = 4;
        return TWRC_SUCCESS;
    }
    case MSG_CLOSEDS:
        if (state != 4)
            return fail(TWCC_SEQERROR);
        state = 3;
        return TWRC_SUCCESS;
    default:
        return fail(TWCC_BADPROTOCOL);
    }
}
