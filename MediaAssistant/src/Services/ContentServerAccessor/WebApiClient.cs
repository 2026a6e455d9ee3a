/*
 * Wraps an HttpClient bound to a base URI and sends GET, PUT, POST and DELETE requests through it.
 * ExecuteAsync checks connectivity, fills path placeholders, appends query parameters and
 * dispatches by method name; Execute blocks on it. Dispose releases the HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;

namespace MediaAssistant.Services.ContentServerAccessor
{
    public class WebApiClient : IDisposable
    {
        private bool disposed = false;

        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

        public Uri BaseUri { get; private set; }
        public HttpClient Client { get; private set; }

        public WebApiClient(string baseUri)
            : this(new Uri(baseUri))
        {
        }

        public WebApiClient(Uri baseUri)
        {
            this.BaseUri = baseUri;
            this.Client = new HttpClient();
        }

        /// <summary>
        /// Adds to DefaultRequestHeaders, so the header is sent with every later request from this
        /// client.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            this.Client.DefaultRequestHeaders.Add(name, value);
        }

        public async Task<HttpResponseMessage> ExecuteAsync(string path, HttpMethod methodType, ApiParam param)
        {
            HttpResponseMessage result = null;

            try
            {
                if (!this.IsNetworkAvailable())
                {
                    throw new HttpRequestException("Network is not available.");
                }

                // Each ":key" in path is replaced by its value; for example "items/:id" with id=5
                // becomes "items/5". A null param or null UriParams skips this step.
                param?.UriParams?.ToList()?.ForEach(o => path = path.Replace($":{o.Key}", o.Value));
                // The path is resolved relative to BaseUri, so a base without a trailing slash
                // loses its last segment.
                var builder = new UriBuilder(new Uri(this.BaseUri, path));
                // Pairs become key=value joined by "&"; with no query parameters, the query is
                // empty.
                builder.Query = string.Join("&", param?.QueryParams?.Select(o => $"{o.Key}={o.Value}") ?? new List<string>());
                string requestUri = builder.ToString();

                switch (methodType.Method)
                {
                    case "GET":
                        result = await this.Client.GetAsync(requestUri).ConfigureAwait(false);
                        break;

                    case "PUT":
                        // PUT and POST read param.BodyParams, so they need a non-null param.
                        result = await this.Client.PutAsync(requestUri, param.BodyParams).ConfigureAwait(false);
                        break;

                    case "POST":
                        result = await this.Client.PostAsync(requestUri, param.BodyParams).ConfigureAwait(false);
                        break;

                    case "DELETE":
                        result = await this.Client.DeleteAsync(requestUri).ConfigureAwait(false);
                        break;

                    default:
                        throw new ArgumentException($"Not Supported Http Method: {methodType.Method}");
                }
            }
            catch (Exception e)
            {
                // Every failure, including the offline check and an unsupported method, is traced
                // and rethrown unchanged.
                Trace.WriteLine(e);
                throw;
            }

            return result;
        }

        public HttpResponseMessage Execute(string path, HttpMethod methodType, ApiParam param)
        {
            // Blocks on the task. ConfigureAwait(false) above keeps continuations off the caller's
            // synchronization context, which avoids a deadlock when this is called from a UI
            // thread. Errors arrive wrapped in AggregateException.
            return this.ExecuteAsync(path, methodType, param).Result;
        }

        private bool IsNetworkAvailable()
        {
            return InternetGetConnectedState(out var description, 0);
        }

        #region IDisposable Support

        ~WebApiClient()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Guard makes repeated Dispose calls do nothing.
            if (this.disposed)
            {
                return;
            }

            this.Client?.Dispose();
            this.disposed = true;
        }
        #endregion
    }
}
