/*
 * Stand-in for the SX801 recorder's player library (SDK\Howell\HWPlay.dll, the hwplay_* functions
 * of PlayerSDKLib.SDKWrapper.HowellSDK). Nothing is decoded or drawn: a player keeps the frames it
 * was given (a stream fed with hwplay_input_data after the header of HWNetSDK.c, or a local file
 * read whole: its size gives the frames) and plays them on a clock, STANDIN_FPS frames a second
 * times the speed, while it plays and is not paused. Frame numbers count from 1. A frame's OSD
 * time comes from the stream header, or for a file from the yyyyMMddHHmmss its name begins with
 * (else its modification time less its length). Key frames (frame type 1, other frames 2) are the
 * frames tagged as such by standin_frame.
 */
#include "../../standin.h"

#define MAX_PLAYERS 64
#define HEAD_LEN 40
#define HEAD_MAGIC 0x31445748 /* the header of HWNetSDK.c: magic, frame length, fps, time lo/hi, ms per frame, frames */
#define VIDEO_WIDTH 1280
#define VIDEO_HEIGHT 720

typedef struct {
    unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct { int frame_type, frame_num, frame_len; } frame_info;
typedef struct { int left, top, right, bottom; } tagRECT;

typedef struct {
    int handle;
    int local;
    int count, cap;
    int *index;          /* the stream's frame index of each frame */
    unsigned char *key;  /* 1 for a key frame */
    int total;           /* frames the stream announced (0: live), or the file's */
    int ended;           /* a local file, or a stream whose end came */
    long long begin_ms;  /* OSD time of index 0, ms of recorder wall time */
    int frame_ms;
    int buffer_frames;
    int playing, paused;
    double speed, pos, mark;
    int color[4];
} player;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static player *players[MAX_PLAYERS];
static int next_handle;

static double now_s(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

/* The frame being shown (0-based): it moves with the clock while playing, up to the last frame. */
static double position(player *p)
{
    double x = p->pos;
    if (p->count == 0)
        return 0;
    if (p->playing && !p->paused)
        x += (now_s() - p->mark) * STANDIN_FPS * p->speed;
    if (x > p->count - 1)
        x = p->count - 1;
    return x < 0 ? 0 : x;
}

static void settle(player *p)
{
    p->pos = position(p);
    p->mark = now_s();
}

static int append(player *p, int index, int key)
{
    if (p->count == p->cap) {
        int cap = p->cap ? p->cap * 2 : 256;
        int *i = realloc(p->index, cap * sizeof *i);
        unsigned char *k = i ? realloc(p->key, cap) : NULL;
        if (i)
            p->index = i;
        if (!k)
            return 0;
        p->key = k;
        p->cap = cap;
    }
    p->index[p->count] = index;
    p->key[p->count++] = (unsigned char)key;
    return 1;
}

static int add_player(player *p)
{
    int tries, h = -1;
    p->speed = 1;
    p->mark = now_s();
    pthread_mutex_lock(&lock);
    for (tries = 0; tries < MAX_PLAYERS && h < 0; tries++) {
        int n = next_handle++ & 0x7fffffff;
        if (!players[n % MAX_PLAYERS])
            h = n;
    }
    if (h >= 0) {
        p->handle = h;
        players[h % MAX_PLAYERS] = p;
    }
    pthread_mutex_unlock(&lock);
    if (h < 0) {
        free(p->index);
        free(p->key);
        free(p);
    }
    return h;
}

/* The player of a handle with the lock held, or NULL with it released. */
static player *lock_player(int handle)
{
    player *p;
    pthread_mutex_lock(&lock);
    p = handle >= 0 ? players[handle % MAX_PLAYERS] : NULL;
    if (p && p->handle == handle)
        return p;
    pthread_mutex_unlock(&lock);
    return NULL;
}

#define WITH_PLAYER(handle, body)          \
    do {                                   \
        player *p = lock_player(handle);   \
        int ok = p != NULL;                \
        if (p) {                           \
            body;                          \
            pthread_mutex_unlock(&lock);   \
        }                                  \
        return ok;                         \
    } while (0)

EXPORT int hwplay_open_stream(int *head, int len, int buffer_size, int mode)
{
    player *p;
    if (!head || len < HEAD_LEN || head[0] != HEAD_MAGIC || head[1] != STANDIN_FRAME_LEN || mode < 0 || mode > 1)
        return -1;
    p = calloc(1, sizeof *p);
    p->begin_ms = ((long long)head[4] << 32 | (unsigned int)head[3]) * 1000LL;
    p->frame_ms = head[5];
    p->total = head[6];
    p->buffer_frames = buffer_size / STANDIN_FRAME_LEN > 0 ? buffer_size / STANDIN_FRAME_LEN : 1;
    return add_player(p);
}

/* Start of a local file: the time its name begins with, as the program names its recordings. */
static long long file_begin_ms(const char *path, int frames)
{
    const char *name = strrchr(path, '/'), *b = strrchr(path, '\\');
    struct stat st;
    struct tm t;
    int i, v[6];
    name = b > name ? b + 1 : name ? name + 1 : path;
    for (i = 0; i < 14 && name[i] >= '0' && name[i] <= '9'; i++)
        ;
    if (i == 14 && sscanf(name, "%4d%2d%2d%2d%2d%2d", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5]) == 6)
        return standin_mktime(v[0], v[1], v[2], v[3], v[4], v[5]) * 1000LL;
    stat(path, &st);
    localtime_r(&st.st_mtime, &t);
    return standin_mktime(t.tm_year + 1900, t.tm_mon + 1, t.tm_mday, t.tm_hour, t.tm_min, t.tm_sec) * 1000LL - frames * 1000LL / STANDIN_FPS;
}

/*
 * Reads the file whole. Frames are STANDIN_FRAME_LEN bytes; what is left over (a downloaded file's
 * header) stands before them.
 */
EXPORT int hwplay_open_local_file(const char *path)
{
    long size = standin_file_size(path);
    unsigned char tag[4];
    player *p;
    FILE *f;
    int i, frames;
    if (size < STANDIN_FRAME_LEN || !(f = fopen(path, "rb")))
        return -1;
    frames = (int)(size / STANDIN_FRAME_LEN);
    p = calloc(1, sizeof *p);
    for (i = 0; i < frames; i++) {
        if (fseek(f, size % STANDIN_FRAME_LEN + (long)i * STANDIN_FRAME_LEN, SEEK_SET) != 0 || fread(tag, 1, 4, f) != 4 ||
            !append(p, i, memcmp(tag, "IFRM", 4) == 0))
            break;
    }
    fclose(f);
    if (i < frames) {
        free(p->index);
        free(p->key);
        free(p);
        return -1;
    }
    p->local = p->ended = 1;
    p->total = frames;
    p->frame_ms = 1000 / STANDIN_FPS;
    p->begin_ms = file_begin_ms(path, frames);
    return add_player(p);
}

EXPORT int hwplay_stop(int handle)
{
    player *p = lock_player(handle);
    if (!p)
        return 0;
    players[handle % MAX_PLAYERS] = NULL;
    pthread_mutex_unlock(&lock);
    free(p->index);
    free(p->key);
    free(p);
    return 1;
}

/* Drawing into the window is left out; the clock starts. */
EXPORT int hwplay_play(int handle, void *hwnd)
{
    WITH_PLAYER(handle, settle(p); p->playing = 1);
}

EXPORT int hwplay_pause(int handle, int pause)
{
    WITH_PLAYER(handle, settle(p); p->paused = pause != 0);
}

/*
 * Takes one frame of the stream, or (length 0) its end. Refused when the frames not yet shown
 * fill the buffer, or when the data is not a frame.
 */
EXPORT int hwplay_input_data(int handle, unsigned char *buffer, int len)
{
    player *p = lock_player(handle);
    int ok = 0;
    if (!p)
        return 0;
    if (len == 0 && !p->local) {
        p->ended = ok = 1;
    } else if (!p->local && buffer && len >= 8 && (memcmp(buffer, "IFRM", 4) == 0 || memcmp(buffer, "PFRM", 4) == 0) &&
               p->count - 1 - position(p) < p->buffer_frames) {
        settle(p);
        ok = append(p, buffer[4] | buffer[5] << 8 | buffer[6] << 16 | buffer[7] << 24, buffer[0] == 'I');
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int hwplay_start_color_adjust(int handle)
{
    WITH_PLAYER(handle, );
}

EXPORT int hwplay_set_color_value(int handle, int brightness, int contrast, int saturation, int hue)
{
    WITH_PLAYER(handle, p->color[0] = brightness; p->color[1] = contrast; p->color[2] = saturation; p->color[3] = hue);
}

EXPORT int hwplay_get_color_value(int handle, int *brightness, int *contrast, int *saturation, int *hue)
{
    WITH_PLAYER(handle, *brightness = p->color[0]; *contrast = p->color[1]; *saturation = p->color[2]; *hue = p->color[3]);
}

/* One frame on or back, leaving the player paused; fails at either end. */
static int step(int handle, int by)
{
    player *p = lock_player(handle);
    int ok, to;
    if (!p)
        return 0;
    settle(p);
    p->paused = 1;
    to = (int)p->pos + by;
    ok = p->count > 0 && to >= 0 && to < p->count;
    if (ok)
        p->pos = to;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int hwplay_step_froward(int handle)
{
    return step(handle, 1);
}

EXPORT int hwplay_step_back(int handle)
{
    return step(handle, -1);
}

EXPORT int hwplay_set_speed(int handle, float speed)
{
    if (!(speed > 0))
        return 0;
    WITH_PLAYER(handle, settle(p); p->speed = speed);
}

static int total_frames(player *p)
{
    return p->total > p->count ? p->total : p->count;
}

/* Position in percent: 0 at the first frame, 100 at the last. */
EXPORT int hwplay_get_pos(int handle, int *pos)
{
    WITH_PLAYER(handle, *pos = total_frames(p) > 1 ? (int)(position(p) * 100 / (total_frames(p) - 1)) : 0);
}

/* Goes to a frame by percent; a stream only as far as it came. */
EXPORT int hwplay_set_pos(int handle, int pos)
{
    player *p;
    int ok, to;
    if (pos < 0 || pos > 100 || !(p = lock_player(handle)))
        return 0;
    to = (int)((long long)pos * (total_frames(p) - 1) / 100);
    ok = p->count > 0 && to < p->count;
    if (ok) {
        p->pos = to;
        p->mark = now_s();
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Lengths in playing time, STANDIN_FPS frames a second. */
EXPORT int hwplay_get_total_msec(int handle, int *msec)
{
    WITH_PLAYER(handle, *msec = (int)(total_frames(p) * 1000LL / STANDIN_FPS));
}

EXPORT int hwplay_get_played_msec(int handle, int *msec)
{
    WITH_PLAYER(handle, *msec = (int)(position(p) * 1000 / STANDIN_FPS));
}

EXPORT int hwplay_get_current_frame(int handle, int *frame)
{
    WITH_PLAYER(handle, *frame = p->count ? (int)position(p) + 1 : 0);
}

EXPORT int hwplay_get_total_frame(int handle, int *frames)
{
    WITH_PLAYER(handle, *frames = total_frames(p));
}

EXPORT int hwplay_set_frame(int handle, int frame)
{
    player *p = lock_player(handle);
    int ok;
    if (!p)
        return 0;
    ok = frame >= 1 && frame <= p->count;
    if (ok) {
        p->pos = frame - 1;
        p->mark = now_s();
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

static long long frame_time_ms(player *p)
{
    return p->begin_ms + (p->count ? (long long)p->index[(int)position(p)] * p->frame_ms : 0);
}

/* Time of the frame shown (of the start before the first frame). */
EXPORT int hwplay_get_osd(int handle, SYSTEMTIME *sys)
{
    long long ms;
    struct tm t;
    player *p;
    if (!sys || !(p = lock_player(handle)))
        return 0;
    ms = frame_time_ms(p);
    pthread_mutex_unlock(&lock);
    t = standin_tm((time_t)(ms / 1000));
    sys->wYear = (unsigned short)(t.tm_year + 1900);
    sys->wMonth = (unsigned short)(t.tm_mon + 1);
    sys->wDayOfWeek = (unsigned short)t.tm_wday;
    sys->wDay = (unsigned short)t.tm_mday;
    sys->wHour = (unsigned short)t.tm_hour;
    sys->wMinute = (unsigned short)t.tm_min;
    sys->wSecond = (unsigned short)t.tm_sec;
    sys->wMilliseconds = (unsigned short)(ms % 1000);
    return 1;
}

/* Writes a small file naming the frame shown and its time. */
EXPORT int hwplay_save_to_jpg(int handle, const char *path, int quality)
{
    char what[96];
    long long ms;
    int frame;
    player *p = lock_player(handle);
    if (!p)
        return 0;
    frame = p->count ? (int)position(p) + 1 : 0;
    ms = frame_time_ms(p);
    pthread_mutex_unlock(&lock);
    snprintf(what, sizeof what, "snapshot of frame %d at %lld ms, quality %d", frame, ms, quality);
    return standin_write_file(path, what);
}

EXPORT int hwplay_set_scale(int handle, const char *scale)
{
    WITH_PLAYER(handle, );
}

/* No window messages here: the end of a file shows in hwplay_is_idx_end and the position. */
EXPORT int hwplay_set_file_end_msg(int handle, void *hwnd, unsigned int msg)
{
    WITH_PLAYER(handle, );
}

EXPORT int hwplay_get_video_size(int handle, int *width, int *height)
{
    WITH_PLAYER(handle, *width = VIDEO_WIDTH; *height = VIDEO_HEIGHT);
}

EXPORT int hwplay_zoom_rect(int handle, int enable, tagRECT *dst, tagRECT *src)
{
    WITH_PLAYER(handle, );
}

/* Whether the player holds its data to the end: a local file, or a stream whose end came. */
EXPORT int hwplay_is_idx_end(int handle)
{
    WITH_PLAYER(handle, ok = p->ended);
}

/* Mode 0: value is a frame number. */
EXPORT int hwplay_get_frame_info(int handle, int mode, int value, frame_info *fr)
{
    player *p = lock_player(handle);
    int ok;
    if (!p)
        return 0;
    ok = fr && mode == 0 && value >= 1 && value <= p->count;
    if (ok) {
        fr->frame_type = p->key[value - 1] ? 1 : 2;
        fr->frame_num = value;
        fr->frame_len = STANDIN_FRAME_LEN;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}
