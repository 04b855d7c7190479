/*
 * Exposes the native AAMVA parser. Initialise and Shutdown are direct cdecl P/Invoke entries into
 * ParserDll with ANSI strings. ParseAAMVA allocates an unmanaged buffer the size of AAMVAData,
 * lets the native parser fill it, and converts it with Marshaller before freeing it.
 */
using System;
using System.Runtime.InteropServices;

using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Interop;

namespace TORRADOR.Readers.Modules
{
    /// <summary>
    /// Module for parsing data
    /// </summary>
    public class Parser
    {
        #region Enums

        /// <summary>
        /// AAMVA data source definitions
        /// </summary>
        public enum AAMVADataSource
        {
            /// <summary>
            /// Barcode
            /// </summary>
            AAMVA_DS_Barcode,
            /// <summary>
            /// Magnetic stripe
            /// </summary>
            AAMVA_DS_MagStripe
        }
        #endregion

        #region Methods

        /// <summary>
        /// Intialises the parser
        /// </summary>
        /// <param name="aConfigDir">The directory containing the parser's configuration files.</param>
        /// <param name="aSettings">The settings for module to be used.</param>
        [DllImport("ParserDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Parser_Initialise")]
        public static extern ErrorCode Initialise(string aConfigDir, ref ParserSettings aSettings);

        /// <summary>
        /// Shutsdown the parser
        /// </summary>
        [DllImport("ParserDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Parser_Shutdown")]
        public static extern ErrorCode Shutdown();

        /// <summary>
        /// Parses AAMVA data
        /// </summary>
        /// <param name="aDataStr">string to be parsed.</param>
        /// <param name="aDataSource">The source from which this data was derived.</param>
        /// <param name="aAAMVAData"> the parsed information.</param>
        public static ErrorCode ParseAAMVA(string aDataStr, AAMVADataSource aDataSource, out AAMVAData aAAMVAData)
        {
            // Allocate memory for unmanaged call
            IntPtr pAAMVAData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(AAMVAData)));
            // aDataStr.Length counts UTF-16 characters while the string travels as an ANSI LPStr,
            // so for ASCII input such as "ABC" both are 3.
            ErrorCode err = _ParseAAMVA(aDataStr, aDataStr.Length, pAAMVAData, aDataSource);
            // The out value is always assigned; on failure it stays a default AAMVAData.
            aAAMVAData = new AAMVAData();
            if (err == ErrorCode.ERROR_NONE)
            {
                // The conversion reads the unmanaged block before it is freed below.
                aAAMVAData = Marshaller.PtrToAAMVAData(pAAMVAData, 0);
            }
            // The buffer is freed on both the success and failure paths.
            Marshal.FreeHGlobal(pAAMVAData);
            return err;
        }

        /// <summary>
        /// Internal Parse AAMVA function
        /// </summary>
        [DllImport("ParserDll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Parser_ParseAAMVA")]
        internal static extern ErrorCode _ParseAAMVA([MarshalAs(UnmanagedType.LPStr)] string aDataStr, int aDataLength, IntPtr aAAMVAData, AAMVADataSource aDataSource);
        #endregion
    }
}
