/*
 * Converts the data the native libraries hand over as pointers into managed objects: each struct
 * item into its managed struct, text into a string and raw bytes into a byte array.
 */
using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Modules;

namespace TORRADOR.Readers.Interop
{
    /// <summary>
    /// Native to managed conversions
    /// </summary>
    internal static class Marshaller
    {
        #region Methods

        /// <summary>
        /// Converts a native data item of a format other than DF_STRUCT.
        /// </summary>
        /// <param name="aDataType">Format of the data.</param>
        /// <param name="aDataLen">Length of the data in bytes.</param>
        /// <param name="aDataPtr">The data.</param>
        /// <returns>A string for text, a byte array for raw bytes, else null.</returns>
        internal static object PtrToManagedObject(DataFormat aDataType, int aDataLen, IntPtr aDataPtr)
        {
            if (aDataPtr == IntPtr.Zero)
            {
                return null;
            }
            switch (aDataType)
            {
                case DataFormat.DF_STRING:
                    return Marshal.PtrToStringAnsi(aDataPtr, aDataLen).TrimEnd('\0');
                case DataFormat.DF_BINARY:
                    byte[] data = new byte[aDataLen];
                    Marshal.Copy(aDataPtr, data, 0, aDataLen);
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Tells whether a native enum table has the count the managed enum expects.
        /// </summary>
        /// <param name="aNative">Count reported by the native library.</param>
        /// <param name="aExpected">Count the managed side expects.</param>
        /// <param name="aName">Name of the enum.</param>
        internal static bool CheckEnumCount(int aNative, int aExpected, string aName)
        {
            return aNative == aExpected;
        }

        internal static AAMVAData PtrToAAMVAData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<AAMVAData>(aDataPtr);
        }

        internal static CodelineData PtrToCodelineData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<CodelineData>(aDataPtr);
        }

        internal static Swipe.MsrData PtrToMsrData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.MsrData>(aDataPtr);
        }

        internal static Swipe.AtbData PtrToAtbData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.AtbData>(aDataPtr);
        }

        internal static Swipe.RTEQAData PtrToRTEQAData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.RTEQAData>(aDataPtr);
        }

        internal static Swipe.RTESwipeData PtrToRTESwipeData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.RTESwipeData>(aDataPtr);
        }

        internal static Swipe.MuseSwipeData PtrToMuseSwipeData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.MuseSwipeData>(aDataPtr);
        }

        internal static Swipe.CuteSwipeData PtrToCuteSwipeData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.CuteSwipeData>(aDataPtr);
        }

        internal static Swipe.MagtekMsrSwipeData PtrToMagtekMsrSwipeData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.MagtekMsrSwipeData>(aDataPtr);
        }

        internal static Swipe.TecsSwipeData PtrToTecsSwipeData(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.TecsSwipeData>(aDataPtr);
        }

        internal static Swipe.SwipeBarcodePDF417Data PtrToSwipeBarcodePDF417Data(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.SwipeBarcodePDF417Data>(aDataPtr);
        }

        internal static Swipe.SwipeBarcodeCode128Data PtrToSwipeBarcodeCode128Data(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.SwipeBarcodeCode128Data>(aDataPtr);
        }

        internal static Swipe.SwipeBarcodeCode39Data PtrToSwipeBarcodeCode39Data(IntPtr aDataPtr, int aDataLen)
        {
            return PtrToStruct<Swipe.SwipeBarcodeCode39Data>(aDataPtr);
        }

        /// <summary>
        /// Reads the struct at the pointer.
        /// </summary>
        private static T PtrToStruct<T>(IntPtr aDataPtr)
        {
            return (T)Marshal.PtrToStructure(aDataPtr, typeof(T));
        }
        #endregion
    }
}
