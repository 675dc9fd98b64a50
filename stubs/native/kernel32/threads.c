/* Stand-in for kernel32.dll GetCurrentThreadId (Mono lacks it): the calling thread's Linux thread
 * id, the id user32/messages.c queues thread messages under. */
#include <unistd.h>
#include <sys/syscall.h>

unsigned int GetCurrentThreadId(void) { return (unsigned int)syscall(SYS_gettid); }
