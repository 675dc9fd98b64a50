/* Stands in for user32.dll's system-menu calls (GetSystemMenu, EnableMenuItem) the SQL Server
 * add-in app (003) makes to grey its window's Close item while a job runs. A window's system menu
 * is a handle derived from the window (none when asked to revert); EnableMenuItem keeps each
 * item's grey/disabled state in a small table and answers the previous state, or -1 without a
 * menu. */
#include <stdint.h>

#define MF_GRAYED 1u
#define MF_DISABLED 2u
#define MF_BYPOSITION 0x400u
#define MAX_ITEMS 64

static struct { void *menu; unsigned id; unsigned state; } items[MAX_ITEMS];
static int count;

void *GetSystemMenu(void *window, int revert)
{
    return window && !revert ? (char *)window + 1 : 0;
}

int EnableMenuItem(void *menu, unsigned id, unsigned enable)
{
    if (!menu || (enable & MF_BYPOSITION))
        return -1;
    int i = 0;
    while (i < count && !(items[i].menu == menu && items[i].id == id))
        i++;
    if (i == count)
    {
        if (count == MAX_ITEMS)
            return -1;
        items[count].menu = menu;
        items[count].id = id;
        items[count++].state = 0;
    }
    int previous = (int)items[i].state;
    items[i].state = enable & (MF_GRAYED | MF_DISABLED);
    return previous;
}
