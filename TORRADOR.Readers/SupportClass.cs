/*
 * Declares managed mirrors of native records that are exchanged with native code through the
 * platform marshaller. The records cover health-certificate claims, VDSNC and VDSNE records with
 * their vaccination, test, recovery and visa parts, and mDL records with per-element status,
 * authentication results, biometric templates and device-engagement options. Every struct uses
 * sequential layout with one-byte packing, so fields follow each other with no padding, and the
 * declared order, types and SizeConst values form the binary contract. Larger records embed the
 * smaller ones by value, so their sizes add up inline. Enums marshal as 4-byte integers, and their
 * explicit values are shared with native code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TORRADOR.Readers.Interop;
using Microsoft.Win32;

namespace TORRADOR.Readers
{
    /// <summary>
    /// Pack = 1 removes all padding, so a 4-byte int may start at any offset. Inserting, removing
    /// or reordering a field shifts every later offset and corrupts the copy from native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_HealthCertificateClaim
    {
        /// <summary>
        /// Raw integer code as delivered natively; nothing here maps its values, so keep it an int.
        /// </summary>
        public int Algorithm;

        /// <summary>
        /// Count of the meaningful leading bytes in KeyIdentifier. The array is always marshalled
        /// at its full DGC_CWT_KID_LEN size, so bytes past this count carry no data.
        /// </summary>
        public int KeyIdentifierLen;

        /// <summary>
        /// ByValTStr stores the text inline as a fixed buffer. With the struct's default ANSI
        /// character set, SizeConst counts bytes including the terminating null, so at most
        /// SizeConst - 1 characters survive marshalling to native memory. Longer text is cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.DGC_CWT_VERSION_LEN)]
        public string Version;

        /// <summary>
        /// ByValArray embeds exactly SizeConst bytes inline. When marshalling to native, the
        /// managed array must have that many elements, or the marshaller throws.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.DGC_CWT_KID_LEN)]
        public byte[] KeyIdentifier;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.DGC_CWT_ISSUER_LEN)]
        public string Issuer;

        /// <summary>
        /// Both timestamps are carried as text in buffers of the same length, so any date
        /// comparison has to parse them first.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.DGC_CWT_TIMESTAMP_LEN)]
        public string IssueTime;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.DGC_CWT_TIMESTAMP_LEN)]
        public string ExpiryTime;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.DGC_CWT_HCERT_LEN)]
        public string HealthCertificate;

        /// <summary>
        /// I1 makes the bool one byte. Without it a bool field marshals as a 4-byte Win32 BOOL, and
        /// the struct's native size would grow by three bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool DateRangeValid;
    }

    /// <summary>
    /// Zero is eDV_False, so a default or zeroed value reads as a negative answer, not as
    /// eDV_NotRequested (-2) or eDV_None (-1). Check for the negative values explicitly.
    /// </summary>
    public enum eDV_RequestAgeOverNNResult
    {
        eDV_NotRequested = -2,
        eDV_None = -1,
        eDV_False = 0,
        eDV_True = 1,
    }

    /// <summary>
    /// All three proof records are embedded by value one after another. The struct therefore always
    /// reserves room for vaccination, test and recovery data at once, whichever one is filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNCData
    {
        /// <summary>
        /// Buffer size written as the literal 40 rather than a Constants value. Changing it moves
        /// every field after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string Type;

        public int Version;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_THREE_LETTER_CODE_LEN)]
        public string IssuingCountry;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string SignatureAlgorithm;

        /// <summary>
        /// Fixed-size certificate buffer. Here the length field follows the buffer, unlike the
        /// claim struct where the length comes first; either way the order must match the native
        /// record.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.VDSNC_CERT_LEN)]
        public byte[] SignerCertificate;

        /// <summary>
        /// Number of valid leading bytes in SignerCertificate; the rest of the buffer is padding
        /// from the fixed size.
        /// </summary>
        public int SignerCertificateLen;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.VDSNC_SIG_LEN)]
        public byte[] SignatureValue;

        /// <summary>
        /// Number of valid leading bytes in SignatureValue.
        /// </summary>
        public int SignatureValueLen;

        /// <summary>
        /// The vaccination record embeds its full event array, and each event embeds its full
        /// details array. Sizes therefore multiply: VDSNC_MAX_VACCINATION_EVENTS times
        /// VDSNC_MAX_VACCINATION_EVENT_DETAILS detail records are reserved inside this one field.
        /// </summary>
        public eDV_VDSNC_ProofOfVaccination PoV;

        public eDV_VDSNC_ProofOfTest PoT;

        public eDV_VDSNC_ProofOfRecovery PoR;
    }

    /// <summary>
    /// Text-only record with no counters. Each value ends at the first null inside its own fixed
    /// buffer, and an absent value reads back as an empty string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNC_ProofOfRecovery
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_UVCI_LEN)]
        public string URCI;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string CertificateValidFrom;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string CertificateValidUntil;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_NAME_LEN)]
        public string Name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string DateOfBirth;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_THREE_LETTER_CODE_LEN)]
        public string DocType;

        /// <summary>
        /// Same literal 25-byte size as DocNum in eDV_VDSNC_ProofOfTest; the two are independent
        /// declarations and only agree by value.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string DocNum;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_THREE_LETTER_CODE_LEN)]
        public string CountryTestAdministered;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string DateOfFirstPositiveTest;
    }

    /// <summary>
    /// Every field is fixed-length text, so the struct's native size is simply the sum of its
    /// SizeConst values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNC_ProofOfTest
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_UVCI_LEN)]
        public string UTCI;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_NAME_LEN)]
        public string Name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string DateOfBirth;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_THREE_LETTER_CODE_LEN)]
        public string DocType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string DocNum;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_NAME_LEN)]
        public string ProviderName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_THREE_LETTER_CODE_LEN)]
        public string CountryTestAdministered;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string ProviderPhone;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_EMAIL_LEN)]
        public string ProviderEmail;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_ADDRESS_LEN)]
        public string ProviderAddress;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_TIMESTAMP_LEN)]
        public string SampleCollectionTime;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_TIMESTAMP_LEN)]
        public string ReportIssuanceTime;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string TestType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string TestResult;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string TestMethod;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string OptionalTestData;
    }
    /// <summary>
    /// Identity text fields are followed by a counted, fixed-capacity array of vaccination events.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNC_ProofOfVaccination
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_UVCI_LEN)]
        public string UVCI;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string CertificateValidFrom;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string CertificateValidUntil;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_NAME_LEN)]
        public string Name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string DateOfBirth;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string TravelDocumentNumber;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_ADDITIONAL_IDENTIFIER_LEN)]
        public string AdditionalIdentifier;

        /// <summary>
        /// Under the default ANSI character set a char field marshals as one byte; a Unicode
        /// character set would make it two bytes and shift all later fields.
        /// </summary>
        public char Sex;

        /// <summary>
        /// Number of entries in VaccinationEvents that hold data. The array always has
        /// VDSNC_MAX_VACCINATION_EVENTS elements, so iterate only up to this count.
        /// </summary>
        public int NumVaccinationEvents;

        /// <summary>
        /// Each element is embedded in full, nested arrays included. The managed array must contain
        /// exactly SizeConst elements when marshalled to native.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.VDSNC_MAX_VACCINATION_EVENTS)]
        public eDV_VDSNC_VaccinationEvent_WHO[] VaccinationEvents;
    }

    /// <summary>
    /// One dose entry. Dates stay as text in VDSNC_DATE_LEN buffers, and the dose number is a plain
    /// 4-byte int.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNC_VaccinationEventDetails_WHO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string DateOfVaccination;

        public int DoseNumber;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_THREE_LETTER_CODE_LEN)]
        public string CountryAdministered;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string AdministeringCenter;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string BatchNumber;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_DATE_LEN)]
        public string DateOfNextDose;
    };

    /// <summary>
    /// Product and disease codes are held as text, followed by a counted, fixed-capacity list of
    /// dose details.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNC_VaccinationEvent_WHO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_EXT_CODE_LEN)]
        public string VaccineOrProphylaxis;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_GROUP_CODE_LEN)]
        public string VaccineProduct;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_GROUP_CODE_LEN)]
        public string VaccineManufacturer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_GROUP_CODE_LEN)]
        public string VaccineMarketAuthorizationHolder;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNC_EXT_CODE_LEN)]
        public string TargetedDiseaseOrAgent;

        /// <summary>
        /// Number of used entries in VaccinationDetails, out of
        /// VDSNC_MAX_VACCINATION_EVENT_DETAILS.
        /// </summary>
        public int NumVaccinationDetails;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.VDSNC_MAX_VACCINATION_EVENT_DETAILS)]
        public eDV_VDSNC_VaccinationEventDetails_WHO[] VaccinationDetails;
    }

    /// <summary>
    /// Header, a length-prefixed signature buffer and the visa body, laid out in exactly this
    /// order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNEData
    {
        public eDV_VDSNEHeader Header;

        /// <summary>
        /// Number of valid leading bytes in Signature. It precedes the buffer in the layout.
        /// </summary>
        public int SignatureLen;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.VDSNE_SIG_LEN)]
        public byte[] Signature;

        public eDV_VDSNE_Visa Visa;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNEHeader
    {
        /// <summary>
        /// Single byte. Widening it to int would move every later header field by three bytes.
        /// </summary>
        public byte Version;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNE_THREE_LETTER_CODE_LEN)]
        public string IssuingCountry;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNE_TWO_LETTER_CODE_LEN)]
        public string SignerCountryCode;

        /// <summary>
        /// Literal 3-byte buffer, so at most two characters plus the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string SignerCommonName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNE_CERT_REF_LEN)]
        public string SignerCertRef;

        /// <summary>
        /// Raw 32-bit unsigned values; nothing here converts them to dates.
        /// </summary>
        public uint DocumentIssueDate;

        public uint SignatureCreationDate;

        /// <summary>
        /// Two single-byte codes that close the header; with Pack = 1 they sit directly after the
        /// uint fields.
        /// </summary>
        public byte DocumentFeatureDefinitionReference;

        public byte DocumentTypeCategory;
    }

    /// <summary>
    /// Two code lines, then single-byte counts, the passport number and two length-prefixed byte
    /// buffers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_VDSNE_Visa
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNE_MAX_CODELINE_LENGTH)]
        public string MRZA;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNE_MAX_CODELINE_LENGTH)]
        public string MRZB;

        /// <summary>
        /// Each of these four counts is one byte, so it ranges from 0 to 255.
        /// </summary>
        public byte NumberOfEntries;

        public byte DurationOfStayDays;
        
        public byte DurationOfStayMonths;

        public byte DurationOfStayYears;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.VDSNE_PASSPORT_NUM_LEN)]
        public string PassportNumber;

        /// <summary>
        /// Number of valid leading bytes in VisaType.
        /// </summary>
        public int VisaTypeLen;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.VDSNE_VISA_TYPE_LEN)]
        public byte[] VisaType;

        /// <summary>
        /// Number of valid leading bytes in AdditionalFeature.
        /// </summary>
        public int AdditionalFeatureLen;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.VDSNE_ADDITIONAL_FEATURE_LEN)]
        public byte[] AdditionalFeature;
    }

    /// <summary>
    /// Zero is eDV_mDLAS_NotPerformed, so a zeroed status means the check did not run rather than
    /// that it failed (-1).
    /// </summary>
    public enum eDV_mDLAuthStatus
    {
        eDV_mDLAS_Failed = -1,
        eDV_mDLAS_NotPerformed = 0,
        eDV_mDLAS_Success = 1
    }

    /// <summary>
    /// Members run from 0 to 20, so eDV_mDLBDT_Count = 21 equals the number of real types. The
    /// BiometricTemplatesStatus array in eDV_mDLDataStatus is sized with the literal 21, which does
    /// not follow Count when a type is added.
    /// </summary>
    public enum eDV_mDLBiometricDataType
    {
        eDV_mDLBDT_NoValueAvailable = 0,
        eDV_mDLBDT_MultipleBiometricTypes = 1,
        eDV_mDLBDT_Face = 2,
        eDV_mDLBDT_Voice = 3,
        eDV_mDLBDT_Finger = 4,
        eDV_mDLBDT_Iris = 5,
        eDV_mDLBDT_Retina = 6,
        eDV_mDLBDT_HandGeometry = 7,
        eDV_mDLBDT_SignatureSign = 8,
        eDV_mDLBDT_Keystroke = 9,
        eDV_mDLBDT_LipMovement = 10,
        eDV_mDLBDT_ThermalFace = 11,
        eDV_mDLBDT_ThermalHand = 12,
        eDV_mDLBDT_Gait = 13,
        eDV_mDLBDT_BodyOdor = 14,
        eDV_mDLBDT_Dna = 15,
        eDV_mDLBDT_Ear = 16,
        eDV_mDLBDT_FingerGeometry = 17,
        eDV_mDLBDT_PalmGeometry = 18,
        eDV_mDLBDT_VeinPattern = 19,
        eDV_mDLBDT_FootPrint = 20,
        /// <summary>
        /// Sentinel count value, not a biometric type; do not send it as a request type.
        /// </summary>
        eDV_mDLBDT_Count = 21,
    }

    /// <summary>
    /// A single template occupies a 50000-byte inline buffer. Length gives how many leading bytes
    /// are valid, and the whole buffer is copied on every marshal.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLBiometricTemplateData
    {
        public eDV_mDLBiometricDataType Type;

        public int Length;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50000)]
        public byte[] Data;
    }

    /// <summary>
    /// Pairs a request option with the biometric type it applies to. Both enums are zero by
    /// default, so an unset request means do not request, with no value available.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLBiometricTemplateRequest
    {
        public eDV_mDLRequestOption RequestOption;

        public eDV_mDLBiometricDataType RequestType;
    }

    /// <summary>
    /// Per-type outcome. Status 0 means not requested; ErrorCode is a raw native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLBiometricTemplateStatus
    {
        public eDV_mDLBiometricDataType Type;

        public eDV_mDLElementStatus Status;

        public int ErrorCode;
    }

    /// <summary>
    /// The three leading indicators are ints, so each takes 4 bytes to match the native layout,
    /// unlike the one-byte bool in the claim struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLBleOptions
    {
        public int Available;
        public int PeripheralServerModeSupported;
        public int CentralClientModeSupported;

        /// <summary>
        /// Fixed 16-byte buffers, always marshalled in full.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] PeripheralServerModeUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] CentralClientModeUUID;

        /// <summary>
        /// Fixed six-byte buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] PeripheralServerModeAddress;

        /// <summary>
        /// Up to 64 bytes; IdentLength, which follows, gives how many are valid.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Ident;

        public int IdentLength;
    }

    /// <summary>
    /// This struct is large: it carries the photo buffer, the driving-privileges array with nested
    /// codes, and a 50000-byte signature buffer inline. Each transfer copies all of these in full,
    /// whatever the length fields say.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLData
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string FamilyName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string GivenName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string BirthDate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string IssueDate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string ExpiryDate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_COUNTRY_CODE_LEN)]
        public string IssuingCountry;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string IssuingAuthority;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string DocumentNumber;

        /// <summary>
        /// Only the first PhotoLen bytes are image data.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.MDL_PHOTO_LEN)]
        public byte[] Photo;

        public int PhotoLen;

        /// <summary>
        /// Fixed-capacity array of MDL_MAX_DRIVING_PRIVILEGES entries; DrivingPrivilegesCount gives
        /// how many are filled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.MDL_MAX_DRIVING_PRIVILEGES)]
        public eDV_mDLDrivingPrivileges[] DrivingPrivileges;

        public int DrivingPrivilegesCount;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_COUNTRY_SIGN_LEN)]
        public string UnDistinguishedSign;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string AdminNumber;

        /// <summary>
        /// Raw integers with no unit or code mapping here.
        /// </summary>
        public int Sex;

        public int Height;

        public int Weight;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_COLOR_LEN)]
        public string EyeColor;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_COLOR_LEN)]
        public string HairColor;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string BirthPlace;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string ResidentAddress;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string PhotoCaptureDate;

        /// <summary>
        /// Age in years and birth year are plain ints. Whether each was returned is reported in
        /// eDV_mDLDataStatus, not by a special value here.
        /// </summary>
        public int AgeInYears;

        public int AgeBirthYear;

        /// <summary>
        /// Each age-over answer uses eDV_RequestAgeOverNNResult, where 0 means false. Check the
        /// matching status in eDV_mDLDataStatus before trusting a 0.
        /// </summary>
        public eDV_RequestAgeOverNNResult AgeOverNNValue1Result;

        public eDV_RequestAgeOverNNResult AgeOverNNValue2Result;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_JURISDICTION_CODE_LEN)]
        public string IssuingJurisdiction;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_COUNTRY_CODE_LEN)]
        public string Nationality;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string ResidentCity;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string ResidentState;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string ResidentPostalCode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_COUNTRY_CODE_LEN)]
        public string ResidentCountry;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_UTF8_LEN)]
        public string FamilyNameNationalCharacter;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_UTF8_LEN)]
        public string GivenNameNationalCharacter;

        /// <summary>
        /// Same 50000-byte inline size as a biometric template. SignatureUsualMarkLen gives the
        /// valid prefix.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50000)]
        public byte[] SignatureUsualMark;

        public int SignatureUsualMarkLen;

        /// <summary>
        /// Number of entries in BiometricTemplates that hold data.
        /// </summary>
        public int BiometricTemplateCount;

        public eDV_mDLBiometricTemplateData[] BiometricTemplates;
    }

    /// <summary>
    /// The first two checks use eDV_CertCheckStatus; the other five use eDV_mDLAuthStatus, where 0
    /// means not performed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLDataAuthenticationStatus
    {
        public eDV_CertCheckStatus SignerCertCheck;
        
        public eDV_CertCheckStatus SignatureCheck;
        
        public eDV_mDLAuthStatus DataDigestCheck;
        
        public eDV_mDLAuthStatus DocTypeCheck;
        
        public eDV_mDLAuthStatus ValidityInfoCheck;
        
        public eDV_mDLAuthStatus DeviceAuthenticationStatus;
        
        public eDV_mDLAuthStatus ReaderAuthenticationStatus;
    }

    /// <summary>
    /// Holds one status and error-code pair for each data element of eDV_mDLData, in the same
    /// order. Each element of a read can succeed or fail on its own, and a zeroed pair reads as not
    /// requested with error 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLDataStatus
    {
        public eDV_mDLElementStatus FamilyNameStatus;
        public int FamilyNameErrorCode;
        
        public eDV_mDLElementStatus GivenNameStatus;
        public int GivenNameErrorCode;

        public eDV_mDLElementStatus BirthDateStatus;
        public int BirthDateErrorCode;
        
        public eDV_mDLElementStatus IssueDateStatus;
        public int IssueDateErrorCode;
        
        public eDV_mDLElementStatus ExpiryDateStatus;
        public int ExpiryDateErrorCode;
        
        public eDV_mDLElementStatus IssuingCountryStatus;
        public int IssuingCountryErrorCode;
        
        public eDV_mDLElementStatus IssuingAuthorityStatus;
        public int IssuingAuthorityErrorCode;
        
        public eDV_mDLElementStatus DocumentNumberStatus;
        public int DocumentNumberErrorCode;
        
        public eDV_mDLElementStatus PhotoStatus;
        public int PhotoErrorCode;
        
        public eDV_mDLElementStatus DrivingPrivilegesStatus;
        public int DrivingPrivilegesErrorCode;
        
        public eDV_mDLElementStatus UnDistinguishedSignStatus;
        public int UnDistinguishedSignErrorCode;
        
        public eDV_mDLElementStatus AdminNumberStatus;
        public int AdminNumberErrorCode;
        
        public eDV_mDLElementStatus SexStatus;
        public int SexErrorCode;
        
        public eDV_mDLElementStatus HeightStatus;
        public int HeightErrorCode;
        
        public eDV_mDLElementStatus WeightStatus;
        public int WeightErrorCode;
        
        public eDV_mDLElementStatus EyeColorStatus;
        public int EyeColorErrorCode;
        
        public eDV_mDLElementStatus HairColorStatus;
        public int HairColorErrorCode;
        
        public eDV_mDLElementStatus BirthPlaceStatus;
        public int BirthPlaceErrorCode;
        
        public eDV_mDLElementStatus ResidentAddressStatus;
        public int ResidentAddressErrorCode;
        
        public eDV_mDLElementStatus PhotoCaptureDateStatus;
        public int PhotoCaptureDateErrorCode;
        
        public eDV_mDLElementStatus AgeInYearsStatus;
        public int AgeInYearsErrorCode;

        public eDV_mDLElementStatus AgeBirthYearStatus;
        public int AgeBirthYearErrorCode;

        public eDV_mDLElementStatus AgeOverNNValue1ResultStatus;
        public int AgeOverNNValue1ResultErrorCode;

        public eDV_mDLElementStatus AgeOverNNValue2ResultStatus;
        public int AgeOverNNValue2ResultErrorCode;
        
        public eDV_mDLElementStatus IssuingJurisdictionStatus;
        public int IssuingJurisdictionErrorCode;
        
        public eDV_mDLElementStatus NationalityStatus;
        public int NationalityErrorCode;
        
        public eDV_mDLElementStatus ResidentCityStatus;
        public int ResidentCityErrorCode;
        
        public eDV_mDLElementStatus ResidentStateStatus;
        public int ResidentStateErrorCode;
        
        public eDV_mDLElementStatus ResidentPostalCodeStatus;
        public int ResidentPostalCodeErrorCode;
        
        public eDV_mDLElementStatus ResidentCountryStatus;
        public int ResidentCountryErrorCode;
        
        public eDV_mDLElementStatus FamilyNameNationalCharacterStatus;
        public int FamilyNameNationalCharacterErrorCode;

        public eDV_mDLElementStatus GivenNameNationalCharacterStatus;
        public int GivenNameNationalCharacterErrorCode;
        
        public eDV_mDLElementStatus SignatureUsualMarkStatus;
        public int SignatureUsualMarkErrorCode;

        /// <summary>
        /// Sized 21 to match eDV_mDLBDT_Count, giving one slot for each biometric type.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public eDV_mDLBiometricTemplateStatus[] BiometricTemplatesStatus;

        /// <summary>
        /// Number of used entries in BiometricTemplatesStatus.
        /// </summary>
        public int BiometricTemplatesStatusCount;
        
        /// <summary>
        /// Document-level authentication results are embedded by value at the end of the record.
        /// </summary>
        public eDV_mDLDataAuthenticationStatus DataAuthenticationStatus;
    }

    /// <summary>
    /// Raw engagement bytes with their source. Only the first DataLength bytes of the
    /// MAX_MDL_DEVICE_ENGAGEMENT_LENGTH buffer are valid.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLDeviceEngagement
    {
        public eDV_mDLDeviceEngagementType Source;
        
        public int DataLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.MAX_MDL_DEVICE_ENGAGEMENT_LENGTH)]
        public byte[] Data;
    }

    /// <summary>
    /// BLE options are followed immediately by NFC options, both embedded by value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLDeviceEngagementData
    {
        public eDV_mDLBleOptions BluetoothOptions;
        
        public eDV_mDLNfcOptions NfcOptions;
    }

    /// <summary>
    /// Zero is eDV_EngagementUnknown, so an unset Source reads as unknown.
    /// </summary>
    public enum eDV_mDLDeviceEngagementType
    {
        eDV_EngagementUnknown = 0,
        eDV_EngagementBarcode = 1,
        eDV_EngagementNFC = 2
    }

    /// <summary>
    /// Each privilege holds its own fixed array of MDL_MAX_CATEGORY_CODES codes, with CodeCount
    /// giving how many are used.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLDrivingPrivileges
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_CATEGORY_TEXT_LENGTH)]
        public string Category;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_DATE_LEN)]
        public string DateOfIssue;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_DATE_LEN)]
        public string DateOfExpiry;

        public int CodeCount;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.MDL_MAX_CATEGORY_CODES)]
        public eDV_mDLVehicleCategory[] Codes;
    };

    /// <summary>
    /// Zero is eDV_ElementNotRequested, so default status fields mean not requested, not success.
    /// </summary>
    public enum eDV_mDLElementStatus
    {
        eDV_ElementNotRequested = 0,
        eDV_ElementSuccess = 1,
        eDV_ElementError = 2
    }

    /// <summary>
    /// Three 4-byte ints with no padding between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLNfcOptions
    {
        public int Available;

        public int MaximumCommandDataLength;

        public int MaximumResponseDataLength;
    }

    /// <summary>
    /// Zero is eDV_mDLRO_DoNotRequest, so a zeroed request asks for nothing.
    /// </summary>
    public enum eDV_mDLRequestOption
    {
        eDV_mDLRO_DoNotRequest = 0,
        eDV_mDLRO_Request = 1,
        eDV_mDLRO_RequestRetain = 2
    }

    /// <summary>
    /// Three fixed text buffers; Code and Sign share MDL_CATEGORY_TEXT_LENGTH.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_mDLVehicleCategory
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_CATEGORY_TEXT_LENGTH)]
        public string Code;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_CATEGORY_TEXT_LENGTH)]
        public string Sign;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_CATEGORY_VALUE_LENGTH)]
        public string Value;
    }
}
