/* Stand-in for the native GCMovieRenderingPlugin (a renderer that uploads I420 frames into an
 * engine texture on the render thread). There is no graphics device here: it keeps the texture
 * and frame pointers it is given, and its render event copies the frame into the texture memory
 * when both are set (the engine stand-in hands out no texture memory, so nothing is drawn). */
#include <stdint.h>
#include <string.h>

typedef void (*LogFn)(const char *);
static LogFn s_log;
static int32_t s_enabled;
static void *s_texture, *s_frame;
static int s_width, s_height, s_frameSize;

int32_t GetRenderIndex(void) { return 0; }
int32_t GetPluginMode(void) { return 1; }
void EnableRendering(int32_t enable) { s_enabled = enable; }
void SetTextureFromUnity(void *texture, int w, int h) { s_texture = texture; s_width = w; s_height = h; }
void *SetFrameData(void *frame, int size) { s_frame = frame; s_frameSize = size; return frame; }
void Rendering_Initialize(LogFn log) { s_log = log; if (s_log) s_log("GCMovieRenderingPlugin stand-in: no graphics device"); }
void Rendering_Shutdown(void) { s_texture = s_frame = 0; s_log = 0; }
int32_t IsDeviceResetted(void) { return 0; }
void ClearDeviceResetted(void) { }

static void OnRenderEvent(int id)
{
    /* One Alpha8 texture of w x h holds a whole I420 picture (h = 1.5 x video height). */
    if (s_enabled && s_texture && s_frame && s_width > 0 && s_height > 0)
        memcpy(s_texture, s_frame, (size_t)s_width * (size_t)s_height);
}
void *GetRenderEventFunc(void) { return (void *)OnRenderEvent; }
