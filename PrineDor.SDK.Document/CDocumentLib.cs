/*
 * Reads a scanned identity document from an image file and fills an SDocumentInfo with its region,
 * country, state, type, labelled text fields and cropped face and signature images.
 * ProcessDocument drives the flow. AutoDetectDocumentType has DetectAngle run OCR and turn the
 * file itself by quarter turns until the text looks upright; DetectState and keyword scans then
 * pick a US state or Ecuador, a type and a subtype. ProcessDocument routes by region and country
 * to the California or Ecuador parser, which walk the OCR fields in order and label them by
 * keyword and position. Later OCR passes and crops read the rotated file; 1 means success, 0
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PrineDor.SDK.Devices;
using System.Drawing;
using System.Drawing.Drawing2D;
using SOCRField = PrineDor.SDK.OCR.COCRLib.SOCRField;


namespace PrineDor.SDK.Document
{
    /// <summary>
    /// Holds one OCR engine built over the scan device given to the constructor. Every instance
    /// method logs through that device and reads the same image path, so calls on one instance for
    /// one file should not overlap. The two similarity helpers are static and need no instance.
    /// </summary>
    public class CDocumentLib
    {
        /// <summary>
        /// Result record passed by ref through every stage, so nested calls write straight into the
        /// caller's copy. AutoDetectDocumentType replaces it with a fresh value, and the country
        /// parsers give it a new Fields list. Nothing in this class disposes the two bitmaps it
        /// hands back.
        /// </summary>
        public struct SDocumentInfo
        {
            /// <summary>
            /// Starts as NotFound and is set only by the keyword pass in AutoDetectDocumentType. A
            /// US document from any state other than California keeps NotFound, and its state
            /// parser then returns 0.
            /// </summary>
            public eDocumentType DocumentType;

            /// <summary>
            /// Set to "" on detection; Ecuador detection then writes "OldDL", "NewDL", "OldID" or
            /// "NewID". ProcessDocument_Ecuador compares against these exact strings, so a new
            /// subtype must be added in both places. ResetDocumentInfo does not clear it.
            /// </summary>
            public string DocumentSubType;

            /// <summary>
            /// Chooses the parser in ProcessDocument. Detection sets it only to USA, together with
            /// a state, or to South_America, together with Ecuador.
            /// </summary>
            public eDocumentRegion DocumentRegion;

            /// <summary>
            /// Detection sets this only to United_States or Ecuador; every other value stays
            /// NotFound.
            /// </summary>
            public eDocumentCountry DocumentCountry;

            /// <summary>
            /// NotFound means no state was recognised, and AutoDetectDocumentType uses that to
            /// decide whether to look for Ecuador. None is written for Ecuador so that "not
            /// applicable" can be told apart from "not found".
            /// </summary>
            public eDocumentState DocumentState;

            /// <summary>
            /// Each entry has a Label taken from the FieldLabel constants below, plus the cleaned
            /// or rewritten Text and the Score, Aoi and FieldSource of the OCR field it came from.
            /// Entries are added in the order the parser recognised them. The Ecuador status stage
            /// can add several entries under one label.
            /// </summary>
            public List<PrineDor.SDK.OCR.COCRLib.SOCRField> Fields;

            /// <summary>
            /// Crop returned by GetImage. It is null when the crop rectangle falls outside the
            /// image or loading fails.
            /// </summary>
            public Bitmap FaceImage;

            /// <summary>
            /// Signature crop, also null when GetImage fails. The old Ecuador ID layout without a
            /// signature marker never sets it.
            /// </summary>
            public Bitmap SignatureImage;

        }
        /// <summary>
        /// Tracks the best fuzzy score DetectState has seen over every (state, field) pair. A new
        /// value starts with MatchPercentage 0 and Value null, so a pair replaces it only if its
        /// score is strictly higher.
        /// </summary>
        struct SBestMatch
        {
            /// <summary>
            /// State name from DetectState's list, later passed to convertStateToID.
            /// </summary>
            public string Value;
            /// <summary>
            /// Similarity on a 0 to 100 scale from CalculateSimilarityPercentage2. DetectState
            /// accepts it at 80 or above.
            /// </summary>
            public double MatchPercentage;
        }

        /// <summary>
        /// NotFound is -1, so USA is 0 and later members count up from there. ProcessDocument
        /// switches on these values.
        /// </summary>
        public enum eDocumentRegion
        {
            NotFound = -1,
            USA,
            Canada,
            South_America,
            Europe,
            Australia,
            Asia,
            Africa,
            GGeneral_Documents
        }

        /// <summary>
        /// Minor_DL is chosen for a California licence that shows an AGE 18 or AGE 21 line. It
        /// selects a different crop template and keeps the fields from detection instead of running
        /// a second OCR pass.
        /// </summary>
        public enum eDocumentType
        {
            NotFound = -1,
            DL,
            /// <summary>
            /// A licence variant picked only in the California branch of detection.
            /// </summary>
            Minor_DL,
            ID,
            Passport,
   
        }

        /// <summary>
        /// Alabama is fixed at 0, so each later member's value depends on its position.
        /// convertStateToID maps display strings onto these names, so renaming a member means
        /// updating that switch too.
        /// </summary>
        public enum eDocumentState
        {
            /// <summary>
            /// Written on a fresh detection and by ResetDocumentInfo.
            /// </summary>
            NotFound = -1,
            /// <summary>
            /// Used for documents with no state, such as Ecuador, so that detection logic can tell
            /// "not applicable" apart from NotFound.
            /// </summary>
            None = -2,
            Alabama = 0,
            American_Samoa,
            Alaska,
            Arizona,
            Arkansas,
            California,
            Colorado,
            Connecticut,
            Delaware,
            Florida,
            Georgia,
            Guam,
            Hawaii,
            Idaho,
            Illinois,
            Indiana,
            Iowa,
            Kansas,
            Kentucky,
            Louisiana,
            Maine,
            Maryland,
            Massachusetts,
            Michigan,
            Minnesota,
            Mississippi,
            Missouri,
            Montana,
            Nebraska,
            Nevada,
            New_Hampshire,            
            New_Jersey,
            New_Mexico,
            New_York,            
            North_Carolina,
            North_Dakota,
            Ohio,
            Oklahoma,
            Oregon,            
            Pensilvania,
            Puerto_Rico,
            Rhode_Island,
            South_Carolina,
            South_Dakota,            
            Tennessee,            
            Texas,
            Tribal,            
            US_VirginIslands,            
            Utah,
            Vermont,
            Virginia,
            Washington,
            WashingtoDC,
            West_Virginia,
            Wisconsin,
            Wyoming,           
        }

        /// <summary>
        /// Field Label 
        /// </summary>

        public const string FieldLabel_License_Number = "License Number";
        /// <summary>
        /// These strings are stored as SOCRField.Label. Several also serve as stage markers in the
        /// Ecuador parsers' strNext variable, and two are passed to OCR glyph extraction, so
        /// changing a value changes parsing as well as output.
        /// </summary>
        public const string FieldLabel_ID_Number = "ID Number";
        public const string FieldLabel_Full_Name = "Full Name";
        public const string FieldLabel_First_Name = "First Name";
        public const string FieldLabel_Middle_Name = "Middle Name";
        public const string FieldLabel_Last_Name = "Last Name";
        public const string FieldLabel_Last_Name2 = "Last Name 2";
        public const string FieldLabel_Suffix_Name = "Suffix Name";
        public const string FieldLabel_DOB = "Date Of Birth";
        public const string FieldLabel_IssueDate = "Issue Date";
        public const string FieldLabel_ExpireDate = "Expire Date";
        public const string FieldLabel_Address = "Address";
        public const string FieldLabel_City = "City";
        public const string FieldLabel_State = "State";
        public const string FieldLabel_Zip = "Zip";
        /// <summary>
        /// Besides labelling, this value is passed to ExtractTextFromGliph in the California sex
        /// rule and is used as a stage name in the Ecuador parsers.
        /// </summary>
        public const string FieldLabel_Sex = "Sex";
        public const string FieldLabel_POB = "Place Of Birth";
        public const string FieldLabel_POB2 = "Place Of Birth 2";
        public const string FieldLabel_Restrictions = "Restrictions";
        public const string FieldLabel_BloodType = "Blood Type";
        public const string FieldLabel_Place_Of_Voting = "Place Of Voting";
        public const string FieldLabel_Nationality = "Nationality";
        /// <summary>
        /// Also used as a stage name in the old Ecuador ID parser, where it waits for an ESTADO
        /// CIVIL line.
        /// </summary>
        public const string FieldLabel_Status = "Status";
        public const string FieldLabel_Status1 = "Status 1";
        public const string FieldLabel_Status2 = "Status 2";
        public const string FieldLabel_Type = "Type";
        public const string FieldLabel_CardType = "Card Type";
        public const string FieldLabel_DOC_Number = "Document Number";
        public const string FieldLabel_Hair = "Hair";
        public const string FieldLabel_Eyes = "Eyes";
        /// <summary>
        /// The California height rule passes this label text to ExtractTextFromGliph, while it
        /// detects the field by the keyword HGT.
        /// </summary>
        public const string FieldLabel_Height = "Height";
        public const string FieldLabel_Weight = "Weight";
        public const string FieldLabel_Class = "Class";
        public const string FieldLabel_Endorsement = "Endorsement";
        public const string FieldLabel_Limitations = "Limitations";
        public const string FieldLabel_Issuing_Authority = "Issuing Authority";
        public const string FieldLabel_Category = "Category";
        public const string FieldLabel_Donor = "Donor";
        /// <summary>
        /// The California age rule strips "AGE21IN", which is this label with its spaces removed,
        /// so the two stay in step.
        /// </summary>
        public const string FieldLabel_Age21 = "AGE 21 IN";
        public const string FieldLabel_Age18 = "AGE 18 IN";

  
        /// <summary>
        /// NotFound is -1 and Afghanistan is 0. Detection in this class writes only Ecuador and
        /// United_States.
        /// </summary>
        public enum eDocumentCountry
        {
            NotFound = -1,
            Afghanistan,
            Albania,
            Algeria,
            Andorra,
            Angola,
            Antigua_and_Barbuda,
            Argentina,
            Armenia,
            Austria,
            Azerbaijan,
            Bahrain,
            Bangladesh,
            Barbados,
            Belarus,
            Belgium,
            Belize,
            Benin,
            Bhutan,
            Bolivia,
            Bosnia_and_Herzegovina,
            Botswana,
            Brazil,
            Brunei,
            Bulgaria,
            Burkina_Faso,
            Burundi,
            Cabo_Verde,
            Cambodia,
            Cameroon,
            Canada,
            Central_African_Republic,
            Chad,
            Channel_Islands,
            Chile,
            China,
            Colombia,
            Comoros,
            Congo,            
            Costa_Rica,
            Cote_dIvoire,
            Croatia,
            Cuba,
            Cyprus,
            Czech_Republic,
            Denmark,
            Djibouti,
            Dominica,
            Dominican_Republic,
            DR_Congo,            
            Ecuador,
            Egypt,
            El_Salvador,
            Equatorial_Guinea,
            Eritrea,
            Estonia,
            Eswatini,
            Ethiopia,
            Faeroe_Islands,  
            Finland,
            France,
            French_Guiana,
            Gabon,
            Gambia,            
            Georgia,
            Germany,            
            Ghana,
            Gibraltar,
            Greece,
            Grenada,
            Guatemala,
            Guinea,
            Guinea_Bissau,
            Guyana,
            Haiti,
            Holy_See,
            Honduras,
            Hong_Kong,            
            Hungary,
            Iceland,
            India,
            Indonesia,
            Iran,
            Iraq,
            Ireland,
            Isle_of_Man,
            Israel,
            Italy,
            Jamaica,            
            Japan,
            Jordan,
            Kazakhstan,
            Kenya,
            Kuwait,
            Kyrgyzstan,
            Laos,
            Latvia,
            Lebanon,
            Lesotho,
            Liberia,
            Libya,
            Liechtenstein,
            Lithuania,
            Luxembourg,
            Macao,
            Madagascar,
            Malawi,
            Malaysia,
            Maldives,
            Mali,
            Malta,
            Mauritania,
            Mauritius,
            Mayotte,
            Mexico,
            Moldova,
            Monaco,
            Mongolia,
            Montenegro,
            Morocco,
            Mozambique,
            Myanmar,
            Namibia,
            Nepal,
            Netherlands,
            Nicaragua,
            Niger,
            Nigeria,
            North_Korea,
            North_Macedonia,
            Norway,
            Oman,
            Pakistan,
            Panama,
            Paraguay,
            Peru,
            Philippines,
            Poland,
            Portugal,
            Qatar,
            Reunion,            
            Romania,
            Russia,
            Rwanda,
            Saint_Helena,
            Saint_Kitts_and_Nevis,
            Saint_Lucia,
            Saint_Vincent_and_the_Grenadines,
            San_Marino,
            Sao_Tome_and_Principe,
            Saudi_Arabia,
            Senegal,
            Serbia,          
            Seychelles,
            Sierra_Leone,
            Singapore,
            Slovakia,
            Slovenia,
            Somalia,
            South_Africa,
            South_Korea,
            South_Sudan,
            Spain,
            Sri_Lanka,
            State_of_Palestine,
            Sudan,
            Suriname,
            Sweden,
            Switzerland,
            Syria,
            Taiwan,
            Tajikistan,
            Tanzania,
            Thailand,
            The_Bahamas,
            Timor_Leste,
            Togo,           
            Trinidad_and_Tobago,
            Tunisia,
            Turkey,
            Turkmenistan,
            Uganda,
            Ukraine,
            United_Arab_Emirates,
            United_Kingdom,
            United_States,
            Uruguay,
            Uzbekistan,            
            Venezuela,
            Vietnam,
            Western_Sahara,
            Yemen,
            Zambia
        }
        #region Data Members

        /// <summary>
        /// Used for all logging and to build the OCR engine. It must not be null, because every
        /// public path logs through it.
        /// </summary>
        private ScanDeviceLib mScanDevice;

        /// <summary>
        /// Performs the raw OCR passes and the single-box glyph re-reads. It is created once in the
        /// constructor and shared by all methods.
        /// </summary>
        private OCR.COCRLib mCOCRLib;

        private int mRegion;

        private int mCountry;

        private int mState;

        private int mDocumentType;
        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// The OCR engine is built over the same scan device, so both share that device's state and
        /// logging.
        /// </summary>
        public CDocumentLib(ScanDeviceLib scanDevice)
        {
            mScanDevice = scanDevice;
            mCOCRLib= new OCR.COCRLib(mScanDevice);
        }
        #endregion


        /// <summary>
        /// Rotates the image file in place about its centre and saves it back to the same path. The
        /// canvas grows to the bounds of the rotated rectangle, so no corner is cut off. For
        /// example, a 100 by 50 image turned 90 degrees becomes 50 by 100. DetectAngle calls this,
        /// so the file on disk changes as a side effect of detection.
        /// </summary>
        public void RotateImage(string imagePath, float angle)
        {
            using (Bitmap originalImage = new Bitmap(imagePath))
            {
                // Only the size of the bounds is used. The cast truncates each side: a 100 by 50
                // image turned 45 degrees has bounds of about 106.07 by 106.07, giving a 106 by
                // 106 canvas.
                RectangleF rotatedBounds = CalculateRotatedBounds(originalImage, angle);
                using (Bitmap rotatedImage = new Bitmap((int)rotatedBounds.Width, (int)rotatedBounds.Height))
                {
                    // Copies the DPI so the rotated file keeps the resolution of the original.
                    rotatedImage.SetResolution(originalImage.HorizontalResolution, originalImage.VerticalResolution);
                    using (Graphics g = Graphics.FromImage(rotatedImage))
                    {
                        // GDI+ prepends each new transform by default, so drawn points are handled
                        // in reverse order: first shifted so the image centre lies at the origin,
                        // then rotated, then moved to the centre of the new canvas.
                        g.TranslateTransform(rotatedImage.Width / 2f, rotatedImage.Height / 2f);
                        g.RotateTransform(angle);
                        g.TranslateTransform(-originalImage.Width / 2f, -originalImage.Height / 2f);
                        // Drawing at (0,0) under that transform places the rotated image centred
                        // on the canvas.
                        g.DrawImage(originalImage, new PointF(0, 0));
                    }
                    // A Bitmap opened from a file keeps that file locked, so the source must be
                    // released before saving to the same path. The using block disposing it a
                    // second time is allowed.
                    originalImage.Dispose();
                    // Overwrites the file that DetectAngle and the parsers read afterwards.
                    rotatedImage.Save(imagePath);
                }
            }
        }
        /// <summary>
        /// Rotates a rectangle the size of the image about the origin and returns its axis-aligned
        /// bounds. X and Y can be negative; RotateImage reads only Width and Height.
        /// </summary>
        private RectangleF CalculateRotatedBounds(Bitmap image, float angle)
        {
            using Matrix rotationMatrix = new Matrix();
            // The angle is in degrees and positive values turn clockwise in GDI+'s y-down space,
            // matching Graphics.RotateTransform in RotateImage.
            rotationMatrix.Rotate(angle);

            using GraphicsPath path = new GraphicsPath();
            path.AddRectangle(new RectangleF(0, 0, image.Width, image.Height));
            path.Transform(rotationMatrix);
            // GetBounds gives the smallest axis-aligned box around the four transformed corners.
            return path.GetBounds();
        }
        /// <summary>
        /// Decides whether the OCR text is upright, and turns the file 90 degrees and retries when
        /// it is not. nAngle collects the total clockwise turn applied to the file, and the last
        /// OCR result is returned through OCRRawDataFields. It returns false when OCR returns null,
        /// which leaves the file at its current turn, or when all four quarter turns fail.
        /// </summary>
        private bool DetectAngle(string strImage, ref OCR.COCRLib.SOCRField[] OCRRawDataFields, ref int nAngle)
        {
            // Counts fields with at least 5 characters, which are taken as readable text.
            int nTextCounter = 0;
            int nWrongTextCounter = 0;

            // OCR runs again on every try, because the file has just been rotated.
            OCRRawDataFields = mCOCRLib.GetRawDataFields(strImage);
            // A null OCR result ends detection without any further turning.
            if (OCRRawDataFields == null) return false;

            foreach (var field in OCRRawDataFields)
            {
                // A box that is narrower than it is tall suggests sideways text.
                if (field.Aoi.Width < field.Aoi.Height)
                {
                    nWrongTextCounter++;
                }

                if (field.Text.Length >= 5)
                {
                    nTextCounter++;
                }
            }
            // Accepts when more than 8 fields are long and fewer than 5 boxes are tall. For
            // example, 12 long fields with 2 tall boxes passes, while 12 long fields with 6 tall
            // boxes triggers another turn.
            if (nTextCounter > 8 && nWrongTextCounter < 5)
            {
                return true;
            }
            else
            {
                // Trace from nAngle 0: three failed tries bring it to 270, and a fourth failed try
                // brings it to 360 and stops the recursion, after four turns in total.
                nAngle = nAngle + 90;
                // a quarter turn a try; the fourth brings the file back as it was
                RotateImage(strImage, 90);
                // The recursion depth is bounded at four calls, because every failed try adds 90.
                if (nAngle < 360)
                {
                    return DetectAngle(strImage, ref OCRRawDataFields, ref nAngle);
                }

                // Reached only after four failed tries. nAngle is then 360 and OCRRawDataFields
                // holds the result of the last try.
                return false;
            }
        }

        /// <summary>
        /// Returns 1 when a US state or Ecuador is recognised, and 0 otherwise. Document type is
        /// set only for California and Ecuador, so 1 can come back with DocumentType still
        /// NotFound. Any value the caller passed in sDocumentInfo or nAngle is discarded.
        /// </summary>
        private int AutoDetectDocumentType(string strImage, ref SDocumentInfo sDocumentInfo, ref OCR.COCRLib.SOCRField[] OCRRawDataFields, ref int nAngle)
        {
            int nRetVal = 0;

            // DetectAngle adds to this value, so it has to start at zero for the reported angle to
            // be the turn applied in this call.
            nAngle = 0;
            // A fresh struct clears Fields and both images, so nothing from a previous document
            // survives.
            sDocumentInfo = new SDocumentInfo();
            sDocumentInfo.DocumentRegion = eDocumentRegion.NotFound;
            sDocumentInfo.DocumentCountry = eDocumentCountry.NotFound;
            sDocumentInfo.DocumentState = eDocumentState.NotFound;
            sDocumentInfo.DocumentType = eDocumentType.NotFound;
            sDocumentInfo.DocumentSubType = "";

            mScanDevice.WriteToLog("CDocumentLib:AutoDetectDocumentType Starts");

            // Detect Text Angle
            if (DetectAngle(strImage, ref OCRRawDataFields, ref nAngle) == false)
            {
                // Angle detection failed, so the result is 0 with every enum left at NotFound.
                return nRetVal;
            }


            // Guards the scans below against an empty OCR result. In that case 0 is returned.
            if (OCRRawDataFields != null && OCRRawDataFields.Length > 0)
            {

                //Detect State 
                DetectState(ref sDocumentInfo, ref OCRRawDataFields);

                //try to detect Ecuador
                //1- First Try to detect Country by scanning all text fields
                if (sDocumentInfo.DocumentState == eDocumentState.NotFound)
                {
                    // Runs only when no state was mapped. Names in DetectState's list that
                    // convertStateToID does not know (Armed, NYPD, Passport Card) set region USA
                    // but leave the state NotFound, so they also land here and give 0 unless some
                    // field contains ECUADOR. The match is case-sensitive and accepts the word
                    // anywhere in a field.
                    foreach (var field in OCRRawDataFields)
                    {
                        //Ecuador
                        if (field.Text.Contains("ECUADOR"))
                        {
                            sDocumentInfo.DocumentRegion = eDocumentRegion.South_America;
                            sDocumentInfo.DocumentCountry = eDocumentCountry.Ecuador;
                            // None, not NotFound, so that later checks see the state as settled.
                            sDocumentInfo.DocumentState = eDocumentState.None;
                            nRetVal = 1;
                            break;
                        }
                    }
                }
                else
                {
                    // DetectState sets a state only together with region USA and country
                    // United_States, so the type pass below always has both.
                    nRetVal = 1;
                }




                // try to detect doc type and subtype
                if (sDocumentInfo.DocumentRegion != eDocumentRegion.NotFound &&
                    sDocumentInfo.DocumentCountry != eDocumentCountry.NotFound)
                {

                    // Walks fields in OCR order and stops at the first field that sets a type (see
                    // the check after the switch). The earliest keyword therefore wins.
                    foreach (SOCRField field in OCRRawDataFields)
                    {
                        // Only the California and Ecuador branches assign a type; the other
                        // regions leave it NotFound.
                        switch (sDocumentInfo.DocumentRegion)
                        {
                            case eDocumentRegion.USA:
                                {
                                    // Other US states get no type here, and ProcessDocument_USA
                                    // later returns 0 for them.
                                    if (sDocumentInfo.DocumentState == eDocumentState.California)
                                    {
                                        // Tested first, so a field mentioning IDENT makes the card
                                        // an ID even if DRIVE or LICEN appears in a later field.
                                        if (field.Text == "IDENTIFICATION"
                                            || field.Text.Contains("IDENT")
                                          )
                                        {
                                            sDocumentInfo.DocumentType = eDocumentType.ID;
                                        }
                                        else if (field.Text.Contains("DRIVE") || field.Text.Contains("LICEN"))
                                        {
                                            // A licence becomes Minor_DL if any field anywhere has
                                            // AGE together with 18 or 21. For example, a field
                                            // reading "AGE 21 IN 05/01/2030" makes it Minor_DL.
                                            sDocumentInfo.DocumentType = eDocumentType.DL;
                                            foreach (var field2 in OCRRawDataFields)
                                            {
                                                if (field2.Text.Contains("AGE") && (field2.Text.Contains("18") || field2.Text.Contains("21")))
                                                {
                                                    sDocumentInfo.DocumentType = eDocumentType.Minor_DL;
                                                    break;
                                                }
                                            }
                                        }


                                    }

                                }
                                break;

                            case eDocumentRegion.Canada:
                                {

                                    break;
                                }
                            case eDocumentRegion.South_America:
                                {
                                    // Only Ecuador is handled in this region; other countries
                                    // cannot reach it, because detection sets only Ecuador here.
                                    if (sDocumentInfo.DocumentCountry == eDocumentCountry.Ecuador)
                                    {
                                        // A field that is exactly ECUADOR marks a licence. The Dri
                                        // and Lice tests are mixed-case and exact. If the ECUADOR
                                        // field comes before any IDENT field, an identity card is
                                        // also taken as a licence.
                                        if (field.Text == "ECUADOR" || (field.Text.Contains("Dri") && field.Text.Contains("Lice")))
                                        {

                                            // APELLID or NOMBRE anywhere in the document marks the
                                            // newer licence layout.
                                            foreach (var field2 in OCRRawDataFields)
                                            {
                                                if (field2.Text.Contains("APELLID") || field2.Text.Contains("NOMBRE"))
                                                {
                                                    sDocumentInfo.DocumentType = eDocumentType.DL;
                                                    sDocumentInfo.DocumentSubType = "NewDL";
                                                    break;
                                                }
                                            }

                                            // The subtype is still empty only if the scan above
                                            // found neither word.
                                            if (sDocumentInfo.DocumentSubType == "")
                                            {
                                                sDocumentInfo.DocumentType = eDocumentType.DL;
                                                sDocumentInfo.DocumentSubType = "OldDL";
                                            }

                                        }
                                        else if (field.Text.Contains("IDENTIFICACION") || field.Text.Contains("IDENT"))
                                        {
                                            // DIREC, or REGIST together with CIVIL, must appear in
                                            // the same field as the IDENT word to mark the newer
                                            // ID layout; otherwise it is the older one.
                                            if (field.Text.Contains("DIREC") || (field.Text.Contains("REGIST") && field.Text.Contains("CIVIL")))
                                            {
                                                sDocumentInfo.DocumentType = eDocumentType.ID;
                                                sDocumentInfo.DocumentSubType = "NewID";
                                            }
                                            else
                                            {
                                                sDocumentInfo.DocumentType = eDocumentType.ID;
                                                sDocumentInfo.DocumentSubType = "OldID";
                                            }

                                        }

                                    }

                                    break;
                                }

                            case eDocumentRegion.Europe:
                                {

                                    break;
                                }
                            case eDocumentRegion.Australia:
                                {

                                    break;
                                }
                            case eDocumentRegion.Asia:
                                {

                                    break;
                                }
                            case eDocumentRegion.Africa:
                                {

                                    break;
                                }

                        }


                        // Stops at the first field that set a type, so later fields cannot
                        // override it.
                        if (sDocumentInfo.DocumentType != eDocumentType.NotFound) break;
                    }

                }

            }
            // nRetVal reflects whether a country or state was found, not whether a type was.
            mScanDevice.WriteToLog("CDocumentLib:AutoDetectDocumentType Ends retVal = " + nRetVal);

            return nRetVal;

        }
        /// <summary>
        /// Maps a display name to its state enum. The match is exact and case-sensitive, and there
        /// is no default, so an unknown name leaves eState as it was. DetectState passes NotFound,
        /// so Armed, NYPD and Passport Card stay NotFound.
        /// </summary>
        void convertStateToID(string strState, ref eDocumentState eState)
        {
            // The spellings here must match DetectState's list character for character, for
            // example MaryLand and Pensilvania.
            switch (strState)
            {
                case "Alabama":
                    eState = eDocumentState.Alabama;
                    break;
                case "American Samoa":
                    eState = eDocumentState.American_Samoa;
                    break;
                case "Alaska":
                    eState = eDocumentState.Alaska;
                    break;
                case "Arizona":
                    eState = eDocumentState.Arizona;
                    break;
                case "Arkansas":
                    eState = eDocumentState.Arkansas;
                    break;
                case "California":
                    eState = eDocumentState.California;
                    break;
                case "Colorado":
                    eState = eDocumentState.Colorado;
                    break;
                case "Connecticut":
                    eState = eDocumentState.Connecticut;
                    break;
                case "Delaware":
                    eState = eDocumentState.Delaware;
                    break;
                case "Florida":
                    eState = eDocumentState.Florida;
                    break;
                case "Georgia":
                    eState = eDocumentState.Georgia;
                    break;
                case "Guam":
                    eState = eDocumentState.Guam;
                    break;
                case "Hawaii":
                    eState = eDocumentState.Hawaii;
                    break;
                case "Idaho":
                    eState = eDocumentState.Idaho;
                    break;
                case "Illinois":
                    eState = eDocumentState.Illinois;
                    break;
                case "Indiana":
                    eState = eDocumentState.Indiana;
                    break;
                case "Iowa":
                    eState = eDocumentState.Iowa;
                    break;
                case "Kansas":
                    eState = eDocumentState.Kansas;
                    break;
                case "Kentucky":
                    eState = eDocumentState.Kentucky;
                    break;
                case "Louisiana":
                    eState = eDocumentState.Louisiana;
                    break;
                case "Maine":
                    eState = eDocumentState.Maine;
                    break;
                // Capital L as in DetectState's list; "Maryland" with a lowercase l would not
                // match.
                case "MaryLand":
                    eState = eDocumentState.Maryland;
                    break;
                case "Massachusetts":
                    eState = eDocumentState.Massachusetts;
                    break;
                case "Michigan":
                    eState = eDocumentState.Michigan;
                    break;
                case "Minnesota":
                    eState = eDocumentState.Minnesota;
                    break;
                case "Mississippi":
                    eState = eDocumentState.Mississippi;
                    break;
                case "Missouri":
                    eState = eDocumentState.Missouri;
                    break;
                case "Montana":
                    eState = eDocumentState.Montana;
                    break;
                case "Nebraska":
                    eState = eDocumentState.Nebraska;
                    break;
                case "Nevada":
                    eState = eDocumentState.Nevada;
                    break;
                case "New Hampshire":
                    eState = eDocumentState.New_Hampshire;
                    break;
                case "New Jersey":
                    eState = eDocumentState.New_Jersey;
                    break;
                case "New Mexico":
                    eState = eDocumentState.New_Mexico;
                    break;
                case "New York":
                    eState = eDocumentState.New_York;
                    break;
                case "North Carolina":
                    eState = eDocumentState.North_Carolina;
                    break;
                case "North Dakota":
                    eState = eDocumentState.North_Dakota;
                    break;
                case "Ohio":
                    eState = eDocumentState.Ohio;
                    break;
                case "Oklahoma":
                    eState = eDocumentState.Oklahoma;
                    break;
                case "Oregon":
                    eState = eDocumentState.Oregon;
                    break;
                // Spelled as in DetectState's list and in the enum member it maps to.
                case "Pensilvania":
                    eState = eDocumentState.Pensilvania;
                    break;
                case "Puerto Rico":
                    eState = eDocumentState.Puerto_Rico;
                    break;
                case "Rhode Island":
                    eState = eDocumentState.Rhode_Island;
                    break;
                case "South Carolina":
                    eState = eDocumentState.South_Carolina;
                    break;
                case "South Dakota":
                    eState = eDocumentState.South_Dakota;
                    break;
                case "Tennessee":
                    eState = eDocumentState.Tennessee;
                    break;
                case "Texas":
                    eState = eDocumentState.Texas;
                    break;
                case "Tribal":
                    eState = eDocumentState.Tribal;
                    break;
                // Matches the list entry exactly, including the missing space in VirginIslands.
                case "U.S. VirginIslands":
                    eState = eDocumentState.US_VirginIslands;
                    break;
                case "Utah":
                    eState = eDocumentState.Utah;
                    break;
                case "Vermont":
                    eState = eDocumentState.Vermont;
                    break;
                case "Virginia":
                    eState = eDocumentState.Virginia;
                    break;
                case "Washington":
                    eState = eDocumentState.Washington;
                    break;
                case "Washington D.C.":
                    eState = eDocumentState.WashingtoDC;
                    break;
                case "West Virginia":
                    eState = eDocumentState.West_Virginia;
                    break;
                case "Wisconsin":
                    eState = eDocumentState.Wisconsin;
                    break;
                case "Wyoming":
                    eState = eDocumentState.Wyoming;
                    break;
            }

        }
        /// <summary>
        /// Finds a US state name among the OCR fields. An exact case-insensitive match, or a field
        /// containing YORKSTATE with spaces removed, ends the search at once. Otherwise the best
        /// fuzzy score over all pairs is kept and accepted at 80 or above. The first field that
        /// matches wins, and the list order breaks ties between states.
        /// </summary>
        private void DetectState(ref SDocumentInfo sDocumentInfo, ref OCR.COCRLib.SOCRField[] OCRRawDataFields)
        {

            // Washington D.C. comes before Washington, so the exact pass meets the longer name
            // first. The order also decides fuzzy ties, because only a strictly higher score
            // replaces the best.
            List<string> states = new List<string>();
            bool bFound = false;

            states.Add("Alabama");
            states.Add("Alaska");
            states.Add("American Samoa");
            states.Add("Arizona");
            states.Add("Arkansas");
            states.Add("Armed");
            states.Add("California");
            states.Add("Colorado");
            states.Add("Connecticut");
            states.Add("Delaware");
            states.Add("Florida");
            states.Add("Georgia");
            states.Add("Guam");
            states.Add("Hawaii");
            states.Add("Idaho");
            states.Add("Illinois");
            states.Add("Indiana");
            states.Add("Iowa");
            states.Add("Kansas");
            states.Add("Kentucky");
            states.Add("Louisiana");
            states.Add("Maine");
            states.Add("MaryLand");
            states.Add("Massachusetts");
            states.Add("Michigan");
            states.Add("Minnesota");
            states.Add("Mississippi");
            states.Add("Missouri");
            states.Add("Montana");
            states.Add("Nebraska");
            states.Add("Nevada");
            states.Add("New Hampshire");
            states.Add("New Jersey");
            states.Add("New Mexico");
            states.Add("New York");
            states.Add("North Carolina");
            states.Add("North Dakota");
            states.Add("NYPD");
            states.Add("Ohio");
            states.Add("Oklahoma");
            states.Add("Oregon");
            states.Add("Passport Card");
            states.Add("Pensilvania");
            states.Add("Puerto Rico");
            states.Add("Rhode Island");
            states.Add("South Carolina");
            states.Add("South Dakota");
            states.Add("Tennessee");
            states.Add("Texas");
            states.Add("Tribal");
            states.Add("U.S. VirginIslands");
            states.Add("Utah");
            states.Add("Vermont");
            states.Add("Virginia");
            states.Add("Washington D.C.");
            states.Add("Washington");
            states.Add("West Virginia");
            states.Add("Wisconsin");
            states.Add("Wyoming");

            // Zero-initialised, so any positive similarity replaces it on the first pair.
            SBestMatch sBestMatch = new SBestMatch();

            // Fields are checked in OCR order, and the first exact or YORKSTATE hit stops the
            // whole scan.
            foreach (var field in OCRRawDataFields)
            {

                for (int i = 0; i < states.Count; i++)
                {
                    // Fields under 2 characters are skipped for every state; the check sits inside
                    // the loop but has the same effect as skipping the field.
                    if (field.Text.Length < 2) continue;

                    // A case-insensitive whole-field match: "CALIFORNIA" matches, but "CALIFORNIA
                    // USA" does not and goes on to fuzzy scoring.
                    if (states[i].ToUpper() == field.Text.ToUpper())
                    {
                        sDocumentInfo.DocumentRegion = eDocumentRegion.USA;
                        sDocumentInfo.DocumentCountry = eDocumentCountry.United_States;
                        convertStateToID(states[i], ref sDocumentInfo.DocumentState);
                        bFound = true;
                        break;
                    }
                    else
                    {
                        // Uppercases both strings and removes whitespace before scoring, so "NEW
                        // YORK" and "NewYork" compare as identical strings.
                        double similarity = CalculateSimilarityPercentage2(new string(states[i].ToUpper().Where(c => !Char.IsWhiteSpace(c)).ToArray()), new string(field.Text.ToUpper().Where(c => !Char.IsWhiteSpace(c)).ToArray()));

                        // Because of the continue, the YORKSTATE test is skipped on any pair that
                        // raised the best score; it runs on the next pair that does not.
                        if (sBestMatch.MatchPercentage < similarity)
                        {
                            sBestMatch.MatchPercentage = similarity;
                            sBestMatch.Value = states[i];
                            continue;
                        }
                        // Catches text such as "NEW YORK STATE", which is too long to match a list
                        // entry exactly.
                        if(new string(field.Text.ToUpper().Where(c => !Char.IsWhiteSpace(c)).ToArray()).Contains("YORKSTATE"))
                        {
                            sBestMatch.MatchPercentage= 0;
                            sDocumentInfo.DocumentRegion = eDocumentRegion.USA;
                            sDocumentInfo.DocumentCountry = eDocumentCountry.United_States;
                            sDocumentInfo.DocumentState = eDocumentState.New_York;
                            bFound = true;
                            break;    
                           

                        }

                    }
                }
                // Leaves the outer loop once a match is settled, so later fields are never scored.
                if (bFound)
                {
                    break;
                }

            }

            // Fuzzy fallback. For example, the field "CALIFORNA" against "CALIFORNIA" scores about
            // 96.7 and is accepted, while any best score under 80 leaves every value unset.
            if (sBestMatch.MatchPercentage >= 80.0d && bFound == false)
            {
                sDocumentInfo.DocumentRegion = eDocumentRegion.USA;
                sDocumentInfo.DocumentCountry = eDocumentCountry.United_States;
                convertStateToID(sBestMatch.Value, ref sDocumentInfo.DocumentState);
            }

        }
        /// <summary>
        /// Scales the 0 to 1 similarity to a percentage. For example, identical strings give 100
        /// and strings with no matching characters give 0.
        /// </summary>
        public static double CalculateSimilarityPercentage2(string string1, string string2)
        {
            // The result is on a 0 to 100 scale, which DetectState compares with 80.
            return JaroWinklerDistance(string1, string2) * 100.00d;
        }


        /// <summary>
        /// Computes the Jaro similarity in the range 0 to 1; no common-prefix boost is applied.
        /// Characters match when equal and within comparisonRange positions of each other, each
        /// character of string2 being used at most once. The score is then the average of the match
        /// ratio in each string and the share of matches that are in order.
        /// </summary>
        private static double JaroWinklerDistance(string string1, string string2)
        {
            int matches = 0;
            int transpositions = 0;
            // Half the longer length minus one, floored at zero. For example, lengths 10 and 9
            // give 10 / 2 - 1 = 4, and strings of length 1 or 2 give 0, which allows only
            // same-position matches.
            int comparisonRange = Math.Max(string1.Length, string2.Length) / 2 - 1;
            // Keeps the window non-negative for very short strings.
            comparisonRange = Math.Max(0, comparisonRange);

            // Determine matches
            bool[] string1Matches = new bool[string1.Length];
            // Marks which characters of string2 are already used, so that one character cannot
            // match twice.
            bool[] string2Matches = new bool[string2.Length];

            // Greedy pass: each character of string1 takes the first unused equal character of
            // string2 inside its window.
            for (int i = 0; i < string1.Length; i++)
            {
                int start = Math.Max(0, i - comparisonRange);
                int end = Math.Min(i + comparisonRange + 1, string2.Length);

                for (int j = start; j < end; j++)
                {
                    if (!string2Matches[j] && string1[i] == string2[j])
                    {
                        matches++;
                        string1Matches[i] = true;
                        string2Matches[j] = true;
                        break;
                    }
                }
            }

            // Avoids dividing by zero. This also covers an empty string on either side.
            if (matches == 0)
            {
                return 0;
            }

            // Determine transpositions
            int k = 0;
            // Walks the matched characters of both strings in order. Each pair that differs counts
            // as half a transposition in the final formula.
            for (int i = 0; i < string1.Length; i++)
            {
                if (string1Matches[i])
                {
                    // k cannot run past the end of string2, because both strings have the same
                    // number of matched flags.
                    while (!string2Matches[k])
                    {
                        k++;
                    }

                    // In the CALIFORNIA example the matched sequences are identical, so there are
                    // 0 transpositions.
                    if (string1[i] != string2[k])
                    {
                        transpositions++;
                    }

                    k++;
                }
            }

            // The CALIFORNIA example gives (9/10 + 9/9 + (9 - 0) / 9) / 3, which is about 0.967.
            return ((double)matches / string1.Length +
                   (double)matches / string2.Length +
                   (matches - transpositions / 2.0) / matches) / 3.0;
        }
        /// <summary>
        /// Entry point. It detects the document, runs the matching regional parser and returns its
        /// result: 1 when at least one field was extracted, 0 otherwise. The file at strImage may
        /// be rotated in place, and nAngle reports the turn applied. sDocumentInfo is reset only
        /// when detection fails; a parser returning 0 leaves the detected region, type and any
        /// crops in place.
        /// </summary>
        public int ProcessDocument(string strImage, ref SDocumentInfo sDocumentInfo, ref int nAngle)
        {
            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument Starts");

            int nRetVal = 0;
            OCR.COCRLib.SOCRField[] OCRRawDataFields = null;

            // Also leaves the last OCR result in OCRRawDataFields, which the parsers reuse.
            nRetVal = AutoDetectDocumentType(strImage, ref sDocumentInfo, ref OCRRawDataFields, ref nAngle);

            // Detection returns 1 only with region USA or South_America, so only those two cases
            // below are reached.
            if (nRetVal == 1)
            {
                // A case without a parser keeps nRetVal at 1 with no fields.
                switch (sDocumentInfo.DocumentRegion)
                {
                    case eDocumentRegion.USA:
                        {
                            // Returns 0 for any state other than California.
                            nRetVal = ProcessDocument_USA(strImage, ref sDocumentInfo, ref OCRRawDataFields);
                            break;
                        }

                    case eDocumentRegion.Canada:
                        {

                            break;
                        }
                    case eDocumentRegion.South_America:
                        {
                            nRetVal = ProcessDocument_South_America(strImage, ref sDocumentInfo, ref OCRRawDataFields);
                            break;
                        }

                    case eDocumentRegion.Europe:
                        {

                            break;
                        }
                    case eDocumentRegion.Australia:
                        {

                            break;
                        }
                    case eDocumentRegion.Asia:
                        {

                            break;
                        }
                    case eDocumentRegion.Africa:
                        {

                            break;
                        }
                    case eDocumentRegion.GGeneral_Documents:
                        {

                            break;
                        }
                        
                }
            }
            else
            {
                // Clears the fields and images, but the file may already have been rotated by
                // detection.
                ResetDocumentInfo(ref sDocumentInfo);
            }


            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument Ends retVal = " + nRetVal);

            // 1 means that detection and parsing both produced output.
            return nRetVal;
        }

        /// <summary>
        /// Dispatches by country and returns 0 for any country without a parser. Detection gives
        /// Ecuador as the only country in this region.
        /// </summary>
        private int ProcessDocument_South_America(string strImage, ref SDocumentInfo sDocumentInfo, ref OCR.COCRLib.SOCRField[] OCRRawDataFields)
        {

            int nRetVal = 0;


            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_South_America Starts");

            // No default case, so nRetVal stays 0 for other countries.
            switch (sDocumentInfo.DocumentCountry)
            {

                case eDocumentCountry.Ecuador:
                    {
                        nRetVal = ProcessDocument_Ecuador(strImage, ref sDocumentInfo, ref OCRRawDataFields);
                        break;
                    }

            }



            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_South_America Ends retVal = " + nRetVal);

            return nRetVal;
        }


        /// <summary>
        /// Dispatches by state. Only California has a parser, so every other state returns 0 and
        /// its fields stay empty.
        /// </summary>
        private int ProcessDocument_USA(string strImage, ref SDocumentInfo sDocumentInfo, ref OCR.COCRLib.SOCRField[] OCRRawDataFields)
        {
            int nRetVal = 0;

            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_USA Starts");


            // No default case; a non-California state returns 0, and ProcessDocument does not
            // reset the info in that case.
            switch (sDocumentInfo.DocumentState)
            {
                case eDocumentState.California:
                    {
                        nRetVal = ProcessDocument_California(strImage, ref sDocumentInfo, ref OCRRawDataFields);
                        break;
                    }


            }
            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_USA Ends retVal = " + nRetVal);
            return nRetVal;


        }

        /// <summary>
        /// Loads the file again on every call and returns a pixel crop of it, or null after logging
        /// if anything throws. A rectangle that reaches outside the image, which Bitmap.Clone
        /// rejects, therefore gives null instead of an exception. The caller owns the returned
        /// bitmap.
        /// </summary>
        private Bitmap GetImage(string strImage, int x, int y, int w, int h)
        {
            Bitmap retval;

            try
            {
                mScanDevice.WriteToLog("CDocumentLib:GetImage Starts");

                using System.Drawing.Image SrcImage = System.Drawing.Image.FromFile(strImage);
                using System.Drawing.Bitmap BitmapImage = new System.Drawing.Bitmap(SrcImage);
                // The clone keeps the source's pixel format, and it must exist before the using
                // scope ends and disposes SrcImage and BitmapImage.
                Bitmap clone = BitmapImage.Clone(new System.Drawing.Rectangle(x, y, w, h), BitmapImage.PixelFormat);

                mScanDevice.WriteToLog("CDocumentLib:GetImage Ends");

                // The using declaration disposes it again at the end of the method, which is
                // allowed.
                BitmapImage.Dispose();
                retval = clone;

            }
            catch (Exception ex)
            {
                // Logged as an error; the caller gets null and carries on with the remaining
                // fields.
                mScanDevice.WriteToLog("CDocumentLib:GetImage: " + ex.Message, ScanDeviceLib.eLogType.Error);
                retval = null;

            }

            return retval;
        }

        /// <summary>
        /// Maps a rectangle measured on a reference size onto another size, scaling x and y
        /// separately and truncating each result to a whole number. For example, face rect
        /// (130,280,677,900) on 2320 by 1465 mapped to 4640 by 2930 becomes (260,560,1354,1800).
        /// </summary>
        public RectangleF ScaleInnerRectangle(SizeF originalSize, RectangleF originalRect, SizeF newSize)
        {
            float scaleX = newSize.Width / originalSize.Width;
            float scaleY = newSize.Height / originalSize.Height;

            // Although declared as float, X is truncated the same way as the other three values.
            float scaledX = (int)(originalRect.X * scaleX);
            int scaledY = (int)(originalRect.Y * scaleY);
            int scaledWidth = (int)(originalRect.Width * scaleX);
            int scaledHeight = (int)(originalRect.Height * scaleY);

            return new RectangleF(scaledX, scaledY, scaledWidth, scaledHeight);
        }

        /// <summary>
        /// Crops the face and signature from a scaled template and runs a second OCR pass for DL
        /// and ID. It then walks the fields once, giving each one to the first rule below that
        /// matches and that has not fired before. Rule order therefore matters: the licence number,
        /// expiry, address and city rules see date and number lines before the later rules do. It
        /// returns 1 if any field was added, even after an exception.
        /// </summary>
        private int ProcessDocument_California(string strImage, ref SDocumentInfo sDocumentInfo, ref OCR.COCRLib.SOCRField[] OCRRawDataFields)
        {

            int nRetVal = 0;
            bool bCardType = false;
            bool bLicNumb = false;
            bool bClass = false;
            bool bExpDate = false;
            bool bEndorsment = false;
            bool bLastName = false;
            bool bFirstName = false;
            bool bAddress = false;
            bool bCity = false;
            bool bDOB = false;
            bool bRest = false;
            bool bSex = false;
            bool bAddress2 = false;
            bool bDonor = false;
            bool bHair = false;
            bool bEyes = false;
            bool bHeigth = false;
            bool bWeight = false;
            bool bLimit = false;
            bool bIssuDate = false;
            bool bAge21 = false;
            bool bAge18 = false;

            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_California Starts");

            // Created before the try block, so the count check after the catch is always valid,
            // and fields added before an exception are kept.
            sDocumentInfo.Fields = new List<SOCRField>();
            try
            {

                // Opened only to read its size for scaling the templates.
                System.Drawing.Bitmap BitmapImage = new System.Drawing.Bitmap(strImage);

                // A Minor_DL uses a tall 647 by 1014 reference frame; other types use a wide 2320
                // by 1465 one.
                if (sDocumentInfo.DocumentType == eDocumentType.Minor_DL)
                {
                    // For example, a 1294 by 2028 image doubles the reference, giving a face crop
                    // of (80,300,600,800).
                    var faceRect = ScaleInnerRectangle(new SizeF(647, 1014), new RectangleF(40, 150, 300, 400), BitmapImage.Size);
                    sDocumentInfo.FaceImage = GetImage(strImage, (int)faceRect.X, (int)faceRect.Y, (int)faceRect.Width, (int)faceRect.Height);

                    var signatureRect = ScaleInnerRectangle(new SizeF(647, 1014), new RectangleF(35, 555, 310, 60), BitmapImage.Size);
                    sDocumentInfo.SignatureImage = GetImage(strImage, (int)signatureRect.X, (int)signatureRect.Y, (int)signatureRect.Width, (int)signatureRect.Height);
                }

                else
                {

                    // Template for DL and ID. Each rectangle is scaled to the real image before
                    // cropping, so the crop follows the image size.
                    var faceRect = ScaleInnerRectangle(new SizeF(2320, 1465), new RectangleF(130, 280, 677, 900), BitmapImage.Size);
                    sDocumentInfo.FaceImage = GetImage(strImage, (int)faceRect.X, (int)faceRect.Y, (int)faceRect.Width, (int)faceRect.Height);

                    var signatureRect = ScaleInnerRectangle(new SizeF(2320, 1465), new RectangleF(70, 1180, 850, 190), BitmapImage.Size);
                    sDocumentInfo.SignatureImage = GetImage(strImage, (int)signatureRect.X, (int)signatureRect.Y, (int)signatureRect.Width, (int)signatureRect.Height);
                }

                // Released before the OCR and glyph calls below, which open the file themselves.
                BitmapImage.Dispose();


                // A second OCR pass with argument 130 for DL and 90 for ID. A Minor_DL keeps the
                // fields from detection.
                if (sDocumentInfo.DocumentType == eDocumentType.DL)
                {
                    OCRRawDataFields = mCOCRLib.GetRawDataFields(strImage,130);
                }
                else if (sDocumentInfo.DocumentType == eDocumentType.ID)
                {
                    OCRRawDataFields = mCOCRLib.GetRawDataFields(strImage,90);
                }
                // A null field array throws here; the catch below logs it and 0 is returned
                // because no field was added.
                foreach (OCR.COCRLib.SOCRField field in OCRRawDataFields)
                {
                    OCR.COCRLib.SOCRField sField = new OCR.COCRLib.SOCRField();
                    string strText = field.Text;
                    // Keeps letters, digits, whitespace and @ # - . + , / and drops everything
                    // else. For example, "DL:I1234568*" becomes "DLI1234568".
                    strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                    if (strText == string.Empty)
                    {
                        continue;
                    }
                    // Uppercased after cleaning, so every keyword test below uses capital letters.
                    strText = strText.ToUpper();

                    // Until a title line is found, every field is used up by this block. Fields
                    // before the title are discarded, and no other rule can match them.
                    if (bCardType == false)
                    {
                        // COMMERCIA takes precedence, so a title naming both gives the commercial
                        // text. The OCR text is replaced by a fixed wording.
                        if (strText.Contains("DRIVER") || strText.Contains("LICE") || strText.Contains("COMMERCIA"))
                        {
                            if (strText.Contains("COMMERCIA"))
                            {
                                sField.Text = "COMMERCIAL DRIVER LICENSE";
                            }
                            else
                            {
                                sField.Text = "DRIVER LICENSE CARD";

                            }


                            sField.Label = FieldLabel_CardType;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;

                            sDocumentInfo.Fields.Add(sField);
                            bCardType = true;
                            continue;
                        }

                        // FICAT is enough to match a title line in which IDENT was misread.
                        if (strText.Contains("IDENT") || strText.Contains("FICAT"))
                        {

                            sField.Label = FieldLabel_CardType;
                            sField.Text = "IDENTIFICATION CARD";
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;

                            sDocumentInfo.Fields.Add(sField);

                            bCardType = true;
                            continue;

                        }
                        // A field before the title that matches neither keyword is dropped.
                        continue;
                    }

                    // Matches CLAS anywhere but strips only the full word CLASS. For example,
                    // "CLASS C" gives "C", while "CLAS C" stays "CLAS C".
                    if (bClass == false && strText.Contains("CLAS"))
                    {

                        strText = strText.Replace("CLASS", "");
                        strText = strText.Trim();

                        sField.Label = FieldLabel_Class;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bClass = true;
                        continue;
                    }
                    // The first field with more than 5 digits becomes the number, whatever its
                    // shape. For example, "DL I1234568" gives "I1234568". Every occurrence of DL
                    // (or ID) is removed, not only the leading one.
                    if (bLicNumb == false && strText.Count(char.IsDigit) > 5)
                    {
                        if (sDocumentInfo.DocumentType != eDocumentType.ID)
                        {
                            // Every DL in the text is removed, including one in the middle of the
                            // value.
                            strText = strText.Replace("DL", "");
                            sField.Label = FieldLabel_License_Number;

                        }
                        else
                        {
                            strText = strText.Replace("ID", "");
                            sField.Label = FieldLabel_ID_Number;

                        }

                        strText = strText.Trim();
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bLicNumb = true;
                        continue;

                    }


                    // Same digit test as the number rule, so it can fire only after a number has
                    // been taken. For example, "EXP 08/31/2029" gives "08/31/2029".
                    if (bExpDate == false && strText.Count(char.IsDigit) > 5 && strText.Contains("/"))
                    {
                        strText = strText.Replace("EXP", "");
                        strText = strText.Replace("EXR", "");
                        strText = strText.Replace("FXP", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_ExpireDate;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bExpDate = true;
                        continue;

                    }


                    // Matches END anywhere in a field, so any word containing those letters
                    // qualifies. "END NONE" gives "NONE".
                    if (bEndorsment == false && strText.Contains("END"))
                    {
                        strText = strText.Replace("END", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Endorsement;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bEndorsment = true;
                        continue;

                    }

                    // Removes every space before stripping the prefix. For example, "AGE 21 IN
                    // 01/01/2030" gives "01/01/2030". Checked before the AGE 18 rule.
                    if (bAge21 == false && strText.Contains("AGE") && strText.Contains("21"))
                    {
                        strText = strText.Replace(" ", string.Empty);
                        strText = strText.Replace("AGE21IN", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Age21;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bAge21 = true;
                        continue;

                    }
                    // Same handling as the AGE 21 rule. For example, "AGE 18 IN 01/01/2027" gives
                    // "01/01/2027".
                    if (bAge18 == false && strText.Contains("AGE") && strText.Contains("18"))
                    {
                        strText = strText.Replace(" ", string.Empty);
                        strText = strText.Replace("AGE18IN", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Age18;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bAge18 = true;
                        continue;

                    }


                    // Recognises the last-name line by its LN or I.N prefix and removes every
                    // occurrence of the marker. For example, "LN DOE" gives "DOE".
                    if (bLastName == false && (strText.StartsWith("LN") || strText.StartsWith("I.N")))
                    {
                        if (strText.StartsWith("LN"))
                        {
                            strText = strText.Replace("LN", "");
                        }
                        else if (strText.StartsWith("I.N"))
                        {
                            strText = strText.Replace("I.N", "");

                        }

                        strText = strText.Trim();

                        sField.Label = FieldLabel_Last_Name;
                        sField.Text = strText;

                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bLastName = true;
                        continue;

                    }

                    // Matches FN anywhere, so it depends on the earlier rules having already taken
                    // other lines.
                    if (bFirstName == false && strText.Contains("FN"))
                    {
                        strText = strText.Replace("FN", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_First_Name;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bFirstName = true;
                        continue;

                    }

                    // Waits for a first name, then takes the next line with more than 2 digits
                    // whole. For example, "2570 24TH STREET" is kept as it is.
                    if (bAddress == false && bFirstName == true && strText.Count(char.IsDigit) > 2)
                    {


                        sField.Label = FieldLabel_Address;
                        sField.Text = strText;

                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bAddress = true;
                        continue;

                    }
                    // Waits for an address, then takes the next line with more than 4 digits
                    // whole, such as a city line ending in a 5-digit ZIP.
                    if (bCity == false && bAddress == true && strText.Count(char.IsDigit) > 4)
                    {

                        sField.Label = FieldLabel_City;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bCity = true;
                        continue;

                    }
                    // Either DOB or POB marks the date line, and both words are removed. For
                    // example, "DOB 08/31/1977" gives "08/31/1977".
                    if (bDOB == false && (strText.Contains("DOB") || strText.Contains("POB")))
                    {
                        strText = strText.Replace("DOB", "");
                        strText = strText.Replace("POB", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_DOB;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bDOB = true;
                        continue;

                    }


                    // Re-reads the text inside the field's box with ExtractTextFromGliph (keyword
                    // RSTR, argument 110) and uses that text instead of the OCR text.
                    if (bRest == false && strText.Contains("RSTR"))
                    {

                        strText = mCOCRLib.ExtractTextFromGliph(strImage,"RSTR", field.Aoi.X, field.Aoi.Y, field.Aoi.Width, field.Aoi.Height, 110);
                        strText = strText.Replace("RSTR", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Restrictions;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bRest = true;
                        continue;

                    }


                    // The whole text of the donor line is kept.
                    if (bDonor == false && strText.Contains("DONO"))
                    {

                        sField.Label = FieldLabel_Donor;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bDonor = true;
                        continue;

                    }

                    // The sex value also comes from a glyph re-read of the field's box, and is
                    // then reduced to one letter.
                    if (bSex == false && strText.Contains("SEX"))
                    {

                        strText = mCOCRLib.ExtractTextFromGliph(strImage,FieldLabel_Sex, field.Aoi.X, field.Aoi.Y, field.Aoi.Width, field.Aoi.Height, 110);
                        strText = strText.Replace("SEX", "");
                        strText = strText.Trim();
                        // M is tested first, so a result containing both letters becomes M. A
                        // result with neither letter is kept as read.
                        if (strText.Contains("M"))
                        {
                            strText = "M";
                        }
                        else if (strText.Contains("F"))
                        {
                            strText = "F";
                        }
                        sField.Label = FieldLabel_Sex;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bSex = true;
                        continue;

                    }


                    // Strips HAIR and keeps the rest. For example, "HAIR BRN" gives "BRN".
                    if (bHair == false && strText.Contains("HAIR"))
                    {

                        strText = strText.Replace("HAIR", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Hair;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bHair = true;
                        continue;

                    }
                    // Uses a glyph re-read for this field with keyword EYES and argument 110.
                    if (bEyes == false && strText.Contains("EYES"))
                    {

                        strText = mCOCRLib.ExtractTextFromGliph( strImage,"EYES", field.Aoi.X, field.Aoi.Y, field.Aoi.Width, field.Aoi.Height, 110);
                        strText = strText.Replace("EYES", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Eyes;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bEyes = true;
                        continue;

                    }
                    // Detected by HGT, but the Height label text is what is passed to the glyph
                    // re-read.
                    if (bHeigth == false && strText.Contains("HGT"))
                    {

                        strText = mCOCRLib.ExtractTextFromGliph( strImage, FieldLabel_Height, field.Aoi.X, field.Aoi.Y, field.Aoi.Width, field.Aoi.Height, 110);
                        strText = strText.Replace("HGT", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Height;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bHeigth = true;
                        continue;

                    }
                    // Detected by LBS; only WGT is removed. For example, "WGT 150 LBS" gives "150
                    // LBS".
                    if (bWeight == false && strText.Contains("LBS"))
                    {

                        strText = strText.Replace("WGT", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Weight;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bWeight = true;
                        continue;

                    }

                    // DD marks this line, which is re-read with argument 100 instead of 110.
                    if (bLimit == false && strText.Contains("DD"))
                    {

                        strText = mCOCRLib.ExtractTextFromGliph( strImage, "DD", field.Aoi.X, field.Aoi.Y, field.Aoi.Width, field.Aoi.Height, 100);
                        strText = strText.Replace("DD", "");
                        strText = strText.Trim();
                        sField.Label = FieldLabel_Limitations;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bLimit = true;
                        continue;

                    }

                    // Same test as the expiry rule, so it takes the next date line with a slash
                    // that no earlier rule used.
                    if (bIssuDate == false && strText.Count(char.IsDigit) > 5 && strText.Contains("/"))
                    {
                        sField.Label = FieldLabel_IssueDate;
                        sField.Text = strText;
                        sField.Score = field.Score;
                        sField.Aoi = field.Aoi;
                        sField.FieldSource = field.FieldSource;

                        sDocumentInfo.Fields.Add(sField);
                        bIssuDate = true;
                        continue;

                    }





                }



            }
            catch (Exception ex)
            {
                // Fields added before the exception stay in the list and still count towards the
                // result.
                mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_California: " + ex.Message, ScanDeviceLib.eLogType.Error);
            }



            // Success depends only on having at least one field, not on any particular field.
            if (sDocumentInfo.Fields.Count > 0) nRetVal = 1;



            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_California Ends retVal = " + nRetVal);

            return nRetVal;

        }

        /// <summary>
        /// Parses the four Ecuador layouts, chosen by type and subtype. Three use fixed pixel
        /// crops; the new ID places its crops relative to its CEDULA field. Each layout walks the
        /// OCR fields in order with strNext naming the field expected next. Exceptions are not
        /// caught here. It returns 1 when any field was added, and 0 for an unknown subtype.
        /// </summary>
        private int ProcessDocument_Ecuador(string strImage, ref SDocumentInfo sDocumentInfo, ref OCR.COCRLib.SOCRField[] OCRRawDataFields)
        {
            int nRetVal = 0;
            int nIndex = 0;
            string strNext = "";
            bool bFound = false;

            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_Ecuador Starts");

            // Replaces any list from an earlier run, so the count check at the end reflects only
            // this document.
            sDocumentInfo.Fields = new List<SOCRField>();

            // Always true when called through ProcessDocument_South_America.
            if (sDocumentInfo.DocumentCountry == eDocumentCountry.Ecuador)
            {

                if (sDocumentInfo.DocumentType == eDocumentType.DL && sDocumentInfo.DocumentSubType == "OldDL")
                {
                    // Fixed pixel rectangles, not scaled, so a smaller image yields null crops.
                    sDocumentInfo.FaceImage = GetImage(strImage, 50, 33, 690, 870);

                    sDocumentInfo.SignatureImage = GetImage(strImage, 50, 925, 680, 335);

                    SOCRField sField = new SOCRField();
                    // Stages from Expires onward scan OCRRawDataFields directly from nIndex and
                    // chain within one outer iteration, because those blocks do not continue.
                    foreach (var field in OCRRawDataFields)
                    {
                        sField = new SOCRField();
                        string strText = field.Text;
                        // Same character filter as the California parser, applied before every
                        // keyword test.
                        strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                        if (strText == string.Empty)
                        {
                            continue;
                        }
                        // Runs only before the ECUADOR marker. A short text with a sign, such as
                        // "O+", is saved as blood type; longer ones are skipped.
                        if (strNext == "" && (strText.Contains("+") || strText.Contains("-")))
                        {
                            if (strText.Length < 5)
                            {
                                sField.Label = FieldLabel_BloodType;
                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;

                                sDocumentInfo.Fields.Add(sField);
                            }
                            continue;
                        }
                        // The exact text ECUADOR starts the numbered sequence; other fields before
                        // it are ignored unless they look like a blood type.
                        if (strText == "ECUADOR")
                        {
                            strNext = "LastName";
                            continue;
                        }

                        if (strNext == "LastName")
                        {
                            // The line must carry a 1., 1, I. or L. marker and fewer than 2
                            // digits. I., 1. and 1 are removed but L. is not, and the text is not
                            // trimmed. For example, "1. PEREZ" gives " PEREZ".
                            if ((strText.Contains("1.") || strText.Contains("1") || strText.Contains("I.") || strText.Contains("L.")) && strText.Count(char.IsDigit) < 2)
                            {
                                strText = strText.Replace("I.", "");
                                strText = strText.Replace("1.", "");
                                strText = strText.Replace("1", "");

                                sField.Label = FieldLabel_Last_Name;
                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;

                                sDocumentInfo.Fields.Add(sField);
                                strNext = "FirstName";
                                continue;
                            }
                        }

                        if (strNext == "FirstName")
                        {
                            // Z. is accepted as the 2. marker, and both are removed.
                            if (strText.Contains("2.") || strText.Contains("Z."))
                            {
                                strText = strText.Replace("2.", "");
                                strText = strText.Replace("Z.", "");

                                sField.Label = FieldLabel_First_Name;
                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;

                                sDocumentInfo.Fields.Add(sField);
                                strNext = "DOB/POB";
                                continue;
                            }
                        }

                        if (strNext == "DOB/POB")
                        {
                            if (strText.Contains("3."))
                            {
                                strText = strText.Replace("3.", "");
                                if (strText.Contains("/"))
                                {
                                    // For example, " 12-05-1980/QUITO" gives DOB " 12-05-1980" and
                                    // POB "QUITO"; parts after a second slash are dropped.
                                    string[] strDOBAndPOB = strText.Split('/');
                                    sField.Label = FieldLabel_DOB;
                                    sField.Text = strDOBAndPOB[0];
                                    sField.Score = field.Score;
                                    sField.Aoi = field.Aoi;
                                    sField.FieldSource = field.FieldSource;

                                    sDocumentInfo.Fields.Add(sField);


                                    sField = new SOCRField();
                                    sField.Label = FieldLabel_POB;
                                    sField.Text = strDOBAndPOB[1];

                                    sField.Score = field.Score;
                                    sField.Aoi = field.Aoi;
                                    sField.FieldSource = field.FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                }
                                else
                                {

                                    // Dashes are removed first, so " 12-05-1980 QUITO" becomes "
                                    // 12051980 QUITO", which splits into " 12051980" and " QUITO".
                                    strText = strText.Replace("-", "");
                                    string searchPattern = @"(?<=\d)(?=\D)";
                                    string[] fields = Regex.Split(strText, searchPattern);
                                    // Exactly two pieces are needed: one digit run followed by
                                    // text.
                                    if (fields.Length == 2)
                                    {

                                        sField.Label = FieldLabel_DOB;
                                        sField.Text = fields[0];
                                        sField.Score = field.Score;
                                        sField.Aoi = field.Aoi;
                                        sField.FieldSource = field.FieldSource;

                                        sDocumentInfo.Fields.Add(sField);


                                        sField = new SOCRField();
                                        sField.Label = FieldLabel_POB;
                                        sField.Text = fields[1];

                                        sField.Score = field.Score;
                                        sField.Aoi = field.Aoi;
                                        sField.FieldSource = field.FieldSource;

                                        sDocumentInfo.Fields.Add(sField);
                                    }
                                    else
                                    {
                                        // With no clean split, the whole text is stored under both
                                        // DOB and POB.
                                        sField.Label = FieldLabel_DOB;
                                        sField.Text = strText;
                                        sField.Score = field.Score;
                                        sField.Aoi = field.Aoi;
                                        sField.FieldSource = field.FieldSource;

                                        sDocumentInfo.Fields.Add(sField);


                                        sField = new SOCRField();
                                        sField.Label = FieldLabel_POB;
                                        sField.Text = strText;

                                        sField.Score = field.Score;
                                        sField.Aoi = field.Aoi;
                                        sField.FieldSource = field.FieldSource;

                                        sDocumentInfo.Fields.Add(sField);

                                    }
 



                                }
                                // Advances only inside the 3. match; without one, the stage stays
                                // and the next field is tried.
                                strNext = "Issued";
                                continue;
                            }
                        }



                        if (strNext == "Issued")
                        {
                            // Case-sensitive. "4a:" and "4a." are removed first; a remaining
                            // leading "4a" is then removed wherever it occurs.
                            if (strText.Contains("4a"))
                            {
                                strText = strText.Replace("4a:", "");
                                strText = strText.Replace("4a.", "");
                                if (strText.StartsWith("4a"))
                                {
                                    strText = strText.Replace("4a", "");
                                }
                                sField.Label = FieldLabel_IssueDate;
                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;

                                sDocumentInfo.Fields.Add(sField);
                                strNext = "Expires";
                                continue;
                            }
                        }
                        // From here the stages scan the field array from nIndex instead of using
                        // the current field. nIndex is 0 at first, so the expiry search covers the
                        // whole document.
                        if (strNext == "Expires")
                        {

                            // If no field contains 4b., the stage stays Expires and the scan
                            // repeats on the next outer iteration.
                            for (int i = nIndex; i < OCRRawDataFields.Length; i++)
                            {

                                strText = OCRRawDataFields[i].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }
                                if (strText.Contains("4b."))
                                {
                                    strText = strText.Replace("4b.", "");
                                    sField.Label = FieldLabel_ExpireDate;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[i].Score;
                                    sField.Aoi = OCRRawDataFields[i].Aoi;
                                    sField.FieldSource = OCRRawDataFields[i].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                    strNext = FieldLabel_Address;
                                    // Starts the address search three fields before the expiry
                                    // field, so an address read earlier in OCR order is still
                                    // found.
                                    nIndex = i - 3;
                                    break;
                                }

                            }
                        }
                        // Runs in the same outer iteration as a successful expiry match.
                        if (strNext == FieldLabel_Address)
                        {

                            for (int i = nIndex; i < OCRRawDataFields.Length; i++)
                            {

                                strText = OCRRawDataFields[i].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }
                                // A field counts as the address if it has the 5. marker, or a bare
                                // 5 at index 11 or later. If the text still starts with 5 after
                                // removing "5.", every 5 in it is removed.
                                if (strText.Contains("5.") || (strText.Contains("5") && i >= 11))
                                {
                                    strText = strText.Replace("5.", "");
                                    if (strText.StartsWith("5"))
                                    {
                                        strText = strText.Replace("5", "");
                                    }
                                    sField.Label = FieldLabel_Address;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[i].Score;
                                    sField.Aoi = OCRRawDataFields[i].Aoi;
                                    sField.FieldSource = OCRRawDataFields[i].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                    strNext = "sex";
                                    nIndex = i;
                                    break;
                                }

                            }
                        }
                        // The sex line is marked 6.; the search starts where the address was
                        // found.
                        if (strNext == "sex")
                        {

                            for (int i = nIndex; i < OCRRawDataFields.Length; i++)
                            {

                                strText = OCRRawDataFields[i].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }
                                if (strText.Contains("6."))
                                {
                                    strText = strText.Replace("6.", "");
                                    sField.Label = FieldLabel_Sex;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[i].Score;
                                    sField.Aoi = OCRRawDataFields[i].Aoi;
                                    sField.FieldSource = OCRRawDataFields[i].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                    strNext = FieldLabel_Restrictions;
                                    // The restrictions search starts after the sex field.
                                    nIndex = i + 1;
                                    break;
                                }

                            }
                        }
                        // Takes the first non-empty field after sex either way. Markers Z., 7. or
                        // a leading Z are removed when present; otherwise the text is kept as it
                        // is.
                        if (strNext == FieldLabel_Restrictions)
                        {
                            for (int i = nIndex; i < OCRRawDataFields.Length; i++)
                            {

                                strText = OCRRawDataFields[i].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }
                                // A leading Z is dropped by removing the first character.
                                if (strText.Contains("Z.") || strText.Contains("7.") || strText.StartsWith("Z"))
                                {
                                    strText = strText.Replace("Z.", "");
                                    strText = strText.Replace("7.", "");
                                    if (strText.StartsWith("Z"))
                                    {
                                        strText = strText.Remove(0, 1);

                                    }
                                    sField.Label = FieldLabel_Restrictions;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[i].Score;
                                    sField.Aoi = OCRRawDataFields[i].Aoi;
                                    sField.FieldSource = OCRRawDataFields[i].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                    strNext = "LicenseNumber";
                                    nIndex = i;
                                    break;
                                }
                                else
                                {
                                    sField.Label = FieldLabel_Restrictions;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[i].Score;
                                    sField.Aoi = OCRRawDataFields[i].Aoi;
                                    sField.FieldSource = OCRRawDataFields[i].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                    strNext = "LicenseNumber";
                                    nIndex = i;
                                    break;
                                }
                            }
                        }
                        // Starts at the restrictions field itself. It accepts the 8. or 3. marker,
                        // or more than 8 digits, and sets bFound, which skips the fallback below.
                        if (strNext == "LicenseNumber")
                        {
                            for (int i = nIndex; i < OCRRawDataFields.Length; i++)
                            {

                                strText = OCRRawDataFields[i].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }
                                // Both markers are removed from the stored text.
                                if (strText.Contains("8.") || strText.Contains("3.") || strText.Count(char.IsDigit) > 8)
                                {
                                    strText = strText.Replace("8.", "");
                                    strText = strText.Replace("3.", "");
                                    sField.Label = FieldLabel_License_Number;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[i].Score;
                                    sField.Aoi = OCRRawDataFields[i].Aoi;
                                    sField.FieldSource = OCRRawDataFields[i].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                    strNext = "--";
                                    nIndex = i;
                                    bFound = true;
                                    break;
                                }

                            }
                        }

                    }

                    // If the staged scan found no number, the first field without a dash and with
                    // more than 8 digits is taken, for example "1712345678".
                    if (!bFound)
                    {

                        for (int i = 0; i < OCRRawDataFields.Length; i++)
                        {

                            string strText2 = OCRRawDataFields[i].Text;
                            strText2 = Regex.Replace(strText2, @"[^\p{L}0-9\s@#\-.+,/]", "");
                            if (strText2 == string.Empty)
                            {
                                continue;
                            }
                            // The dash test keeps date lines out, since dates on this layout carry
                            // dashes.
                            if (!strText2.Contains("-") && strText2.Count(char.IsDigit) > 8)
                            {
                                strText2 = strText2.Replace("8.", "");
                                strText2 = strText2.Replace("3.", "");
                                sField.Label = FieldLabel_License_Number;
                                sField.Text = strText2;
                                sField.Score = OCRRawDataFields[i].Score;
                                sField.Aoi = OCRRawDataFields[i].Aoi;
                                sField.FieldSource = OCRRawDataFields[i].FieldSource;

                                sDocumentInfo.Fields.Add(sField);
                                break;
                            }

                        }


                    }
                }
                else if (sDocumentInfo.DocumentType == eDocumentType.DL && sDocumentInfo.DocumentSubType == "NewDL")
                {
                    // New licence: each label is found by keyword, and its value is read from a
                    // fixed offset after the label field (one or two fields on).
                    sDocumentInfo.FaceImage = GetImage(strImage, 89, 105, 689, 752);
                    sDocumentInfo.SignatureImage = GetImage(strImage, 89, 900, 689, 230);


                    // The else-if chain tests only the branch for the current stage, plus the
                    // branch for more than 9 digits, so each field can trigger at most one action.
                    for (int i = 0; i < OCRRawDataFields.Length; i++)
                    {
                        SOCRField sField = new SOCRField();
                        string strText = OCRRawDataFields[i].Text;
                        strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                        if (strText == string.Empty)
                        {
                            continue;
                        }

                        // First stage: APELLIDO while no stage is set.
                        if (strNext == "" && strText.Contains("APELLIDO"))
                        {
                            // The next field is the value. If it cleans to empty, the stage does
                            // not advance, so a later APELLIDO can try again.
                            if (i + 1 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 1].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_Last_Name;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 1].Score;
                                sField.Aoi = OCRRawDataFields[i + 1].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 1].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "FirstName";

                            }
                        }
                        else if (strNext == "FirstName" && (strText.Contains("NOMBRE") || strText.Contains("NOMRE")))
                        {
                            // The value is the field after NOMBRE; NOMRE is also accepted.
                            if (i + 1 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 1].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_First_Name;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 1].Score;
                                sField.Aoi = OCRRawDataFields[i + 1].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 1].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = FieldLabel_Sex;

                            }
                        }
                        else if (strNext == FieldLabel_Sex && strText.Contains("SEXO"))
                        {

                            // Starts at the SEXO field itself and takes the first cleaned text of
                            // exactly one character, such as "M".
                            for (int x = i; x < OCRRawDataFields.Length; x++)
                            {
                                strText = OCRRawDataFields[x].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }
                                if(strText.Length!=1)
                                {
                                    continue;
                                }
                                sField.Label = FieldLabel_Sex;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[x].Score;
                                sField.Aoi = OCRRawDataFields[x].Aoi;
                                sField.FieldSource = OCRRawDataFields[x].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "DateOfBirth";

                                break;

                            }
                        }
                        else if (strNext == "DateOfBirth" && strText.Count(char.IsDigit) > 5 && strText.Contains("-"))
                        {
                            // The inner loop starts at i, whose cleaned text is already known to
                            // be non-empty, so the triggering field itself becomes the DOB. The
                            // guard means the last field cannot be taken.
                            if (i + 1 < OCRRawDataFields.Length)
                            {
                                for (int x = i; x < OCRRawDataFields.Length; x++)
                                {
                                    strText = OCRRawDataFields[x].Text;
                                    strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                    if (strText == string.Empty)
                                    {
                                        continue;
                                    }
                                    sField.Label = FieldLabel_DOB;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[x].Score;
                                    sField.Aoi = OCRRawDataFields[x].Aoi;
                                    sField.FieldSource = OCRRawDataFields[x].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);

                                    strNext = "PlaceOfBirth";
                                    break;
                                }
                            }
                        }
                        else if (strNext == "PlaceOfBirth" && (strText.Contains("POB") || strText.Contains("DAD/PO")))
                        {
                            // The value is two fields after a POB or DAD/PO heading, skipping the
                            // field in between.
                            if (i + 2 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_POB;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "IssueAuth";

                            }
                        }
                        else if (strNext == "IssueAuth" && (strText.Contains("ISSAUTH")))
                        {
                            // The value is two fields after ISSAUTH. The next branch also accepts
                            // a field carrying its own 9. marker.
                            if (i + 2 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_Issuing_Authority;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2 ].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "IssueDate";

                            }
                        }
                        else if (strNext == "IssueAuth" && (strText.Contains("9.")))
                        {

                            // Cleans the same field again; the 9. marker is removed and the rest
                            // is the authority.
                            strText = OCRRawDataFields[i].Text;
                            strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                            if (strText == string.Empty)
                            {
                                continue;
                            }
                            strText = strText.Replace("9.", "");
                            sField.Label = FieldLabel_Issuing_Authority;
                            sField.Text = strText;
                            sField.Score = OCRRawDataFields[i].Score;
                            sField.Aoi = OCRRawDataFields[i].Aoi;
                            sField.FieldSource = OCRRawDataFields[i].FieldSource;

                            sDocumentInfo.Fields.Add(sField);

                            strNext = "IssueDate";


                        }



                        else if (strNext == "IssueDate" && strText.Contains("FECH"))
                        {
                            // The value is two fields after a FECH heading.
                            if (i + 2 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_IssueDate;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "ExpirationDate";

                            }
                        }
                        else if (strNext == "ExpirationDate" && strText.Contains("EXP"))
                        {
                            // The value is two fields after an EXP heading.
                            if (i + 2 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_ExpireDate;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "LicenseNumber";

                            }
                        }
                        else if (strNext == "LicenseNumber" && strText.Contains("LICE"))
                        {

                            // The value is two fields after a LICE heading.
                            if (i + 2 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_License_Number;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = FieldLabel_Category;

                            }
                        }
                        else if (strText.Count(char.IsDigit) > 9)
                        {
                            // Any field with more than 9 digits that no earlier branch took
                            // becomes the licence number. It jumps the stage to Category, so
                            // stages still pending are no longer tried.
                            strText = OCRRawDataFields[i].Text;
                            strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                            if (strText == string.Empty)
                            {
                                continue;
                            }

                            sField.Label = FieldLabel_License_Number;
                            sField.Text = strText;
                            sField.Score = OCRRawDataFields[i].Score;
                            sField.Aoi = OCRRawDataFields[i].Aoi;
                            sField.FieldSource = OCRRawDataFields[i].FieldSource;

                            sDocumentInfo.Fields.Add(sField);

                            strNext = FieldLabel_Category;



                        }




                        else if (strNext == FieldLabel_Category && strText.Contains("CATE"))
                        {

                            // Last stage: the value is two fields after CATE; the stage then
                            // becomes "--", which no branch tests.
                            if (i + 2 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_Category;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "--";

                            }
                        }
                    }



                }
                else if (sDocumentInfo.DocumentType == eDocumentType.ID && sDocumentInfo.DocumentSubType == "OldID")
                {
                    // Old ID: a field with both FIRM and CED marks the layout that has a
                    // signature.
                    bool bSignatureFound = false;

                    foreach (var field in OCRRawDataFields)
                    {
                        SOCRField sField = new SOCRField();

                        string strText = field.Text;
                        if (strText.Contains("FIRM") && strText.Contains("CED"))
                        {
                            bSignatureFound = true;
                            break;
                        }
                    }
                    // The two layouts use different fixed face positions. Without the marker, only
                    // the face is cropped and SignatureImage stays unset.
                    if (bSignatureFound == true)
                    {
                        sDocumentInfo.FaceImage = GetImage(strImage, 715, 195, 240, 265);
                        sDocumentInfo.SignatureImage = GetImage(strImage, 725, 470, 230, 105);
                    }
                    else
                    {
                        sDocumentInfo.FaceImage = GetImage(strImage, 90, 270, 390, 540);
                    }
                    // Mixes content tests (card title, ID number, citizenship) with positional
                    // stages, in which fields after a heading are taken in order without checking
                    // their content.
                    foreach (var field in OCRRawDataFields)
                    {
                        // Single-character raw fields are skipped before cleaning, so they never
                        // fill a positional stage.
                        if (field.Text.Length == 1) continue;

                        SOCRField sField = new SOCRField();

                        string strText = field.Text;
                        strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                        if (strText == string.Empty)
                        {
                            continue;
                        }
                        // Replaced by a fixed card-type wording.
                        if (strText.Contains("IDENT") && strText.Contains("CEDU"))
                        {

                            sField.Label = FieldLabel_CardType;

                            sField.Text = "IDENTIFICACION Y CEDULACION";
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;
                            sDocumentInfo.Fields.Add(sField);
                            continue;

                        }

                        // With more than 5 digits, "8." and "N." are removed and the text is
                        // reduced to digits. Exactly 10 digits make the ID number. Any other count
                        // falls through to the stage checks below, with the text already reduced
                        // to digits.
                        if (strText.Count(char.IsDigit) > 5)
                        {
                            if (strText.Contains("8."))
                            {
                                strText = strText.Replace("8.", "");

                            }
                            if (strText.Contains("N."))
                            {
                                strText = strText.Replace("N.", "");

                            }

                            // Records whether a dash appeared, so that it can be put back after
                            // stripping.
                            bool bDash = false;
                            if (strText.Contains("-"))
                            {
                                bDash = true;
                            }
                            strText = System.Text.RegularExpressions.Regex.Replace(strText, @"\D", "");
                            // For example, "N. 171234567-8" becomes "1712345678" and then
                            // "171234567-8", with the dash before the last digit.
                            if (strText.Length == 10)
                            {

                                if (bDash == true)
                                {
                                    strText = strText.Insert(9, "-");
                                }

                                sField.Label = FieldLabel_ID_Number;
                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;
                                sDocumentInfo.Fields.Add(sField);
                                continue;

                            }

                        }
                        else
                        {


                            // Fixed wording is stored instead of the OCR text.
                            if (strText.Contains("CIUDADAN"))
                            {


                                sField.Label = FieldLabel_Type;

                                sField.Text = "CIUDADANiA";
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;
                                sDocumentInfo.Fields.Add(sField);
                                continue;
                            }

                            // This heading starts the positional stages: the next two fields are
                            // last name and first name.
                            if (strText.Contains("APELLIDO") && strText.Contains("NOMBRES"))
                            {
                                strNext = "LastNameNext";
                                continue;
                            }

                        }


                        // Takes the field after the heading as it is, whatever its content.
                        if (strNext == "LastNameNext")
                        {

                            sField.Label = FieldLabel_Last_Name;

                            sField.Text = strText;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;
                            sDocumentInfo.Fields.Add(sField);

                            strNext = "FirstNameNext";
                            continue;
                        }
                        // The field after the last name.
                        if (strNext == "FirstNameNext")
                        {
                            sField.Label = FieldLabel_First_Name;

                            sField.Text = strText;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;

                            sDocumentInfo.Fields.Add(sField);
                            strNext = "NamesDone";
                            continue;
                        }
                        // Waits for a heading with both LUGA and IMIENTO. The next three fields
                        // are then taken in order as POB, POB2 and place of voting.
                        if (strNext == "NamesDone")
                        {
                            if (strText.Contains("LUGA") && strText.Contains("IMIENTO"))
                            {
                                strNext = "PlaceOfBirth";

                                continue;



                            }

                        }
                        // The text is stored without any content check.
                        if (strNext == "PlaceOfBirth")
                        {
                            sField.Label = FieldLabel_POB;

                            sField.Text = strText;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;

                            sDocumentInfo.Fields.Add(sField);
                            strNext = "PlaceOfBirth2";
                            continue;
                        }
                        // The second field after the heading.
                        if (strNext == "PlaceOfBirth2")
                        {
                            sField.Label = FieldLabel_POB2;

                            sField.Text = strText;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;

                            sDocumentInfo.Fields.Add(sField);
                            strNext = "PlaceOfVoting";
                            continue;
                        }

                        // The third field after the heading.
                        if (strNext == "PlaceOfVoting")
                        {
                            sField.Label = FieldLabel_Place_Of_Voting;

                            sField.Text = strText;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;
                            sDocumentInfo.Fields.Add(sField);

                            strNext = "Dob";
                            continue;
                        }
                        // Reduces the text to digits. Exactly 8 digits are formatted as a date;
                        // anything else leaves the stage at Dob for the next field.
                        if (strNext == "Dob")
                        {

                            strText = System.Text.RegularExpressions.Regex.Replace(strText, @"\D", "");
                            if (strText.Length == 8)
                            {
                                // The second insert counts the first dash: "19800512" becomes
                                // "1980-0512" and then "1980-05-12".
                                strText = strText.Insert(4, "-").Insert(7, "-");
                                sField.Label = FieldLabel_DOB;

                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;

                                sDocumentInfo.Fields.Add(sField);
                                strNext = FieldLabel_Nationality;
                                continue;
                            }

                        }
                        // The label word is removed from the same field, so the value has to be on
                        // the heading line.
                        if (strNext == FieldLabel_Nationality)
                        {
                            if (strText.Contains("NACIONALIDAD"))
                            {
                                strText = strText.Replace("NACIONALIDAD", "");
                                sField.Label = FieldLabel_Nationality;

                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;

                                sDocumentInfo.Fields.Add(sField);
                                strNext = FieldLabel_Sex;
                                continue;
                            }

                        }
                        // The value follows SEXO on the same line.
                        if (strNext == FieldLabel_Sex)
                        {
                            if (strText.Contains("SEXO"))
                            {
                                strText = strText.Replace("SEXO", "");
                                sField.Label = FieldLabel_Sex;

                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;
                                sDocumentInfo.Fields.Add(sField);

                                strNext = FieldLabel_Status;
                                continue;

                            }

                        }

                        // Both words must appear in the field.
                        if (strNext == FieldLabel_Status)
                        {
                            if (strText.Contains("ESTADO") && strText.Contains("CIVIL"))
                            {
                                // Only the exact phrase with one space is removed; other spacing
                                // keeps the words in the text.
                                strText = strText.Replace("ESTADO CIVIL", "");

                                sField.Label = FieldLabel_Status;

                                sField.Text = strText;
                                sField.Score = field.Score;
                                sField.Aoi = field.Aoi;
                                sField.FieldSource = field.FieldSource;
                                sDocumentInfo.Fields.Add(sField);

                                strNext = "Status1";
                                continue;
                            }

                        }
                        // FIRM fields are skipped without advancing, so the next other field is
                        // taken.
                        if (strNext == "Status1")
                        {

                            if (strText.Contains("FIRM"))
                            {
                                continue;
                            }
                            sField.Label = FieldLabel_Status1;

                            sField.Text = strText;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;

                            sDocumentInfo.Fields.Add(sField);


                            strNext = "Status2";
                            continue;
                        }
                        // The stage never advances from here, so every later field that does not
                        // contain FIRM is added as Status 2.
                        if (strNext == "Status2")
                        {
                            if (strText.Contains("FIRM"))
                            {
                                continue;
                            }
                            sField.Label = FieldLabel_Status2;

                            sField.Text = strText;
                            sField.Score = field.Score;
                            sField.Aoi = field.Aoi;
                            sField.FieldSource = field.FieldSource;

                            sDocumentInfo.Fields.Add(sField);

                        }

                    }
                }
                else if (sDocumentInfo.DocumentType == eDocumentType.ID && sDocumentInfo.DocumentSubType == "NewID")
                {
                    // Default crop positions, used when no CEDULA field is found. Width and height
                    // never change.
                    int nFaceX = 95;
                    int nFaceY = 200;
                    int nFaceWidth = 590;
                    int nFaceHeight = 775;

                    int nSignatureX = 520;
                    int nSignatureY = 775;
                    int nSignatureWidth = 800;
                    int nSignatureHeight = 250;


                    // Tests the raw OCR text, case-sensitively, before any cleaning.
                    for (int i = 0; i < OCRRawDataFields.Length; i++)
                    {

                        string strText = OCRRawDataFields[i].Text;
                        if (strText.Contains("CEDULA"))
                        {
                            // The crops are placed at fixed offsets from the CEDULA box. For
                            // example, a box at (100,50) puts the face at (115,335) and the
                            // signature at (770,1120).
                            nFaceX = OCRRawDataFields[i].Aoi.X + 15;
                            nFaceY = OCRRawDataFields[i].Aoi.Y + 285;

                            nSignatureX = OCRRawDataFields[i].Aoi.X + 670;
                            nSignatureY = OCRRawDataFields[i].Aoi.Y + 1070;
                            break;
                        }
                    }


                    // An anchor near the edge can push a crop outside the image, in which case
                    // GetImage returns null.
                    sDocumentInfo.FaceImage = GetImage(strImage, nFaceX, nFaceY, nFaceWidth, nFaceHeight);

                    sDocumentInfo.SignatureImage = GetImage(strImage, nSignatureX, nSignatureY, nSignatureWidth, nSignatureHeight);

                    // Heading-then-value stages; each value is found by position or by a content
                    // test on the fields that follow the heading.
                    for (int i = 0; i < OCRRawDataFields.Length; i++)
                    {
                        SOCRField sField = new SOCRField();
                        string strText = OCRRawDataFields[i].Text;
                        strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                        if (strText == string.Empty)
                        {
                            continue;
                        }

                        // The guard requires two fields after the heading: the first and second
                        // last names.
                        if (strNext == "" && strText.Contains("APELLIDO"))
                        {
                            if (i + 2 < OCRRawDataFields.Length)
                            {
                                // If the first value cleans to empty, the stage does not advance
                                // and nothing is added.
                                strText = OCRRawDataFields[i + 1].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_Last_Name;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 1].Score;
                                sField.Aoi = OCRRawDataFields[i + 1].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 1].FieldSource;

                                sDocumentInfo.Fields.Add(sField);


                                // A new struct, so the second surname does not reuse the first
                                // one's values.
                                sField = new SOCRField();

                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_Last_Name2;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "FirstName";

                            }
                        }
                        else if (strNext == "FirstName" && strText.Contains("NOMBRE"))
                        {
                            if (i + 1 < OCRRawDataFields.Length)
                            {
                                // Takes the first non-empty field after the NOMBRE heading.
                                for (int x = i + 1; x < OCRRawDataFields.Length; x++)
                                {
                                    strText = OCRRawDataFields[x].Text;
                                    strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                    if (strText == string.Empty)
                                    {
                                        continue;
                                    }
                                    sField.Label = FieldLabel_First_Name;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[x].Score;
                                    sField.Aoi = OCRRawDataFields[x].Aoi;
                                    sField.FieldSource = OCRRawDataFields[x].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);

                                    strNext = FieldLabel_Nationality;
                                    break;
                                }
                            }
                        }
                        else if (strNext == FieldLabel_Nationality && strText.Contains("NACIONAL"))
                        {
                            if (i + 1 < OCRRawDataFields.Length)
                            {
                                // Takes the first non-empty field after the NACIONAL heading.
                                for (int x = i + 1; x < OCRRawDataFields.Length; x++)
                                {


                                    strText = OCRRawDataFields[x].Text;
                                    strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                    if (strText == string.Empty)
                                    {
                                        continue;
                                    }
                                    sField.Label = FieldLabel_Nationality;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[x].Score;
                                    sField.Aoi = OCRRawDataFields[x].Aoi;
                                    sField.FieldSource = OCRRawDataFields[x].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);

                                    strNext = FieldLabel_Sex;
                                    break;
                                }
                            }
                        }
                        else if (strNext == FieldLabel_Sex && strText.Contains("SEX"))
                        {

                            // Requires three fields after the heading. It then takes the first
                            // later field that is not empty, has no FECHA and has at most 4
                            // digits, which skips the date heading and the date.
                            if (i + 3 < OCRRawDataFields.Length)
                            {
                                for (int x = i + 1; x < OCRRawDataFields.Length; x++)
                                {
                                    strText = OCRRawDataFields[x].Text;
                                    strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                    if (strText == string.Empty || strText.Contains("FECHA") || strText.Count(char.IsDigit) > 4)
                                    {
                                        continue;
                                    }
                                    sField.Label = FieldLabel_Sex;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[x].Score;
                                    sField.Aoi = OCRRawDataFields[x].Aoi;
                                    sField.FieldSource = OCRRawDataFields[x].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);

                                    strNext = "DateOfBirth";
                                    break;
                                }
                            }
                        }
                        else if (strNext == "DateOfBirth" && (strText.Contains("FECH") || strText.Contains("NACIM")))
                        {
                            if (i + 1 < OCRRawDataFields.Length)
                            {
                                // Takes the first later field with more than 4 digits as the birth
                                // date, skipping heading words.
                                for (int x = i + 1; x < OCRRawDataFields.Length; x++)
                                {

                                    strText = OCRRawDataFields[x].Text;
                                    strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                    if (strText == string.Empty || strText.Count(char.IsDigit) <= 4)
                                    {
                                        continue;
                                    }
                                    sField.Label = FieldLabel_DOB;
                                    sField.Text = strText;
                                    sField.Score = OCRRawDataFields[x].Score;
                                    sField.Aoi = OCRRawDataFields[x].Aoi;
                                    sField.FieldSource = OCRRawDataFields[x].FieldSource;

                                    sDocumentInfo.Fields.Add(sField);
                                    strNext = "PlaceOfBirth";
                                    break;
                                }
                            }
                        }
                        else if (strNext == "PlaceOfBirth" && strText.Contains("LUGAR"))
                        {
                            // The place of birth is two fields after LUGAR and its second line is
                            // four fields after. Both must exist, or the stage does not advance.
                            if (i + 4 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 2].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }


                                sField.Label = FieldLabel_POB;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 2].Score;
                                sField.Aoi = OCRRawDataFields[i + 2].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 2].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                sField = new SOCRField();

                                // If this cleans to empty, the first POB has already been added
                                // but the stage stays, so a later LUGAR heading can add POB again.
                                strText = OCRRawDataFields[i + 4].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }
                                sField.Label = FieldLabel_POB2;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 4].Score;
                                sField.Aoi = OCRRawDataFields[i + 4].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 4].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "DocumentNumber";

                            }
                        }

                        else if (strNext == "DocumentNumber" && (strText.Contains("DOCUMENT") || strText.Count(char.IsDigit) > 8))
                        {
                            // A DOCUMENT heading reads the value two fields on; a field that
                            // itself has more than 8 digits is the value.
                            int nOffset = 2;
                            if (strText.Count(char.IsDigit) > 8)
                            {
                                nOffset = 0;
                            }
                            if (i + nOffset < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + nOffset].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_DOC_Number;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + nOffset].Score;
                                sField.Aoi = OCRRawDataFields[i + nOffset].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + nOffset].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = "ExpireDate";

                            }
                        }
                        else if (strNext == "ExpireDate" && strText.Contains("VENCIMIENTO"))
                        {
                            // The expiry date is the field right after the VENCIMIENTO heading.
                            if (i + 1 < OCRRawDataFields.Length)
                            {
                                strText = OCRRawDataFields[i + 1].Text;
                                strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                                if (strText == string.Empty)
                                {
                                    continue;
                                }

                                sField.Label = FieldLabel_ExpireDate;
                                sField.Text = strText;
                                sField.Score = OCRRawDataFields[i + 1].Score;
                                sField.Aoi = OCRRawDataFields[i + 1].Aoi;
                                sField.FieldSource = OCRRawDataFields[i + 1].FieldSource;

                                sDocumentInfo.Fields.Add(sField);

                                strNext = FieldLabel_ID_Number;

                            }
                        }

                        else if (strNext == FieldLabel_ID_Number && strText.Contains("NUI"))
                        {

                            // The label and every dot are removed from the field itself. For
                            // example, "NUI.1.712.345.678" gives "1712345678".
                            strText = OCRRawDataFields[i].Text;
                            strText = Regex.Replace(strText, @"[^\p{L}0-9\s@#\-.+,/]", "");
                            strText = strText.Replace("NUI", "");
                            strText = strText.Replace(".", "");

                            if (strText == string.Empty)
                            {
                                continue;
                            }

                            sField.Label = FieldLabel_ID_Number;
                            sField.Text = strText;
                            sField.Score = OCRRawDataFields[i].Score;
                            sField.Aoi = OCRRawDataFields[i].Aoi;
                            sField.FieldSource = OCRRawDataFields[i].FieldSource;

                            sDocumentInfo.Fields.Add(sField);

                            // Last stage; the loop ends here, so fields after the NUI field are
                            // never read.
                            break;


                        }




                    }



                }


            }


            // Success means at least one field was added, whichever layout ran.
            if (sDocumentInfo.Fields.Count > 0) nRetVal = 1;


            mScanDevice.WriteToLog("CDocumentLib:ProcessDocument_Ecuador Ends retVal = " + nRetVal);
            return nRetVal;
        }


        /// <summary>
        /// Puts the detection values back to NotFound and drops the fields and images.
        /// DocumentSubType keeps its value, and the bitmaps are released without being disposed.
        /// </summary>
        private void ResetDocumentInfo(ref SDocumentInfo sDocumentInfo)
        {
            sDocumentInfo.DocumentCountry = eDocumentCountry.NotFound;
            sDocumentInfo.DocumentRegion = eDocumentRegion.NotFound;
            sDocumentInfo.DocumentState = eDocumentState.NotFound;
            sDocumentInfo.DocumentType = eDocumentType.NotFound;
            sDocumentInfo.FaceImage = null;
            sDocumentInfo.SignatureImage = null;
            sDocumentInfo.Fields = null;
        }

    }
}
