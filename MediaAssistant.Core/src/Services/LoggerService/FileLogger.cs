/*
 * Writes log lines to a dated file in a configured folder and removes old log files. The
 * constructor makes the folder path absolute, with any trailing separator removed and environment
 * variables expanded, then calls Initialize. Initialize creates the folder, sets LogFilePath to
 * log_yyyyMMdd.log for the local date at that moment, and keeps only the 30 newest log files.
 * WriteCore opens the file on the first write, then writes, flushes and echoes every line to
 * Trace. The file name is fixed once, so a process that runs past midnight keeps writing to the
 * file for the day it started.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace MediaAssistant.Core.Services.LoggerService
{
    /// <summary>
    /// FileLogger
    /// </summary>
    public class FileLogger : LoggerBase
    {
        private string _outputDir;

        TextWriterTraceListener _logWriter;

        /// <summary>
        /// Also used with "*" in place of the date to match all log files when pruning.
        /// </summary>
        private const string FileNameFormat = "log_{0}.log";
        private const string DateTimeFormat = "yyyyMMdd";

        public string LogFilePath { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="outputDir"></param>
        /// <remarks>
        /// 対象のフォルダパスが無い場合はフォルダの作成を行ってください。
        /// </remarks>
        public FileLogger(string outputDir)
        {
            // Example: "%TEMP%\Logs\" loses its final separator before expansion, so GetFullPath
            // gets a path with no trailing separator.
            string exOutputDir = System.Environment.ExpandEnvironmentVariables(outputDir.TrimEnd(Path.DirectorySeparatorChar));
            _outputDir = Path.GetFullPath(exOutputDir);
            this.Initialize();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected virtual void Initialize()
        {
            // ディレクトリが存在しない場合は作成する
            if (!String.IsNullOrEmpty(_outputDir) && !Directory.Exists(_outputDir))
                Directory.CreateDirectory(_outputDir);

            // With an empty folder path LogFilePath stays null, and WriteCore then writes nothing.
            if (!String.IsNullOrEmpty(_outputDir))
            {
                DateTime dtNow = DateTime.Now;
                string fileDate = dtNow.ToString(DateTimeFormat);
                string fileName = String.Format(FileNameFormat, fileDate);
                this.LogFilePath = Path.Combine(_outputDir, fileName);
            }

            // Pruning at start-up always keeps 30 files, whatever default DeleteLogFiles declares.
            this.DeleteLogFiles(30);
        }

        /// <summary>
        /// ログファイル削除
        /// </summary>
        /// <param name="in_keepFileCount">
        /// 保持ログ数
        /// </param>
        public void DeleteLogFiles(uint in_keepFileCount = 30)
        {
            if (!Directory.Exists(_outputDir)) return;

            string pathWild = String.Format(FileNameFormat, "*");

            string[] fileList = Directory.GetFiles(_outputDir, pathWild);

            // Example: with 35 matching files and a count of 30, the list is sorted newest first
            // and the entries at positions 30 to 34 are deleted.
            if (in_keepFileCount < fileList.Length)
            {
                // Sorts newest first by comparing y with x, so the files to keep come first.
                Array.Sort(fileList, (x, y) => File.GetLastWriteTimeUtc(y).CompareTo(File.GetLastWriteTimeUtc(x)));

                for (int i = (int)in_keepFileCount; i < fileList.Length; i++)
                {
                    try
                    {
                        File.Delete(fileList[i]);
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be deleted goes to Error, and the loop goes on with
                        // the next file.
                        Error( ex );
                    }
                }
            }
        }

        /// <summary>
        /// ログの出力
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        protected override void WriteCore(LogLevels level, string message, string category, string path, int line)
        {
            // The listener opens only on the first write, so no file is created until something is
            // logged.
            if (_logWriter == null && !String.IsNullOrEmpty(this.LogFilePath))
            {
                _logWriter = new TextWriterTraceListener(this.LogFilePath);
            }

            if (_logWriter != null)
            {
                string formattedLog = this.GetFormattedLog(level, message, category, path, line);
                _logWriter.WriteLine(formattedLog);
                // Flushing after every line keeps the file up to date even if the listener is
                // never closed.
                _logWriter.Flush();
                Trace.WriteLine(formattedLog);
            }
        }
    }
}
