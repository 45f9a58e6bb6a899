/* Stand-in for the native capture-card plugins privero_Datapath and RenderingPlugin (DMA
 * transfer of a capture card's picture into an engine texture). There is no card here: every
 * input reports a fixed 1280x720 picture and the render event does nothing. The same source is
 * built as libprivero_Datapath.so and libRenderingPlugin.so. */
#include <stdint.h>

void Initialize(void) { }
void Shutdown(void) { }
int GetVideoWidth(int input) { return 1280; }
int GetVideoHeight(int input) { return 720; }
void SetGrabTextureFromUnity(void *texture, int input) { }
static void OnRenderEvent(int id) { }
void *GetRenderEventFunc(void) { return (void *)OnRenderEvent; }
