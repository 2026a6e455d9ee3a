// Stand-in for the vendor's content server (the address in Settings.Default.ContentServerUri),
// which cannot be reached from here. It answers, on 127.0.0.1 only, the requests that
// MediaAssistant/src/Services/ContentServerAccessor sends and serves the media files its
// records point to:
//   .../media?printer=P1,P2&callback=F       query keys (vendors, media types, media groups)
//   .../search?printer=..&country=..&region=..&locale=..&category=..&sub_category=..
//             &media_mfr=..&media_type=..&media_group=..&emx_id=..&limit=..&offset=..&callback=F
//                                             records that match every non-empty filter, one page
//   /files/<name>                             a media file (plain download)
// Replies are JSONP, F(<json>), with no trailing newline, or bare JSON without a callback.
// Records come from a data file (ContentServerData/records.json beside the assembly, source
// stubs/ContentServer/data/records.json); its format is described in that file's "_about".
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace MediaAssistant.Stubs.ContentServer
{
    /// <summary>
    /// The content server stand-in. Start(port) listens on http://127.0.0.1:port/; Stop() ends it.
    /// </summary>
    public class ContentServer : IDisposable
    {
        public const int DefaultPort = 8765;

        private HttpListener _listener;
        private Thread _thread;
        private JToken _keys;
        private List<Record> _records;

        /// <summary>The data file read by Start.</summary>
        public string DataFile { get; }

        /// <summary>Folder of files served as they are under /files/ (data/files beside the data file).</summary>
        public string FilesFolder => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataFile)), "files");

        public int Port { get; private set; }

        /// <summary>http://127.0.0.1:port/ (ends with '/', as the accessor needs).</summary>
        public string BaseUri => $"http://127.0.0.1:{Port}/";

        /// <summary>Request lines are written here when set.</summary>
        public TextWriter Log { get; set; }

        /// <summary>The records the server holds (after expanding "count" rules).</summary>
        public IReadOnlyList<Record> Records => _records;

        public static string DefaultDataFile
        {
            get
            {
                var dir = Path.GetDirectoryName(typeof(ContentServer).Assembly.Location);
                var path = Path.Combine(dir, "ContentServerData", "records.json");
                return File.Exists(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ContentServerData", "records.json");
            }
        }

        public ContentServer(string dataFile = null)
        {
            DataFile = string.IsNullOrEmpty(dataFile) ? DefaultDataFile : dataFile;
        }

        public void Start(int port = DefaultPort)
        {
            Load();
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUri);
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "ContentServer" };
            _thread.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener == null)
                return;
            listener.Stop();
            listener.Close();
            _thread?.Join(2000);
        }

        public void Dispose() => Stop();

        private void Load()
        {
            var data = JObject.Parse(File.ReadAllText(DataFile, Encoding.UTF8));
            _keys = data["keys"];
            _records = new List<Record>();
            var templates = data["records"].ToObject<List<RecordTemplate>>(JsonSerializer.Create(new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc }));
            foreach (var t in templates)
            {
                for (int i = 0; i < Math.Max(1, t.Count); i++)
                    _records.Add(t.Expand(_records.Count + 1, i));
            }
        }

        private void Loop()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                Log?.WriteLine($"{request.HttpMethod} {request.RawUrl}");
                var rawUrl = request.RawUrl ?? "/";
                var q = rawUrl.IndexOf('?');
                var path = Uri.UnescapeDataString(q < 0 ? rawUrl : rawUrl.Substring(0, q));
                var query = ParseQuery(q < 0 ? "" : rawUrl.Substring(q + 1));
                var segments = path.Trim('/').Split('/');
                var last = segments.Last();
                var authority = "http://" + (request.Headers["Host"] ?? $"127.0.0.1:{Port}");

                if (segments.Length >= 2 && segments[segments.Length - 2] == "files")
                {
                    var bytes = GetFile(last);
                    if (bytes == null)
                        Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                    else
                        Send(response, 200, "application/octet-stream", bytes);
                    return;
                }

                string json;
                if (last == "media")
                    json = _keys.ToString(Formatting.None);
                else if (last == "search")
                    json = Search(query, authority).ToString(Formatting.None);
                else
                {
                    Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                    return;
                }

                query.TryGetValue("callback", out var callback);
                var body = string.IsNullOrEmpty(callback) ? json : callback + "(" + json + ")";
                Send(response, 200, "application/javascript; charset=utf-8", Encoding.UTF8.GetBytes(body));
            }
            catch (Exception ex)
            {
                Log?.WriteLine(ex);
                try
                {
                    Send(response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }

        /// <summary>
        /// The accessor does not escape its query, so values are taken as sent (commas, '+', spaces
        /// as %20); a key without '=' has an empty value and a repeated key keeps its last value.
        /// </summary>
        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var item in query.Split('&'))
            {
                if (item.Length == 0)
                    continue;
                var eq = item.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? item : item.Substring(0, eq));
                result[key] = eq < 0 ? "" : Uri.UnescapeDataString(item.Substring(eq + 1));
            }
            return result;
        }

        private JObject Search(Dictionary<string, string> query, string authority)
        {
            string Get(string key) => query.TryGetValue(key, out var v) ? v : "";

            var matches = _records.Where(r =>
                MatchText(r.Printer, Get("printer")) &&
                MatchText(r.Country, Get("country")) &&
                MatchText(r.Region, Get("region")) &&
                MatchText(r.Locale, Get("locale")) &&
                MatchNumber(r.Category, Get("category")) &&
                MatchNumber(r.SubCategory, Get("sub_category")) &&
                MatchNumber(r.MediaMfr, Get("media_mfr")) &&
                MatchNumber(r.MediaType, Get("media_type")) &&
                MatchNumber(r.MediaGroup, Get("media_group")) &&
                MatchNumber(r.EmxId, Get("emx_id"))).ToList();

            int limit = int.TryParse(Get("limit"), out var l) && l >= 0 ? l : 20;
            int offset = int.TryParse(Get("offset"), out var o) && o >= 0 ? o : 0;
            var page = matches.Skip(offset).Take(limit).ToList();

            return new JObject
            {
                ["total"] = matches.Count,
                ["offset"] = offset,
                ["count"] = page.Count,
                ["records"] = new JArray(page.Select(r => r.ToJson(authority))),
            };
        }

        /// <summary>
        /// An empty filter matches everything; a record value that is empty or "*" matches any
        /// filter; otherwise the two comma lists must share an item (case-insensitive).
        /// </summary>
        private static bool MatchText(string recordValue, string filter)
        {
            if (string.IsNullOrEmpty(filter) || string.IsNullOrEmpty(recordValue) || recordValue == "*")
                return true;
            var wanted = filter.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0);
            var held = recordValue.Split(',').Select(s => s.Trim());
            return wanted.Any(w => held.Contains(w, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>An empty filter matches everything; otherwise the record value must equal it.</summary>
        private static bool MatchNumber(long? recordValue, string filter)
        {
            if (string.IsNullOrEmpty(filter))
                return true;
            return long.TryParse(filter, NumberStyles.Integer, CultureInfo.InvariantCulture, out var wanted) && recordValue == wanted;
        }

        /// <summary>
        /// A file under data/files is served as it is; otherwise a record's ext_filename gets the
        /// media file built for that record.
        /// </summary>
        private byte[] GetFile(string name)
        {
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name == "." || name == "..")
                return null;
            var path = Path.Combine(FilesFolder, name);
            if (File.Exists(path))
                return File.ReadAllBytes(path);
            var record = _records.FirstOrDefault(r => string.Equals(r.ExtFileName, name, StringComparison.OrdinalIgnoreCase));
            if (record == null)
                return null;
            var vendor = _keys["MediaVendors"]?.FirstOrDefault(k => (int?)k["ID"] == record.MediaMfr)?["Name"];
            return MediaFile.Build(record, (string)vendor);
        }

        /// <summary>
        /// One rule of the data file; "count": N makes N records, and "{n}" in the texts and file
        /// name becomes 1..N, while emx_id grows by one per record.
        /// </summary>
        private class RecordTemplate
        {
            [JsonProperty("count")] public int Count { get; set; } = 1;
            [JsonProperty("printer")] public string Printer { get; set; }
            [JsonProperty("country")] public string Country { get; set; } = "";
            [JsonProperty("region")] public string Region { get; set; } = "";
            [JsonProperty("locale")] public string Locale { get; set; } = "";
            [JsonProperty("category")] public int Category { get; set; }
            [JsonProperty("sub_category")] public int SubCategory { get; set; }
            [JsonProperty("media_mfr")] public int? MediaMfr { get; set; }
            [JsonProperty("media_type")] public int? MediaType { get; set; }
            [JsonProperty("media_group")] public int MediaGroup { get; set; }
            [JsonProperty("emx_id")] public uint EmxId { get; set; }
            [JsonProperty("emx_updated")] public DateTime EmxUpdated { get; set; }
            [JsonProperty("title")] public string Title { get; set; }
            [JsonProperty("information")] public string Information { get; set; }
            [JsonProperty("ext_filename")] public string ExtFileName { get; set; }
            [JsonProperty("url")] public string Url { get; set; }
            [JsonProperty("series")] public string Series { get; set; } = "";
            [JsonProperty("family")] public int Family { get; set; }
            [JsonProperty("emx_type")] public int EmxType { get; set; } = 4;
            [JsonProperty("version")] public int? Version { get; set; }
            [JsonProperty("revision")] public int Revision { get; set; }

            public Record Expand(int id, int index)
            {
                string N(string s) => s?.Replace("{n}", (index + 1).ToString(CultureInfo.InvariantCulture));
                return new Record
                {
                    Id = id,
                    Printer = Printer,
                    Country = Country,
                    Region = Region,
                    Locale = Locale,
                    Category = Category,
                    SubCategory = SubCategory,
                    MediaMfr = MediaMfr,
                    MediaType = MediaType,
                    MediaGroup = MediaGroup,
                    EmxId = EmxId + (uint)index,
                    EmxUpdated = EmxUpdated,
                    Title = N(Title),
                    Information = N(Information),
                    ExtFileName = N(ExtFileName),
                    Url = N(Url),
                    Series = Series,
                    Family = Family,
                    EmxType = EmxType,
                    Version = Version,
                    Revision = Revision,
                };
            }
        }

        /// <summary>One record as the server holds it.</summary>
        public class Record
        {
            public int Id { get; set; }
            public string Printer { get; set; }
            public string Country { get; set; }
            public string Region { get; set; }
            public string Locale { get; set; }
            public int Category { get; set; }
            public int SubCategory { get; set; }
            public int? MediaMfr { get; set; }
            public int? MediaType { get; set; }
            public int MediaGroup { get; set; }
            public uint EmxId { get; set; }
            public DateTime EmxUpdated { get; set; }
            public string Title { get; set; }
            public string Information { get; set; }
            public string ExtFileName { get; set; }
            /// <summary>Path on this server ("files/x.html") or absolute URL; empty means files/ext_filename.</summary>
            public string Url { get; set; }
            /// <summary>EMX series written into the media file (the name the printer stand-in keeps).</summary>
            public string Series { get; set; }
            /// <summary>Create type (model family) of the media file, e.g. 1 for the scp9xx printers.</summary>
            public int Family { get; set; }
            /// <summary>EMX type of the media file; 4 (media vendor) by default.</summary>
            public int EmxType { get; set; }
            public int? Version { get; set; }
            public int Revision { get; set; }

            /// <summary>The record in the shape of the accessor's JsonQueryResult.</summary>
            public JObject ToJson(string authority)
            {
                string Date(DateTime d) => d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
                var infos = new JArray(new JObject { ["info_type"] = 3, ["detail"] = Title });
                if (!string.IsNullOrEmpty(Information))
                    infos.Add(new JObject { ["info_type"] = 1, ["detail"] = Information });
                string url;
                if (string.IsNullOrEmpty(Url))
                    url = authority + "/files/" + Uri.EscapeDataString(ExtFileName ?? "");
                else if (Uri.IsWellFormedUriString(Url, UriKind.Absolute))
                    url = Url;
                else
                    url = authority + "/" + Url.TrimStart('/');
                return new JObject
                {
                    ["id"] = Id,
                    ["country"] = Country,
                    ["locale"] = Locale,
                    ["region"] = Region,
                    ["printer"] = Printer,
                    ["title"] = Title,
                    ["category"] = Category,
                    ["sub_category"] = SubCategory,
                    ["media_mfr"] = MediaMfr,
                    ["media_type"] = MediaType,
                    ["media_group"] = MediaGroup,
                    ["emx_id"] = EmxId,
                    ["emx_updated"] = Date(EmxUpdated),
                    ["emx_infos"] = infos,
                    ["os"] = null,
                    ["url"] = url,
                    ["ext_filename"] = ExtFileName ?? "",
                    ["created"] = Date(EmxUpdated),
                    ["updated"] = Date(EmxUpdated),
                    ["version"] = Version,
                    ["revision"] = Revision,
                };
            }
        }
    }
}
