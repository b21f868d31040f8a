/* Part of the win32 stand-in (user32.dll.so, gdi32.dll.so): the types both libraries share. */
#include <stdint.h>

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

typedef struct { int32_t width, height, top_down; uint32_t *bits; } BITMAP;

enum { DC_DESKTOP = 1, DC_MEMORY = 2 };
typedef struct { int kind; BITMAP *selected; } DC;

/* The desktop's pixels of one row, as 32-bit BGRA (black outside every monitor). */
void standin_read_row(int x, int y, int width, uint32_t *bgra);
