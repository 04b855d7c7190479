/*
 * The reader's shared types that the modules and interop declarations use: the error codes and
 * data formats the native libraries return, the low-level callbacks, and the settings and data
 * structs that cross to native code byte-packed.
 */
using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.Interop;

namespace TORRADOR.Readers.FullPage
{
    #region Enums

    /// <summary>
    /// Error codes returned by the reader's native libraries
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// No error
        /// </summary>
        ERROR_NONE = 0,
        /// <summary>
        /// The module was called before it was initialised
        /// </summary>
        ERROR_NOT_INITIALISED,
        /// <summary>
        /// An argument is missing or out of range
        /// </summary>
        ERROR_INVALID_PARAMETER,
        /// <summary>
        /// The data is not in a format the module reads
        /// </summary>
        ERROR_INVALID_DATA,
        /// <summary>
        /// The connected device does not support the command
        /// </summary>
        ERROR_UNSUPPORTED_DEVICE,
        /// <summary>
        /// A managed enum does not match the native library's table
        /// </summary>
        ERROR_MISMATCH_IN_AN_ENUM
    }

    /// <summary>
    /// Format of the data passed to a data callback
    /// </summary>
    public enum DataFormat
    {
        /// <summary>
        /// ANSI text
        /// </summary>
        DF_STRING = 0,
        /// <summary>
        /// Raw bytes
        /// </summary>
        DF_BINARY,
        /// <summary>
        /// A struct whose layout depends on the data item
        /// </summary>
        DF_STRUCT
    }

    /// <summary>
    /// Reader state
    /// </summary>
    public enum ReaderState
    {
    }

    /// <summary>
    /// Data item type
    /// </summary>
    public enum DataType
    {
    }

    /// <summary>
    /// Debarrel algorithm
    /// </summary>
    public enum DEBARREL_ALGORITHM
    {
    }

    /// <summary>
    /// Signal
    /// </summary>
    public enum Signal
    {
    }
    #endregion

    #region Delegates

    /// <summary>
    /// RF password callback
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void RFPasswordDelegate();

    /// <summary>
    /// Callbacks of the low-level modules, called by native code
    /// </summary>
    public class LowLevel
    {
        /// <summary>
        /// Data available callback
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DataDelegate(IntPtr aParam, int aSequenceNum, DataFormat aDataType, int aDataLen, IntPtr aDataPtr);

        /// <summary>
        /// Event callback
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EventDelegate(IntPtr aParam, EventCode aEventType);
    }
    #endregion

    #region Structs

    /// <summary>
    /// Parser settings
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ParserSettings
    {
    }

    /// <summary>
    /// UHF settings
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UHFSettings
    {
    }

    /// <summary>
    /// Reader settings
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ReaderSettings
    {
    }

    /// <summary>
    /// Box
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Box
    {
    }

    /// <summary>
    /// Box array
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BoxArray
    {
    }

    /// <summary>
    /// Date
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Date
    {
    }

    /// <summary>
    /// Brightness settings
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BrightnessSettings
    {
    }

    /// <summary>
    /// Codeline context
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CodelineContext
    {
    }

    /// <summary>
    /// Sound settings
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SoundSettings
    {
    }

    /// <summary>
    /// Barcode scan settings
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BarcodeScanSettings
    {
    }

    /// <summary>
    /// Codeline read by a swipe reader
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CodelineData
    {
        /// <summary>
        /// The codeline's text
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_CODELINE_LENGTH)]
        public string Data;
    }

    /// <summary>
    /// One AAMVA data element
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AAMVADataElement
    {
        /// <summary>
        /// Element ID, for example "DCS"
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.AAMVA_DATA_ID_LENGTH)]
        public string ID;
        /// <summary>
        /// Element value
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_DATA_FIELD_LENGTH)]
        public string Value;
    }

    /// <summary>
    /// AAMVA data parsed from a barcode or a magnetic stripe
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AAMVAData
    {
        /// <summary>
        /// File type, "ANSI "
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.AAMVA_FILE_TYPE_LENGTH)]
        public string FileType;
        /// <summary>
        /// Issuer identification number
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.AAMVA_IIN_LENGTH)]
        public string IIN;
        /// <summary>
        /// AAMVA version number
        /// </summary>
        public int AAMVAVersion;
        /// <summary>
        /// Jurisdiction version number
        /// </summary>
        public int JurisdictionVersion;
        /// <summary>
        /// Number of subfile entries
        /// </summary>
        public int NumberOfEntries;
        /// <summary>
        /// Sex spelled out: "Male", "Female" or "Unknown"
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.AAMVA_SEX_FIELD_LENGTH)]
        public string Sex;
        /// <summary>
        /// Number of data elements used
        /// </summary>
        public int DataElementCount;
        /// <summary>
        /// Data elements
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.AAMVA_MAX_DATA_ELEMENTS)]
        public AAMVADataElement[] DataElements;
    }
    #endregion
}
