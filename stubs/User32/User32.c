/*
 * Stand-in for the Windows "User32" SendMessage that 012_ImageGear's rich-text control
 * (ImGearARTRichTextControl) calls to print a range of a rich edit box (EM_FORMATRANGE). On Linux
 * Mono looks DllImport("User32") up as libUser32.so. There is no rich edit engine here: the range is
 * neither measured nor drawn, so the answer is the first character of the range (nothing fitted);
 * the call that frees the cached formatting (lParam 0) and every other message answer 0.
 */
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

#define EM_FORMATRANGE 1081

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t cpMin, cpMax; } CHARRANGE;
typedef struct { void *hdc; void *hdcTarget; RECT rc; RECT rcPage; CHARRANGE chrg; } FORMATRANGE;

EXPORT int32_t SendMessage(void *hwnd, int32_t msg, int32_t wParam, void *lParam)
{
    (void)hwnd; (void)wParam;
    if (msg == EM_FORMATRANGE && lParam != 0)
        return ((FORMATRANGE *)lParam)->chrg.cpMin;
    return 0;
}
