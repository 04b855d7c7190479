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
            public int Width, Height, TextSize = 30;
            public (string Text, int X, int Y)[] Items;
            public eDocumentType Type;
            public string SubType = "";
            public eDocumentRegion Region;
            public eDocumentCountry Country;
            public eDocumentState State;
            public Dictionary<string, string> Fields;
            public Size Face, Signature;

            public string Draw()
            {
                return TestImages.DrawText(Width, Height, Items.Select(i => (i.Text, i.X, i.Y, TextSize)).ToArray());
            }

            public override string ToString()
            {
                return Country + " " + State + " " + Type + " " + SubType;
            }
        }

        /// <summary>Items one a row, from y = nTop down, nStep apart; a row's "|" splits it into items nGap apart.</summary>
        static (string, int, int)[] Rows(int nX, int nTop, int nStep, int nGap, params string[] rows)
        {
            return rows.SelectMany((r, n) => r.Split('|').Select((t, k) => (t, nX + k * nGap, nTop + n * nStep))).ToArray();
        }

        static Document California(eDocumentType eType)
        {
            bool bID = eType == eDocumentType.ID, bMinor = eType == eDocumentType.Minor_DL;
            List<string> rows = new List<string> { "CALIFORNIA", bID ? "IDENTIFICATION CARD" : "DRIVER LICENSE", bID ? "ID A7654321" : "DL D1234567", "EXP 08/31/2028" };
            if (bMinor) rows.AddRange(new[] { "AGE 18 IN 01/15/2027", "AGE 21 IN 01/15/2030" });
            if (!bID) rows.AddRange(new[] { "CLASS C", "END NONE" });
            rows.AddRange(new[] { "LN PUBLIC", "FN JOHN", "100 MAIN STREET", "SACRAMENTO CA 95814", "DOB 01/31/1990", "RSTR NONE", "SEX M", "HAIR BRN", "EYES BLU", "HGT 5-09", "WGT 150 LBS", "DD 2026ABCD", "08/31/2023" });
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
                doc.Items = Rows(540, 40, 54, 0, rows.ToArray());
                doc.Face = new Size(449, 600);
                doc.Signature = new Size(464, 90);
            }
            else
            {
                // landscape card: face and signature scaled from a 2320 x 1465 card
                doc.Width = 1160; doc.Height = 1100;
                doc.Items = Rows(460, 20, 50, 0, rows.ToArray());
                doc.Face = new Size(338, 675);
                doc.Signature = new Size(425, 142);
            }
            return doc;
        }

        public static IEnumerable<object[]> Documents()
        {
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
            int nAngle = -1;

            Assert.Equal(1, lib.ProcessDocument(doc.Draw(), ref info, ref nAngle));

            Assert.Equal(0, nAngle);
            Assert.Equal((doc.Type, doc.SubType, doc.Region, doc.Country, doc.State), (info.DocumentType, info.DocumentSubType, info.DocumentRegion, info.DocumentCountry, info.DocumentState));
            Dictionary<string, string> found = info.Fields.GroupBy(f => f.Label).ToDictionary(g => g.Key, g => g.First().Text.Trim());
            Assert.Equal(doc.Fields.OrderBy(f => f.Key), found.OrderBy(f => f.Key));
            Assert.Equal(doc.Face, info.FaceImage.Size);
            Assert.Equal(doc.Signature, info.SignatureImage.Size);
        }
    }
}
