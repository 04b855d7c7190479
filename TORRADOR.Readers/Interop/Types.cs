using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;

namespace TORRADOR.Readers.Interop
{
    #region Enums

    /// <summary>
    /// Warning codes of the native reader
    /// </summary>
    internal enum WarningCode
    {
    }
    #endregion

    #region Structs

    /// <summary>
    /// One extracted text field: its name and value
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ExtractedFieldEntry
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.FIELD_NAME_MAX_LENGTH)]
        public string fieldName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.FIELD_VALUE_MAX_LENGTH)]
        public string fieldValue;
    }
    #endregion

    #region Delegates

    /// <summary>
    /// Event callback called by native code with its user parameter
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void EventDelegate(IntPtr aParam, EventCode aEventType);
    #endregion
}
