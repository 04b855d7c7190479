/*
 * Command-line example that classifies one document image, prints its type, region, country, state
 * and extracted fields, then prints any barcode fields found in the same image.
 */
using System;
using System.IO;
using PrineDor.SDK.Barcode;
using PrineDor.SDK.Devices;
using PrineDor.SDK.Document;

namespace ReadDocument
{
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly one argument, the image path, is required; any other count prints usage and
            // exits with code 2.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: mono ReadDocument.exe IMAGE");
                return 2;
            }
            // The log path points next to the executable, not to the working directory.
            string strLogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReadDocument.log");
            ScanDeviceLib scanDevice = new ScanDeviceLib(strLogFile, true, true);
            // Both libraries share the one scan device object built above.
            CDocumentLib documentLib = new CDocumentLib(scanDevice);
            CBarcodeLib barcodeLib = new CBarcodeLib(scanDevice);

            CDocumentLib.SDocumentInfo sDocumentInfo = new CDocumentLib.SDocumentInfo();
            int nAngle = 0;
            documentLib.ProcessDocument(args[0], ref sDocumentInfo, ref nAngle);
            Console.WriteLine("Type: " + sDocumentInfo.DocumentType);
            Console.WriteLine("Subtype: " + sDocumentInfo.DocumentSubType);
            Console.WriteLine("Region: " + sDocumentInfo.DocumentRegion);
            Console.WriteLine("Country: " + sDocumentInfo.DocumentCountry);
            Console.WriteLine("State: " + sDocumentInfo.DocumentState);
            if (sDocumentInfo.Fields != null)
            {
                foreach (var field in sDocumentInfo.Fields)
                {
                    Console.WriteLine(field.Label + ": " + field.Text.Trim());
                }
            }

            CBarcodeLib.SBarcodeField[] sBarcodeFields = null;
            // Barcode fields are printed only when the call returns 1 and fills the array;
            // otherwise the program still exits with 0.
            if (barcodeLib.GetBarcodeFields(args[0], ref sBarcodeFields) == 1 && sBarcodeFields != null)
            {
                foreach (var field in sBarcodeFields)
                {
                    Console.WriteLine(field.Title + ": " + field.Value);
                }
            }
            return 0;
        }
    }
}
