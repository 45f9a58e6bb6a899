/* Stand-in for winmm.dll (the Windows multimedia API): waveOutSetVolume and waveOutGetVolume on a
   wave-out device. Here there is no device: the library keeps the last volume set (low word left,
   high word right channel) and returns it. */
#include <stdint.h>

static uint32_t volume = 0xFFFFFFFFu;

int waveOutSetVolume(void *hwo, uint32_t dwVolume)
{
    (void)hwo;
    volume = dwVolume;
    return 0;
}

int waveOutGetVolume(void *hwo, uint32_t *pdwVolume)
{
    (void)hwo;
    *pdwVolume = volume;
    return 0;
}
