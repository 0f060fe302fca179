/* Stand-in for kernel32's Beep (the PC speaker), reached through the dllmap in src/App.config.
   It rings the terminal bell on stderr and, when ELUSBRT_BEEP_LOG names a file, adds a line
   "<frequency> <duration>" to it, then waits the duration as the speaker would. */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

int Beep(int freq, int dur)
{
    const char *log = getenv("ELUSBRT_BEEP_LOG");
    fputc('\a', stderr);
    if (log != NULL && *log != '\0') {
        FILE *f = fopen(log, "a");
        if (f != NULL) {
            fprintf(f, "%d %d\n", freq, dur);
            fclose(f);
        }
    }
    usleep((useconds_t)dur * 1000);
    return 1;
}
