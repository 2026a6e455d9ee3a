/*
 * Finds the printer driver's media conversion tool for a print queue and runs it to sync media
 * definitions. Construction opens the queue through the spooler and reads the driver's data file.
 * The VIF path is taken from that file directly or from a PPD line, and the tool's name is read
 * from the VIF file as an INI file and joined with the driver directory. A missing tool throws.
 * SyncMedia runs the tool with quoted, escaped arguments, waits for it and turns the exit code
 * into a bool.
 */
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MediaAssistant.Printers.Services.MediaSyncService
{
    public class MediaSyncService : IMediaSyncService
    {
        /// <summary>
        /// Field order mirrors the Win32 DRIVER_INFO_2 layout read at level 2; cVersion is never
        /// read but must stay so the string pointers sit at the right offsets.
        /// </summary>
        private struct DRIVER_INFO_2
        {
            readonly uint cVersion;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pEnvironment;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDriverPath;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDataFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pConfigFile;
        }

        // Imports
        #region Unmanaged Imports
        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "OpenPrinter")]
        private static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "ClosePrinter")]
        private static extern int ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = false, EntryPoint = "GetPrinterData")]
        private static extern uint GetPrinterData(IntPtr hPrinter, string pValueName, IntPtr pType, byte[] pData, uint nSize, ref uint pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, EntryPoint = "GetPrinterDriver")]
        private static extern int GetPrinterDriver(IntPtr hPrinter, string pEnvironment, int Level, IntPtr pDriverInfo, int cdBuf, ref int pcbNeeded);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, EntryPoint = "GetPrivateProfileString")]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, EntryPoint = "GetPrinterDriverDirectory")]
        private static extern int GetPrinterDriverDirectory(string pName, string pEnvironment, int Level, [Out] StringBuilder pDriverDirectory, int cbBuf, ref int pcbNeeded);
        #endregion

        static readonly string _vifRegKey = "VIFPath";
        static readonly string _installFolder = "3";
        static readonly string _moduleNameSection = "User Mode Printer Driver Information";
        static readonly string _moduleNameKey = "EMXConv";
        static readonly int _maxFileName = 260;
        /// <summary>
        /// PPD line prefixes whose remainder is the VIF file name; the 64-bit one is used on a
        /// 64-bit OS.
        /// </summary>
        static readonly string _ppdVifFileNameKey32 = "*%VIFNAME32:";
        static readonly string _ppdVifFileNameKey64 = "*%VIFNAME64:";

        private static readonly ILogger logger = LoggerService.GetLogger();

        public string ConvertToolPath { get; }
        public string QueueName { get; }

        /// <summary>
        /// The tool path is resolved once here, and construction throws FileNotFoundException when
        /// no existing tool is found.
        /// </summary>
        public MediaSyncService(string queueName)
        {
            QueueName = queueName;
            ConvertToolPath = GetConvertToolPath(QueueName);

            if (string.IsNullOrEmpty(ConvertToolPath))
            {
                throw new FileNotFoundException("EMXConv not found.");
            }
        }

        /// <summary>
        /// Blocks until the tool exits. With emaLibPath null, only the queue is passed and
        /// emaLibPath32 is ignored; otherwise a null emaLibPath32 becomes an empty quoted argument.
        /// A non-zero exit code or any exception, including a failed start, gives false.
        /// </summary>
        public bool SyncMedia(string? emaLibPath, string? emaLibPath32)
        {
            try
            {
                string args = "";
                if (emaLibPath == null)
                {
                    args = string.Format("/P \"{0}\"", EscapeArgument(QueueName));
                }
                else
                {
                    args = string.Format("/P \"{0}\" /L \"{1}\" /L_WOW6432 \"{2}\"", EscapeArgument(QueueName), EscapeArgument(emaLibPath), EscapeArgument(emaLibPath32));
                }
                ProcessStartInfo psInfo = new ProcessStartInfo()
                {
                    FileName = ConvertToolPath,
                    Arguments = args,
                    Verb = "RunAs",
                    UseShellExecute = true
                };

                logger.Info(string.Format("Run ConvertTool: {0} {1}", psInfo.FileName, psInfo.Arguments));

                using var p = Process.Start(psInfo);
                p.WaitForExit();
                logger.Info(string.Format("Run ConvertTool: p.ExitCode={0}", p.ExitCode));
                if (p.ExitCode != 0) {
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.Fatal(string.Format("Run ConvertTool(Exception): {0}", e.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Escapes a value for use inside double quotes on a Windows command line. Backslashes
        /// before a quote are doubled and the quote gets a backslash, so a\"b becomes a\\\"b.
        /// Trailing backslashes are doubled so they do not escape the closing quote, so C:\dir\
        /// becomes C:\dir\\ and is read back as C:\dir\. Null gives an empty string.
        /// </summary>
        private static string EscapeArgument(string? value)
        {
            if (value == null)
            {
                return "";
            }
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        /// <summary>
        /// Exceptions are caught inside SyncMedia, so the task completes with false instead of
        /// faulting.
        /// </summary>
        public Task<bool> SyncMediaAsync(string? emaLibPath, string? emaLibPath32)
        {
            var t = Task.Run(() => SyncMedia(emaLibPath, emaLibPath32));
            return t;
        }

        /// <summary>
        /// Returns an empty string, which makes the constructor throw, when no VIF path is found or
        /// the joined path is not an existing file. A missing INI key leaves the name empty, so the
        /// joined path is the folder itself, for which File.Exists gives false.
        /// </summary>
        private string GetConvertToolPath(string queueName)
        {
            string vifPath = GetVIFPath(queueName);

            if (!string.IsNullOrEmpty(vifPath))
            {
                StringBuilder fileName = new StringBuilder(_maxFileName);
                GetPrivateProfileString(_moduleNameSection, _moduleNameKey, null, fileName, (uint)_maxFileName, vifPath);

                string ret = Path.Combine(GetPrinterDriverDirectory(), _installFolder, fileName.ToString());
                if (File.Exists(ret))
                {
                    return ret;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// A data file path containing .VIF, checked case-sensitively, is used as the VIF file
        /// itself. Otherwise the data file is read as PPD text, and the first line holding the key
        /// supplies a name that replaces the data file's name. For example, ...\X.PPD with the line
        /// *%VIFNAME64:Y.VIF gives ...\Y.VIF.
        /// </summary>
        private string GetVIFPath(string queueName)
        {
            string ret = string.Empty;

            nint? hdl = OpenPrinter(queueName);

            if (hdl != null)
            {
                DRIVER_INFO_2 info;
                if (GetPrinterDriver(hdl.Value, out info))
                {
                    if (info.pDataFile.Contains(".VIF"))
                    {
                        ret = info.pDataFile;
                    }
                    else if (File.Exists(info.pDataFile))
                    {
                        using (StreamReader sr = new StreamReader(info.pDataFile, Encoding.GetEncoding("UTF-8")))
                        {
                            string read = "";
                            string ppdKey = Environment.Is64BitOperatingSystem ? _ppdVifFileNameKey64 : _ppdVifFileNameKey32;
                            while ((read = sr.ReadLine()) != null)
                            {
                                if (read.Contains(ppdKey))
                                {
                                    string vifFileName = read.Substring(ppdKey.Length);
                                    var ppdFileName = Path.GetFileName(info.pDataFile);
                                    ret = info.pDataFile.Replace(ppdFileName, vifFileName);
                                    break;
                                }
                            }
                        }
                    }
                }

                ClosePrinter(hdl.Value);
            }

            return ret;
        }

        /// <summary>
        /// The spooler call returns non-zero on success; failure becomes null, so the caller skips
        /// both the driver lookup and the close.
        /// </summary>
        private nint? OpenPrinter(string queueName)
        {
            IntPtr hdl = IntPtr.Zero;

            if (OpenPrinter(queueName, out hdl, IntPtr.Zero) != 0)
            {
                return hdl;
            }

            return null;
        }

        private bool GetPrinterData(nint hPrinter, string pValueName, out byte[] pData)
        {
            uint needBuf = 0;
            GetPrinterData(hPrinter, pValueName, IntPtr.Zero, null, needBuf, ref needBuf);

            pData = new byte[needBuf];

            return GetPrinterData(hPrinter, pValueName, IntPtr.Zero, pData, needBuf, ref needBuf) == 0;
        }

        /// <summary>
        /// The first call with an empty buffer only reports the needed size, and the second fills a
        /// buffer of that size. PtrToStructure copies the strings into managed memory before
        /// finally frees the buffer. On failure, info holds null strings.
        /// </summary>
        private bool GetPrinterDriver(nint hPrinter, out DRIVER_INFO_2 info)
        {
            int needBuf = 0;
            GetPrinterDriver(hPrinter, "", 2, IntPtr.Zero, needBuf, ref needBuf);

            IntPtr pDrvInfo = Marshal.AllocHGlobal(needBuf);
            try
            {
                if (GetPrinterDriver(hPrinter, null, 2, pDrvInfo, needBuf, ref needBuf) != 0)
                {
                    info = (DRIVER_INFO_2)Marshal.PtrToStructure(pDrvInfo, typeof(DRIVER_INFO_2));
                    return true;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pDrvInfo);
            }
            info = new DRIVER_INFO_2();
            return false;
        }

        /// <summary>
        /// The same two-call pattern applies: the first call gets the size, the builder is grown to
        /// it and the second call fills it. Failure gives an empty string.
        /// </summary>
        private string GetPrinterDriverDirectory()
        {
            StringBuilder dir = new StringBuilder();
            int needBuf = 0;
            GetPrinterDriverDirectory(null, null, 1, dir, 0, ref needBuf);
            dir.Capacity = needBuf;

            if (GetPrinterDriverDirectory(null, null, 1, dir, needBuf, ref needBuf) != 0)
            {
                return dir.ToString();
            }

            return string.Empty;
        }
    }
}
