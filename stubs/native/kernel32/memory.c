/* Stands in for kernel32.dll's RtlZeroMemory (ZeroMemory), which Mono does not provide. */
#include <string.h>

void RtlZeroMemory(void *dest, size_t size)
{
    memset(dest, 0, size);
}
