/*
 * Models the content server's search JSON so Newtonsoft.Json can fill it by the snake_case names
 * in the JsonProperty attributes, then converts it to the core QueryResults and QueryResult
 * entities. JsonQueryResults holds the paging header and the record list, and ToQueryResults maps
 * each record through JsonQueryResult.ToQueryResult. During that mapping, the title and the EMX
 * detail text are not read from direct fields. They are picked out of each record's emx_infos list
 * by info type.
 */
using MediaAssistant.Core.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MediaAssistant.Services.ContentServerAccessor
{
    /// <summary>
    /// One entry of a record's emx_infos list. info_type tells what the detail text holds, and
    /// ToQueryResult reads types 3 and 1.
    /// </summary>
    public class EmxInfo
    {
        [JsonProperty(PropertyName = "info_type")]
        public int InfoType { get; set; }
        [JsonProperty(PropertyName = "detail")]
        public string Detail { get; set; }
    }

    public class JsonQueryResult
    {
        [JsonProperty(PropertyName = "id")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }
        [JsonProperty(PropertyName = "locale")]
        public string Locale { get; set; }
        [JsonProperty(PropertyName = "region")]
        public string Region { get; set; }
        [JsonProperty(PropertyName = "printer")]
        public string Printer { get; set; }
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "category")]
        public int Category { get; set; }
        [JsonProperty(PropertyName = "sub_category")]
        public int SubCategory { get; set; }
        /// <summary>
        /// Nullable, so a JSON null or an absent field leaves null instead of 0.
        /// </summary>
        [JsonProperty(PropertyName = "media_mfr")]
        public int? MediaMfr { get; set; }
        [JsonProperty(PropertyName = "media_type")]
        public int? MediaType { get; set; }
        [JsonProperty(PropertyName = "media_group")]
        public int? MediaGroup { get; set; }
        [JsonProperty(PropertyName = "emx_updated")]
        public DateTime EmxUpdated { get; set; }
        [JsonProperty(PropertyName = "emx_id")]
        public uint? EmxId { get; set; }
        [JsonProperty(PropertyName = "emx_infos")]
        public List<EmxInfo> EmxInfos { get; set; }
        [JsonProperty(PropertyName = "os")]
        public int? OS { get; set; }
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
        [JsonProperty(PropertyName = "ext_filename")]
        public string ExtFileName { get; set; }
        [JsonProperty(PropertyName = "created")]
        public DateTime Created { get; set; }
        [JsonProperty(PropertyName = "updated")]
        public DateTime Updated { get; set; }
        [JsonProperty(PropertyName = "version")]
        public int? Version { get; set; }
        [JsonProperty(PropertyName = "revision")]
        public int Revision { get; set; }

        /// <summary>
        /// QueryResult を取得する。
        /// </summary>
        /// <returns>取得したQueryResult</returns>
        public QueryResult ToQueryResult()
        {
            var section = this.EmxInfos;
            // The title comes from the first info of type 3 and is null when there is none. For
            // example, infos [(1,"a"),(3,"b"),(3,"c")] give title "b" and detail "a".
            var infoType3 = section.Where(o => o.InfoType == 3);
            var title = infoType3.Select(o => o.Detail).FirstOrDefault();

            // The first type-1 detail becomes EmxInfoDetail, again null if absent.
            var infoType1 = section.Where(o => o.InfoType == 1);
            var emxInfoDetail = infoType1.Select(o => o.Detail).FirstOrDefault();
            // The JSON title is not copied: Title takes the type-3 EMX text instead, and FileName
            // takes ExtFileName.
            return new QueryResult()
            {
                ID = this.ID,
                Country = this.Country,
                Locale = this.Locale,
                Region = this.Region,
                Printer = this.Printer,
                Title = title,
                Category = this.Category,
                SubCategory = this.SubCategory,
                MediaMfr = this.MediaMfr,
                MediaType = this.MediaType,
                MediaGroup = this.MediaGroup,
                EmxUpdated = this.EmxUpdated,
                EmxId = this.EmxId,
                EmxInfoDetail = emxInfoDetail,
                OS = this.OS,
                Url = this.Url,
                FileName = this.ExtFileName,
                Created = this.Created,
                Updated = this.Updated,
                Version = this.Version,
                Revision = this.Revision
            };
        }
    }

    /// <summary>
    /// 取得したJsonのビューモデル
    /// </summary>
    public class JsonQueryResults
    {
        [JsonProperty(PropertyName = "total")]
        public int Total { get; set; }
        [JsonProperty(PropertyName = "offset")]
        public int Offset { get; set; }
        [JsonProperty(PropertyName = "count")]
        public int Count { get; set; }
        [JsonProperty(PropertyName = "records")]
        public List<JsonQueryResult> Records { get; set; }

        /// <summary>
        /// QueryResults を取得する。
        /// </summary>
        /// <returns>取得したQueryResults</returns>
        public QueryResults ToQueryResults()
        {
            // Total, Offset and Count are copied as sent. Records is rebuilt in server order, one
            // entry per JSON record.
            return new QueryResults()
            {
                Total = this.Total,
                Offset = this.Offset,
                Count = this.Count,
                Records = Records.Select(o => o.ToQueryResult()).ToList()
            };
        }
    }
}
