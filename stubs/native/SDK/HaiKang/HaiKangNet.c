/*
 * Stand-in for the HaiKang recorder network library (SDK\HaiKang\HaiKangNet.dll, the NET_DVR_*
 * functions of PlayerSDKLib.SDKWrapper.HaiKangSDK). The recorder is not here: each device address
 * is a recorder kept in memory with 16 video channels (0 to 15), their video effects and PTZ
 * presets. Logins are checked against STANDIN_USER / STANDIN_PASSWORD. Failures return -1 or
 * FALSE and leave a code for NET_DVR_GetLastError. Arming a login (NET_DVR_SetupAlarmChan_V30)
 * makes the device send two intercom button alarms (4434 with its payload, then 4391) to the
 * message callback set with NET_DVR_SetDVRMessageCallBack_V30.
 */
#include "../../standin.h"

#define MAX_DEVICES 64
#define MAX_HANDLES 128
#define CHANNELS 16
#define PRESETS 256
#define MAX_FOUND 64
#define DOWNLOAD_FRAMES 25
#define FRAME_MS (1000 / STANDIN_FPS)

/* Error codes of this stand-in (NET_DVR_GetLastError). */
#define ERR_PASSWORD 1
#define ERR_NOT_INIT 3
#define ERR_PARAM 17
#define ERR_HANDLE 18
#define ERR_NO_FILE 19
#define ERR_ORDER 20
#define ERR_FILE 21

/* Codes of NET_DVR_FindNextFile_V30. */
#define FIND_FILE 1000
#define FIND_NONE 1001
#define FIND_END 1003

/* Playback control codes, as HaiKangPlayer sends them. */
#define PLAY_START 1
#define PLAY_PAUSE 3
#define PLAY_RESUME 4
#define PLAY_FAST 5
#define PLAY_SLOW 6
#define PLAY_NORMAL 7
#define PLAY_FRAME 8
#define PLAY_SETPOS 12
#define PLAY_GETPOS 13
#define PLAY_GETTIME 14
#define PLAY_GETTOTALTIME 17
#define PLAY_SEEKTIME 18

/* Device message codes. */
#define MSG_BUTTON_DOWN 4434
#define MSG_BUTTON_DOWN2 4391

typedef struct {
    unsigned dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;
} NET_DVR_TIME;

typedef struct {
    unsigned dwChannelNum;
    unsigned dwStartChannel;
} NET_DVR_DEVICEINFO;

typedef struct {
    void *hPlayWnd;
    int lChannel;
    unsigned dwStreamType;
    unsigned dwLinkMode;
    int bBlocked;
    unsigned dwDisplayBufNum;
} NET_DVR_PREVIEWINFO;

typedef struct {
    int lChannel;
    unsigned dwFileType;
    unsigned dwIsLocked;
    unsigned dwUseCardNo;
    unsigned char sCardNumber[32];
    NET_DVR_TIME struStartTime;
    NET_DVR_TIME struStopTime;
} NET_DVR_FILECOND;

typedef struct {
    char sFileName[100];
    NET_DVR_TIME struStartTime;
    NET_DVR_TIME struStopTime;
} NET_DVR_FINDDATA_V30;

typedef struct {
    char sDeviceName[32];
    char sDeviceIP[64];
    unsigned short wLinkPort;
} NET_DVR_ALARMER;

typedef struct {
    unsigned dwSize;
} NET_BUTTON_DOWN_EXCEPTION_ALARM;

typedef struct {
    unsigned short wPicSize;
    unsigned short wPicQuality;
} NET_DVR_JPEGPARA;

_Static_assert(sizeof(NET_DVR_PREVIEWINFO) == 32, "NET_DVR_PREVIEWINFO");
_Static_assert(sizeof(NET_DVR_FILECOND) == 96, "NET_DVR_FILECOND");
_Static_assert(sizeof(NET_DVR_FINDDATA_V30) == 148, "NET_DVR_FINDDATA_V30");
_Static_assert(sizeof(NET_DVR_ALARMER) == 98, "NET_DVR_ALARMER");

typedef void (*MSGCallBack)(int command, NET_DVR_ALARMER *alarmer, char *info, unsigned len, void *user);
typedef void (*REALDATACALLBACK)(int handle, unsigned type, unsigned char *buffer, unsigned size, void *user);

typedef struct {
    char ip[64];
    unsigned effect[CHANNELS][4];
    unsigned char preset[CHANNELS][PRESETS];
} device;

typedef struct {
    device *dev;
    unsigned short port;
} session;

/* One open preview, playback, download, search or alarm channel; kind tells which. */
enum { FREE, PREVIEW, PLAYBACK, DOWNLOAD, FIND, ALARM, VOICE, LISTEN };

typedef struct {
    int kind;
    int login;
    int channel;
    standin_stream stream;
    /* preview */
    REALDATACALLBACK data_cb;
    void *data_user;
    int ptz_moving;
    /* playback */
    time_t begin;
    long total_ms, pos_ms;
    int started, paused, speed;
    FILE *file;
    /* download */
    int done;
    /* search */
    int found, next;
    time_t starts[MAX_FOUND], ends[MAX_FOUND];
    /* alarm */
    pthread_t alarm;
} slot;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static device *devices[MAX_DEVICES];
static int device_count;
static session sessions[MAX_HANDLES];
static slot *slots[MAX_HANDLES];
static int init_count;
static MSGCallBack msg_cb;
static void *msg_user;
static int sound_handle = -1;
static int client_audio;
static __thread int last_error;

static int fail(int code)
{
    last_error = code;
    return 0;
}

static device *find_device(const char *ip)
{
    int i, c;
    for (i = 0; i < device_count; i++)
        if (strcmp(devices[i]->ip, ip) == 0)
            return devices[i];
    if (device_count == MAX_DEVICES)
        return NULL;
    devices[device_count] = calloc(1, sizeof(device));
    standin_copy(devices[device_count]->ip, sizeof devices[device_count]->ip, ip);
    for (c = 0; c < CHANNELS; c++)
        devices[device_count]->effect[c][0] = devices[device_count]->effect[c][1] =
            devices[device_count]->effect[c][2] = devices[device_count]->effect[c][3] = 128;
    return devices[device_count++];
}

/* The session of a login handle, or NULL (caller holds the lock). */
static session *get_session(int login)
{
    if (login < 0 || login >= MAX_HANDLES || !sessions[login].dev) {
        last_error = ERR_HANDLE;
        return NULL;
    }
    return &sessions[login];
}

static int valid_channel(int channel)
{
    if (channel < 0 || channel >= CHANNELS) {
        last_error = ERR_PARAM;
        return 0;
    }
    return 1;
}

/* A new slot of the given kind; returns its handle or -1 (caller holds the lock). */
static int new_slot(int kind, int login)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++) {
        if (!slots[i])
            slots[i] = calloc(1, sizeof(slot));
        if (slots[i]->kind == FREE) {
            memset(slots[i], 0, sizeof(slot));
            slots[i]->kind = kind;
            slots[i]->login = login;
            slots[i]->stream.handle = i;
            slots[i]->stream.user = slots[i];
            return i;
        }
    }
    last_error = ERR_PARAM;
    return -1;
}

static slot *get_slot(int handle, int kind)
{
    if (handle < 0 || handle >= MAX_HANDLES || !slots[handle] || slots[handle]->kind != kind) {
        last_error = ERR_HANDLE;
        return NULL;
    }
    return slots[handle];
}

/* Stops a slot's stream outside the lock, then frees it. */
static int close_slot(int handle, int kind)
{
    slot *s;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, kind);
    pthread_mutex_unlock(&lock);
    if (!s)
        return 0;
    standin_stream_stop(&s->stream);
    pthread_mutex_lock(&lock);
    if (s->file)
        fclose(s->file);
    s->file = NULL;
    s->kind = FREE;
    pthread_mutex_unlock(&lock);
    return 1;
}

static void to_time(time_t value, NET_DVR_TIME *t)
{
    struct tm tm = standin_tm(value);
    t->dwYear = tm.tm_year + 1900;
    t->dwMonth = tm.tm_mon + 1;
    t->dwDay = tm.tm_mday;
    t->dwHour = tm.tm_hour;
    t->dwMinute = tm.tm_min;
    t->dwSecond = tm.tm_sec;
}

static time_t from_time(const NET_DVR_TIME *t)
{
    return standin_mktime(t->dwYear, t->dwMonth, t->dwDay, t->dwHour, t->dwMinute, t->dwSecond);
}

static void file_name(char *out, size_t size, int channel, time_t begin, time_t end)
{
    struct tm b = standin_tm(begin), e = standin_tm(end);
    snprintf(out, size, "ch%02d_%04d%02d%02d%02d%02d%02d_%04d%02d%02d%02d%02d%02d", channel,
             b.tm_year + 1900, b.tm_mon + 1, b.tm_mday, b.tm_hour, b.tm_min, b.tm_sec,
             e.tm_year + 1900, e.tm_mon + 1, e.tm_mday, e.tm_hour, e.tm_min, e.tm_sec);
}

/* Reads a recording's channel and times back from its name. */
static int parse_name(const char *name, int *channel, time_t *begin, time_t *end)
{
    int c, y1, m1, d1, h1, i1, s1, y2, m2, d2, h2, i2, s2;
    if (!name || sscanf(name, "ch%2d_%4d%2d%2d%2d%2d%2d_%4d%2d%2d%2d%2d%2d", &c, &y1, &m1, &d1, &h1, &i1, &s1,
                        &y2, &m2, &d2, &h2, &i2, &s2) != 13)
        return 0;
    *channel = c;
    *begin = standin_mktime(y1, m1, d1, h1, i1, s1);
    *end = standin_mktime(y2, m2, d2, h2, i2, s2);
    return c >= 0 && c < CHANNELS && *begin < *end;
}

EXPORT int NET_DVR_Init(void)
{
    pthread_mutex_lock(&lock);
    init_count++;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Every NET_DVR_Init is matched by one NET_DVR_Cleanup. */
EXPORT int NET_DVR_Cleanup(void)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = init_count > 0;
    if (ok)
        init_count--;
    pthread_mutex_unlock(&lock);
    return ok ? 1 : fail(ERR_NOT_INIT);
}

EXPORT int NET_DVR_SetDVRMessageCallBack_V30(MSGCallBack cb, void *user)
{
    pthread_mutex_lock(&lock);
    msg_cb = cb;
    msg_user = user;
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int NET_DVR_GetLastError(void)
{
    return last_error;
}

EXPORT int NET_DVR_Login(const char *ip, unsigned short port, const char *user, const char *password, NET_DVR_DEVICEINFO *info)
{
    int i, handle = -1;
    device *d;
    if (!standin_valid_ip(ip) || port == 0 || !info)
        return fail(ERR_PARAM) - 1;
    if (!standin_account_ok(user, password))
        return fail(ERR_PASSWORD) - 1;
    pthread_mutex_lock(&lock);
    d = init_count > 0 ? find_device(ip) : NULL;
    for (i = 0; d && i < MAX_HANDLES; i++)
        if (!sessions[i].dev) {
            sessions[i].dev = d;
            sessions[i].port = port;
            handle = i;
            break;
        }
    if (handle < 0)
        last_error = init_count > 0 ? ERR_PARAM : ERR_NOT_INIT;
    pthread_mutex_unlock(&lock);
    if (handle >= 0) {
        info->dwChannelNum = CHANNELS;
        info->dwStartChannel = 0;
    }
    return handle;
}

EXPORT int NET_DVR_Logout_V30(int login)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = get_session(login) != NULL;
    if (ok)
        sessions[login].dev = NULL;
    pthread_mutex_unlock(&lock);
    return ok;
}

static void preview_emit(standin_stream *st, unsigned char *frame, int len, int index)
{
    slot *s = st->user;
    if (s->data_cb)
        s->data_cb(st->handle, index == 0 ? 1 : 2, frame, (unsigned)len, s->data_user);
}

EXPORT int NET_DVR_RealPlay_V40(int login, NET_DVR_PREVIEWINFO *info, REALDATACALLBACK cb, void *user)
{
    int handle = -1;
    pthread_mutex_lock(&lock);
    if (get_session(login) && info && valid_channel(info->lChannel) && info->dwStreamType <= 1) {
        handle = new_slot(PREVIEW, login);
        if (handle >= 0) {
            slots[handle]->channel = info->lChannel;
            slots[handle]->data_cb = cb;
            slots[handle]->data_user = user;
            slots[handle]->stream.emit = preview_emit;
            standin_stream_start(&slots[handle]->stream);
        }
    } else if (!info) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int NET_DVR_StopRealPlay(int handle)
{
    int ok = close_slot(handle, PREVIEW);
    pthread_mutex_lock(&lock);
    if (ok && sound_handle == handle)
        sound_handle = -1;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int NET_DVR_CapturePicture(int handle, const char *path)
{
    char what[128];
    slot *s;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, PREVIEW);
    if (s)
        snprintf(what, sizeof what, "snapshot %s channel %d", sessions[s->login].dev ? sessions[s->login].dev->ip : "", s->channel);
    pthread_mutex_unlock(&lock);
    if (!s)
        return 0;
    return standin_write_file(path, what) ? 1 : fail(ERR_FILE);
}

EXPORT int NET_DVR_OpenSound(int handle)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = get_slot(handle, PREVIEW) != NULL;
    if (ok)
        sound_handle = handle;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int NET_DVR_CloseSound(void)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = sound_handle >= 0;
    sound_handle = -1;
    pthread_mutex_unlock(&lock);
    return ok ? 1 : fail(ERR_ORDER);
}

EXPORT int NET_DVR_OpenSoundShare(int handle)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = get_slot(handle, PREVIEW) != NULL;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int NET_DVR_CloseSoundShare(int handle)
{
    return NET_DVR_OpenSoundShare(handle);
}

EXPORT int NET_DVR_SetAudioMode(unsigned mode)
{
    if (mode != 1 && mode != 2)
        return fail(ERR_PARAM);
    return 1;
}

EXPORT int NET_DVR_SetVideoEffect(int login, int channel, unsigned bright, unsigned contrast, unsigned saturation, unsigned hue)
{
    session *s;
    int ok = 0;
    pthread_mutex_lock(&lock);
    s = get_session(login);
    if (s && valid_channel(channel)) {
        unsigned *e = s->dev->effect[channel];
        e[0] = bright;
        e[1] = contrast;
        e[2] = saturation;
        e[3] = hue;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int NET_DVR_GetVideoEffect(int login, int channel, unsigned *bright, unsigned *contrast, unsigned *saturation, unsigned *hue)
{
    session *s;
    int ok = 0;
    pthread_mutex_lock(&lock);
    s = get_session(login);
    if (s && valid_channel(channel) && bright && contrast && saturation && hue) {
        unsigned *e = s->dev->effect[channel];
        *bright = e[0];
        *contrast = e[1];
        *saturation = e[2];
        *hue = e[3];
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Pan, tilt, zoom, focus and iris codes: 11 to 16 and 21 to 28; speed 1 to 7. */
EXPORT int NET_DVR_PTZControlWithSpeed(int handle, unsigned command, unsigned stop, unsigned speed)
{
    slot *s;
    int ok = 0;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, PREVIEW);
    if (s) {
        if (!((command >= 11 && command <= 16) || (command >= 21 && command <= 28)) || stop > 1 || speed < 1 || speed > 7) {
            last_error = ERR_PARAM;
        } else {
            s->ptz_moving = stop ? 0 : (int)command;
            ok = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* 8 sets preset index (1 to 255) at the current position, 39 goes to a preset that was set. */
EXPORT int NET_DVR_PTZPreset(int handle, unsigned command, unsigned index)
{
    slot *s;
    int ok = 0;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, PREVIEW);
    if (s) {
        unsigned char *preset = sessions[s->login].dev ? sessions[s->login].dev->preset[s->channel] : NULL;
        if (!preset || index < 1 || index >= PRESETS || (command != 8 && command != 39))
            last_error = ERR_PARAM;
        else if (command == 39 && !preset[index])
            last_error = ERR_ORDER;
        else {
            preset[index] = 1;
            s->ptz_moving = 0;
            ok = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int NET_DVR_FindFile_V30(int login, NET_DVR_FILECOND *cond)
{
    int handle = -1;
    pthread_mutex_lock(&lock);
    if (get_session(login) && cond && valid_channel(cond->lChannel)) {
        time_t begin = from_time(&cond->struStartTime), end = from_time(&cond->struStopTime);
        if (begin >= end) {
            last_error = ERR_PARAM;
        } else if ((handle = new_slot(FIND, login)) >= 0) {
            slot *s = slots[handle];
            s->channel = cond->lChannel;
            s->found = standin_recordings(begin, end, s->starts, s->ends, MAX_FOUND);
        }
    } else if (!cond) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int NET_DVR_FindNextFile_V30(int handle, NET_DVR_FINDDATA_V30 *data)
{
    slot *s;
    int ret = -1;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, FIND);
    if (s && !data) {
        last_error = ERR_PARAM;
    } else if (s && s->found == 0) {
        ret = FIND_NONE;
    } else if (s && s->next == s->found) {
        ret = FIND_END;
    } else if (s) {
        memset(data, 0, sizeof *data);
        file_name(data->sFileName, sizeof data->sFileName, s->channel, s->starts[s->next], s->ends[s->next]);
        to_time(s->starts[s->next], &data->struStartTime);
        to_time(s->ends[s->next], &data->struStopTime);
        s->next++;
        ret = FIND_FILE;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT int NET_DVR_FindClose_V30(int handle)
{
    return close_slot(handle, FIND);
}

/* A playing file moves on one frame time (scaled by the speed) per frame until it ends. */
static void playback_emit(standin_stream *st, unsigned char *frame, int len, int index)
{
    slot *s = st->user;
    pthread_mutex_lock(&lock);
    if (!s->paused && s->pos_ms < s->total_ms) {
        if (s->file && fseek(s->file, (s->pos_ms / FRAME_MS) * STANDIN_FRAME_LEN, SEEK_SET) == 0)
            fread(frame, 1, (size_t)len, s->file);
        s->pos_ms += s->speed >= 0 ? (long)FRAME_MS << s->speed : (long)FRAME_MS >> -s->speed;
        if (s->pos_ms > s->total_ms)
            s->pos_ms = s->total_ms;
    }
    pthread_mutex_unlock(&lock);
}

/* A playback of channel from begin to end, opened paused until PLAY_START. */
static int open_playback(int login, int channel, time_t begin, time_t end, FILE *file, long total_ms)
{
    int handle = new_slot(PLAYBACK, login);
    if (handle < 0)
        return -1;
    slots[handle]->channel = channel;
    slots[handle]->begin = begin;
    slots[handle]->total_ms = file ? total_ms : (long)(end - begin) * 1000;
    slots[handle]->file = file;
    slots[handle]->stream.emit = playback_emit;
    return handle;
}

EXPORT int NET_DVR_PlayBackByName(int login, const char *name, void *wnd)
{
    int channel, handle = -1;
    time_t begin, end;
    pthread_mutex_lock(&lock);
    if (get_session(login)) {
        if (parse_name(name, &channel, &begin, &end))
            handle = open_playback(login, channel, begin, end, NULL, 0);
        else
            last_error = ERR_NO_FILE;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int NET_DVR_PlayBackByTime(int login, int channel, NET_DVR_TIME *start, NET_DVR_TIME *stop, void *wnd)
{
    int handle = -1;
    pthread_mutex_lock(&lock);
    if (get_session(login) && valid_channel(channel)) {
        if (start && stop && from_time(start) < from_time(stop))
            handle = open_playback(login, channel, from_time(start), from_time(stop), NULL, 0);
        else
            last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

/* A local file plays one STANDIN_FRAME_LEN block per frame time. */
EXPORT int NET_DVR_PlayBackLocalFile(const char *path, void *wnd)
{
    long size = standin_file_size(path);
    FILE *f = size > 0 ? fopen(path, "rb") : NULL;
    int handle;
    if (!f)
        return fail(ERR_NO_FILE) - 1;
    pthread_mutex_lock(&lock);
    handle = open_playback(-1, 0, 0, 0, f, (size + STANDIN_FRAME_LEN - 1) / STANDIN_FRAME_LEN * FRAME_MS);
    pthread_mutex_unlock(&lock);
    if (handle < 0)
        fclose(f);
    return handle;
}

EXPORT int NET_DVR_PlayBackControl(int handle, unsigned code, unsigned in, unsigned *out)
{
    slot *s;
    int ok = 1, start = 0;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, PLAYBACK);
    if (!s || (!s->started && code != PLAY_START)) {
        if (s)
            last_error = ERR_ORDER;
        pthread_mutex_unlock(&lock);
        return 0;
    }
    switch (code) {
    case PLAY_START:
        start = !s->started;
        s->started = 1;
        break;
    case PLAY_PAUSE:
        s->paused = 1;
        break;
    case PLAY_RESUME:
        s->paused = 0;
        break;
    case PLAY_FAST:
        s->speed = s->speed < 4 ? s->speed + 1 : 4;
        break;
    case PLAY_SLOW:
        s->speed = s->speed > -4 ? s->speed - 1 : -4;
        break;
    case PLAY_NORMAL:
        s->speed = 0;
        break;
    case PLAY_FRAME:
        s->paused = 1;
        s->pos_ms = s->pos_ms + FRAME_MS < s->total_ms ? s->pos_ms + FRAME_MS : s->total_ms;
        break;
    case PLAY_SETPOS:
        if (in > 100)
            ok = 0;
        else
            s->pos_ms = s->total_ms * in / 100;
        break;
    case PLAY_SEEKTIME:
        if ((long)in * 1000 > s->total_ms)
            ok = 0;
        else
            s->pos_ms = (long)in * 1000;
        break;
    case PLAY_GETPOS:
    case PLAY_GETTIME:
    case PLAY_GETTOTALTIME:
        if (!out)
            ok = 0;
        else if (code == PLAY_GETPOS)
            *out = s->total_ms ? (unsigned)(s->pos_ms * 100 / s->total_ms) : 0;
        else
            *out = (unsigned)((code == PLAY_GETTIME ? s->pos_ms : s->total_ms) / 1000);
        break;
    default:
        ok = 0;
    }
    if (!ok)
        last_error = ERR_PARAM;
    pthread_mutex_unlock(&lock);
    if (start && !standin_stream_start(&s->stream))
        ok = fail(ERR_ORDER);
    return ok;
}

EXPORT int NET_DVR_GetPlayBackOsdTime(int handle, NET_DVR_TIME *osd)
{
    slot *s;
    int ok = 0;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, PLAYBACK);
    if (s && !osd) {
        last_error = ERR_PARAM;
    } else if (s && s->file) {
        last_error = ERR_ORDER; /* a local file has no recorder time */
    } else if (s) {
        to_time(s->begin + s->pos_ms / 1000, osd);
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int NET_DVR_StopPlayBack(int handle)
{
    return close_slot(handle, PLAYBACK);
}

static void download_emit(standin_stream *st, unsigned char *frame, int len, int index)
{
    slot *s = st->user;
    fwrite(frame, 1, (size_t)len, s->file);
    fflush(s->file);
}

static void download_done(standin_stream *st)
{
    slot *s = st->user;
    pthread_mutex_lock(&lock);
    fclose(s->file);
    s->file = NULL;
    s->done = 1;
    pthread_mutex_unlock(&lock);
}

/* Writes DOWNLOAD_FRAMES frames of the recording to the saved file, then closes it. */
EXPORT int NET_DVR_DownloadByName(int login, const char *name, const char *saved)
{
    int channel, handle = -1;
    time_t begin, end;
    FILE *f = NULL;
    pthread_mutex_lock(&lock);
    if (!get_session(login)) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    if (!parse_name(name, &channel, &begin, &end))
        last_error = ERR_NO_FILE;
    else if (!saved || !*saved || !(f = fopen(saved, "wb")))
        last_error = ERR_FILE;
    else if ((handle = new_slot(DOWNLOAD, login)) >= 0) {
        slot *s = slots[handle];
        s->file = f;
        s->stream.limit = DOWNLOAD_FRAMES;
        s->stream.emit = download_emit;
        s->stream.done = download_done;
    } else
        fclose(f);
    pthread_mutex_unlock(&lock);
    if (handle >= 0)
        standin_stream_start(&slots[handle]->stream);
    return handle;
}

EXPORT int NET_DVR_StopDownload(int handle)
{
    return close_slot(handle, DOWNLOAD);
}

static int open_simple(int kind, int login, int need_login)
{
    int handle = -1;
    pthread_mutex_lock(&lock);
    if (!need_login || get_session(login))
        handle = new_slot(kind, login);
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int NET_DVR_StartVoiceCom_V30(int login, unsigned channel, int need_cb, void *cb, void *user)
{
    return open_simple(VOICE, login, 1);
}

EXPORT int NET_DVR_StopVoiceCom(int handle)
{
    return close_slot(handle, VOICE);
}

EXPORT int NET_DVR_AddDVR_V30(int login, unsigned channel)
{
    return open_simple(VOICE, login, 1);
}

EXPORT int NET_DVR_ClientAudioStart_V30(void *cb, void *user)
{
    if (!cb)
        return fail(ERR_PARAM);
    client_audio = 1;
    return 1;
}

EXPORT int NET_DVR_ClientAudioStop(void)
{
    if (!client_audio)
        return fail(ERR_ORDER);
    client_audio = 0;
    return 1;
}

EXPORT int NET_DVR_StartListen_V30(const char *ip, unsigned short port, MSGCallBack cb, void *user)
{
    if (!standin_valid_ip(ip) || port == 0)
        return fail(ERR_PARAM) - 1;
    return open_simple(LISTEN, -1, 0);
}

EXPORT int NET_DVR_StopListen_V30(int handle)
{
    return close_slot(handle, LISTEN);
}

/* The device side of an armed login: two button alarms, a tenth of a second apart. */
static void *alarm_run(void *arg)
{
    slot *s = arg;
    NET_DVR_ALARMER alarmer;
    NET_BUTTON_DOWN_EXCEPTION_ALARM info;
    int codes[2] = {MSG_BUTTON_DOWN, MSG_BUTTON_DOWN2}, i;
    memset(&alarmer, 0, sizeof alarmer);
    pthread_mutex_lock(&lock);
    standin_copy(alarmer.sDeviceName, sizeof alarmer.sDeviceName, "HaiKang stand-in");
    standin_copy(alarmer.sDeviceIP, sizeof alarmer.sDeviceIP, sessions[s->login].dev ? sessions[s->login].dev->ip : "");
    alarmer.wLinkPort = sessions[s->login].port;
    pthread_mutex_unlock(&lock);
    info.dwSize = sizeof info;
    for (i = 0; i < 2; i++) {
        MSGCallBack cb;
        void *user;
        usleep(100000);
        pthread_mutex_lock(&lock);
        cb = msg_cb;
        user = msg_user;
        pthread_mutex_unlock(&lock);
        if (cb)
            cb(codes[i], &alarmer, i == 0 ? (char *)&info : NULL, i == 0 ? sizeof info : 0, user);
    }
    return NULL;
}

EXPORT int NET_DVR_SetupAlarmChan_V30(int login)
{
    int handle = open_simple(ALARM, login, 1);
    if (handle >= 0 && pthread_create(&slots[handle]->alarm, NULL, alarm_run, slots[handle]) != 0) {
        slots[handle]->kind = FREE;
        return fail(ERR_ORDER) - 1;
    }
    return handle;
}

EXPORT int NET_DVR_CloseAlarmChan_V30(int handle)
{
    slot *s;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, ALARM);
    pthread_mutex_unlock(&lock);
    if (!s)
        return 0;
    pthread_join(s->alarm, NULL);
    return close_slot(handle, ALARM);
}

/* The text of a snapshot taken on the device. */
static int jpeg_text(int login, int channel, NET_DVR_JPEGPARA *para, char *out, size_t size)
{
    session *s;
    int ok = 0;
    pthread_mutex_lock(&lock);
    s = get_session(login);
    if (s && valid_channel(channel) && para) {
        snprintf(out, size, "stand-in jpeg %s channel %d size %u quality %u\n", s->dev->ip, channel, para->wPicSize, para->wPicQuality);
        ok = 1;
    } else if (!para) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int NET_DVR_CaptureJPEGPicture(int login, int channel, NET_DVR_JPEGPARA *para, const char *path)
{
    char text[160];
    FILE *f;
    if (!jpeg_text(login, channel, para, text, sizeof text))
        return 0;
    if (!path || !(f = fopen(path, "wb")))
        return fail(ERR_FILE);
    fputs(text, f);
    fclose(f);
    return 1;
}

EXPORT int NET_DVR_CaptureJPEGPicture_NEW(int login, int channel, NET_DVR_JPEGPARA *para, char *buffer, unsigned size, unsigned *returned)
{
    char text[160];
    size_t len;
    if (!jpeg_text(login, channel, para, text, sizeof text))
        return 0;
    len = strlen(text);
    if (!buffer || !returned || size < len)
        return fail(ERR_PARAM);
    memcpy(buffer, text, len);
    *returned = (unsigned)len;
    return 1;
}
