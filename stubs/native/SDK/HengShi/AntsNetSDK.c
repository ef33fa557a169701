/*
 * Stand-in for the HengShi recorders' network library (SDK\HengShi\AntsNetSDK.dll, the
 * ANTS_NET_DVR_* functions of PlayerSDKLib.SDKWrapper.HengShiSDK that HengShiPlayer calls). The
 * recorder is not here: each device address is a recorder with DEVICE_CHANNELS channels that
 * accepts the stand-ins' account. Live view hands synthetic frames to the data callback if one is
 * given; sound follows the audio mode (1 = one stream at a time, 2 = shared). Failures return -1
 * for handles and FALSE otherwise; ANTS_NET_DVR_GetLastError tells why.
 */
#include "../../standin.h"

#define MAX_DEVICES 64
#define MAX_HANDLES 256
#define DEVICE_CHANNELS 4
#define SERIALNO_LEN 48

typedef struct {
    unsigned char sSerialNumber[SERIALNO_LEN];
    unsigned char byAlarmInPortNum, byAlarmOutPortNum, byDiskNum, byDVRType, byChanNum, byStartChan;
    unsigned char byAudioChanNum, byIPChanNum, byZeroChanNum, byMainProto, bySubProto, bySupport;
    unsigned char byRes1[20];
} ANTS_NET_DVR_DEVICEINFO;

typedef struct {
    int lChannel;
    int lLinkMode;
    void *hPlayWnd;
    char *sMultiCastIP;
} ANTS_NET_DVR_CLIENTINFO;

typedef void (*PREALDATACALLBACKFUN)(int handle, short type, unsigned char *buffer, int size, void *user);

enum { FREE, LOGIN, LIVE };

typedef struct {
    int kind;
    int owner; /* LOGIN: device index; LIVE: login handle */
    int channel;
    int sound;
    PREALDATACALLBACKFUN data;
    standin_stream stream;
} handle_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char devices[MAX_DEVICES][64];
static int device_count;
static handle_t *handles[MAX_HANDLES]; /* handle value = index */
static int inited;
static int audio_mode = 1;
static __thread int last_error;

#define ERR_NOT_INIT 1
#define ERR_PARAM 2
#define ERR_PASSWORD 3
#define ERR_HANDLE 4
#define ERR_CHANNEL 5
#define ERR_FILE 6
#define ERR_STATE 7

static int new_handle(int kind, int owner)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++)
        if (!handles[i]) {
            handles[i] = calloc(1, sizeof(handle_t));
            handles[i]->kind = kind;
            handles[i]->owner = owner;
            handles[i]->stream.handle = i;
            return i;
        }
    last_error = ERR_PARAM;
    return -1;
}

/* The open handle of that kind, or NULL (caller holds the lock). */
static handle_t *get(int handle, int kind)
{
    if (handle < 0 || handle >= MAX_HANDLES || !handles[handle] || handles[handle]->kind != kind) {
        last_error = ERR_HANDLE;
        return NULL;
    }
    return handles[handle];
}

static int close_handle(int handle, int kind)
{
    handle_t *h;
    pthread_mutex_lock(&lock);
    h = get(handle, kind);
    if (h)
        handles[handle] = NULL;
    pthread_mutex_unlock(&lock);
    if (!h)
        return 0;
    standin_stream_stop(&h->stream);
    free(h);
    return 1;
}

EXPORT int ANTS_NET_DVR_Init(void)
{
    inited = 1;
    return 1;
}

EXPORT int ANTS_NET_DVR_Cleanup(void)
{
    if (!inited) {
        last_error = ERR_NOT_INIT;
        return 0;
    }
    inited = 0;
    return 1;
}

EXPORT int ANTS_NET_DVR_GetLastError(void)
{
    return last_error;
}

EXPORT int ANTS_NET_DVR_Login(const char *ip, int port, const char *user, const char *password, ANTS_NET_DVR_DEVICEINFO *info)
{
    int i, handle = -1;
    last_error = !inited ? ERR_NOT_INIT : !standin_valid_ip(ip) ? ERR_PARAM : !standin_account_ok(user, password) ? ERR_PASSWORD : 0;
    if (last_error)
        return -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < device_count && strcmp(devices[i], ip) != 0; i++)
        ;
    if (i == device_count && device_count < MAX_DEVICES)
        standin_copy(devices[device_count++], sizeof devices[0], ip);
    if (i < device_count)
        handle = new_handle(LOGIN, i);
    else
        last_error = ERR_PARAM;
    pthread_mutex_unlock(&lock);
    if (handle >= 0 && info) {
        memset(info, 0, sizeof *info);
        snprintf((char *)info->sSerialNumber, SERIALNO_LEN, "HS-%s", ip);
        info->byChanNum = DEVICE_CHANNELS;
        info->byStartChan = 1;
        info->byAudioChanNum = 1;
        info->byDVRType = 1;
    }
    return handle;
}

EXPORT int ANTS_NET_DVR_Logout(int login)
{
    return close_handle(login, LOGIN);
}

static void live_frame(standin_stream *s, unsigned char *frame, int len, int index)
{
    handle_t *h;
    PREALDATACALLBACKFUN data = NULL;
    pthread_mutex_lock(&lock);
    h = handles[s->handle];
    if (h && &h->stream == s)
        data = h->data;
    pthread_mutex_unlock(&lock);
    if (data)
        data(s->handle, 2, frame, len, s->user);
}

EXPORT int ANTS_NET_DVR_RealPlay(int login, ANTS_NET_DVR_CLIENTINFO *client, PREALDATACALLBACKFUN cb, void *user, int blocked)
{
    int handle = -1;
    handle_t *h;
    if (!client) {
        last_error = ERR_PARAM;
        return -1;
    }
    pthread_mutex_lock(&lock);
    if (!get(login, LOGIN)) {
    } else if (client->lChannel < 0 || client->lChannel >= DEVICE_CHANNELS) {
        last_error = ERR_CHANNEL;
    } else if ((handle = new_handle(LIVE, login)) >= 0) {
        h = handles[handle];
        h->channel = client->lChannel;
        if (cb) {
            h->data = cb;
            h->stream.user = user;
            h->stream.emit = live_frame;
            standin_stream_start(&h->stream);
        }
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int ANTS_NET_DVR_StopRealPlay(int handle)
{
    return close_handle(handle, LIVE);
}

EXPORT int ANTS_NET_DVR_CapturePicture(int handle, const char *path)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = get(handle, LIVE) != NULL;
    pthread_mutex_unlock(&lock);
    if (ok && !(ok = standin_write_file(path, "HengShi snapshot")))
        last_error = ERR_FILE;
    return ok;
}

/* 1: sound of one stream at a time; 2: shared sound. */
EXPORT int ANTS_NET_DVR_SetAudioMode(int mode)
{
    if (mode != 1 && mode != 2) {
        last_error = ERR_PARAM;
        return 0;
    }
    audio_mode = mode;
    return 1;
}

/* In mode 1 the stream given takes the sound from any other. */
EXPORT int ANTS_NET_DVR_OpenSound(int handle)
{
    handle_t *h;
    int i;
    pthread_mutex_lock(&lock);
    h = get(handle, LIVE);
    if (h) {
        for (i = 0; audio_mode == 1 && i < MAX_HANDLES; i++)
            if (handles[i] && handles[i]->kind == LIVE)
                handles[i]->sound = 0;
        h->sound = 1;
    }
    pthread_mutex_unlock(&lock);
    return h != NULL;
}

/* Closes the sound opened with ANTS_NET_DVR_OpenSound; fails when none is open. */
EXPORT int ANTS_NET_DVR_CloseSound(void)
{
    int i, closed = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_HANDLES; i++)
        if (handles[i] && handles[i]->kind == LIVE && handles[i]->sound) {
            handles[i]->sound = 0;
            closed = 1;
        }
    if (!closed)
        last_error = ERR_STATE;
    pthread_mutex_unlock(&lock);
    return closed;
}
