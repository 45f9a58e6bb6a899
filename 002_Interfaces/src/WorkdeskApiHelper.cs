/*
 * Every method here ignores its arguments and only logs a "Wrong Platform" error, so callers get
 * no status report, texture transfer or heap print, and no exception is thrown.
 */
using System;
using UnityEngine;

public static class WorkdeskApiHelper
{
    public static void ReportPlayerStatus(string unityObjectName, string unityCallbackMethod, string statusMessage)
    {
        Debug.LogError("WorkdeskApiHelper - ReportPlayerStatus: Wrong Platform");
    }

    public static void SendVideoTexture(string unityObjectName, string unityCallbackMethod, string videoTexture)
    {
        Debug.LogError("WorkdeskApiHelper - SendVideoTexture: Wrong Platform");
    }

    public static void SendNativeTexturePointer(string unityObjectName, string unityCallbackmethod, IntPtr nativeTexturePtr)
    {
        Debug.LogError("WorkdeskApiHelper - SendVideoTexture: Wrong Platform");
    }

    /// <summary>
    /// The byte array, size and texture dimensions are never read, so even a null array passes
    /// without error.
    /// </summary>
    public static void SendVideoTextureByteArray(string unityObjectName, Byte[] array, int size, int textureWidth, int textureHeight)
    {
        Debug.LogError("WorkdeskApiHelper - SendVideoTextureByteArray: Wrong Platform");
    }

    public static void PrintHeapArray()
    {
        Debug.LogError("WorkdeskApiHelper - PrintHeapArray: Wrong Platform");
    }
}
