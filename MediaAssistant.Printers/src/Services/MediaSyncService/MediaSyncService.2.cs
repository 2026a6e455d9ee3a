/*
 * Runs the printer driver's EMX conversion tool for one print queue. The constructor finds the
 * tool: it opens the queue and reads the driver's data file. It then resolves a VIF file, either
 * from that data file directly or from a VIF name line in a PPD, reads the tool's module name from
 * the VIF's ini-style section and joins it onto the driver directory. If no such file exists, the
 * constructor throws. SyncMedia starts the tool elevated, with the queue name, and reports success
 * only when it exits with code 0. The Win32 wrappers first ask for the buffer size and then read
 * into a buffer of that size.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;

namespace MediaAssistant.Printers.Services.MediaSyncService
{
    public class MediaSyncService : IMediaSyncService
    {
        #region private ReadOnly plopertyies

        private static readonly String _vifRegKey = "VIFPath";
        /// <summary>
        /// Subfolder appended under the printer driver directory when the tool path is built.
        /// </summary>
        private static readonly String _installFolder = "3";
        /// <summary>
        /// The section and key in the VIF file whose value is the tool's file name.
        /// </summary>
        private static readonly String _moduleNameSection = "User Mode Printer Driver Information";
        private static readonly String _moduleNameKey = "EMXConv";
        /// <summary>
        /// Buffer length in characters for the module name read from the VIF, so a longer value is
        /// cut short.
        /// </summary>
        private static readonly Int32 _maxFileName = 260;
        /// <summary>
        /// PPD line prefixes that name the VIF file. Only the one matching the operating system's
        /// bitness is searched for, and the text after it is taken as the file name.
        /// </summary>
        private static readonly String _ppdVifFileNameKey32 = "*%VIFNAME32:";
        private static readonly String _ppdVifFileNameKey64 = "*%VIFNAME64:";

        private static readonly ILogger logger = LoggerService.GetLogger();

        #endregion

        #region Public properties

        public String ConvertToolPath { get; }

        public String QueueName { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// The tool path is resolved once, here. An empty result throws FileNotFoundException, so
        /// any constructed instance held an existing tool path at the time it was built.
        /// </summary>
        public MediaSyncService(String queueName)
        {
            this.QueueName = queueName;
            this.ConvertToolPath = this.GetConvertToolPath(this.QueueName);

            if (String.IsNullOrEmpty(this.ConvertToolPath))
            {
                throw new FileNotFoundException("EMXConv not found.");
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns false on a nonzero exit code or on any exception, and true otherwise.
        /// </summary>
        public Boolean SyncMedia()
        {
            try
            {

                // EMXConv.exeはStandardUserに対して要求レベルrequest-levelが「asInvoker」
                // に定義されており、出力先としてプリンタドライバへPPDを上書き保存できないため、
                // マニフェストをUACの自動昇格に対応させた上で管理権限下で実行させる必要がある。
                var psi = new ProcessStartInfo()
                {
                    FileName = this.ConvertToolPath,
                    Arguments = $"/P \"{this.QueueName}\"",
                    Verb = "RunAs",
                    UseShellExecute = true
                };

                logger.Info($"Run ConvertTool: {psi.FileName} {psi.Arguments}");
                using (var p = Process.Start(psi))
                {
                    // Blocks the calling thread until the tool ends, which is why SyncMediaAsync
                    // moves this onto the thread pool.
                    p.WaitForExit();
                    logger.Info($"Run ConvertTool: p.ExitCode={p.ExitCode}");

                    if (p.ExitCode != 0)
                    {
                        return false;
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception, including the Win32Exception raised when the user declines the
                // elevation prompt, is logged as Fatal and turned into false.
                logger.Fatal($"Run ConvertTool(Exception): {e.ToString()}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs SyncMedia on a thread-pool thread and returns its result unchanged.
        /// </summary>
        public Task<Boolean> SyncMediaAsync()
        {
            return Task.Run(() =>
            {
                return this.SyncMedia();
            });
        }

        #endregion
        /// <summary>
        /// Returns an empty string when no VIF path is found or when the combined tool path does
        /// not exist.
        /// </summary>
        private String GetConvertToolPath(String queueName)
        {
            var vifPath = this.GetVIFPath(queueName);
            if (!String.IsNullOrEmpty(vifPath))
            {
                var moduleName = new StringBuilder(_maxFileName);
                // The default is null, so a missing key leaves the buffer empty. The combined path
                // then names only the folder, and File.Exists returns false for a directory.
                GetPrivateProfileString(_moduleNameSection, _moduleNameKey, null, moduleName, (UInt32)_maxFileName, vifPath);
                var toolPath = Path.Combine(this.GetPrinterDriverDirectory(), _installFolder, moduleName.ToString());
                if (File.Exists(toolPath))
                {
                    return toolPath;
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Returns an empty string if the queue cannot be opened, the driver info cannot be read,
        /// or no VIF name is found in the PPD.
        /// </summary>
        private String GetVIFPath(String queueName)
        {
            var vifPath = String.Empty;
            var handle = this.OpenPrinter(queueName);
            if (handle.HasValue)
            {
                if (this.GetPrinterDriver(handle.Value, out var info))
                {
                    // A data file whose path contains ".VIF" (the check is case-sensitive) is
                    // taken as the VIF file itself.
                    if (info.pDataFile.Contains(".VIF"))
                    {
                        vifPath = info.pDataFile;
                    }
                    else if (File.Exists(info.pDataFile))
                    {
                        // Otherwise the data file is read as PPD text, line by line.
                        using (var reader = new StreamReader(info.pDataFile, Encoding.GetEncoding("UTF-8")))
                        {
                            var line = "";
                            var vifNameKey = Environment.Is64BitOperatingSystem ? _ppdVifFileNameKey64 : _ppdVifFileNameKey32;
                            while ((line = reader.ReadLine()) != null)
                            {
                                if (line.Contains(vifNameKey))
                                {
                                    // For example, a line "*%VIFNAME64:X.VIF" with a data file
                                    // "C:\d\A.PPD" gives "C:\d\X.VIF"; the name is taken from just
                                    // after the prefix length, and the search stops at the first
                                    // match.
                                    var vifFileName = line.Substring(vifNameKey.Length);
                                    var ppdFileName = Path.GetFileName(info.pDataFile);
                                    vifPath = info.pDataFile.Replace(ppdFileName, vifFileName);
                                    break;
                                }
                            }
                        }
                    }
                }
                // The handle is closed whether or not the driver info could be read.
                ClosePrinter(handle.Value);
            }
            return vifPath;
        }

        #region Win32 API

        // OpenPrinter
        [DllImport("winspool.drv", EntryPoint = "OpenPrinter", CharSet = CharSet.Auto, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 OpenPrinter(String pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        // ClosePrinter
        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", CharSet = CharSet.Auto, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 ClosePrinter(IntPtr hPrinter);

        // GetPrinterData
        [DllImport("winspool.drv", EntryPoint = "GetPrinterData", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        private static extern UInt32 GetPrinterData(IntPtr hPrinter, String pValueName, IntPtr pType,
            Byte[] pData,
            UInt32 nSize, ref UInt32 pcbNeeded);

        // GetPrinterDriver
        [DllImport("winspool.drv", EntryPoint = "GetPrinterDriver", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 GetPrinterDriver(IntPtr hPrinter, String pEnvironment, Int32 Level, IntPtr pDriverInfo, Int32 cdBuf, ref Int32 pcbNeeded);

        // GetPrivateProfileString
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        private static extern UInt32 GetPrivateProfileString(String lpAppName, String lpKeyName,
                string lpDefault, StringBuilder lpReturnedString, UInt32 nSize, String lpFileName);

        // GetPrinterDriverDirectory
        [DllImport("winspool.drv", EntryPoint = "GetPrinterDriverDirectory", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 GetPrinterDriverDirectory(String pName, String pEnvironment, Int32 Level,
            [Out] StringBuilder pDriverDirectory, Int32 cbBuf, ref Int32 pcbNeeded);

        #endregion

        #region Win32 API 用の構造体

        /// <summary>
        /// Laid out like the Win32 DRIVER_INFO_2, with cVersion first so that the string pointers
        /// after it fall at the right offsets; only pDataFile is read by this class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DRIVER_INFO_2
        {
            private readonly UInt32 cVersion; // 使用しない

            [MarshalAs(UnmanagedType.LPTStr)]
            public String pName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String pEnvironment;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String pDriverPath;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String pDataFile;

            [MarshalAs(UnmanagedType.LPTStr)]
            public String pConfigFile;
        };

        #endregion

        #region private Methods (using Win32 API)

        /// <summary>
        /// プリンタのハンドルを返します
        /// </summary>
        /// <param name="queueName">プリンタキュー</param>
        /// <returns>プリンタのハンドル</returns>
        private IntPtr? OpenPrinter(String queueName)
        {
            var handle = IntPtr.Zero;

            // A nonzero return means success and gives the handle; on failure the caller gets null
            // and must not close anything.
            var retLength = OpenPrinter(queueName, out handle, IntPtr.Zero);

            if (retLength != 0)
            {
                return handle;
            }

            return null;
        }

        /// <summary>
        /// プリンタの設定を返します
        /// </summary>
        /// <param name="hPrinter">プリンタのハンドル</param>
        /// <param name="pValueName">プロパティ名</param>
        /// <param name="pData">プロパティの値</param>
        /// <returns>成功：true, 失敗：false</returns>
        private Boolean GetPrinterData(IntPtr hPrinter, String pValueName,
            out Byte[] pData)
        {
            UInt32 size = 0;
            // This call passes no buffer and only fills size, which sizes the buffer for the
            // second call.
            GetPrinterData(hPrinter, pValueName, IntPtr.Zero, null, 0, ref size);

            pData = new Byte[size];
            // For this API, a return of zero is success.
            return GetPrinterData(hPrinter, pValueName, IntPtr.Zero, pData, size, ref size) == 0;
        }

        /// <summary>
        /// プリンタドライバの情報を返します
        /// </summary>
        /// <param name="hPrinter">プリンタのハンドル</param>
        /// <param name="info">プリンタドライバの情報</param>
        /// <returns>成功：true, 失敗：false</returns>
        private Boolean GetPrinterDriver(IntPtr hPrinter, out DRIVER_INFO_2 info)
        {
            Int32 cbNeeded = 0;
            // The first call only reports the needed byte count, and the buffer allocated below
            // has exactly that size.
            GetPrinterDriver(hPrinter, "", 2, IntPtr.Zero, 0, ref cbNeeded);
            var pAddr = Marshal.AllocHGlobal(cbNeeded);

            try
            {
                if (GetPrinterDriver(hPrinter, null, 2, pAddr, cbNeeded, ref cbNeeded) != 0)
                {
                    // PtrToStructure copies the strings into managed strings, so freeing the
                    // buffer in the finally block afterwards is fine.
                    info = (DRIVER_INFO_2)Marshal.PtrToStructure(pAddr, typeof(DRIVER_INFO_2));
                    return true;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pAddr);
            }

            // On failure the out value is a default struct with null strings, so callers must
            // check the return value before using it.
            info = new DRIVER_INFO_2();
            return false;
        }

        /// <summary>
        /// プリンタドライバの格納先フォルダのパスを返します
        /// </summary>
        /// <returns>成功：パス, 失敗：empty</returns>
        private String GetPrinterDriverDirectory()
        {
            var path = new StringBuilder();
            Int32 cbNeeded = 0;
            // The first call only reports the needed size, which then sets the builder's capacity
            // for the second call.
            GetPrinterDriverDirectory(null, null, 1, path, 0, ref cbNeeded);
            path.Capacity = cbNeeded;

            if (GetPrinterDriverDirectory(null, null, 1, path, cbNeeded, ref cbNeeded) != 0)
            {
                return path.ToString();
            }

            return String.Empty;
        }

        #endregion
    }
}
