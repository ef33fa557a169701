/*
 * Stand-in for the decoder library SDK\ShenGuang\VSK_OvPlayLib.dll: the OV_Play_* functions of
 * PlayerSDKLib.SDKWrapper.ShenGuangPlaySDK, which MZMPlayer and ShenGuangPlayer both call. A port
 * is opened as a stream (OV_Play_OpenStream) or on a local file (OV_Play_OpenFile, mode 2). A
 * stream port renders the frames put in while it plays (not while paused) and takes the played
 * and total time from them: the network stand-in (NSDEVNET) writes at byte 8 a frame's position
 * (ms) and at byte 12 the recording's length (s). A file port reads its file in frames of
 * STANDIN_FRAME_LEN bytes at STANDIN_FPS frames a second. Drawing and sound do nothing; a snapshot
 * writes a small file. A failing call returns FALSE (or -1 for a time); OV_Play_GetLastError tells
 * why input data was refused.
 */
#include "../../standin.h"

#define MAX_PORTS 512
#define MODE_LOCALFILE 2
#define ERR_BAD_PARAMETER 100
#define ERR_WRONG_ORDER 101
#define ERR_INVALID_PORT 103
#define SPEED_SLOW_4 1
#define SPEED_FAST_4 5

typedef struct reader {
    standin_stream s; /* first, so the thread's pointer is the reader's */
    int port;
    FILE *file;
} reader;

typedef struct {
    int mode;
    int open;
    int playing;
    int paused;
    int step;
    int sound;
    unsigned speed;
    long frames;  /* frames rendered */
    int last_frame;
    int played_ms;
    int length_s;
    long file_frames;
    reader *reader;
} port;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static port ports[MAX_PORTS];
static __thread int last_error;

/* The port, or NULL when the number is out of range (caller holds the lock). */
static port *get(int n)
{
    return n >= 0 && n < MAX_PORTS ? &ports[n] : NULL;
}

/* Renders one frame on a playing port unless it is paused; a step lets one frame through. */
static void render(port *p, const unsigned char *frame, int len, int index)
{
    if (!p->playing || (p->paused && !p->step))
        return;
    p->step = 0;
    p->frames++;
    p->last_frame = index;
    if (p->mode != MODE_LOCALFILE && len >= 16 && memcmp(frame + 1, "FRM", 3) == 0) {
        memcpy(&p->played_ms, frame + 8, 4);
        memcpy(&p->length_s, frame + 12, 4);
    } else if (p->mode == MODE_LOCALFILE) {
        p->played_ms = (int)(p->frames * 1000 / STANDIN_FPS);
    }
}

static void read_frame(standin_stream *s, unsigned char *frame, int len, int index)
{
    reader *r = (reader *)s;
    port *p;
    pthread_mutex_lock(&lock);
    p = &ports[r->port];
    if (p->playing && (!p->paused || p->step)) {
        if (fread(frame, 1, len, r->file) == 0)
            s->running = 0; /* the end of the file */
        else
            render(p, frame, len, (int)p->frames);
    }
    pthread_mutex_unlock(&lock);
}

/* Closes a port and stops its file reader; called without the lock. */
static int close_port(int n)
{
    port *p;
    reader *r;
    int was_open;
    pthread_mutex_lock(&lock);
    p = get(n);
    if (!p) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    was_open = p->open;
    r = p->reader;
    memset(p, 0, sizeof *p);
    pthread_mutex_unlock(&lock);
    if (r) {
        standin_stream_stop(&r->s);
        fclose(r->file);
        free(r);
    }
    return was_open;
}

EXPORT int OV_Play_SetStreamOpenMode(int n, int mode)
{
    port *p;
    pthread_mutex_lock(&lock);
    p = get(n);
    if (p && mode >= 0 && mode <= MODE_LOCALFILE)
        p->mode = mode;
    pthread_mutex_unlock(&lock);
    return p && mode >= 0 && mode <= MODE_LOCALFILE;
}

/* Opens (or opens again) a port for data; the mode set before stays. */
EXPORT int OV_Play_OpenStream(int n, void *header, int size, int pool_size)
{
    int mode = 0;
    if (n < 0 || n >= MAX_PORTS || pool_size <= 0)
        return 0;
    pthread_mutex_lock(&lock);
    mode = ports[n].mode;
    pthread_mutex_unlock(&lock);
    close_port(n);
    pthread_mutex_lock(&lock);
    ports[n].mode = mode;
    ports[n].open = 1;
    ports[n].speed = 3;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Opens a local file on a port in mode 2. */
EXPORT int OV_Play_OpenFile(int n, const char *path)
{
    long size = standin_file_size(path);
    reader *r;
    FILE *f;
    int ok = 0;
    if (n < 0 || n >= MAX_PORTS || size <= 0 || !(f = fopen(path, "rb")))
        return 0;
    r = calloc(1, sizeof *r);
    pthread_mutex_lock(&lock);
    if (r && ports[n].mode == MODE_LOCALFILE && !ports[n].reader) {
        r->port = n;
        r->file = f;
        r->s.emit = read_frame;
        ports[n].open = 1;
        ports[n].reader = r;
        ports[n].file_frames = (size + STANDIN_FRAME_LEN - 1) / STANDIN_FRAME_LEN;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    if (!ok) {
        fclose(f);
        free(r);
    }
    return ok;
}

EXPORT int OV_Play_InputData(int n, const unsigned char *buf, int size)
{
    port *p;
    int ok;
    pthread_mutex_lock(&lock);
    p = get(n);
    ok = p && p->open && p->mode != MODE_LOCALFILE && buf && size > 0;
    if (ok)
        render(p, buf, size, size >= 8 ? buf[4] | buf[5] << 8 | buf[6] << 16 | buf[7] << 24 : 0);
    else
        last_error = !p ? ERR_INVALID_PORT : !p->open || p->mode == MODE_LOCALFILE ? ERR_WRONG_ORDER : ERR_BAD_PARAMETER;
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Why the last OV_Play_InputData of this thread refused its data (the pool never fills here). */
EXPORT int OV_Play_GetLastError(void)
{
    return last_error;
}

/* Starts playing an open port (hWnd is not drawn on); a file port starts reading its file. */
EXPORT int OV_Play_Play(int n, void *hwnd)
{
    port *p;
    int ok;
    pthread_mutex_lock(&lock);
    p = get(n);
    ok = p && p->open;
    if (ok) {
        p->playing = 1;
        p->paused = 0;
        if (p->reader && !p->reader->s.started)
            ok = standin_stream_start(&p->reader->s);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int OV_Play_Pause(int n, int pause)
{
    port *p;
    int ok;
    pthread_mutex_lock(&lock);
    p = get(n);
    ok = p && p->playing;
    if (ok) {
        p->paused = pause != 0;
        p->step = 0;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Pauses and shows the next frame. */
EXPORT int OV_Play_FrameStep(int n)
{
    port *p;
    int ok;
    pthread_mutex_lock(&lock);
    p = get(n);
    ok = p && p->playing;
    if (ok) {
        p->paused = 1;
        p->step = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int OV_Play_SetPlaySpeed(int n, unsigned speed)
{
    port *p;
    int ok;
    pthread_mutex_lock(&lock);
    p = get(n);
    ok = p && p->playing && speed >= SPEED_SLOW_4 && speed <= SPEED_FAST_4;
    if (ok)
        p->speed = speed;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int OV_Play_Stop(int n)
{
    return close_port(n);
}

/* Seconds played, or -1. */
EXPORT int OV_Play_GetPlayedTime(int n)
{
    port *p;
    int t = -1;
    pthread_mutex_lock(&lock);
    p = get(n);
    if (p && p->open)
        t = p->played_ms / 1000;
    pthread_mutex_unlock(&lock);
    return t;
}

/* Length in seconds of the file or of the recording streamed in (0 for live), or -1. */
EXPORT int OV_Play_GetFileTime(int n)
{
    port *p;
    int t = -1;
    pthread_mutex_lock(&lock);
    p = get(n);
    if (p && p->open)
        t = p->mode == MODE_LOCALFILE ? (int)(p->file_frames / STANDIN_FPS) : p->length_s;
    pthread_mutex_unlock(&lock);
    return t;
}

/* Writes the picture on show to a file; fails before the first frame is rendered. */
EXPORT int OV_Play_GetCurrentImage(int n, const char *path)
{
    port *p;
    char what[64] = "";
    pthread_mutex_lock(&lock);
    p = get(n);
    if (p && p->open && p->frames > 0)
        snprintf(what, sizeof what, "picture, port %d, frame %d", n, p->last_frame);
    pthread_mutex_unlock(&lock);
    return what[0] && standin_write_file(path, what);
}

EXPORT int OV_Play_PlaySound(int n)
{
    port *p;
    int ok;
    pthread_mutex_lock(&lock);
    p = get(n);
    ok = p && p->open;
    if (ok)
        p->sound = 1;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int OV_Play_StopSound(int n)
{
    port *p;
    int ok;
    pthread_mutex_lock(&lock);
    p = get(n);
    ok = p && p->open;
    if (ok)
        p->sound = 0;
    pthread_mutex_unlock(&lock);
    return ok;
}
