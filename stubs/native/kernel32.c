/* Stand-in for the Windows kernel32 calls that PipeUtil makes (not the real kernel32).
 * A named pipe \\.\pipe\NAME is a FIFO called NAME in the temp folder. Each WriteFile is one
 * message (a length word, then the bytes, written at once), so ReadFile returns one message as a
 * message-mode pipe does: a message longer than its buffer fills the buffer and fails with
 * ERROR_MORE_DATA, and the next call goes on with the rest. The server end never blocks: ReadFile
 * fails with ERROR_PIPE_LISTENING before a writer came, ERROR_NO_DATA when no data waits and
 * ERROR_BROKEN_PIPE once the writer has closed. A failure also sets errno to its code, which is
 * where Mono takes the last error of a call declared with SetLastError. */
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_PARAMETER 87
#define ERROR_BROKEN_PIPE 109
#define ERROR_NO_DATA 232
#define ERROR_PIPE_BUSY 231
#define ERROR_MORE_DATA 234
#define ERROR_PIPE_LISTENING 536
#define MAX_HANDLES 1024

static int last_error;
static struct { char path[PATH_MAX]; int server, writer_seen; uint32_t left; } handles[MAX_HANDLES];

static void fifo_path(const char *name, char *path)
{
    const char *tmp = getenv("TMPDIR"), *slash = strrchr(name, '\\');
    snprintf(path, PATH_MAX, "%s/%s", tmp && *tmp ? tmp : "/tmp", slash ? slash + 1 : name);
}

int GetLastError(void) { return last_error; }

static int fail(int code)
{
    last_error = errno = code;
    return 0;
}

int CreateNamedPipeA(const char *name, unsigned openMode, unsigned pipeMode, int maxInstances,
                     int outSize, int inSize, int timeout, int security)
{
    char path[PATH_MAX];
    fifo_path(name, path);
    unlink(path);
    int fd = mkfifo(path, 0600) == 0 ? open(path, O_RDONLY | O_NONBLOCK) : -1;
    if (fd < 0 || fd >= MAX_HANDLES) {
        fail(ERROR_FILE_NOT_FOUND);
        return -1;
    }
    strcpy(handles[fd].path, path);
    handles[fd].server = 1;
    handles[fd].writer_seen = 0;
    handles[fd].left = 0;
    return fd;
}

int CreateFileA(const char *name, unsigned access, unsigned share, int security,
                unsigned disposition, unsigned flags, int templateFile)
{
    char path[PATH_MAX];
    fifo_path(name, path);
    int fd = open(path, O_WRONLY | O_NONBLOCK);
    if (fd < 0 || fd >= MAX_HANDLES) {
        fail(errno == ENXIO ? ERROR_PIPE_BUSY : ERROR_FILE_NOT_FOUND);
        return -1;
    }
    fcntl(fd, F_SETFL, 0);
    handles[fd].server = 0;
    return fd;
}

/* No overlapped writes here, so the count written must have somewhere to go. */
int WriteFile(int h, const void *buffer, int count, int *written, void *overlapped)
{
    char frame[PIPE_BUF];
    uint32_t length = (uint32_t)count;
    if (written == NULL)
        return fail(ERROR_INVALID_PARAMETER);
    *written = 0;
    if (count < 0 || count > (int)(sizeof frame - sizeof length))
        return fail(ERROR_NO_DATA);
    memcpy(frame, &length, sizeof length);
    memcpy(frame + sizeof length, buffer, count);
    if (write(h, frame, sizeof length + count) < 0)
        return fail(ERROR_BROKEN_PIPE);
    *written = count;
    return 1;
}

int ReadFile(int h, void *buffer, int count, int *read_count, void *overlapped)
{
    *read_count = 0;
    if (h < 0 || h >= MAX_HANDLES)
        return fail(ERROR_BROKEN_PIPE);
    if (handles[h].left == 0) {
        uint32_t length;
        ssize_t n = read(h, &length, sizeof length);
        if (n == 0)
            return fail(handles[h].writer_seen ? ERROR_BROKEN_PIPE : ERROR_PIPE_LISTENING);
        handles[h].writer_seen = 1;
        if (n < 0)
            return fail(ERROR_NO_DATA);
        handles[h].left = length;
    }
    uint32_t want = handles[h].left < (uint32_t)count ? handles[h].left : (uint32_t)count;
    ssize_t n = want ? read(h, buffer, want) : 0;
    if (n < 0)
        return fail(ERROR_NO_DATA);
    handles[h].left -= (uint32_t)n;
    *read_count = (int)n;
    return handles[h].left ? fail(ERROR_MORE_DATA) : 1;
}

int FlushFileBuffers(int h)
{
    /* A FIFO keeps what was written for its reader after the writer closes: nothing to wait for. */
    return 1;
}

int CloseHandle(int h)
{
    if (h < 0 || h >= MAX_HANDLES || close(h) != 0)
        return 0;
    if (handles[h].server)
        unlink(handles[h].path);
    handles[h].server = 0;
    return 1;
}
