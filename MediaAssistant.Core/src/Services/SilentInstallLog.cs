/*
 * Keeps a UTF-8 result file for silent media installs: a progress count line, a total line, then
 * one quoted line per media marked Success or Failure, alongside an integer status code exposed by
 * Result. SetLogFilePath must run first on an existing file; it stores the path and rewrites the
 * file with the two starting counts. Each Update then bumps the count, appends a line and rewrites
 * the whole file in place. File access goes through Retry, which tries up to 50 times, 0.1 seconds
 * apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using MediaAssistant.Core.Services.LoggerService;

namespace MediaAssistant.Core.Services
{
    public class SilentInstallLog
    {
        public static Boolean existence = false;

        private static readonly ILogger logger = LoggerService.LoggerService.GetLogger();

        private static readonly int maxRetries = 50;
        private static readonly TimeSpan delay = TimeSpan.FromSeconds(0.1);

        private string m_filepath;
        private int m_allMediaCount;
        private int m_progressCount;
        private List<string> m_contents;
        private int m_result;

        static readonly UTF8Encoding utf8WithBom = new UTF8Encoding(true);

        public SilentInstallLog()
        {
            m_allMediaCount = 0;   //機器になってるメディア数
            m_progressCount = 0;   // サイレントインストール成功数
            m_contents = new List<string>();
            // Update overwrites slots 0 and 1 with the counts, so these two lines must stay first.
            m_contents.Add(string.Format("{0}", m_progressCount));
            m_contents.Add(string.Format("{0}", m_allMediaCount));

            m_result = 0;   // 0 : ファイル未確認、1 : 全成功、-1 : すべて失敗、-2: ファイル見つからない、-3: ネットワーク接続失敗
        }

        public async Task SetLogFilePath(string filepath)
        {
            if (File.Exists(filepath))
            {
                await Retry(async () =>
                {
                    // The path is stored only when the file already exists, so otherwise
                    // m_filepath stays null and every later Update returns at once.
                    m_filepath = filepath;
                    File.WriteAllLines(m_filepath, m_contents, utf8WithBom);
                    return true;
                }, maxRetries, delay);
            }
            else
            {
                m_result = -2; // ファイルが存在しない
            }
            
        }

        public void SetAllCount(int allCount)
        {
            m_allMediaCount = allCount;
        }

        /// 結果
        /// 0 : ファイル未確認
        /// 1 : 全成功
        /// -1 : すべて失敗
        /// -2: ファイル見つからない
        /// -3: ネットワーク接続失敗
        public int Result
        {
            get { return m_result; }
        }

        public async Task Update(string mediaName, bool bSuccess)
        {
            if (m_filepath == null || mediaName == null)
            {
                return;
            }
            if (!File.Exists(m_filepath))
            {
                m_result = -2; // ファイルが存在しない
                return;
            }

            m_contents[0] = string.Format("{0}", ++m_progressCount);
            m_contents[1] = string.Format("{0}", m_allMediaCount);
            m_contents.Add(string.Format("\"{0}\" {1}", mediaName, bSuccess ? "Success" : "Failure"));
            if (!bSuccess)
            {
                // One failure sets -1, and later successes leave it there.
                m_result = -1; // 一つのメディアが失敗する
            }

            if (!await Retry(async () =>
            {
                using (FileStream stream = new FileStream(m_filepath, FileMode.Open, FileAccess.ReadWrite))
                using (StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    sw.NewLine = "\r\n";
                    // Lines are joined with Environment.NewLine and get no trailing line break.
                    sw.Write(string.Join(Environment.NewLine, m_contents));
                    sw.Flush();
                    // Cuts off any bytes left past the new end from an earlier, longer write.
                    stream.SetLength(stream.Position);
                    return true;
                }
            }, maxRetries, delay))
            {
                logger.Error("Cannot open Silent Install Result file.");
            }
        }

        /// <summary>
        /// Returns true on the first attempt that yields true. A false result or any exception
        /// waits for the delay and tries again, and false comes back after maxRetries attempts.
        /// </summary>
        private static async Task<bool> Retry(Func<Task<bool>> action, int maxRetries, TimeSpan delay)
        {
            for (var i = 0; i < maxRetries; ++i)
            {
                try
                {
                    if (await action())
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    logger.Warn(string.Format("Retry {0}/{1}", (i + 1), maxRetries));
                }
                catch
                {
                    logger.Warn(string.Format("Something error has occur in Silent Media Installing."));
                }
                await Task.Delay(delay);
            }

            return false;
        }

        public void SetNeworkError()
        {
            // A later failing Update or missing file overwrites this -3 with -1 or -2.
            m_result = -3;
        }
    }
}
