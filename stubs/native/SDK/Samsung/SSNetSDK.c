/*
 * Stand-in for the Samsung recorders' network library (SDK\Samsung\SSNetSDK.dll, the XNS_DEV_*
 * functions of PlayerSDKLib.SDKWrapper.SamsungSDK that SamsungPlayer calls). The recorder is not
 * here: each device address is a recorder with DEVICE_CHANNELS channels that accepts the stand-ins'
 * account. A search reports one recording per hour of the asked window through the message
 * callback (type SEARCHRET, nParam1 the address of the file, then -1 for the end); a playback keeps
 * the state its control codes set and hands frames to the playback data callback; a local file
 * plays by reading it, one second per BYTES_PER_SECOND bytes begun, from its modification time on;
 * a download writes a bounded number of frames to the file it is given. PTZ presets, the device
 * clock, channel names and video effects (0 to 255) are kept per device, and a snapshot shows the
 * channel name and the device time. Failures return 0 (FALSE or a 0 handle);
 * XNS_DEV_GetLastError tells why.
 * A search's results come from a thread of its own, one every SEARCH_DELAY_US.
 */
#include "../../standin.h"
#include <stdint.h>

#define MAX_DEVICES 64
#define MAX_HANDLES 256
#define MAX_FOUND 64
#define DEVICE_CHANNELS 4
#define DOWNLOAD_FRAMES 25
#define SPEED_NORMAL 16 /* speed in sixteenths */
#define CALLBACK_SEARCHRET 100
#define REC_TYPE_CONTINUOS 16
#define BYTES_PER_SECOND (STANDIN_FRAME_LEN * STANDIN_FPS)
#define PRESETS 256
#define NAME_LEN 64
#define SEARCH_DELAY_US 100000 /* the device sends one search result per 100 ms */

/* Control codes of XNS_DEV_PlayBackControl. */
enum { PLAY = 1, PLAYSTOP, PLAYPAUSE, PLAYRESTART, PLAYFAST, PLAYSLOW, PLAYNORMAL, PLAYFRAME, SETPOS };
/* Codes of XNS_DEV_PTZControl: 1-14 move, zoom, focus and iris; then the presets. */
enum { PTZ_FIRST = 1, PTZ_LAST = 14, PTZ_SETPRESET, PTZ_GOTOPRESET };

typedef struct {
    unsigned char sVersion[128];
    unsigned char byAlarmInPortNum, byAlarmOutPortNum, byDvr, byNetCam, byChanNum, byEncoderNum, byIPChanNum;
    unsigned char byRes1[24];
} LPXNS_DEV_DEVICEINFO;

typedef struct {
    int dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;
} LPXNS_DEV_TIME;

typedef struct {
    int lChannel;
    int dwFileType;
    LPXNS_DEV_TIME struStartTime;
    LPXNS_DEV_TIME struStopTime;
} LPXNS_DEV_FILECOND;

typedef void (*CallBackMessage)(int type, unsigned int device, int channel, int error, intptr_t param1, int param2);
typedef void (*CallBackDetect)(void);
typedef void (*CallBackStream)(void *context, int device, int channel, int headerSize, unsigned char *data,
                               int mediaType, int frameType, int frameTime, int dataSize, int timeStamp);

enum { FREE, LOGIN, LIVE, PLAYBACK, DOWNLOAD };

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
    int device, channel; /* device: LIVE */
    time_t begin, end;
    long pos_ms;
    int speed, paused, sound;
    CallBackStream data;
    void *context;
    FILE *file; /* DOWNLOAD, or a local file played */
    standin_stream stream;
} handle_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static device_t devices[MAX_DEVICES];
static int device_count;
static handle_t *handles[MAX_HANDLES]; /* handle value = index + 1 */
static int inited;
static CallBackMessage message;
static __thread int last_error;

#define ERR_NOT_INIT 1
#define ERR_PARAM 2
#define ERR_PASSWORD 3
#define ERR_HANDLE 4
#define ERR_CHANNEL 5
#define ERR_FILE 6

static const char *error_text[] = { "no error", "not initialised", "bad parameter", "wrong user or password",
                                    "bad handle", "no such channel", "cannot write the file" };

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

static time_t to_time(LPXNS_DEV_TIME t)
{
    return standin_mktime(t.dwYear, t.dwMonth, t.dwDay, t.dwHour, t.dwMinute, t.dwSecond);
}

static LPXNS_DEV_TIME from_time(time_t value)
{
    struct tm t = standin_tm(value);
    LPXNS_DEV_TIME r = { t.tm_year + 1900, t.tm_mon + 1, t.tm_mday, t.tm_hour, t.tm_min, t.tm_sec };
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

EXPORT int XNS_DEV_Init(void)
{
    inited = 1;
    return 1;
}

EXPORT int XNS_DEV_Cleanup(void)
{
    if (!inited) {
        last_error = ERR_NOT_INIT;
        return 0;
    }
    inited = 0;
    return 1;
}

EXPORT int XNS_DEV_GetLastError(void)
{
    return last_error;
}

/* The text is the library's own; the caller reads it and does not free it. */
EXPORT const char *XNS_DEV_ErrorString(int error)
{
    return error >= 0 && error <= ERR_FILE ? error_text[error] : "unknown error";
}

EXPORT int XNS_DEV_SetMessCallBack(CallBackMessage cbMessage, CallBackDetect cbDetect)
{
    message = cbMessage;
    return 1;
}

EXPORT int XNS_DEV_Login(const char *ip, unsigned short port, const char *user, const char *password, const char *model,
                         void *context, LPXNS_DEV_DEVICEINFO *info, int block, unsigned short httpPort)
{
    int i, handle = 0;
    last_error = !inited ? ERR_NOT_INIT : !standin_valid_ip(ip) ? ERR_PARAM : !standin_account_ok(user, password) ? ERR_PASSWORD : 0;
    if (last_error)
        return 0;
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
    if (handle && info) {
        memset(info, 0, sizeof *info);
        snprintf((char *)info->sVersion, sizeof info->sVersion, "stand-in 1.0");
        info->byChanNum = info->byEncoderNum = DEVICE_CHANNELS;
        info->byDvr = 1;
    }
    return handle;
}

EXPORT int XNS_DEV_Logout(int login)
{
    return close_handle(login, LOGIN);
}

EXPORT int XNS_DEV_StartRealPlay(int login, int channel, void *hwnd)
{
    int handle = 0;
    pthread_mutex_lock(&lock);
    if (channel_ok(login, channel) && (handle = new_handle(LIVE, login))) {
        handles[handle - 1]->device = handles[login - 1]->owner;
        handles[handle - 1]->channel = channel;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int XNS_DEV_StopRealPlay(int handle)
{
    return close_handle(handle, LIVE);
}

/* The picture shows the device, the channel, its name and the device time. */
EXPORT int XNS_DEV_SaveSnapshot(int handle, const char *path, int format)
{
    handle_t *h;
    char what[256];
    pthread_mutex_lock(&lock);
    h = get(handle, LIVE);
    if (h) {
        device_t *d = &devices[h->device];
        struct tm t = standin_tm(standin_now() + d->clock_offset);
        snprintf(what, sizeof what, "Samsung snapshot %s channel %d %s %04d-%02d-%02d %02d:%02d:%02d", d->ip, h->channel,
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

static int set_sound(int handle, int on)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = get(handle, LIVE);
    if (h)
        h->sound = on;
    pthread_mutex_unlock(&lock);
    return h != NULL;
}

EXPORT int XNS_DEV_OpenSound(int handle)
{
    return set_sound(handle, 1);
}

EXPORT int XNS_DEV_CloseSound(int handle)
{
    return set_sound(handle, 0);
}

typedef struct {
    CallBackMessage cb;
    int login;
    LPXNS_DEV_FILECOND cond;
} search_t;

/* Reports the recordings of a search's window to the message callback, then the end. */
static void *search_run(void *arg)
{
    search_t *s = (search_t *)arg;
    time_t starts[MAX_FOUND], ends[MAX_FOUND];
    int i, n = standin_recordings(to_time(s->cond.struStartTime), to_time(s->cond.struStopTime), starts, ends, MAX_FOUND);
    for (i = 0; i < n; i++) {
        LPXNS_DEV_FILECOND file = { s->cond.lChannel, REC_TYPE_CONTINUOS, from_time(starts[i]), from_time(ends[i]) };
        usleep(SEARCH_DELAY_US);
        s->cb(CALLBACK_SEARCHRET, (unsigned int)s->login, s->cond.lChannel, 0, (intptr_t)&file, 0);
    }
    s->cb(CALLBACK_SEARCHRET, (unsigned int)s->login, s->cond.lChannel, 0, -1, 0);
    free(s);
    return NULL;
}

/* Starts a search; its results come through the message callback after this returns. */
EXPORT int XNS_DEV_SearchFileByDay(int login, LPXNS_DEV_FILECOND *cond)
{
    CallBackMessage cb;
    search_t *s;
    pthread_t thread;
    int ok;
    if (!cond) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    ok = channel_ok(login, cond->lChannel);
    cb = message;
    pthread_mutex_unlock(&lock);
    if (!ok)
        return 0;
    if (cb && (s = malloc(sizeof *s))) {
        s->cb = cb;
        s->login = login;
        s->cond = *cond;
        if (pthread_create(&thread, NULL, search_run, s) == 0)
            pthread_detach(thread);
        else
            free(s);
    }
    return 1;
}

/* A playing stream: moves the position on and hands each frame to the data callback. */
static void play_frame(standin_stream *s, unsigned char *frame, int len, int index)
{
    handle_t *h;
    CallBackStream data = NULL;
    void *context = NULL;
    int device = 0, channel = 0;
    long pos = 0;
    pthread_mutex_lock(&lock);
    h = handles[s->handle - 1];
    if (h && &h->stream == s && !h->paused) {
        if (h->file && fseek(h->file, h->pos_ms / (1000 / STANDIN_FPS) * len, SEEK_SET) == 0)
            fread(frame, 1, (size_t)len, h->file);
        h->pos_ms += 1000L / STANDIN_FPS * h->speed / SPEED_NORMAL;
        if (h->pos_ms > (long)(h->end - h->begin) * 1000)
            h->pos_ms = (long)(h->end - h->begin) * 1000;
        data = h->data;
        context = h->context;
        device = h->owner;
        channel = h->channel;
        pos = h->pos_ms;
    }
    pthread_mutex_unlock(&lock);
    if (data)
        data(context, device, channel, 0, frame, 1, index % STANDIN_GOP == 0, 1000 / STANDIN_FPS, len, (int)pos);
}

EXPORT int XNS_DEV_PlayBackRemoteFile(int login, int channel, LPXNS_DEV_TIME start, LPXNS_DEV_TIME stop, void *hwnd)
{
    int handle = 0;
    handle_t *h;
    if (to_time(stop) <= to_time(start)) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    if (channel_ok(login, channel) && (handle = new_handle(PLAYBACK, login))) {
        h = handles[handle - 1];
        h->channel = channel;
        h->begin = to_time(start);
        h->end = to_time(stop);
        h->stream.emit = play_frame;
        standin_stream_start(&h->stream);
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int XNS_DEV_SetPlaybackDataCallBack(int handle, CallBackStream cb, void *user, LPXNS_DEV_TIME start, LPXNS_DEV_TIME stop)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = get(handle, PLAYBACK);
    if (h) {
        h->data = cb;
        h->context = user;
    }
    pthread_mutex_unlock(&lock);
    return h != NULL;
}

/* param: a position in percent for SETPOS; the other codes take none. PLAY goes on after PLAYPAUSE. */
EXPORT int XNS_DEV_PlayBackControl(int handle, int code, double param)
{
    handle_t *h;
    int ok = 1;
    pthread_mutex_lock(&lock);
    h = get(handle, PLAYBACK);
    if (!h) {
        ok = 0;
    } else {
        long length = (long)(h->end - h->begin) * 1000;
        switch (code) {
        case PLAY: h->paused = 0; h->speed = SPEED_NORMAL; break;
        case PLAYSTOP: h->paused = 1; h->pos_ms = 0; break;
        case PLAYPAUSE: h->paused = 1; break;
        case PLAYRESTART: h->paused = 0; h->pos_ms = 0; break;
        case PLAYFAST: if (h->speed < SPEED_NORMAL * 16) h->speed *= 2; break;
        case PLAYSLOW: if (h->speed > 1) h->speed /= 2; break;
        case PLAYNORMAL: h->speed = SPEED_NORMAL; break;
        case PLAYFRAME:
            h->paused = 1;
            if (h->pos_ms + 1000 / STANDIN_FPS <= length)
                h->pos_ms += 1000 / STANDIN_FPS;
            break;
        case SETPOS:
            if (param < 0 || param > 100)
                ok = 0;
            else
                h->pos_ms = (long)(param * length / 100 + 0.5);
            break;
        default: ok = 0;
        }
        if (!ok)
            last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* The recorder time of the frame shown. */
EXPORT int XNS_DEV_GetPlayBackOsdTime(int handle, LPXNS_DEV_TIME *osd)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = get(handle, PLAYBACK);
    if (h && osd)
        *osd = from_time(h->begin + h->pos_ms / 1000);
    pthread_mutex_unlock(&lock);
    return h && osd;
}

/* A local file lasts one second per BYTES_PER_SECOND bytes begun and starts at its modification time. */
EXPORT int XNS_DEV_PlayBackLocalFile(const char *path, void *hwnd)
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

/* Start and stop time of a local file being played; nonzero on success. */
EXPORT int XNS_DEV_PlayBackLocalFileGetTime(int handle, LPXNS_DEV_TIME *start, LPXNS_DEV_TIME *stop)
{
    handle_t *h;
    int ok;
    pthread_mutex_lock(&lock);
    h = get(handle, PLAYBACK);
    ok = h && h->file && start && stop;
    if (ok) {
        *start = from_time(h->begin);
        *stop = from_time(h->end);
    } else if (h) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Stops a remote playback or a local file. */
EXPORT int XNS_DEV_PlayBackRemoteStop(int handle)
{
    return close_handle(handle, PLAYBACK);
}

/* A downloading stream: writes each frame to the file until DOWNLOAD_FRAMES are out. */
static void download_frame(standin_stream *s, unsigned char *frame, int len, int index)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = handles[s->handle - 1];
    if (h && &h->stream == s) {
        fwrite(frame, 1, len, h->file);
        fflush(h->file);
    }
    pthread_mutex_unlock(&lock);
}

EXPORT int XNS_DEV_GetFileByTime(int login, int channel, LPXNS_DEV_TIME start, LPXNS_DEV_TIME stop, const char *path, int type)
{
    int handle = 0;
    handle_t *h;
    FILE *f;
    if (!path || !*path || to_time(stop) <= to_time(start)) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    if (channel_ok(login, channel)) {
        if (!(f = fopen(path, "wb"))) {
            last_error = ERR_FILE;
        } else if (!(handle = new_handle(DOWNLOAD, login))) {
            fclose(f);
        } else {
            h = handles[handle - 1];
            h->file = f;
            h->stream.limit = DOWNLOAD_FRAMES;
            h->stream.emit = download_frame;
            standin_stream_start(&h->stream);
        }
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int XNS_DEV_StopGetFile(int handle)
{
    return close_handle(handle, DOWNLOAD);
}

/*
 * Codes 1-14 start a move, zoom, focus or iris change with a speed of 1 to 8 in param, or stop it;
 * PTZ_SETPRESET sets the preset param (1 to 255), PTZ_GOTOPRESET goes to it once it is set.
 */
EXPORT int XNS_DEV_PTZControl(int login, int channel, int command, int param, int stop)
{
    device_t *d;
    int ok = 0;
    pthread_mutex_lock(&lock);
    d = channel_device(login, channel);
    if (d) {
        if (command >= PTZ_FIRST && command <= PTZ_LAST)
            ok = stop || (param >= 1 && param <= 8);
        else if ((command == PTZ_SETPRESET || command == PTZ_GOTOPRESET) && param >= 1 && param < PRESETS) {
            ok = command == PTZ_SETPRESET || d->preset[channel][param];
            if (command == PTZ_SETPRESET)
                d->preset[channel][param] = 1;
        }
        if (!ok)
            last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Sets the device clock, which then runs on from the time set. */
EXPORT int XNS_DEV_SetDevTime(int login, LPXNS_DEV_TIME t)
{
    handle_t *h;
    int ok = 0;
    pthread_mutex_lock(&lock);
    h = get(login, LOGIN);
    if (h && t.dwYear >= 1970 && t.dwMonth >= 1 && t.dwMonth <= 12 && t.dwDay >= 1 && t.dwDay <= 31 && t.dwHour >= 0 &&
        t.dwHour < 24 && t.dwMinute >= 0 && t.dwMinute < 60 && t.dwSecond >= 0 && t.dwSecond < 60) {
        devices[h->owner].clock_offset = (long)(to_time(t) - standin_now());
        ok = 1;
    } else if (h) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int XNS_DEV_SetChannelName(int login, int channel, const char *name)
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
EXPORT int XNS_DEV_SetVideoEffect(int login, int channel, int bright, int contrast, int saturation, int hue)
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

EXPORT int XNS_DEV_GetVideoEffect(int login, int channel, int *bright, int *contrast, int *saturation, int *hue)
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
