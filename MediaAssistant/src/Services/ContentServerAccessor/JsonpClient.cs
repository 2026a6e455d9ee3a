using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace MediaAssistant.Services.ContentServerAccessor
{
    /// <summary>
    /// Corsを回避するためのJsonpを実装したクライアント
    /// </summary>
    class JsonpClient : IDisposable
    {
        /// <summary>
        /// The server wraps its JSON in this function name, and ExecuteAsync strips the same prefix
        /// off again.
        /// </summary>
        private readonly string _functionName = "__jsonp_callback__";
        private readonly string _callbackQueryName = "callback";

        /// <summary>
        /// ベースとなるURIを取得する
        /// </summary>
        public Uri BaseUri { get; private set; }

        /// <summary>
        /// Http通信を行うためのクライアントを取得する。
        /// </summary>
        public WebApiClient Client { get; private set; }

        /// <summary>
        /// ベースとなるURIを指定して、クライアントのインスタンスを初期化する。
        /// </summary>
        /// <param name="baseUri">基本となるURI</param>
        public JsonpClient(string baseUri) : this(new Uri(baseUri))
        {
        }

        /// <summary>
        /// ベースとなるURIを指定して、クライアントのインスタンスを初期化する。
        /// </summary>
        /// <param name="baseUri">基本となるURI</param>
        public JsonpClient(Uri baseUri)
        {
            this.BaseUri = baseUri;
            this.Client = new WebApiClient(baseUri);
        }

        /// <summary>
        /// 指定したパスとパラメータを使用して処理を非同期で実行する。
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="param">パラメータ</param>
        /// <returns>処理</returns>
        public async Task<string> ExecuteAsync(string path, ApiParam param)
        {
            // The caller's ApiParam is changed in place by setting the callback key; reusing it
            // for a second call overwrites the same key.
            param = param ?? new ApiParam();
            param.QueryParams = param.QueryParams ?? new System.Collections.Generic.Dictionary<string, string>();
            param.QueryParams[_callbackQueryName] = _functionName;

            // Any status other than OK gives null instead of an exception, so callers must handle
            // a null string.
            var response = await (this.Client?.ExecuteAsync(path, System.Net.Http.HttpMethod.Get, param)).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (var content = response.Content)
                {
                    var text = await content.ReadAsStringAsync().ConfigureAwait(false);
                    // This removes every leading "__jsonp_callback__(" and every trailing ')',
                    // e.g. "__jsonp_callback__({...})" becomes "{...}". A trailing semicolon or
                    // whitespace would stop the ')' from being trimmed.
                    return TrimStart(text, _functionName + "(").TrimEnd(')');
                }
            }
            response.Dispose();
            return null;
        }

        /// <summary>
        /// 指定したパスとパラメータを使用して処理を同期で実行する。
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="param">パラメータ</param>
        /// <returns>含まれるコンテンツ文字列</returns>
        public string Execute(string path, ApiParam param)
        {
            // Blocks on the task; ExecuteAsync uses ConfigureAwait(false), so its continuations do
            // not need the calling thread.
            return ExecuteAsync(path, param).Result;
        }

        /// <summary>
        /// Repeats until the prefix no longer matches, so a doubled prefix is removed as well.
        /// </summary>
        private static string TrimStart(string target, string trimString)
        {
            string result = target;
            while (result.StartsWith(trimString))
            {
                result = result.Substring(trimString.Length);
            }
            return result;
        }
        private static string TrimEnd(string target, string trimString)
        {
            string result = target;
            while (result.EndsWith(trimString))
            {
                result = result.Substring(0, result.Length - trimString.Length);
            }
            return result;
        }

        ~JsonpClient()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            // Guarded so that Dispose and the finalizer release the client at most once.
            if (disposed) return;
            
            this.Client?.Dispose();

            disposed = true;
        }
    }
}
