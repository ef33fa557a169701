/*
 * Stand-in for the GT recorders' network library (SDK\GTSDK\GTNetSDK.dll, the SDK_* functions of
 * PlayerSDKLib.SDKWrapper.GTSDK that GTPlayer calls). The recorder is not here: each device address
 * is a recorder with DEVICE_CHANNELS channels that accepts the stand-ins' account. A search finds one
 * recording per hour of the asked window; a playback keeps its position, speed and pause state and
 * moves on while it plays; a local file plays by reading it, one second per BYTES_PER_SECOND bytes,
 * from its modification time on; a download writes a bounded number of frames to the file it is
 * given. PTZ presets, the device clock, channel names and video effects (0 to 255) are kept per
 * device, and a snapshot shows the channel name and the device time.
 * Failures follow the vendor's convention: login returns 0 (error in its out parameter), live view
 * -1, playback, download and search 0; SDK_GetLastError tells why.
 */
#include "../../standin.h"

#define MAX_DEVICES 64
#define MAX_HANDLES 256
#define DEVICE_CHANNELS 4
#define MAX_FOUND 64
#define BYTES_PER_SECOND (STANDIN_FRAME_LEN * STANDIN_FPS)
#define DOWNLOAD_FRAMES 25
#define SPEED_NORMAL 16 /* speed in sixteenths */
#define PRESETS 256
#define NAME_LEN 64

typedef struct {
    unsigned char sSerialNumber[48];
    unsigned char byAlarmInPortNum;
    unsigned char byAlarmOutPortNum;
    unsigned char byDiskNum;
    unsigned char byDVRType;
    unsigned char byChanNum;
} RVNetDeviceInfo;

typedef struct {
    int dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;
} RVNET_TIME;

typedef struct {
    int ch;
    char filename[128];
    int size;
    RVNET_TIME starttime;
    RVNET_TIME endtime;
    int driveno;
    int startcluster;
    int nRecordFileType;
    int partno;
    int hint;
} RVNET_RECORDFILE_INFO;

typedef void (*PFDisConnect)(int login, const char *ip, int port, int user);
typedef void (*PFDownloadPosCallBack)(int handle, int total, int done, int user);
typedef int (*PFDataCallBack)(int handle, int type, unsigned char *buffer, int size, int user);

enum { FREE, LOGIN, LIVE, PLAYBACK, DOWNLOAD, FIND };

/* One recorder: its settings per channel and its clock (an offset from this machine's). */
typedef struct {
    char ip[64];
    long clock_offset;
    char name[DEVICE_CHANNELS][NAME_LEN];
    int effect[DEVICE_CHANNELS][4];
    unsigned char preset[DEVICE_CHANNELS][PRESETS];
} device_t;

typedef struct {
    int kind;
    int owner; /* LOGIN: device index; others: login handle */
    int device, channel; /* LIVE */
    time_t begin, end;
    long pos_ms;
    int speed;
    int paused;
    int count, next; /* FIND */
    RVNET_RECORDFILE_INFO found[MAX_FOUND];
    FILE *file; /* DOWNLOAD, or a local file played */
    PFDataCallBack data;
    PFDownloadPosCallBack progress;
    int user;
    standin_stream stream;
} handle_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static device_t devices[MAX_DEVICES];
static int device_count;
static handle_t *handles[MAX_HANDLES]; /* handle value = index + 1 */
static int inited;
static __thread int last_error;

#define ERR_NOT_INIT 1
#define ERR_PARAM 2
#define ERR_PASSWORD 3
#define ERR_HANDLE 4
#define ERR_CHANNEL 5
#define ERR_FILE 6

static int new_handle(int kind, int owner)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++)
        if (!handles[i]) {
            handles[i] = calloc(1, sizeof(handle_t));
            handles[i]->kind = kind;
            handles[i]->owner = owner;
            handles[i]->speed = SPEED_NORMAL;
            handles[i]->stream.handle = i + 1;
            return i + 1;
        }
    last_error = ERR_PARAM;
    return 0;
}

/* The open handle of that kind, or NULL (caller holds the lock). */
static handle_t *get(int handle, int kind)
{
    if (handle < 1 || handle > MAX_HANDLES || !handles[handle - 1] || handles[handle - 1]->kind != kind) {
        last_error = ERR_HANDLE;
        return NULL;
    }
    return handles[handle - 1];
}

/* Closes a handle; its thread is stopped outside the lock. */
static int close_handle(int handle, int kind)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = get(handle, kind);
    if (h)
        handles[handle - 1] = NULL;
    pthread_mutex_unlock(&lock);
    if (!h)
        return 0;
    standin_stream_stop(&h->stream);
    if (h->file)
        fclose(h->file);
    free(h);
    return 1;
}

static time_t to_time(const RVNET_TIME *t)
{
    return standin_mktime(t->dwYear, t->dwMonth, t->dwDay, t->dwHour, t->dwMinute, t->dwSecond);
}

static RVNET_TIME from_time(time_t value)
{
    struct tm t = standin_tm(value);
    RVNET_TIME r = { t.tm_year + 1900, t.tm_mon + 1, t.tm_mday, t.tm_hour, t.tm_min, t.tm_sec };
    return r;
}

/* A login handle's channel, checked (caller holds the lock). */
static int channel_ok(int login, int channel)
{
    if (!get(login, LOGIN))
        return 0;
    if (channel < 0 || channel >= DEVICE_CHANNELS) {
        last_error = ERR_CHANNEL;
        return 0;
    }
    return 1;
}

/* The recorder of a login handle whose channel is checked, or NULL (caller holds the lock). */
static device_t *channel_device(int login, int channel)
{
    return channel_ok(login, channel) ? &devices[handles[login - 1]->owner] : NULL;
}

EXPORT int SDK_Init(PFDisConnect cb, int user)
{
    inited = 1;
    return 1;
}

/* Ends the SDK: every login, stream, search and download handle is closed. */
EXPORT void SDK_Cleanup(void)
{
    int i, kind;
    inited = 0;
    for (i = 0; i < MAX_HANDLES; i++) {
        pthread_mutex_lock(&lock);
        kind = handles[i] ? handles[i]->kind : FREE;
        pthread_mutex_unlock(&lock);
        if (kind != FREE)
            close_handle(i + 1, kind);
    }
}

EXPORT int SDK_GetLastError(void)
{
    return last_error;
}

EXPORT int SDK_Login(const char *ip, int port, const char *user, const char *password, RVNetDeviceInfo *info,
                     void *cap, int *error, int spec)
{
    int i, handle = 0;
    last_error = !inited ? ERR_NOT_INIT : !standin_valid_ip(ip) ? ERR_PARAM : !standin_account_ok(user, password) ? ERR_PASSWORD : 0;
    if (!last_error) {
        pthread_mutex_lock(&lock);
        for (i = 0; i < device_count && strcmp(devices[i].ip, ip) != 0; i++)
            ;
        if (i == device_count && device_count < MAX_DEVICES)
            standin_copy(devices[device_count++].ip, sizeof devices[0].ip, ip);
        if (i < device_count)
            handle = new_handle(LOGIN, i);
        else
            last_error = ERR_PARAM;
        pthread_mutex_unlock(&lock);
    }
    if (handle && info) {
        memset(info, 0, sizeof *info);
        snprintf((char *)info->sSerialNumber, sizeof info->sSerialNumber, "GT-%s", ip);
        info->byChanNum = DEVICE_CHANNELS;
        info->byDiskNum = 1;
    }
    if (error)
        *error = last_error;
    return handle;
}

EXPORT int SDK_Logout(int login)
{
    return close_handle(login, LOGIN);
}

EXPORT int SDK_RealPlay(int login, int channel, void *hwnd, int type, int net)
{
    int handle = 0;
    pthread_mutex_lock(&lock);
    if (channel_ok(login, channel) && (handle = new_handle(LIVE, login))) {
        handles[handle - 1]->device = handles[login - 1]->owner;
        handles[handle - 1]->channel = channel;
    }
    pthread_mutex_unlock(&lock);
    return handle ? handle : -1;
}

EXPORT int SDK_StopRealPlay(int handle)
{
    return close_handle(handle, LIVE);
}

/* The picture shows the device, the channel, its name and the device time. */
EXPORT int SDK_CapturePicture(int handle, const char *path)
{
    handle_t *h;
    char what[256];
    pthread_mutex_lock(&lock);
    h = get(handle, LIVE);
    if (h) {
        device_t *d = &devices[h->device];
        struct tm t = standin_tm(standin_now() + d->clock_offset);
        snprintf(what, sizeof what, "GT snapshot %s channel %d %s %04d-%02d-%02d %02d:%02d:%02d", d->ip, h->channel,
                 d->name[h->channel], t.tm_year + 1900, t.tm_mon + 1, t.tm_mday, t.tm_hour, t.tm_min, t.tm_sec);
    }
    pthread_mutex_unlock(&lock);
    if (!h)
        return 0;
    if (!standin_write_file(path, what)) {
        last_error = ERR_FILE;
        return 0;
    }
    return 1;
}

EXPORT int SDK_FindFile(int login, int channel, int type, const char *card, RVNET_TIME *begin, RVNET_TIME *end,
                        int byTime, int wait)
{
    time_t starts[MAX_FOUND], ends[MAX_FOUND];
    int i, n, handle = 0;
    handle_t *h;
    if (!begin || !end) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    if (channel_ok(login, channel) && (handle = new_handle(FIND, login))) {
        h = handles[handle - 1];
        n = standin_recordings(to_time(begin), to_time(end), starts, ends, MAX_FOUND);
        for (i = 0; i < n; i++) {
            RVNET_RECORDFILE_INFO *f = &h->found[i];
            f->ch = channel;
            f->starttime = from_time(starts[i]);
            f->endtime = from_time(ends[i]);
            f->size = (int)(ends[i] - starts[i]) * BYTES_PER_SECOND;
            snprintf(f->filename, sizeof f->filename, "ch%02d_%ld.dav", channel, (long)starts[i]);
        }
        h->count = n;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

/* 1 with the next recording, 0 when there are no more, -1 on a bad handle. */
EXPORT int SDK_FindNextFile(int find, RVNET_RECORDFILE_INFO *data)
{
    handle_t *h;
    int ret = -1;
    pthread_mutex_lock(&lock);
    h = get(find, FIND);
    if (h && data) {
        ret = h->next < h->count;
        if (ret)
            *data = h->found[h->next++];
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT int SDK_FindClose(int find)
{
    return close_handle(find, FIND);
}

/* A playing stream: hands each frame to the data callback and moves the position on. */
static void play_frame(standin_stream *s, unsigned char *frame, int len, int index)
{
    handle_t *h;
    PFDataCallBack data = NULL;
    int user = 0;
    pthread_mutex_lock(&lock);
    h = handles[s->handle - 1];
    if (h && &h->stream == s && !h->paused) {
        if (h->file && fseek(h->file, h->pos_ms / (1000 / STANDIN_FPS) * len, SEEK_SET) == 0)
            fread(frame, 1, (size_t)len, h->file);
        h->pos_ms += 1000L / STANDIN_FPS * h->speed / SPEED_NORMAL;
        if (h->pos_ms > (long)(h->end - h->begin) * 1000)
            h->pos_ms = (long)(h->end - h->begin) * 1000;
        data = h->data;
        user = h->user;
    }
    pthread_mutex_unlock(&lock);
    if (data)
        data(s->handle, 0, frame, len, user);
}

static int start_playback(int login, int channel, time_t begin, time_t end, PFDataCallBack data, int user)
{
    int handle = 0;
    handle_t *h;
    if (end <= begin) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    if (channel_ok(login, channel) && (handle = new_handle(PLAYBACK, login))) {
        h = handles[handle - 1];
        h->channel = channel;
        h->begin = begin;
        h->end = end;
        h->data = data;
        h->user = user;
        h->stream.emit = play_frame;
        standin_stream_start(&h->stream);
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int SDK_PlayBackByRecordFile(int login, RVNET_RECORDFILE_INFO *file, void *hwnd, PFDownloadPosCallBack pos,
                                    int posUser, PFDataCallBack data, int dataUser)
{
    if (!file) {
        last_error = ERR_PARAM;
        return 0;
    }
    return start_playback(login, file->ch, to_time(&file->starttime), to_time(&file->endtime), data, dataUser);
}

EXPORT int SDK_PlayBackByTime(int login, int channel, RVNET_TIME *begin, RVNET_TIME *end, void *hwnd,
                              PFDownloadPosCallBack pos, int posUser, PFDataCallBack data, int dataUser, int type)
{
    if (!begin || !end) {
        last_error = ERR_PARAM;
        return 0;
    }
    return start_playback(login, channel, to_time(begin), to_time(end), data, dataUser);
}

/* A local file lasts one second per BYTES_PER_SECOND bytes begun and starts at its modification time. */
EXPORT int SDK_PlayBackByLocalFile(const char *path, void *hwnd)
{
    long size = standin_file_size(path);
    int handle = 0;
    handle_t *h;
    struct stat st;
    struct tm local;
    FILE *f = size > 0 && stat(path, &st) == 0 ? fopen(path, "rb") : NULL;
    if (!f) {
        last_error = ERR_FILE;
        return 0;
    }
    localtime_r(&st.st_mtime, &local);
    pthread_mutex_lock(&lock);
    if ((handle = new_handle(PLAYBACK, 0))) {
        h = handles[handle - 1];
        h->begin = standin_mktime(local.tm_year + 1900, local.tm_mon + 1, local.tm_mday, local.tm_hour, local.tm_min, local.tm_sec);
        h->end = h->begin + (size + BYTES_PER_SECOND - 1) / BYTES_PER_SECOND;
        h->file = f;
        h->stream.emit = play_frame;
        standin_stream_start(&h->stream);
    }
    pthread_mutex_unlock(&lock);
    if (!handle)
        fclose(f);
    return handle;
}

EXPORT int SDK_StopPlayBack(int handle)
{
    return close_handle(handle, PLAYBACK);
}

enum { PAUSE, RESUME, SEEK, STEP, FAST, SLOW, NORMAL };

/* Changes a playback's state; offset is the seek target in ms. */
static int control(int handle, int what, long offset)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = get(handle, PLAYBACK);
    if (h) {
        long length = (long)(h->end - h->begin) * 1000;
        switch (what) {
        case PAUSE: h->paused = 1; break;
        case RESUME: h->paused = 0; break;
        case SEEK:
            if (offset < 0 || offset > length) {
                last_error = ERR_PARAM;
                h = NULL;
            } else {
                h->pos_ms = offset;
            }
            break;
        case STEP:
            h->paused = 1;
            if (h->pos_ms + 1000 / STANDIN_FPS <= length)
                h->pos_ms += 1000 / STANDIN_FPS;
            break;
        case FAST: if (h->speed < SPEED_NORMAL * 16) h->speed *= 2; break;
        case SLOW: if (h->speed > 1) h->speed /= 2; break;
        case NORMAL: h->speed = SPEED_NORMAL; h->paused = 0; break;
        }
    }
    pthread_mutex_unlock(&lock);
    return h != NULL;
}

EXPORT int SDK_PausePlayBack(int handle, int pause)
{
    return control(handle, pause ? PAUSE : RESUME, 0);
}

/* offsettime in seconds from the start; 0xFFFFFFFF there makes offsetbyte (into the file) count. */
EXPORT int SDK_SeekPlayBack(int handle, unsigned int offsettime, unsigned int offsetbyte)
{
    if (offsettime == 0xFFFFFFFFu)
        return control(handle, SEEK, (long)((long long)offsetbyte * 1000 / BYTES_PER_SECOND));
    return control(handle, SEEK, (long)offsettime * 1000);
}

/* One frame on, then paused; bStop resumes instead. */
EXPORT int SDK_StepPlayBack(int handle, int stop)
{
    return control(handle, stop ? RESUME : STEP, 0);
}

EXPORT int SDK_FastPlayBack(int handle)
{
    return control(handle, FAST, 0);
}

EXPORT int SDK_SlowPlayBack(int handle)
{
    return control(handle, SLOW, 0);
}

EXPORT int SDK_NormalPlayBack(int handle)
{
    return control(handle, NORMAL, 0);
}

EXPORT int SDK_GetPlayBackOsdTime(int handle, RVNET_TIME *osd, RVNET_TIME *begin, RVNET_TIME *end)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = get(handle, PLAYBACK);
    if (h && osd && begin && end) {
        *osd = from_time(h->begin + h->pos_ms / 1000);
        *begin = from_time(h->begin);
        *end = from_time(h->end);
    }
    pthread_mutex_unlock(&lock);
    return h != NULL;
}

/* A downloading stream: writes each frame to the file, then reports the end. */
static void download_frame(standin_stream *s, unsigned char *frame, int len, int index)
{
    handle_t *h;
    PFDownloadPosCallBack progress = NULL;
    int user = 0;
    pthread_mutex_lock(&lock);
    h = handles[s->handle - 1];
    if (h && &h->stream == s) {
        fwrite(frame, 1, len, h->file);
        fflush(h->file);
        progress = h->progress;
        user = h->user;
    }
    pthread_mutex_unlock(&lock);
    if (progress)
        progress(s->handle, DOWNLOAD_FRAMES * len, (index + 1) * len, user);
}

EXPORT int SDK_DownloadByRecordFile(int login, RVNET_RECORDFILE_INFO *file, const char *path, PFDownloadPosCallBack pos,
                                    int user)
{
    int handle = 0;
    handle_t *h;
    FILE *f;
    if (!file || !path || !*path) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    if (channel_ok(login, file->ch)) {
        if (!(f = fopen(path, "wb"))) {
            last_error = ERR_FILE;
        } else if (!(handle = new_handle(DOWNLOAD, login))) {
            fclose(f);
        } else {
            h = handles[handle - 1];
            h->file = f;
            h->progress = pos;
            h->user = user;
            h->stream.limit = DOWNLOAD_FRAMES;
            h->stream.emit = download_frame;
            standin_stream_start(&h->stream);
        }
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int SDK_StopDownload(int handle)
{
    return close_handle(handle, DOWNLOAD);
}

/*
 * Commands 0-9 (move, zoom, focus, iris) and 32-35 (diagonal moves) start with a speed of 1 to 8 in
 * param, or stop; 11 sets the preset param (1 to 255), 10 goes to it once it is set.
 */
EXPORT int SDK_PTZControl(int login, int channel, int command, int param, int stop)
{
    device_t *d;
    int ok = 0;
    pthread_mutex_lock(&lock);
    d = channel_device(login, channel);
    if (d) {
        if ((command >= 0 && command <= 9) || (command >= 32 && command <= 35))
            ok = stop || (param >= 1 && param <= 8);
        else if ((command == 10 || command == 11) && param >= 1 && param < PRESETS) {
            ok = command == 11 || d->preset[channel][param];
            if (command == 11)
                d->preset[channel][param] = 1;
        }
        if (!ok)
            last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Sets the device clock, which then runs on from the time set. */
EXPORT int SDK_SetupDeviceTime(int login, RVNET_TIME *t)
{
    handle_t *h;
    int ok = 0;
    pthread_mutex_lock(&lock);
    h = get(login, LOGIN);
    if (h && t && t->dwYear >= 1970 && t->dwMonth >= 1 && t->dwMonth <= 12 && t->dwDay >= 1 && t->dwDay <= 31 &&
        t->dwHour >= 0 && t->dwHour < 24 && t->dwMinute >= 0 && t->dwMinute < 60 && t->dwSecond >= 0 && t->dwSecond < 60) {
        devices[h->owner].clock_offset = (long)(to_time(t) - standin_now());
        ok = 1;
    } else if (h) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int SDK_SetupChannelName(int login, int channel, const char *name)
{
    device_t *d;
    int ok = 0;
    pthread_mutex_lock(&lock);
    d = channel_device(login, channel);
    if (d && name && *name && strlen(name) < NAME_LEN) {
        standin_copy(d->name[channel], NAME_LEN, name);
        ok = 1;
    } else if (d) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Brightness, contrast, saturation and hue, each 0 to 255. */
EXPORT int SDK_SetVideoEffect(int login, int channel, int bright, int contrast, int saturation, int hue)
{
    device_t *d;
    int i, ok = 0, value[4] = { bright, contrast, saturation, hue };
    pthread_mutex_lock(&lock);
    d = channel_device(login, channel);
    for (i = 0; d && i < 4 && value[i] >= 0 && value[i] <= 255; i++)
        ;
    if (d && i == 4) {
        memcpy(d->effect[channel], value, sizeof value);
        ok = 1;
    } else if (d) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int SDK_GetVideoEffect(int login, int channel, int *bright, int *contrast, int *saturation, int *hue)
{
    device_t *d;
    int value[4] = { 0, 0, 0, 0 };
    pthread_mutex_lock(&lock);
    d = channel_device(login, channel);
    if (d)
        memcpy(value, d->effect[channel], sizeof value);
    pthread_mutex_unlock(&lock);
    *bright = value[0];
    *contrast = value[1];
    *saturation = value[2];
    *hue = value[3];
    return d != NULL;
}
