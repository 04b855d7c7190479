/*
 * Bridges the native swipe-reader driver and managed callers. It defines enums and byte-packed
 * sequential structs that mirror the native settings and swipe records, and forwards
 * initialisation, settings changes and RTE device commands to LowLevelAPI. Initialise must run
 * first: it stores the caller's data and event handlers in static fields and registers two static
 * bridging delegates with the native layer. When a swipe arrives, MarshalledDataCallback picks a
 * converter from the data format and the sequence number, read as a SwipeItem, and passes the
 * managed result to the stored handler. Shutdown clears the handlers before the native shutdown,
 * and all of this state is shared by the whole application domain.
 */
using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Interop;

namespace TORRADOR.Readers.Modules
{
    /// <summary>
    /// Swipe and Swipe RTE module
    /// </summary>
    public class Swipe
    {
        #region Enums

        /// <summary>
        /// Swipe item definitions
        /// </summary>
        public enum SwipeItem
        {
            /// <summary>
            /// Complete Swipe data
            /// </summary>
            WHOLE_DATA = 0,
            /// <summary>
            /// Combined Swipe sub-item data
            /// </summary>
            MESSAGE_CONTENT,
            /// <summary>
            /// Codeline with protocol attributes (if present)
            /// </summary>
            OCR_CODELINE,
            /// <summary>
            /// MSR data with protocol attributes (if present)
            /// </summary>
            MSR_DATA,
            /// <summary>
            /// PDF417 barcode data
            /// </summary>
            SWIPE_BARCODE_PDF417,
            /// <summary>
            /// Code 128 barcode data
            /// </summary>
            SWIPE_BARCODE_1D_128,
            /// <summary>
            /// Code 39 barcode data
            /// </summary>
            SWIPE_BARCODE_1D_3_OF_9,
            /// <summary>
            /// Atb Swipe Data
            /// </summary>
            ATB_DATA,
            /// <summary>
            /// Rte Qa Swipe Data
            /// </summary>
            RTE_QA_DATA,
            /// <summary>
            /// Rte Swipe Data
            /// </summary>
            RTE_DATA,
            /// <summary>
            /// Muse Swipe Data
            /// </summary>
            MUSE_DATA,
            /// <summary>
            /// Cute Swipe Data
            /// </summary>
            CUTE_DATA,
            /// <summary>
            /// Magtek MSR Swipe Data
            /// </summary>
            MAGMSR_DATA,
            /// <summary>
            /// Tecs Swipe Data
            /// </summary>
            TECS_DATA,
            /// <summary>
            /// AAMVA Data
            /// </summary>
            SWIPE_AAMVA_DATA,
            /// <summary>
            /// Sentinel
            /// </summary>
            NUM_SWIPE_ITEMS
        }

        //PROTOCOL TYPES
        /// <summary>
        /// RTE Protocol enumeration
        /// </summary>
        public enum RTEProtocolDevice
        {
            /// <summary>
            /// Device
            /// </summary>
            DEVICE = '0',
            /// <summary>
            /// Atb
            /// </summary>
            ATB = 'A',
            /// <summary>
            /// Check reader
            /// </summary>
            MSR = 'C',
            /// <summary>
            /// OCR
            /// </summary>
            OCR = 'O',
            /// <summary>
            /// Serial
            /// </summary>
            SERIAL = '1',
            /// <summary>
            /// Smart card
            /// </summary>
            SMARTCARD = 'S',
            /// <summary>
            /// Reserved
            /// </summary>
            RESERVED = '!',
            /// <summary>
            /// Unknown
            /// </summary>
            UNKNOWN = 0xFFFF
        }

        /// <summary>
        /// RTE Protocol message type
        /// </summary>
        public enum RTEProtocolMessageType
        {
            /// <summary>
            /// Command
            /// </summary>
            COMMAND = 'C',
            /// <summary>
            /// Data
            /// </summary>
            DATA = 'D',
            /// <summary>
            /// Unsolicited data
            /// </summary>
            UNSOLICITED_DATA = 'U',
            /// <summary>
            /// Error response
            /// </summary>
            ERROR_RESPONSE = 'E'
        }

        /// <summary>
        /// RTE Protocol LED status
        /// </summary>
        public enum RTEProtocolLEDStatus
        {
            /// <summary>
            /// Off
            /// </summary>
            OFF = '0',
            /// <summary>
            /// Red
            /// </summary>
            RED = 'R',
            /// <summary>
            /// Amber
            /// </summary>
            AMBER = 'A',
            /// <summary>
            /// Green
            /// </summary>
            GREEN = 'G'
        }

        /// <summary>
        /// RTE Protocol LED operation
        /// </summary>
        public enum RTEProtocolLEDOperation
        {
            /// <summary>
            /// None
            /// </summary>
            NONE = '\0',
            /// <summary>
            /// On
            /// </summary>
            ON = 'O',
            /// <summary>
            /// Blink
            /// </summary>
            BLINK = 'B'
        }

        /// <summary>
        /// RTE Buzzer tone
        /// </summary>
        public enum RTEProtocolBuzzerTone
        {
            /// <summary>
            /// Plain
            /// </summary>
            PLAIN = 'O',
            /// <summary>
            /// Warble
            /// </summary>
            WARBLE = 'W'
        }

        /// <summary>
        /// RTE Protocol track value
        /// </summary>
        public enum RTEProtocolTrackValue
        {
            /// <summary>
            /// None
            /// </summary>
            NONE = '\0',
            /// <summary>
            /// Device default
            /// </summary>
            DEVICE_DEFAULT = '0',
            /// <summary>
            /// Track one
            /// </summary>
            TRACK_ONE = '1',
            /// <summary>
            /// Track two
            /// </summary>
            TRACK_TWO = '2',
            /// <summary>
            /// Track three
            /// </summary>
            TRACK_THREE = '3',
            /// <summary>
            /// Track four
            /// </summary>
            TRACK_FOUR = '4',
            /// <summary>
            /// All tracks
            /// </summary>
            ALL_TRACKS = 'A'
        }

        // CUTE PROTOCOL TYPES
        /// <summary>
        /// Cute Protocol enumeration
        /// </summary>
        public enum CuteProtocolDevice
        {
            /// <summary>
            /// Atb
            /// </summary>
            ATB = 'A',
            /// <summary>
            /// Check reader
            /// </summary>
            MSR = 'C',
            /// <summary>
            /// OCR
            /// </summary>
            OCR = 'O',
            /// <summary>
            /// Unknown
            /// </summary>
            UNKNOWN = 0xFFFF
        }

        // MUSE PROTOCOL TYPES
        /// <summary>
        /// Muse Protocol enumeration
        /// </summary>
        public enum MuseProtocolDevice
        {
            /// <summary>
            /// Atb
            /// </summary>
            ATB = 'A',
            /// <summary>
            /// Check reader
            /// </summary>
            MSR = 'C',
            /// <summary>
            /// OCR
            /// </summary>
            OCR = 'O',
            /// <summary>
            /// Unknown
            /// </summary>
            UNKNOWN = 0xFFFF
        }

        // TECS PROTOCOL TYPES
        /// <summary>
        /// Tecs Protocol enumeration
        /// </summary>
        public enum TecsProtocolDevice
        {
            /// <summary>
            /// Atb
            /// </summary>
            ATB = 'A',
            /// <summary>
            /// Check reader
            /// </summary>
            MSR = 'C',
            /// <summary>
            /// OCR
            /// </summary>
            OCR = 'O',
            /// <summary>
            /// Unknown
            /// </summary>
            UNKNOWN = 0xFFFF
        }

        // MAGTEK PROTOCOL TYPES
        /// <summary>
        /// Magtek Protocol enumeration
        /// </summary>
        public enum MagtekMsrProtocolCardType
        {
            /// <summary>
            /// Iso Aba format
            /// </summary>
            ISO_ABA,
            /// <summary>
            /// American Association of Motor Vehicle Administrators
            /// </summary>
            AAMVA,
            /// <summary>
            /// California Driver License
            /// </summary>
            CADL,
            /// <summary>
            /// Blank
            /// </summary>
            BLANK,
            /// <summary>
            /// Other
            /// </summary>
            OTHER,
            /// <summary>
            /// Undetermined
            /// </summary>
            UNDETERMINED,
            /// <summary>
            /// None
            /// </summary>
            NONE,
            /// <summary>
            /// Japanese Industrial Standard
            /// </summary>
            JIS_TYPE_2
        }

        /// <summary>
        /// Reader connection port type
        /// </summary>
        public enum ConnectionType
        {
            /// <summary>
            /// Unknown port
            /// </summary>
            UNKNOWN = 0,
            /// <summary>
            /// Physical COM port
            /// </summary>
            SERIAL,
            /// <summary>
            /// USB virtual COM port
            /// </summary>
            USB_VIRTUAL_COM,
            /// <summary>
            /// USB HID port
            /// </summary>
            USB_HID,
            /// <summary>
            /// Blue Tooth emulated COM port
            /// </summary>
            BT_SERIAL,
            /// <summary>
            /// Sentinel value which is the number of connection types
            /// </summary>
            NUM_CONNECTION_TYPES
        }

        /// <summary>
        /// Type of reader device connected
        /// </summary>
        public enum DeviceType
        {
            /// <summary>
            /// No reader connected
            /// </summary>
            NO_DEVICE = 0,
            /// <summary>
            /// RTE 670X
            /// </summary>
            RTE670X_FAMILY,
            /// <summary>
            /// USB MSR
            /// </summary>
            MAGTEK_MSR,
            /// <summary>
            /// Livedrive with USB cable
            /// </summary>
            TORRADOR_CR_SERIES,
            /// <summary>
            /// HID Livedrive
            /// </summary>
            MSDT_TORRADOR_CR100_KBD,
            /// <summary>
            /// USB ICP-RDM
            /// </summary>
            IDTECH_MSR,
            /// <summary>
            /// Sentinel value which is the number of device types
            /// </summary>
            NUM_DEVICE_TYPES
        }

        /// <summary>
        /// Serial Parity type
        /// </summary>
        public enum ParityType
        {
            /// <summary>
            /// No parity bits
            /// </summary>
            NONE = 0,
            /// <summary>
            /// Odd parity bits
            /// </summary>
            ODD,
            /// <summary>
            /// Even parity bits
            /// </summary>
            EVEN,
            /// <summary>
            /// Mark parity bits
            /// </summary>
            MARK,
            /// <summary>
            /// Space parity bits
            /// </summary>
            SPACE
        }

        /// <summary>
        /// Serial Stop bit type
        /// </summary>
        public enum StopBitType
        {
            /// <summary>
            /// One stop bit
            /// </summary>
            ONE = 0,
            /// <summary>
            /// 1.5 stop bits
            /// </summary>
            ONE_POINT_FIVE,
            /// <summary>
            /// Two stop bits
            /// </summary>
            TWO
        }
        #endregion
        #region Constants
        /// <summary>
        /// ASCII constants.
        /// </summary>
        public class ByteConstants
        {
            /// <summary>
            /// Start of header
            /// </summary>
            public const byte SOH = 0x01;
            /// <summary>
            /// Start of text
            /// </summary>
            public const byte STX = 0x02;
            /// <summary>
            /// End of text
            /// </summary>
            public const byte ETX = 0x03;

            /// <summary>
            /// Line Feed
            /// </summary>
            public const byte LF = 0x0A;
            /// <summary>
            /// Carriage Return
            /// </summary>
            public const byte CR = 0x0D;

            /// <summary>
            /// Data Link Escape
            /// </summary>
            public const byte DLE = 0x10;

            /// <summary>
            /// ACKnowledge
            /// </summary>
            public const byte ACK = 0x06;

            /// <summary>
            /// Negative AcKnowledge
            /// </summary>
            public const byte NACK = 0x15;
        }

        // CUTE PROTOCOL CONSTANTS
        /// <summary>
        /// Cute Protocol ByteConstants.
        /// </summary>
        public class CuteProtocolByteConstants
        {
            /// <summary>
            /// Start of Document 1
            /// </summary>
            public const byte SOD1 = 0x0E;

            /// <summary>
            /// End of Document 1
            /// </summary>
            public const byte EOD1 = 0x0F;

            /// <summary>
            /// Start of Document 2
            /// </summary>
            public const byte SOD2 = 0x1C;

            /// <summary>
            /// End of Document 2
            /// </summary>
            public const byte EOD2 = 0x1D;
        }

        #endregion
        #region Structs

        /// <summary>
        /// Magtek MSR swipe data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MagtekMsrSwipeData
        {
            /// <summary>
            /// Type of card encoding: valid when track 1 is decoded.
            /// </summary>
            public MagtekMsrProtocolCardType CardEncodeType;
        }

        /// <summary>
        /// ATB conversion data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AtbTrackData
        {
            /// <summary>
            /// ATB Block one
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_DATA_FIELD_LENGTH)]
            public string Block1;
            /// <summary>
            /// ATB Block two
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_DATA_FIELD_LENGTH)]
            public string Block2;
            /// <summary>
            /// ATB Block three
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_DATA_FIELD_LENGTH)]
            public string Block3;
        }

        /// <summary>
        /// ATB decode data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AtbData
        {
            /// <summary>
            /// ATB Data for MagStripe Track 1
            /// </summary>
            public AtbTrackData Track1;
            /// <summary>
            /// ATB Data for MagStripe Track 2
            /// </summary>
            public AtbTrackData Track2;
            /// <summary>
            /// ATB Data for MagStripe Track 3
            /// </summary>
            public AtbTrackData Track3;
            /// <summary>
            /// ATB Data for MagStripe Track 4
            /// </summary>
            public AtbTrackData Track4;
        }

        /// <summary>
        /// RTE QA data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RTEQALineData
        {
            /// <summary>
            /// Boolean flag for if the line has data
            /// </summary>
            public byte HasData;
            /// <summary>
            /// Number of columns in the line
            /// </summary>
            public int CharCount;
            /// <summary>
            /// Line lower boundary
            /// </summary>
            public float LowerLineBoundary;
            /// <summary>
            /// Line upper boundary
            /// </summary>
            public float UpperLineBoundary;
            /// <summary>
            /// Number of characters recognised on the line
            /// </summary>
            public int RecognisedCount;
            /// <summary>
            /// Line average stroke width
            /// </summary>
            public float AverageStrokeWidth;
            /// <summary>
            /// Line thinnest stroke width
            /// </summary>
            public float ThinnestStrokeWidth;
            /// <summary>
            /// Line thickest stroke width
            /// </summary>
            public float ThickestStrokeWidth;
            /// <summary>
            /// Count of characters on the codeline that weren't joined to the other on their line
            /// </summary>
            public int NonContinuousCount;
        }

        /// <summary>
        /// RTE Q/A Data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RTEQAData
        {
            /// <summary>
            /// Number of OCR lines on the document
            /// </summary>
            public int CodelineCount;
            /// <summary>
            /// Number of widest columns
            /// </summary>
            public int ColumnCount;
            /// <summary>
            /// Azone (where codeline rests)present
            /// </summary>
            public byte ClearAreaPresent;
            /// <summary>
            /// Whether any codeline chars were conjoined to others in the codeline lines
            /// </summary>
            public int SpotCount;
            /// <summary>
            /// Data on the first OCR line
            /// </summary>
            public RTEQALineData Line1;
            /// <summary>
            /// Data on the seceond OCR line
            /// </summary>
            public RTEQALineData Line2;
            /// <summary>
            /// Data on the third OCR line
            /// </summary>
            public RTEQALineData Line3;
        }

        /// <summary>
        /// RTE Swipe data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RTESwipeData
        {
            //protocol data
            /// <summary>
            /// Device type of reader
            /// </summary>
            public RTEProtocolDevice DeviceType;
            /// <summary>
            /// Message type definition
            /// </summary>
            public RTEProtocolMessageType MessageType;
            /// <summary>
            /// Reverse check character
            /// </summary>
            public byte BCC;

            //main data
            /// <summary>
            /// OCR flag byte
            /// </summary>
            public byte OCRFlagByte;
        }

        /// <summary>
        /// Muse Swipe data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MuseSwipeData
        {
            //protocol data
            /// <summary>
            /// Muse Device type
            /// </summary>
            public MuseProtocolDevice DeviceType;
            /// <summary>
            /// High part of CRC
            /// </summary>
            public byte CrcHigh;
            /// <summary>
            /// Low part of CRC
            /// </summary>
            public byte CrcLow;
        }

        /// <summary>
        /// Cute Swipe data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CuteSwipeData
        {
            /// <summary>
            /// Cute Device type
            /// </summary>
            public CuteProtocolDevice DeviceType;
        }

        /// <summary>
        /// Tecs Swipe data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TecsSwipeData
        {
            //protocol data
            public TecsProtocolDevice DeviceType;
        }

        /// <summary>
        /// MSR data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MsrData
        {
            /// <summary>
            /// MSR Track 1 data
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_DATA_FIELD_LENGTH)]
            public string Track1;
            /// <summary>
            /// MSR Track 2 data
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_DATA_FIELD_LENGTH)]
            public string Track2;
            /// <summary>
            /// MSR Track 3 data
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_DATA_FIELD_LENGTH)]
            public string Track3;
        }

        /// <summary>
        /// Connection settings structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ConnectionSettings
        {
            /// <summary>
            /// The port number of the connection
            /// </summary>
            public uint PortNumber;
            /// <summary>
            /// Rate of communication specified in bits/second (not applicable for USB)
            /// </summary>
            public uint BaudRate;
            /// <summary>
            /// The number of bytes to include in serial data (not applicable for USB)
            /// </summary>
            public uint ByteSize;
            /// <summary>
            /// Type of parity used
            /// </summary>
            public ParityType Parity;
            /// <summary>
            /// Type of stop bits used
            /// </summary>
            public StopBitType StopBits;
        }

        /// <summary>
        /// Protocol-specific settings for RTE reader
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ProtocolSettings_RTE
        {
            /// <summary>
            /// Whether to use bcc or not
            /// </summary>
            public byte UseBCC;
            /// <summary>
            /// Whether to auto send enable device command on initialiseTORRADOR
            /// </summary>
            public byte AutoSendEnableDevice;
        }

        /// <summary>
        /// Protocol setting definitions structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ProtocolSettings
        {
            /// <summary>
            /// Name of protocol to be used
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
            public char[] ProtocolName;
            /// <summary>
            /// Time before giving up waiting to receive full response from device
            /// </summary>
            public uint CommandTimeout;
            /// <summary>
            /// Protocol settings specific to RTE reader protocol
            /// </summary>
            public ProtocolSettings_RTE RTE;
            
            /// <summary>
            /// Whether to send track error data with swipes
            /// </summary>
            public int SendMagTrackErrors;
            /// <summary>
            /// Whether to send track start and end data with swipes
            /// </summary>
            public int SendMagStartEndEvents;
        }

        /// <summary>
        /// Define which aspects of data to send to client
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SwipeDataToSend
        {
            /// <summary>
            /// Output AAMVA info
            /// </summary>
            public Int32 puAAMVA;
        }

        /// <summary>
        /// Hardware settings structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HardwareSettings
        {
            /// <summary>
            /// Device type connected to the COM port
            /// </summary>
            public DeviceType DeviceType;
            /// <summary>
            /// Whether to reboot device if connection to it fails
            /// </summary>
            public byte RebootOnFailedConnection;
            /// <summary>
            /// Amount of reboot attempts to try on failed connection
            /// </summary>
            public uint RebootRetryAttempts;
            /// <summary>
            /// Amount of time to wait for device to reboot
            /// </summary>
            public uint RebootWaitTimeout;
            /// <summary>
            /// Amount of time to wait for 
            /// </summary>
            public uint RecoverWaitTimeout;
            /// <summary>
            /// Type of connection port
            /// </summary>
            public ConnectionType ConnectionType;
            /// <summary>
            /// Whether to attempt to auto detect USB type or not
            /// </summary>
            public byte USBAutoDetect;
        }

        /// <summary>
        /// Swipe settings structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SwipeSettings
        {
            /// <summary>
            /// Hardware settings such as which COM port to connect on
            /// </summary>
            public HardwareSettings Hardware;
            /// <summary>
            /// Settings dealing with how the connection should behave
            /// </summary>
            public ConnectionSettings Connection;
            /// <summary>
            /// Settings relating to which protocol is to be used
            /// </summary>
            public ProtocolSettings Protocol;
            /// <summary>
            /// Whether to also output AAMVA data
            /// </summary>
            public SwipeDataToSend puDataToSend;
        }

        /// <summary>
        /// Swipe Barcode (PDF 417, Code 128, Code 39) data structure 
        /// </summary>
        public struct SwipeBarcodePDF417Data
        {
            /// <summary>
            /// String for storing PDF417 data
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_BARCODE_DATA_FIELD_LENGTH)]
            public string DataField;
        }

        /// <summary>
        /// Swipe Barcode Code128 data structure 
        /// </summary>
        public struct SwipeBarcodeCode128Data
        {
            /// <summary>
            /// String for storing Code 128 data
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_BARCODE_DATA_FIELD_LENGTH)]
            public string DataField;
        }

        /// <summary>
        /// Swipe Barcode Code 39 data structure 
        /// </summary>
        public struct SwipeBarcodeCode39Data
        {
            /// <summary>
            /// String for storing Code 39 data
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_BARCODE_DATA_FIELD_LENGTH)]
            public string DataField;
        }
        #endregion
        #region Delegates
        /// <summary>
        /// Callback structure for when Swipe data is received from a device
        /// </summary>
        /// <param name="aDataItem">The message type of the received data</param>
        /// <param name="aData">Pointer to received data</param>
        public delegate void DataDelegate(Swipe.SwipeItem aDataItem, object aData);
        #endregion
        #region Methods

        /// <summary>
        /// Initialisation Function
        /// </summary>
        /// <param name="aSwipeSettings">Specify the settings to initialise swipe with</param>
        /// <param name="aDataCallback">Specify a handler for data events</param>
        /// <param name="aEventCallback">Specify a handler for the events</param>
        public static ErrorCode Initialise(SwipeSettings aSwipeSettings, DataDelegate aDataCallback, FullPage.EventDelegate aEventCallback)
        {
            // The caller's handlers are kept in static fields because the native layer only ever
            // receives the internal bridging delegates. A second Initialise call replaces the
            // earlier handlers for every later callback.
            realDataCallback = aDataCallback;
            realEventCallback = aEventCallback;

            // Typed as MulticastDelegate so that either null or a bridging delegate can go through
            // the same native parameter. Null tells the native layer that no handler is registered
            // for that kind of notification.
            MulticastDelegate lInternalDataCallback = null;
            MulticastDelegate lInternalEventCallback = null;
            // The bridge is registered only when a real handler exists. With a null aDataCallback
            // the native layer receives null and MarshalledDataCallback is never entered, while an
            // event handler given on its own still gets events.
            if (realDataCallback != null)
            {
                // The static field is passed instead of a new delegate. The delegate object the
                // native code calls therefore stays reachable for the lifetime of the application
                // domain and is not collected while the driver still holds its pointer.
                lInternalDataCallback = internalDataCallback;
            }
            if (realEventCallback != null)
            {
                lInternalEventCallback = internalEventCallback;
            }

            // aSwipeSettings is a by-value parameter, so the ref hands the native layer a pointer
            // to this method's own copy, and nothing the native call writes into it reaches the
            // caller. IntPtr.Zero is sent as the user parameter; it comes back as aParam in the
            // callbacks, where it is ignored.
            ErrorCode err = LowLevelAPI.SwipeInitialise(ref aSwipeSettings, lInternalDataCallback, lInternalEventCallback, IntPtr.Zero);

            // Run quick check to catch any protocol mismatch errors
            if (err == ErrorCode.ERROR_NONE)
            {
                // Compares counts reported by the native library with what the managed side
                // expects: the native error-code count against the literal 208, and the native
                // event-code count against the number of FullPage.EventCode members counted at run
                // time. The || short-circuits, so when the error-code counts already disagree the
                // event-code count is not queried. The check runs only after SwipeInitialise
                // returned ERROR_NONE.
                if (!Marshaller.CheckEnumCount(LowLevelAPI.GetErrorCodeCount(), 208, "ErrorCode") || !Marshaller.CheckEnumCount(LowLevelAPI.GetEventCodeCount(), Enum.GetValues(typeof(FullPage.EventCode)).Length, "EventCode"))
                {
                    // On a mismatch the caller sees ERROR_MISMATCH_IN_AN_ENUM instead of
                    // ERROR_NONE, even though SwipeInitialise itself succeeded. The native
                    // initialisation that already happened is left as it is.
                    err = ErrorCode.ERROR_MISMATCH_IN_AN_ENUM;
                }
            }

            // A native failure code is returned unchanged; the enum check can only replace
            // ERROR_NONE.
            return err;
        }

        /// <summary>
        /// Shutdown function
        /// </summary>
        public static ErrorCode Shutdown()
        {
            // The handlers are cleared before SwipeShutdown. A callback the driver delivers while
            // shutting down then finds null in MarshalledDataCallback or MarshalledEventCallback
            // and is dropped instead of reaching the client.
            realDataCallback = null;
            realEventCallback = null;

            // The native result is returned as it is. The handlers stay cleared even when shutdown
            // reports an error, so another Initialise is needed before data reaches a client
            // again.
            return LowLevelAPI.SwipeShutdown();
        }

        /// <summary>
        /// Check if Swipe is Initialised
        /// </summary>
        /// returns True if Swipe has been initialised else False.
        public static bool IsInitialised()
        {
            // The answer comes from the native layer alone; the stored handler fields play no part
            // in it.
            return LowLevelAPI.IsSwipeInitialised();
        }

        /// <summary>
        /// Updates the settings 
        /// </summary>
        /// <param name="aNewSettings">settings On  </param>
        /// <returns>Returns Error Code</returns>
        public static ErrorCode UpdateSettings(SwipeSettings aNewSettings)
        {
            // The same copy rule as in Initialise applies: the native call sees a pointer to this
            // method's copy of aNewSettings. The managed handler fields are left untouched, since
            // only settings are passed.
            return LowLevelAPI.SwipeUpdateSettings(ref aNewSettings);
        }

        /// <summary>
        /// Send RTE Enable device command
        /// </summary>
        /// <param name="aDevice">Device to enable</param>
        public static ErrorCode RTE_EnableDevice(RTEProtocolDevice aDevice)
        {
            // Each RTE enum's underlying value is its protocol character, so RTEProtocolDevice.OCR
            // goes down as 'O' (79) and DEVICE as '0' (48). The value is forwarded without
            // checking, so a cast number outside the enum reaches the native layer unchanged.
            return LowLevelAPI.SwipeRTE_EnableDevice(aDevice);
        }

        /// <summary>
        /// Send RTE Disable device command
        /// </summary>
        /// <param name="aDevice">Device to disable</param>
        public static ErrorCode RTE_DisableDevice(RTEProtocolDevice aDevice)
        {
            // Mirrors RTE_EnableDevice. The device travels as its protocol character, for example
            // MSR as 'C' (67).
            return LowLevelAPI.SwipeRTE_DisableDevice(aDevice);
        }

        /// <summary>
        /// Send RTE Inquire command
        /// </summary>
        /// <param name="aDevice">Device to inquire about</param>
        /// <param name="aTracks">Tracks to inquire about</param>
        public static ErrorCode RTE_Inquire(RTEProtocolDevice aDevice, RTEProtocolTrackValue aTracks)
        {
            // aTracks is also a character code: ALL_TRACKS is 'A' (65) and TRACK_TWO is '2' (50),
            // while NONE is 0, the null character.
            return LowLevelAPI.SwipeRTE_Inquire(aDevice, aTracks);
        }

        /// <summary>
        /// Send RTE Operate LED command
        /// </summary>
        /// <param name="aDevice">Device to operate LED on</param>
        /// <param name="aStatus">Status to set for LED</param>
        /// <param name="aOperation">Attribute for LED</param>
        public static ErrorCode RTE_OperateLED(RTEProtocolDevice aDevice, RTEProtocolLEDStatus aStatus, RTEProtocolLEDOperation aOperation)
        {
            // All three arguments travel as their character values. For example, a blinking green
            // LED on the OCR device goes down as 'O', 'G', 'B' (79, 71, 66), and LEDOperation.NONE
            // is sent as 0.
            return LowLevelAPI.SwipeRTE_OperateLED(aDevice, aStatus, aOperation);
        }

        /// <summary>
        /// Send RTE Operate Buzzer command
        /// </summary>
        /// <param name="aTone">Attribute for buzzer</param>
        /// <param name="aTime">Duration in ms for buzzer</param>
        public static ErrorCode RTE_OperateBuzzer(RTEProtocolBuzzerTone aTone, UInt32 aTime)
        {
            // aTone is 'O' (79) for PLAIN or 'W' (87) for WARBLE. aTime is forwarded unchanged as
            // a 32-bit unsigned value, with no range check on the managed side.
            return LowLevelAPI.SwipeRTE_OperateBuzzer(aTone, aTime);
        }

        /// <summary>
        /// Send RTE Reset device command
        /// </summary>
        /// <param name="aDevice">Device to reset</param>
        public static ErrorCode RTE_ResetDevice(RTEProtocolDevice aDevice)
        {
            // Forwarded like the other RTE commands, with the device as its protocol character,
            // such as SMARTCARD as 'S' (83).
            return LowLevelAPI.SwipeRTE_ResetDevice(aDevice);
        }
        #endregion
        #region Utility functions
        /// <summary>
        /// Created once at type initialisation and held in a static field, so the delegate whose
        /// pointer the native layer stores is never collected. Every Initialise call reuses this
        /// same instance.
        /// </summary>
        static FullPage.LowLevel.DataDelegate internalDataCallback = new FullPage.LowLevel.DataDelegate(MarshalledDataCallback);
        /// <summary>
        /// Follows the same lifetime rule as internalDataCallback, but for event notifications. Its
        /// Interop.EventDelegate signature carries the native user parameter as well as the event
        /// code, and MarshalledEventCallback drops that parameter before calling the client.
        /// </summary>
        static Interop.EventDelegate internalEventCallback = new Interop.EventDelegate(MarshalledEventCallback);
        /// <summary>
        /// Set by Initialise and cleared by Shutdown; while it is null, data notifications are
        /// discarded without conversion.
        /// </summary>
        static DataDelegate realDataCallback = null;
        /// <summary>
        /// The client event handler, set and cleared together with realDataCallback.
        /// </summary>
        static FullPage.EventDelegate realEventCallback = null;
        /// <summary>
        /// Called by the native driver on whatever thread it uses, so the client handler runs on
        /// that thread too. aParam is ignored, aSequenceNum identifies the SwipeItem, and aDataType
        /// chooses the conversion path. All reading from aDataPtr finishes before the client
        /// handler is called.
        /// </summary>
        private static void MarshalledDataCallback(IntPtr aParam, int aSequenceNum, FullPage.DataFormat aDataType, int aDataLen, IntPtr aDataPtr)
        {
            // With no handler registered, the native data is not converted at all. The handler is
            // read once, so a Shutdown on another thread can't clear it between the check and the call.
            DataDelegate lDataCallback = realDataCallback;
            if (lDataCallback != null)
            {
                // Stays null for struct items that MarshalStructToObject does not handle, so the
                // client handler can receive null.
                object data = null;

                // A DF_STRUCT buffer's layout depends on which item it carries, so the sequence
                // number must select the converter. Every other format is converted by
                // Marshaller.PtrToManagedObject from the format, length and pointer alone.
                if (aDataType == FullPage.DataFormat.DF_STRUCT)
                {
                    // The sequence number is passed as a raw int; MarshalStructToObject casts it
                    // to SwipeItem itself.
                    data = MarshalStructToObject(aSequenceNum, aDataLen, aDataPtr);
                }
                else
                {
                    // The result's type follows aDataType rather than the swipe item.
                    data = Marshaller.PtrToManagedObject(aDataType, aDataLen, aDataPtr);
                }

                // The sequence number doubles as the item identifier: 3 becomes MSR_DATA and 14
                // becomes SWIPE_AAMVA_DATA. An enum cast never throws, so a number outside 0 to 15
                // still reaches the handler as an unnamed SwipeItem value.
                Swipe.SwipeItem dataType = (Swipe.SwipeItem)aSequenceNum;
                // The object's runtime type depends on the item and the data format, so the client
                // has to cast it according to dataType.
                lDataCallback(dataType, data);
            }
        }

        /// <summary>
        /// aParam is not forwarded; only the event code reaches the client handler.
        /// </summary>
        private static void MarshalledEventCallback(IntPtr aParam, FullPage.EventCode aEventType)
        {
            // As with data, events arriving before Initialise or after Shutdown are dropped, and the
            // handler is read once.
            FullPage.EventDelegate lEventCallback = realEventCallback;
            if (lEventCallback != null)
            {
                lEventCallback(aEventType);
            }
        }

        /// <summary>
        /// aDataLen is handed to every converter unchanged and is not checked here.
        /// </summary>
        private static object MarshalStructToObject(int aSequenceNum, int aDataLen, IntPtr aDataPtr)
        {
            object obj = null;
            // Each case maps one SwipeItem to the Marshaller routine for its structure; for
            // example, 7 (ATB_DATA) uses PtrToAtbData. WHOLE_DATA, MESSAGE_CONTENT,
            // NUM_SWIPE_ITEMS and any unlisted number match no case and leave obj null.
            switch ((Swipe.SwipeItem)aSequenceNum)
            {
                // No codeline struct is defined in this class; the result's shape comes from
                // Marshaller.PtrToCodelineData.
                case Swipe.SwipeItem.OCR_CODELINE:
                    {
                        obj = Marshaller.PtrToCodelineData(aDataPtr, aDataLen);
                        break;
                    }
                // MsrData holds three ByValTStr tracks of 1024 characters each.
                case Swipe.SwipeItem.MSR_DATA:
                    {
                        obj = Marshaller.PtrToMsrData(aDataPtr, aDataLen);
                        break;
                    }
                // AtbData nests four AtbTrackData records of three 1024-character blocks each,
                // twelve fixed strings in all.
                case Swipe.SwipeItem.ATB_DATA:
                    {
                        obj = Marshaller.PtrToAtbData(aDataPtr, aDataLen);
                        break;
                    }
                // RTEQAData ends with three inline RTEQALineData records, one per OCR line. Pack =
                // 1 means no padding sits between their byte and int or float fields.
                case Swipe.SwipeItem.RTE_QA_DATA:
                    {
                        obj = Marshaller.PtrToRTEQAData(aDataPtr, aDataLen);
                        break;
                    }
                // RTESwipeData holds two int-backed enum fields of four bytes each followed by two
                // bytes, which makes ten bytes with Pack = 1.
                case Swipe.SwipeItem.RTE_DATA:
                    {
                        obj = Marshaller.PtrToRTESwipeData(aDataPtr, aDataLen);
                        break;
                    }
                // MuseSwipeData is one int-backed device enum followed by the CRC high and low
                // bytes.
                case Swipe.SwipeItem.MUSE_DATA:
                    {
                        obj = Marshaller.PtrToMuseSwipeData(aDataPtr, aDataLen);
                        break;
                    }
                // CuteSwipeData holds only the device enum.
                case Swipe.SwipeItem.CUTE_DATA:
                    {
                        obj = Marshaller.PtrToCuteSwipeData(aDataPtr, aDataLen);
                        break;
                    }
                // MagtekMsrSwipeData carries only the card encoding type, which its field comment
                // ties to track 1 being decoded.
                case Swipe.SwipeItem.MAGMSR_DATA:
                    {
                        obj = Marshaller.PtrToMagtekMsrSwipeData(aDataPtr, aDataLen);
                        break;
                    }
                // TecsSwipeData holds only the device enum.
                case Swipe.SwipeItem.TECS_DATA:
                    {
                        obj = Marshaller.PtrToTecsSwipeData(aDataPtr, aDataLen);
                        break;
                    }
                // The three barcode structs carry no StructLayout attribute, and each holds a
                // single 2710-character string field.
                case Swipe.SwipeItem.SWIPE_BARCODE_PDF417:
                    {
                        obj = Marshaller.PtrToSwipeBarcodePDF417Data(aDataPtr, aDataLen);
                        break;
                    }
                // Code 128 data uses the same single-field layout as PDF417.
                case Swipe.SwipeItem.SWIPE_BARCODE_1D_128:
                    {
                        obj = Marshaller.PtrToSwipeBarcodeCode128Data(aDataPtr, aDataLen);
                        break;
                    }
                // Code 39 data uses the same single-field layout again.
                case Swipe.SwipeItem.SWIPE_BARCODE_1D_3_OF_9:
                    {
                        obj = Marshaller.PtrToSwipeBarcodeCode39Data(aDataPtr, aDataLen);
                        break;
                    }
                // Uses the same converter as Parser.ParseAAMVA, so AAMVA data delivered by a swipe
                // and AAMVA data parsed from a string come back as the same kind of object.
                case Swipe.SwipeItem.SWIPE_AAMVA_DATA:
                    {
                        obj = Marshaller.PtrToAAMVAData(aDataPtr, aDataLen);
                        break;
                    }
            }

            // Null for unhandled items; MarshalledDataCallback passes it on to the client
            // unchanged.
            return obj;
        }
        #endregion
    }
}
