/*
 * Stand-in for the Tiandy network client library (SDK\Tiandy\TiandyNet.dll, the NetClient_* and
 * NSLook_* functions of PlayerSDKLib.SDKWrapper.NVSSDK). The recorder is not here: each device
 * address is a recorder kept in memory with 16 video channels (0 to 15), their names, video
 * parameters and PTZ presets, and its own clock. Logons are checked against STANDIN_USER /
 * STANDIN_PASSWORD. Every call returns a negative value on failure. A snapshot writes the channel's
 * name and the device time into the file, as a recorder's picture shows them.
 */
#include "../../standin.h"

#define MAX_DEVICES 64
#define MAX_HANDLES 128
#define CHANNELS 16
#define PRESETS 256
#define MAX_FOUND 64
#define NAME_LEN 64
#define DOWNLOAD_FRAMES 25
#define FRAME_MS (1000 / STANDIN_FPS)

/* Control codes of NetClient_PlayBackControl (NVSSDK.PLAYCTRL_*). */
#define PLAY_PAUSE 1
#define PLAY_RESUME 2
#define PLAY_FAST 3
#define PLAY_SLOW 4
#define PLAY_NORMAL 5
#define PLAY_STEP 6
#define PLAY_SEEK 7
#define PLAY_SETPOS 8
#define PLAY_GETPOS 9
#define PLAY_GETTIME 10
#define PLAY_GETTOTALTIME 11

typedef struct {
    int m_iServerID;
    char m_cRemoteIP[16];
    int m_iChannelNo;
    int m_iNetMode;
    int m_iStreamNO;
    char m_cNetFile[255];
} CLIENTINFO;

typedef struct {
    int left, top, right, bottom;
} RECT;

typedef struct {
    int m_iYear, m_iMonth, m_iDay, m_iHour, m_iMinute, m_iSecond;
} NVS_DATETIME;

typedef struct {
    char m_cFileName[128];
    NVS_DATETIME m_tBegin;
    NVS_DATETIME m_tEnd;
} NVS_RECORDFILE;

typedef struct {
    unsigned short m_ustStartHour, m_usStartMin, m_ustStopHour, m_usStopMin, m_ustRecordMode;
} NVS_SCHEDTIME;

typedef struct {
    unsigned short m_ustBrightness, m_usHue, m_ustContrast, m_ustSaturation;
    NVS_SCHEDTIME m_strctTempletTime;
} STR_VideoParam;

_Static_assert(sizeof(CLIENTINFO) == 288, "CLIENTINFO");
_Static_assert(sizeof(NVS_RECORDFILE) == 176, "NVS_RECORDFILE");
_Static_assert(sizeof(STR_VideoParam) == 18, "STR_VideoParam");

typedef void (*RECVDATA_NOTIFY)(unsigned id, const char *data, int len);

typedef struct {
    char ip[64];
    char name[CHANNELS][NAME_LEN];
    STR_VideoParam video[CHANNELS];
    unsigned char preset[CHANNELS][PRESETS];
    time_t clock_offset;
} device;

typedef struct {
    device *dev;
    int found;
    time_t starts[MAX_FOUND], ends[MAX_FOUND];
    int channel;
} logon;

enum { FREE, CONNECTION, PLAYBACK, DOWNLOAD };

typedef struct {
    int kind;
    int logon;
    int channel;
    standin_stream stream;
    /* connection: what is running of receive, capture, play and sound */
    int recv, capture, play, audio;
    RECVDATA_NOTIFY notify;
    /* playback */
    time_t begin;
    long total_ms, pos_ms;
    int paused, speed;
    FILE *file;
} slot;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static device *devices[MAX_DEVICES];
static int device_count;
static logon logons[MAX_HANDLES];
static slot *slots[MAX_HANDLES];
static int startup_count;

static device *find_device(const char *ip)
{
    int i, c;
    device *d;
    for (i = 0; i < device_count; i++)
        if (strcmp(devices[i]->ip, ip) == 0)
            return devices[i];
    if (device_count == MAX_DEVICES)
        return NULL;
    d = devices[device_count++] = calloc(1, sizeof(device));
    standin_copy(d->ip, sizeof d->ip, ip);
    for (c = 0; c < CHANNELS; c++) {
        snprintf(d->name[c], NAME_LEN, "Camera %02d", c + 1);
        d->video[c].m_ustBrightness = d->video[c].m_usHue = d->video[c].m_ustContrast = d->video[c].m_ustSaturation = 128;
    }
    return d;
}

/* The logon of an ID, or NULL (caller holds the lock). */
static logon *get_logon(int id)
{
    return id >= 0 && id < MAX_HANDLES && logons[id].dev ? &logons[id] : NULL;
}

static int valid_channel(int channel)
{
    return channel >= 0 && channel < CHANNELS;
}

static slot *new_slot(int kind, int id, unsigned *handle)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++) {
        if (!slots[i])
            slots[i] = calloc(1, sizeof(slot));
        if (slots[i]->kind == FREE) {
            memset(slots[i], 0, sizeof(slot));
            slots[i]->kind = kind;
            slots[i]->logon = id;
            slots[i]->stream.handle = i;
            slots[i]->stream.user = slots[i];
            *handle = (unsigned)i;
            return slots[i];
        }
    }
    return NULL;
}

static slot *get_slot(unsigned handle, int kind)
{
    return handle < MAX_HANDLES && slots[handle] && slots[handle]->kind == kind ? slots[handle] : NULL;
}

/* Stops a slot's stream outside the lock, then frees it. */
static int close_slot(unsigned handle, int kind)
{
    slot *s;
    pthread_mutex_lock(&lock);
    s = get_slot(handle, kind);
    pthread_mutex_unlock(&lock);
    if (!s)
        return -1;
    standin_stream_stop(&s->stream);
    pthread_mutex_lock(&lock);
    if (s->file)
        fclose(s->file);
    s->file = NULL;
    s->kind = FREE;
    pthread_mutex_unlock(&lock);
    return 0;
}

static void to_time(time_t value, NVS_DATETIME *t)
{
    struct tm tm = standin_tm(value);
    t->m_iYear = tm.tm_year + 1900;
    t->m_iMonth = tm.tm_mon + 1;
    t->m_iDay = tm.tm_mday;
    t->m_iHour = tm.tm_hour;
    t->m_iMinute = tm.tm_min;
    t->m_iSecond = tm.tm_sec;
}

/* A calendar time, or -1 when a field is out of range. */
static time_t from_time(const NVS_DATETIME *t)
{
    if (!t || t->m_iYear < 1970 || t->m_iMonth < 1 || t->m_iMonth > 12 || t->m_iDay < 1 || t->m_iDay > 31 ||
        t->m_iHour < 0 || t->m_iHour > 23 || t->m_iMinute < 0 || t->m_iMinute > 59 || t->m_iSecond < 0 || t->m_iSecond > 59)
        return -1;
    return standin_mktime(t->m_iYear, t->m_iMonth, t->m_iDay, t->m_iHour, t->m_iMinute, t->m_iSecond);
}

static void file_name(char *out, size_t size, int channel, time_t begin, time_t end)
{
    struct tm b = standin_tm(begin), e = standin_tm(end);
    snprintf(out, size, "%02d_%04d%02d%02d%02d%02d%02d_%04d%02d%02d%02d%02d%02d.sdv", channel,
             b.tm_year + 1900, b.tm_mon + 1, b.tm_mday, b.tm_hour, b.tm_min, b.tm_sec,
             e.tm_year + 1900, e.tm_mon + 1, e.tm_mday, e.tm_hour, e.tm_min, e.tm_sec);
}

static int parse_name(const char *name, int *channel, time_t *begin, time_t *end)
{
    int c, y1, m1, d1, h1, i1, s1, y2, m2, d2, h2, i2, s2;
    if (!name || sscanf(name, "%2d_%4d%2d%2d%2d%2d%2d_%4d%2d%2d%2d%2d%2d.sdv", &c, &y1, &m1, &d1, &h1, &i1, &s1,
                        &y2, &m2, &d2, &h2, &i2, &s2) != 13)
        return 0;
    *channel = c;
    *begin = standin_mktime(y1, m1, d1, h1, i1, s1);
    *end = standin_mktime(y2, m2, d2, h2, i2, s2);
    return valid_channel(c) && *begin < *end;
}

EXPORT int NetClient_SetPort(int server_port, int client_port)
{
    return server_port > 0 && client_port > 0 ? 0 : -1;
}

EXPORT int NetClient_SetMSGHandle(int message, void *wnd, unsigned para_msg, unsigned alarm_msg)
{
    return 0;
}

EXPORT int NetClient_Startup(void)
{
    pthread_mutex_lock(&lock);
    startup_count++;
    pthread_mutex_unlock(&lock);
    return 0;
}

/* Every NetClient_Startup is matched by one NetClient_Cleanup. */
EXPORT int NetClient_Cleanup(void)
{
    int ret = -1;
    pthread_mutex_lock(&lock);
    if (startup_count > 0) {
        startup_count--;
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT int NSLook_Startup(void)
{
    return 0;
}

EXPORT int NSLook_Cleanup(void)
{
    return 0;
}

EXPORT int NetClient_Logon(const char *proxy, const char *ip, const char *user, const char *password, const char *product, int port)
{
    int i, id = -1;
    device *d;
    if (!standin_valid_ip(ip) || port <= 0 || !standin_account_ok(user, password))
        return -1;
    pthread_mutex_lock(&lock);
    d = startup_count > 0 ? find_device(ip) : NULL;
    for (i = 0; d && i < MAX_HANDLES; i++)
        if (!logons[i].dev) {
            memset(&logons[i], 0, sizeof logons[i]);
            logons[i].dev = d;
            id = i;
            break;
        }
    pthread_mutex_unlock(&lock);
    return id;
}

EXPORT int NetClient_Logoff(int id)
{
    int ret = -1;
    pthread_mutex_lock(&lock);
    if (get_logon(id)) {
        logons[id].dev = NULL;
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

static void recv_emit(standin_stream *st, unsigned char *frame, int len, int index)
{
    slot *s = st->user;
    if (s->notify)
        s->notify((unsigned)st->handle, (const char *)frame, len);
}

/* Opens a connection to a channel of the logon's device; the address in the request must match. */
EXPORT int NetClient_StartRecv(unsigned *id, CLIENTINFO *info, RECVDATA_NOTIFY notify)
{
    logon *l;
    slot *s = NULL;
    char ip[17];
    if (!id || !info)
        return -1;
    memcpy(ip, info->m_cRemoteIP, 16);
    ip[16] = 0;
    pthread_mutex_lock(&lock);
    l = get_logon(info->m_iServerID);
    if (l && strcmp(l->dev->ip, ip) == 0 && valid_channel(info->m_iChannelNo) && (info->m_iStreamNO == 0 || info->m_iStreamNO == 1))
        s = new_slot(CONNECTION, info->m_iServerID, id);
    if (s) {
        s->channel = info->m_iChannelNo;
        s->notify = notify;
        s->recv = 1;
        s->stream.emit = recv_emit;
    }
    pthread_mutex_unlock(&lock);
    if (!s)
        return -1;
    standin_stream_start(&s->stream);
    return 0;
}

/* Sets one of a connection's flags; a connection is freed once none is left. */
static int set_flag(unsigned id, int which, int on)
{
    slot *s;
    int *flag;
    pthread_mutex_lock(&lock);
    s = get_slot(id, CONNECTION);
    if (s) {
        flag = which == 0 ? &s->capture : which == 1 ? &s->play : &s->audio;
        *flag = on;
        if (!s->recv && !s->capture && !s->play)
            s->kind = FREE;
    }
    pthread_mutex_unlock(&lock);
    return s ? 0 : -1;
}

EXPORT int NetClient_StopRecv(unsigned id)
{
    slot *s;
    pthread_mutex_lock(&lock);
    s = get_slot(id, CONNECTION);
    pthread_mutex_unlock(&lock);
    if (!s)
        return -1;
    standin_stream_stop(&s->stream);
    pthread_mutex_lock(&lock);
    s->recv = 0;
    if (!s->capture && !s->play)
        s->kind = FREE;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int NetClient_StartCaptureData(unsigned id)
{
    return set_flag(id, 0, 1);
}

EXPORT int NetClient_StopCaptureData(unsigned id)
{
    return set_flag(id, 0, 0);
}

EXPORT int NetClient_StartPlay(unsigned id, void *wnd, RECT rect, int decflag)
{
    return set_flag(id, 1, 1);
}

EXPORT int NetClient_StopPlay(unsigned id)
{
    return set_flag(id, 1, 0);
}

EXPORT int NetClient_AudioStart(unsigned id)
{
    return set_flag(id, 2, 1);
}

EXPORT int NetClient_AudioStop(unsigned id)
{
    return set_flag(id, 2, 0);
}

/* A picture of a receiving connection, with the channel name and device time on it. */
EXPORT int NetClient_CaptureBmpPic(unsigned id, const char *path)
{
    char what[200];
    slot *s;
    pthread_mutex_lock(&lock);
    s = get_slot(id, CONNECTION);
    if (s && s->recv && get_logon(s->logon)) {
        device *d = logons[s->logon].dev;
        struct tm t = standin_tm(standin_now() + d->clock_offset);
        snprintf(what, sizeof what, "snapshot %s channel %d %s %04d-%02d-%02d %02d:%02d:%02d", d->ip, s->channel,
                 d->name[s->channel], t.tm_year + 1900, t.tm_mon + 1, t.tm_mday, t.tm_hour, t.tm_min, t.tm_sec);
    } else {
        s = NULL;
    }
    pthread_mutex_unlock(&lock);
    return s && standin_write_file(path, what) ? 0 : -1;
}

/* Searches a channel's recordings; the result is kept with the logon until its next search. */
EXPORT int NetClient_FindFile(int id, int channel, NVS_DATETIME *begin, NVS_DATETIME *end)
{
    logon *l;
    int count = -1;
    time_t b = from_time(begin), e = from_time(end);
    pthread_mutex_lock(&lock);
    l = get_logon(id);
    if (l && valid_channel(channel) && b >= 0 && b < e) {
        l->channel = channel;
        count = l->found = standin_recordings(b, e, l->starts, l->ends, MAX_FOUND);
    }
    pthread_mutex_unlock(&lock);
    return count;
}

EXPORT int NetClient_GetFoundFile(int id, int index, NVS_RECORDFILE *file)
{
    logon *l;
    int ret = -1;
    pthread_mutex_lock(&lock);
    l = get_logon(id);
    if (l && file && index >= 0 && index < l->found) {
        memset(file, 0, sizeof *file);
        file_name(file->m_cFileName, sizeof file->m_cFileName, l->channel, l->starts[index], l->ends[index]);
        to_time(l->starts[index], &file->m_tBegin);
        to_time(l->ends[index], &file->m_tEnd);
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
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

/* Starts a playback from begin to end (or of a local file of total_ms); returns 0 or -1. */
static int start_playback(unsigned *id, int logon_id, int channel, time_t begin, time_t end, FILE *file, long total_ms)
{
    slot *s;
    pthread_mutex_lock(&lock);
    s = new_slot(PLAYBACK, logon_id, id);
    if (s) {
        s->channel = channel;
        s->begin = begin;
        s->total_ms = file ? total_ms : (long)(end - begin) * 1000;
        s->file = file;
        s->stream.emit = playback_emit;
    }
    pthread_mutex_unlock(&lock);
    if (!s)
        return -1;
    standin_stream_start(&s->stream);
    return 0;
}

EXPORT int NetClient_PlayBackByFile(unsigned *id, int logon_id, const char *name, void *wnd)
{
    int channel, ok;
    time_t begin, end;
    pthread_mutex_lock(&lock);
    ok = get_logon(logon_id) != NULL;
    pthread_mutex_unlock(&lock);
    if (!id || !ok || !parse_name(name, &channel, &begin, &end))
        return -1;
    return start_playback(id, logon_id, channel, begin, end, NULL, 0);
}

EXPORT int NetClient_PlayBackByTime(unsigned *id, int logon_id, int channel, NVS_DATETIME *begin, NVS_DATETIME *end, void *wnd)
{
    int ok;
    time_t b = from_time(begin), e = from_time(end);
    pthread_mutex_lock(&lock);
    ok = get_logon(logon_id) != NULL;
    pthread_mutex_unlock(&lock);
    if (!id || !ok || !valid_channel(channel) || b < 0 || b >= e)
        return -1;
    return start_playback(id, logon_id, channel, b, e, NULL, 0);
}

/* A local file plays one STANDIN_FRAME_LEN block per frame time. */
EXPORT int NetClient_PlayBackLocalFile(unsigned *id, const char *path, void *wnd)
{
    long size = standin_file_size(path);
    FILE *f = size > 0 && id ? fopen(path, "rb") : NULL;
    if (!f)
        return -1;
    if (start_playback(id, -1, 0, 0, 0, f, (size + STANDIN_FRAME_LEN - 1) / STANDIN_FRAME_LEN * FRAME_MS) < 0) {
        fclose(f);
        return -1;
    }
    return 0;
}

EXPORT int NetClient_PlayBackControl(unsigned id, int code, int in, int *out)
{
    slot *s;
    int ok = 1;
    pthread_mutex_lock(&lock);
    s = get_slot(id, PLAYBACK);
    if (!s) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    switch (code) {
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
    case PLAY_STEP:
        s->paused = 1;
        s->pos_ms = s->pos_ms + FRAME_MS < s->total_ms ? s->pos_ms + FRAME_MS : s->total_ms;
        break;
    case PLAY_SEEK:
        ok = in >= 0 && (long)in * 1000 <= s->total_ms;
        if (ok)
            s->pos_ms = (long)in * 1000;
        break;
    case PLAY_SETPOS:
        ok = in >= 0 && in <= 100;
        if (ok)
            s->pos_ms = s->total_ms * in / 100;
        break;
    case PLAY_GETPOS:
    case PLAY_GETTIME:
    case PLAY_GETTOTALTIME:
        ok = out != NULL;
        if (ok && code == PLAY_GETPOS)
            *out = s->total_ms ? (int)(s->pos_ms * 100 / s->total_ms) : 0;
        else if (ok)
            *out = (int)((code == PLAY_GETTIME ? s->pos_ms : s->total_ms) / 1000);
        break;
    default:
        ok = 0;
    }
    pthread_mutex_unlock(&lock);
    return ok ? 0 : -1;
}

/* The recorder time of the frame shown; a local file has none. */
EXPORT int NetClient_GetPlayBackOsdTime(unsigned id, NVS_DATETIME *osd)
{
    slot *s;
    int ret = -1;
    pthread_mutex_lock(&lock);
    s = get_slot(id, PLAYBACK);
    if (s && !s->file && osd) {
        to_time(s->begin + s->pos_ms / 1000, osd);
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT int NetClient_StopPlayBack(unsigned id)
{
    return close_slot(id, PLAYBACK);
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
    pthread_mutex_unlock(&lock);
}

/* Writes DOWNLOAD_FRAMES frames of the recording to the saved file, then closes it. */
EXPORT int NetClient_DownloadFile(unsigned *id, int logon_id, const char *name, const char *saved)
{
    int channel, ok;
    time_t begin, end;
    FILE *f;
    slot *s = NULL;
    pthread_mutex_lock(&lock);
    ok = get_logon(logon_id) != NULL;
    pthread_mutex_unlock(&lock);
    if (!id || !ok || !parse_name(name, &channel, &begin, &end) || !saved || !*saved || !(f = fopen(saved, "wb")))
        return -1;
    pthread_mutex_lock(&lock);
    s = new_slot(DOWNLOAD, logon_id, id);
    if (s) {
        s->file = f;
        s->stream.limit = DOWNLOAD_FRAMES;
        s->stream.emit = download_emit;
        s->stream.done = download_done;
    }
    pthread_mutex_unlock(&lock);
    if (!s) {
        fclose(f);
        return -1;
    }
    standin_stream_start(&s->stream);
    return 0;
}

EXPORT int NetClient_StopDownload(unsigned id)
{
    return close_slot(id, DOWNLOAD);
}

/* command counts in the order of PTZCommand (0 to 13); a motion starts with a speed of 1 to 7. */
EXPORT int NetClient_PTZControl(int id, int channel, int command, int speed, int stop)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = get_logon(id) && valid_channel(channel) && command >= 0 && command <= 13 && (stop == 1 || (stop == 0 && speed >= 1 && speed <= 7));
    pthread_mutex_unlock(&lock);
    return ok ? 0 : -1;
}

/* command 0 sets preset (1 to 255), 1 goes to a preset that was set. */
EXPORT int NetClient_PTZPreset(int id, int channel, int command, int preset)
{
    logon *l;
    int ret = -1;
    pthread_mutex_lock(&lock);
    l = get_logon(id);
    if (l && valid_channel(channel) && preset >= 1 && preset < PRESETS && (command == 0 || command == 1)) {
        unsigned char *p = &l->dev->preset[channel][preset];
        if (command == 0 || *p) {
            *p = 1;
            ret = 0;
        }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* Sets the device clock, which then runs on from the time set. */
EXPORT int NetClient_SetDeviceTime(int id, NVS_DATETIME *time)
{
    logon *l;
    time_t t = from_time(time);
    int ret = -1;
    pthread_mutex_lock(&lock);
    l = get_logon(id);
    if (l && t >= 0) {
        l->dev->clock_offset = t - standin_now();
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT int NetClient_SetChannelName(int id, int channel, const char *name)
{
    logon *l;
    int ret = -1;
    pthread_mutex_lock(&lock);
    l = get_logon(id);
    if (l && valid_channel(channel) && name && *name && strlen(name) < NAME_LEN) {
        standin_copy(l->dev->name[channel], NAME_LEN, name);
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT int NetClient_GetVideoParam(int id, int channel, STR_VideoParam *param)
{
    logon *l;
    int ret = -1;
    pthread_mutex_lock(&lock);
    l = get_logon(id);
    if (l && valid_channel(channel) && param) {
        *param = l->dev->video[channel];
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* Levels are 0 to 255. */
EXPORT int NetClient_SetVideoParam(int id, int channel, STR_VideoParam *param)
{
    logon *l;
    int ret = -1;
    pthread_mutex_lock(&lock);
    l = get_logon(id);
    if (l && valid_channel(channel) && param && param->m_ustBrightness <= 255 && param->m_usHue <= 255 &&
        param->m_ustContrast <= 255 && param->m_ustSaturation <= 255) {
        l->dev->video[channel] = *param;
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}
