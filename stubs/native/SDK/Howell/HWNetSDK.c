/*
 * Stand-in for the SX801 recorder's network library (SDK\Howell\HWNetSDK.dll, the HW_NET_*
 * functions of PlayerSDKLib.SDKWrapper.HowellSDK). The recorder is not here: each device address
 * is a recorder kept in memory. A new address is a device that is not activated yet; activation
 * (HW_NET_LoginEx with ntype 1) sets its user and password. Until then the stand-ins' account
 * (STANDIN_USER / STANDIN_PASSWORD) logs in. Private text commands (HW_NET_KX_Command) store what
 * is set; kx_defaults.txt beside this library names each setting's names and what a new device
 * answers. Settings structs are kept per device as set (a get before any set gives zeros, or the
 * device's own values where zeros would not do); the device clock runs from the time set; a reboot
 * keeps the sessions. A record search finds one recording per hour of the asked window. Live
 * streams and downloads call the data callback on a thread: first the 40-byte stream header (frame
 * type 0), then synthetic frames (type 1); a download stops after DOWNLOAD_FRAMES frames, spread
 * over the recording's time up to its end, and reports its end with an empty buffer. The header
 * tells HWPlay.c the time of each frame.
 */
#include "../../standin.h"

#define MAX_DEVICES 64
#define MAX_SESSIONS 256
#define MAX_VALUES 512
#define LOCK_AFTER 10

typedef struct {
    char logName[32];
    char logPassword[32];
    int ntype;
} kx_tLogin;

typedef struct {
    char logName[32];
    char logPassword[32];
    char logNewPwd[32];
} kx_tUser;

typedef struct {
    char cmd[128];
    int cmdlen;
    char str[1024];
    int strlen;
} KXCmdInfo;

typedef struct {
    char key[128];
    char value[1024];
} kx_value;

#define MAX_SETTINGS 128
#define SETTING_SIZE 256
#define SLOTS 4
#define LOG_SIZE 4096
#define KX_MEM_MAX_LEN (20 * 1024)

/* A settings struct as the device keeps it: by name, and by channel where it is per channel. */
typedef struct {
    char name[32];
    int slot;
    unsigned char data[SETTING_SIZE];
} setting;

/* A log transfer of HW_NET_KX_Setting, one at a time per device. */
typedef struct {
    int active;
    char *data;
    int len;
    int offset;
} transfer;

typedef struct {
    char ip[64];
    int activated;
    char user[32];
    char password[32];
    int fails;
    int value_count;
    kx_value values[MAX_VALUES];
    int setting_count;
    setting settings[MAX_SETTINGS];
    time_t clock_offset;
    int recording[SLOTS];
    int upgrade_state; /* 0 idle, 2 sending, 1 done */
    int firm_received;
    transfer xfer;
    char log[LOG_SIZE];
} device;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static device *devices[MAX_DEVICES];
static int device_count;
static int sessions[MAX_SESSIONS]; /* device index + 1, 0 = free */
static __thread int last_error;

#define ERR_PARAM 1
#define ERR_LOGIN 2
#define ERR_HANDLE 3
#define ERR_COMMAND 4
#define ERR_STATE 5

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

static int open_session(device *d)
{
    int i, index = 0;
    for (i = 0; i < device_count; i++)
        if (devices[i] == d)
            index = i;
    for (i = 0; i < MAX_SESSIONS; i++)
        if (!sessions[i]) {
            sessions[i] = index + 1;
            return i;
        }
    return -1;
}

/* The device of a login handle, or NULL (caller holds the lock). */
static device *session_device(int handle)
{
    if (handle < 0 || handle >= MAX_SESSIONS || !sessions[handle]) {
        last_error = ERR_HANDLE;
        return NULL;
    }
    return devices[sessions[handle] - 1];
}

static time_t device_now(device *d)
{
    return standin_now() + d->clock_offset;
}

/* Appends a line to the device's log (read back with HW_NET_KX_Setting "DownloadLog"). */
static void device_log(device *d, const char *what, const char *detail)
{
    char line[256];
    struct tm t = standin_tm(device_now(d));
    size_t used = strlen(d->log);
    snprintf(line, sizeof line, "%04d-%02d-%02d %02d:%02d:%02d %s %s\n", t.tm_year + 1900, t.tm_mon + 1, t.tm_mday,
             t.tm_hour, t.tm_min, t.tm_sec, what, detail ? detail : "");
    if (used + strlen(line) >= sizeof d->log) {
        char *cut = strchr(d->log + used / 2, '\n');
        if (cut)
            memmove(d->log, cut + 1, strlen(cut + 1) + 1);
        else
            d->log[0] = 0;
    }
    strncat(d->log, line, sizeof d->log - strlen(d->log) - 1);
}

static int account_ok(device *d, const char *user, const char *password)
{
    if (!d->activated)
        return standin_account_ok(user, password);
    return strcmp(user, d->user) == 0 && strcmp(password, d->password) == 0;
}

/*
 * Logs in; on failure returns -(k+1) after k failed tries in a row. From LOCK_AFTER failures on the
 * device is locked and refuses every login.
 */
static int login(const char *ip, const char *user, const char *password)
{
    device *d;
    int handle;
    if (!standin_valid_ip(ip) || !user || !password) {
        last_error = ERR_PARAM;
        return -1;
    }
    pthread_mutex_lock(&lock);
    d = find_device(ip);
    if (!d) {
        pthread_mutex_unlock(&lock);
        last_error = ERR_PARAM;
        return -1;
    }
    if (d->fails < LOCK_AFTER && account_ok(d, user, password)) {
        d->fails = 0;
        handle = open_session(d);
        device_log(d, "login", user);
    } else {
        if (d->fails < LOCK_AFTER)
            d->fails++;
        handle = -(d->fails + 1);
        last_error = ERR_LOGIN;
        device_log(d, "login refused", user);
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int HW_NET_Init(int port)
{
    return port >= 0;
}

EXPORT int HW_NET_GetLastError(void)
{
    return last_error;
}

EXPORT int HW_NET_Get_Activation(const char *ip, int port)
{
    device *d;
    int state;
    if (!standin_valid_ip(ip) || port <= 0) {
        last_error = ERR_PARAM;
        return -1;
    }
    pthread_mutex_lock(&lock);
    d = find_device(ip);
    state = d ? d->activated : -1;
    pthread_mutex_unlock(&lock);
    return state;
}

EXPORT int HW_NET_Login(const char *ip, int port, const char *user, const char *password)
{
    int handle = login(ip, user, password);
    return handle < 0 ? -1 : handle;
}

EXPORT int HW_NET_LoginEx(const char *ip, int port, kx_tLogin *info)
{
    device *d;
    int handle = -1;
    if (!info)
        return -1;
    if (info->ntype != 1)
        return login(ip, info->logName, info->logPassword);
    /* Activation: a new device takes the user and password and logs in with them. */
    if (!standin_valid_ip(ip) || !info->logName[0] || !info->logPassword[0]) {
        last_error = ERR_PARAM;
        return -1;
    }
    pthread_mutex_lock(&lock);
    d = find_device(ip);
    if (d && !d->activated) {
        standin_copy(d->user, sizeof d->user, info->logName);
        standin_copy(d->password, sizeof d->password, info->logPassword);
        d->activated = 1;
        d->fails = 0;
        handle = open_session(d);
    } else {
        last_error = ERR_STATE;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int HW_NET_Logout(int handle)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = session_device(handle) != NULL;
    if (ok)
        sessions[handle] = 0;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int HW_NET_CHANGE_PWD(int handle, kx_tUser *user)
{
    device *d;
    int ok = 0;
    pthread_mutex_lock(&lock);
    d = session_device(handle);
    if (d && user && user->logNewPwd[0] && account_ok(d, user->logName, user->logPassword)) {
        standin_copy(d->user, sizeof d->user, user->logName);
        standin_copy(d->password, sizeof d->password, user->logNewPwd);
        d->activated = 1;
        ok = 1;
    } else if (d) {
        last_error = ERR_LOGIN;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/*
 * What kx_defaults.txt beside this library says of a command name. Each line is one setting: the
 * names it is written and read under, then "=" and what a new device answers; its value is kept
 * under the first name. A name marked '!' is written even with an empty value (an action or a
 * clear); any other name is written when a value comes and read when none does. A line
 * "NAME>OTHER=VALUE" says that a write of NAME also sets the setting OTHER to VALUE. A name on no
 * line is a setting of its own, without a default.
 */
typedef struct {
    char key[128];
    int action;
    int has_default;
    char value[1024];
    char also[128];
    char also_value[128];
} kx_name;

static void kx_lookup(const char *cmd, kx_name *n)
{
    char path[1024], line[2048];
    FILE *f;
    memset(n, 0, sizeof *n);
    standin_copy(n->key, sizeof n->key, cmd);
    standin_beside(path, sizeof path, "kx_defaults.txt", (void *)kx_lookup);
    if (!(f = fopen(path, "r")))
        return;
    while (fgets(line, sizeof line, f)) {
        char *value, *arrow, *name, *first = NULL, *save = NULL;
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#')
            continue;
        if ((value = strchr(line, '=')))
            *value++ = 0;
        if ((arrow = strchr(line, '>'))) {
            *arrow = 0;
            if (value && strcmp(line, cmd) == 0) {
                standin_copy(n->also, sizeof n->also, arrow + 1);
                standin_copy(n->also_value, sizeof n->also_value, value);
            }
            continue;
        }
        for (name = strtok_r(line, " ", &save); name; name = strtok_r(NULL, " ", &save)) {
            size_t len = strlen(name);
            int action = name[len - 1] == '!';
            if (action)
                name[len - 1] = 0;
            if (!first)
                first = name;
            if (strcmp(name, cmd) == 0) {
                standin_copy(n->key, sizeof n->key, first);
                n->action = action;
                n->has_default = value != NULL;
                standin_copy(n->value, sizeof n->value, value ? value : "");
            }
        }
    }
    fclose(f);
}

/* The index of key in the device's values, or -1 (caller holds the lock). */
static int find_value(device *d, const char *key)
{
    int i;
    for (i = 0; i < d->value_count; i++)
        if (strcmp(d->values[i].key, key) == 0)
            return i;
    return -1;
}

static int store_value(device *d, const char *key, const char *value)
{
    int i = find_value(d, key);
    if (i < 0 && d->value_count == MAX_VALUES)
        return 0;
    if (i < 0)
        i = d->value_count++;
    standin_copy(d->values[i].key, sizeof d->values[i].key, key);
    standin_copy(d->values[i].value, sizeof d->values[i].value, value);
    return 1;
}

static int kx_command(int handle, KXCmdInfo *info)
{
    device *d;
    kx_name n;
    int i, set, ok = 0;
    if (!info || !info->cmd[0]) {
        last_error = ERR_PARAM;
        return 0;
    }
    kx_lookup(info->cmd, &n);
    set = info->str[0] || n.action;
    pthread_mutex_lock(&lock);
    d = session_device(handle);
    if (d) {
        if (set) {
            ok = store_value(d, n.key, info->str) && (!n.also[0] || store_value(d, n.also, n.also_value));
            if (strcmp(n.key, "SetWriteFirmStart") == 0)
                d->firm_received = 0;
        } else if ((i = find_value(d, n.key)) >= 0) {
            standin_copy(info->str, sizeof info->str, d->values[i].value);
            ok = 1;
        } else if (n.has_default) {
            standin_copy(info->str, sizeof info->str, n.value);
            ok = 1;
        }
        if (!set && ok)
            info->strlen = (int)strlen(info->str);
        if (!ok)
            last_error = ERR_COMMAND;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int HW_NET_KX_Command(int handle, KXCmdInfo *info)
{
    return kx_command(handle, info);
}

/* ---- Settings structs, laid out as PlayerSDKLib.SDKWrapper.HowellSDK declares them ---- */

typedef struct {
    unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct {
    int slot;
    SYSTEMTIME beg;
    SYSTEMTIME end;
    int type;
} tRecFile;

typedef struct {
    int noffset;
    unsigned char str[KX_MEM_MAX_LEN];
    int strlen;
} KXMemInfo;

enum { STATUS_REQUEST, STATUS_READY, STATUS_PROCESS, STATUS_TURN, STATUS_GETDATA, STATUS_DONE, STATUS_OK, STATUS_ABORT };

typedef struct {
    char cmd[128];
    int cmdlen;
    int bdirect;
    int nstatus;
    int datalen;
    int noffset;
    int strlen;
    unsigned char databuf[KX_MEM_MAX_LEN];
    char uuidstr[64];
} KXSettingInfo;

typedef struct { char tz[64]; } KXTimeZone;

typedef struct {
    int enable;
    char server_id[32], server_domain[32], server_ip[32];
    int server_port;
    char device_id[32], password[32];
    int expires, heartbeat;
    char channel_id[32];
    int reserved;
} TGBInfo;

typedef struct { int Enable; char Name[32]; char Password[32]; } TonvifInfo;
typedef struct { int onvif_svr_port; int rstp_svr_port; } kx_tAppPorts;
typedef struct { int width, height, framerate, bitrate; } encode_video_t;
typedef struct { int profile, gop; } h264_t;
typedef struct { int samplerate, channels, bits; } encode_audio_t;
typedef struct { int slot, state; } kx_tRecordState;
typedef struct { int ftp_port, http_port; } net_td_t;
typedef struct { int benable; char svrip[64]; unsigned port, cycletime; } ntp_info_t;
typedef struct { int slot, mode; } tAutoFocus1;
typedef struct { int slot_count; char reserve[64]; } tDevConfig;
typedef struct { int encodetype, resolution0, resolution1, resolution2, framerate, bitratectrl, qualitylev, intervaliframe; } tEncodeInfo;

typedef struct {
    char sDvrIp[16], sDvrMaskIp[16], gateway[16], sMultiCastIP[16], dns[16];
    int port, is_dhcp, need_reboot;
    unsigned char byMACAddr[6];
} tNetworkSetInfo;

typedef struct { int slot, enable; char name[32]; } tOsdChannel;
typedef struct { int slot, enable, format; } tOsdDate;
typedef struct { int slot, type; } tStreamType;
typedef struct { int video_standard, resolution; } tSubChannelSet;
typedef struct { int slot, quality; } tVideoQuality;

typedef struct {
    encode_video_t video;
    h264_t h264;
    encode_audio_t audio;
} encode_set;

#define DVR_VERSION 30000
#define DEVICE_PORT 5198

static int valid_slot(int slot)
{
    if (slot >= 0 && slot < SLOTS)
        return 1;
    last_error = ERR_PARAM;
    return 0;
}

/* Values a device reports before anything is set, where zeros would not describe it. */
static void setting_default(device *d, const char *name, void *out)
{
    if (strcmp(name, "NetworkSetting") == 0) {
        tNetworkSetInfo *n = out;
        struct in_addr a;
        unsigned char *b = (unsigned char *)&a.s_addr;
        inet_pton(AF_INET, d->ip, &a);
        snprintf(n->sDvrIp, sizeof n->sDvrIp, "%.15s", d->ip);
        standin_copy(n->sDvrMaskIp, sizeof n->sDvrMaskIp, "255.255.255.0");
        snprintf(n->gateway, sizeof n->gateway, "%d.%d.%d.1", b[0], b[1], b[2]);
        n->port = DEVICE_PORT;
        n->byMACAddr[0] = 0x02;
        memcpy(n->byMACAddr + 2, b, 4);
    } else if (strcmp(name, "DevConfig") == 0) {
        ((tDevConfig *)out)->slot_count = SLOTS;
        standin_copy(((tDevConfig *)out)->reserve, sizeof ((tDevConfig *)out)->reserve, "H1.0_SX801");
    } else if (strcmp(name, "EncodeInfo") == 0) {
        ((tEncodeInfo *)out)->framerate = STANDIN_FPS;
    } else if (strcmp(name, "NTPInfo") == 0) {
        ((ntp_info_t *)out)->port = 123;
        ((ntp_info_t *)out)->cycletime = 3600;
    } else if (strcmp(name, "TimeZone") == 0) {
        standin_copy(((KXTimeZone *)out)->tz, sizeof ((KXTimeZone *)out)->tz, "GMT+00:00");
    } else if (strcmp(name, "AppPorts") == 0) {
        ((kx_tAppPorts *)out)->onvif_svr_port = 8080;
        ((kx_tAppPorts *)out)->rstp_svr_port = 554;
    } else if (strcmp(name, "Td") == 0) {
        ((net_td_t *)out)->ftp_port = 21;
        ((net_td_t *)out)->http_port = 80;
    }
}

static setting *find_setting(device *d, const char *name, int slot, int create)
{
    int i;
    for (i = 0; i < d->setting_count; i++)
        if (d->settings[i].slot == slot && strcmp(d->settings[i].name, name) == 0)
            return &d->settings[i];
    if (!create || d->setting_count == MAX_SETTINGS)
        return NULL;
    standin_copy(d->settings[i].name, sizeof d->settings[i].name, name);
    d->settings[i].slot = slot;
    d->setting_count++;
    return &d->settings[i];
}

/* A settings get: the struct as last set, else the default. A per-channel struct keeps its slot. */
static int get_setting(int handle, const char *name, int slot, void *out, size_t size)
{
    device *d;
    setting *s;
    if (!out || size > SETTING_SIZE) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    d = session_device(handle);
    if (d) {
        s = find_setting(d, name, slot, 0);
        if (s) {
            memcpy(out, s->data, size);
        } else {
            memset(out, 0, size);
            setting_default(d, name, out);
        }
    }
    pthread_mutex_unlock(&lock);
    return d != NULL;
}

static int set_setting(int handle, const char *name, int slot, const void *in, size_t size)
{
    device *d;
    setting *s = NULL;
    if (!in || size > SETTING_SIZE) {
        last_error = ERR_PARAM;
        return 0;
    }
    pthread_mutex_lock(&lock);
    d = session_device(handle);
    if (d) {
        s = find_setting(d, name, slot, 1);
        if (s)
            memcpy(s->data, in, size);
        else
            last_error = ERR_STATE;
    }
    pthread_mutex_unlock(&lock);
    return s != NULL;
}

/* Exports the get and set of a struct kept per device, or per channel (by its slot field). */
#define DEVICE_SETTING(name, type)                                                   \
    EXPORT int HW_NET_SET_Get##name(int handle, type *v)                             \
    {                                                                                \
        return get_setting(handle, #name, -1, v, sizeof *v);                         \
    }                                                                                \
    EXPORT int HW_NET_SET_Set##name(int handle, type *v)                             \
    {                                                                                \
        return set_setting(handle, #name, -1, v, sizeof *v);                         \
    }

#define SLOT_SETTING(name, type)                                                     \
    EXPORT int HW_NET_SET_Get##name(int handle, type *v)                             \
    {                                                                                \
        int slot = v ? v->slot : -1;                                                 \
        if (!valid_slot(slot) || !get_setting(handle, #name, slot, v, sizeof *v))    \
            return 0;                                                                \
        v->slot = slot;                                                              \
        return 1;                                                                    \
    }                                                                                \
    EXPORT int HW_NET_SET_Set##name(int handle, type *v)                             \
    {                                                                                \
        return v && valid_slot(v->slot) && set_setting(handle, #name, v->slot, v, sizeof *v); \
    }

DEVICE_SETTING(Onvif, TonvifInfo)
DEVICE_SETTING(TimeZone, KXTimeZone)
DEVICE_SETTING(GB, TGBInfo)
DEVICE_SETTING(NetworkSetting, tNetworkSetInfo)
DEVICE_SETTING(EncodeInfo, tEncodeInfo)
DEVICE_SETTING(NTPInfo, ntp_info_t)
DEVICE_SETTING(AppPorts, kx_tAppPorts)
DEVICE_SETTING(SubChannelSet, tSubChannelSet)
DEVICE_SETTING(SSubChannelSet, tSubChannelSet)
SLOT_SETTING(OsdDate, tOsdDate)
SLOT_SETTING(ChannelName, tOsdChannel)
SLOT_SETTING(StreamType, tStreamType)
SLOT_SETTING(VideoQuality, tVideoQuality)

EXPORT int HW_NET_SET_GetDevConfig(int handle, tDevConfig *v)
{
    return get_setting(handle, "DevConfig", -1, v, sizeof *v);
}

EXPORT int HW_NET_SET_GetTd(int handle, net_td_t *v)
{
    return get_setting(handle, "Td", -1, v, sizeof *v);
}

EXPORT int HW_NET_SET_GetDvrVersion(int handle, int *version)
{
    device *d;
    pthread_mutex_lock(&lock);
    d = session_device(handle);
    pthread_mutex_unlock(&lock);
    if (d && version)
        *version = DVR_VERSION;
    return d && version;
}

EXPORT int HW_NET_SET_GetEncode(int handle, int slot, int stream, encode_video_t *video, h264_t *h264, encode_audio_t *audio, char *audio_arg)
{
    encode_set e;
    if (!video || !h264 || !audio || !valid_slot(slot) || stream < 0 || stream > 1 || !get_setting(handle, "Encode", slot * 2 + stream, &e, sizeof e))
        return 0;
    *video = e.video;
    *h264 = e.h264;
    *audio = e.audio;
    return 1;
}

EXPORT int HW_NET_SET_SetEncode(int handle, int slot, int stream, encode_video_t *video, h264_t *h264, encode_audio_t *audio, char *audio_arg)
{
    encode_set e;
    if (!video || !h264 || !audio || !valid_slot(slot) || stream < 0 || stream > 1)
        return 0;
    e.video = *video;
    e.h264 = *h264;
    e.audio = *audio;
    return set_setting(handle, "Encode", slot * 2 + stream, &e, sizeof e);
}

/* ---- Device clock, record state, reboot, focus ---- */

static time_t from_systime(const SYSTEMTIME *t)
{
    return standin_mktime(t->wYear, t->wMonth, t->wDay, t->wHour, t->wMinute, t->wSecond);
}

static void to_systime(time_t value, SYSTEMTIME *t)
{
    struct tm m = standin_tm(value);
    t->wYear = (unsigned short)(m.tm_year + 1900);
    t->wMonth = (unsigned short)(m.tm_mon + 1);
    t->wDayOfWeek = (unsigned short)m.tm_wday;
    t->wDay = (unsigned short)m.tm_mday;
    t->wHour = (unsigned short)m.tm_hour;
    t->wMinute = (unsigned short)m.tm_min;
    t->wSecond = (unsigned short)m.tm_sec;
    t->wMilliseconds = 0;
}

static int valid_systime(const SYSTEMTIME *t)
{
    return t && t->wYear >= 1970 && t->wMonth >= 1 && t->wMonth <= 12 && t->wDay >= 1 && t->wDay <= 31 &&
           t->wHour < 24 && t->wMinute < 60 && t->wSecond < 60;
}

/* The device locked to a session, or NULL with the lock released. */
static device *lock_device(int handle)
{
    device *d;
    pthread_mutex_lock(&lock);
    d = session_device(handle);
    if (!d)
        pthread_mutex_unlock(&lock);
    return d;
}

EXPORT int HW_NET_SET_GetSystime(int handle, SYSTEMTIME *t)
{
    device *d;
    if (!t || !(d = lock_device(handle)))
        return 0;
    to_systime(device_now(d), t);
    pthread_mutex_unlock(&lock);
    return 1;
}

/* The clock keeps running from the time set. */
EXPORT int HW_NET_SET_SetSystime(int handle, SYSTEMTIME *t)
{
    device *d;
    if (!valid_systime(t)) {
        last_error = ERR_PARAM;
        return 0;
    }
    if (!(d = lock_device(handle)))
        return 0;
    d->clock_offset = from_systime(t) - standin_now();
    pthread_mutex_unlock(&lock);
    return 1;
}

static int set_recording(int handle, int slot, int on)
{
    device *d;
    if (!valid_slot(slot) || !(d = lock_device(handle)))
        return 0;
    d->recording[slot] = on;
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int HW_NET_SET_StartRecord(int handle, int slot)
{
    return set_recording(handle, slot, 1);
}

EXPORT int HW_NET_SET_StopRecord(int handle, int slot)
{
    return set_recording(handle, slot, 0);
}

EXPORT int HW_NET_KX_GetRecordState(int handle, kx_tRecordState *rs)
{
    device *d;
    if (!rs || !valid_slot(rs->slot) || !(d = lock_device(handle)))
        return 0;
    rs->state = d->recording[rs->slot];
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int HW_NET_SET_IPCAM_AutoFocusStart(int handle, tAutoFocus1 *focus)
{
    device *d;
    if (!focus || !valid_slot(focus->slot) || !(d = lock_device(handle)))
        return 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int HW_NET_SET_ForceIFrame(int handle, int slot)
{
    device *d;
    if (!valid_slot(slot) || !(d = lock_device(handle)))
        return 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* A reboot keeps the device's settings and sessions: they answer again after it. */
EXPORT int HW_NET_Reboot(int handle)
{
    device *d;
    if (!(d = lock_device(handle)))
        return 0;
    device_log(d, "reboot", NULL);
    pthread_mutex_unlock(&lock);
    return 1;
}

/* ---- Firmware upgrade: a tar.gz file sent whole, or a .dat file sent in chunks ---- */

EXPORT int HW_NET_SET_UpgradeRequest(int handle, int *ready)
{
    device *d;
    if (!ready || !(d = lock_device(handle)))
        return 0;
    *ready = d->upgrade_state == 2 ? 1 : 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int HW_NET_SET_SendUpgradeFile(int handle, const char *file)
{
    device *d;
    int ok = 0;
    if (standin_file_size(file) <= 0) {
        last_error = ERR_PARAM;
        return 0;
    }
    if (!(d = lock_device(handle)))
        return 0;
    if (d->upgrade_state != 2) {
        d->upgrade_state = 2;
        device_log(d, "upgrade file", file);
        ok = 1;
    } else {
        last_error = ERR_STATE;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* 2 while the file is taken in (one query), then 1 when it is done; 0 when no upgrade runs. */
EXPORT int HW_NET_SET_GetUpgradeState(int handle, int *state)
{
    device *d;
    if (!state || !(d = lock_device(handle)))
        return 0;
    *state = d->upgrade_state;
    if (d->upgrade_state == 2) {
        d->upgrade_state = 1;
        device_log(d, "upgrade done", NULL);
    }
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT int HW_NET_SET_StopSendUpgFile(int handle)
{
    device *d;
    if (!(d = lock_device(handle)))
        return 0;
    d->upgrade_state = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* A chunk of the firmware announced by "SetWriteFirmStart" (its length), taken in order. */
EXPORT int HW_NET_KX_Memdata(int handle, KXMemInfo *info)
{
    device *d;
    int i, total = -1, ok = 0;
    if (!info || info->strlen <= 0 || info->strlen > KX_MEM_MAX_LEN) {
        last_error = ERR_PARAM;
        return 0;
    }
    if (!(d = lock_device(handle)))
        return 0;
    if ((i = find_value(d, "SetWriteFirmStart")) >= 0)
        total = atoi(d->values[i].value);
    if (info->noffset == d->firm_received && info->noffset + info->strlen <= total) {
        d->firm_received += info->strlen;
        ok = 1;
    } else {
        last_error = ERR_STATE;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/*
 * Transfers of HW_NET_KX_Setting: bdirect 0 "DownloadLog" reads the device's log. REQUEST prepares
 * the data, PROCESS answers DONE, each GETDATA hands the next chunk.
 */
static int setting_request(device *d, KXSettingInfo *info)
{
    transfer *x = &d->xfer;
    free(x->data);
    memset(x, 0, sizeof *x);
    if (info->bdirect || strcmp(info->cmd, "DownloadLog") != 0)
        return 0;
    x->data = strdup(d->log);
    x->len = (int)strlen(d->log);
    x->active = 1;
    return 1;
}

static int setting_step(device *d, KXSettingInfo *info)
{
    transfer *x = &d->xfer;
    int n;
    if (info->nstatus == STATUS_REQUEST)
        return setting_request(d, info);
    if (!x->active)
        return 0;
    if (info->nstatus == STATUS_GETDATA) {
        n = x->len - x->offset < KX_MEM_MAX_LEN ? x->len - x->offset : KX_MEM_MAX_LEN;
        memcpy(info->databuf, x->data + x->offset, n);
        info->noffset = x->offset;
        info->strlen = n;
        info->datalen = x->len;
        x->offset += n;
        return 1;
    }
    if (info->nstatus != STATUS_PROCESS)
        return 0;
    info->nstatus = STATUS_DONE;
    return 1;
}

EXPORT int HW_NET_KX_Setting(int handle, KXSettingInfo *info)
{
    device *d;
    int ok;
    if (!info) {
        last_error = ERR_PARAM;
        return 0;
    }
    if (!(d = lock_device(handle)))
        return 0;
    ok = setting_step(d, info);
    if (!ok)
        last_error = ERR_COMMAND;
    pthread_mutex_unlock(&lock);
    return ok;
}

/* ---- Record search ---- */

#define MAX_SEARCHES 32
#define MAX_FOUND 256
#define FIND_FILE 1000
#define FIND_WAIT 1002
#define FIND_OVER 1004

typedef struct {
    int handle;
    int polled;
    int count;
    int next;
    tRecFile files[MAX_FOUND];
} search;

static search *searches[MAX_SEARCHES];
static int next_handle;

/* A free slot of a table for a new handle; handles are not reused, so a stale one finds nothing. */
static int new_handle(void **table, int size)
{
    int tries;
    for (tries = 0; tries < size; tries++) {
        int h = next_handle++ & 0x7fffffff;
        if (!table[h % size])
            return h;
    }
    return -1;
}

EXPORT int HW_NET_PLAY_FindFile(int handle, tRecFile *rec)
{
    device *d;
    search *s;
    time_t starts[MAX_FOUND], ends[MAX_FOUND];
    int i, h;
    if (!rec || !valid_slot(rec->slot) || !valid_systime(&rec->beg) || !valid_systime(&rec->end) ||
        from_systime(&rec->end) <= from_systime(&rec->beg)) {
        last_error = ERR_PARAM;
        return -1;
    }
    if (!(d = lock_device(handle)))
        return -1;
    h = new_handle((void **)searches, MAX_SEARCHES);
    if (h >= 0) {
        s = calloc(1, sizeof *s);
        s->handle = h;
        s->count = standin_recordings(from_systime(&rec->beg), from_systime(&rec->end), starts, ends, MAX_FOUND);
        for (i = 0; i < s->count; i++) {
            s->files[i].slot = rec->slot;
            to_systime(starts[i], &s->files[i].beg);
            to_systime(ends[i], &s->files[i].end);
            s->files[i].type = 1;
        }
        searches[h % MAX_SEARCHES] = s;
    } else {
        last_error = ERR_STATE;
    }
    pthread_mutex_unlock(&lock);
    return h;
}

/* 1002 on the first call (searching), then 1000 with each file, then 1004. */
EXPORT int HW_NET_PLAY_FindNextFile(int handle, tRecFile *rec)
{
    search *s;
    int code = -1;
    pthread_mutex_lock(&lock);
    s = handle >= 0 ? searches[handle % MAX_SEARCHES] : NULL;
    if (s && s->handle == handle && rec) {
        if (!s->polled) {
            s->polled = 1;
            code = FIND_WAIT;
        } else if (s->next < s->count) {
            *rec = s->files[s->next++];
            code = FIND_FILE;
        } else {
            code = FIND_OVER;
        }
    } else {
        last_error = ERR_HANDLE;
    }
    pthread_mutex_unlock(&lock);
    return code;
}

EXPORT int HW_NET_PLAY_FindFileClose(int handle)
{
    search *s;
    pthread_mutex_lock(&lock);
    s = handle >= 0 ? searches[handle % MAX_SEARCHES] : NULL;
    if (s && s->handle == handle)
        searches[handle % MAX_SEARCHES] = NULL;
    else
        s = NULL;
    pthread_mutex_unlock(&lock);
    free(s);
    if (!s)
        last_error = ERR_HANDLE;
    return s != NULL;
}

/* ---- Live streams and downloads ---- */

#define MAX_STREAMS 64
#define HEAD_LEN 40
#define HEAD_MAGIC 0x31445748 /* "HWD1" */
#define DOWNLOAD_FRAMES (2 * STANDIN_GOP)

typedef void (*stream_callback)(int handle, unsigned char *buffer, int len, int frame_type, int token);

/*
 * The 40-byte stream header, as HWPlay.c reads it: magic, frame length, frames per second, the
 * time of frame 0 (low and high 32 bits, recorder wall time), milliseconds of recording per frame,
 * frame count (0: live, no end), channel.
 */
typedef struct {
    standin_stream s; /* first: the thread helper hands this pointer back */
    int handle;
    int download;
    stream_callback callback;
    int token;
    int head[HEAD_LEN / 4];
} vstream;

static vstream *streams[MAX_STREAMS];
static unsigned char end_of_stream[1];

static void stream_emit(standin_stream *s, unsigned char *frame, int len, int index)
{
    vstream *v = (vstream *)s;
    if (index == 0)
        v->callback(v->handle, (unsigned char *)v->head, HEAD_LEN, 0, v->token);
    v->callback(v->handle, frame, len, 1, v->token);
}

static void stream_done(standin_stream *s)
{
    vstream *v = (vstream *)s;
    v->callback(v->handle, end_of_stream, 0, 1, v->token);
}

static int open_stream(int login, int slot, time_t begin, int frame_ms, int frames, stream_callback callback, int token, int start)
{
    vstream *v;
    int h;
    if (!callback || !valid_slot(slot) || !lock_device(login))
        return -1;
    h = new_handle((void **)streams, MAX_STREAMS);
    if (h < 0) {
        last_error = ERR_STATE;
        pthread_mutex_unlock(&lock);
        return -1;
    }
    v = calloc(1, sizeof *v);
    v->handle = v->s.handle = h;
    v->download = frames > 0;
    v->callback = callback;
    v->token = token;
    v->s.limit = frames;
    v->s.emit = stream_emit;
    v->s.done = v->download ? stream_done : NULL;
    v->head[0] = HEAD_MAGIC;
    v->head[1] = STANDIN_FRAME_LEN;
    v->head[2] = STANDIN_FPS;
    v->head[3] = (int)((long long)begin & 0xffffffff);
    v->head[4] = (int)((long long)begin >> 32);
    v->head[5] = frame_ms;
    v->head[6] = frames;
    v->head[7] = slot;
    streams[h % MAX_STREAMS] = v;
    pthread_mutex_unlock(&lock);
    if (start && !standin_stream_start(&v->s)) {
        pthread_mutex_lock(&lock);
        streams[h % MAX_STREAMS] = NULL;
        pthread_mutex_unlock(&lock);
        free(v);
        return -1;
    }
    return h;
}

/* The stream of a handle, of the given kind, or NULL (caller holds the lock). */
static vstream *find_stream(int handle, int download)
{
    vstream *v = handle >= 0 ? streams[handle % MAX_STREAMS] : NULL;
    if (v && v->handle == handle && v->download == download)
        return v;
    last_error = ERR_HANDLE;
    return NULL;
}

static int close_stream(int handle, int download)
{
    vstream *v;
    pthread_mutex_lock(&lock);
    v = find_stream(handle, download);
    if (v)
        streams[handle % MAX_STREAMS] = NULL;
    pthread_mutex_unlock(&lock);
    if (!v)
        return 0;
    standin_stream_stop(&v->s);
    /* Closed from its own callback, the thread still runs on this memory: leave it. */
    if (!pthread_equal(pthread_self(), v->s.thread))
        free(v);
    return 1;
}

static int stream_head(int handle, int download, void *head, int len, int *head_len)
{
    vstream *v;
    pthread_mutex_lock(&lock);
    v = find_stream(handle, download);
    if (v && head && len >= HEAD_LEN) {
        memcpy(head, v->head, HEAD_LEN);
        if (head_len)
            *head_len = HEAD_LEN;
    } else if (v) {
        last_error = ERR_PARAM;
        v = NULL;
    }
    pthread_mutex_unlock(&lock);
    return v != NULL;
}

/* A live stream from the device clock's time on, until it is closed. */
EXPORT int HW_NET_OpenVideoEx2(int login, int slot, int stream_type, int family, stream_callback callback, int token)
{
    device *d;
    time_t now;
    if (stream_type < 0 || stream_type > 1 || family < 0 || family > 1) {
        last_error = ERR_PARAM;
        return -1;
    }
    if (!(d = lock_device(login)))
        return -1;
    now = device_now(d);
    pthread_mutex_unlock(&lock);
    return open_stream(login, slot, now, 1000 / STANDIN_FPS, 0, callback, token, 1);
}

EXPORT int HW_NET_GetVideoHead(int handle, void *head, int len, int *head_len)
{
    return stream_head(handle, 0, head, len, head_len);
}

EXPORT int HW_NET_CloseVideo(int handle)
{
    return close_stream(handle, 0);
}

/* Sound is rendered by the player; there is nothing to close here. */
EXPORT int HW_NET_CloseSound(int handle)
{
    return 1;
}

/*
 * A recording from rec->beg to rec->end: real time when it is short, else DOWNLOAD_FRAMES frames
 * spread over it, the last at its end. It starts with HW_NET_SET_StartDownloadCapture.
 */
EXPORT int HW_NET_SET_DownloadFileEx(int login, tRecFile *rec, stream_callback callback, int token)
{
    time_t beg, end;
    long long frames;
    if (!rec || !valid_systime(&rec->beg) || !valid_systime(&rec->end) || (end = from_systime(&rec->end)) <= (beg = from_systime(&rec->beg))) {
        last_error = ERR_PARAM;
        return -1;
    }
    frames = (long long)(end - beg) * STANDIN_FPS;
    if (frames > DOWNLOAD_FRAMES)
        frames = DOWNLOAD_FRAMES;
    return open_stream(login, rec->slot, beg, (int)(((end - beg) * 1000LL + frames - 2) / (frames - 1)), (int)frames, callback, token, 0);
}

EXPORT int HW_NET_SET_GetDownloadHead(int handle, void *head, int len, int *head_len)
{
    return stream_head(handle, 1, head, len, head_len);
}

EXPORT int HW_NET_SET_StartDownloadCapture(int handle)
{
    vstream *v;
    int ok;
    pthread_mutex_lock(&lock);
    v = find_stream(handle, 1);
    ok = v && !v->s.started && standin_stream_start(&v->s);
    if (v && !ok)
        last_error = ERR_STATE;
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int HW_NET_SET_StopDownload(int handle)
{
    return close_stream(handle, 1);
}
