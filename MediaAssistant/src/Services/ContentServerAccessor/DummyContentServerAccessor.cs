/*
 * Stands in for the content server with fixed in-memory data. The constructor builds 50 records
 * once, and each API method waits one second before answering. The query keys are three fixed
 * types, three vendors and three groups. Both search methods ignore every filter, page through the
 * same list with offset and limit, and report the full count as Total.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Services.ContentServerAccessor
{
    public class DummyContentServerAccessor : IContentServerAccessor
    {
        public DummyContentServerAccessor()
        {
            // IDs run from 0 to 49 and titles from hoge0 to hoge49; every other field holds the
            // same constant in each record.
            var list = new List<QueryResult>();
            for (int i = 0; i < 50; ++i)
            {
                var queryResult = new QueryResult()
                {
                    ID = i,
                    Title = $"hoge{i}",
                    SubCategory = 0,
                    MediaMfr = 1,
                    MediaType = 1,
                    MediaGroup = 1,
                    EmxId = 910050001,
                    EmxUpdated = new DateTime(2018, 7, 3, 11, 58, 14, 0, DateTimeKind.Utc),
                    Url = "https://stg.mediaserver.example/lfp/cms/contents?&key=&file=",
                    Created = new DateTime(2018, 7, 3, 11, 58, 14, 0, DateTimeKind.Utc),
                    Updated = new DateTime(2018, 7, 3, 11, 58, 14, 0, DateTimeKind.Utc),
                    Version = 1
                };
                list.Add(queryResult);
            }
            // Built once per instance, so repeated calls page over the same records.
            _mediaList = list;
        }
        /// <summary>
        /// クエリ用のキーを取得する
        /// </summary>
        /// <param name="printers">プリンタ名</param>
        /// <returns>クエリキー</returns>
        public async Task<QueryKeys> GetQueryKeyAPI(IEnumerable<string> printers)
        {
            // The delay is the only awaited work; printers is ignored.
            await Task.Delay(1000);

            return new QueryKeys
            {
                MediaTypes = new List<QueryKeyEntity>()
                {
                    new QueryKeyEntity() {ID = 0, Name = "type1"},
                    new QueryKeyEntity() {ID = 1, Name = "type2"},
                    new QueryKeyEntity() {ID = 2, Name = "type3"},
                },
                MediaVendors = new List<QueryKeyEntity>()
                {
                    new QueryKeyEntity() {ID = 0, Name = "vendor1"},
                    new QueryKeyEntity() {ID = 1, Name = "vendor2"},
                    new QueryKeyEntity() {ID = 2, Name = "vendor3"},
                },
                MediaGroup = new List<QueryKeyEntity>()
                {
                    new QueryKeyEntity() {ID = 0, Name = "group1"},
                    new QueryKeyEntity() {ID = 1, Name = "group2"},
                    new QueryKeyEntity() {ID = 2, Name = "group3"},
                }
            };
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
            // Country, region, vendor, type, group, EMX ID and printers are not applied, so every
            // query sees all 50 records.
            await Task.Delay(1000);

            return new QueryResults
            {
                Records = _mediaList.Skip(offset ?? 0).Take(limit ?? 20).ToList(),
                Total = _mediaList.Count()
            };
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
            await Task.Delay(1000);

            return new QueryResults
            {
                Records = _mediaList.Skip(offset ?? 0).Take(limit ?? 20).ToList(),
                Total = _mediaList.Count()
            };
        }

        /// <summary>
        /// Filled only by the constructor and not changed afterwards.
        /// </summary>
        private IEnumerable<QueryResult> _mediaList;
    }
}
