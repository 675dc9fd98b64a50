/* Stands in for user32.dll's DestroyIcon: frees an icon made by the SHGetFileInfo stand-in
 * (stubs/native/shell32), which under Mono is a libgdiplus bitmap. */
#include <dlfcn.h>

int DestroyIcon(void *icon)
{
    void *lib = dlopen("libgdiplus.so.0", RTLD_NOW | RTLD_GLOBAL);
    int (*dispose)(void *) = lib ? (int (*)(void *))dlsym(lib, "GdipDisposeImage") : 0;
    return icon && dispose && dispose(icon) == 0;
}
