/* Stands in for the product's VFS server process nwfs: the nwvfs.net stand-in serves its calls only
 * while a process of this name runs (start it with `nwfs &`). It runs until it is stopped. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
