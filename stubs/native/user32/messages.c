/* Stand-in for the user32.dll thread message queue the mount service's COM message loop uses
 * (GetMessage, PostThreadMessage, TranslateMessage, DispatchMessage): one queue per thread id
 * (kernel32 GetCurrentThreadId, see kernel32/threads.c); GetMessage waits for a message posted to
 * the calling thread and returns 0 on WM_QUIT. */
#include <pthread.h>
#include <stdlib.h>
#include <unistd.h>
#include <sys/syscall.h>

typedef struct { void *hwnd; unsigned int message; size_t wParam; size_t lParam; unsigned int time; int x, y; } MSG;
typedef struct node { unsigned int thread; MSG msg; struct node *next; } node;

static node *queue;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t posted = PTHREAD_COND_INITIALIZER;

int PostThreadMessage(unsigned int thread, unsigned int message, size_t wParam, size_t lParam)
{
    node *n = calloc(1, sizeof *n), **end;
    n->thread = thread;
    n->msg.message = message;
    n->msg.wParam = wParam;
    n->msg.lParam = lParam;
    pthread_mutex_lock(&lock);
    for (end = &queue; *end; end = &(*end)->next);
    *end = n;
    pthread_cond_broadcast(&posted);
    pthread_mutex_unlock(&lock);
    return 1;
}

int GetMessage(MSG *msg, void *hwnd, unsigned int min, unsigned int max)
{
    unsigned int self = (unsigned int)syscall(SYS_gettid);
    node **p, *n = NULL;
    pthread_mutex_lock(&lock);
    while (!n)
    {
        for (p = &queue; *p && (*p)->thread != self; p = &(*p)->next);
        if (*p) { n = *p; *p = n->next; }
        else pthread_cond_wait(&posted, &lock);
    }
    pthread_mutex_unlock(&lock);
    *msg = n->msg;
    free(n);
    return msg->message != 0x0012; /* WM_QUIT */
}

int TranslateMessage(const MSG *msg) { return 0; }

/* Thread messages have no window to go to. */
long DispatchMessage(const MSG *msg) { return 0; }
