/*
 * Searches the content server for media for the given printers and labels each hit with its state
 * on one printer. InitializeAsync must succeed before searching: it loads the query keys that map
 * vendor and media type IDs to names. Search gets one page and builds SearchRecords; it stores
 * them in Results and the server's total in TotalPages. SearchAll pages through in steps of 100
 * and gathers the pages. Results are only readable through the instance properties after each
 * awaited call, and each call overwrites them.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.MediaSearch
{
    public class MediaSearchUseCase
    {
        private IContentServerAccessor _contentServerAccessor;

        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Lookup tables for vendor and media type names.
        /// </summary>
        public QueryKeys Keys { get; private set; }
        public int TotalPages { get; private set; }
        public IEnumerable<SearchRecord> Results { get; private set; }

        public MediaSearchUseCase(IContentServerAccessor contentServerAccessor)
        {
            _contentServerAccessor = contentServerAccessor;
        }

        public async Task<MediaSearchErrors> InitializeAsync(IEnumerable<string> printers)
        {
            MediaSearchErrors ret = MediaSearchErrors.NoError;
            try
            {
                Keys = await _contentServerAccessor.GetQueryKeyAPI(printers);
                IsInitialized = true;
            }
            catch (Exception ex) when (ex is System.Net.Http.HttpRequestException || ex is TaskCanceledException)
            {
                ret = MediaSearchErrors.NetworkError;
                // Keys is only assigned on success, so an earlier value survives, but searches are
                // refused while IsInitialized is false.
                IsInitialized = false;
            }

            return ret;
        }

        public async Task<MediaSearchErrors> SearchAll(IEmxPrinter printer, RegionTypes regionType, int? venderID, int? mediaTypeID, int? mediaGroupID, IEnumerable<string> printers)
        {
            // Each request asks for at most 100 records.
            int limit = 100;
            int offset = 0;
            MediaSearchErrors ret = await Search(printer, regionType, venderID, mediaTypeID, mediaGroupID, printers, limit, offset);
            if (ret != MediaSearchErrors.NoError)
                return ret;

            // Example: with a total of exactly 100 nothing more is fetched; with 101, one more
            // page is fetched at offset 100.
            if (TotalPages > limit) {
                // The first page is copied because the next Search call replaces Results.
                List<SearchRecord> allResults = new List<SearchRecord>(Results);
                while (TotalPages > offset + limit) {
                    offset += limit;
                    ret = await Search(printer, regionType, venderID, mediaTypeID, mediaGroupID, printers, limit, offset);
                    // On an error here the joined pages are dropped, and Results holds what the
                    // failing Search left, which is normally empty.
                    if (ret != MediaSearchErrors.NoError)
                        return ret;

                    allResults.AddRange(Results);
                }

                Results = allResults.AsEnumerable();
            }

            return ret;
        }

        public async Task<MediaSearchErrors> Search(IEmxPrinter printer, RegionTypes regionType, int? venderID, int? mediaTypeID, int? mediaGroupID, IEnumerable<string> printers, int? limit, int? offset)
        {
            if (!IsInitialized)
            {
                Results = new List<SearchRecord>();
                return MediaSearchErrors.NetworkError;
            }

            MediaSearchErrors ret = MediaSearchErrors.NoError;
            try
            {
                // Cleared up front so every early return leaves empty results and a zero total.
                TotalPages = 0;
                Results = new List<SearchRecord>();
                string fallbackRegion = Settings.Region;
                string langName = Settings.LangName;
                // For a local search the configured region is sent as both local and fallback
                // region; otherwise only the fallback region is sent.
                string localRegion = (regionType == RegionTypes.Local) ? fallbackRegion : null;
                var result = await _contentServerAccessor.GetMediaListAPI(localRegion, fallbackRegion, langName, venderID, mediaTypeID, mediaGroupID, null, printers, limit, offset);
                var records = new List<SearchRecord>();
                foreach (var item in result.Records)
                {
                    // CreateRecordができなかったら中断
                    var record = await CreateRecord(printer, item);
                    // One failed record aborts the page with PrinterConnectionError, and the
                    // records built before it are dropped.
                    if (record == null)
                        return MediaSearchErrors.PrinterConnectionError;
                    records.Add(record);
                }

                // Set only after all records are built, so the total and the results always come
                // from the same successful response.
                TotalPages = result.Total;
                Results = records.AsEnumerable();
            }
            catch (Exception ex) when (ex is System.Net.Http.HttpRequestException || ex is TaskCanceledException)
            {
                ret = MediaSearchErrors.NetworkError;
            }

            return ret;
        }

        private async Task<SearchRecord> CreateRecord(IEmxPrinter printer, QueryResult item)
        {
            // Any exception, including one from CheckState or from a null MediaGroup, makes this
            // return null.
            try {
                SearchRecordStatusType recordStatus = await CheckState(printer, item);
                // Unknown vendor or media type IDs give null names instead of an error.
                var record = new SearchRecord(
                    Keys.MediaVendors.FirstOrDefault(p => p.ID == item.MediaMfr)?.Name,
                    item.Title,
                    Keys.MediaTypes.FirstOrDefault(p => p.ID == item.MediaType)?.Name,
                    item.MediaGroup.Value,
                    item.EmxInfoDetail,
                    recordStatus,
                    item.EmxUpdated,
                    item.Url,
                    item.FileName,
                    printer.GetType().Name
                );
                return record;
            }
            catch (Exception) {
                return null;
            }
        }

        private async Task<SearchRecordStatusType> CheckState(IEmxPrinter printer, QueryResult item)
        {
            // EmxId is cast to uint for both printer lookups.
            Result<EmxPrinterError, MechaParamInfoBase> mechaParam = await printer.GetMechaParamInfoOnPrinterAsync((uint)item.EmxId);
            // プリンタから取得しようとしてもメディアがまだ登録されてないだけならチェックを続ける
            if (mechaParam.Error != EmxPrinterError.NoError && mechaParam.Error != EmxPrinterError.NotFound)
            {
                // プリンタから取得しようとして失敗してしまったら中断
                throw new InvalidOperationException();
            }

            // With no EmxInfo on the printer side, the result is NotAcquired before any time
            // stamps are compared.
            EmxInfo emxInfo = printer.GetEmxInfo((uint)item.EmxId);
            if (emxInfo == null)
            {
                return SearchRecordStatusType.NotAcquired;
            }
            else if (mechaParam.Value == null)
            {
                // Time stamps are compared in UTC. An older local copy gives UpdateAvailable;
                // otherwise the result is NotRegistered, since the printer has no parameters for
                // it.
                return emxInfo.TimeStamp.ToUniversalTime() < item.EmxUpdated.ToUniversalTime() ? SearchRecordStatusType.UpdateAvailable : SearchRecordStatusType.NotRegistered;
            }
            else
            {
                // With parameters on the printer, an up-to-date copy is Registered, and an older
                // one is still UpdateAvailable.
                return emxInfo.TimeStamp.ToUniversalTime() < item.EmxUpdated.ToUniversalTime() ? SearchRecordStatusType.UpdateAvailable : SearchRecordStatusType.Registered;
            }
        }
    }
}
