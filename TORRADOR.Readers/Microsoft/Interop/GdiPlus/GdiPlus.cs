/*
 * Managed copies of GDI+ memory layouts: the native bitmap object header, the locked-bitmap
 * descriptor and the lock-mode flags, all sequential with one-byte packing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TORRADOR.Readers.Interop;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Microsoft.Interop.GdiPlus
{
    #region Structs

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Bitmap
    {
        public IntPtr vTable;
        public IntPtr nativeImage;
        public GpStatus lastResult;
        public GpStatus loadStatus;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BitmapData
    {
        public Int32 Width;
        public Int32 Height;
        /// <summary>
        /// Stride is bytes per row and may exceed Width times bytes per pixel; row y starts at
        /// Scan0 + y * Stride.
        /// </summary>
        public Int32 Stride;
        public System.Drawing.Imaging.PixelFormat PixelFormat;
        public IntPtr Scan0;
        public IntPtr Reserved;
    }
    #   endregion

    #region Enums

    internal enum GpStatus
    {
    }

    internal enum ImageLockMode
    {
        /// <summary>
        /// Flag values combine by OR, so Read | Write is 3.
        /// </summary>
        Read = 1,
        Write = 2,
        InputBuf = 4,
    }
    #   endregion
}
