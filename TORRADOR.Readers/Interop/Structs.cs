/*
 * Declares managed mirrors of native structs for extracted text fields, UHF tag identity and
 * memory reads, and verifier results, plus the callback type for native warnings. Each struct is
 * sequential with one-byte packing, so field order, types and every fixed array or string size fix
 * the byte offsets and must match the native definitions exactly.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using ModulesReader = TORRADOR.Readers.Modules;
using System.Drawing.Imaging;
using System.Security.Principal;

namespace TORRADOR.Readers.Interop
{
    #region Structs

    // ALL THE STRUCTS WITH MARSHASLING AS ByValArray are using a fixed size!
    // Never change default sizes of the array if you do not know what you are doing

    //==================================================================================
    // TO_TEXT RELATED
    //==================================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TextDataExtracted
    {
        /// <summary>
        /// ByValArray always marshals exactly MAX_FIELD_LIST entries inline, and fieldListCount
        /// follows the whole array, so its offset depends on that constant.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.MAX_FIELD_LIST)]
        public ExtractedFieldEntry[] fieldList;
        public int fieldListCount;
    }

    //==================================================================================
    // UHF RELATED
    //==================================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UHFTagIDData
    {
        /// <summary>
        /// A fixed 8-byte buffer followed by its size; the size field does not change how many
        /// bytes are copied.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] puRawDataBuffer;
        public uint puRawDataBufferSize;
        public UInt16 puManufacturerID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] puSerialNumber;
        public UInt16 puMaskDesignerID;
        public UInt16 puModelNumber;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UHFTagMemoryData
    {
        /// <summary>
        /// Both buffers are 100 bytes inline with a length after each: puUIDLen sits at offset 100,
        /// puDataBuffer at 104, puDataBufferLen at 204 and puMemoryBank at 208.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public byte[] puUID;
        public uint puUIDLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public byte[] puDataBuffer;
        public uint puDataBufferLen;
        public ModulesReader.UHF.MemoryBank puMemoryBank;
        public uint puBankOffset;
    }

    //==================================================================================
    // WARNING
    //==================================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct VerifierResult
    {
        /// <summary>
        /// With the struct's default ANSI charset, each 120-byte ByValTStr holds up to 119
        /// characters plus the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puSpecificVariantName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puVerifierName;
        public float puMininumConfidence;
        public float puCalculatedConfidence;
        public uint puWeight;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puVerifierType;
    }

    /// <summary>
    /// Native code calls this with a code and an ANSI message copied into a managed string for the
    /// call; the delegate must stay reachable while registered.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WarningDelegate(WarningCode aErrorCode, [MarshalAs(UnmanagedType.LPStr)] string aWarningMsg);

    #endregion
}
