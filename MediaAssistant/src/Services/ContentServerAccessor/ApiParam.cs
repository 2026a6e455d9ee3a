/*
 * Bundles the body, URI-placeholder and query values of one content-server request. Callers fill
 * the dictionaries, and AddFile builds a multipart body; a client such as JsonpClient then reads
 * the object to send the request.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MediaAssistant.Services.ContentServerAccessor
{
    public class ApiParam
    {
        /// <summary>
        /// ボディのパラメータ
        /// </summary>
        public HttpContent BodyParams { get; set; } = null;

        /// <summary>
        /// URIのパラメータ
        /// </summary>
        public IDictionary<string, string> UriParams { get; set; }

        /// <summary>
        /// クエリのパラメータ
        /// </summary>
        public IDictionary<string, string> QueryParams { get; set; }

        public bool AddFile(string name, string path)
        {
            // The first file call creates the multipart body, so later calls append their parts to
            // that same body.
            if (this.BodyParams == null)
            {
                this.BodyParams = new MultipartFormDataContent();
            }

            var multipartBody = this.BodyParams as MultipartFormDataContent;
            // If BodyParams was already set to some other HttpContent, no file is added and false
            // is returned.
            if (multipartBody != null)
            {
                var fileStream = System.IO.File.OpenRead(path);
                var content = new StreamContent(fileStream);
                var fileName = Path.GetFileName(fileStream.Name);

                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = $"\"{name}\"",
                    FileName = $"\"{fileName}\""
                };

                multipartBody.Add(content);
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
