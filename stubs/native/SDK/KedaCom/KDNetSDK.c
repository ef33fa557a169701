/*
 * Stand-in for the KedaCom platform SDK (SDK\KedaCom\KDNetSDK.dll, the Kdm_* functions of
 * PlayerSDKLib.SDKWrapper.KedaComSDK). The platform is not here: each platform address (the IP of
 * the login url) is kept in memory with the devices used on it, named by the ids the calls give.
 * An SDK instance is logged in to one platform at a time; login takes the stand-ins' account
 * (STANDIN_USER / STANDIN_PASSWORD). A search finds one recording per hour of the asked window; a
 * record play's clock runs from its start time at its speed; a download writes one synthetic frame
 * per recorded minute into its file and then closes it. Results are 1 for success and 0 for
 * failure with the reason in *errorCode (ERR_* below); the Start and Create functions return an id
 * (0 on failure) and set *errorCode to 0 on success.
 */
#include "../../standin.h"

#define ERR_PARAM 1         /* bad argument */
#define ERR_NOT_LOGGED_IN 2
#define ERR_ACCOUNT 3       /* wrong user name or password */
#define ERR_NO_ID 4         /* unknown play, task or download id */
#define ERR_NO_RECORD 5     /* no (further) recording */
#define ERR_NO_PRESET 6     /* preset never set */
#define ERR_FILE 7          /* file can't be written */

#define MAX_PLATFORMS 64
#define MAX_DEVICES 32
#define MAX_CHANNELS 16
#define MAX_PRESETS 256
#define MAX_IDS 256
#define MAX_RECORDS 256

#pragma pack(push, 1)
typedef struct { char szID[129]; } IDs;
typedef struct { IDs deviceID; IDs domainID; unsigned short nChn; unsigned short nSrc; } DEVCHN;
typedef struct { unsigned int m_dwStartTime; unsigned int m_dwEndTime; } TPeriod;
typedef struct { unsigned int m_dwSDKUserData; } CB_SDKMEDIA;
typedef struct {
    char m_szServerIp[257];
    unsigned short m_wServerPort, m_wScreenWidth, m_wScreenHeight;
    void *m_pDrawWnd;
    char m_szManufactor[257];
    unsigned int m_wHighDefinition, m_emVideoType, m_startTime, m_endTime, m_playTime, m_byRecordType;
    unsigned int m_dwDownloadStartTime, m_dwDownloadEndTime, m_dwDownloadFirstPlayTime;
} SPARAM;
typedef struct {
    TPeriod m_tRecPeriod;
    char m_dwRecID[257];
    char m_recordDomainName[257];
    DEVCHN m_tDevChn;
    unsigned int m_eRecType;
} TRecordInfo;
typedef struct { int m_emStatusType; unsigned int m_bOnline; unsigned char rest[9]; } DeviceStatus1;
#pragma pack(pop)
typedef struct { unsigned char m_byCtrlType; unsigned int m_dwPlayId; int m_dwRange; } TREPCTLINFO;

_Static_assert(sizeof(DEVCHN) == 262 && sizeof(SPARAM) == 564 && sizeof(TRecordInfo) == 788, "layout");
_Static_assert(sizeof(DeviceStatus1) == 17 && sizeof(TREPCTLINFO) == 12, "layout");

typedef int (*dev_status_cb)(IDs id, DeviceStatus1 *status, unsigned int userData);

typedef struct { int v[5]; } ptz_pos; /* pan, tilt, zoom, iris, focus */

typedef struct {
    int chn;
    char name[257];
    int effect[4];
    ptz_pos pos;
    ptz_pos presets[MAX_PRESETS];
    unsigned char preset_set[MAX_PRESETS];
} channel;

typedef struct {
    char id[129];
    long time_offset; /* device clock - this machine's clock */
    int channel_count;
    channel *channels[MAX_CHANNELS];
} device;

typedef struct {
    char ip[64];
    int device_count;
    device *devices[MAX_DEVICES];
} platform;

typedef struct {
    int inited;
    platform *session;
    int pattern;
    dev_status_cb cb;
    unsigned int user;
} mcu;

enum { LIVE = 1, RECORD, DOWNLOAD, TASK };

/* A play, a download or a record task, by its id. */
typedef struct {
    unsigned int id;
    int kind;
    mcu *owner;
    device *d;
    channel *c;
    int audio;
    time_t begin, end, pos; /* record play: window and the time shown at base */
    double base;
    int paused, scale;
    standin_stream stream;  /* download */
    FILE *file;
    DEVCHN devchn;          /* task */
    int count;
    time_t starts[MAX_RECORDS], ends[MAX_RECORDS];
} item;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static platform *platforms[MAX_PLATFORMS];
static int platform_count;
static item *items[MAX_IDS];
static unsigned int next_id = 1;

static unsigned int fail(unsigned int *err, unsigned int code)
{
    if (err)
        *err = code;
    return 0;
}

static unsigned int ok_id(unsigned int *err, unsigned int id)
{
    if (err)
        *err = 0;
    return id;
}

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static platform *find_platform(const char *ip)
{
    int i;
    for (i = 0; i < platform_count; i++)
        if (strcmp(platforms[i]->ip, ip) == 0)
            return platforms[i];
    if (platform_count == MAX_PLATFORMS)
        return NULL;
    platforms[platform_count] = calloc(1, sizeof(platform));
    standin_copy(platforms[platform_count]->ip, sizeof platforms[platform_count]->ip, ip);
    return platforms[platform_count++];
}

static device *find_device(platform *p, const char *id)
{
    int i;
    device *d;
    for (i = 0; i < p->device_count; i++)
        if (strcmp(p->devices[i]->id, id) == 0)
            return p->devices[i];
    if (p->device_count == MAX_DEVICES)
        return NULL;
    d = calloc(1, sizeof(device));
    standin_copy(d->id, sizeof d->id, id);
    return p->devices[p->device_count++] = d;
}

static channel *find_channel(device *d, int chn)
{
    int i;
    channel *c;
    for (i = 0; i < d->channel_count; i++)
        if (d->channels[i]->chn == chn)
            return d->channels[i];
    if (d->channel_count == MAX_CHANNELS)
        return NULL;
    c = calloc(1, sizeof(channel));
    c->chn = chn;
    snprintf(c->name, sizeof c->name, "%s-%d", d->id, chn);
    for (i = 0; i < 4; i++)
        c->effect[i] = 128;
    return d->channels[d->channel_count++] = c;
}

/* The device (and channel) of the logged-in platform that an id names (caller holds the lock). */
static device *resolve(mcu *m, const IDs *id, int chn, channel **c, unsigned int *err)
{
    char name[129];
    device *d;
    if (!m || !m->session) {
        fail(err, ERR_NOT_LOGGED_IN);
        return NULL;
    }
    memcpy(name, id->szID, sizeof name);
    name[sizeof name - 1] = 0;
    d = name[0] ? find_device(m->session, name) : NULL;
    if (d && c)
        *c = find_channel(d, chn);
    if (!d || (c && !*c)) {
        fail(err, ERR_PARAM);
        return NULL;
    }
    return d;
}

static item *new_item(mcu *m, int kind)
{
    int i;
    item *it = NULL;
    for (i = 0; i < MAX_IDS && items[i]; i++)
        ;
    if (i == MAX_IDS) {
        /* Full: the oldest record task gives way (the player never closes its tasks). */
        int oldest = -1;
        for (i = 0; i < MAX_IDS; i++)
            if (items[i]->kind == TASK && (oldest < 0 || items[i]->id < items[oldest]->id))
                oldest = i;
        if (oldest < 0)
            return NULL;
        free(items[oldest]);
        i = oldest;
    }
    it = calloc(1, sizeof(item));
    it->id = next_id++;
    it->kind = kind;
    it->owner = m;
    return items[i] = it;
}

/* The item of an id, of the instance m and one of the kinds (a bit mask), or NULL. */
static item *find_item(mcu *m, unsigned int id, int kinds)
{
    int i;
    for (i = 0; i < MAX_IDS; i++)
        if (items[i] && items[i]->id == id && items[i]->owner == m && (kinds & (1 << items[i]->kind)))
            return items[i];
    return NULL;
}

static void free_item(item *it)
{
    int i;
    if (it->kind == DOWNLOAD) {
        standin_stream_stop(&it->stream);
        if (it->file)
            fclose(it->file);
    }
    for (i = 0; i < MAX_IDS; i++)
        if (items[i] == it)
            items[i] = NULL;
    free(it);
}

/* Ends the plays and downloads of m, and with all its record tasks too. */
static void end_items(mcu *m, int tasks)
{
    int i;
    for (i = 0; i < MAX_IDS; i++)
        if (items[i] && items[i]->owner == m && (tasks || items[i]->kind != TASK))
            free_item(items[i]);
}

/* The time a record play shows now. */
static time_t play_clock(item *it)
{
    double speed = it->scale >= 0 ? (double)(1 << it->scale) : 1.0 / (1 << -it->scale);
    time_t t = it->paused ? it->pos : it->pos + (time_t)((now() - it->base) * speed);
    return t > it->end ? it->end : t;
}

EXPORT mcu *Kdm_CreateMcuSdk(void)
{
    return calloc(1, sizeof(mcu));
}

EXPORT void Kdm_DestroyMcuSdk(mcu *m)
{
    if (!m)
        return;
    pthread_mutex_lock(&lock);
    end_items(m, 1);
    pthread_mutex_unlock(&lock);
    free(m);
}

EXPORT unsigned int Kdm_Init(mcu *m)
{
    if (!m)
        return 0;
    m->inited = 1;
    return 1;
}

EXPORT unsigned int Kdm_SetDevStatusCallback(mcu *m, dev_status_cb cb, unsigned int user)
{
    if (!m)
        return 0;
    pthread_mutex_lock(&lock);
    m->cb = cb;
    m->user = user;
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT unsigned int Kdm_Login(mcu *m, const char *user, const char *password, const char *url, const char *os,
                              unsigned int *err)
{
    char host[64];
    platform *p;
    standin_copy(host, sizeof host, url);
    host[strcspn(host, ":")] = 0;
    if (!m || !m->inited || !standin_valid_ip(host))
        return fail(err, ERR_PARAM);
    if (!standin_account_ok(user, password))
        return fail(err, ERR_ACCOUNT);
    pthread_mutex_lock(&lock);
    p = find_platform(host);
    if (p && m->session != p) {
        end_items(m, 1);
        m->session = p;
    }
    pthread_mutex_unlock(&lock);
    return p ? 1 : fail(err, ERR_PARAM);
}

EXPORT unsigned int Kdm_Logout(mcu *m, unsigned int *err)
{
    unsigned int ret = 1;
    pthread_mutex_lock(&lock);
    if (m && m->session) {
        end_items(m, 1);
        m->session = NULL;
    } else {
        ret = fail(err, ERR_NOT_LOGGED_IN);
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT unsigned int Kdm_SetStreamPattern(mcu *m, int pattern, unsigned int *err)
{
    if (!m || pattern < 0 || pattern > 2)
        return fail(err, ERR_PARAM);
    m->pattern = pattern;
    return 1;
}

EXPORT unsigned int Kdm_StartRealPlay(mcu *m, DEVCHN devchn, SPARAM param, CB_SDKMEDIA media, unsigned int *err)
{
    item *it = NULL;
    channel *c;
    device *d;
    dev_status_cb cb = NULL;
    unsigned int user = 0;
    pthread_mutex_lock(&lock);
    d = resolve(m, &devchn.deviceID, devchn.nChn, &c, err);
    if (d && (it = new_item(m, LIVE))) {
        it->d = d;
        it->c = c;
        cb = m->cb;
        user = m->user;
    } else if (d) {
        fail(err, ERR_PARAM);
    }
    pthread_mutex_unlock(&lock);
    if (!it)
        return 0;
    /* The device of the play is online. */
    if (cb) {
        DeviceStatus1 status;
        memset(&status, 0, sizeof status);
        status.m_bOnline = 1;
        cb(devchn.deviceID, &status, user);
    }
    return ok_id(err, it->id);
}

static unsigned int stop_item(mcu *m, unsigned int id, int kind, unsigned int *err)
{
    item *it;
    pthread_mutex_lock(&lock);
    it = find_item(m, id, 1 << kind);
    if (it)
        free_item(it);
    pthread_mutex_unlock(&lock);
    return it ? 1 : fail(err, ERR_NO_ID);
}

EXPORT unsigned int Kdm_StopRealPlay(mcu *m, unsigned int id, unsigned int *err)
{
    return stop_item(m, id, LIVE, err);
}

/* The picture's stand-in shows the OSD: the channel name and the time on the device's clock. */
EXPORT unsigned int Kdm_SaveSnapshot(mcu *m, unsigned int id, const char *path, unsigned int type)
{
    item *it;
    char what[400], stamp[32];
    time_t t;
    struct tm tm;
    pthread_mutex_lock(&lock);
    it = find_item(m, id, 1 << LIVE | 1 << RECORD);
    if (it) {
        t = it->kind == RECORD ? play_clock(it) : time(NULL) + it->d->time_offset;
        localtime_r(&t, &tm);
        strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", &tm);
        snprintf(what, sizeof what, "snapshot %s %s", it->c->name, stamp);
    }
    pthread_mutex_unlock(&lock);
    return it && type <= 6 && standin_write_file(path, what);
}

static int set_audio(mcu *m, unsigned int id, int on)
{
    item *it;
    pthread_mutex_lock(&lock);
    it = find_item(m, id, 1 << LIVE | 1 << RECORD);
    if (it)
        it->audio = on;
    pthread_mutex_unlock(&lock);
    return it != NULL;
}

EXPORT int Kdm_SetAudioEnable(mcu *m, unsigned int id)
{
    return set_audio(m, id, 1);
}

EXPORT int Kdm_SetAudioDisable(mcu *m, unsigned int id)
{
    return set_audio(m, id, 0);
}

/* Steps of a movement start per command (PTZCommand order): pan, tilt, zoom, iris, focus. */
static const int ptz_steps[14][5] = {
    {-1, 0, 0, 0, 0}, {-1, 1, 0, 0, 0}, {0, 1, 0, 0, 0}, {1, 1, 0, 0, 0}, {1, 0, 0, 0, 0},
    {1, -1, 0, 0, 0}, {0, -1, 0, 0, 0}, {-1, -1, 0, 0, 0}, {0, 0, 1, 0, 0}, {0, 0, -1, 0, 0},
    {0, 0, 0, 1, 0}, {0, 0, 0, -1, 0}, {0, 0, 0, 0, 1}, {0, 0, 0, 0, -1}};

EXPORT unsigned int Kdm_PtzControl(mcu *m, DEVCHN devchn, unsigned int cmd, unsigned int speed, unsigned int stop,
                                   unsigned int *err)
{
    channel *c;
    int i;
    unsigned int ret = 0;
    pthread_mutex_lock(&lock);
    if (resolve(m, &devchn.deviceID, devchn.nChn, &c, err)) {
        if (cmd >= 14 || (!stop && (speed < 1 || speed > 7))) {
            fail(err, ERR_PARAM);
        } else {
            for (i = 0; i < 5 && !stop; i++)
                c->pos.v[i] += ptz_steps[cmd][i] * (int)speed;
            ret = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* cmd 0 stores the position under index, 1 goes back to it. */
EXPORT unsigned int Kdm_PtzPreset(mcu *m, DEVCHN devchn, unsigned int cmd, unsigned int index, unsigned int *err)
{
    channel *c;
    unsigned int ret = 0;
    pthread_mutex_lock(&lock);
    if (resolve(m, &devchn.deviceID, devchn.nChn, &c, err)) {
        if (cmd > 1 || index < 1 || index >= MAX_PRESETS) {
            fail(err, ERR_PARAM);
        } else if (cmd == 0) {
            c->presets[index] = c->pos;
            c->preset_set[index] = 1;
            ret = 1;
        } else if (c->preset_set[index]) {
            c->pos = c->presets[index];
            ret = 1;
        } else {
            fail(err, ERR_NO_PRESET);
        }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT unsigned int Kdm_SetDeviceTime(mcu *m, IDs id, unsigned int t, unsigned int *err)
{
    device *d;
    pthread_mutex_lock(&lock);
    d = resolve(m, &id, 0, NULL, err);
    if (d)
        d->time_offset = (long)t - (long)time(NULL);
    pthread_mutex_unlock(&lock);
    return d != NULL;
}

EXPORT unsigned int Kdm_SetChannelName(mcu *m, DEVCHN devchn, const char *name, unsigned int *err)
{
    channel *c;
    unsigned int ret = 0;
    pthread_mutex_lock(&lock);
    if (resolve(m, &devchn.deviceID, devchn.nChn, &c, err)) {
        if (!name || !name[0]) {
            fail(err, ERR_PARAM);
        } else {
            standin_copy(c->name, sizeof c->name, name);
            ret = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* Brightness, contrast, saturation and hue, each 0..255. */
EXPORT unsigned int Kdm_SetVideoEffect(mcu *m, DEVCHN devchn, int bright, int contrast, int saturation, int hue,
                                       unsigned int *err)
{
    channel *c;
    int i, v[4] = {bright, contrast, saturation, hue};
    unsigned int ret = 0;
    pthread_mutex_lock(&lock);
    if (resolve(m, &devchn.deviceID, devchn.nChn, &c, err)) {
        for (i = 0; i < 4 && v[i] >= 0 && v[i] <= 255; i++)
            ;
        if (i < 4) {
            fail(err, ERR_PARAM);
        } else {
            memcpy(c->effect, v, sizeof v);
            ret = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT unsigned int Kdm_GetVideoEffect(mcu *m, DEVCHN devchn, int *bright, int *contrast, int *saturation, int *hue,
                                       unsigned int *err)
{
    channel *c;
    unsigned int ret = 0;
    pthread_mutex_lock(&lock);
    if (resolve(m, &devchn.deviceID, devchn.nChn, &c, err)) {
        *bright = c->effect[0];
        *contrast = c->effect[1];
        *saturation = c->effect[2];
        *hue = c->effect[3];
        ret = 1;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT unsigned int Kdm_CreateRecordTask(mcu *m, DEVCHN devchn, unsigned int *err)
{
    item *it = NULL;
    channel *c;
    device *d;
    pthread_mutex_lock(&lock);
    d = resolve(m, &devchn.deviceID, devchn.nChn, &c, err);
    if (d && (it = new_item(m, TASK))) {
        it->d = d;
        it->c = c;
        it->devchn = devchn;
    } else if (d) {
        fail(err, ERR_PARAM);
    }
    pthread_mutex_unlock(&lock);
    return it ? ok_id(err, it->id) : 0;
}

EXPORT unsigned int Kdm_PreLoadRecord(mcu *m, unsigned int task, TPeriod period, int type, unsigned int *err)
{
    item *it;
    unsigned int ret = 0;
    pthread_mutex_lock(&lock);
    it = find_item(m, task, 1 << TASK);
    if (!it)
        fail(err, ERR_NO_ID);
    else if (period.m_dwEndTime <= period.m_dwStartTime)
        fail(err, ERR_PARAM);
    else {
        it->count = standin_recordings(period.m_dwStartTime, period.m_dwEndTime, it->starts, it->ends, MAX_RECORDS);
        ret = 1;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT unsigned int Kdm_GetRecordNext(mcu *m, unsigned int task, unsigned int start, TRecordInfo *info,
                                      unsigned int *err)
{
    item *it;
    int k = 0;
    pthread_mutex_lock(&lock);
    it = find_item(m, task, 1 << TASK);
    while (it && k < it->count && it->starts[k] < start)
        k++;
    if (it && k < it->count) {
        memset(info, 0, sizeof *info);
        info->m_tRecPeriod.m_dwStartTime = (unsigned int)it->starts[k];
        info->m_tRecPeriod.m_dwEndTime = (unsigned int)it->ends[k];
        snprintf(info->m_dwRecID, sizeof info->m_dwRecID, "%s-%d-%ld", it->d->id, it->c->chn, (long)it->starts[k]);
        standin_copy(info->m_recordDomainName, sizeof info->m_recordDomainName, m->session ? m->session->ip : "");
        info->m_tDevChn = it->devchn;
        info->m_eRecType = 2;
    }
    pthread_mutex_unlock(&lock);
    if (!it)
        return fail(err, ERR_NO_ID);
    return k < it->count ? 1 : fail(err, ERR_NO_RECORD);
}

/* The index of the task's recording that holds time t, or -1 (caller holds the lock). */
static int recording_at(item *task, time_t t)
{
    int k;
    for (k = 0; k < task->count; k++)
        if (task->starts[k] <= t && t < task->ends[k])
            return k;
    return -1;
}

EXPORT unsigned int Kdm_StartRecordPlay(mcu *m, unsigned int task, unsigned int start, SPARAM param,
                                        CB_SDKMEDIA media, unsigned int *err)
{
    item *t, *it = NULL;
    int k = -1;
    pthread_mutex_lock(&lock);
    t = find_item(m, task, 1 << TASK);
    if (t)
        k = recording_at(t, start);
    if (t && k >= 0 && (it = new_item(m, RECORD))) {
        it->d = t->d;
        it->c = t->c;
        it->begin = it->pos = start;
        it->end = param.m_endTime > start ? param.m_endTime : t->ends[k];
        it->base = now();
    }
    pthread_mutex_unlock(&lock);
    if (!it)
        return fail(err, !t ? ERR_NO_ID : k < 0 ? ERR_NO_RECORD : ERR_PARAM);
    return ok_id(err, it->id);
}

EXPORT unsigned int Kdm_StopRecordPlay(mcu *m, unsigned int id, unsigned int *err)
{
    return stop_item(m, id, RECORD, err);
}

/* Types: 0 play on, 1 pause, 2 go to the time m_dwRange, 3 speed 2^m_dwRange (-4..4). */
EXPORT unsigned int Kdm_RecordPlayCtrl(mcu *m, TREPCTLINFO ctrl, unsigned int *err)
{
    item *it;
    unsigned int ret = 0;
    pthread_mutex_lock(&lock);
    it = find_item(m, ctrl.m_dwPlayId, 1 << RECORD);
    if (!it) {
        fail(err, ERR_NO_ID);
    } else if (ctrl.m_byCtrlType > 3 || (ctrl.m_byCtrlType == 2 && (ctrl.m_dwRange < it->begin || ctrl.m_dwRange > it->end)) ||
               (ctrl.m_byCtrlType == 3 && (ctrl.m_dwRange < -4 || ctrl.m_dwRange > 4))) {
        fail(err, ERR_PARAM);
    } else {
        it->pos = ctrl.m_byCtrlType == 2 ? ctrl.m_dwRange : play_clock(it);
        it->base = now();
        if (ctrl.m_byCtrlType < 2)
            it->paused = ctrl.m_byCtrlType;
        if (ctrl.m_byCtrlType == 3)
            it->scale = ctrl.m_dwRange;
        ret = 1;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT unsigned int Kdm_GetRecordPlayTime(mcu *m, unsigned int id, unsigned int *t, unsigned int *err)
{
    item *it;
    pthread_mutex_lock(&lock);
    it = find_item(m, id, 1 << RECORD);
    if (it)
        *t = (unsigned int)play_clock(it);
    pthread_mutex_unlock(&lock);
    return it ? 1 : fail(err, ERR_NO_ID);
}

static void download_frame(standin_stream *s, unsigned char *frame, int len, int index)
{
    item *it = s->user;
    fwrite(frame, 1, len, it->file);
}

static void download_done(standin_stream *s)
{
    item *it = s->user;
    fclose(it->file);
    it->file = NULL;
}

EXPORT unsigned int Kdm_StartRecordDownload(mcu *m, unsigned int task, SPARAM param, const char *path,
                                            unsigned int *err)
{
    item *t, *it = NULL;
    unsigned int code = ERR_PARAM;
    time_t begin = param.m_dwDownloadStartTime, end = param.m_dwDownloadEndTime;
    int k;
    pthread_mutex_lock(&lock);
    t = find_item(m, task, 1 << TASK);
    if (!t) {
        code = ERR_NO_ID;
    } else if (end > begin) {
        for (k = 0; k < t->count && (t->ends[k] <= begin || t->starts[k] >= end); k++)
            ;
        if (k == t->count)
            code = ERR_NO_RECORD;
        else if ((it = new_item(m, DOWNLOAD)) && !(it->file = fopen(path, "wb"))) {
            free_item(it);
            it = NULL;
            code = ERR_FILE;
        }
    }
    if (it) {
        it->stream.limit = (end - begin) / 60 > 0 ? (int)((end - begin) / 60) : 1;
        it->stream.user = it;
        it->stream.emit = download_frame;
        it->stream.done = download_done;
        if (!standin_stream_start(&it->stream)) {
            free_item(it);
            it = NULL;
        }
    }
    pthread_mutex_unlock(&lock);
    return it ? ok_id(err, it->id) : fail(err, code);
}

EXPORT unsigned int Kdm_StopRecordDownload(mcu *m, unsigned int id, unsigned int *err)
{
    return stop_item(m, id, DOWNLOAD, err);
}
