/*
 * Holds a log file path plus OCR and barcode permission flags, all fixed at construction, and
 * appends one line to that file per WriteToLog call. COCRLib reads the OCR flag before recognising
 * and logs its progress through the instance passed to its constructor.
 */
using System;
using System.IO;

namespace PrineDor.SDK.Devices
{
    public class ScanDeviceLib
    {
        public enum eLogType
        {
            INFORMATION = 0,
            Error = 1
        }

        private string mLogFile;

        private bool mIsOCRAllowed;

        private bool mIsBarcodeAllowed;

        private object mLogLock = new object();

        public ScanDeviceLib(string strLogFile, bool bIsOCRAllowed, bool bIsBarcodeAllowed)
        {
            mLogFile = strLogFile;
            mIsOCRAllowed = bIsOCRAllowed;
            mIsBarcodeAllowed = bIsBarcodeAllowed;
        }

        public void WriteToLog(string strMessage)
        {
            WriteToLog(strMessage, eLogType.INFORMATION);
        }

        /// <summary>
        /// The lock stops concurrent calls on one instance from interleaving their lines; each call
        /// opens, appends to and closes the file.
        /// </summary>
        public void WriteToLog(string strMessage, eLogType eType)
        {
            lock (mLogLock)
            {
                File.AppendAllText(mLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + eType + "\t" + strMessage + Environment.NewLine);
            }
        }

        public bool GetIsOCRAllowed()
        {
            return mIsOCRAllowed;
        }

        public bool GetIsBarcodeAllowed()
        {
            return mIsBarcodeAllowed;
        }
    }
}
