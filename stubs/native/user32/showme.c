/* Stand-in for the user32.dll calls the user-configuration tool makes to wake its running copy
 * (RegisterWindowMessage, PostMessage). A registered message number is derived from its name, so
 * every process gets the same one in 0xC000..0xFFFF. PostMessage to HWND_BROADCAST (or a window)
 * sends an X11 ClientMessage in Mono Windows Forms' own posted-message form
 * (_SWF_PostMessageAtom: handle, message, wParam, lParam) to each top-level window on $DISPLAY,
 * addressed to its client window; libX11 is loaded at run time. Without a display it answers 0. */
#include <dlfcn.h>
#include <string.h>

typedef unsigned long XID;
typedef struct { int type; unsigned long serial; int send_event; void *display; XID window; XID message_type; int format; long l[5]; } XClientMessageEvent;
typedef union { int type; XClientMessageEvent xclient; long pad[24]; } XEvent;

unsigned int RegisterWindowMessage(const char *name)
{
    unsigned int hash = 5381;
    while (*name)
        hash = hash * 33 + (unsigned char)*name++;
    return 0xC000 + hash % 0x4000;
}

int PostMessage(void *hwnd, unsigned int msg, size_t wParam, size_t lParam)
{
    void *lib = dlopen("libX11.so.6", RTLD_LAZY), *dpy;
    void *(*open_display)(const char *) = lib ? (void *(*)(const char *))dlsym(lib, "XOpenDisplay") : 0;
    if (!open_display || !(dpy = open_display(0)))
        return 0;
#define X(name, type) ((type)dlsym(lib, name))
    XID root = X("XDefaultRootWindow", XID (*)(void *))(dpy), parent, *tops = 0, *clients = 0;
    unsigned int ntops = 0, nclients, i, j;
    XEvent ev;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = 33; /* ClientMessage */
    ev.xclient.format = 32;
    ev.xclient.message_type = X("XInternAtom", XID (*)(void *, const char *, int))(dpy, "_SWF_PostMessageAtom", 0);
    ev.xclient.l[1] = msg;
    ev.xclient.l[2] = (long)wParam;
    ev.xclient.l[3] = (long)lParam;
    X("XQueryTree", int (*)(void *, XID, XID *, XID *, XID **, unsigned int *))(dpy, root, &root, &parent, &tops, &ntops);
    for (i = 0; i < ntops; i++) {
        nclients = 0;
        X("XQueryTree", int (*)(void *, XID, XID *, XID *, XID **, unsigned int *))(dpy, tops[i], &root, &parent, &clients, &nclients);
        for (j = 0; j < nclients; j++)
            if ((size_t)hwnd == 0xffff || (XID)hwnd == clients[j]) {
                ev.xclient.window = tops[i];
                ev.xclient.l[0] = (long)clients[j];
                X("XSendEvent", int (*)(void *, XID, int, long, XEvent *))(dpy, tops[i], 0, 0, &ev);
            }
        if (clients)
            X("XFree", int (*)(void *))(clients);
    }
    if (tops)
        X("XFree", int (*)(void *))(tops);
    X("XCloseDisplay", int (*)(void *))(dpy);
    return 1;
}
