/*
 * Holds integer length and count limits for the reader interop layer, grouped by data format in
 * regions. Because each value is const, it is copied into every assembly that references it at
 * compile time, so a change here reaches those assemblies only after they are rebuilt.
 */
namespace TORRADOR.Readers.Interop
{
    #region Class Constants

  	/// <summary>
  	/// Internal sealed class with only const members, so its values are read as Constants.NAME
  	/// without creating an instance.
  	/// </summary>
  	sealed class Constants
	{
		public const int MAX_SCAN_DIRECTORY_PATH = 3000 ;

		public const int MAX_CODELINE_LENGTH = 200 ;

		public const int MAX_CODELINE_FIELD_LENGTH = 40 ;

		public const int MAX_DATA_FIELD_LENGTH = 1024 ;

		/// <summary>
		/// At 2710 this is more than twice MAX_DATA_FIELD_LENGTH (1024), so barcode data fields get
		/// their own, wider limit instead of the general one.
		/// </summary>
		public const int MAX_BARCODE_DATA_FIELD_LENGTH = 2710 ;

		/// <summary>
		/// The AAMVA entries are mostly lengths, but AAMVA_MAX_DATA_ELEMENTS is named as a count of
		/// elements, so it limits how many items there are rather than how long one is.
		/// </summary>
		public const int AAMVA_FILE_TYPE_LENGTH = 6 ;

		public const int AAMVA_IIN_LENGTH = 7 ;

		public const int AAMVA_MAX_BUFFER_LENGTH = 3000 ;

		public const int AAMVA_DATA_ID_LENGTH = 4 ;

		public const int AAMVA_SEX_FIELD_LENGTH = 8 ;

		public const int AAMVA_MAX_DATA_ELEMENTS = 64 ;

		public const int MAX_CHECKDIGITDATA_COUNT = 5 ;

		public const int MAX_OPTIONAL_DATA_LENGTH = 40 ;

		public const int MAX_LDB_NAME_LENGTH = 120 ;

		public const int MAX_LDB_ITEM_LIST_LENGTH = 30 ;

		public const int MAX_PERMISSION_FIELD_LENGTH = 100 ;

		public const int EIDAS_DATE_FIELD_LENGTH = 9 ;

		public const int EIDAS_COUNTRY_FIELD_LENGTH = 4 ;

		public const int EIDAS_STREET_FIELD_LENGTH = 100 ;

		public const int EIDAS_CITY_FIELD_LENGTH = 50 ;

		public const int EIDAS_STATE_FIELD_LENGTH = 50 ;

		public const int EIDAS_ZIPCODE_FIELD_LENGTH = 20 ;

		public const int EIDAS_MAX_TEXT_LENGTH = 200 ;

		public const int EIDAS_MAX_RESIDENCE_COUNT = 10 ;

		public const int EDL_MAX_TEXT_LENGTH = 200 ;

		public const int EDL_MAX_CATEGORY_TEXT_LENGTH = 10 ;

		public const int EDL_MAX_VEHICLE_CATEGORIES = 50 ;

		public const int AUTH_FIELD_LENGTH = 1000 ;

		public const int AUTH_MAX_DATA_ITEMS = 100 ;

		public const int FIELD_NAME_MAX_LENGTH = 50 ;

		public const int FIELD_VALUE_MAX_LENGTH = 200 ;

		public const int DATA_FIELDS_MAX_LENGTH = 20 ;

		public const int MAX_FIELD_LIST = 20 ;

        public const int MAX_LETTER_COUNT = 100;

        #region DGC CWT & HCERT Format
        /// <summary>
        /// DGC_CWT_HCERT_LEN at 2000 is far above the other DGC lengths; the next largest is
        /// DGC_HCERT_NAME_LEN at 400.
        /// </summary>
        public const int DGC_CWT_VERSION_LEN = 10;
        public const int DGC_CWT_KID_LEN = 8;
        public const int DGC_CWT_ISSUER_LEN = 5;
        public const int DGC_CWT_TIMESTAMP_LEN = 30;
        public const int DGC_CWT_HCERT_LEN = 2000;
        public const int DGC_HCERT_NAME_LEN = 400;
        public const int DGC_HCERT_DATE_LEN = 15;
        public const int DGC_HCERT_IDENTIFIER_LEN = 100;
        public const int DGC_V_GROUP_CODE_LEN = 50;
        #endregion

        #region VDSNC Format
        public const int VDSNC_UVCI_LEN = 15;
        public const int VDSNC_NAME_LEN = 40;
        public const int VDSNC_DATE_LEN = 15;
        public const int VDSNC_ADDITIONAL_IDENTIFIER_LEN = 25;
        public const int VDSNC_TIMESTAMP_LEN = 30;
        public const int VDSNC_EXT_CODE_LEN = 7;
        public const int VDSNC_GROUP_CODE_LEN = 50;
        public const int VDSNC_MAX_VACCINATION_EVENTS = 20;
        public const int VDSNC_MAX_VACCINATION_EVENT_DETAILS = 20;
        public const int VDSNC_THREE_LETTER_CODE_LEN = 4;
        public const int VDSNC_CERT_LEN = 4000;
        public const int VDSNC_SIG_LEN = 1000;
        public const int VDSNC_EMAIL_LEN = 100;
        public const int VDSNC_ADDRESS_LEN = 200;
        #endregion
        #region DD Format
        /// <summary>
        /// Each DD size carries its value in its name, so changing a value here also means renaming
        /// the constant and its uses to keep name and value in step.
        /// </summary>
        public const int DD_DOCData_SIZE_15 = 15;
        public const int DD_DOCData_SIZE_30 = 30;
        public const int DD_DOCData_SIZE_41 = 41;
        public const int DD_DOCData_SIZE_100 = 100;
        #endregion 

        #region VDSNE Format
        /// <summary>
        /// Each code length is one more than the letter count in its name: three letters gives 4
        /// and two letters gives 3. VDSNC_THREE_LETTER_CODE_LEN also uses 4.
        /// </summary>
        public const int VDSNE_THREE_LETTER_CODE_LEN = 4;
        public const int VDSNE_TWO_LETTER_CODE_LEN   = 3;
        public const int VDSNE_CERT_REF_LEN          = 20;
        public const int VDSNE_SIG_LEN               = 500;
        public const int VDSNE_MAX_CODELINE_LENGTH   = 100;
        public const int VDSNE_PASSPORT_NUM_LEN      = 10;
        public const int VDSNE_VISA_TYPE_LEN         = 4;
        public const int VDSNE_ADDITIONAL_FEATURE_LEN = 254;
        #endregion

        #region mDL Format
        public const int MDL_TEXT_LEN              = 200;
        /// <summary>
        /// Exactly twice MDL_TEXT_LEN (2 × 200 = 400). Changing only one of the two alters that
        /// ratio.
        /// </summary>
        public const int MDL_TEXT_UTF8_LEN         = 400;
        public const int MDL_COLOR_LEN             = 20;
        public const int MDL_DATE_LEN              = 15;
        public const int MDL_TIMESTAMP_LEN         = 30;
        public const int MDL_COUNTRY_CODE_LEN      = 5;
        public const int MDL_JURISDICTION_CODE_LEN = 10;
        public const int MDL_COUNTRY_SIGN_LEN      = 10;
        /// <summary>
        /// At 50000, this is the only limit in the file above VDSNC_CERT_LEN (4000).
        /// </summary>
        public const int MDL_PHOTO_LEN             = 50000;

        public const int MDL_CATEGORY_TEXT_LENGTH       = 10;
        public const int MDL_MAX_CATEGORY_CODES         = 30;
        public const int MDL_MAX_DRIVING_PRIVILEGES     = 50;
        public const int MAX_MDL_DEVICE_ENGAGEMENT_LENGTH = 1024;
        public const int MDL_CATEGORY_VALUE_LENGTH = 50;        
        #endregion
    }

    #endregion

}
