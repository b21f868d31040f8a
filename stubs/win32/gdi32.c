/*
 * Stand-in for gdi32.dll: memory DCs with 32-bit DIB sections, and BitBlt (SRCCOPY) from the
 * desktop DC of the virtual desktop device (user32.dll.so) into them, top-down or bottom-up.
 */
#include <stdlib.h>
#include "desktop.h"

#define SRCCOPY 0x00CC0020u

typedef struct
{
    uint32_t biSize;
    int32_t biWidth, biHeight;
    uint16_t biPlanes, biBitCount;
    uint32_t biCompression, biSizeImage;
    int32_t biXPelsPerMeter, biYPelsPerMeter;
    uint32_t biClrUsed, biClrImportant;
} BITMAPINFOHEADER;

/* A new memory DC holds a 1x1 stock bitmap, as on Windows. */
static uint32_t stock_pixel;
static BITMAP stock_bitmap = { 1, 1, 1, &stock_pixel };

intptr_t CreateCompatibleDC(intptr_t dc)
{
    DC *memory = calloc(1, sizeof(DC));
    memory->kind = DC_MEMORY;
    memory->selected = &stock_bitmap;
    return (intptr_t)memory;
}

intptr_t CreateDIBSection(intptr_t dc, const BITMAPINFOHEADER *info, uint32_t usage, void **bits, intptr_t section, uint32_t offset)
{
    *bits = NULL;
    if (info->biBitCount != 32 || info->biCompression != 0 || info->biWidth <= 0 || info->biHeight == 0)
    {
        return 0;
    }
    BITMAP *bitmap = calloc(1, sizeof(BITMAP));
    bitmap->width = info->biWidth;
    bitmap->top_down = info->biHeight < 0;
    bitmap->height = bitmap->top_down ? -info->biHeight : info->biHeight;
    bitmap->bits = calloc((size_t)bitmap->width * bitmap->height, 4);
    *bits = bitmap->bits;
    return (intptr_t)bitmap;
}

intptr_t SelectObject(intptr_t dc, intptr_t object)
{
    DC *memory = (DC *)dc;
    BITMAP *previous = memory->selected;
    memory->selected = (BITMAP *)object;
    return (intptr_t)previous;
}

int BitBlt(intptr_t dest, int x, int y, int width, int height, intptr_t src, int src_x, int src_y, uint32_t rop)
{
    DC *to = (DC *)dest;
    DC *from = (DC *)src;
    if (rop != SRCCOPY || to->kind != DC_MEMORY || from->kind != DC_DESKTOP)
    {
        return 0;
    }
    BITMAP *bitmap = to->selected;
    for (int row = 0; row < height; row++)
    {
        int line = y + row;
        if (line < 0 || line >= bitmap->height || x < 0 || x + width > bitmap->width)
        {
            continue;
        }
        int memory_row = bitmap->top_down ? line : bitmap->height - 1 - line;
        standin_read_row(src_x, src_y + row, width, bitmap->bits + (size_t)memory_row * bitmap->width + x);
    }
    return 1;
}

int DeleteObject(intptr_t object)
{
    BITMAP *bitmap = (BITMAP *)object;
    if (bitmap == &stock_bitmap)
    {
        return 0;
    }
    free(bitmap->bits);
    free(bitmap);
    return 1;
}

int DeleteDC(intptr_t dc)
{
    free((DC *)dc);
    return 1;
}
