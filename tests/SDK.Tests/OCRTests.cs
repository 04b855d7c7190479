/*
 * Runs COCRLib on images drawn by TestImages. The tests cover reading a whole page into ordered
 * text blocks with scores and areas, reading one rectangle of an image, resizing that keeps the
 * aspect ratio, and the refusal that is logged when the device does not allow OCR.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using PrineDor.SDK.OCR;
using Xunit;

namespace SDK.Tests
{
    public class OCRTests
    {
        /// <summary>
        /// Both thresholds must give the same three blocks.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(130)]
        public void GetRawDataFields_ReadsTextBlocksInReadingOrder(int nThreshold)
        {
            // RIGHT shares the first row but sits far to its right, so it must come back as a
            // separate block, second in reading order.
            string strImage = TestImages.DrawText(900, 300, ("FIRST LINE", 40, 40, 40), ("RIGHT", 600, 40, 40), ("SECOND 12345", 40, 160, 40));
            COCRLib ocr = new COCRLib(TestImages.Device(true, out _));

            COCRLib.SOCRField[] fields = ocr.GetRawDataFields(strImage, nThreshold);

            Assert.Equal(new[] { "FIRST LINE", "RIGHT", "SECOND 12345" }, fields.Select(f => f.Text));
            Assert.All(fields, f => Assert.InRange(f.Score, 0.5f, 1f));
            // The block's box is padded around the ink, so its left edge may sit up to 40 pixels
            // left of where RIGHT is drawn.
            Assert.InRange(fields[1].Aoi.X, 560, 600);
            Assert.InRange(fields[2].Aoi.Y, 120, 175);
            Assert.True(fields[0].Aoi.Width > fields[0].Aoi.Height);
            // The image file must still exist after it has been read.
            Assert.True(File.Exists(strImage));
        }

        [Fact]
        public void ExtractTextFromGliph_ReadsOnlyTheRegion()
        {
            string strImage = TestImages.DrawText(900, 200, ("LEFT WORD", 40, 60, 40), ("EYES BRN", 560, 60, 40));
            COCRLib ocr = new COCRLib(TestImages.Device(true, out _));

            // The rectangle at (540, 40), 320 x 90, holds only the right-hand text; the second
            // call reads only the left text, with 0 in place of 110.
            Assert.Equal("EYES BRN", ocr.ExtractTextFromGliph(strImage, "GliphTest1", 540, 40, 320, 90, 110));
            Assert.Equal("LEFT WORD", ocr.ExtractTextFromGliph(strImage, "GliphTest2", 20, 40, 400, 90, 0));

            // light grey text turns white at the threshold: the region is read again as it is, not the whole image
            using (Bitmap bmp = new Bitmap(strImage))
            {
                for (int x = 540; x < 900; x++)
                {
                    for (int y = 0; y < 200; y++)
                    {
                        // Maps each shade from 0..255 to 140..255, so black ink becomes grey 140
                        // and white stays 255.
                        int v = 140 + bmp.GetPixel(x, y).R * 115 / 255;
                        bmp.SetPixel(x, y, Color.FromArgb(v, v, v));
                    }
                }
                bmp.Save(strImage + ".png");
            }
            Assert.Equal("EYES BRN", ocr.ExtractTextFromGliph(strImage + ".png", "GliphTest3", 540, 40, 320, 90, 110));
        }

        [Fact]
        public void ResizeImage_KeepsTheRatioWhenOneSideIsZero()
        {
            COCRLib ocr = new COCRLib(TestImages.Device(true, out _));
            using (Image bmp = Image.FromFile(TestImages.DrawText(400, 200)))
            {
                // Worked from 400 x 200: a width of 100 alone gives a height of 50, a height of
                // 150 alone gives a width of 300, and when both are given they are used as they
                // are.
                Assert.Equal(new Size(100, 50), ocr.ResizeImage(bmp, 100, 0).Size);
                Assert.Equal(new Size(300, 150), ocr.ResizeImage(bmp, 0, 150).Size);
                Assert.Equal(new Size(50, 70), ocr.ResizeImage(bmp, 50, 70).Size);
            }
        }

        [Fact]
        public void GetRawDataFields_NotAllowed_LogsAndReturnsNothing()
        {
            string strImage = TestImages.DrawText(400, 100, ("SOME TEXT", 20, 20, 40));
            COCRLib ocr = new COCRLib(TestImages.Device(false, out string strLog));

            // A refused call gives null instead of an array.
            Assert.Null(ocr.GetRawDataFields(strImage));
            string strLogText = File.ReadAllText(strLog);
            Assert.Contains("COCRLib:GetRawDataFields OCR NOT Allowed", strLogText);
        }
    }
}
