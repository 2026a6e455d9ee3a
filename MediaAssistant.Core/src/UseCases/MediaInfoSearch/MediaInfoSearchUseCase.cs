/*
 * Searches the content server for media info and labels each result by comparing it with the
 * printer's state. InitializeAsync must succeed first: it loads the query keys used to turn vendor
 * and media type IDs into names, and sets IsInitialized. Search fetches one page, builds a
 * SearchRecord for each entry, and publishes Results and TotalPages as properties. SearchAll
 * repeats Search in pages of 100 and joins them. Results live in instance properties, so callers
 * read them after awaiting and each call replaces what the last one left.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.MediaInfoSearch
{
    public class MediaInfoSearchUseCase
    {
        private IContentServerAccessor _contentServerAccessor;

        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Vendor and media type lookup tables, used by CreateRecord.
        /// </summary>
        public QueryKeys Keys { get; private set; }
        public int TotalPages { get; private set; }
        public IEnumerable<SearchRecord> Results { get; private set; }

        public MediaInfoSearchUseCase(IContentServerAccessor contentServerAccessor)
        {
            _contentServerAccessor = contentServerAccessor;
        }

        public async Task<MediaInfoSearchErrors> InitializeAsync(IEnumerable<string> printers)
        {
            MediaInfoSearchErrors ret = MediaInfoSearchErrors.NoError;
            try
            {
                Keys = await _contentServerAccessor.GetQueryKeyAPI(printers);
                IsInitialized = true;
            }
            catch (Exception ex) when (ex is System.Net.Http.HttpRequestException || ex is TaskCanceledException)
            {
                // On failure Keys keeps any earlier value, but IsInitialized false makes every
                // later Search fail.
                ret = MediaInfoSearchErrors.NetworkError;
                IsInitialized = false;
            }

            return ret;
        }

        public async Task<MediaInfoSearchErrors> SearchAll(IEmxPrinter printer, RegionTypes regionType, int? venderID, int? mediaTypeID, int? mediaGroupID, string printerID)
        {
            // Page size of 100 records.
            int limit = 100;
            int offset = 0;
            MediaInfoSearchErrors ret = await Search(printer, regionType, venderID, mediaTypeID, mediaGroupID, printerID, limit, offset);
            if (ret != MediaInfoSearchErrors.NoError)
                return ret;

            // TotalPages holds the server's total record count. Example: with 250, further pages
            // are fetched at offsets 100 and 200, and the loop stops once 250 is no longer greater
            // than 300.
            if (TotalPages > limit) {
                // Search replaces Results on each call, so the first page is copied before the
                // next fetch.
                List<SearchRecord> allResults = new List<SearchRecord>(Results);
                while (TotalPages > offset + limit) {
                    offset += limit;
                    ret = await Search(printer, regionType, venderID, mediaTypeID, mediaGroupID, printerID, limit, offset);
                    // Returning here leaves Results as the failed Search left it, and the pages
                    // gathered so far are dropped.
                    if (ret != MediaInfoSearchErrors.NoError)
                        return ret;

                    allResults.AddRange(Results);
                }

                Results = allResults.AsEnumerable();
            }

            return ret;
        }

        public async Task<MediaInfoSearchErrors> Search(IEmxPrinter printer, RegionTypes regionType, int? venderID, int? mediaTypeID, int? mediaGroupID, string printerID, int? limit, int? offset)
        {
            if (!IsInitialized)
            {
                Results = new List<SearchRecord>();
                return MediaInfoSearchErrors.NetworkError;
            }

            MediaInfoSearchErrors ret = MediaInfoSearchErrors.NoError;
            try
            {
                // Reset first so a failed call leaves no stale results or totals.
                TotalPages = 0;
                Results = new List<SearchRecord>();
                string fallbackRegion = Settings.Region;
                string langName = Settings.LangName;
                // Local search sends the configured region as the local region; otherwise only the
                // fallback region is sent.
                string localRegion = (regionType == RegionTypes.Local) ? fallbackRegion : null;
                var result = await _contentServerAccessor.GetMediaInfoListAPI(localRegion, fallbackRegion, langName, venderID, mediaTypeID, mediaGroupID, null, printerID, limit, offset);
                var records = new List<SearchRecord>();
                foreach (var item in result.Records)
                {
                    // CreateRecordができなかったら中断
                    var record = await CreateRecord(printer, item);
                    // A single record that cannot be built ends the whole page with
                    // PrinterConnectionError, with Results empty and TotalPages 0.
                    if (record == null)
                        return MediaInfoSearchErrors.PrinterConnectionError;
                    records.Add(record);
                }

                TotalPages = result.Total;
                Results = records.AsEnumerable();
            }
            catch (Exception ex) when (ex is System.Net.Http.HttpRequestException || ex is TaskCanceledException)
            {
                ret = MediaInfoSearchErrors.NetworkError;
            }

            return ret;
        }

        private async Task<SearchRecord> CreateRecord(IEmxPrinter printer, QueryResult item)
        {
            // Any exception from CheckState or from building the record becomes null; this
            // includes a null MediaGroup, whose Value throws.
            try {
                SearchRecordStatusType recordStatus = await CheckState(printer, item);
                // An ID with no match in Keys gives a null vendor or type name.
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
            Result<EmxPrinterError, MechaParamInfoBase> mechaParam = await printer.GetMechaParamInfoOnPrinterAsync((uint)item.EmxId);
            // プリンタから取得しようとしてもメディアがまだ登録されてないだけならチェックを続ける
            if (mechaParam.Error != EmxPrinterError.NoError && mechaParam.Error != EmxPrinterError.NotFound)
            {
                // プリンタから取得しようとして失敗してしまったら中断
                throw new InvalidOperationException();
            }

            // With no EmxInfo on the printer side, the result is NotAcquired whatever the
            // registration lookup returned.
            EmxInfo emxInfo = printer.GetEmxInfo((uint)item.EmxId);
            if (emxInfo == null)
            {
                return SearchRecordStatusType.NotAcquired;
            }
            else if (mechaParam.Value == null)
            {
                // Example: a local time stamp older than the server's EmxUpdated gives
                // UpdateAvailable; an equal or newer one gives NotRegistered, because no
                // mechanical parameters were found.
                return emxInfo.TimeStamp.ToUniversalTime() < item.EmxUpdated.ToUniversalTime() ? SearchRecordStatusType.UpdateAvailable : SearchRecordStatusType.NotRegistered;
            }
            else
            {
                // Parameters exist on the printer, so a current copy is Registered; an older one
                // is still UpdateAvailable.
                return emxInfo.TimeStamp.ToUniversalTime() < item.EmxUpdated.ToUniversalTime() ? SearchRecordStatusType.UpdateAvailable : SearchRecordStatusType.Registered;
            }
        }
    }
}
