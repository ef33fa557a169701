/*
 * Stand-in for the recorders' network library SDK\MZM\NSDEVNET.dll: the NS_NET_* functions of
 * PlayerSDKLib.SDKWrapper.MZMSDK, which MZMPlayer and ShenGuangPlayer both call. The recorder is
 * not here: each device address is a recorder kept in memory with CHANNELS channels. Login takes
 * the stand-ins' account (STANDIN_USER / STANDIN_PASSWORD); a failing call returns 0 / -1 / FALSE
 * and NS_NET_GetLastErr tells why. Streams are threads that hand synthetic frames to the data
 * callback; each frame carries at byte 8 its position in the recording (ms) and at byte 12 the
 * recording's length (s, 0 for live), which the decoder stand-in (VSK_OvPlayLib) reads back.
 */
#include "../../standin.h"

#define CHANNELS 4
#define MAX_SESSIONS 256
#define MAX_STREAMS 256
#define MAX_FILES 256
#define DOWNLOAD_FRAMES STANDIN_FPS

/* Codes of NS_NET_GetLastErr; the players name 2113 (SDK_ErrorCode.NET_DVR_INVALID_HANDLE). */
#define NS_ERR_PARAM 2101
#define NS_ERR_PASSWORD 2102
#define NS_ERR_FILE 2103
#define NS_ERR_NOT_LOGGED_IN 2113
#define NS_ERR_HANDLE 2114

/* Results of NS_NET_SearchNextFile: 0 a file, 1 no more files, -1 error. */
#define NS_SEARCH_FILE 0
#define NS_SEARCH_END 1

#define NS_DATA_VIDEO 1

typedef struct {
    int normal_sys_set;
    int local_preview_channel;
    int local_replay_channel;
    int net_preview_channel;
    int net_replay_channel;
} USER_PRIVILEGE;

typedef struct {
    unsigned char video_chns;
    unsigned char audio_chns;
    unsigned char alarmin_chns;
    unsigned char alarmout_chns;
    unsigned char serial_num;
    unsigned char dec_pic_size;
    int vga_resolution;
    int version;
    unsigned char reserved[12];
    unsigned char release_date[32];
} NVR_SYS_INFO;

typedef struct {
    int channel;
    int type;
    int start_time;
    int end_time;
} SEARCH_COND;

typedef struct {
    unsigned char channel;
    unsigned char lock;
    unsigned char disk_no;
    unsigned char partition_no;
    unsigned char segment_no;
    unsigned char type;
    int file_no;
    int start_time;
    int end_time;
    int size;
} FILE_INFO;

typedef struct {
    int channel;
    int rate_type;
    int tran_mode;
    int rate_size;
    char reserve[8];
} TRANSPOND_INFO;

typedef void (*DataPlayCallBack)(int handle, int type, void *buffer, int size, void *user);

typedef struct {
    int handle;
    char ip[64];
} session;

typedef struct {
    standin_stream s; /* first, so the thread's pointer is the stream's */
    int kind;
    int user_handle;
    DataPlayCallBack callback;
    void *user;
    int pos_ms;
    int length_s;
    FILE *file;
} stream;

enum { LIVE = 1, PLAYBACK, DOWNLOAD };

typedef struct {
    int handle;
    int count, next;
    FILE_INFO files[MAX_FILES];
} search;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static session sessions[MAX_SESSIONS];
static stream *streams[MAX_STREAMS];
static search *searches[MAX_SESSIONS];
static int next_handle = 1; /* handles are never reused, so a stale one fails */
static __thread int last_error;

static session *find_session(int handle)
{
    int i;
    for (i = 0; i < MAX_SESSIONS; i++)
        if (handle > 0 && sessions[i].handle == handle)
            return &sessions[i];
    return NULL;
}

static stream **find_stream(int handle, int kind)
{
    int i;
    for (i = 0; i < MAX_STREAMS; i++)
        if (streams[i] && streams[i]->s.handle == handle && streams[i]->kind == kind)
            return &streams[i];
    return NULL;
}

/* Stops a stream taken out of the table (without the lock, the thread may be taking it). */
static void end_stream(stream *st)
{
    standin_stream_stop(&st->s);
    if (st->file)
        fclose(st->file);
    free(st);
}

static void stamp(unsigned char *frame, int pos_ms, int length_s)
{
    memcpy(frame + 8, &pos_ms, 4);
    memcpy(frame + 12, &length_s, 4);
}

static void emit(standin_stream *s, unsigned char *frame, int len, int index)
{
    stream *st = (stream *)s;
    pthread_mutex_lock(&lock);
    if (st->kind == PLAYBACK && st->pos_ms >= st->length_s * 1000) {
        s->running = 0; /* the end of the recording */
        pthread_mutex_unlock(&lock);
        return;
    }
    stamp(frame, st->pos_ms, st->length_s);
    st->pos_ms += 1000 / STANDIN_FPS;
    pthread_mutex_unlock(&lock);
    if (st->file)
        fwrite(frame, 1, len, st->file);
    else
        st->callback(s->handle, NS_DATA_VIDEO, frame, len, st->user);
}

/* A download's end: the file is complete. */
static void downloaded(standin_stream *s)
{
    stream *st = (stream *)s;
    fclose(st->file);
    st->file = NULL;
}

/* Starts a stream for a logged-in user; returns its handle, or 0 with last_error set. */
static int start_stream(int user_handle, int kind, DataPlayCallBack cb, void *user, int pos_ms, int length_s, FILE *file)
{
    stream *st;
    int i, handle = 0;
    pthread_mutex_lock(&lock);
    if (!find_session(user_handle)) {
        last_error = NS_ERR_NOT_LOGGED_IN;
        pthread_mutex_unlock(&lock);
        return 0;
    }
    for (i = 0; i < MAX_STREAMS && streams[i]; i++)
        ;
    st = i < MAX_STREAMS ? calloc(1, sizeof *st) : NULL;
    if (st) {
        st->kind = kind;
        st->user_handle = user_handle;
        st->callback = cb;
        st->user = user;
        st->pos_ms = pos_ms;
        st->length_s = length_s;
        st->file = file;
        st->s.handle = handle = next_handle++;
        st->s.emit = emit;
        if (kind == DOWNLOAD) {
            st->s.limit = DOWNLOAD_FRAMES;
            st->s.done = downloaded;
        }
        streams[i] = st;
        if (!standin_stream_start(&st->s)) {
            streams[i] = NULL;
            free(st);
            st = NULL;
        }
    }
    if (!st) {
        handle = 0;
        last_error = NS_ERR_PARAM;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

static int stop_stream(int handle, int kind)
{
    stream **slot, *st = NULL;
    pthread_mutex_lock(&lock);
    slot = find_stream(handle, kind);
    if (slot) {
        st = *slot;
        *slot = NULL;
    } else {
        last_error = NS_ERR_HANDLE;
    }
    pthread_mutex_unlock(&lock);
    if (st)
        end_stream(st);
    return st != NULL;
}

/* Takes out every stream of a user (0: of all users) and stops them. */
static void stop_user_streams(int user_handle)
{
    stream *taken[MAX_STREAMS];
    int i, n = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_STREAMS; i++)
        if (streams[i] && (user_handle == 0 || streams[i]->user_handle == user_handle)) {
            taken[n++] = streams[i];
            streams[i] = NULL;
        }
    pthread_mutex_unlock(&lock);
    for (i = 0; i < n; i++)
        end_stream(taken[i]);
}

static int valid_file(const FILE_INFO *f)
{
    return f && f->channel < CHANNELS && f->end_time > f->start_time;
}

/* The stand-in has no network to lose, so the exception callback is accepted and never called. */
EXPORT int NS_NET_ExceptionCallBack(int message, void *hwnd, void *callback, void *user)
{
    return 1;
}

EXPORT int NS_NET_Initate(void)
{
    return 1;
}

/* Ends every stream and session. */
EXPORT int NS_NET_Clear(void)
{
    int i;
    stop_user_streams(0);
    pthread_mutex_lock(&lock);
    memset(sessions, 0, sizeof sessions);
    for (i = 0; i < MAX_SESSIONS; i++) {
        free(searches[i]);
        searches[i] = NULL;
    }
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int NS_NET_GetLastErr(void)
{
    return last_error;
}

/* Returns a user handle > 0, or 0 when the address or the account is wrong. */
EXPORT int NS_NET_Login(const char *ip, int port, const char *user, const char *password, USER_PRIVILEGE *privilege, NVR_SYS_INFO *info)
{
    int i, handle = 0;
    if (!standin_valid_ip(ip) || port <= 0 || port > 65535) {
        last_error = NS_ERR_PARAM;
        return 0;
    }
    if (!standin_account_ok(user, password)) {
        last_error = NS_ERR_PASSWORD;
        return 0;
    }
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_SESSIONS; i++)
        if (!sessions[i].handle) {
            sessions[i].handle = handle = next_handle++;
            standin_copy(sessions[i].ip, sizeof sessions[i].ip, ip);
            break;
        }
    pthread_mutex_unlock(&lock);
    if (!handle) {
        last_error = NS_ERR_PARAM;
        return 0;
    }
    if (privilege) {
        privilege->normal_sys_set = 1;
        privilege->local_preview_channel = privilege->local_replay_channel = (1 << CHANNELS) - 1;
        privilege->net_preview_channel = privilege->net_replay_channel = (1 << CHANNELS) - 1;
    }
    if (info) {
        memset(info, 0, sizeof *info);
        info->video_chns = CHANNELS;
        info->dec_pic_size = CHANNELS;
        info->version = 1;
        standin_copy((char *)info->release_date, sizeof info->release_date, "stand-in");
    }
    return handle;
}

EXPORT int NS_NET_Logout(int user_handle)
{
    session *s;
    pthread_mutex_lock(&lock);
    s = find_session(user_handle);
    if (s)
        s->handle = 0;
    else
        last_error = NS_ERR_NOT_LOGGED_IN;
    pthread_mutex_unlock(&lock);
    if (s)
        stop_user_streams(user_handle);
    return s != NULL;
}

/* Live view of one channel (-1: all pictures of the recorder); returns a handle or 0. */
EXPORT int NS_NET_VideoTranspondStart(int user_handle, DataPlayCallBack cb, TRANSPOND_INFO *info, void *hwnd, void *user)
{
    if (!cb || !info || info->channel < -1 || info->channel >= CHANNELS || info->rate_type < 0 || info->rate_type > 1) {
        last_error = NS_ERR_PARAM;
        return 0;
    }
    return start_stream(user_handle, LIVE, cb, user, 0, 0, NULL);
}

EXPORT int NS_NET_VideoTranspondStop(int handle)
{
    return stop_stream(handle, LIVE);
}

/* The recordings of the asked window (one per hour) become a search; returns its handle or -1. */
EXPORT int NS_NET_SearchFile(int user_handle, SEARCH_COND *cond)
{
    time_t starts[MAX_FILES], ends[MAX_FILES];
    search *sr = NULL;
    int i, n, slot, handle = -1;
    if (!cond || cond->channel < 0 || cond->channel >= CHANNELS || cond->end_time <= cond->start_time) {
        last_error = NS_ERR_PARAM;
        return -1;
    }
    pthread_mutex_lock(&lock);
    for (slot = 0; slot < MAX_SESSIONS && searches[slot]; slot++)
        ;
    if (!find_session(user_handle)) {
        last_error = NS_ERR_NOT_LOGGED_IN;
    } else if (slot == MAX_SESSIONS || !(sr = calloc(1, sizeof *sr))) {
        last_error = NS_ERR_PARAM;
    } else {
        n = standin_recordings(cond->start_time, cond->end_time, starts, ends, MAX_FILES);
        for (i = 0; i < n; i++) {
            FILE_INFO *f = &sr->files[i];
            f->channel = (unsigned char)cond->channel;
            f->type = 1; /* scheduled */
            f->segment_no = (unsigned char)i;
            f->file_no = (int)(starts[i] / 3600);
            f->start_time = (int)starts[i];
            f->end_time = (int)ends[i];
            f->size = (int)(ends[i] - starts[i]) * STANDIN_FPS * STANDIN_FRAME_LEN;
        }
        sr->count = n;
        sr->handle = handle = next_handle++;
        searches[slot] = sr;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int NS_NET_SearchNextFile(int handle, FILE_INFO *info)
{
    int i, result = -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_SESSIONS; i++)
        if (searches[i] && searches[i]->handle == handle)
            break;
    if (i == MAX_SESSIONS || !info) {
        last_error = NS_ERR_HANDLE;
    } else if (searches[i]->next < searches[i]->count) {
        *info = searches[i]->files[searches[i]->next++];
        result = NS_SEARCH_FILE;
    } else {
        result = NS_SEARCH_END;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

EXPORT int NS_NET_SearchFileClose(int handle)
{
    int i, ok = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_SESSIONS; i++)
        if (searches[i] && searches[i]->handle == handle) {
            free(searches[i]);
            searches[i] = NULL;
            ok = 1;
        }
    if (!ok)
        last_error = NS_ERR_HANDLE;
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Plays a recording from offset seconds on; returns a handle or -1. */
EXPORT int NS_NET_PlayBackStartByName(int user_handle, FILE_INFO *info, int offset, DataPlayCallBack cb, void *hwnd, void *user)
{
    int length, handle;
    if (!cb || !valid_file(info) || offset < 0 || offset >= info->end_time - info->start_time) {
        last_error = NS_ERR_PARAM;
        return -1;
    }
    length = info->end_time - info->start_time;
    handle = start_stream(user_handle, PLAYBACK, cb, user, offset * 1000, length, NULL);
    return handle ? handle : -1;
}

EXPORT int NS_NET_PlayBackStop(int handle)
{
    return stop_stream(handle, PLAYBACK);
}

/* Moves a playback to a percentage of its recording. */
EXPORT int NS_NET_SetPlayBackPos(int handle, int percent)
{
    stream **slot;
    pthread_mutex_lock(&lock);
    slot = find_stream(handle, PLAYBACK);
    if (!slot)
        last_error = NS_ERR_HANDLE;
    else if (percent < 0 || percent > 100)
        last_error = NS_ERR_PARAM;
    else
        (*slot)->pos_ms = (int)((long long)(*slot)->length_s * 1000 * percent / 100);
    pthread_mutex_unlock(&lock);
    return slot && percent >= 0 && percent <= 100;
}

/* Writes DOWNLOAD_FRAMES frames of the recording to the file, then closes it; a handle or -1. */
EXPORT int NS_NET_DownloadStart(int user_handle, FILE_INFO *info, DataPlayCallBack cb, const char *file_name, void *user)
{
    FILE *f;
    int handle, logged_in;
    if (!valid_file(info) || !file_name || !*file_name) {
        last_error = NS_ERR_PARAM;
        return -1;
    }
    pthread_mutex_lock(&lock);
    logged_in = find_session(user_handle) != NULL;
    pthread_mutex_unlock(&lock);
    if (!logged_in) {
        last_error = NS_ERR_NOT_LOGGED_IN;
        return -1;
    }
    f = fopen(file_name, "wb");
    if (!f) {
        last_error = NS_ERR_FILE;
        return -1;
    }
    handle = start_stream(user_handle, DOWNLOAD, cb, user, 0, info->end_time - info->start_time, f);
    if (!handle) {
        fclose(f);
        return -1;
    }
    return handle;
}

EXPORT int NS_NET_DownloadStop(int handle)
{
    return stop_stream(handle, DOWNLOAD);
}
