/*
 * Runs PaddleOCR on image files, either over a whole page or over one cropped rectangle, and
 * returns the engine's text blocks as SOCRField values or as a plain string. Either path can first
 * reduce the image to black and white: ConvertToBW loads the file, ApplyThresholdFast rewrites its
 * pixels, and the result goes to the temp folder to be read back and deleted. GetRawDataFields
 * checks the OCR flag of the constructor's ScanDeviceLib and logs through it. ExtractTextFromGliph
 * does neither and has CropImage cut the region into a temp JPEG first. Each call builds and
 * disposes its own engine.
 */
using PrineDor.SDK.Devices;
using PaddleOCRSharp;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PrineDor.SDK.OCR
{
    public class COCRLib
    {
        ScanDeviceLib mScanDevice;
        public COCRLib(ScanDeviceLib scanDevice)
        {
            mScanDevice = scanDevice;
        }
        /// <summary>
        /// Passing 0 for one dimension derives it from the source aspect ratio, truncated to int: a
        /// 1200×800 image (ratio 1.5) with newWidth 600 and newHeight 0 becomes 600×400. With both
        /// non-zero the image is stretched to that size. The new bitmap keeps the source DPI, is
        /// drawn bicubically and belongs to the caller.
        /// </summary>
        public Image ResizeImage(Image image, int newWidth, int newHeight)
        {

            float ratio = (float)image.Width / image.Height;

            if (newWidth == 0)
            {
                newWidth = (int)(newHeight * ratio);
            }
            else if (newHeight == 0)
            {
                newHeight = (int)(newWidth / ratio);
            }

            Bitmap newImage = new Bitmap(newWidth, newHeight);
            newImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics gfx = Graphics.FromImage(newImage))
            {
                gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gfx.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }

        public enum eFieldSource
        {
            VIS = 0,
            MRZ = 1,
            RF = 2
        }
        /// <summary>
        /// GetRawDataFields fills every member except Label, which it leaves null.
        /// </summary>
        public struct SOCRField
        {
            public string Label;
            public string Text;
            public float Score;
            public Rectangle Aoi;
            public eFieldSource FieldSource;
        }

        /// <summary>
        /// Returns null when OCR is not allowed or the engine gives no result, otherwise one entry
        /// per text block in the engine's order. A positive nThreshHold sends the page through
        /// ConvertToBW first, and that temp copy is read into memory and deleted before detection.
        /// </summary>
        public SOCRField[] GetRawDataFields(string strImagePath, int nThreshHold = 0)
        {
            string strTmpImage = strImagePath;
            SOCRField[] ocrField = null;
            mScanDevice.WriteToLog("COCRLib:GetRawDataFields Starts");
            if (mScanDevice.GetIsOCRAllowed())
            {
                OCRModelConfig modelConfig = null;
                OCRParameter OCRPara = new OCRParameter();
                int nCount = 0;
                if (nThreshHold > 0)
                {
                    strTmpImage = ConvertToBW(strImagePath, nThreshHold);
                }
                byte[] imageByte = System.IO.File.ReadAllBytes(strTmpImage);
                if (nThreshHold > 0)
                {
                    System.IO.File.Delete(strTmpImage);
                }
                // Building the Bitmap from an in-memory copy leaves no file open. The engine below
                // is created per call with a null model config and default parameters, and the
                // using declaration disposes it when the method returns.
                Bitmap loadedImage = new Bitmap(new MemoryStream(imageByte));
                using PaddleOCREngine engine = new PaddleOCREngine(modelConfig, OCRPara);
                OCRResult ocrResult = engine.DetectText(loadedImage);
                loadedImage.Dispose();
                if (ocrResult != null)
                {
                    ocrField = new SOCRField[ocrResult.TextBlocks.Count];
                    foreach (TextBlock item in ocrResult.TextBlocks)
                    {
                        ocrField[nCount].Text = item.Text;
                        ocrField[nCount].Score = item.Score;
                        // The rectangle comes from the first three box points: origin from point
                        // 0, width from point 1's X minus point 0's, height from point 2's Y minus
                        // point 1's, each truncated. Points (10.7, 20), (110, 22), (112, 60.5)
                        // give X 10, Y 20, width 99, height 38.
                        ocrField[nCount].Aoi.X = (int)item.BoxPoints[0].X;
                        ocrField[nCount].Aoi.Y = (int)item.BoxPoints[0].Y;
                        ocrField[nCount].Aoi.Width = (int)(item.BoxPoints[1].X - item.BoxPoints[0].X);
                        ocrField[nCount].Aoi.Height = (int)(item.BoxPoints[2].Y - item.BoxPoints[1].Y);
                        ocrField[nCount].FieldSource = eFieldSource.VIS;
                        nCount++;
                    }
                }
            }
            else
                mScanDevice.WriteToLog("COCRLib:GetRawDataFields OCR NOT Allowed");
            mScanDevice.WriteToLog("COCRLib:GetRawDataFields Ends");
            return ocrField;
        }

        /// <summary>
        /// Crops the rectangle into the temp folder, named strFieldName plus the source extension,
        /// though CropImage always writes JPEG data. It optionally thresholds that crop and then
        /// recognises it. Returns an empty string when cropping or thresholding fails, otherwise
        /// the engine's text, which may itself be empty.
        /// </summary>
        public string ExtractTextFromGliph(string strFile, string strFieldName, int x, int y, int w, int h, int nThreshHold)
        {
            string strData = "";
            string strNewFile;
            FileSystemInfo fi = new FileInfo(strFile);
            string strTmpGliphFile = Path.GetTempPath() + strFieldName + fi.Extension;
            strNewFile = CropImage(strFile, strTmpGliphFile, x, y, w, h) ? strTmpGliphFile : "";
            if (nThreshHold > 0)
            {
                if (strNewFile != "")
                {
                    strNewFile = ConvertToBW(strTmpGliphFile, nThreshHold);
                }
            }

            if (strNewFile != "")
            {
                byte[] imageByte = System.IO.File.ReadAllBytes(strNewFile);
                Bitmap loadedImage = new Bitmap(new MemoryStream(imageByte));
                OCRModelConfig modelConfig = null;
                OCRParameter OCRPara = new OCRParameter();
                using PaddleOCREngine engine = new PaddleOCREngine(modelConfig, OCRPara);
                OCRResult ocrResult = engine.DetectText(loadedImage);
                strData = ocrResult.Text;
                // An empty result triggers one retry on the unthresholded crop with the same
                // engine. Without a threshold strNewFile already is that crop, so the retry reads
                // the same image again.
                if (strData == "")
                {
                    imageByte = System.IO.File.ReadAllBytes(strTmpGliphFile);
                    loadedImage.Dispose();
                    loadedImage = new Bitmap(new MemoryStream(imageByte));
                    ocrResult = engine.DetectText(loadedImage);
                    strData = ocrResult.Text;
                }

                loadedImage.Dispose();

                // The thresholded copy exists only when a threshold was given. Otherwise
                // strNewFile names the crop itself, which the next step deletes.
                if ((nThreshHold > 0) && System.IO.File.Exists(strNewFile))
                {
                    System.IO.File.Delete(strNewFile);
                }

                if (System.IO.File.Exists(strTmpGliphFile))
                {
                    System.IO.File.Delete(strTmpGliphFile);
                }
            }
            return strData;
        }

        /// <summary>
        /// Searches the installed GDI+ encoders for an exact MIME string match and returns null
        /// when none matches.
        /// </summary>
        static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }
        /// <summary>
        /// Copies the rectangle at the source pixel format, sets 300 DPI and saves it as JPEG with
        /// a 24-bit colour depth parameter, then returns true. An empty file name returns false
        /// without opening anything. Any exception, such as Clone throwing for a rectangle past the
        /// image edge, is caught and returns false.
        /// </summary>
        private bool CropImage(string strFileName, string strDstImageName, int p_x, int p_y, int p_w, int p_h)
        {
            bool ret;
            Encoder ParamEncode = Encoder.ColorDepth;
            EncoderParameters encoderParams = new EncoderParameters(1);
            ImageCodecInfo jpgEncoder = GetEncoderInfo("image/jpeg"); // Must specify this
            try
            {
                bool bSucess = false;
                if (strFileName != "")
                {
                    using FileStream InStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
                    Image SrcImage = Image.FromStream(InStream);
                    Bitmap InBitmap = (Bitmap)SrcImage;

                    Bitmap CloneBitmap = (Bitmap)InBitmap.Clone(new Rectangle(p_x, p_y, p_w, p_h), InBitmap.PixelFormat);
                    EncoderParameter encoderParam = new EncoderParameter(ParamEncode, 24L);
                    encoderParams.Param[0] = encoderParam;
                    CloneBitmap.SetResolution(300.0f, 300.0f);
                    CloneBitmap.Save(strDstImageName, jpgEncoder, encoderParams);

                    SrcImage.Dispose();//释放
                    InBitmap.Dispose();
                    CloneBitmap.Dispose();
                    encoderParams.Dispose();
                    encoderParam.Dispose();
                    bSucess = true;
                }
                ret = bSucess;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Saves a thresholded copy in the temp folder with _BW_ inserted before the extension, so
        /// scan.jpg becomes scan_BW_.jpg, and returns that path. Any failure while loading,
        /// thresholding or saving returns an empty string instead.
        /// </summary>
        private string ConvertToBW(string strFile, int nThreshold)
        {
            string strRet = "";
            try
            {
                FileSystemInfo fi = new FileInfo(strFile);
                string strTmpFile = Path.GetTempPath() + fi.Name.Replace(fi.Extension, "_BW_" + fi.Extension);
                Bitmap bmp = new Bitmap(strFile);
                // Apply threshold
                ApplyThresholdFast(bmp, nThreshold);
                bmp.Save(strTmpFile);
                bmp.Dispose();
                strRet = strTmpFile;
            }
            catch (Exception)
            {
                strRet = "";
            }
            return strRet;
        }
        /// <summary>
        /// Locks the whole bitmap as 32bpp ARGB, so bytesPerPixel is 4 and each pixel's bytes run
        /// blue, green, red, alpha. The three colour bytes are averaged and all set to 0 when the
        /// average is below threshold, else 255; alpha stays as it was. With threshold 128, red
        /// 200, green 100 and blue 60 average 120 and turn black. A threshold above 255 blackens
        /// every pixel.
        /// </summary>
        void ApplyThresholdFast(Bitmap image, int threshold)
        {
            // Lock the image's pixels for faster access
            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            BitmapData bmpData = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            IntPtr ptr = bmpData.Scan0;
            int bytesPerPixel = System.Drawing.Image.GetPixelFormatSize(bmpData.PixelFormat) / 8;
            int stride = bmpData.Stride;
            int heightInPixels = bmpData.Height;
            int widthInPixels = bmpData.Width;

            // Copy image data to a byte array
            byte[] pixelData = new byte[heightInPixels * stride];
            // All edits happen on this managed copy; only the copy back and UnlockBits below carry
            // them into the bitmap.
            Marshal.Copy(ptr, pixelData, 0, pixelData.Length);

            // Process each pixel
            for (int y = 0; y < heightInPixels; y++)
            {
                for (int x = 0; x < widthInPixels; x++)
                {
                    int currentPixel = y * stride + x * bytesPerPixel;
                    // Convert to grayscale
                    int blue = pixelData[currentPixel];
                    int green = pixelData[currentPixel + 1];
                    int red = pixelData[currentPixel + 2];
                    int gray = (red + green + blue) / 3;

                    // Apply threshold
                    if (gray < threshold)
                    {
                        // Set to black
                        pixelData[currentPixel] = 0;
                        pixelData[currentPixel + 1] = 0;
                        pixelData[currentPixel + 2] = 0;
                    }
                    else
                    {
                        // Set to white
                        pixelData[currentPixel] = 255;
                        pixelData[currentPixel + 1] = 255;
                        pixelData[currentPixel + 2] = 255;
                    }

                }
            }
            // Copy the modified pixel data back to the image
            Marshal.Copy(pixelData, 0, ptr, pixelData.Length);

            // Unlock the image's pixels
            image.UnlockBits(bmpData);
        }
    }
}
