/*
 * Declares the cdecl P/Invoke entry that registers three authentication callbacks (two for images,
 * one for results) with the high-level native reader API.
 */
using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;

namespace TORRADOR.Readers.Interop
{
    /// <summary>
    /// Internal by default, so only this assembly can call it.
    /// </summary>
    class AuthenticationInterop
    {
        /// <summary>
        /// High level interface for setting Security and Authentication specific. callbacks (for images) that are called during and after Auth operation - CARD-153(hash code changes comparing to low level 
        /// API is only for calculation issue)
        /// </summary>
        [DllImport("TORRADORReaderHighLevelAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "TORRADORReader_SetAuthenticationCallbacks")]
        internal static extern ErrorCode SetAuthenticationCallbacks(MulticastDelegate aImageCallback, MulticastDelegate aResultCallback, MulticastDelegate aImageCallbackEx);
    }
}
