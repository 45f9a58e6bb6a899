/*
 * Static facade that forwards each call unchanged to the native GCMovieRenderingPlugin library
 * through the private Capi P/Invoke bindings, which use the cdecl convention. GCMoviePlugin calls
 * EnableRendering(true) once its services are registered and, on teardown, EnableRendering(false)
 * followed by Shutdown. Pointers and sizes cross the boundary as raw values with no checks on the
 * managed side.
 */
using System;
using System.Runtime.InteropServices;

namespace VLCTexture
{
    public static class RenderPluginApi
    {
        /**
        * 1 means use internal rendering
        * 0 means don't update any rendering
        */
        public static Int32 GetRenderPluginMode()
        {
            // The native entry point is named GetPluginMode, not GetRenderPluginMode.
            return Capi.GetPluginMode();
        }

        public static Int32 GetRenderIndex()
        {
            return Capi.GetRenderIndex();
        }

        public static void EnableRendering(Boolean enable)
        {
            Capi.EnableRendering(enable);
        }

        public static void SetTextureFromUnity(IntPtr texture, Int32 w, Int32 h)
        {
            Capi.SetTextureFromUnity(texture, w, h);
        }
        public static IntPtr GetRenderEventFunc()
        {
            return Capi.GetRenderEventFunc();
        }

        public static IntPtr SetFrameData(IntPtr frameData, Int32 dataSize)
        {
            return Capi.SetFrameData(frameData, dataSize);
        }

        /// <summary>
        /// The pointer is passed as the only argument of the native Rendering_Initialize.
        /// </summary>
        public static void Initialize(IntPtr fp)
        {
            Capi.Rendering_Initialize(fp);
        }

        public static void Shutdown()
        {
            Capi.Rendering_Shutdown();
        }

        /// <summary>
        /// Together with ClearDeviceResetted, this lets a caller read the native reset flag and
        /// then clear it.
        /// </summary>
        public static Boolean IsDeviceResetted()
        {
            return Capi.IsDeviceResetted();
        }

        public static void ClearDeviceResetted()
        {
            Capi.ClearDeviceResetted();
        }

        private static class Capi
        {
            /// <summary>
            /// Library name that the runtime loader resolves for every binding below, so renaming
            /// the native binary requires changing only this constant.
            /// </summary>
            private const String CapiName = "GCMovieRenderingPlugin";

            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 GetRenderIndex();
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 GetPluginMode();
            /// <summary>
            /// With no MarshalAs attribute, the Boolean is marshaled as a 4-byte integer, and so is
            /// the return value of IsDeviceResetted.
            /// </summary>
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void EnableRendering(Boolean enable);
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetTextureFromUnity(IntPtr texture, Int32 w, Int32 h);
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr GetRenderEventFunc();
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr SetFrameData(IntPtr frameData, Int32 dataSize);
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Rendering_Initialize(IntPtr logcb);
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Rendering_Shutdown();
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern Boolean IsDeviceResetted();
            [ DllImport(CapiName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClearDeviceResetted();
        }
    }
}
