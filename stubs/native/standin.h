/*
 * Shared helpers of the native stand-ins in stubs/native. The vendors' recorder SDK DLLs talk to
 * devices that are not here; each DLL is replaced by a small C library that keeps its recorders in
 * memory (one per device address) and exports only the functions the project's wrappers declare.
 * Every function here is static, so each stand-in library gets its own copy and its own state.
 */
#ifndef STANDIN_H
#define STANDIN_H

#define _GNU_SOURCE
#include <arpa/inet.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* Account every stand-in accepts (the Howell one until a device is activated). */
static inline const char *standin_user(void)
{
    const char *u = getenv("STANDIN_USER");
    return u && *u ? u : "admin";
}

static inline const char *standin_password(void)
{
    const char *p = getenv("STANDIN_PASSWORD");
    return p && *p ? p : "admin123";
}

static inline int standin_account_ok(const char *user, const char *password)
{
    return user && password && strcmp(user, standin_user()) == 0 && strcmp(password, standin_password()) == 0;
}

/* A device address is a dotted IPv4 address. */
static inline int standin_valid_ip(const char *ip)
{
    struct in_addr a;
    return ip && inet_pton(AF_INET, ip, &a) == 1;
}

static inline void standin_copy(char *dst, size_t size, const char *src)
{
    if (size == 0)
        return;
    snprintf(dst, size, "%s", src ? src : "");
}

/* Calendar time without time zone or daylight saving (the recorders keep local wall time). */
static inline time_t standin_mktime(int year, int month, int day, int hour, int minute, int second)
{
    struct tm t;
    memset(&t, 0, sizeof t);
    t.tm_year = year - 1900;
    t.tm_mon = month - 1;
    t.tm_mday = day;
    t.tm_hour = hour;
    t.tm_min = minute;
    t.tm_sec = second;
    return timegm(&t);
}

static inline struct tm standin_tm(time_t value)
{
    struct tm t;
    gmtime_r(&value, &t);
    return t;
}

/* The wall clock of this machine, as a recorder's time. */
static inline time_t standin_now(void)
{
    time_t now = time(NULL);
    struct tm local;
    localtime_r(&now, &local);
    return standin_mktime(local.tm_year + 1900, local.tm_mon + 1, local.tm_mday, local.tm_hour, local.tm_min, local.tm_sec);
}

/*
 * Recordings made in a time window: one per started hour inside [begin, end), each cut to the
 * window. Returns how many were written to starts/ends.
 */
static inline int standin_recordings(time_t begin, time_t end, time_t *starts, time_t *ends, int max)
{
    int n = 0;
    time_t hour = begin - (begin % 3600);
    for (; hour < end && n < max; hour += 3600) {
        time_t s = hour < begin ? begin : hour;
        time_t e = hour + 3600 > end ? end : hour + 3600;
        if (e <= s)
            continue;
        starts[n] = s;
        ends[n] = e;
        n++;
    }
    return n;
}

/*
 * A synthetic frame: a 4-byte tag, the frame index and a byte pattern. The first frame of every
 * STANDIN_GOP frames is a key frame.
 */
#define STANDIN_GOP 25
#define STANDIN_FRAME_LEN 512
#define STANDIN_FPS 25

static inline void standin_frame(unsigned char *buf, int len, int index)
{
    int i;
    for (i = 0; i < len; i++)
        buf[i] = (unsigned char)(index + i);
    if (len >= 8) {
        memcpy(buf, (index % STANDIN_GOP) == 0 ? "IFRM" : "PFRM", 4);
        buf[4] = (unsigned char)index;
        buf[5] = (unsigned char)(index >> 8);
        buf[6] = (unsigned char)(index >> 16);
        buf[7] = (unsigned char)(index >> 24);
    }
}

/* Writes a small file at path; a snapshot's stand-in. */
static inline int standin_write_file(const char *path, const char *what)
{
    FILE *f;
    if (!path || !*path)
        return 0;
    f = fopen(path, "wb");
    if (!f)
        return 0;
    fprintf(f, "stand-in %s\n", what);
    fclose(f);
    return 1;
}

static inline long standin_file_size(const char *path)
{
    struct stat st;
    if (!path || stat(path, &st) != 0 || !S_ISREG(st.st_mode))
        return -1;
    return (long)st.st_size;
}

/*
 * A stream thread: calls emit with a synthetic frame every 1000/STANDIN_FPS ms until it is stopped,
 * or, when limit > 0, until limit frames are out; then done (if set) reports the end.
 */
typedef struct standin_stream {
    pthread_t thread;
    volatile int running;
    int started;
    int limit;
    int handle;
    void *user;
    void (*emit)(struct standin_stream *s, unsigned char *frame, int len, int index);
    void (*done)(struct standin_stream *s);
} standin_stream;

static inline void *standin_stream_run(void *arg)
{
    standin_stream *s = (standin_stream *)arg;
    unsigned char frame[STANDIN_FRAME_LEN];
    int index = 0;
    while (s->running && (s->limit <= 0 || index < s->limit)) {
        standin_frame(frame, sizeof frame, index);
        s->emit(s, frame, sizeof frame, index);
        index++;
        usleep(1000000 / STANDIN_FPS);
    }
    if (s->running && s->done)
        s->done(s);
    return NULL;
}

static inline int standin_stream_start(standin_stream *s)
{
    s->running = 1;
    if (pthread_create(&s->thread, NULL, standin_stream_run, s) != 0) {
        s->running = 0;
        return 0;
    }
    s->started = 1;
    return 1;
}

/* Stops the thread and waits for it, unless called from the stream's own callback. */
static inline void standin_stream_stop(standin_stream *s)
{
    if (!s->started)
        return;
    s->running = 0;
    if (pthread_equal(pthread_self(), s->thread))
        pthread_detach(s->thread);
    else
        pthread_join(s->thread, NULL);
    s->started = 0;
}

/* Path of a file that lies beside this library: its own file name with the last part replaced. */
static inline void standin_beside(char *out, size_t size, const char *name, const void *symbol)
{
    Dl_info info;
    const char *slash;
    out[0] = 0;
    if (!dladdr(symbol, &info) || !info.dli_fname)
        return;
    slash = strrchr(info.dli_fname, '\\');
    if (!slash)
        slash = strrchr(info.dli_fname, '/');
    if (!slash) {
        standin_copy(out, size, name);
        return;
    }
    snprintf(out, size, "%.*s%s", (int)(slash - info.dli_fname + 1), info.dli_fname, name);
}

#endif
