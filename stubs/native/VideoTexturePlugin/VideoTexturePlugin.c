/* Stand-in for the native VideoTexturePlugin (a libvlc player that decodes into engine textures).
 * It decodes nothing: Open reads the picture size and frame rate from a YUV4MPEG2 (.y4m) header
 * and the duration from the frame count (a file without that header fails to open); play time
 * runs on a monotonic clock; the video pauses, loops, and at its end stops playing. Return codes
 * are those of Bridge.ReturnCode. */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <time.h>

enum { Ok, Failed, NotInitialized, NotImplemented, FileNotFound };
typedef struct { int Id, Width, Height, Format; void *Texture; } VideoHandle;
typedef struct { int Level, Output; const char *LogFileName; } LoggingOptions;
typedef struct { void *Debug, *Info, *Warning, *Error; } LogFunctions;

#define MAX_VIDEOS 16
typedef struct { int used, loop, playing, volume, muted; long long duration, offset, started; float fps; } Video;
static Video s_videos[MAX_VIDEOS];
static int s_initialized;

static long long NowMs(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec * 1000LL + t.tv_nsec / 1000000; }
static Video *Get(const VideoHandle *h) { return h && h->Id >= 0 && h->Id < MAX_VIDEOS && s_videos[h->Id].used ? &s_videos[h->Id] : 0; }

/* Play time in ms; a non-looping video that reached its end stops, a looping one wraps. */
static long long TimeOf(Video *v)
{
    long long t = v->offset + (v->playing ? NowMs() - v->started : 0);
    if (v->duration > 0 && t >= v->duration) {
        if (v->loop) return t % v->duration;
        v->playing = 0; v->offset = v->duration; return v->duration;
    }
    return t;
}

int Initialize(const char *args) { s_initialized = 1; return Ok; }
int Shutdown(void) { memset(s_videos, 0, sizeof s_videos); s_initialized = 0; return Ok; }
int EnableLogging(LoggingOptions o) { return Ok; }
int EnableVlcLogging(LoggingOptions o) { return Ok; }
void CloseLogs(void) { }
void SetLoggingFunctions(LogFunctions f) { }
int SetVlcLoggingFunctions(LogFunctions f) { return Ok; }

int Open(int input, const char *file, const char *options, VideoHandle *h, int preload)
{
    if (!s_initialized) return NotInitialized;
    FILE *f = file ? fopen(file, "rb") : 0;
    if (!f) return FileNotFound;
    int id = 0;
    while (id < MAX_VIDEOS && s_videos[id].used) id++;
    if (id == MAX_VIDEOS) { fclose(f); return Failed; }
    int w = 320, hgt = 240, num = 25, den = 1, halves = 3; /* bytes a pixel, doubled: 4:2:0 unless the C tag says otherwise */
    long long frames;
    char header[256] = {0};
    if (fgets(header, sizeof header, f) && strncmp(header, "YUV4MPEG2", 9) == 0) {
        for (char *p = strtok(header + 9, " \n"); p; p = strtok(0, " \n")) {
            if (*p == 'W') sscanf(p + 1, "%d", &w);
            else if (*p == 'H') sscanf(p + 1, "%d", &hgt);
            else if (*p == 'F') sscanf(p + 1, "%d:%d", &num, &den);
            else if (*p == 'C') halves = !strncmp(p + 1, "mono", 4) ? 2 : !strncmp(p + 1, "444alpha", 8) ? 8 : !strncmp(p + 1, "444", 3) ? 6 : !strncmp(p + 1, "422", 3) ? 4 : 3;
        }
        long start = ftell(f);
        fseek(f, 0, SEEK_END);
        frames = (ftell(f) - start) / (6 + (long long)w * hgt * halves / 2);
    } else { fclose(f); return Failed; }
    fclose(f);
    Video *v = &s_videos[id];
    memset(v, 0, sizeof *v);
    v->used = 1; v->volume = 100;
    v->fps = den > 0 ? (float)num / den : 25.0f;
    v->duration = (long long)(frames * 1000.0 / v->fps);
    h->Id = id; h->Width = w; h->Height = hgt; h->Format = 3; /* Rgb24 */
    return Ok;
}

int CloseVideo(VideoHandle *h) { Video *v = Get(h); if (!v) return Failed; v->used = 0; return Ok; }
int IsVideoLoaded(VideoHandle *h) { return Get(h) ? Ok : Failed; }
int SetTexture(VideoHandle *h) { return Get(h) ? Ok : Failed; }
int SetTextureStereo(int id, void *texture) { return Ok; }
int SetVideoLoadedCallback(VideoHandle *h, void *callback) { return Ok; }

int PlayVideo(VideoHandle *h)
{
    Video *v = Get(h); if (!v) return Failed;
    if (!v->playing) { if (v->offset >= v->duration) v->offset = 0; v->started = NowMs(); v->playing = 1; }
    return Ok;
}
int PauseVideo(VideoHandle *h) { Video *v = Get(h); if (!v) return Failed; v->offset = TimeOf(v); v->playing = 0; return Ok; }
int TogglePlayVideo(VideoHandle *h, int32_t *playing)
{
    Video *v = Get(h); if (!v) return Failed;
    int rc = v->playing ? PauseVideo(h) : PlayVideo(h);
    *playing = v->playing; return rc;
}
int IsVideoPlaying(VideoHandle *h, int32_t *playing) { Video *v = Get(h); if (!v) return Failed; TimeOf(v); *playing = v->playing; return Ok; }
int StopVideo(VideoHandle *h) { Video *v = Get(h); if (!v) return Failed; v->playing = 0; v->offset = 0; return Ok; }
int ResetVideo(VideoHandle *h) { Video *v = Get(h); if (!v) return Failed; v->offset = 0; v->started = NowMs(); return Ok; }
int UpdateVideo(VideoHandle *h) { Video *v = Get(h); if (!v) return Failed; TimeOf(v); return Ok; }

int GetVideoDuration(VideoHandle *h, long long *d) { Video *v = Get(h); if (!v) return Failed; *d = v->duration; return Ok; }
int GetVideoTime(VideoHandle *h, long long *t) { Video *v = Get(h); if (!v) return Failed; *t = TimeOf(v); return Ok; }
int SetVideoTime(VideoHandle *h, long long t) { Video *v = Get(h); if (!v) return Failed; v->offset = t; v->started = NowMs(); return Ok; }
int GetVideoPosition(VideoHandle *h, float *p) { Video *v = Get(h); if (!v) return Failed; *p = v->duration > 0 ? (float)TimeOf(v) / v->duration : 0; return Ok; }
int SetVideoPosition(VideoHandle *h, float p) { Video *v = Get(h); if (!v) return Failed; return SetVideoTime(h, (long long)(p * v->duration)); }
int GetVideoFps(VideoHandle *h, float *fps) { Video *v = Get(h); if (!v) return Failed; *fps = v->fps; return Ok; }

int MuteVideo(VideoHandle *h, int32_t mute) { Video *v = Get(h); if (!v) return Failed; v->muted = mute; return Ok; }
int ToggleMuteVideo(VideoHandle *h, int32_t *muted) { Video *v = Get(h); if (!v) return Failed; *muted = v->muted = !v->muted; return Ok; }
int IsVideoMuted(VideoHandle *h, int32_t *muted) { Video *v = Get(h); if (!v) return Failed; *muted = v->muted; return Ok; }
static int Clamp(int x) { return x < 0 ? 0 : x > 100 ? 100 : x; }
int SetVolumeForVideo(VideoHandle *h, int vol, int *n) { Video *v = Get(h); if (!v) return Failed; *n = v->volume = Clamp(vol); return Ok; }
int IncreaseVolumeForVideo(VideoHandle *h, int s, int *n) { Video *v = Get(h); if (!v) return Failed; *n = v->volume = Clamp(v->volume + s); return Ok; }
int DecreaseVolumeForVideo(VideoHandle *h, int s, int *n) { Video *v = Get(h); if (!v) return Failed; *n = v->volume = Clamp(v->volume - s); return Ok; }
int GetVolumeOfVideo(VideoHandle *h, int *vol) { Video *v = Get(h); if (!v) return Failed; *vol = v->volume; return Ok; }
int LoopVideo(VideoHandle *h, int32_t loop) { Video *v = Get(h); if (!v) return Failed; v->loop = loop; return Ok; }
int SetVideoFinishedAction(VideoHandle *h, int mode, float value) { return Get(h) ? Ok : Failed; }

int GetVideoCaptureDeviceCount(int *count) { *count = 0; return Ok; }
int GetVideoCaptureDeviceAt(int i, char *name) { return Failed; }
