// Stand-in for ServiceAPILib, the maker's service COM library: the log helper (one log per process, as the
// maker's service keeps it) that holds the posted strings and data and writes them to a file, and the Senselock
// licence utility, which here always refuses: it opens no device, holds no valid licence file, accepts no update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ServiceAPILib
{
    public enum LogStringType
    {
        vtLogString, lstSeparator, lstError, lstLogTimeStamp,
        Regular, Error, Warning, Info
    }

    public enum LicenseFileStateInfo
    {
        LicenseFileStateInvalid, LicenseFileStateEmpty, LicenseFileStateValid, LicenseFileStateExpired, LicenseFileStateCorrupted,
        LfsiValid = LicenseFileStateValid, LfsiExpired = LicenseFileStateExpired, LfsiCorrupted = LicenseFileStateCorrupted,
        LfsiOutdated = 5, LfsiNoValidUpdateFile = 6
    }

    public interface IXMLDOMNode
    {
    }

    public interface ILogHelper
    {
        void PostString(LogStringType type, string text);
        void PostData(string name, byte[] data);
        void Log(LogStringType type, string text);
        void writeLog(LogStringType type, string text);
        void LogFile(string fileName, byte[] data);
        void ExportToFile(string fileName);
    }

    public interface CoLogHelper : ILogHelper
    {
    }

    public class CoLogHelperClass : CoLogHelper
    {
        static readonly List<string> log = new List<string>();

        static void Add(string kind, string text)
        {
            lock (log)
                log.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + kind + ": " + text);
        }

        public virtual void PostString(LogStringType type, string text) { Add(type.ToString(), text); }

        public virtual void PostData(string name, byte[] data) { Add("Data", name + " (" + data.Length + " bytes)" + Environment.NewLine + Encoding.UTF8.GetString(data)); }

        public virtual void Log(LogStringType type, string text) { PostString(type, text); }

        public virtual void writeLog(LogStringType type, string text) { PostString(type, text); }

        public virtual void LogFile(string fileName, byte[] data) { Add("File", fileName + " (" + data.Length + " bytes)" + Environment.NewLine + BitConverter.ToString(data)); }

        public virtual void ExportToFile(string fileName)
        {
            lock (log)
                File.WriteAllLines(fileName, log);
        }
    }

    public sealed class CoSenselockUtilityClass
    {
        public bool Open(object deviceId) { return false; }

        public void Close() { }

        public LicenseFileStateInfo LicenseFileState { get { return LicenseFileStateInfo.LicenseFileStateInvalid; } }

        public int LicenseFileUpdateIndex { get { return 0; } }

        public bool CheckLicense(ushort licenseIndex) { return false; }

        public object deviceSerial { get { return new byte[0]; } }

        public LicenseFileStateInfo CheckUpdateFile(IXMLDOMNode updateFile) { return LicenseFileStateInfo.LicenseFileStateInvalid; }

        public void UploadUpdate(IXMLDOMNode updateFile) { throw new COMException("No valid licence update file"); }
    }
}
