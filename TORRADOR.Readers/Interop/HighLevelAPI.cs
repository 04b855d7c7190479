/*
 * Declares P/Invoke entry points into the native TORRADORReaderHighLevelAPI library, each mapped
 * through EntryPoint to a TORRADORReader_ export and called with Cdecl and ANSI string settings.
 * Most calls return an ErrorCode from the native side; three return plain int counts, two return a
 * bool and one returns a ReaderState. Delegates are handed to native code through Initialise,
 * InitialiseRF, InitialiseSkipPlugin and the Set...Callback calls. Text crosses the boundary in
 * three ways: as an IntPtr the caller prepares, as a StringBuilder buffer the native side fills,
 * or as a plain string in one call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;

namespace TORRADOR.Readers.Interop
{
    /// <summary>
    /// Internal class holding only static extern declarations. Each call goes straight to native
    /// code with no managed checks in between, so argument validation and buffer sizing fall to the
    /// caller.
    /// </summary>
    class HighLevelAPI
    {

        #region internal static extern ErrorCode 

        /// <summary>
        /// Each MulticastDelegate is marshalled to a native function pointer. The marshaller does
        /// not keep the delegate alive, so the caller must hold a reference for as long as native
        /// code may invoke it, or the garbage collector can reclaim it. The I1 attributes pass each
        /// flag as one byte instead of the default four-byte BOOL, and aParam is passed through as
        /// a raw pointer.
        /// </summary>
        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_Initialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        internal extern static 
        ErrorCode Initialise ( MulticastDelegate aDataCallback,
                               MulticastDelegate aEventCallback, 
                               MulticastDelegate aErrorCallback,
                               MulticastDelegate aCertificateCallback,
                               [MarshalAs(UnmanagedType.I1)] System.Boolean aProcessMessages, 
                               [MarshalAs(UnmanagedType.I1)] System.Boolean aProcessInputMessages, 
                               IntPtr aParam ) ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_Shutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
        ErrorCode Shutdown () ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_Reset", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode Reset () ;


        /// <summary>
        /// The I1 return attribute reads a single byte as the result; without it the marshaller
        /// would read a four-byte BOOL.
        /// </summary>
        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_IsInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        [ return: MarshalAs(UnmanagedType.I1) ]
		internal extern static
        bool IsInitialised () ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetState", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ReaderState GetState () ;


        /// <summary>
        /// aForceRedetect goes across as a one-byte flag, while the ReaderState enum is passed as
        /// its underlying integral value.
        /// </summary>
        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SetState", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode SetState ( ReaderState aNewState, 
                             [MarshalAs(UnmanagedType.I1)] System.Boolean aForceRedetect ) ;


        /// <summary>
        /// These three count functions return a plain int rather than an ErrorCode, so they give no
        /// error status of their own.
        /// </summary>
        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetErrorCodeCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		int GetErrorCodeCount () ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetEventCodeCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		int GetEventCodeCount () ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetDataTypeCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		int GetDataTypeCount () ;

        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_ForceRead", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode ForceRead () ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SetSignRequestCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
        ErrorCode SetSignRequestCallback ( MulticastDelegate aSignRequestCallback ) ;


        /// <summary>
        /// Unlike the other callback setters, this one takes the typed RFPasswordDelegate, so the
        /// native signature comes from that delegate type. The same keep-alive rule as for
        /// Initialise applies.
        /// </summary>
        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SetRFPasswordCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode SetRFPasswordCallback ( RFPasswordDelegate aCallback ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SetWarningCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
        ErrorCode SetWarningCallback ( MulticastDelegate aWarningCallback ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_IsDocumentOnWindow", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        [ return: MarshalAs(UnmanagedType.I1) ]
		internal extern static
		bool IsDocumentOnWindow () ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_WaitForDocumentOnWindow", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode WaitForDocumentOnWindow ( int aTimeout );


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_ReadDocument", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode ReadDocument () ;


		/// <summary>
		/// The marshaller passes aDataPtr as a raw address and neither allocates nor frees memory
		/// for it. aDataLen is by reference, so native code can read the size supplied and write
		/// one back. aIndex selects one item of aDataType; GetDataCount takes the same DataType and
		/// fills aItemCount by reference.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetData ( DataType aDataType, 
                            IntPtr aDataPtr,
                            ref int aDataLen,
                            int aIndex ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetDataCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetDataCount ( DataType aDataType, ref int aItemCount );


		/// <summary>
		/// aDataPtr is by reference, so native code can write an address into it. CharSet does not
		/// convert IntPtr arguments such as aPluginName, so for this and the other IntPtr text
		/// parameters the caller must marshal the text itself, for example with
		/// Marshal.StringToHGlobalAnsi, and free it afterwards.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetPluginData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetPluginData ( IntPtr aPluginName,
                                  int aFeatureNum,
                                  int aPartNum, 
                                  ref IntPtr aDataPtr ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_ClearData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static 
		ErrorCode ClearData () ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_InitialiseSkipPlugin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
        ErrorCode InitialiseSkipPlugin ( MulticastDelegate aSkipPluginCallback );


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_RFAbort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode RFAbort () ;


		/// <summary>
		/// The ReaderSettings struct is passed by reference so native code can fill the caller's
		/// copy. aSize is by reference as well, so the native side can read and update it.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetSettings ( ref ReaderSettings aSettings,
                                ref int aSize ) ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_UpdateSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
        ErrorCode UpdateSettings ( ref ReaderSettings aNewSettings ) ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SaveSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode SaveSettings () ;


        /// <summary>
        /// Takes the settings struct by reference and the file path as a raw pointer, so the path
        /// text must be marshalled by the caller.
        /// </summary>
        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_WriteTextfileSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode WriteTextfileSettings ( ref ReaderSettings aSettings,
                                         IntPtr aPathFileName ) ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_EnablePlugin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
        ErrorCode EnablePlugin ( IntPtr aPluginName, 
                                 [MarshalAs(UnmanagedType.I1)] System.Boolean aEnabled ) ;


        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_IsPluginEnabled", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode IsPluginEnabled ( IntPtr aPluginName, 
                                    [MarshalAs(UnmanagedType.I1)]
                                    ref System.Boolean aEnabled ) ;


        /// <summary>
        /// With LPStr, native code receives a buffer sized from the StringBuilder's Capacity, and
        /// the text is copied back after the call. The capacity must therefore cover whatever
        /// native code writes, and aPluginNameLen is by reference so it can be updated.
        /// </summary>
        [ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetPluginName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetPluginName ( [MarshalAs(UnmanagedType.LPStr)]
                                   StringBuilder aPluginName, 
                                   ref int aPluginNameLen, 
                                   int aPluginIndex ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SetPluginOrder", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode SetPluginOrder ( IntPtr aPluginName, int aOrder ) ;


		/// <summary>
		/// Here the buffer length is passed by value in aSerialNumbersLen and only the scanner
		/// count comes back by reference. In GetConnectedRfReaders the length is by reference too.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetConnectedScanners", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetConnectedScanners ( [MarshalAs(UnmanagedType.LPStr)]
                                         StringBuilder aSerialNumbers,	
                                         int aSerialNumbersLen,
                                         ref int aNumScanners ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SelectScanner", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode SelectScanner ( IntPtr aSerialNumber ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_EnableLogging", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode EnableLogging ( [MarshalAs(UnmanagedType.I1)] System.Boolean aEnabled, 
                                  int aLogLevel,
                                  int aLogMask, 
                                  IntPtr aFileName ) ;


		/// <summary>
		/// aErrorCode is by reference, so a code can come back through it as well as through the
		/// returned ErrorCode. The text goes into the StringBuilder, with aStrLen by reference.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetLastError", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
        ErrorCode GetLastError ( ref ErrorCode aErrorCode,
                                 [ MarshalAs( UnmanagedType.LPStr ) ] StringBuilder aErrorString, 
                                 ref int aStrLen ) ;


		/// <summary>
		/// Both text arguments are raw pointers that the caller marshals and frees itself.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_LogMessage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode LogMessage ( int aLevel, int aMask, IntPtr aLocation, IntPtr aMessage ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetErrorMessage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetErrorMessage ( ErrorCode aErrorCode,
                                    [MarshalAs(UnmanagedType.LPStr)] StringBuilder aErrorString, 
                                    ref int aStrLen ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetDocumentPosition", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetDocumentPosition ( ref Box aDocPosition ) ;


		/// <summary>
		/// The three trailing Boolean parameters have no MarshalAs attribute, so each uses the
		/// default four-byte BOOL rather than the one-byte form in Initialise and SetState. The
		/// same holds for aSendDataFlag and aAssumeControl below.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_CaptureImage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode CaptureImage ( DataType alight,
                                 ImageFormats aImageFormat,
                                 int aCompression,
	                             System.Boolean aCropWithExistingLocate,
                                 System.Boolean aRaw,
                                 System.Boolean aAntiGlare ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_LoadAndProcessFromScanDirectory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static 
		ErrorCode LoadAndProcessFromScanDirectory ( IntPtr aDirectoryPath, 
                                                    System.Boolean aSendDataFlag ) ;


		/// <summary>
		/// Both settings structs go by reference, so native code receives their addresses.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SignalEventEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static 
		ErrorCode SignalEventEx ( System.Boolean aAssumeControl,
                                  ref SoundSettings aSoundSettings,
                                  ref LedSettings aLedSettings,
			                      Signal aEvent ) ;


		/// <summary>
		/// All six int arguments are by reference, so native code can write a value into each.
		/// ScanForBarcodeAbort below takes no arguments.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_ScanForBarcode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode ScanForBarcode ( ref BarcodeScanSettings aScanSettings,
                                   ref int aQRCode, ref int aDataMatrix, 
                                   ref int aPDF417, ref int aAztec,
                                   ref int aOneD, ref int aBarcodesFound ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_ScanForBarcodeAbort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode ScanForBarcodeAbort () ;


		/// <summary>
		/// The marshaller converts this string to a null-terminated ANSI copy for the duration of
		/// the call, and aRequestLen travels alongside it as a separate int.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SetCustomMobileDriversLicenseRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode SetCustomMobileDriversLicenseRequest ( 
            [MarshalAs(UnmanagedType.LPStr)] string aRequest, int aRequestLen ) ;


		/// <summary>
		/// Same parameter list and marshalling as Initialise, including the one-byte flags and the
		/// need to keep each delegate referenced while native code may call it.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_InitialiseRf", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode InitialiseRF ( MulticastDelegate aDataCallback,
                                 MulticastDelegate aEventCallback, 
                                 MulticastDelegate aErrorCallback,
                                 MulticastDelegate aCertificateCallback,
                                 [MarshalAs(UnmanagedType.I1)] System.Boolean aProcessMessages, 
                                 [MarshalAs(UnmanagedType.I1)] System.Boolean aProcessInputMessages, 
                                 IntPtr aParam ) ;


		/// <summary>
		/// Both the buffer length and the name count are by reference, so native code can update
		/// either when it fills the StringBuilder.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetConnectedRfReaders", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetConnectedRfReaders ( [MarshalAs(UnmanagedType.LPStr)] StringBuilder aReaderNames,
                                          ref int aReaderNamesLen,
                                          ref int aNumRfReaderNames ) ;


		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_SelectRfReader", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode SelectRfReader ( IntPtr aPcscName ) ;


		/// <summary>
		/// Follows the same StringBuilder-plus-length-by-reference pattern as GetLastError and
		/// GetPluginName.
		/// </summary>
		[ DllImport ("TORRADORReaderHighLevelAPI", EntryPoint = "TORRADORReader_GetLicenseFeatures", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
		internal extern static
		ErrorCode GetLicenseFeatures ( [MarshalAs(UnmanagedType.LPStr)] StringBuilder aFeatureInfo,
                       			       ref int aFeatureInfoLen ) ;

        #endregion
    }
}
