/* Stand-in for the user32.dll window calls the breadcrumb generator makes to bring its running
 * copy to the front (ShowWindow, SetForegroundWindow, IsIconic). The handle is taken as an X11
 * window id on the display in $DISPLAY; libX11 is loaded at run time, so no X headers are needed
 * to build. Without a display every call answers 0. */
#include <dlfcn.h>

typedef struct { void *dpy; void *lib; } x11;
static x11 x11_open(void)
{
    x11 x = { 0, dlopen("libX11.so.6", RTLD_LAZY) };
    void *(*open_display)(const char *) = x.lib ? (void *(*)(const char *))dlsym(x.lib, "XOpenDisplay") : 0;
    x.dpy = open_display ? open_display(0) : 0;
    return x;
}
#define X(name, type) ((type)dlsym(x.lib, name))
static void x11_close(x11 x)
{
    X("XFlush", int (*)(void *))(x.dpy);
    X("XCloseDisplay", int (*)(void *))(x.dpy);
}

/* 1 when the window's WM_STATE says IconicState (3), as set by the window manager. */
int IsIconic(void *hwnd)
{
    x11 x = x11_open();
    int iconic = 0, format;
    unsigned long type, count, after;
    long *state = 0;
    if (!x.dpy)
        return 0;
    unsigned long atom = X("XInternAtom", unsigned long (*)(void *, const char *, int))(x.dpy, "WM_STATE", 1);
    if (atom && X("XGetWindowProperty", int (*)(void *, unsigned long, unsigned long, long, long, int, unsigned long,
            unsigned long *, int *, unsigned long *, unsigned long *, long **))(x.dpy, (unsigned long)hwnd, atom, 0, 1, 0,
            atom, &type, &format, &count, &after, &state) == 0 && state) {
        iconic = count > 0 && state[0] == 3;
        X("XFree", int (*)(void *))(state);
    }
    x11_close(x);
    return iconic;
}

/* SW_HIDE (0) unmaps the window; every other command maps and raises it. Returns nonzero
 * when the window was not minimised before (user32: was visible). */
int ShowWindow(void *hwnd, int cmd)
{
    int was_visible = !IsIconic(hwnd);
    x11 x = x11_open();
    if (!x.dpy)
        return 0;
    if (cmd == 0)
        X("XUnmapWindow", int (*)(void *, unsigned long))(x.dpy, (unsigned long)hwnd);
    else
        X("XMapRaised", int (*)(void *, unsigned long))(x.dpy, (unsigned long)hwnd);
    x11_close(x);
    return was_visible;
}

/* Raises the window and gives it the input focus. */
int SetForegroundWindow(void *hwnd)
{
    x11 x = x11_open();
    if (!x.dpy)
        return 0;
    X("XRaiseWindow", int (*)(void *, unsigned long))(x.dpy, (unsigned long)hwnd);
    X("XSetInputFocus", int (*)(void *, unsigned long, int, unsigned long))(x.dpy, (unsigned long)hwnd, 2 /* RevertToParent */, 0);
    x11_close(x);
    return 1;
}
