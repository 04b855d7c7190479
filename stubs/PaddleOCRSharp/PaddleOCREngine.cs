/*
 * Stand-in for the PaddleOCRSharp package that COCRLib calls: that package is not served here and
 * its engine is Windows-only native code. Only the members COCRLib uses are here. The OCR itself is
 * handed to Debian's tesseract program (tesseract-ocr), whose word boxes are grouped into
 * PaddleOCR-like text blocks: one block per run of words on a text line, in reading order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PaddleOCRSharp
{
    /// <summary>
    /// Each DetectText call writes a padded, scaled-up copy of the image to a temporary PNG, runs
    /// tesseract on it, maps the TSV word rows back to image coordinates, groups them into blocks
    /// and puts the blocks in reading order. The two settings classes here hold nothing, unlike the
    /// library's, which carry model paths and tuning values.
    /// </summary>
    public class OCRModelConfig
    {
    }

    public class OCRParameter
    {
    }

    public class TextBlock
    {
        public string Text { get; set; } = "";
        public float Score { get; set; }
        /// <summary>The box corners, clockwise from top-left.</summary>
        public List<Point> BoxPoints { get; set; } = new List<Point>();
    }

    public class OCRResult
    {
        public List<TextBlock> TextBlocks { get; set; } = new List<TextBlock>();
        public string Text { get; set; } = "";
    }

    public class PaddleOCREngine : IDisposable
    {
        // tesseract reads small glyphs badly, so lines lower than this are scaled up first
        const int MinLineImageHeight = 60;

        class Word
        {
            public string Key;
            public Rectangle Box;
            public float Conf;
            public string Text;
        }

        /// <summary>
        /// Both arguments are ignored here, unlike the library, whose engine is set up from the
        /// models and settings they give.
        /// </summary>
        public PaddleOCREngine(OCRModelConfig config, OCRParameter parameter)
        {
        }

        public OCRResult DetectText(Bitmap image)
        {
            float fScale = image.Height < MinLineImageHeight ? (float)MinLineImageHeight / image.Height : 1f;
            string strTmp = Path.Combine(Path.GetTempPath(), "ocr_" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bmp = new Bitmap((int)Math.Ceiling(image.Width * fScale) + 20, (int)Math.Ceiling(image.Height * fScale) + 20))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // a white margin lets tesseract find ink that touches the edge of a crop
                    g.Clear(Color.White);
                    g.DrawImage(image, 10, 10, bmp.Width - 20, bmp.Height - 20);
                }
                bmp.Save(strTmp, ImageFormat.Png);
            }
            string strTsv;
            try
            {
                strTsv = RunTesseract(strTmp);
            }
            finally
            {
                File.Delete(strTmp);
            }

            List<Word> words = new List<Word>();
            foreach (string strLine in strTsv.Split('\n'))
            {
                string[] cols = strLine.TrimEnd('\r').Split('\t');
                if (cols.Length < 12 || cols[0] != "5" || cols[11].Trim() == "")
                {
                    continue;
                }
                int[] n = cols.Take(10).Select(int.Parse).ToArray();
                Rectangle box = new Rectangle((int)((n[6] - 10) / fScale), (int)((n[7] - 10) / fScale), (int)Math.Ceiling(n[8] / fScale), (int)Math.Ceiling(n[9] / fScale));
                words.Add(new Word { Key = n[2] + "." + n[3] + "." + n[4], Box = box, Conf = float.Parse(cols[10], CultureInfo.InvariantCulture), Text = cols[11].Trim() });
            }

            List<List<Word>> runs = new List<List<Word>>();
            foreach (var line in words.GroupBy(w => w.Key))
            {
                List<Word> run = null;
                int nLineHeight = line.Max(w => w.Box.Height);
                foreach (Word w in line.OrderBy(w => w.Box.X))
                {
                    if (run == null || w.Box.Left - run.Last().Box.Right > 2 * nLineHeight)
                    {
                        run = new List<Word>();
                        runs.Add(run);
                    }
                    run.Add(w);
                }
            }

            OCRResult result = new OCRResult();
            foreach (List<Word> run in runs)
            {
                Rectangle ink = run.Select(w => w.Box).Aggregate(Rectangle.Union);
                int nPad = Math.Max(2, ink.Height / 4);
                Rectangle box = Rectangle.Intersect(Rectangle.Inflate(ink, nPad, nPad), new Rectangle(0, 0, image.Width, image.Height));
                TextBlock block = new TextBlock();
                block.Text = string.Join(" ", run.Select(w => w.Text));
                // The score here is tesseract's mean word confidence, floored at 0 and divided by
                // 100, not a recognition model's score.
                block.Score = Math.Max(0f, run.Average(w => w.Conf)) / 100f;
                block.BoxPoints.Add(new Point(box.Left, box.Top));
                block.BoxPoints.Add(new Point(box.Right, box.Top));
                block.BoxPoints.Add(new Point(box.Right, box.Bottom));
                block.BoxPoints.Add(new Point(box.Left, box.Bottom));
                result.TextBlocks.Add(block);
            }
            // reading order: top to bottom; blocks whose middles share a line go left to right
            result.TextBlocks = result.TextBlocks.OrderBy(b => b.BoxPoints[0].Y + b.BoxPoints[2].Y).ToList();
            for (int i = 1; i < result.TextBlocks.Count; i++)
            {
                for (int j = i; j > 0 && SameLine(result.TextBlocks[j - 1], result.TextBlocks[j]) && result.TextBlocks[j - 1].BoxPoints[0].X > result.TextBlocks[j].BoxPoints[0].X; j--)
                {
                    TextBlock tmp = result.TextBlocks[j];
                    result.TextBlocks[j] = result.TextBlocks[j - 1];
                    result.TextBlocks[j - 1] = tmp;
                }
            }
            result.Text = string.Join("\n", result.TextBlocks.Select(b => b.Text));
            return result;
        }

        /// <summary>Nothing to release: tesseract runs as its own process for each call.</summary>
        public void Dispose()
        {
        }

        static bool SameLine(TextBlock a, TextBlock b)
        {
            int nMidA = (a.BoxPoints[0].Y + a.BoxPoints[2].Y) / 2;
            int nMidB = (b.BoxPoints[0].Y + b.BoxPoints[2].Y) / 2;
            return nMidB > a.BoxPoints[0].Y && nMidB < a.BoxPoints[2].Y || nMidA > b.BoxPoints[0].Y && nMidA < b.BoxPoints[2].Y;
        }

        static string RunTesseract(string strImage)
        {
            ProcessStartInfo psi = new ProcessStartInfo("tesseract", "\"" + strImage + "\" stdout --psm 11 tsv");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.EnvironmentVariables["OMP_THREAD_LIMIT"] = "1";
            using (Process p = Process.Start(psi))
            {
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                string strOut = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new InvalidOperationException("tesseract failed with exit code " + p.ExitCode);
                }
                return strOut;
            }
        }
    }
}
