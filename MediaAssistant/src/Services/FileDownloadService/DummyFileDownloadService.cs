/*
 * Provides two implementations of the download service contract. One hands back a stream fixed at
 * construction. The other fetches a URI over HTTP, writes the body to a file in the given folder,
 * and reopens that file for the caller. The HTTP path first checks connectivity through the
 * Windows internet API. It takes the file name from the argument or, when that is null or empty,
 * from the URI query's file parameter. It refuses any name whose combined path leaves the target
 * folder. The progress type only carries a number and a message.
 */
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.MediaDownload;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MediaAssistant.Services.FileDownloadService
{
    /// <summary>
    /// Every call returns the stream passed to the constructor, whatever uri, name, path or token
    /// is given, so all callers share that one stream instance.
    /// </summary>
    public class DummyFileDownloadService : IFileDownloadService
    {
        Stream _result;

        public async Task<Stream> DownloadAsync(string uri, string name, string path) => await DownloadAsync(uri, name, path, CancellationToken.None);

        public async Task<Stream> DownloadAsync(string uri, string name, string path, CancellationToken token)
        {
            // ファイルパス、ファイル名はチェックしない
            // does not dispose
            return _result;
        }

        public DummyFileDownloadService(Stream fixedResult)
        {
            _result = fixedResult;
        }
    }

    /// <summary>
    /// Each call creates its own HttpClient, which is disposed when the call ends. The returned
    /// FileStream is opened only after the write streams are closed, so the caller owns it and
    /// disposing it releases the file.
    /// </summary>
    public class FileDownloadService : IFileDownloadService
    {
        /// <summary>
        /// Windows internet API query that returns true when the system reports a connection. The
        /// flags it writes are discarded by the caller below.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

        public async Task<Stream> DownloadAsync(string uri, string name, string path) => await DownloadAsync(uri, name, path, CancellationToken.None);

        public async Task<Stream> DownloadAsync(string uri, string name, string path, CancellationToken token)
        {
            logger.Info("DownloadAsync", "WebAPI");

            logger.Info($"Download: uri: {uri}, path: {path}", "WebAPI");

            // The check runs before any request. A failure is raised as HttpRequestException, the
            // same type EnsureSuccessStatusCode throws for a non-success status.
            if (!IsNetworkAvailable())
                throw new HttpRequestException("Network is not available.");

            using (var client = new System.Net.Http.HttpClient())
            {
                // ResponseContentRead makes GetAsync complete only after the whole body is
                // buffered. The token is not passed to this call, so it takes effect during the
                // copy below.
                var response = await client.GetAsync(uri, System.Net.Http.HttpCompletionOption.ResponseContentRead);
                response.EnsureSuccessStatusCode();

                // ファイル名の指定がない場合はURIのfileパラメータのファイル名でローカルに保存する
                var fileName = name;
                if (string.IsNullOrEmpty(fileName))
                {
                    var url = new Uri(uri);
                    // Example: for ?file=a%20b.emx&x=1, the '?' is trimmed, pairs split on '&',
                    // each pair split on its first '=' only, and both sides unescaped, giving file
                    // -> "a b.emx". A key without '=' maps to an empty string, and for a repeated
                    // key the first value wins.
                    var dict = url.Query.TrimStart('?').Split('&').Select(
                        o =>
                        {
                            var kv = o.Split(new[] { '=' }, 2);
                            return new { Key = System.Uri.UnescapeDataString(kv[0]), Value = kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1]) : "" };
                        }).GroupBy(o => o.Key).ToDictionary(g => g.Key, g => g.First().Value);

                    // Throws KeyNotFoundException, not HttpRequestException, when the query has no
                    // file parameter.
                    fileName = dict["file"];
                }

                // Path.Combine returns fileName as is when it is rooted, and ".." segments can
                // climb out of path. For example, path C:\dl with name ..\x.emx resolves to
                // C:\x.emx and is rejected by the check below before any file is created.
                var dstPath = Path.Combine(path, fileName);
                if (!IsInsideFolder(path, dstPath))
                    throw new HttpRequestException($"Invalid file name: {fileName}");

                using (var fs = File.Create(dstPath))
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    // Copies in 81920-byte chunks and honours the cancellation token here.
                    await stream.CopyToAsync(fs, 81920, token);
                }
                // Reopens the finished file with FileMode.Open and default read/write access,
                // after the writer's using block has closed it.
                return new FileStream(dstPath, FileMode.Open);
            }
        }

        private bool IsNetworkAvailable()
        {
            return InternetGetConnectedState(out _, 0);
        }

        private static bool IsInsideFolder(string folder, string filePath)
        {
            // A null or empty folder means the current directory. The separator is appended so a
            // sibling such as C:\dl2\x does not count as inside C:\dl. The prefix test ignores
            // case.
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// One logger is shared by all instances of this service.
        /// </summary>
        private static readonly ILogger logger = LoggerService.GetLogger();
    }

    /// <summary>
    /// Progress value and message pair whose private setters leave both fixed by the constructor.
    /// </summary>
    class DownloadProgressInfo
    {
        public int Value { get; private set; }

        public string Message { get; private set; }

        public DownloadProgressInfo(int value, string message)
        {
            Value = value;
            Message = message;
        }
    }
}
