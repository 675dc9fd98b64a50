/* Stands in for shell32.dll's SHGetFileInfo (icon, display name, type name, attributes of a file
 * or folder). The icon is drawn for the path found on disk: a folder, or a page coloured after
 * the file's extension (open folders lighter), 16x16 with SHGFI_SMALLICON, else 32x32. Under
 * Mono an HICON is a GDI+ bitmap, so it is made through libgdiplus (loaded by Mono already) and
 * freed by DestroyIcon (stubs/native/user32/icons.c). A path that does not exist gives 0. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

typedef struct {
    void *hIcon;
    intptr_t iIcon;
    uint32_t dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO;

#define SHGFI_ICON 0x100
#define SHGFI_SMALLICON 0x1
#define SHGFI_OPENICON 0x2
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80

static void *gdiplus(const char *name)
{
    void *lib = dlopen("libgdiplus.so.0", RTLD_NOW | RTLD_GLOBAL);
    if (!lib)
        lib = dlopen("libgdiplus.so", RTLD_NOW | RTLD_GLOBAL);
    return lib ? dlsym(lib, name) : NULL;
}

static void *draw(int size, int folder, uint32_t colour)
{
    int (*create)(int, int, int, int, void *, void **) = gdiplus("GdipCreateBitmapFromScan0");
    int (*set)(void *, int, int, uint32_t) = gdiplus("GdipBitmapSetPixel");
    void *bitmap = NULL;
    if (!create || !set || create(size, size, 0, 0x26200A /* 32bpp ARGB */, NULL, &bitmap) != 0)
        return NULL;
    int u = size / 16;
    for (int y = 0; y < size; y++)
        for (int x = 0; x < size; x++) {
            int inside = folder ? (y >= 3 * u && y < 14 * u && x < 15 * u) && (y >= 5 * u || x < 7 * u)
                                : (x >= 3 * u && x < 13 * u && y < 15 * u);
            int edge = inside && (x == 0 || y == 0 || x == size - 1 || y == 15 * u - 1 ||
                                  (folder ? y == 3 * u || x == 15 * u - 1 : x == 3 * u || x == 13 * u - 1));
            set(bitmap, x, y, !inside ? 0 : edge ? 0xFF404040 : colour);
        }
    return bitmap;
}

intptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, unsigned int size, unsigned int flags)
{
    struct stat st;
    (void)attributes;
    (void)size;
    if (!path || stat(path, &st) != 0)
        return 0;
    int folder = S_ISDIR(st.st_mode);
    const char *name = strrchr(path, '/'), *dot;
    name = name && name[1] ? name + 1 : path;
    dot = folder ? NULL : strrchr(name, '.');
    uint32_t hash = 5381;
    for (const char *p = dot ? dot + 1 : ""; *p; p++)
        hash = hash * 33 + (*p | 0x20);
    uint32_t colour = folder ? 0xFFE8C040 : dot ? 0xFF808080 | (hash & 0x7F7F7F) : 0xFFF8F8F8;
    if (folder && (flags & SHGFI_OPENICON))
        colour = 0xFFF8E090;
    memset(info, 0, sizeof *info);
    info->dwAttributes = folder ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
    snprintf(info->szDisplayName, sizeof info->szDisplayName, "%s", name);
    if (folder)
        snprintf(info->szTypeName, sizeof info->szTypeName, "File folder");
    else
        snprintf(info->szTypeName, sizeof info->szTypeName, "%s%sFile", dot ? dot + 1 : "", dot ? " " : "");
    if (flags & SHGFI_ICON) {
        info->hIcon = draw(flags & SHGFI_SMALLICON ? 16 : 32, folder, colour);
        if (!info->hIcon)
            return 0;
    }
    return 1;
}
