/* Stand-in for kernel32.dll's GenerateConsoleCtrlEvent: CTRL_C (0) sends SIGINT and CTRL_BREAK
 * (1) sends SIGQUIT to the caller's child processes in the given process group, a group being
 * named by its first process's id (0: those in the caller's session, its console), e.g. the agent
 * a cmdlet started, whose id names its group. */
#include <dirent.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

int GenerateConsoleCtrlEvent(unsigned int event, unsigned int group)
{
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    int sent = 0;
    if (!proc || event > 1)
        return 0;
    while ((entry = readdir(proc)) != NULL) {
        char path[64];
        int pid = atoi(entry->d_name), ppid, pgrp, sid;
        FILE *stat;
        if (pid <= 0)
            continue;
        snprintf(path, sizeof path, "/proc/%d/stat", pid);
        if (!(stat = fopen(path, "r")))
            continue;
        /* pid (comm) state ppid pgrp session; comm has no ") " in the agents' names */
        if (fscanf(stat, "%*d (%*[^)]) %*c %d %d %d", &ppid, &pgrp, &sid) == 3 && ppid == getpid()
            && (group == 0 ? sid == getsid(0) : (unsigned)pgrp == group || (unsigned)pid == group))
            sent += kill(pid, event == 0 ? SIGINT : SIGQUIT) == 0;
        fclose(stat);
    }
    closedir(proc);
    return sent > 0;
}
