/* Stand-in for the native GCMovieRenderingPlugin (a renderer that uploads I420 frames into an
 * engine texture on the render thread). There is no graphics device here: it takes the texture
 * and frame it is given and its render event draws nothing. */
#include <stdint.h>

typedef void (*LogFn)(const char *);

int32_t GetRenderIndex(void) { return 0; }
int32_t GetPluginMode(void) { return 1; }
void EnableRendering(int32_t enable) { }
void SetTextureFromUnity(void *texture, int w, int h) { }
void *SetFrameData(void *frame, int size) { return frame; }
void Rendering_Initialize(LogFn log) { if (log) log("GCMovieRenderingPlugin stand-in: no graphics device"); }
void Rendering_Shutdown(void) { }
int32_t IsDeviceResetted(void) { return 0; }
void ClearDeviceResetted(void) { }

static void OnRenderEvent(int id) { }
void *GetRenderEventFunc(void) { return (void *)OnRenderEvent; }
