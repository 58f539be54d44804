/* Stand-in for shell32.dll on Linux: the one call the code makes, SHFileOperation, built into
 * libshell32.so for Mono's [DllImport("shell32.dll")]. It does the work by handing it on:
 * recycling to `gio trash` (the freedesktop trash, $XDG_DATA_HOME/Trash), deleting to `rm -r`,
 * copying to `cp -R` and moving to `mv`. It leaves out what the shell shows (progress,
 * confirmation and error dialogs), FO_RENAME, FOF_MULTIDESTFILES, name mappings and
 * fAnyOperationsAborted. It returns 0 when the work succeeded and a non-zero code when not. */
#include <iconv.h>
#include <spawn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>

extern char **environ;

enum { FO_MOVE = 1, FO_COPY = 2, FO_DELETE = 3 };
enum { FOF_ALLOWUNDO = 0x40 };

/* As FileOperationAPIWrapper lays out its SHFILEOPSTRUCT; strings are UTF-16. */
typedef struct {
    void *hwnd;
    uint32_t wFunc;
    const uint16_t *pFrom;
    const uint16_t *pTo;
    uint16_t fFlags;
    int32_t fAnyOperationsAborted;
    void *hNameMappings;
    const uint16_t *lpszProgressTitle;
} SHFILEOPSTRUCTW;

/* UTF-16 to UTF-8, taking count chars; the nulls inside a list stay nulls. */
static char *utf8(const uint16_t *s, size_t count)
{
    size_t inLeft = count * 2, outLeft = count * 4 + 1;
    char *in = (char *)s, *result = calloc(1, outLeft), *out = result;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);
    return result;
}

int SHFileOperationW(SHFILEOPSTRUCTW *op)
{
    const char *command[4];
    int argc = 0;
    switch (op->wFunc) {
    case FO_DELETE:
        if (op->fFlags & FOF_ALLOWUNDO) {
            command[argc++] = "gio";
            command[argc++] = "trash";
        } else {
            command[argc++] = "rm";
            command[argc++] = "-r";
        }
        break;
    case FO_COPY: command[argc++] = "cp"; command[argc++] = "-R"; break;
    case FO_MOVE: command[argc++] = "mv"; break;
    default: return 1;
    }
    command[argc++] = "--";

    /* pFrom: each path ended by a null, the list by a second null. */
    size_t count = 0;
    while (op->pFrom[count] || op->pFrom[count + 1])
        count++;
    char *from = utf8(op->pFrom, count + 1);
    char **argv = calloc(argc + count + 2, sizeof(char *));
    memcpy(argv, command, argc * sizeof(char *));
    for (char *p = from; *p; p += strlen(p) + 1)
        argv[argc++] = p;
    char *to = NULL;
    if (op->wFunc != FO_DELETE && op->pTo) {
        size_t length = 0;
        while (op->pTo[length])
            length++;
        argv[argc++] = to = utf8(op->pTo, length);
    }

    pid_t pid;
    int status = 1;
    if (posix_spawnp(&pid, argv[0], NULL, NULL, argv, environ) == 0)
        waitpid(pid, &status, 0);
    free(argv);
    free(from);
    free(to);
    return status;
}
