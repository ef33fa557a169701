/*
 * Stand-in for the SX801 recorder's network library (SDK\Howell\HWNetSDK.dll, the HW_NET_*
 * functions of PlayerSDKLib.SDKWrapper.HowellSDK). The recorder is not here: each device address
 * is a recorder kept in memory. A new address is a device that is not activated yet; activation
 * (HW_NET_LoginEx with ntype 1) sets its user and password. Until then the stand-ins' account
 * (STANDIN_USER / STANDIN_PASSWORD) logs in. Private text commands (HW_NET_KX_Command) store what
 * is set; a get never set answers from kx_defaults.txt beside this library.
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

typedef struct {
    char ip[64];
    int activated;
    char user[32];
    char password[32];
    int fails;
    int value_count;
    kx_value values[MAX_VALUES];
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
    } else {
        if (d->fails < LOCK_AFTER)
            d->fails++;
        handle = -(d->fails + 1);
        last_error = ERR_LOGIN;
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
 * The value a set and its get share: the command name without its set/get marker, so that
 * SET_X and X, SetX and GetX, kx_id_set_x, kx_id_get_x and kx_id_x, ..._SET_X and ..._GET_X
 * meet under one key. Tells whether the name marks a set.
 */
static int command_key(const char *cmd, char *key, size_t size)
{
    const char *p;
    int set = 0;
    char buf[128];
    standin_copy(buf, sizeof buf, cmd);
    if (strncmp(buf, "SET_", 4) == 0) {
        memmove(buf, buf + 4, strlen(buf + 4) + 1);
        set = 1;
    } else if ((strncmp(buf, "Set", 3) == 0 || strncmp(buf, "Get", 3) == 0) && buf[3] >= 'A' && buf[3] <= 'Z') {
        set = buf[0] == 'S';
        memmove(buf, buf + 3, strlen(buf + 3) + 1);
    }
    while ((p = strcasestr(buf, "_set_")) || (p = strcasestr(buf, "_get_"))) {
        char *q = buf + (p - buf);
        if (q[1] == 's' || q[1] == 'S')
            set = 1;
        memmove(q + 1, q + 5, strlen(q + 5) + 1);
    }
    standin_copy(key, size, buf);
    return set;
}

/* The value of key in kx_defaults.txt (NAME=VALUE lines, names as the commands send them). */
static int default_value(const char *key, char *value, size_t size)
{
    char path[1024], line[1280], name[128];
    FILE *f;
    int found = 0;
    standin_beside(path, sizeof path, "kx_defaults.txt", (void *)default_value);
    f = fopen(path, "r");
    if (!f)
        return 0;
    while (!found && fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '=');
        if (!eq || line[0] == '#')
            continue;
        *eq = 0;
        line[strcspn(line, "\r\n")] = 0;
        command_key(line, name, sizeof name);
        if (strcmp(name, key) == 0) {
            eq[1 + strcspn(eq + 1, "\r\n")] = 0;
            standin_copy(value, size, eq + 1);
            found = 1;
        }
    }
    fclose(f);
    return found;
}

static int kx_command(int handle, KXCmdInfo *info)
{
    device *d;
    char key[128];
    int i, set, ok = 0;
    if (!info || !info->cmd[0]) {
        last_error = ERR_PARAM;
        return 0;
    }
    set = command_key(info->cmd, key, sizeof key) || info->str[0];
    pthread_mutex_lock(&lock);
    d = session_device(handle);
    if (d) {
        for (i = 0; i < d->value_count && strcmp(d->values[i].key, key) != 0; i++)
            ;
        if (set) {
            if (i < MAX_VALUES) {
                if (i == d->value_count)
                    d->value_count++;
                standin_copy(d->values[i].key, sizeof d->values[i].key, key);
                standin_copy(d->values[i].value, sizeof d->values[i].value, info->str);
                ok = 1;
            }
        } else if (i < d->value_count) {
            standin_copy(info->str, sizeof info->str, d->values[i].value);
            ok = 1;
        } else {
            ok = default_value(key, info->str, sizeof info->str);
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
