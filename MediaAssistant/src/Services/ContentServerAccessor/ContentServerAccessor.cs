/*
 * Queries the content server through its JSONP API. Each query method fills an ApiParam with query
 * values, opens a short-lived JsonpClient on BaseUri, calls the "media" or "search" path and turns
 * the returned JSON into QueryKeys or QueryResults. BaseUri is fixed at construction, falling back
 * to the built-in server address when none is given, and it is the only state the calls share. The
 * two search methods differ only in the printer value and the category filters they send. Both
 * default to 20 records from offset 0.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace MediaAssistant.Services.ContentServerAccessor
{
    public class ContentServerAccessor : IContentServerAccessor
    {
        private static readonly ILogger logger = LoggerService.GetLogger();

        private static readonly string AppID = "YOUR_APP_ID";
        private static readonly string ServerUri = "https://support.mediaserver.example/lfp/cms/v2/";

        public Uri BaseUri { get; }

        /// <summary>
        /// Content Serverへのアクセスを行う
        /// </summary>
        /// <param name="serverUri">ContentServerのURL</param>
        public ContentServerAccessor(string serverUri)
        {
            // A null or empty argument selects the built-in server address; a malformed address
            // makes the Uri constructor throw here rather than on the first call.
            var uri = string.IsNullOrEmpty(serverUri) ? ServerUri : serverUri;
            BaseUri = new Uri(uri);
        }

        /// <summary>
        /// クエリ用のキーを取得する
        /// </summary>
        /// <param name="printers">プリンタ名</param>
        /// <returns>クエリキー</returns>
        public async Task<QueryKeys> GetQueryKeyAPI(IEnumerable<string> printers)
        {
            logger.Info("GetQueryKey", "WebAPI");

            // The printer names are sent as one comma-joined value, so ["A", "B"] becomes
            // printer=A,B.
            var apiParam = new ApiParam()
            {
                QueryParams = new Dictionary<string, string>() { { "printer", string.Join(",", printers) } }
            };
            // A new JsonpClient is created for each call, and the using block disposes it together
            // with the HTTP client it wraps.
            using (var client = new JsonpClient(BaseUri))
            {
                // JsonpClient adds the callback parameter and strips the JSONP wrapper, so only
                // the JSON body comes back for deserialization.
                var json = await client.ExecuteAsync("media", apiParam);
                return JsonConvert.DeserializeObject<QueryKeys>(json);
            }
        }

        /// <summary>
        /// メディア一覧情報を取得する
        /// </summary>
        /// <param name="country">国</param>
        /// <param name="region">地域</param>
        /// <param name="lang">言語</param>
        /// <param name="venderID">メーカーID</param>
        /// <param name="mediaTypeID">メディアタイプ</param>
        /// <param name="mediaGroupID">メディアグループ</param>
        /// <param name="emxID">EMX ID</param>
        /// <param name="printers">プリンタリスト</param>
        /// <param name="limit">限界値</param>
        /// <param name="offset">オフセット</param>
        /// <returns>メディアのリスト</returns>
        public async Task<QueryResults> GetMediaListAPI(string country, string region, string lang, int? venderID,
                                                        int? mediaTypeID, int? mediaGroupID, uint? emxID,
                                                        IEnumerable<string> printers, int? limit, int? offset)
        {
            logger.Info("GetMediaList", "WebAPI");

            var apiParam = new ApiParam();

            // Every key is added once, because Dictionary.Add throws on a repeated key. A null
            // filter such as venderID becomes an empty string through ToString rather than being
            // left out.
            apiParam.QueryParams = new Dictionary<string, string>();
            apiParam.QueryParams.Add("printer", string.Join(",", printers));
            apiParam.QueryParams.Add("country", country);
            apiParam.QueryParams.Add("region", region);
            apiParam.QueryParams.Add("locale", lang);
            // This search is fixed to the Emx category; GetMediaInfoListAPI queries the
            // Information category instead.
            apiParam.QueryParams.Add("category",((int)CategoryId.Emx).ToString());
            apiParam.QueryParams.Add("media_mfr", venderID.ToString());
            apiParam.QueryParams.Add("media_type", mediaTypeID.ToString());
            apiParam.QueryParams.Add("media_group", mediaGroupID.ToString());
            apiParam.QueryParams.Add("emx_id", emxID.ToString());
            // Paging defaults: no limit means 20 records, and no offset means start at 0. For
            // example, limit 10 with a null offset sends limit=10, offset=0.
            apiParam.QueryParams.Add("limit", (limit ?? 20).ToString());
            apiParam.QueryParams.Add("offset", (offset ?? 0).ToString());
            apiParam.QueryParams.Add("app", AppID);

            // ログ出力
            var strLog = string.Join(", ", apiParam.QueryParams.Select(kvp => string.Format("{0}: {1}", kvp.Key, kvp.Value)));
            // Logged in braces, e.g. {printer: A,B, country: JP, ...}; the triple braces in the
            // interpolated string yield one literal brace on each side.
            logger.Info($"{{{strLog}}}", "WebApi");

            using (var client = new JsonpClient(BaseUri))
            {
                var json = await client.ExecuteAsync("search", apiParam);
                // The server's snake_case fields map to JsonQueryResults. ToQueryResults converts
                // them to the core entity type and pulls each record's title out of its EMX infos.
                var results = JsonConvert.DeserializeObject<JsonQueryResults>(json);
                return results.ToQueryResults();
            }
        }

        /// <summary>
        /// EMX情報のみのメディア一覧情報を取得する
        /// </summary>
        /// <param name="country">国</param>
        /// <param name="region">地域</param>
        /// <param name="lang">言語</param>
        /// <param name="venderID">メーカーID</param>
        /// <param name="mediaTypeID">メディアタイプ</param>
        /// <param name="mediaGroupID">メディアグループ</param>
        /// <param name="emxID">EMX ID</param>
        /// <param name="printer">機種名</param>
        /// <param name="limit">限界値</param>
        /// <param name="offset">オフセット</param>
        /// <returns>メディアのリスト</returns>
        public async Task<QueryResults> GetMediaInfoListAPI(string country, string region, string lang, int? venderID,
                                                        int? mediaTypeID, int? mediaGroupID, uint? emxID,
                                                        string printer, int? limit, int? offset)
        {
            logger.Info("GetMediaInfoList", "WebAPI");

            var apiParam = new ApiParam();
            apiParam.QueryParams = new Dictionary<string, string>();
            // Unlike GetMediaListAPI, this method takes a single printer and passes it as is.
            apiParam.QueryParams.Add("printer", printer);
            apiParam.QueryParams.Add("country", country);
            apiParam.QueryParams.Add("region", region);
            apiParam.QueryParams.Add("locale", lang);
            apiParam.QueryParams.Add("category", ((int)CategoryId.Information).ToString());
            // The sub-category narrows the Information category to the external EMX information
            // records.
            apiParam.QueryParams.Add("sub_category", ((int)SubCategoryId.ExternalEmxInformation).ToString());
            apiParam.QueryParams.Add("media_mfr", venderID.ToString());
            apiParam.QueryParams.Add("media_type", mediaTypeID.ToString());
            apiParam.QueryParams.Add("media_group", mediaGroupID.ToString());
            apiParam.QueryParams.Add("emx_id", emxID.ToString());
            apiParam.QueryParams.Add("limit", (limit ?? 20).ToString());
            apiParam.QueryParams.Add("offset", (offset ?? 0).ToString());
            apiParam.QueryParams.Add("app", AppID);

            // ログ出力
            var strLog = string.Join(", ", apiParam.QueryParams.Select(kvp => string.Format("{0}: {1}", kvp.Key, kvp.Value)));
            logger.Info($"{{{strLog}}}", "WebApi");

            using (var client = new JsonpClient(BaseUri))
            {
                var json = await client.ExecuteAsync("search", apiParam);
                var results = JsonConvert.DeserializeObject<JsonQueryResults>(json);
                return results.ToQueryResults();
            }
        }

        /// <summary>
        /// Sends a request with no body, using the given method, to an absolute URI and hands the
        /// response to the caller, who must dispose it. A method type outside the four cases leaves
        /// the response null.
        /// </summary>
        private async Task<HttpResponseMessage> Send(string uri, HttpMethodType methodType)
        {
            HttpResponseMessage response = null;
            try
            {
                // The HttpClient is disposed once the response has arrived; the response object
                // stays usable.
                using (var client = new HttpClient())
                {
                    switch (methodType)
                    {
                        case HttpMethodType.GET:
                            response = await client.GetAsync(uri);
                            break;
                        case HttpMethodType.PUT:
                            // PUT and POST go out with null content.
                            response = await client.PutAsync(uri, null);
                            break;
                        case HttpMethodType.POST:
                            response = await client.PostAsync(uri, null);
                            break;
                        case HttpMethodType.DELETE:
                            response = await client.DeleteAsync(uri);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is written to the trace output and then rethrown with its original
                // stack.
                Trace.WriteLine(ex);
                throw;
            }

            return response;
        }
    }
}
