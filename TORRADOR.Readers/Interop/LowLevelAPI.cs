/*
 * Declares the native entry points for general enum counts, magnetic-swipe reading and control,
 * and UHF tag reading. Every import uses the C calling convention and ANSI strings, and most
 * return an ErrorCode from the native side. The swipe path opens with SwipeInitialise, which
 * registers its data and event callbacks, and closes with SwipeShutdown. The UHF path is bracketed
 * by UHFInitialise and UHFShutdown, and each UHF read takes a blocking flag, callbacks, a user
 * parameter, a sequence number and an event pointer.
 */
using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Modules;

namespace TORRADOR.Readers.Interop
{
    class LowLevelAPI
    {

        #region General

        /// <summary>
        /// Returns how many error codes the native library defines; Marshaller.CheckEnumCount
        /// compares such a count with the number the managed enum expects, so the two sides can be
        /// checked for agreement before codes are interpreted.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_GetErrorCodeCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        int GetErrorCodeCount () ;


        /// <summary>
        /// Same as GetErrorCodeCount, but for event codes.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_GetEventCodeCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        int GetEventCodeCount () ;

        #endregion

        #region Swipe

        /// <summary>
        /// The settings struct goes by reference, so native code reads the caller's copy through a
        /// pointer. Both callbacks become native function pointers that stay valid only while the
        /// delegates are reachable, so the caller must hold references to them for as long as
        /// native code may call them; aParam is passed through as a raw pointer.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeInitialise ( ref Swipe.SwipeSettings aSwipeSettings,
                                    MulticastDelegate aDataCallback,
                                    MulticastDelegate aEventCallback,
                                    IntPtr aParam ) ;


        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeShutdown () ;


        /// <summary>
        /// The native function returns a one-byte boolean, so the return is marshalled as I1; the
        /// default bool marshalling reads four bytes and could turn stray upper bytes into true.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsSwipeInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        [ return: MarshalAs(UnmanagedType.I1) ]
        internal extern static
        bool IsSwipeInitialised () ;


        /// <summary>
        /// Passes replacement settings by reference, in the same layout that SwipeInitialise takes.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeUpdateSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeUpdateSettings ( ref Swipe.SwipeSettings aNewSettings ) ;


        /// <summary>
        /// The RTE calls take the device as an enum value, marshalled with the size of that enum's
        /// underlying type.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_EnableDevice", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeRTE_EnableDevice ( Swipe.RTEProtocolDevice aDevice ) ;


        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_DisableDevice", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeRTE_DisableDevice ( Swipe.RTEProtocolDevice aDevice ) ;


        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_Inquire", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeRTE_Inquire ( Swipe.RTEProtocolDevice aDevice,
                                     Swipe.RTEProtocolTrackValue aTracks ) ;


        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_OperateLED", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeRTE_OperateLED ( Swipe.RTEProtocolDevice aDevice,
                                        Swipe.RTEProtocolLEDStatus aStatus,
                                        Swipe.RTEProtocolLEDOperation aOperation ) ;


        /// <summary>
        /// Unlike the other RTE calls this takes no device argument, and aTime is passed as an
        /// unsigned 32-bit value.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_OperateBuzzer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeRTE_OperateBuzzer ( Swipe.RTEProtocolBuzzerTone aTone,
                                           UInt32 aTime ) ;


        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_ResetDevice", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode SwipeRTE_ResetDevice ( Swipe.RTEProtocolDevice aDevice ) ;

        #endregion

        #region UHF

        /// <summary>
        /// Starts the UHF side with settings passed by reference; unlike SwipeInitialise it
        /// registers no callbacks, because each UHF read below supplies its own.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode UHFInitialise ( ref UHFSettings aUHFSettings ) ;


        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode UHFShutdown () ;


        /// <summary>
        /// Marshalled as I1 for the same reason as IsSwipeInitialised.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFIsInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        [ return: MarshalAs(UnmanagedType.I1) ]
        internal extern static
        bool UHFIsInitialised () ;


        /// <summary>
        /// aBlocking is sent as a single byte to match the native boolean. The callbacks are
        /// marshalled for this call only, so a non-blocking caller must keep them reachable until
        /// the native side has finished with them; aParam and aEvent go through as raw pointers.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetEPC", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode UHFGetEPC ( [MarshalAs(UnmanagedType.I1)] System.Boolean aBlocking,
                              MulticastDelegate aDataCallback,
                              IntPtr aParam,
                              int aSequenceNumber,
                              IntPtr aEvent,
                              MulticastDelegate aEventCallback ) ;


        /// <summary>
        /// Adds a UID buffer as a raw pointer with its size in bytes; the caller owns that memory
        /// and must keep it valid while the native call may use it.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetTagID", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode UHFGetTagID ( [MarshalAs(UnmanagedType.I1)] System.Boolean aBlocking,
                                MulticastDelegate aDataCallback,
                                IntPtr aParam,
                                int aSequenceNumber,
                                IntPtr aEvent,
                                MulticastDelegate aEventCallback,
                                IntPtr aUID,
                                uint aSizeOfUID ) ;


        /// <summary>
        /// The bank, offset and byte count go by value ahead of the same callback block as the
        /// other UHF reads, with the UID pointer and size last.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetMemoryBankData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode UHFGetMemoryBankData ( [MarshalAs(UnmanagedType.I1)] System.Boolean aBlocking,
                                         UHF.MemoryBank aMemoryBank,
                                         uint aOffset,
                                         uint aByteCount,
                                         MulticastDelegate aDataCallback,
                                         IntPtr aParam,
                                         int aSequenceNumber,
                                         IntPtr aEvent,
                                         MulticastDelegate aEventCallback,
                                         IntPtr aUID,
                                         uint aSizeOfUID ) ;


        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetTagsInField", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode UHFGetTagsInField ( [MarshalAs(UnmanagedType.I1)] System.Boolean aBlocking,
                                      MulticastDelegate aDataCallback,
                                      IntPtr aParam,
                                      int aSequenceNumber,
                                      IntPtr aEvent,
                                      MulticastDelegate aEventCallback ) ;


        /// <summary>
        /// Here the UID pointer and size come before the callback block, the reverse of UHFGetTagID
        /// and UHFGetMemoryBankData, so arguments must follow this order.
        /// </summary>
        [ DllImport ("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetMemoryFromMap", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static
        ErrorCode UHFGetMemoryFromMap ( [MarshalAs(UnmanagedType.I1)] System.Boolean aBlocking,
                                        IntPtr aUID,
                                        uint aSizeOfUID,
                                        MulticastDelegate aDataCallback,
                                        IntPtr aParam,
                                        int aSequenceNumber,
                                        IntPtr aEvent,
                                        MulticastDelegate aEventCallback ) ;

        #endregion
    }
}
