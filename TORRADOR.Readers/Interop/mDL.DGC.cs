/*
 * Declares byte-exact managed layouts for mobile driving licence data and digital green
 * certificate data that native code fills. Both structs are sequential with one-byte packing, and
 * their text fields are fixed-length inline ANSI buffers, so changing a size constant or the field
 * order shifts every later offset. eDV_mDLData embeds large fixed arrays and one raw pointer,
 * while the certificate struct embeds three group structs by value ahead of its text fields.
 */
using System;
using System.Runtime.InteropServices;

namespace TORRADOR.Readers.Interop
{
    #region Structs

    //==================================================================================
    // mDL RELATED
    //==================================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct eDV_mDLData
    {
        /// <summary>
        /// Each ByValTStr of MDL_TEXT_LEN occupies that many bytes inline and yields at most
        /// MDL_TEXT_LEN - 1 characters, the last byte being kept for the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string FamilyName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string GivenName;
        /// <summary>
        /// Dates are kept as 30-byte text, not as DateTime, so parsing them falls to whoever reads
        /// the struct.
        /// </summary>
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
        /// The photo array is always copied at its full MDL_PHOTO_LEN size; PhotoLen is a separate
        /// int and does not limit the copy.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.MDL_PHOTO_LEN)]
        public byte[] Photo;
        public int PhotoLen;
        /// <summary>
        /// Driving privileges are embedded structs, not pointers, so the size of
        /// eDV_mDLDrivingPrivileges times MDL_MAX_DRIVING_PRIVILEGES forms part of this layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.MDL_MAX_DRIVING_PRIVILEGES)]
        public eDV_mDLDrivingPrivileges[] DrivingPrivileges;
        public int DrivingPrivilegesCount;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_COUNTRY_SIGN_LEN)]
        public string UnDistinguishedSign;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MDL_TEXT_LEN)]
        public string AdminNumber;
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
        public int AgeInYears;
        public int AgeBirthYear;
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
        /// 50000 bytes inline make this struct very large; every conversion copies the whole block
        /// regardless of SignatureUsualMarkLen.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50000)]
        public byte[] SignatureUsualMark;            
        public int SignatureUsualMarkLen;
        public int BiometricTemplateCount;
        /// <summary>
        /// Marshalling copies only the pointer value; the templates it refers to stay in native
        /// memory and need their own conversion.
        /// </summary>
        public IntPtr BiometricTemplates;
    }

    //==================================================================================
    // DGC RELATED
    //==================================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct eDV_DigitalGreenCertificateData
    {
        /// <summary>
        /// The three group structs are embedded by value, so their sizes decide where Version and
        /// the following strings start.
        /// </summary>
        public eDV_HealthCertificateClaim CertificateClaim;

        public eDV_DGCVaccinationGroup VaccinationGroup;
        public eDV_DGCTestGroup TestGroup;
        public eDV_DGCRecoveryGroup RecoveryGroup;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string Version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string Surnames;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string StandardizedSurnames;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string Fornames;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string StandardizedFornames;
        /// <summary>
        /// A 15-byte buffer gives at most 14 characters of date text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string DateOfBirth;
    };

    #endregion
}
