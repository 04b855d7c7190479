/*
 * Declares a byte-packed struct of two pointers and two GDI+ status values, in a fixed memory
 * order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using GdiPlus = Microsoft.Interop.GdiPlus;

namespace TORRADOR.Readers.Modules
{
    #region Structs

    /// <summary>
    /// Pack = 1 leaves no padding, so reordering, adding or resizing a field moves every later
    /// field's offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BitmapUnmanaged
    {
        public IntPtr vTable;
        public IntPtr nativeImage;
        public GdiPlus.GpStatus lastResult;
        public GdiPlus.GpStatus loadStatus;
    }

    #   endregion
}
