/*
 * Checks CDocumentLib.ProcessDocument against synthetic cards. Each Document lists the text items
 * to draw, the type, region, country, state and fields the reader must report, and the sizes of
 * the face and signature crops it must cut. Documents feeds four Ecuador layouts and three
 * California ones into a single theory. Other tests cover an unrecognised card, a misread state
 * name, a sideways image and rotating a file in place.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PrineDor.SDK.Document;
using Xunit;
using static PrineDor.SDK.Document.CDocumentLib;

namespace SDK.Tests
{
    public class DocumentTests
    {
        /// <summary>A test document: its size, its text items (text, x, y) and what the reader must find.</summary>
        public class Document
        {
            /// <summary>
            /// TextSize is shared by all items, and no case below changes it from 30.
            /// </summary>
            public int Width, Height, TextSize = 30;
            public (string Text, int X, int Y)[] Items;
            public eDocumentType Type;
            public string SubType = "";
            public eDocumentRegion Region;
            public eDocumentCountry Country;
            public eDocumentState State;
            public Dictionary<string, string> Fields;
            /// <summary>
            /// These are the exact pixel sizes the face and signature crops must have.
            /// </summary>
            public Size Face, Signature;

            public string Draw()
            {
                // Draws each item at its x and y with the shared TextSize and returns the path of
                // the image file that TestImages.DrawText writes.
                return TestImages.DrawText(Width, Height, Items.Select(i => (i.Text, i.X, i.Y, TextSize)).ToArray());
            }

            public override string ToString()
            {
                // Names each theory case by country, state, type and subtype, for example "Ecuador
                // None DL OldDL"; California cases end with an empty subtype.
                return Country + " " + State + " " + Type + " " + SubType;
            }
        }

        /// <summary>Items one a row, from y = nTop down, nStep apart; a row's "|" splits it into items nGap apart.</summary>
        static (string, int, int)[] Rows(int nX, int nTop, int nStep, int nGap, params string[] rows)
        {
            // Worked example: Rows(10, 20, 50, 100, "A", "B|C") gives ("A", 10, 20), ("B", 10, 70)
            // and ("C", 110, 70). An nStep of 0 puts every row at nTop.
            return rows.SelectMany((r, n) => r.Split('|').Select((t, k) => (t, nX + k * nGap, nTop + n * nStep))).ToArray();
        }

        static Document California(eDocumentType eType)
        {
            // DL sets neither flag, so the three cases are a plain licence, a minor licence and an
            // ID card.
            bool bID = eType == eDocumentType.ID, bMinor = eType == eDocumentType.Minor_DL;
            // The first four rows come in this order: state name, card title, number and expiry.
            List<string> rows = new List<string> { "CALIFORNIA", bID ? "IDENTIFICATION CARD" : "DRIVER LICENSE", bID ? "ID A7654321" : "DL D1234567", "EXP 08/31/2028" };
            // A minor licence adds the dates on which the holder turns 18 and 21.
            if (bMinor) rows.AddRange(new[] { "AGE 18 IN 01/15/2027", "AGE 21 IN 01/15/2030" });
            // ID cards get no class or endorsement rows.
            if (!bID) rows.AddRange(new[] { "CLASS C", "END NONE" });
            rows.AddRange(new[] { "LN PUBLIC", "FN JOHN", "100 MAIN STREET", "SACRAMENTO CA 95814", "DOB 01/31/1990", "RSTR NONE", "SEX M", "HAIR BRN", "EYES BLU", "HGT 5-09", "WGT 150 LBS", "DD 2026ABCD", "08/31/2023" });
            // These are the expected fields, keyed by the library's labels. A licence's card type
            // is DRIVER LICENSE CARD although its drawn title is DRIVER LICENSE. The value of the
            // DD row goes under Limitations, and the bare last date goes under IssueDate.
            Dictionary<string, string> fields = new Dictionary<string, string>
            {
                { FieldLabel_CardType, bID ? "IDENTIFICATION CARD" : "DRIVER LICENSE CARD" },
                { bID ? FieldLabel_ID_Number : FieldLabel_License_Number, bID ? "A7654321" : "D1234567" },
                { FieldLabel_ExpireDate, "08/31/2028" }, { FieldLabel_Last_Name, "PUBLIC" }, { FieldLabel_First_Name, "JOHN" },
                { FieldLabel_Address, "100 MAIN STREET" }, { FieldLabel_City, "SACRAMENTO CA 95814" }, { FieldLabel_DOB, "01/31/1990" },
                { FieldLabel_Restrictions, "NONE" }, { FieldLabel_Sex, "M" }, { FieldLabel_Hair, "BRN" }, { FieldLabel_Eyes, "BLU" },
                { FieldLabel_Height, "5-09" }, { FieldLabel_Weight, "150 LBS" }, { FieldLabel_Limitations, "2026ABCD" }, { FieldLabel_IssueDate, "08/31/2023" }
            };
            if (!bID)
            {
                fields.Add(FieldLabel_Class, "C");
                fields.Add(FieldLabel_Endorsement, "NONE");
            }
            // These use the same flags as the drawn rows, so each extra row has a matching
            // expected field.
            if (bMinor)
            {
                fields.Add(FieldLabel_Age18, "01/15/2027");
                fields.Add(FieldLabel_Age21, "01/15/2030");
            }
            Document doc = new Document { Type = eType, Region = eDocumentRegion.USA, Country = eDocumentCountry.United_States, State = eDocumentState.California, Fields = fields };
            if (bMinor)
            {
                // portrait card: face and signature scaled from a 647 x 1014 card
                doc.Width = 970; doc.Height = 1521;
                // The 970 x 1521 card is the 647 x 1014 card at about 1.5 times. Its 21 rows start
                // at x = 540 and run from y = 40 to y = 40 + 20 x 54 = 1120.
                doc.Items = Rows(540, 40, 54, 0, rows.ToArray());
                doc.Face = new Size(449, 600);
                doc.Signature = new Size(464, 90);
            }
            else
            {
                // landscape card: face and signature scaled from a 2320 x 1465 card
                doc.Width = 1160; doc.Height = 1100;
                // A licence has 19 rows, the last at y = 20 + 18 x 50 = 920. The ID card has 17
                // rows, the last at y = 820, both within the 1100-pixel height.
                doc.Items = Rows(460, 20, 50, 0, rows.ToArray());
                doc.Face = new Size(338, 675);
                doc.Signature = new Size(425, 142);
            }
            return doc;
        }

        static Document Ecuador(eDocumentType eType, string strSubType, int nWidth, int nHeight, (string, int, int)[] items, Size face, Size signature, params string[] fields)
        {
            Dictionary<string, string> expected = new Dictionary<string, string>();
            // fields alternates label and value. An odd count makes fields[i + 1] throw, and a
            // repeated label makes Add throw.
            for (int i = 0; i < fields.Length; i += 2)
            {
                expected.Add(fields[i], fields[i + 1]);
            }
            // Ecuador cases have no state, so State is None and the region is South_America.
            return new Document { Width = nWidth, Height = nHeight, Items = items, Type = eType, SubType = strSubType, Region = eDocumentRegion.South_America, Country = eDocumentCountry.Ecuador, State = eDocumentState.None, Fields = expected, Face = face, Signature = signature };
        }

        /// <summary>
        /// Each yield is one theory case: an object array holding a single Document.
        /// </summary>
        public static IEnumerable<object[]> Documents()
        {
            // Old licence with numbered rows. Row 3, "12-03-1980/QUITO", must split into DOB and
            // POB, and the lone "O+" row gives the blood type.
            yield return new object[] { Ecuador(eDocumentType.DL, "OldDL", 1600, 1280,
                Rows(800, 40, 56, 0, "O+", "ECUADOR", "LICENCIA DE CONDUCIR", "1. PEREZ LOPEZ", "2. JUAN CARLOS", "3. 12-03-1980/QUITO", "4a. 10-01-2020", "4b. 10-01-2026", "5. AV AMAZONAS N34", "6. M", "7. NINGUNA", "8. 1712345678"),
                new Size(690, 870), new Size(680, 335),
                FieldLabel_BloodType, "O+", FieldLabel_Last_Name, "PEREZ LOPEZ", FieldLabel_First_Name, "JUAN CARLOS", FieldLabel_DOB, "12-03-1980", FieldLabel_POB, "QUITO",
                FieldLabel_IssueDate, "10-01-2020", FieldLabel_ExpireDate, "10-01-2026", FieldLabel_Address, "AV AMAZONAS N34", FieldLabel_Sex, "M", FieldLabel_Restrictions, "NINGUNA", FieldLabel_License_Number, "1712345678") };
            // New licence with label rows above value rows. With nGap 420, the part after "|"
            // lands 420 pixels right of the 820 column; for example, PLACE OF BIRTH is drawn at
            // (1240, 30 + 10 x 48 = 510).
            yield return new object[] { Ecuador(eDocumentType.DL, "NewDL", 1700, 1200,
                Rows(820, 30, 48, 420, "ECUADOR", "LICENCIA DE CONDUCIR", "APELLIDOS", "GARCIA MORA", "NOMBRES", "MARIA JOSE", "SEXO", "F", "FECHA DE NACIMIENTO", "20-08-1990", "CIUDAD/POB|PLACE OF BIRTH", "GUAYAQUIL",
                    "9. ANT QUITO", "FECHA EXPEDICION|DATE OF ISSUE", "01-02-2021", "EXPIRACION|EXPIRY", "01-02-2026", "LICENCIA No|LICENSE", "0912345678", "CATEGORIA|CATEGORY", "B"),
                new Size(689, 752), new Size(689, 230),
                FieldLabel_Last_Name, "GARCIA MORA", FieldLabel_First_Name, "MARIA JOSE", FieldLabel_Sex, "F", FieldLabel_DOB, "20-08-1990", FieldLabel_POB, "GUAYAQUIL", FieldLabel_Issuing_Authority, "ANT QUITO",
                FieldLabel_IssueDate, "01-02-2021", FieldLabel_ExpireDate, "01-02-2026", FieldLabel_License_Number, "0912345678", FieldLabel_Category, "B") };
            // Old ID card drawn as one column from (40, 20), rows 46 pixels apart. The consecutive
            // rows PICHINCHA, QUITO and SANTA PRISCA must map to POB, POB2 and Place_Of_Voting.
            // The civil-status, ESTUDIANTE and SECUNDARIA rows map to Status, Status1 and Status2.
            yield return new object[] { Ecuador(eDocumentType.ID, "OldID", 1000, 860,
                Rows(40, 20, 46, 0, "REPUBLICA DEL ECUADOR", "IDENTIFICACION Y CEDULACION", "CIUDADANIA", "N. 170123456-7", "APELLIDOS Y NOMBRES", "SALAZAR VEGA", "ANDRES FELIPE", "LUGAR DE NACIMIENTO", "PICHINCHA", "QUITO", "SANTA PRISCA",
                    "1985-03-22", "NACIONALIDAD ECUATORIANA", "SEXO M", "ESTADO CIVIL SOLTERO", "ESTUDIANTE", "FIRMA DEL CEDULADO", "SECUNDARIA"),
                new Size(240, 265), new Size(230, 105),
                FieldLabel_CardType, "IDENTIFICACION Y CEDULACION", FieldLabel_Type, "CIUDADANiA", FieldLabel_ID_Number, "170123456-7", FieldLabel_Last_Name, "SALAZAR VEGA", FieldLabel_First_Name, "ANDRES FELIPE",
                FieldLabel_POB, "PICHINCHA", FieldLabel_POB2, "QUITO", FieldLabel_Place_Of_Voting, "SANTA PRISCA", FieldLabel_DOB, "1985-03-22", FieldLabel_Nationality, "ECUATORIANA", FieldLabel_Sex, "M",
                FieldLabel_Status, "SOLTERO", FieldLabel_Status1, "ESTUDIANTE", FieldLabel_Status2, "SECUNDARIA") };
            // New ID card: the header is a row of its own at (60, 20), and the rest is a column
            // from (720, 90). The two surname rows give Last_Name and Last_Name2. The "NUI."
            // number is expected as ID_Number, while the nine-digit number is DOC_Number.
            yield return new object[] { Ecuador(eDocumentType.ID, "NewID", 1600, 1360,
                Rows(60, 20, 0, 0, "REGISTRO CIVIL IDENTIFICACION Y CEDULACION").Concat(Rows(720, 90, 48, 400, "REPUBLICA DEL ECUADOR", "APELLIDOS", "TORRES", "VILLACIS", "NOMBRES", "DANIELA SOFIA", "NACIONALIDAD", "ECUATORIANA", "SEXO", "MUJER",
                    "FECHA DE NACIMIENTO", "14 JUN 1995", "LUGAR DE NACIMIENTO", "PROVINCIA|PICHINCHA", "CANTON|QUITO", "No. DOCUMENTO|NUMBER", "123456789", "FECHA DE VENCIMIENTO", "14 JUN 2033", "NUI. 1723456789")).ToArray(),
                new Size(590, 775), new Size(800, 250),
                FieldLabel_Last_Name, "TORRES", FieldLabel_Last_Name2, "VILLACIS", FieldLabel_First_Name, "DANIELA SOFIA", FieldLabel_Nationality, "ECUATORIANA", FieldLabel_Sex, "MUJER", FieldLabel_DOB, "14 JUN 1995",
                FieldLabel_POB, "PICHINCHA", FieldLabel_POB2, "QUITO", FieldLabel_DOC_Number, "123456789", FieldLabel_ExpireDate, "14 JUN 2033", FieldLabel_ID_Number, "1723456789") };
            // The three California cases are a licence, a minor licence and an ID card, all built
            // by California.
            yield return new object[] { California(eDocumentType.DL) };
            yield return new object[] { California(eDocumentType.Minor_DL) };
            yield return new object[] { California(eDocumentType.ID) };
        }

        [Theory]
        [MemberData(nameof(Documents))]
        public void ProcessDocument_ReadsEachKnownDocument(Document doc)
        {
            CDocumentLib lib = new CDocumentLib(TestImages.Device(true, out _));
            SDocumentInfo info = new SDocumentInfo();
            // nAngle starts at -1, so the later check for 0 shows that ProcessDocument writes the
            // angle even when it turns nothing.
            int nAngle = -1;

            Assert.Equal(1, lib.ProcessDocument(doc.Draw(), ref info, ref nAngle));

            Assert.Equal(0, nAngle);
            // The tuples compare all five values in one assertion, so a failure shows both sets.
            Assert.Equal((doc.Type, doc.SubType, doc.Region, doc.Country, doc.State), (info.DocumentType, info.DocumentSubType, info.DocumentRegion, info.DocumentCountry, info.DocumentState));
            // For a repeated label only the first text is kept, trimmed, so ToDictionary cannot
            // throw on duplicates.
            Dictionary<string, string> found = info.Fields.GroupBy(f => f.Label).ToDictionary(g => g.Key, g => g.First().Text.Trim());
            // Both sides are sorted by label and compared whole, so a missing, extra or different
            // field fails the test.
            Assert.Equal(doc.Fields.OrderBy(f => f.Key), found.OrderBy(f => f.Key));
            Assert.Equal(doc.Face, info.FaceImage.Size);
            Assert.Equal(doc.Signature, info.SignatureImage.Size);
        }

        [Fact]
        public void ProcessDocument_UnknownDocument_ReturnsZeroAndResetsTheInfo()
        {
            // Ten rows of text that match no known card, each at size 30.
            string strImage = TestImages.DrawText(1000, 700, Rows(40, 40, 60, 0, "PUBLIC LIBRARY", "MEMBERSHIP CARD", "MEMBER SINCE 2019", "READER NUMBER 4411", "BOOKS AND MUSIC", "RETURN BY FRIDAY", "THANK YOU FOR READING", "OPEN DAILY", "VISIT US AGAIN", "HAVE A NICE DAY").Select(i => (i.Item1, i.Item2, i.Item3, 30)).ToArray());
            CDocumentLib lib = new CDocumentLib(TestImages.Device(true, out _));
            // info is prefilled with a list and a 1 x 1 bitmap, so the asserts below show that
            // ProcessDocument sets both back to null.
            SDocumentInfo info = new SDocumentInfo { Fields = new List<PrineDor.SDK.OCR.COCRLib.SOCRField>(), FaceImage = new Bitmap(1, 1) };
            int nAngle = 0;

            Assert.Equal(0, lib.ProcessDocument(strImage, ref info, ref nAngle));

            Assert.Equal((eDocumentType.NotFound, eDocumentRegion.NotFound, eDocumentCountry.NotFound, eDocumentState.NotFound), (info.DocumentType, info.DocumentRegion, info.DocumentCountry, info.DocumentState));
            Assert.Null(info.Fields);
            Assert.Null(info.FaceImage);

            // too little text to find the upright side: every quarter turn is tried and the file is left as it was
            string strSparse = TestImages.DrawText(600, 300, ("HELLO WORLD", 20, 20, 30));
            Assert.Equal(0, lib.ProcessDocument(strSparse, ref info, ref nAngle));
            using (Bitmap bmp = new Bitmap(strSparse))
            {
                // The file is still 600 x 300 and the pixel at (25, 35), within the text drawn
                // from (20, 20), is still dark, so the image was not left turned.
                Assert.Equal(new Size(600, 300), bmp.Size);
                Assert.True(bmp.GetPixel(25, 35).GetBrightness() < 0.5f);
            }

            // OCR not allowed: nothing is read
            Assert.Equal(0, new CDocumentLib(TestImages.Device(false, out _)).ProcessDocument(strImage, ref info, ref nAngle));
        }

        [Fact]
        public void ProcessDocument_FindsAMisreadStateByJaroWinkler()
        {
            Document doc = California(eDocumentType.DL);
            // Items is an array, so the tuple in it can be changed in place. The state row now
            // reads CALIFORNLA, one letter off.
            doc.Items[0].Text = "CALIFORNLA";
            CDocumentLib lib = new CDocumentLib(TestImages.Device(true, out _));
            SDocumentInfo info = new SDocumentInfo();
            int nAngle = 0;

            Assert.Equal(1, lib.ProcessDocument(doc.Draw(), ref info, ref nAngle));

            Assert.Equal((eDocumentType.DL, eDocumentState.California), (info.DocumentType, info.DocumentState));
            // The bounds are inclusive: one wrong letter must score at least 80, and an unrelated
            // state name at most 80.
            Assert.InRange(CalculateSimilarityPercentage2("CALIFORNIA", "CALIFORNLA"), 80, 100);
            Assert.InRange(CalculateSimilarityPercentage2("TEXAS", "CALIFORNIA"), 0, 80);
        }

        [Fact]
        public void ProcessDocument_TurnsASidewaysDocumentUpright()
        {
            string strImage = California(eDocumentType.DL).Draw();
            using (Bitmap bmp = new Bitmap(strImage))
            {
                // Rotate270FlipNone turns the card 270 degrees clockwise, so a 90-degree clockwise
                // turn brings it upright; that is the angle expected below.
                bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                bmp.Save(strImage + ".png");
            }
            CDocumentLib lib = new CDocumentLib(TestImages.Device(true, out _));
            SDocumentInfo info = new SDocumentInfo();
            int nAngle = 0;

            Assert.Equal(1, lib.ProcessDocument(strImage + ".png", ref info, ref nAngle));

            Assert.Equal(90, nAngle);
            Assert.Equal(eDocumentType.DL, info.DocumentType);
            Assert.Equal("D1234567", info.Fields.First(f => f.Label == FieldLabel_License_Number).Text);
        }

        [Fact]
        public void RotateImage_RotatesTheFileInPlace()
        {
            string strImage = TestImages.DrawText(300, 100);
            using (Bitmap bmp = new Bitmap(strImage))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // Paints a black band over the left 50 columns of the 300 x 100 image.
                    g.FillRectangle(Brushes.Black, 0, 0, 50, 100);
                }
                bmp.Save(strImage + ".png");
            }
            CDocumentLib lib = new CDocumentLib(TestImages.Device(true, out _));

            // Worked example: a 90-degree clockwise turn sends (x, y) to (99 - y, x). The left
            // band therefore becomes the top 50 rows of a 100 x 300 image, which is what the two
            // pixel checks below test.
            lib.RotateImage(strImage + ".png", 90);

            using (Bitmap rotated = new Bitmap(strImage + ".png"))
            {
                Assert.Equal(new Size(100, 300), rotated.Size);
                Assert.Equal(Color.Black.ToArgb(), rotated.GetPixel(50, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), rotated.GetPixel(50, 250).ToArgb());
            }

            string strOdd = TestImages.TempPath(".png");
            // Odd sides check the exact corner mapping: the red pixel at (0, 0) must land at (21 -
            // 1 - 0, 0) = (20, 0) in a 21 x 31 image.
            using (Bitmap bmp = new Bitmap(31, 21))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                }
                bmp.SetPixel(0, 0, Color.Red);
                bmp.Save(strOdd);
            }

            lib.RotateImage(strOdd, 90);

            using (Bitmap rotated = new Bitmap(strOdd))
            {
                Assert.Equal(new Size(21, 31), rotated.Size);
                Assert.Equal(Color.Red.ToArgb(), rotated.GetPixel(20, 0).ToArgb());
            }
        }
    }
}
