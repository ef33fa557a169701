/*
 * Stand-in for the recorder client library SDK\DaHua\dhnetsdk.dll (the CLIENT_* functions of
 * PlayerSDKLib.SDKWrapper.DaHuaSDK that DaHuaPlayer and HowellPlayer call). The recorders are not
 * here: each device address is a recorder with CHANNELS channels kept in memory. Failures return
 * 0 (FALSE or a zero handle) and leave their code for CLIENT_GetLastError. Login takes the
 * stand-ins' account (STANDIN_USER / STANDIN_PASSWORD). Live view and playback run a frame thread;
 * playback keeps a clock (pause, step, speed, seek) that the OSD time reads. A download writes
 * DOWNLOAD_FRAMES frames to its file, then closes it.
 */
#include "../../standin.h"
#include <math.h>

#define MAX_DEVICES 64
#define MAX_SESSIONS 256
#define MAX_STREAMS 256
#define MAX_RECORDS 256
#define CHANNELS 4
#define DOWNLOAD_FRAMES STANDIN_GOP
#define MAX_SPEED 16.0
#define EXTRA_COMMAND_FIRST 32 /* the four diagonal moves, 32..35 */

#define ERR_PASSWORD 1
#define ERR_PARAM 2
#define ERR_HANDLE 3
#define ERR_NOT_INIT 4
#define ERR_CHANNEL 5
#define ERR_FILE 6
#define ERR_COMMAND 7

typedef struct {
    int dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;
} NET_TIME;

typedef struct {
    unsigned char sSerialNumber[48];
    unsigned char byAlarmInPortNum, byAlarmOutPortNum, byDiskNum, byDVRType, byChanNum;
} NET_DEVICEINFO;

typedef struct {
    unsigned int ch;
    char filename[128];
    unsigned int size;
    NET_TIME starttime, endtime;
    unsigned int driveno, startcluster;
    int nRecordFileType;
} NET_RECORDFILE_INFO;

typedef void (*fDownLoadPosCallBack)(int lPlayHandle, unsigned int dwTotalSize, unsigned int dwDownLoadSize, void *dwUser);

typedef struct {
    char ip[64];
    long clock_offset; /* device time minus this machine's */
    unsigned char names[512];
    int names_len;
    unsigned char presets[CHANNELS][32]; /* one bit per preset index */
} device;

enum { LIVE, PLAYBACK, DOWNLOAD };

typedef struct {
    standin_stream s; /* first, so the thread's callbacks can cast back */
    int handle, kind, login, channel;
    volatile int frames;
    unsigned char effect[4]; /* brightness, contrast, hue, saturation */
    time_t begin, end;       /* playback: wall times it runs between */
    double base_frames, base_clock, speed;
    int paused;
    FILE *file;
    unsigned int total, done;
    fDownLoadPosCallBack cb;
    void *user;
} stream;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static device *devices[MAX_DEVICES];
static int device_count;
static int sessions[MAX_SESSIONS]; /* device index + 1, 0 = free; handle = slot + 1 */
static stream *streams[MAX_STREAMS];
static int init_count;
static int sound_handle;
static __thread int last_error;

static int fail(int code)
{
    last_error = code;
    return 0;
}

static double clock_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static time_t to_time(const NET_TIME *t)
{
    return standin_mktime(t->dwYear, t->dwMonth, t->dwDay, t->dwHour, t->dwMinute, t->dwSecond);
}

static void from_time(NET_TIME *t, time_t value)
{
    struct tm tm = standin_tm(value);
    t->dwYear = tm.tm_year + 1900;
    t->dwMonth = tm.tm_mon + 1;
    t->dwDay = tm.tm_mday;
    t->dwHour = tm.tm_hour;
    t->dwMinute = tm.tm_min;
    t->dwSecond = tm.tm_sec;
}

static int valid_time(const NET_TIME *t)
{
    return t && t->dwYear >= 1970 && t->dwMonth >= 1 && t->dwMonth <= 12 && t->dwDay >= 1 && t->dwDay <= 31 &&
           t->dwHour >= 0 && t->dwHour < 24 && t->dwMinute >= 0 && t->dwMinute < 60 && t->dwSecond >= 0 && t->dwSecond < 60;
}

static device *find_device(const char *ip)
{
    int i;
    for (i = 0; i < device_count; i++)
        if (strcmp(devices[i]->ip, ip) == 0)
            return devices[i];
    if (device_count == MAX_DEVICES)
        return NULL;
    devices[device_count] = calloc(1, sizeof(device));
    standin_copy(devices[device_count]->ip, sizeof devices[device_count]->ip, ip);
    return devices[device_count++];
}

/* The device of a login handle, or NULL (caller holds the lock). */
static device *session_device(int login)
{
    if (login < 1 || login > MAX_SESSIONS || !sessions[login - 1]) {
        last_error = ERR_HANDLE;
        return NULL;
    }
    return devices[sessions[login - 1] - 1];
}

static stream *find_stream(int handle, int kind)
{
    if (handle < 1 || handle > MAX_STREAMS || !streams[handle - 1] || streams[handle - 1]->kind != kind) {
        last_error = ERR_HANDLE;
        return NULL;
    }
    return streams[handle - 1];
}

/* Playback position in frames, from its clock, within the file. */
static double position(stream *st)
{
    double pos = st->base_frames;
    double last = (double)(st->end - st->begin) * STANDIN_FPS;
    if (!st->paused)
        pos += st->speed * (clock_now() - st->base_clock) * STANDIN_FPS;
    return pos > last ? last : pos;
}

static void rebase(stream *st)
{
    st->base_frames = position(st);
    st->base_clock = clock_now();
}

static void emit(standin_stream *s, unsigned char *frame, int len, int index)
{
    stream *st = (stream *)s;
    st->frames = index + 1;
    if (st->kind == DOWNLOAD && st->file) {
        fwrite(frame, 1, (size_t)len, st->file);
        fflush(st->file);
        st->done += (unsigned int)len;
    }
    if (st->cb)
        st->cb(st->handle, st->total, st->kind == DOWNLOAD ? st->done : (unsigned int)st->frames, st->user);
}

/* The end of a download: its file is complete. */
static void download_done(standin_stream *s)
{
    stream *st = (stream *)s;
    if (st->file)
        fclose(st->file);
    st->file = NULL;
}

/* Registers and starts a stream; returns its handle or 0 (caller holds the lock). */
static int open_stream(stream *st)
{
    int i;
    for (i = 0; i < MAX_STREAMS && streams[i]; i++)
        ;
    if (i == MAX_STREAMS) {
        free(st);
        return fail(ERR_PARAM);
    }
    st->handle = i + 1;
    st->s.emit = emit;
    st->speed = 1.0;
    st->base_clock = clock_now();
    memset(st->effect, 50, sizeof st->effect);
    streams[i] = st;
    if (!standin_stream_start(&st->s)) {
        streams[i] = NULL;
        free(st);
        return fail(ERR_PARAM);
    }
    return st->handle;
}

/* Stops a stream that is already out of the table (never with the lock held). */
static void close_stream(stream *st)
{
    int own = st->s.started && pthread_equal(pthread_self(), st->s.thread);
    standin_stream_stop(&st->s);
    if (st->file)
        fclose(st->file);
    if (!own)
        free(st);
}

/* Takes a stream out of the table; 0 when the handle is not one of kind. */
static stream *take_stream(int handle, int kind)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, kind);
    if (st)
        streams[handle - 1] = NULL;
    if (st && sound_handle == handle)
        sound_handle = 0;
    pthread_mutex_unlock(&lock);
    return st;
}

/* Takes every stream of a login (login 0: all) out of the table into out; returns how many. */
static int take_streams(int login, stream **out)
{
    int i, n = 0;
    for (i = 0; i < MAX_STREAMS; i++)
        if (streams[i] && (login == 0 || streams[i]->login == login)) {
            out[n++] = streams[i];
            streams[i] = NULL;
        }
    return n;
}

EXPORT int CLIENT_Init(void *cbDisconnect, void *dwUser)
{
    pthread_mutex_lock(&lock);
    init_count++;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* The last cleanup closes every login and stream. */
EXPORT void CLIENT_Cleanup(void)
{
    stream *list[MAX_STREAMS];
    int i, n = 0;
    pthread_mutex_lock(&lock);
    if (init_count > 0 && --init_count == 0) {
        n = take_streams(0, list);
        memset(sessions, 0, sizeof sessions);
        sound_handle = 0;
    }
    pthread_mutex_unlock(&lock);
    for (i = 0; i < n; i++)
        close_stream(list[i]);
}

EXPORT int CLIENT_GetLastError(void)
{
    return last_error;
}

EXPORT int CLIENT_Login(const char *ip, int port, const char *user, const char *password, NET_DEVICEINFO *info, int *error)
{
    device *d;
    int i, handle = 0, code = 0;
    pthread_mutex_lock(&lock);
    if (!init_count)
        code = ERR_NOT_INIT;
    else if (!standin_valid_ip(ip) || port <= 0 || !(d = find_device(ip)))
        code = ERR_PARAM;
    else if (!standin_account_ok(user, password))
        code = ERR_PASSWORD;
    else {
        for (i = 0; i < MAX_SESSIONS && sessions[i]; i++)
            ;
        if (i == MAX_SESSIONS)
            code = ERR_PARAM;
        else {
            int index = 0;
            while (devices[index] != d)
                index++;
            sessions[i] = index + 1;
            handle = i + 1;
        }
    }
    pthread_mutex_unlock(&lock);
    if (error)
        *error = code;
    if (!handle)
        return fail(code);
    if (info) {
        memset(info, 0, sizeof *info);
        snprintf((char *)info->sSerialNumber, sizeof info->sSerialNumber, "STANDIN-%s", ip);
        info->byAlarmInPortNum = 4;
        info->byAlarmOutPortNum = 2;
        info->byDiskNum = 1;
        info->byChanNum = CHANNELS;
    }
    return handle;
}

/* Closes the login and every stream it opened. */
EXPORT int CLIENT_Logout(int login)
{
    stream *list[MAX_STREAMS];
    int i, n = 0, ok;
    pthread_mutex_lock(&lock);
    ok = session_device(login) != NULL;
    if (ok) {
        sessions[login - 1] = 0;
        n = take_streams(login, list);
    }
    pthread_mutex_unlock(&lock);
    for (i = 0; i < n; i++)
        close_stream(list[i]);
    return ok;
}

EXPORT int CLIENT_RealPlay(int login, int channel, void *hWnd)
{
    stream *st;
    int handle;
    pthread_mutex_lock(&lock);
    if (!session_device(login)) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    if (channel < 0 || channel >= CHANNELS) {
        pthread_mutex_unlock(&lock);
        return fail(ERR_CHANNEL);
    }
    st = calloc(1, sizeof(stream));
    st->kind = LIVE;
    st->login = login;
    st->channel = channel;
    handle = open_stream(st);
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int CLIENT_StopRealPlay(int handle)
{
    stream *st = take_stream(handle, LIVE);
    if (!st)
        return 0;
    close_stream(st);
    return 1;
}

/* A picture of a live view or playback: a small file at the path given. */
EXPORT int CLIENT_CapturePicture(int handle, const char *path)
{
    char what[128];
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, LIVE);
    if (!st)
        st = find_stream(handle, PLAYBACK);
    if (st)
        snprintf(what, sizeof what, "DaHua picture, channel %d, frame %d", st->channel, st->frames);
    pthread_mutex_unlock(&lock);
    if (!st)
        return 0;
    return standin_write_file(path, what) ? 1 : fail(ERR_FILE);
}

EXPORT int CLIENT_ClientSetVideoEffect(int handle, unsigned char brightness, unsigned char contrast, unsigned char hue, unsigned char saturation)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, LIVE);
    if (st) {
        st->effect[0] = brightness;
        st->effect[1] = contrast;
        st->effect[2] = hue;
        st->effect[3] = saturation;
    }
    pthread_mutex_unlock(&lock);
    return st != NULL;
}

EXPORT int CLIENT_ClientGetVideoEffect(int handle, unsigned char *brightness, unsigned char *contrast, unsigned char *hue, unsigned char *saturation)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, LIVE);
    if (st) {
        *brightness = st->effect[0];
        *contrast = st->effect[1];
        *hue = st->effect[2];
        *saturation = st->effect[3];
    }
    pthread_mutex_unlock(&lock);
    return st != NULL;
}

/* Sound of one stream at a time. */
EXPORT int CLIENT_OpenSound(int handle)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, LIVE);
    if (!st)
        st = find_stream(handle, PLAYBACK);
    if (st)
        sound_handle = handle;
    pthread_mutex_unlock(&lock);
    return st != NULL;
}

EXPORT int CLIENT_CloseSound(void)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = sound_handle != 0;
    sound_handle = 0;
    pthread_mutex_unlock(&lock);
    return ok ? 1 : fail(ERR_HANDLE);
}

/*
 * Commands 0-9 move, zoom, focus and iris; 10 goes to the preset param2, 11 sets it, 12 clears it;
 * 32-35 are the diagonal moves. Going to a preset that was never set fails.
 */
EXPORT int CLIENT_DHPTZControl(int login, int channel, int command, unsigned char param1, unsigned char param2, unsigned char param3, int stop, void *param4)
{
    device *d;
    int ok = 0;
    pthread_mutex_lock(&lock);
    d = session_device(login);
    if (d && (channel < 0 || channel >= CHANNELS))
        last_error = ERR_CHANNEL;
    else if (d) {
        unsigned char *bits = &d->presets[channel][param2 / 8], bit = (unsigned char)(1 << (param2 % 8));
        if ((command >= 0 && command <= 9) || (command >= EXTRA_COMMAND_FIRST && command < EXTRA_COMMAND_FIRST + 4))
            ok = 1;
        else if (command == 10)
            ok = (*bits & bit) != 0;
        else if (command == 11 && param2 > 0) {
            *bits |= bit;
            ok = 1;
        } else if (command == 12 && param2 > 0) {
            *bits &= (unsigned char)~bit;
            ok = 1;
        }
        if (!ok)
            last_error = ERR_COMMAND;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int CLIENT_SetupChannelName(int login, const unsigned char *buf, int len)
{
    device *d;
    int ok = 0;
    pthread_mutex_lock(&lock);
    d = session_device(login);
    if (d && buf && len > 0 && len <= (int)sizeof d->names) {
        memcpy(d->names, buf, (size_t)len);
        d->names_len = len;
        ok = 1;
    } else if (d) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int CLIENT_SetupDeviceTime(int login, const NET_TIME *t)
{
    device *d;
    int ok = 0;
    pthread_mutex_lock(&lock);
    d = session_device(login);
    if (d && valid_time(t)) {
        d->clock_offset = (long)(to_time(t) - standin_now());
        ok = 1;
    } else if (d) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* The channel's recordings in [start, end): one per started hour, as many as nriFileinfo holds. */
EXPORT int CLIENT_QueryRecordFile(int login, int channel, int type, const NET_TIME *start, const NET_TIME *end, const char *cardid,
                                  NET_RECORDFILE_INFO *files, int maxlen, int *filecount, int waittime, int bTime)
{
    time_t starts[MAX_RECORDS], ends[MAX_RECORDS];
    int i, n, cap = maxlen / (int)sizeof(NET_RECORDFILE_INFO);
    if (filecount)
        *filecount = 0;
    pthread_mutex_lock(&lock);
    if (!session_device(login)) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    pthread_mutex_unlock(&lock);
    if (channel < 0 || channel >= CHANNELS)
        return fail(ERR_CHANNEL);
    if (!files || !filecount || !valid_time(start) || !valid_time(end))
        return fail(ERR_PARAM);
    n = standin_recordings(to_time(start), to_time(end), starts, ends, cap < MAX_RECORDS ? cap : MAX_RECORDS);
    for (i = 0; i < n; i++) {
        struct tm tm = standin_tm(starts[i]);
        NET_RECORDFILE_INFO *f = &files[i];
        memset(f, 0, sizeof *f);
        f->ch = (unsigned int)channel;
        snprintf(f->filename, sizeof f->filename, "ch%d_%04d%02d%02d_%02d%02d%02d.rec", channel, tm.tm_year + 1900, tm.tm_mon + 1,
                 tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec);
        f->size = (unsigned int)(ends[i] - starts[i]) * STANDIN_FRAME_LEN * STANDIN_FPS;
        from_time(&f->starttime, starts[i]);
        from_time(&f->endtime, ends[i]);
        f->startcluster = (unsigned int)i;
        f->nRecordFileType = type;
    }
    *filecount = n;
    return 1;
}

/* Starts a playback of [begin, end) for a login (login 0: a local file). */
static int start_playback(int login, int channel, time_t begin, time_t end, fDownLoadPosCallBack cb, void *user)
{
    stream *st;
    int handle;
    if (end <= begin)
        return fail(ERR_PARAM);
    pthread_mutex_lock(&lock);
    if (login && !session_device(login)) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    st = calloc(1, sizeof(stream));
    st->kind = PLAYBACK;
    st->login = login;
    st->channel = channel;
    st->begin = begin;
    st->end = end;
    st->total = (unsigned int)(end - begin) * STANDIN_FPS;
    st->cb = cb;
    st->user = user;
    handle = open_stream(st);
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int CLIENT_PlayBackByRecordFile(int login, const NET_RECORDFILE_INFO *file, void *hWnd, fDownLoadPosCallBack cb, void *user)
{
    if (!file || file->ch >= CHANNELS || !valid_time(&file->starttime) || !valid_time(&file->endtime))
        return fail(ERR_PARAM);
    return start_playback(login, (int)file->ch, to_time(&file->starttime), to_time(&file->endtime), cb, user);
}

EXPORT int CLIENT_PlayBackByTime(int login, int channel, const NET_TIME *start, const NET_TIME *stop, void *hWnd, fDownLoadPosCallBack cb, void *user)
{
    if (channel < 0 || channel >= CHANNELS)
        return fail(ERR_CHANNEL);
    if (!valid_time(start) || !valid_time(stop))
        return fail(ERR_PARAM);
    return start_playback(login, channel, to_time(start), to_time(stop), cb, user);
}

/*
 * Plays a file on this machine: it lasts one second per STANDIN_FPS frames of STANDIN_FRAME_LEN
 * bytes (at least one) and starts at the file's modification time.
 */
EXPORT int CLIENT_PlayBackByLocalFile(const char *path, void *hWnd)
{
    struct stat st;
    struct tm local;
    time_t begin;
    long seconds;
    if (!path || stat(path, &st) != 0 || !S_ISREG(st.st_mode) || st.st_size <= 0)
        return fail(ERR_FILE);
    seconds = (long)(st.st_size / (STANDIN_FRAME_LEN * STANDIN_FPS));
    localtime_r(&st.st_mtime, &local);
    begin = standin_mktime(local.tm_year + 1900, local.tm_mon + 1, local.tm_mday, local.tm_hour, local.tm_min, local.tm_sec);
    return start_playback(0, 0, begin, begin + (seconds > 0 ? seconds : 1), NULL, NULL);
}

EXPORT int CLIENT_StopPlayBack(int handle)
{
    stream *st = take_stream(handle, PLAYBACK);
    if (!st)
        return 0;
    close_stream(st);
    return 1;
}

/* Playback controls: 1 = pause/resume, 2 = step, 3 = fast, 4 = slow, 5 = normal. */
static int control(int handle, int what, int flag)
{
    stream *st;
    int ok = 1;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, PLAYBACK);
    if (st) {
        rebase(st);
        if (what == 1)
            st->paused = flag != 0;
        else if (what == 2 && flag)
            st->paused = 0;
        else if (what == 2) {
            st->paused = 1;
            st->base_frames = st->base_frames + 1 > st->total ? st->total : st->base_frames + 1;
        } else if (what == 3 && (ok = st->speed < MAX_SPEED))
            st->speed *= 2;
        else if (what == 4 && (ok = st->speed > 1 / MAX_SPEED))
            st->speed /= 2;
        else if (what == 5)
            st->speed = 1.0;
        if (!ok)
            last_error = ERR_COMMAND;
    }
    pthread_mutex_unlock(&lock);
    return st && ok;
}

EXPORT int CLIENT_PausePlayBack(int handle, int pause)
{
    return control(handle, 1, pause);
}

EXPORT int CLIENT_StepPlayBack(int handle, int stop)
{
    return control(handle, 2, stop);
}

EXPORT int CLIENT_FastPlayBack(int handle)
{
    return control(handle, 3, 0);
}

EXPORT int CLIENT_SlowPlayBack(int handle)
{
    return control(handle, 4, 0);
}

EXPORT int CLIENT_NormalPlayBack(int handle)
{
    return control(handle, 5, 0);
}

/* offsettime seconds from the start; 0xFFFFFFFF there makes offsetbyte apply. */
EXPORT int CLIENT_SeekPlayBack(int handle, unsigned int offsettime, unsigned int offsetbyte)
{
    stream *st;
    double frames = offsettime != 0xFFFFFFFFu ? (double)offsettime * STANDIN_FPS : floor((double)offsetbyte / STANDIN_FRAME_LEN);
    int ok = 0;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, PLAYBACK);
    if (st && frames <= st->total) {
        st->base_frames = frames;
        st->base_clock = clock_now();
        ok = 1;
    } else if (st) {
        last_error = ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int CLIENT_GetPlayBackOsdTime(int handle, NET_TIME *osd, NET_TIME *start, NET_TIME *end)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(handle, PLAYBACK);
    if (st) {
        from_time(osd, st->begin + (time_t)(position(st) / STANDIN_FPS));
        from_time(start, st->begin);
        from_time(end, st->end);
    }
    pthread_mutex_unlock(&lock);
    return st != NULL;
}

EXPORT int CLIENT_DownloadByRecordFile(int login, const NET_RECORDFILE_INFO *file, const char *path, fDownLoadPosCallBack cb, void *user)
{
    stream *st;
    FILE *f;
    int handle;
    pthread_mutex_lock(&lock);
    if (!session_device(login)) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    if (!file || file->ch >= CHANNELS || !path || !(f = fopen(path, "wb"))) {
        pthread_mutex_unlock(&lock);
        return fail(!file || file->ch >= CHANNELS ? ERR_PARAM : ERR_FILE);
    }
    st = calloc(1, sizeof(stream));
    st->kind = DOWNLOAD;
    st->login = login;
    st->channel = (int)file->ch;
    st->file = f;
    st->total = DOWNLOAD_FRAMES * STANDIN_FRAME_LEN;
    st->cb = cb;
    st->user = user;
    st->s.limit = DOWNLOAD_FRAMES;
    st->s.done = download_done;
    handle = open_stream(st);
    if (!handle)
        fclose(f);
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int CLIENT_StopDownload(int handle)
{
    stream *st = take_stream(handle, DOWNLOAD);
    if (!st)
        return 0;
    close_stream(st);
    return 1;
}
