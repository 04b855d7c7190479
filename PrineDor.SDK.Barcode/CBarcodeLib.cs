/*
 * Reads a barcode from an image file with the ZXing library and returns either its raw text or a
 * list of titled fields. Both public methods first ask the shared scan device whether barcodes are
 * allowed, then decode the file with the same reader options and log their start and end through
 * that device. For PDF417 codes the text is split into lines whose three-letter prefixes are
 * turned into readable titles by a private lookup. Any other format becomes a single field titled
 * with the format name. Both return 1 when a barcode was decoded and 0 otherwise.
 */
using PrineDor.SDK.Devices;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrineDor.SDK.Barcode
{
    /// <summary>
    /// Holds no state beyond the scan device, so one instance can serve repeated calls on different
    /// image files.
    /// </summary>
    public class CBarcodeLib
    {
        /// <summary>
        /// Each member is a single bit, except the All_1D combination. Results are cast straight
        /// from ZXing.BarcodeFormat, which keeps the number, so a decoded format shows up here as
        /// whichever member has that same numeric value.
        /// </summary>
        public enum eBarcodeType
        {
            AZTEC = 1 << 0,

            CODABAR = 1 << 1,

            CODE_39 = 1 << 2,
            CODE_93 = 1 << 3,
            CODE_128 = 1 << 4,

            DATA_MATRIX = 1 << 5,

            EAN_8 = 1 << 6,
            EAN_13 = 1 << 7,

            ITF = 1 << 8,
            MAXICODE = 1 << 9,

            PDF_417 = 1 << 10,
            QR_CODE = 1 << 11,
            RSS_14 = 1 << 12,
            RSS_EXPANDED = 1 << 13,

            UPC_A = 1 << 14,
            UPC_E = 1 << 15,
            /// <summary>
            /// A mask of the linear formats listed, not a format of its own; a decoded result never
            /// carries this value by itself.
            /// </summary>
            All_1D = CODABAR | CODE_39 | CODE_93 | CODE_128 | EAN_8 | EAN_13 | ITF | RSS_14 | RSS_EXPANDED | UPC_A | UPC_E,
            UPC_EAN_EXTENSION = 1 << 16,
            MSI = 1 << 17,
            PLESSEY = 1 << 18,
            IMB = 1 << 19,
            PHARMA_CODE = 1 << 20
        };
        /// <summary>
        /// One decoded item: for PDF417 a lookup title and the text after its three-letter code,
        /// for other formats the format name and the whole decoded text.
        /// </summary>
        public struct SBarcodeField
        {
            public string Title;
            public string Value;
            public eBarcodeType BarcodeType;
        }

        /// <summary>
        /// Shared by every method for logging and for the barcode-allowed check; a null here makes
        /// the first call throw when it logs.
        /// </summary>
        ScanDeviceLib mScanDevice;

        /// <summary>
        /// The device is stored as given and not checked.
        /// </summary>
        public CBarcodeLib(ScanDeviceLib scanDevice)
        {
            mScanDevice = scanDevice;
        }
        /// <summary>
        /// Returns 1 and sets strBarcodeData to the decoded text when a barcode is found. Returns 0
        /// and sets it to an empty string when none is found. Returns 0 and leaves it untouched
        /// when barcodes are not allowed. Errors from loading or decoding the image are not caught
        /// here.
        /// </summary>
        public int GetBarcodeRawData(string strImageFileName, ref string strBarcodeData)
        {
            mScanDevice.WriteToLog("CBarcodeLib:GetBarcodeRawData Starts", ScanDeviceLib.eLogType.INFORMATION);

            int iGetBarcodeRawData = 0;

            // When the device refuses barcodes, the image file is never opened.
            if (mScanDevice.GetIsBarcodeAllowed() == true)
            {
                // TryHarder trades speed for a more thorough search. Start and stop characters are
                // dropped from Codabar text. PureBarcode false lets the barcode sit anywhere
                // inside a larger photo.
                ZXing.BarcodeReader barcodeReader = new ZXing.BarcodeReader();
                barcodeReader.Options.TryHarder = true;
                barcodeReader.Options.ReturnCodabarStartEnd = false;
                barcodeReader.Options.PureBarcode = false;

                // The file is loaded into memory and released by the Dispose call once decoding is
                // finished.
                Bitmap photo = (Bitmap)Bitmap.FromFile(strImageFileName);

                // Decode yields at most one result, so if an image holds several barcodes, only
                // the one ZXing reports is used.
                ZXing.Result barcodeResult = barcodeReader.Decode(photo);

                if (barcodeResult != null)
                {
                    iGetBarcodeRawData = 1;

                    strBarcodeData = barcodeResult.Text;

                }
                else
                {
                    // A miss clears any value the caller passed in, so stale text cannot be
                    // mistaken for a new read.
                    strBarcodeData = "";
                }
                photo.Dispose();
            }
            else
            {
                mScanDevice.WriteToLog("CBarcodeLib:GetBarcodeRawData Barcode NOT Allowed", ScanDeviceLib.eLogType.INFORMATION);
            }

            mScanDevice.WriteToLog("CBarcodeLib:GetBarcodeRawData Ends", ScanDeviceLib.eLogType.INFORMATION);

            return iGetBarcodeRawData;
        }
        /// <summary>
        /// Fills sBarcodeFields and returns 1 when a barcode is decoded, even if no field survives
        /// filtering, in which case the array is empty. When nothing is decoded or barcodes are not
        /// allowed, it returns 0 and the caller's array is not assigned.
        /// </summary>
        public int GetBarcodeFields(string strImageFileName, ref SBarcodeField[] sBarcodeFields)
        {
            mScanDevice.WriteToLog("CBarcodeLib:GetBarcodeFields Starts", ScanDeviceLib.eLogType.INFORMATION);

            int iGetBarcodeFields = 0;

            if (mScanDevice.GetIsBarcodeAllowed() == true)
            {
                ZXing.BarcodeReader barcodeReader = new ZXing.BarcodeReader();
                barcodeReader.Options.TryHarder = true;
                barcodeReader.Options.ReturnCodabarStartEnd = false;
                barcodeReader.Options.PureBarcode = false;

                Bitmap photo = (Bitmap)Bitmap.FromFile(strImageFileName);

                ZXing.Result barcodeResult = barcodeReader.Decode(photo);

                if (barcodeResult != null)
                {
                    List<SBarcodeField> lstFields = new List<SBarcodeField>();
                    // Only PDF417 text is parsed into separate fields by code; every other format
                    // is kept whole.
                    if (barcodeResult.BarcodeFormat == ZXing.BarcodeFormat.PDF_417)
                    {
                        if (barcodeResult != null)
                        {
                            // Inserting a line break puts DAQ at the start of its own line when it
                            // directly follows DL. For example "DLDAQ123\r\nDCSSMITH" becomes the
                            // lines "DL", "DAQ123", "", "DCSSMITH". Splitting on both '\r' and
                            // '\n' leaves empty entries between CR LF pairs.
                            string[] lines = barcodeResult.Text.Replace("DLDAQ", "DL\nDAQ").Split('\n', '\r');

                            foreach (string line in lines)
                            {
                                // A line needs a three-character code plus at least one data
                                // character. This skips empty entries and bare codes, so strData
                                // is never empty here.
                                if (line.Length > 3)
                                {
                                    SBarcodeField sField = new SBarcodeField();
                                    string strCode = line.Substring(0, 3);
                                    string strData = line.Substring(3);
                                    // Every field from one barcode gets the same type, the PDF417
                                    // value.
                                    sField.BarcodeType = (eBarcodeType)barcodeResult.BarcodeFormat;
                                    sField.Title = ConvertBCCodetoFieldRTitle(strCode);
                                    sField.Value = strData;

                                    // Lines whose code is not in the lookup get an empty title and
                                    // are dropped, so unknown codes never reach the caller.
                                    if ((sField.Title != "") && (sField.Value != ""))
                                    {
                                        lstFields.Add(sField);
                                    }
                                }
                            }
                            if (lstFields != null)
                            {
                                sBarcodeFields = lstFields.ToArray();
                            }
                            else
                            {
                                sBarcodeFields = null;
                            }
                        }
                        else
                        {
                            sBarcodeFields = null;
                        }
                    }
                    else
                    {
                        // Non-PDF417 formats yield at most one field holding the full decoded
                        // text.
                        SBarcodeField sField = new SBarcodeField();
                        sField.BarcodeType = (eBarcodeType)barcodeResult.BarcodeFormat;
                        sField.Value = barcodeResult.Text;
                        // The title is the ZXing format name with " = " appended, e.g. "QR_CODE =
                        // ", so it is never empty; only an empty decoded text drops the field.
                        sField.Title = barcodeResult.BarcodeFormat.ToString() + " = ";
                        if ((sField.Title != "") && (sField.Value != ""))
                        {
                            lstFields.Add(sField);
                        }
                        if (lstFields != null)
                        {
                            sBarcodeFields = lstFields.ToArray();
                        }
                        else
                        {
                            sBarcodeFields = null;
                        }
                    }

                    // Set for any decoded barcode, including PDF417 text where no line matched a
                    // known code.
                    iGetBarcodeFields = 1;
                }
                photo.Dispose();
            }
            else
            {
                mScanDevice.WriteToLog("CBarcodeLib:GetBarcodeFields Barcode NOT Allowed", ScanDeviceLib.eLogType.INFORMATION);
            }

            mScanDevice.WriteToLog("CBarcodeLib:GetBarcodeFields Ends", ScanDeviceLib.eLogType.INFORMATION);

            return iGetBarcodeFields;
        }

        /// <summary>
        /// Maps a three-letter code to a display title, or to an empty string when the code is
        /// unknown; GetBarcodeFields relies on that empty string to filter lines. It logs on every
        /// call, so one barcode writes two log entries per line that reaches it.
        /// </summary>
        private string ConvertBCCodetoFieldRTitle(string strCode)
        {
            mScanDevice.WriteToLog("CBarcodeLib:ConvertBCCodetoFieldRTitle Starts", ScanDeviceLib.eLogType.INFORMATION);
            
            string strReturnValue = "";

            // Matching is exact and case-sensitive, so "daq" or a code with stray spaces falls
            // through to the default.
            switch (strCode)
            {
                case "DAQ":
                    strReturnValue = "ID Number";
                    break;
                case "DAY":
                    strReturnValue = "Eye Color";
                    break;
                case "DAU"://Height
                    strReturnValue = "Height";
                    break;
                case "DAX"://Weight (kilograms)
                    strReturnValue = "Weight (kilograms)";
                    break;
                case "DAW"://Weight (pounds)
                    strReturnValue = "Weight (pounds)";
                    break;
                case "DAG"://Address – Street
                    strReturnValue = "Address – Street";
                    break;
                case "DAZ"://Hair Color
                    strReturnValue = "Hair Color";
                    break;
                case "DAJ":
                    strReturnValue = "Jurisdiction Code";
                    break;
                case "DAH"://Address – Street 2
                    strReturnValue = "Address – Street 2";
                    break;
                case "DAC":
                    strReturnValue = "First Name";
                    break;
                case "DAD":
                    strReturnValue = "Middle Name";
                    break;
                case "DAI"://Address – City
                    strReturnValue = "Address – City";
                    break;
                case "DAK"://Zip Code
                    strReturnValue = "Zip Code";
                    break;
                case "DCI"://Place Of Birth
                    strReturnValue = "Place Of Birth";
                    break;
                case "DCA"://Vehicle Class
                    strReturnValue = "Vehicle Class";
                    break;
                case "DBA"://Expiration Date
                    strReturnValue = "Expiration Date";
                    break;
                case "DBD"://Issue Date
                    strReturnValue = "Issue Date";
                    break;
                case "DDG"://Middle Name Truncation
                    strReturnValue = "Middle Name Truncation";
                    break;
                case "DCS"://Last Name
                    strReturnValue = "Last Name";
                    break;
                case "DDD"://Limited Duration Document Indicator
                    strReturnValue = "Limited Duration Document Indicator";
                    break;
                case "DDI"://Under 19 Until
                    strReturnValue = "Under 19 Until";
                    break;
                case "DDK"://Organ Donor Indicator
                    strReturnValue = "Organ Donor Indicator";
                    break;
                case "DDF"://First Name Truncation
                    strReturnValue = "First Name Truncation";
                    break;
                case "DDB"://Card Revision Date
                    strReturnValue = "Card Revision Date";
                    break;
                case "DDC"://HAZMAT Endorsement Expiration Date
                    strReturnValue = "HAZMAT Endorsement Expiration Date";
                    break;
                case "DCF"://Audit Number
                    strReturnValue = "Audit Number";
                    break;
                case "DCG":
                    strReturnValue = "Country";
                    break;
                case "DDH"://Under 18 Until
                    strReturnValue = "Under 18 Until";
                    break;
                case "DDL"://Veteran Indicator
                    strReturnValue = "Veteran Indicator";
                    break;
                case "DDE"://Last Name Truncation
                    strReturnValue = "Last Name Truncation";
                    break;
                case "DCB":
                    strReturnValue = "Restriction Codes";
                    break;
                case "DDJ"://Under 21 Until
                    strReturnValue = "Under 21 Until";
                    break;
                case "DCE"://Weight
                    strReturnValue = "Weight";
                    break;
                case "DCJ":
                    strReturnValue = "Audit Information";
                    break;
                case "DCD":
                    strReturnValue = "Endorsement Codes";
                    break;
                case "DCK"://Inventory Control Number
                    strReturnValue = "Inventory Control Number";
                    break;
                case "DCL"://Race
                    strReturnValue = "Race";
                    break;
                case "DCM"://Vehicle Classification
                    strReturnValue = "Vehicle Classification";
                    break;
                case "DCP"://Vehicle Classification Description
                    strReturnValue = "Vehicle Classification Description";
                    break;
                case "DCN"://Standard Endorsement Code
                    strReturnValue = "Standard Endorsement Code";
                    break;
                case "DCR"://Restriction Code Description
                    strReturnValue = "Restriction Code Description";
                    break;
                case "DCO"://Standard Restriction Code
                    strReturnValue = "Standard Restriction Code";
                    break;
                case "DCQ"://Endorsement Code Description
                    strReturnValue = "Endorsement Code Description";
                    break;
                case "DCT"://AKA First Name
                    strReturnValue = "AKA First Name";
                    break;
                case "DBS"://AKA Suffix Name
                    strReturnValue = "AKA Suffix Name";
                    break;
                case "DBB"://Date of Birth
                    strReturnValue = "Date of Birth";
                    break;
                // Gives the same title as DCT, so two fields from one barcode can share a title
                // and titles cannot serve as unique keys.
                case "DBG"://AKA First Name
                    strReturnValue = "AKA First Name";
                    break;
                case "DDA"://Compliance Type
                    strReturnValue = "Compliance Type";
                    break;
                case "DBC"://Sex
                    strReturnValue = "Sex";
                    break;
                case "DCU"://Name Suffix
                    strReturnValue = "Name Suffix";
                    break;
                case "DBN"://AKA Last Name
                    strReturnValue = "AKA Last Name";
                    break;
                // Unknown codes keep the empty string set before the switch.
                default:
                    break;
            }

            mScanDevice.WriteToLog("CBarcodeLib:ConvertBCCodetoFieldRTitle Ends", ScanDeviceLib.eLogType.INFORMATION);
            
            return strReturnValue;
        }
    }
}
