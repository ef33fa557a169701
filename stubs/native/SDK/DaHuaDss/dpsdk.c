/*
 * Stand-in for the video platform client library SDK\DaHuaDss\dpsdk.dll (the DPSDK_* functions of
 * PlayerSDKLib.SDKWrapper.DaHuaDssSDK that DaHuaDSSPlayer calls). The platform is not here: each
 * server address is kept in memory. Every call takes the SDK handle of DPSDK_Create and returns 0
 * on success or an error code. Login takes the stand-ins' account (STANDIN_USER /
 * STANDIN_PASSWORD). Cameras are named by any id; times are seconds since 1970 UTC. Live view and
 * playback run a frame thread (the first frame is reported to the first-frame callback); playback
 * keeps a clock (pause, step, speed, seek) that its OSD time reads. A download writes
 * DOWNLOAD_FRAMES frames to its file, reporting progress in percent, then its end.
 */
#include "../../standin.h"
#include <math.h>
#include <stdint.h>

#define ID_LEN 64
#define MAX_SERVERS 64
#define MAX_HANDLES 256
#define MAX_STREAMS 256
#define MAX_RECORDS 256
#define DOWNLOAD_FRAMES STANDIN_GOP
#define MAX_SPEED 16.0

#define ERR_PARAM 1
#define ERR_HANDLE 2
#define ERR_LOGIN 3
#define ERR_NOT_LOGGED_IN 4
#define ERR_FILE 5
#define ERR_COMMAND 6
#define ERR_NO_QUERY 7

typedef struct {
    char szIp[ID_LEN];
    unsigned int nPort;
    char szUsername[ID_LEN];
    char szPassword[ID_LEN];
    int nProtocol;
    unsigned int iType;
} Login_Info_t;

typedef struct {
    char szCameraId[ID_LEN];
    int nRight, nStreamType, nMediaType, nTransType;
} Get_RealStream_Info_t;

typedef struct {
    char szCameraId[ID_LEN];
    int nRight, nSource, nRecordType;
    unsigned long long uBeginTime, uEndTime;
} Query_Record_Info_t;

typedef struct {
    unsigned long long uBeginTime, uEndTime;
} Single_Record_Info_t;

typedef struct {
    char szCameraId[ID_LEN];
    unsigned int nBegin, nCount, nRetCount;
    Single_Record_Info_t *pSingleRecord;
} Record_Info_t;

typedef struct {
    char szCameraId[ID_LEN];
    int nRight, nMode, nSource;
    unsigned long long uBeginTime, uEndTime;
} Get_RecordStream_Time_Info_t;

typedef void *(*fDownloadProgressCallback)(intptr_t h, int seq, int position, void *user);
typedef void *(*fDownloadFinishedCallback)(intptr_t h, int seq, void *user);
typedef void *(*fMediaDataFirstFrameCallback)(intptr_t h, int seq, const char *cameraId, int len, int playMode, int factoryType, void *user);

typedef struct {
    char ip[64];
    unsigned char names[512];
    int names_len;
} server;

enum { CB_ALARM, CB_STATUS, CB_TRAFFIC, CB_BAYCAR, CB_JSON, CB_PROGRESS, CB_FINISHED, CB_DOOR, CB_COUNT };

typedef struct {
    int used;
    int server; /* server index + 1 while logged in */
    void *callbacks[CB_COUNT], *users[CB_COUNT];
    char query_camera[ID_LEN]; /* the latest DPSDK_QueryRecord */
    time_t query_begin, query_end;
} instance;

enum { LIVE, PLAYBACK, DOWNLOAD };

typedef struct {
    standin_stream s; /* first, so the thread's callbacks can cast back */
    intptr_t owner;
    int seq, kind;
    char camera[ID_LEN];
    volatile int frames;
    unsigned char effect[4]; /* brightness, contrast, hue, saturation */
    time_t begin, end;
    double base_frames, base_clock, speed;
    int paused;
    FILE *file;
    void *progress, *finished, *progress_user, *finished_user;
} stream;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static server *servers[MAX_SERVERS];
static int server_count;
static instance instances[MAX_HANDLES]; /* SDK handle = slot + 1 */
static stream *streams[MAX_STREAMS];    /* sequence = slot + 1 */
static fMediaDataFirstFrameCallback first_frame;
static void *first_frame_user;

static double clock_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static int find_server(const char *ip)
{
    int i;
    for (i = 0; i < server_count; i++)
        if (strcmp(servers[i]->ip, ip) == 0)
            return i;
    if (server_count == MAX_SERVERS)
        return -1;
    servers[server_count] = calloc(1, sizeof(server));
    standin_copy(servers[server_count]->ip, sizeof servers[server_count]->ip, ip);
    return server_count++;
}

/* The instance of an SDK handle, or NULL (caller holds the lock). */
static instance *find_instance(intptr_t h)
{
    return h >= 1 && h <= MAX_HANDLES && instances[h - 1].used ? &instances[h - 1] : NULL;
}

/* Error code for a call that needs a login: 0 when h is logged in (caller holds the lock). */
static int check_login(intptr_t h)
{
    instance *in = find_instance(h);
    return !in ? ERR_HANDLE : !in->server ? ERR_NOT_LOGGED_IN : 0;
}

static stream *find_stream(intptr_t h, intptr_t seq, int kind)
{
    stream *st = seq >= 1 && seq <= MAX_STREAMS ? streams[seq - 1] : NULL;
    return st && st->owner == h && st->kind == kind ? st : NULL;
}

static double position(stream *st)
{
    double pos = st->base_frames;
    double last = (double)(st->end - st->begin) * STANDIN_FPS;
    if (!st->paused)
        pos += st->speed * (clock_now() - st->base_clock) * STANDIN_FPS;
    return pos > last ? last : pos;
}

static void emit(standin_stream *s, unsigned char *frame, int len, int index)
{
    stream *st = (stream *)s;
    st->frames = index + 1;
    if (st->kind == DOWNLOAD) {
        fwrite(frame, 1, (size_t)len, st->file);
        fflush(st->file);
        if (st->progress)
            ((fDownloadProgressCallback)st->progress)(st->owner, st->seq, (index + 1) * 100 / DOWNLOAD_FRAMES, st->progress_user);
    } else if (index == 0 && first_frame) {
        first_frame(st->owner, st->seq, st->camera, (int)strlen(st->camera), st->kind, 0, first_frame_user);
    }
}

/* The end of a download: its file is complete. */
static void download_done(standin_stream *s)
{
    stream *st = (stream *)s;
    fclose(st->file);
    st->file = NULL;
    if (st->finished)
        ((fDownloadFinishedCallback)st->finished)(st->owner, st->seq, st->finished_user);
}

/* Registers and starts a stream of h; returns 0 or an error code, the sequence in *seq. */
static int open_stream(intptr_t h, stream *st, intptr_t *seq)
{
    int i;
    for (i = 0; i < MAX_STREAMS && streams[i]; i++)
        ;
    if (i == MAX_STREAMS) {
        free(st);
        return ERR_PARAM;
    }
    st->owner = h;
    st->seq = i + 1;
    st->s.emit = emit;
    st->speed = 1.0;
    st->base_clock = clock_now();
    memset(st->effect, 50, sizeof st->effect);
    streams[i] = st;
    if (!standin_stream_start(&st->s)) {
        streams[i] = NULL;
        free(st);
        return ERR_PARAM;
    }
    *seq = st->seq;
    return 0;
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

static intptr_t stop_stream(intptr_t h, intptr_t seq, int kind)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(h, seq, kind);
    if (st)
        streams[seq - 1] = NULL;
    pthread_mutex_unlock(&lock);
    if (!st)
        return ERR_HANDLE;
    close_stream(st);
    return 0;
}

/* Stops every stream of h. */
static void stop_streams(intptr_t h)
{
    stream *list[MAX_STREAMS];
    int i, n = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_STREAMS; i++)
        if (streams[i] && streams[i]->owner == h) {
            list[n++] = streams[i];
            streams[i] = NULL;
        }
    pthread_mutex_unlock(&lock);
    for (i = 0; i < n; i++)
        close_stream(list[i]);
}

EXPORT intptr_t DPSDK_Create(int type, intptr_t *handle)
{
    int i;
    if (!handle)
        return ERR_PARAM;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_HANDLES && instances[i].used; i++)
        ;
    if (i < MAX_HANDLES) {
        memset(&instances[i], 0, sizeof instances[i]);
        instances[i].used = 1;
        *handle = i + 1;
    }
    pthread_mutex_unlock(&lock);
    return i < MAX_HANDLES ? 0 : ERR_PARAM;
}

/* Logs out, stops the handle's streams and frees it. */
EXPORT intptr_t DPSDK_Destroy(intptr_t h)
{
    int ok;
    stop_streams(h);
    pthread_mutex_lock(&lock);
    ok = find_instance(h) != NULL;
    if (ok)
        instances[h - 1].used = 0;
    pthread_mutex_unlock(&lock);
    return ok ? 0 : ERR_HANDLE;
}

/* The stand-in keeps no process-wide state to set up or release. */
EXPORT intptr_t DPSDK_InitExt(void)
{
    return 0;
}

EXPORT intptr_t DPSDK_UnitExt(void)
{
    return 0;
}

/* Logging and crash dumps: accepted, nothing is written. */
EXPORT intptr_t DPSDK_SetLog(intptr_t h, int level, const char *path, int screen, int debugger)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = find_instance(h) != NULL;
    pthread_mutex_unlock(&lock);
    return ok ? 0 : ERR_HANDLE;
}

EXPORT intptr_t DPSDK_StartMonitor(intptr_t h, const char *name)
{
    return DPSDK_SetLog(h, 0, name, 0, 0);
}

static intptr_t set_callback(intptr_t h, int which, void *fun, void *user)
{
    instance *in;
    pthread_mutex_lock(&lock);
    in = find_instance(h);
    if (in) {
        in->callbacks[which] = fun;
        in->users[which] = user;
    }
    pthread_mutex_unlock(&lock);
    return in ? 0 : ERR_HANDLE;
}

EXPORT intptr_t DPSDK_SetDPSDKAlarmCallback(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_ALARM, fun, user);
}

EXPORT intptr_t DPSDK_SetDPSDKDeviceStatusCallback(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_STATUS, fun, user);
}

EXPORT intptr_t DPSDK_SetDPSDKTrafficAlarmCallback(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_TRAFFIC, fun, user);
}

EXPORT intptr_t DPSDK_SetDPSDKGetBayCarInfoCallbackEx(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_BAYCAR, fun, user);
}

EXPORT intptr_t DPSDK_SetGeneralJsonTransportCallbackEx(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_JSON, fun, user);
}

EXPORT intptr_t DPSDK_SetDownloadProgressCallback(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_PROGRESS, fun, user);
}

EXPORT intptr_t DPSDK_SetDownloadFinishedCallback(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_FINISHED, fun, user);
}

EXPORT intptr_t DPSDK_SetPecDoorStatusCallback(intptr_t h, void *fun, void *user)
{
    return set_callback(h, CB_DOOR, fun, user);
}

/* One callback for the whole process. */
EXPORT intptr_t DPSDK_SetMediaDataFirstFrameCallback(void *fun, void *user)
{
    pthread_mutex_lock(&lock);
    first_frame = (fMediaDataFirstFrameCallback)fun;
    first_frame_user = user;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT intptr_t DPSDK_Login(intptr_t h, const Login_Info_t *info, intptr_t timeout)
{
    instance *in;
    int index, code = 0;
    if (!info || !standin_valid_ip(info->szIp) || info->nPort == 0)
        return ERR_PARAM;
    if (!standin_account_ok(info->szUsername, info->szPassword))
        return ERR_LOGIN;
    pthread_mutex_lock(&lock);
    in = find_instance(h);
    index = find_server(info->szIp);
    if (!in)
        code = ERR_HANDLE;
    else if (index < 0)
        code = ERR_PARAM;
    else
        in->server = index + 1;
    pthread_mutex_unlock(&lock);
    return code;
}

/* Logs out and stops the handle's streams. */
EXPORT intptr_t DPSDK_Logout(intptr_t h, intptr_t timeout)
{
    int code;
    pthread_mutex_lock(&lock);
    code = check_login(h);
    if (!code)
        instances[h - 1].server = 0;
    pthread_mutex_unlock(&lock);
    if (!code)
        stop_streams(h);
    return code;
}

EXPORT intptr_t DPSDK_SetChannelName(intptr_t h, const unsigned char *buf, int len, intptr_t timeout)
{
    int code;
    pthread_mutex_lock(&lock);
    code = check_login(h);
    if (!code && (!buf || len <= 0 || len > (int)sizeof servers[0]->names))
        code = ERR_PARAM;
    if (!code) {
        server *sv = servers[instances[h - 1].server - 1];
        memcpy(sv->names, buf, (size_t)len);
        sv->names_len = len;
    }
    pthread_mutex_unlock(&lock);
    return code;
}

/* Starts a stream of h on a camera; playback streams run between begin and end. */
static intptr_t start(intptr_t h, int kind, const char *camera, time_t begin, time_t end, intptr_t *seq)
{
    stream *st;
    int code;
    if (!seq || !camera || !camera[0] || (kind == PLAYBACK && end <= begin))
        return ERR_PARAM;
    pthread_mutex_lock(&lock);
    code = check_login(h);
    if (!code) {
        st = calloc(1, sizeof(stream));
        st->kind = kind;
        standin_copy(st->camera, sizeof st->camera, camera);
        st->begin = begin;
        st->end = end;
        code = open_stream(h, st, seq);
    }
    pthread_mutex_unlock(&lock);
    return code;
}

EXPORT intptr_t DPSDK_StartRealplay(intptr_t h, intptr_t *seq, const Get_RealStream_Info_t *info, void *hWnd, intptr_t timeout)
{
    return start(h, LIVE, info ? info->szCameraId : NULL, 0, 0, seq);
}

EXPORT intptr_t DPSDK_StopRealplayBySeq(intptr_t h, intptr_t seq, intptr_t timeout)
{
    return stop_stream(h, seq, LIVE);
}

/* A picture of the live stream: a small file at the path given. */
EXPORT intptr_t DPSDK_CapturePictureBySeq(intptr_t h, intptr_t seq, const char *path)
{
    char what[160];
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(h, seq, LIVE);
    if (st)
        snprintf(what, sizeof what, "DSS picture, camera %s, frame %d", st->camera, st->frames);
    pthread_mutex_unlock(&lock);
    if (!st)
        return ERR_HANDLE;
    return standin_write_file(path, what) ? 0 : ERR_FILE;
}

EXPORT intptr_t DPSDK_SetVideoEffectBySeq(intptr_t h, intptr_t seq, unsigned char brightness, unsigned char contrast, unsigned char hue, unsigned char saturation)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(h, seq, LIVE);
    if (st) {
        st->effect[0] = brightness;
        st->effect[1] = contrast;
        st->effect[2] = hue;
        st->effect[3] = saturation;
    }
    pthread_mutex_unlock(&lock);
    return st ? 0 : ERR_HANDLE;
}

EXPORT intptr_t DPSDK_GetVideoEffectBySeq(intptr_t h, intptr_t seq, unsigned char *brightness, unsigned char *contrast, unsigned char *hue, unsigned char *saturation)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(h, seq, LIVE);
    if (st) {
        *brightness = st->effect[0];
        *contrast = st->effect[1];
        *hue = st->effect[2];
        *saturation = st->effect[3];
    }
    pthread_mutex_unlock(&lock);
    return st ? 0 : ERR_HANDLE;
}

/* A camera's recordings in [begin, end): one per started hour. Kept for DPSDK_GetRecordInfo. */
EXPORT int DPSDK_QueryRecord(intptr_t h, const Query_Record_Info_t *query, int *count, intptr_t timeout)
{
    time_t starts[MAX_RECORDS], ends[MAX_RECORDS];
    int code;
    if (!query || !count || !query->szCameraId[0] || query->uEndTime <= query->uBeginTime)
        return ERR_PARAM;
    pthread_mutex_lock(&lock);
    code = check_login(h);
    if (!code) {
        instance *in = &instances[h - 1];
        standin_copy(in->query_camera, sizeof in->query_camera, query->szCameraId);
        in->query_begin = (time_t)query->uBeginTime;
        in->query_end = (time_t)query->uEndTime;
        *count = standin_recordings(in->query_begin, in->query_end, starts, ends, MAX_RECORDS);
    }
    pthread_mutex_unlock(&lock);
    return code;
}

EXPORT int DPSDK_GetRecordInfo(intptr_t h, Record_Info_t *records)
{
    time_t starts[MAX_RECORDS], ends[MAX_RECORDS];
    int code, i, n;
    if (!records || !records->pSingleRecord)
        return ERR_PARAM;
    pthread_mutex_lock(&lock);
    code = check_login(h);
    if (!code && strcmp(instances[h - 1].query_camera, records->szCameraId) != 0)
        code = ERR_NO_QUERY;
    if (!code) {
        n = standin_recordings(instances[h - 1].query_begin, instances[h - 1].query_end, starts, ends, MAX_RECORDS);
        records->nRetCount = 0;
        for (i = (int)records->nBegin; i < n && records->nRetCount < records->nCount; i++) {
            records->pSingleRecord[records->nRetCount].uBeginTime = (unsigned long long)starts[i];
            records->pSingleRecord[records->nRetCount].uEndTime = (unsigned long long)ends[i];
            records->nRetCount++;
        }
    }
    pthread_mutex_unlock(&lock);
    return code;
}

EXPORT intptr_t DPSDK_StartPlaybackByTime(intptr_t h, intptr_t *seq, const Get_RecordStream_Time_Info_t *info, void *hWnd, intptr_t timeout)
{
    if (!info)
        return ERR_PARAM;
    return start(h, PLAYBACK, info->szCameraId, (time_t)info->uBeginTime, (time_t)info->uEndTime, seq);
}

/*
 * Plays a file on this machine: it lasts one second per STANDIN_FPS frames of STANDIN_FRAME_LEN
 * bytes (at least one) and starts at the file's modification time.
 */
EXPORT intptr_t DPSDK_StartPlaybackByLocalFile(intptr_t h, intptr_t *seq, const char *path, void *hWnd)
{
    struct stat fs;
    long seconds;
    if (!path || stat(path, &fs) != 0 || !S_ISREG(fs.st_mode) || fs.st_size <= 0)
        return ERR_FILE;
    seconds = (long)(fs.st_size / (STANDIN_FRAME_LEN * STANDIN_FPS));
    return start(h, PLAYBACK, path, fs.st_mtime, fs.st_mtime + (seconds > 0 ? seconds : 1), seq);
}

EXPORT intptr_t DPSDK_StopPlaybackBySeq(intptr_t h, intptr_t seq, intptr_t timeout)
{
    return stop_stream(h, seq, PLAYBACK);
}

/* Playback controls: 1 = pause/resume, 2 = step, 3 = fast, 4 = slow, 5 = normal. */
static intptr_t control(intptr_t h, intptr_t seq, int what, int flag)
{
    stream *st;
    int ok = 1;
    pthread_mutex_lock(&lock);
    st = find_stream(h, seq, PLAYBACK);
    if (st) {
        st->base_frames = position(st);
        st->base_clock = clock_now();
        if (what == 1)
            st->paused = flag != 0;
        else if (what == 2 && flag)
            st->paused = 0;
        else if (what == 2) {
            st->paused = 1;
            if (st->base_frames + 1 <= (double)(st->end - st->begin) * STANDIN_FPS)
                st->base_frames += 1;
        } else if (what == 3 && (ok = st->speed < MAX_SPEED))
            st->speed *= 2;
        else if (what == 4 && (ok = st->speed > 1 / MAX_SPEED))
            st->speed /= 2;
        else if (what == 5)
            st->speed = 1.0;
    }
    pthread_mutex_unlock(&lock);
    return !st ? ERR_HANDLE : ok ? 0 : ERR_COMMAND;
}

EXPORT intptr_t DPSDK_PausePlaybackBySeq(intptr_t h, intptr_t seq, int pause, intptr_t timeout)
{
    return control(h, seq, 1, pause);
}

EXPORT intptr_t DPSDK_StepPlaybackBySeq(intptr_t h, intptr_t seq, int stop, intptr_t timeout)
{
    return control(h, seq, 2, stop);
}

EXPORT intptr_t DPSDK_FastPlaybackBySeq(intptr_t h, intptr_t seq, intptr_t timeout)
{
    return control(h, seq, 3, 0);
}

EXPORT intptr_t DPSDK_SlowPlaybackBySeq(intptr_t h, intptr_t seq, intptr_t timeout)
{
    return control(h, seq, 4, 0);
}

EXPORT intptr_t DPSDK_NormalPlaybackBySeq(intptr_t h, intptr_t seq, intptr_t timeout)
{
    return control(h, seq, 5, 0);
}

/* offsetTime seconds from the start; 0xFFFFFFFF there makes offsetByte apply. */
EXPORT intptr_t DPSDK_SeekPlaybackBySeq(intptr_t h, intptr_t seq, unsigned int offsetTime, unsigned int offsetByte, intptr_t timeout)
{
    stream *st;
    double frames = offsetTime != 0xFFFFFFFFu ? (double)offsetTime * STANDIN_FPS : floor((double)offsetByte / STANDIN_FRAME_LEN);
    int code = 0;
    pthread_mutex_lock(&lock);
    st = find_stream(h, seq, PLAYBACK);
    if (!st)
        code = ERR_HANDLE;
    else if (frames > (double)(st->end - st->begin) * STANDIN_FPS)
        code = ERR_PARAM;
    else {
        st->base_frames = frames;
        st->base_clock = clock_now();
    }
    pthread_mutex_unlock(&lock);
    return code;
}

EXPORT intptr_t DPSDK_GetPlaybackTimeBySeq(intptr_t h, intptr_t seq, unsigned long long *osd, unsigned long long *begin, unsigned long long *end)
{
    stream *st;
    pthread_mutex_lock(&lock);
    st = find_stream(h, seq, PLAYBACK);
    if (st) {
        *osd = (unsigned long long)(st->begin + (time_t)(position(st) / STANDIN_FPS));
        *begin = (unsigned long long)st->begin;
        *end = (unsigned long long)st->end;
    }
    pthread_mutex_unlock(&lock);
    return st ? 0 : ERR_HANDLE;
}

EXPORT intptr_t DPSDK_DownloadRecordByTime(intptr_t h, int *seq, const Get_RecordStream_Time_Info_t *info, const char *path, intptr_t timeout)
{
    stream *st;
    FILE *f;
    intptr_t started = 0;
    int code;
    if (!seq || !info || !info->szCameraId[0] || info->uEndTime <= info->uBeginTime || !path)
        return ERR_PARAM;
    pthread_mutex_lock(&lock);
    code = check_login(h);
    if (!code && !(f = fopen(path, "wb")))
        code = ERR_FILE;
    if (!code) {
        instance *in = &instances[h - 1];
        st = calloc(1, sizeof(stream));
        st->kind = DOWNLOAD;
        standin_copy(st->camera, sizeof st->camera, info->szCameraId);
        st->file = f;
        st->progress = in->callbacks[CB_PROGRESS];
        st->progress_user = in->users[CB_PROGRESS];
        st->finished = in->callbacks[CB_FINISHED];
        st->finished_user = in->users[CB_FINISHED];
        st->s.limit = DOWNLOAD_FRAMES;
        st->s.done = download_done;
        code = open_stream(h, st, &started);
        if (code)
            fclose(f);
        *seq = (int)started;
    }
    pthread_mutex_unlock(&lock);
    return code;
}

EXPORT intptr_t DPSDK_StopDownloadBySeq(intptr_t h, int seq, intptr_t timeout)
{
    return stop_stream(h, seq, DOWNLOAD);
}
