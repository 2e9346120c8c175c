/*
 * Stand-in for the game's native iOS plugin (the OS and its SDKs: device, store billing, ads,
 * sign-in, sharing...), which GameClient/NativeModule.cs reaches through [DllImport("__Internal")].
 * It exports exactly the functions NativeModule declares and answers as a device with no store
 * account: _Init succeeds, sign-in is the visitor login, SNS sign-in is refused, purchases are
 * never granted, no ad is ever ready and a shown ad never completes; everything else does nothing
 * and answers "not done" where NativeModule waits for a callback; a saved photo goes to $GAME_DATA_DIR/Photos.
 * Callbacks go through the two function pointers given to _SetCallback, synchronously, on the
 * calling thread. An empty content string is read by NativeModule (JObject.OptParse) as null,
 * which its callers take as "failed / cancelled".
 * Returned strings are malloc'd: the .NET marshaller frees them with free().
 * The device id is kept in $GAME_DATA_DIR/native_device_id (current folder when unset).
 * Build: cc -shared -fPIC -o lib__Internal.so native.c   (stubs/Native/Native.csproj runs it).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef void (*callback_fn)(int id, const char *content);
typedef void (*event_fn)(const char *evt, const char *content);

static callback_fn g_callback;
static event_fn g_event;
static char g_device_id[64];
static char g_device_path[4096]; /* the file g_device_id was kept in: another data folder is another device */

#define CHANNEL_NAME "local"
#define PKG_TYPE "ios"

static void answer(int id, const char *content)
{
    if (id >= 0 && g_callback)
        g_callback(id, content);
}

static char *dup_string(const char *s)
{
    size_t n = strlen(s) + 1;
    char *r = (char *)malloc(n);
    if (r)
        memcpy(r, s, n);
    return r;
}

static const char *device_id(void)
{
    const char *dir = getenv("GAME_DATA_DIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/native_device_id", (dir && dir[0]) ? dir : ".");
    if (g_device_id[0] && strcmp(path, g_device_path) == 0)
        return g_device_id;
    g_device_id[0] = 0;
    snprintf(g_device_path, sizeof g_device_path, "%s", path);
    FILE *f = fopen(path, "r");
    if (f) {
        if (fgets(g_device_id, sizeof g_device_id, f))
            g_device_id[strcspn(g_device_id, "\r\n")] = 0;
        fclose(f);
    }
    if (g_device_id[0])
        return g_device_id;
    unsigned char b[16];
    FILE *r = fopen("/dev/urandom", "rb");
    if (!r || fread(b, 1, sizeof b, r) != sizeof b) {
        for (int i = 0; i < 16; i++)
            b[i] = (unsigned char)rand();
    }
    if (r)
        fclose(r);
    b[6] = (unsigned char)((b[6] & 0x0F) | 0x40);
    b[8] = (unsigned char)((b[8] & 0x3F) | 0x80);
    snprintf(g_device_id, sizeof g_device_id,
             "%02X%02X%02X%02X-%02X%02X-%02X%02X-%02X%02X-%02X%02X%02X%02X%02X%02X",
             b[0], b[1], b[2], b[3], b[4], b[5], b[6], b[7], b[8], b[9], b[10], b[11], b[12], b[13],
             b[14], b[15]);
    f = fopen(path, "w");
    if (f) {
        fprintf(f, "%s\n", g_device_id);
        fclose(f);
    }
    return g_device_id;
}

/* ---- base ---- */

void _SetCallback(callback_fn on_callback, event_fn on_event)
{
    g_callback = on_callback;
    g_event = on_event;
}

void _Init(int cb)
{
    char buf[512];
    snprintf(buf, sizeof buf,
             "{\"Config\":{\"Channel\":\"%s\",\"PkgType\":\"%s\",\"DeviceID\":\"%s\"},"
             "\"LoginData\":{\"type\":\"visitor\"}}",
             CHANNEL_NAME, PKG_TYPE, device_id());
    answer(cb, buf);
}

char *_GetDeviceID(void) { return dup_string(device_id()); }

char *_GetChannelName(void) { return dup_string(CHANNEL_NAME); }

char *_GetPkgType(void) { return dup_string(PKG_TYPE); }

char *_GetDeviceInfo(void)
{
    char buf[512];
    snprintf(buf, sizeof buf,
             "{\"model\":\"stand-in\",\"os\":\"iOS\",\"osVersion\":\"16.0\",\"lang\":\"en\","
             "\"deviceId\":\"%s\",\"channel\":\"%s\"}",
             device_id(), CHANNEL_NAME);
    return dup_string(buf);
}

/* ---- sign-in: only the visitor login exists on this device ---- */

void _Login(const char *ext, int cb)
{
    (void)ext;
    char buf[256];
    snprintf(buf, sizeof buf, "{\"type\":\"visitor\",\"deviceid\":\"%s\"}", device_id());
    answer(cb, buf);
}

void _Logout(void)
{
    if (g_event)
        g_event("User.Logout", "{}");
}

void _ConnectSNS(const char *sns_name, int cb)
{
    (void)sns_name;
    answer(cb, "{\"Status\":false,\"Error\":\"no account\"}");
}

/* ---- billing: no store account, nothing is ever paid ---- */

void _Order(const char *info, int cb)
{
    (void)info;
    answer(cb, "");
}

void _Restore(const char *info, int cb)
{
    (void)info;
    answer(cb, "");
}

void _CheckSubscription(const char *info, int cb)
{
    (void)info;
    answer(cb, "{\"IsAvailable\":false}");
}

void _UpdatePrice(const char *info) { (void)info; }

/* ---- ads: none is ready, a shown one never completes ---- */

void _InitAds(void) {}

void _UpdateAdsConfig(const char *info) { (void)info; }

int _IsVideoAdsReady(const char *placement)
{
    (void)placement;
    return 0;
}

void _ShowVideoAds(const char *placement, int start, int end)
{
    (void)placement;
    (void)start;
    answer(end, "{\"Status\":false}");
}

void _ShowInterAds(const char *placement, int start, int end)
{
    (void)placement;
    (void)start;
    answer(end, "{\"Status\":false}");
}

void _ShowBannerAds(const char *placement, int start, int end, int is_top)
{
    (void)placement;
    (void)start;
    (void)is_top;
    answer(end, "{\"Status\":false}");
}

void _HideBannerAds(void) {}
void _ShowNativeAds(const char *placement, const char *info) { (void)placement; (void)info; }
void _HideNativeAds(void) {}
void _ShowFloatAds(const char *placement, const char *info) { (void)placement; (void)info; }
void _HideFloatAds(void) {}
void _ShowBoxAds(const char *placement, const char *info) { (void)placement; (void)info; }
void _HideBoxAds(void) {}

/* ---- everything else does nothing ---- */

void _OpenUserCenter(void) {}
void _Quit(void) {}
void _OpenNativeView(const char *url) { (void)url; }
void _Review(void) {}
void _MoreGame(void) {}
void _ReportEvent(const char *platform, const char *event_id, const char *args)
{
    (void)platform;
    (void)event_id;
    (void)args;
}
void _InitLeaderboard(void) {}
void _ShowLeaderboard(const char *id) { (void)id; }
void _ReportLeaderboard(const char *id, const char *score) { (void)id; (void)score; }
void _Share(const char *text, const char *image_path, const char *url)
{
    (void)text;
    (void)image_path;
    (void)url;
}
void _Vibrator(int duration, int amplitude) { (void)duration; (void)amplitude; }
void _RequestTracking(int cb) { answer(cb, ""); }

/* The device's photo album is $GAME_DATA_DIR/Photos: the image is written there as <file_name>.jpg. */
void _SavePhoto(int cb, const char *file_name, const unsigned char *image, int size)
{
    const char *dir = getenv("GAME_DATA_DIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/Photos", (dir && dir[0]) ? dir : ".");
    mkdir(path, 0755);
    snprintf(path, sizeof path, "%s/Photos/%s.jpg", (dir && dir[0]) ? dir : ".", file_name ? file_name : "photo");
    FILE *f = fopen(path, "wb");
    if (!f || (size > 0 && fwrite(image, 1, (size_t)size, f) != (size_t)size)) {
        if (f)
            fclose(f);
        answer(cb, "");
        return;
    }
    fclose(f);
    answer(cb, "{}");
}

void _CheckCloudArchive(const char *file_name, int cb) { (void)file_name; answer(cb, ""); }
void _UploadCloudArchive(const char *file_name, int cb) { (void)file_name; answer(cb, ""); }
void _DownloadCloudArchive(const char *file_name, int cb) { (void)file_name; answer(cb, ""); }
void _RemoveCloudArchive(const char *file_name, int cb) { (void)file_name; answer(cb, ""); }
void _OpenOtherApp(const char *app_name, const char *page_path) { (void)app_name; (void)page_path; }
void _OpenStore(void) {}
int _IsCanShowCMP(void) { return 0; }
void _ShowCMP(void) {}
