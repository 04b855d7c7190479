/*
 * Declares the enums, delegates and structs that the full-page reader passes to and from native
 * code. Structs marked Sequential with Pack=1 lay their fields back to back in declaration order
 * with no padding. Changing a field's type, size or position therefore shifts every later offset,
 * and private fields and fields named unused still hold their place. Fixed-length text travels as
 * inline char arrays of SizeConst elements, one byte per char under the default ANSI character
 * set. Bools marked I1 take one byte, and enum-typed fields take four bytes as their underlying
 * int.
 */
namespace TORRADOR.Readers.FullPage
{
	using System;
	using System.Runtime.InteropServices;
	using TORRADOR.Readers.Interop;

	// Enums
	public enum TORRADORReaderLoggingStrategy
	{
		/// <summary>
		/// Carried inside LoggingSettings as a 4-byte int, so these explicit values are what the
		/// packed struct holds.
		/// </summary>
		MRLS_APPEND = 0,
		MRLS_TRUNCATE = 1,
		MRLS_FILE_SIZE = 2
	}
	/// <summary>
	/// A managed-side handler that receives only the code. LowLevel.EventDelegate, by contrast,
	/// also takes a context pointer and is declared Cdecl for calls from native code.
	/// </summary>
	public delegate void EventDelegate(EventCode aEventType);
	/// <summary>
	/// All three lines are passed by ref, so a handler can replace any of them and the caller sees
	/// the new string.
	/// </summary>
	public delegate void MrzCorrectionDelegate(ref string aMrzLine1, ref string aMrzLine2, ref string aMrzLine3, int aLineCount);
	/// <summary>
	/// Numbering runs 0 to 10, then jumps to 13, 14 and 15. Because 11 and 12 have no member,
	/// Enum.IsDefined is false for them and a cast yields an unnamed value.
	/// </summary>
	public enum FIR_FINGER_POSITION
	{
		FFP_UNKNOWN = 0,
		FFP_RIGHT_THUMB = 1,
		FFP_RIGHT_INDEX = 2,
		FFP_RIGHT_MIDDLE = 3,
		FFP_RIGHT_RING = 4,
		FFP_RIGHT_LITTLE = 5,
		FFP_LEFT_THUMB = 6,
		FFP_LEFT_INDEX = 7,
		FFP_LEFT_MIDDLE = 8,
		FFP_LEFT_RING = 9,
		FFP_LEFT_LITTLE = 10,
		FFP_RIGHT_FOUR = 13,
		FFP_LEFT_FOUR = 14,
		FFP_THUMBS = 15
	}
	public enum FIR_IMG_COMPRESSION
	{
		FIC_UNCOMPRESSED_UNPACKED = 0,
		FIC_UNCOMPRESSED_BIT_PACKED = 1,
		FIC_WSQ = 2,
		FIC_JPEG = 3,
		FIC_JPEG2000 = 4,
		FIC_PNG = 5
	}
	// end of Enums

	// Custom Structs
	public struct IdentifyResult
	{
		/// <summary>
		/// A plain managed struct of strings, floats, ints and bools with no StructLayout or
		/// MarshalAs attributes, unlike the packed structs below it. Nothing in its declaration
		/// fixes a native byte size.
		/// </summary>
		public string puGroupName;
		public string puSpecificName;
		public string puVariantName;
		public string puDisplayNameRegional;
		public float puSpecificMininumIdConfidence;
		public float puSpecificIdConfidence;
		public float puVariantMininumIdConfidence;
		public float puVariantIdConfidence;
		public int puTimeTakenToIdentify;
		public int puVerifierCount;
		public int puScanNumber;
		public string puScanDirectory;
		public string puRiskAlert;
		public bool puPortraitOrientation;
		public bool puFlipSideAvailable;
		public bool puBackSideFlag;
	}
	// end of Custom Structs

	// Global Structs
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct IcaoFields
	{
		/// <summary>
		/// Five Int32 values, 20 bytes packed; IcaoFieldPosns embeds ten of these by value.
		/// </summary>
		public int line;
		public int start;
		public int len;
		public int cs;
		public int posnOverallCs;
	}
	/// <summary>
	/// Ten 20-byte IcaoFields and two Int32 values make 10 × 20 + 2 × 4 = 208 bytes. The entries
	/// are inline, so declaration order fixes each offset: name at 0, firstname at 20, nationality
	/// at 40, docNum at 60.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct IcaoFieldPosns
	{
		public IcaoFields name;
		public IcaoFields firstname;
		public IcaoFields nationality;
		public IcaoFields docNum;
		public IcaoFields issueCtry;
		public IcaoFields dob;
		public IcaoFields sex;
		public IcaoFields doe;
		public IcaoFields optional;
		public IcaoFields optionalb;
		public Int32 overallcs;
		public Int32 extendedcs;
	}
	/// <summary>
	/// Five 20-char buffers open the struct at 100 bytes, after which 4-byte ints and floats
	/// alternate with runs of one-byte I1 bools. Summed that way, the Int64 puPCBRevision lands
	/// unaligned at byte 176, and the 260-char puScannerSerial ends the struct at 446 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct HardwareConfig
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)] public char[] puLCBPartNum;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)] public char[] puBootFirmware;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)] public char[] puFx3Firmware;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)] public char[] puMdlFirmware;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)] public char[] puMdlSerialNumber;
		public int puLCBVersion;
		public int puLCBIssue;
		public int puCamWidth;
		public int puCamHeight;
		public float puDebarrelConstant;
		public float puDebarrelZoomHorizontal;
		public float puDebarrelZoomVertical;
		[MarshalAs(UnmanagedType.I1)] public bool puHasRF;
		[MarshalAs(UnmanagedType.I1)] public bool puHasUV;
		[MarshalAs(UnmanagedType.I1)] public bool puHasCoax;
		[MarshalAs(UnmanagedType.I1)] public bool puHasBankSwitching;
		[MarshalAs(UnmanagedType.I1)] public bool puHasShortIllumination;
		[MarshalAs(UnmanagedType.I1)] public bool puHasLongIllumination;
		[MarshalAs(UnmanagedType.I1)] public bool puHasRGBIllumination;
		[MarshalAs(UnmanagedType.I1)] public bool puUsesUVTubes;
		public int puColourMatrix;
		public int puTrueColourMatrix;
		[MarshalAs(UnmanagedType.I1)] public bool puCalibratedByAutoCal;
		[MarshalAs(UnmanagedType.I1)] public bool puCodelineOnly;
		public int puCamXDPI;
		public int puCamYDPI;
		[MarshalAs(UnmanagedType.I1)] public bool puIsUSBPowered;
		[MarshalAs(UnmanagedType.I1)] public bool puIsExternallyPowered;
		[MarshalAs(UnmanagedType.I1)] public bool puSupportsAntiGlare;
		[MarshalAs(UnmanagedType.I1)] public bool puHasMotorFeed;
		public int puRearImageTypes;
		[MarshalAs(UnmanagedType.I1)] public bool puIsDoubleSidedImage;
		[MarshalAs(UnmanagedType.I1)] public bool puSupportsImageScaling;
		/// <summary>
		/// DEBARREL_ALGORITHM declares no members, yet this field still occupies 4 bytes as the
		/// enum's underlying int.
		/// </summary>
		public DEBARREL_ALGORITHM puDebarrelAlgorithm;
		public int puDebarrelColumnShift;
		public int puDebarrelRowShift;
		public Int64 puPCBRevision;
		[MarshalAs(UnmanagedType.I1)] public bool puForceUsb2PowerMode;
		[MarshalAs(UnmanagedType.I1)] public bool puSupportsBinnedCapture;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)] public char[] puScannerSerial;
	}
	public enum OCRDocID
	{
		MISC = 0,
		V2_36 = 1,
		I3_30 = 2,
		V2_44 = 3,
		PV2_44 = 4,
		I2_36 = 5,
		X2_30 = 6,
		IRIS1 = 7,
		IRIS2 = 8,
		IFRA2_36 = 9,
		IESP3_30 = 10,
		CCHN3_30 = 11,
		PESP1_47 = 12,
		PSLV2_44 = 13,
		VRUS2_44 = 14,
		ISVK2_34 = 15,
		IROM2_36 = 16,
		HK1_8 = 17,
		PALB2_44 = 18,
		IALB3_30 = 19,
		CSGP2_30 = 20,
		PKOR2_44 = 21,
		FCHE2_30 = 22,
		DPOL2_38 = 23,
		IEDL3_30 = 24,
		PKEN2_44 = 25,
		PISR2_45 = 26,
		SPA1_8 = 27,
		IDCUSTOM = 28,
		IDSIZE = 29
	}
	/// <summary>
	/// Two bytes then an int make 6 bytes packed, with puMaxSaveImageCount at offset 2; natural
	/// alignment would move it to 4 and make the struct 8 bytes. The flags are byte rather than
	/// bool, so each is one byte without a MarshalAs attribute.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct ImageDebug
	{
		public byte rte;
		public byte puSaveImages;
		public int puMaxSaveImageCount;
	}
	/// <summary>
	/// Two 32-char buffers take the first 64 bytes. They are followed by three ints, an inline
	/// BrightnessSettings and thirteen one-byte flags back to back.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct ImageSettings
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)] public char[] puImageName;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)] public char[] puImageBase;
		public int puImageType;
		public int puIllumination;
		public int puQuality;
		public BrightnessSettings puBrightness;
		public byte puColour;
		public byte puSmall;
		public byte puNormalise;
		public byte puCrop;
		public byte puRotate;
		public byte puDebarrel;
		public byte puSharpen;
		public byte puScaleFullGrey;
		public byte puGamma;
		public byte puContrast;
		public byte puColourHue;
		public byte puEdgeEnhance;
		public byte puApplyColourMatrix;
	}
	/// <summary>
	/// Values are explicit and non-contiguous, so range checks or arithmetic over this enum do not
	/// yield valid members; compare against the named values.
	/// </summary>
	public enum ImageFormats
	{
		RTE_GDIPLUSBITMAP = 0,
		RTE_TIFF = 2,
		RTE_BMP = 6,
		RTE_JPEG = 10,
		RTE_PNG = 75,
		RTE_JPEG2000 = 163
	}
	/// <summary>
	/// Five uint fields and a 4-byte DataType make 24 bytes. Position, size and rotation are
	/// unsigned, so no negative value fits.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct LocateInfo
	{
		public uint left;
		public uint top;
		public uint width;
		public uint height;
		public uint rotation;
		public DataType imageSource;
	}
	/// <summary>
	/// Each value is a distinct single bit from 1 to 64, so members can be OR-ed even without a
	/// Flags attribute. For example, MRZ | PHOTO is 17, and (value &amp; BARCODE) != 0 tests one
	/// bit.
	/// </summary>
	public enum TORRADORReaderAutoOrientation
	{
		MRZ = 1,
		MAGSTRIPE_TOP = 2,
		MAGSTRIPE_BOTTOM = 4,
		BARCODE = 8,
		PHOTO = 16,
		BARCODE_QRCODE = 32,
		BARCODE_1D = 64
	}
	/// <summary>
	/// Twenty-three Int32 fields (92 bytes) come before the two floats. That puts rule at byte 100,
	/// with upsideDown after the inline CodelineContext.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct OCRSettings
	{
		public int minCWidth;
		public int minCHeight;
		public int maxCHeight;
		public int maxUnknownChars;
		public int maxDensity;
		public int minDensity;
		public int maxBrokenChars;
		public int fxEnd;
		public int fxTD1;
		public int fx44;
		public int fx36;
		public int edgeTol;
		public int startedgeTol;
		public int endedgeTol;
		public int fTD1;
		public int f44;
		public int f36;
		public int searchHeight;
		public int optCentreDist;
		public int maxCentreDist;
		public int minCentreDist;
		public int noiseCentreDist;
		public int deskew;
		public float qa_pixelsize;
		public float qa_yoffset;
		public CodelineContext rule;
		public int upsideDown;
	}
	public enum OCRDTypeStrPos
	{
		STR_PASSPORT = 0,
		STR_VISA = 1,
		STR_IDENTITY = 2,
		STR_RESIDENCE = 3,
		STR_DL = 4,
		STR_TRAVEL = 5,
		STR_VEHREG = 6,
		STR_CUSTOM = 7,
		STR_UNKNOWN = 8
	}
	public enum OCRType
	{
		ANY = 0,
		ANYZ = 1,
		ANYZ_EXTENDED = 2,
		ANYO = 3,
		FALPHA = 4,
		ALPHA = 5,
		FDIGIT = 6,
		DIGIT = 7,
		FGEN = 8,
		DGEN = 9,
		TYPE = 10,
		SFALPHA = 11,
		SANY = 12
	}
	/// <summary>
	/// The two private consts take no space in the layout; they only set SizeConst for the arrays
	/// after them. Ten 100-char strings add 1000 bytes and the two 200-char strings add 400, all
	/// inline. One-byte flags and 4-byte ints interleave between them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DocProcessingSettings
	{
		public int puMultiSideProcessing;
		public byte puDataCapture;
		public byte puAuthentication;
		public byte puDataMessagesDCA;
		public byte puDataMessagesPreDCA;
		public byte puVisibleImageDisableOverride;
		public byte puUltravioletImageDisableOverride;
		public byte puConfirmImageDisableOverride;
		public byte puSendImagesAccordingToLayoutDB;
		public int puHighLevelLoopTimeout;
		private const int MAX_REMOTE_STRING_SIZE = 100;
		public int puRemoteImageCompressionLevel;
		public int puRemotePhotoCompressionLevel;
		public int puRemoteImageScaleDown;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puAPIKey;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puIDVServer;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puVerificationUri;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puFaceMatchUri;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puAppClientId;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puAppClientSecret;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puAuthenticationServer;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puAuthenticationUri;
		public int puDefaultRequestTimeout;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puPrimaryChannel;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_REMOTE_STRING_SIZE)] public char[] puSecondaryChannel;
		public int puDebugFileSaves;
		public byte puEnableBarcodeScan;
		public byte puEnableBarcodeScanPaper;
		public int puBarcodeScanTimeout;
		public int puBarcodeScanCaptureDelay;
		public int puBarcodeScanCaptureDropModifier;
		public byte puBarcodeScanUseBinned;
		public int puBarcodeScanCaptureCacheSize;
		public int puBarcodeDecodingOptions;
		public int pu1DDecoderOptions;
		public int puPDF417DecoderOptions;
		public int puQRCodeDecoderOptions;
		public int puAztecCodeDecoderOptions;
		public int puDataMatrixDecoderOptions;
		public byte puPluginsRequireCodeline;
		public byte puBarcodeScanAssumeDarkObject;
		private const int MAX_LICENSE_STRING_SIZE = 200;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_LICENSE_STRING_SIZE)] public char[] puEntitlementID;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_LICENSE_STRING_SIZE)] public char[] puKeyCode;
		public int puDelayDocumentProcessingMilli;
		public byte puWaitForRFOnSecondaryRFReader;
	}
	/// <summary>
	/// Twelve Int32 fields make 48 bytes, each at a multiple of 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DocPositionSettings
	{
		public int dtype;
		public int height;
		public int width;
		public int bottom;
		public int left;
		public int rgt30;
		public int rgt44;
		public int rgt36;
		public int top30;
		public int top44;
		public int top36;
		public int angle;
	}
	/// <summary>
	/// Numbering starts at 1, so a default-initialised field of this type holds 0, which matches no
	/// member.
	/// </summary>
	public enum EXTERNAL_CERT_MODE
	{
		ECM_CERT_FILE_STORE = 1,
		ECM_CERT_CALLBACK = 2,
		ECM_SIGN_REQUEST = 3,
		ECM_USE_3M_ISS = 4
	}
	/// <summary>
	/// LowLevel.EventDelegate receives this from native callbacks, so each integer maps to
	/// whichever member carries that explicit value. Renumbering a member changes what a native
	/// value means, and a number above 38 arrives as an unnamed value rather than an error.
	/// </summary>
	public enum EventCode
	{
		DOC_ON_WINDOW = 0,
		DOC_REMOVED = 1,
		START_OF_DOCUMENT_DATA = 2,
		END_OF_DOCUMENT_DATA = 3,
		AUTOMATIC_STATE_CHANGE = 4,
		RF_CHIP_OPENED_SUCCESSFULLY = 5,
		RF_APPLICATION_OPENED_SUCCESSFULLY = 6,
		RF_CHIP_OPEN_FAILED = 7,
		READER_ERROR_RESOLVED = 8,
		SETTINGS_INITIALISED = 9,
		PLUGINS_INITIALISED = 10,
		START_OF_PLUGINS_DECODE = 11,
		RF_CHIP_OPEN_TIMEOUT = 12,
		RF_CHIP_REMOVAL_SUCCESS = 13,
		RF_CHIP_REMOVAL_TIMEOUT = 14,
		READY_FOR_SMARTCARD = 15,
		BEGIN_RESOLVING_ERROR = 16,
		COM_PORT_OPEN = 17,
		COM_PORT_CLOSED = 18,
		READING_DATA = 19,
		DATA_READ = 20,
		START_OF_SWIPE_DATA = 21,
		END_OF_SWIPE_DATA = 22,
		DEVICE_CONNECTED = 23,
		DEVICE_DISCONNECTED = 24,
		SWIPE_READER_CONNECTED = 25,
		SWIPE_READER_DISCONNECTED = 26,
		READER_STATE_CHANGED = 27,
		UHF_READ_TIMEOUT = 28,
		UHF_READ_COMPLETE = 29,
		DOC_FEED_COMPLETE = 30,
		DOC_FEED_FAILED = 31,
		DIRT_DETECTED_ON_SCANNER_WINDOW = 32,
		SWIPE_REQUESTED = 33,
		UHF_REQUESTED = 34,
		RF_CHIP_DETECTED = 35,
		FLIP_DOCUMENT_OVER = 36,
		READER_CONNECTED = 37,
		READER_DISCONNECTED = 38
	}
	/// <summary>
	/// The date buffer and a whole EIDASPeriodRange sit one after the other rather than
	/// overlapping, so the struct spans three EIDAS_DATE_FIELD_LENGTH buffers.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASValidityPeriodChoice
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_DATE_FIELD_LENGTH)] public char[] ExpiryDate;
		public EIDASPeriodRange PeriodRange;
	}
	/// <summary>
	/// A leading Int32 followed by a struct that holds every alternative in sequence.
	/// EIDASIssuingEntity, EIDASPlaceOfResidence and EIDASGeneralPlace repeat this shape, and in
	/// each the choice struct's size is the sum of all its alternatives.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASValidityPeriod
	{
		public Int32 PeriodChoice;
		public EIDASValidityPeriodChoice Choice;
	}
	/// <summary>
	/// Five fixed buffers, each sized by its own Constants value.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASPlace
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_STREET_FIELD_LENGTH)] public char[] Street;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_CITY_FIELD_LENGTH)] public char[] City;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_STATE_FIELD_LENGTH)] public char[] State;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_COUNTRY_FIELD_LENGTH)] public char[] Country;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_ZIPCODE_FIELD_LENGTH)] public char[] ZipCode;
	}
	/// <summary>
	/// IssuingState uses the same EIDAS_STATE_FIELD_LENGTH as the State buffer inside the
	/// EIDASPlace that follows it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASIssuingEntityChoice
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_STATE_FIELD_LENGTH)] public char[] IssuingState;
		public EIDASPlace IssuingPlace;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASIssuingEntity
	{
		public Int32 EntityChoice;
		public EIDASIssuingEntityChoice Choice;
	}
	/// <summary>
	/// Holds one EIDASGeneralPlace, then an EIDASMultiplePlaces that adds a Count and
	/// EIDAS_MAX_RESIDENCE_COUNT more general places. The struct therefore holds 1 +
	/// EIDAS_MAX_RESIDENCE_COUNT general places plus one Int32.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASPlaceOfResidenceChoice
	{
		public EIDASGeneralPlace Residence;
		public EIDASMultiplePlaces MultipleResidences;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASPlaceOfResidence
	{
		public Int32 ResidenceChoice;
		public EIDASPlaceOfResidenceChoice Choice;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASPeriodRange
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_DATE_FIELD_LENGTH)] public char[] ExpiryDate;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_DATE_FIELD_LENGTH)] public char[] IssuanceDate;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASGeneralPlaceChoice
	{
		public EIDASPlace StructuredPlace;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_MAX_TEXT_LENGTH)] public char[] FreeTextPlace;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_MAX_TEXT_LENGTH)] public char[] NoPlaceInfo;
	}
	/// <summary>
	/// Residences always spans exactly EIDAS_MAX_RESIDENCE_COUNT entries whatever Count holds;
	/// nothing in the layout ties the two together.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASMultiplePlaces
	{
		public Int32 Count;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EIDAS_MAX_RESIDENCE_COUNT)] public EIDASGeneralPlace[] Residences;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EIDASGeneralPlace
	{
		public Int32 GeneralPlaceChoice;
		public EIDASGeneralPlaceChoice Choice;
	}
	/// <summary>
	/// Text buffers use EDL_MAX_TEXT_LENGTH except IssuingCountry and Nationality, which are 4
	/// chars; Gender is one byte and the three Date fields are inline. The struct ends with a count
	/// and a vehicle category array that always marshals all EDL_MAX_VEHICLE_CATEGORIES entries.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EDLDataGroup1Data
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] TypeApprovalNumber;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] public char[] IssuingCountry;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] FamilyName;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] GivenNames;
		public Date DateOfBirth;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] PlaceOfBirth;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] public char[] Nationality;
		public char Gender;
		public Date DateOfIssue;
		public Date DateOfExpiry;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] IssuingAuthority;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] AdministrativeNumber;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] LicenseNumber;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] NormalPlaceOfResidence;
		public Int32 VehicleCategoryCount;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_VEHICLE_CATEGORIES)] public EDLVehicleCategory[] VehicleCategories;
	}
	/// <summary>
	/// Category, Code and Sign share EDL_MAX_CATEGORY_TEXT_LENGTH, while Value uses
	/// EDL_MAX_TEXT_LENGTH. The two inline dates sit between Category and Code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct EDLVehicleCategory
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_CATEGORY_TEXT_LENGTH)] public char[] Category;
		public Date DateOfIssue;
		public Date DateOfExpiry;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_CATEGORY_TEXT_LENGTH)] public char[] Code;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_CATEGORY_TEXT_LENGTH)] public char[] Sign;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=Constants.EDL_MAX_TEXT_LENGTH)] public char[] Value;
	}
	/// <summary>
	/// Six inline Box structs and a BoxArray come first, followed by interleaved Int32, byte and
	/// float fields. The two autoCapture arrays hold four Int32 values each, 16 bytes apiece,
	/// inline.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct DocDetectSettings
	{
		public Box box;
		public Box boxb;
		public Box boxc;
		public Box boxd;
		public Box boxDetectInsert;
		public Box boxDetectRemove;
		public BoxArray boxes;
		public Int32 numBoxes;
		public Int32 boxesRequired;
		public Int32 flashIllum;
		public Int32 boxesWhiteThresh;
		public Int32 delay;
		public Int32 bottom;
		public Int32 left;
		public byte locateTop;
		public Int32 activeVideoWhiteThresh;
		public Int32 darkMovementThreshInitial;
		public Int32 darkMovementThreshIncrease;
		public Int32 darkMovementHistoryCycles;
		public Int32 darkMovementPixelChange;
		public Int32 movementThresh;
		public Int32 activeVideoPixelCountThresh;
		public byte findDarkObjects;
		public Int32 darkObjectsDrop;
		public Int32 darkObjectsMax;
		public byte detectDuringRF;
		public Int32 activeReaderBottomOffset;
		public byte useFirstImageCapturedForLocate;
		public byte useIRForDetect;
		public byte useBinnedForDetect;
		public Int32 activeReaderWhiteThresh;
		public float searchAreaMultiplier;
		public byte autoInsertDocument;
		public byte cropToLaminate;
		public Int32 darkObjectsSubtract;
		public byte useHardwareAutoCapture;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] public Int32[] autoCaptureLight;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] public Int32[] autoCaptureLightFlag;
		public byte darkObjectsRequireMovement;
		public Int32 darkObjectsChange;
		public Int32 darkObjectsIRModifier;
		public Int32 darkObjectsIRExpIncrease;
		public float searchAreaMultiplierDarkObjects;
		public Int32 darkObjectFoundMovementThresh;
	}
	/// <summary>
	/// readerLogLevel is private yet still fills 4 bytes between maxLogFileSize and maxLogFiles;
	/// without it, the last two fields would move 4 bytes earlier. Seven 4-byte fields and one I1
	/// bool make 29 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct LoggingSettings
	{
		public Int32 logLevel;
		public uint logMask;
		public uint flushLogFileMaxLines;
		public TORRADORReaderLoggingStrategy loggingStrategy;
		public uint maxLogFileSize;
		private int readerLogLevel;
		public uint maxLogFiles;
		[MarshalAs(UnmanagedType.I1)] public bool monthDayYearOrder;
	}
	/// <summary>
	/// Fifteen 4-byte fields fill bytes 0 to 59, after which one-byte bools push later ints off
	/// 4-byte boundaries. barcodeThreads sits at 64, scaleDownBarcodeDPI at 71 and faceFindLevel at
	/// 81, for 85 bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct ImgSettings
	{
		public Int32 maxBlack;
		public Int32 peakstart;
		public Int32 edgetol;
		public Int32 threshhgt;
		public float tLighter;
		public float tDarker;
		public float tNormal;
		public float tSpanish;
		public Int32 left;
		public Int32 bottom;
		public Int32 twidth;
		public Int32 theight;
		public Int32 debarrelImages;
		public Int32 rotateCodeline;
		public Int32 useVisibleForBarcode;
		[MarshalAs(UnmanagedType.I1)] public bool allowGlareDetection;
		[MarshalAs(UnmanagedType.I1)] public bool checkVisibleOcr;
		[MarshalAs(UnmanagedType.I1)] public bool alignTopBottom;
		[MarshalAs(UnmanagedType.I1)] public bool faceFind;
		public Int32 barcodeThreads;
		[MarshalAs(UnmanagedType.I1)] public bool faceFindPassport;
		[MarshalAs(UnmanagedType.I1)] public bool useAmbientForBarcodeDarkObjects;
		[MarshalAs(UnmanagedType.I1)] public bool enhancedDarkObjectBarcodeDecoding;
		public Int32 scaleDownBarcodeDPI;
		public Int32 enhancedOCR;
		[MarshalAs(UnmanagedType.I1)] public bool useBinnedForCapture;
		[MarshalAs(UnmanagedType.I1)] public bool cropBarcodeImage;
		public Int32 faceFindLevel;
	}
	/// <summary>
	/// An int, two one-byte bools and an int make 10 bytes; the trailing field named unused still
	/// occupies its 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct LedSettings
	{
		public Int32 puDocumentStatusLedTimeout;
		[MarshalAs(UnmanagedType.I1)] public bool puEnableLegacyProgressLed;
		[MarshalAs(UnmanagedType.I1)] public bool puEnableLegacyReadyLed;
		public Int32 unused;
	}
	// end of Global Structs
}
