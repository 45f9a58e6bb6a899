/*
 * Static wrapper over the winmm waveOut volume calls for the default device (IntPtr.Zero). It
 * remembers the last volume set so that unmuting can restore it.
 */
using System;
using System.Runtime.InteropServices;

internal class WinVolumeControl
{
    private static bool _mute;
    /// <summary>
    /// Zero until SetVolume runs, so unmuting before any SetVolume sets the volume to 0.
    /// </summary>
    private static uint _currentVolume = 0;

    [DllImport("winmm.dll")]
    public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

    [DllImport("winmm.dll")]
    public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

    public static void SetMute(bool mute)
    {
        _mute = mute;
        if (mute)
        {
            UnityEngine.Debug.Log("mute");
            waveOutSetVolume(IntPtr.Zero, 0);
        }
        else
        {
            UnityEngine.Debug.Log("unmute: " + _currentVolume);
            waveOutSetVolume(IntPtr.Zero, _currentVolume);
        }
    }

    public static bool GetMute()
    {
        return _mute;
    }

    public static void SetVolume(int newValue)
    {
        int calcNewValue = 655 * newValue;
        // Copies the scaled value into both 16-bit halves, one per channel. For example, 50 gives
        // 32750 in each half.
        var dwVolume = (uint)((calcNewValue & 0x0000ffff) | (calcNewValue << 16));
        waveOutSetVolume(IntPtr.Zero, dwVolume);
        _currentVolume = dwVolume;
        _mute = false;
    }

    public static int GetVolume()
    {
        uint currentVolume = 0;
        waveOutGetVolume(IntPtr.Zero, out currentVolume);
        // Keeps only the high half and divides by 655, reversing SetVolume's scaling.
        currentVolume >>= 16;
        currentVolume /= 655;
        return (int)currentVolume;
    }
}
