/*
 * Round-trips barcodes through CBarcodeLib: each test draws a symbol with ZXing's BarcodeWriter
 * into a temporary PNG, passes that path to the library and checks what comes back. With a device
 * that allows barcodes, a QR code gives back its raw text, an AAMVA PDF417 is split into titled
 * fields, and other formats give one field. With a device that does not allow them, both calls
 * return 0, leave their ref arguments as they were and log a refusal.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using PrineDor.SDK.Barcode;
using Xunit;
using ZXing;

namespace SDK.Tests
{
    public class BarcodeTests
    {
        /// <summary>
        /// An AAMVA licence payload whose DAQ, DCS, DAC, DBB, DAJ and DAY elements hold the values
        /// the PDF417 test expects back under titles such as ID Number and Eye Color.
        /// </summary>
        const string AAMVA = "@\n\u001e\rANSI 636014080002DL00410278ZC03190008DLDAQD1234567\nDCSPUBLIC\nDACJOHN\nDBB01311990\nDBA01312030\nDAJCA\nDAYGRN\rZCZCAGRN\nZCBNONE\r";

        static string DrawBarcode(BarcodeFormat format, string strText)
        {
            string strPath = TestImages.TempPath(".png");
            BarcodeWriter writer = new BarcodeWriter { Format = format };
            writer.Options.Width = 800;
            // Every symbol is 800 pixels wide; PDF417 is drawn 300 pixels high and other formats
            // 400.
            writer.Options.Height = format == BarcodeFormat.PDF_417 ? 300 : 400;
            writer.Options.Margin = 20;
            using (Bitmap bmp = writer.Write(strText))
            {
                bmp.Save(strPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            return strPath;
        }

        [Fact]
        public void GetBarcodeRawData_ReturnsTheText()
        {
            CBarcodeLib barcode = new CBarcodeLib(TestImages.Device(true, out _));
            string strText = "";

            // A return of 1 means a barcode was decoded and strText now holds its text.
            Assert.Equal(1, barcode.GetBarcodeRawData(DrawBarcode(BarcodeFormat.QR_CODE, "PRINEDOR 123"), ref strText));
            Assert.Equal("PRINEDOR 123", strText);
        }

        [Fact]
        public void GetBarcodeFields_SplitsAnAAMVAPDF417IntoTitledFields()
        {
            CBarcodeLib barcode = new CBarcodeLib(TestImages.Device(true, out _));
            CBarcodeLib.SBarcodeField[] fields = null;

            Assert.Equal(1, barcode.GetBarcodeFields(DrawBarcode(BarcodeFormat.PDF_417, AAMVA), ref fields));

            // Keyed by title, so a repeated title would make ToDictionary throw and fail the test.
            var byTitle = fields.ToDictionary(f => f.Title, f => f.Value);
            Assert.Equal("D1234567", byTitle["ID Number"]);
            Assert.Equal("PUBLIC", byTitle["Last Name"]);
            Assert.Equal("JOHN", byTitle["First Name"]);
            Assert.Equal("01311990", byTitle["Date of Birth"]);
            Assert.Equal("CA", byTitle["Jurisdiction Code"]);
            Assert.Equal("GRN", byTitle["Eye Color"]);
            Assert.All(fields, f => Assert.Equal(CBarcodeLib.eBarcodeType.PDF_417, f.BarcodeType));
        }

        [Fact]
        public void GetBarcodeFields_OtherFormatsGiveOneFieldTitledWithTheFormat()
        {
            CBarcodeLib barcode = new CBarcodeLib(TestImages.Device(true, out _));
            CBarcodeLib.SBarcodeField[] fields = null;

            Assert.Equal(1, barcode.GetBarcodeFields(DrawBarcode(BarcodeFormat.QR_CODE, "HELLO QR"), ref fields));

            CBarcodeLib.SBarcodeField field = Assert.Single(fields);
            // For a symbol other than PDF417, the title is the format name followed by " = " and
            // the value is the whole decoded text.
            Assert.Equal("QR_CODE = ", field.Title);
            Assert.Equal("HELLO QR", field.Value);
            Assert.Equal(CBarcodeLib.eBarcodeType.QR_CODE, field.BarcodeType);
        }

        [Fact]
        public void Barcode_NotAllowed_LogsAndReturnsNothing()
        {
            string strImage = DrawBarcode(BarcodeFormat.QR_CODE, "HELLO QR");
            CBarcodeLib barcode = new CBarcodeLib(TestImages.Device(false, out string strLog));
            string strText = "unchanged";
            CBarcodeLib.SBarcodeField[] fields = null;

            Assert.Equal(0, barcode.GetBarcodeRawData(strImage, ref strText));
            Assert.Equal(0, barcode.GetBarcodeFields(strImage, ref fields));
            // On refusal the ref arguments keep their earlier values: the string stays as set and
            // the array stays null.
            Assert.Equal("unchanged", strText);
            Assert.Null(fields);
            string strLogText = File.ReadAllText(strLog);
            Assert.Contains("CBarcodeLib:GetBarcodeRawData Barcode NOT Allowed", strLogText);
            Assert.Contains("CBarcodeLib:GetBarcodeFields Barcode NOT Allowed", strLogText);
        }
    }
}
