/*
 * Stand-in for user32.dll: a virtual desktop device. Its monitors are the layout the host sets from
 * its setting (StandIn.Desktop reads <product>/ProjectSettings/Desktop.json; the first monitor is the
 * primary one), it has a cursor that SetCursorPos moves within the monitors' bounds, mouse_event
 * records each button and wheel event at the cursor, and each monitor shows a pixel pattern of its
 * own (red across, green down, blue by monitor) that gdi32.dll.so copies with BitBlt.
 */
#include <pthread.h>
#include <stdlib.h>
#include "desktop.h"

#define MAX_MONITORS 16

typedef struct { uint32_t flags; int32_t data, x, y; } EVENT;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static RECT monitors[MAX_MONITORS];
static int monitor_count;
static POINT cursor;
static EVENT *events;
static int event_count, event_capacity;

typedef int (*MONITORENUMPROC)(intptr_t monitor, intptr_t dc, RECT *rect, intptr_t data);
typedef struct { int32_t cbSize; RECT rcMonitor, rcWork; uint32_t dwFlags; } MONITORINFO;

/* Host: the monitors as left, top, width, height each; with reset, the cursor and the events start over. */
void standin_set_monitors(int count, const int32_t *rects, int reset)
{
    pthread_mutex_lock(&lock);
    monitor_count = count < MAX_MONITORS ? count : MAX_MONITORS;
    for (int i = 0; i < monitor_count; i++)
    {
        const int32_t *r = rects + i * 4;
        monitors[i] = (RECT){ r[0], r[1], r[0] + r[2], r[1] + r[3] };
    }
    if (reset)
    {
        cursor = (POINT){ 0, 0 };
        event_count = 0;
    }
    pthread_mutex_unlock(&lock);
}

int standin_get_monitor(int index, RECT *rect)
{
    pthread_mutex_lock(&lock);
    int found = index >= 0 && index < monitor_count;
    if (found)
    {
        *rect = monitors[index];
    }
    pthread_mutex_unlock(&lock);
    return found;
}

/* Host: the index-th recorded mouse event (flags, wheel data, x, y); 0 past the last one. */
int standin_get_event(int index, int32_t *event)
{
    pthread_mutex_lock(&lock);
    int found = index >= 0 && index < event_count;
    if (found)
    {
        event[0] = (int32_t)events[index].flags;
        event[1] = events[index].data;
        event[2] = events[index].x;
        event[3] = events[index].y;
    }
    pthread_mutex_unlock(&lock);
    return found;
}

void standin_read_row(int x, int y, int width, uint32_t *bgra)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < width; i++)
    {
        int px = x + i;
        bgra[i] = 0xFF000000u;
        for (int m = 0; m < monitor_count; m++)
        {
            RECT r = monitors[m];
            if (px >= r.left && px < r.right && y >= r.top && y < r.bottom)
            {
                uint32_t red = (uint32_t)((px - r.left) * 256 / (r.right - r.left));
                uint32_t green = (uint32_t)((y - r.top) * 256 / (r.bottom - r.top));
                uint32_t blue = (uint32_t)(40 + 50 * m) & 0xFF;
                bgra[i] = 0xFF000000u | red << 16 | green << 8 | blue;
                break;
            }
        }
    }
    pthread_mutex_unlock(&lock);
}

int EnumDisplayMonitors(intptr_t dc, const RECT *clip, MONITORENUMPROC proc, intptr_t data)
{
    RECT copy[MAX_MONITORS];
    pthread_mutex_lock(&lock);
    int count = monitor_count;
    for (int i = 0; i < count; i++)
    {
        copy[i] = monitors[i];
    }
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < count; i++)
    {
        if (!proc(i + 1, 0, &copy[i], data))
        {
            break;
        }
    }
    return 1;
}

/* A monitor's handle is its place in the layout plus one. */
int GetMonitorInfo(intptr_t monitor, MONITORINFO *info)
{
    RECT rect;
    if (!standin_get_monitor((int)monitor - 1, &rect))
    {
        return 0;
    }
    info->rcMonitor = rect;
    info->rcWork = rect;
    info->dwFlags = monitor == 1 ? 1 : 0;
    return 1;
}

int GetCursorPos(POINT *point)
{
    pthread_mutex_lock(&lock);
    *point = cursor;
    pthread_mutex_unlock(&lock);
    return 1;
}

int SetCursorPos(int x, int y)
{
    pthread_mutex_lock(&lock);
    if (monitor_count > 0)
    {
        RECT bounds = monitors[0];
        for (int i = 1; i < monitor_count; i++)
        {
            bounds.left = monitors[i].left < bounds.left ? monitors[i].left : bounds.left;
            bounds.top = monitors[i].top < bounds.top ? monitors[i].top : bounds.top;
            bounds.right = monitors[i].right > bounds.right ? monitors[i].right : bounds.right;
            bounds.bottom = monitors[i].bottom > bounds.bottom ? monitors[i].bottom : bounds.bottom;
        }
        cursor.x = x < bounds.left ? bounds.left : x >= bounds.right ? bounds.right - 1 : x;
        cursor.y = y < bounds.top ? bounds.top : y >= bounds.bottom ? bounds.bottom - 1 : y;
    }
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Button and wheel events act at the cursor; the wheel data is a signed delta (120 a notch). */
void mouse_event(uint32_t flags, uint32_t dx, uint32_t dy, uint32_t data, uintptr_t extra)
{
    pthread_mutex_lock(&lock);
    if (event_count == event_capacity)
    {
        event_capacity = event_capacity ? event_capacity * 2 : 64;
        events = realloc(events, sizeof(EVENT) * event_capacity);
    }
    events[event_count++] = (EVENT){ flags, (flags & 0x0800) ? (int32_t)data : 0, cursor.x, cursor.y };
    pthread_mutex_unlock(&lock);
}

/* The device has no windows of its own: only the whole desktop (window 0) has a DC. */
intptr_t GetDC(intptr_t window)
{
    if (window != 0)
    {
        return 0;
    }
    DC *dc = calloc(1, sizeof(DC));
    dc->kind = DC_DESKTOP;
    return (intptr_t)dc;
}

int ReleaseDC(intptr_t window, intptr_t dc)
{
    free((DC *)dc);
    return 1;
}
