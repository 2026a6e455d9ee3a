/*
 * Reads and edits media definitions for the SC-P900 and SC-P700 printer families by combining the
 * printer's own media tables with EMX media files read through EmxSdk. Lookups ask the printer
 * first, then overlay data from the EMX file with the same media ID. Standard media take the whole
 * EMX record but keep the printer's name and genuine-media flag, while user media take only the
 * vendor. Single-ID lookups first read the printer's standard-media summary to decide which table
 * an ID belongs to. EditMediaAsync writes changes into the EMX file and then, when asked, pushes
 * them to the printer.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P900;
using MediaAssistant.Printers.SDK;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Printers
{
    public class EmxPrinterP900 : EmxPrinter
    {
        /// <summary>
        /// Maps the series to the query string for its family, with one value shared by each pair
        /// of series; any other series yields an empty string.
        /// </summary>
        public override string QueryParam =>
            Series switch
            {
                SCP900 or SCPX1VL => "scp9xx",
                SCP700 or SCPX1V => "scp7xx",
                _ => ""
            };

        public override string EmxSeries { get; } = "SC-P900 Series";

        public EmxPrinterP900(string name, string series, string serial) : base(name, series, serial)
        {
        }

        protected override MediaRecord? CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            var mediaType = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);
            // Returns null instead of throwing when the parameter is not a MechaParamP900, so
            // callers must handle a missing record.
            return mechaParam is MechaParamP900 mp900 ? new MediaRecordP900(emxInfo, mp900, mediaType) : null;
        }

        /// <summary>
        /// Replaces the printer-supplied parameter with the EMX file's parameter for the same media
        /// ID, after copying the printer's media name into it so the printer's name is kept. If the
        /// EMX lookup fails, the argument is left untouched.
        /// </summary>
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP900 standardMechaParam)
        {
            if (EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out var mechaParam) == EMXResult.SUCCESS)
            {
                standardMechaParam.MediaName.CopyTo(mechaParam.MediaName, 0);
                standardMechaParam = mechaParam;
            }
        }

        /// <summary>
        /// Copies only the vendor from the EMX file; every other field stays as the printer
        /// reported it, and nothing changes when no EMX file matches.
        /// </summary>
        protected void SetVendorNameFromEMX(ref MechaParamP900 userMechaParam)
        {
            if (EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out var mechaParam) == EMXResult.SUCCESS)
            {
                userMechaParam.Vendor = mechaParam.Vendor;
            }
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // uint.MaxValue is passed in place of a single ID, and the whole returned array is
            // then treated as the list of standard media.
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP900);
            if (result.Error == EP_Error.Success)
            {
                for (int index = 0; index < result.Value.Length; index++)
                {
                    // The genuine-media flag is saved before the overlay and restored after it,
                    // because the helper swaps in the EMX record, which would otherwise overwrite
                    // the printer's flag.
                    var isPrintersGenuineMedia = result.Value[index].IsPrintersGenuineMedia;
                    SetStandardMediaMechaParamFromEmx(ref result.Value[index]);
                    result.Value[index].IsPrintersGenuineMedia = isPrintersGenuineMedia;
                }
            }

            // The error is converted even on failure and the value is passed through as is, so
            // callers must check the error before using the array.
            EmxPrinterError emxPrinterError = ToEmxPrinterError(result.Error);
            CPBCommon[] value = result.Value;
            return Result.New(emxPrinterError, value);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, uint.MaxValue, EP_MediaType.UserMediaP900);
            if (result.Error == EP_Error.Success)
            {
                for (var index = 0; index < result.Value.Length; index++)
                {
                    SetVendorNameFromEMX(ref result.Value[index]);
                }
            }

            EmxPrinterError emxPrinterError = ToEmxPrinterError(result.Error);
            CPBCommon[] value = result.Value;
            return Result.New(emxPrinterError, value);
        }

        /// <summary>
        /// Chooses the standard or user path by whether the ID is in the printer's standard-media
        /// summary. If the summary cannot be read, the result is Printer, whatever the underlying
        /// error was.
        /// </summary>
        protected async override Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            var standardResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (standardResult.Error != EP_Error.Success)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Printer, null);
            }

            Result<EmxPrinterError, CPBCommon> mechaParamResult;
            if (standardResult.Value.Any(o => o == emxId))
            {
                mechaParamResult = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                mechaParamResult = await GetUserMediaMechaParamAsync(emxId);
            }

            return mechaParamResult;
        }

        /// <summary>
        /// Same as GetMediaInfoIDAsync except that user media are looked up on the printer only, so
        /// an ID held only in an EMX file comes back as an error instead of a value.
        /// </summary>
        protected async override Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var standardResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (standardResult.Error != EP_Error.Success)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Printer, null);
            }

            Result<EmxPrinterError, CPBCommon> mechaParamResult;
            if (standardResult.Value.Any(o => o == emxId))
            {
                mechaParamResult = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                mechaParamResult = await GetUserMediaMechaParamOnPrinterAsync(emxId);
            }

            return mechaParamResult;
        }

        protected async override Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            var queryResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.StandardMediaP900);
            if (queryResult.Error != EP_Error.Success)
            {
                return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(queryResult.Error), null);
            }

            var standardMechaParam = queryResult.Value[0];
            var isPrintersGenuineMedia = standardMechaParam.IsPrintersGenuineMedia;
            SetStandardMediaMechaParamFromEmx(ref standardMechaParam);
            standardMechaParam.IsPrintersGenuineMedia = isPrintersGenuineMedia;

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, standardMechaParam);
        }

        protected async override Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var queryResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.UserMediaP900);

            if (queryResult.Error == EP_Error.Success) //maintenance
            {
                MechaParamP900 mechaParam = queryResult.Value[0];
                SetVendorNameFromEMX(ref mechaParam);
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, mechaParam);
            }
            else if (queryResult.Error == EP_Error.NotFound)  //personal user
            {
                // The printer does not hold this media, so the parameter is built from the EMX
                // file alone. If that lookup also fails, the printer's NotFound is converted and
                // returned.
                if (EmxSdk.GetEMXInfo(Series, emxId, out var mechaParam) == EMXResult.SUCCESS)
                {
                    SetVendorNameFromEMX(ref mechaParam);
                    return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, mechaParam);
                }
            }
            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(queryResult.Error), null);
        }

        /// <summary>
        /// Like GetUserMediaMechaParamAsync but without the EMX-file fallback, so NotFound and
        /// every other printer failure are returned as errors.
        /// </summary>
        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var queryResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.UserMediaP900);

            if (queryResult.Error == EP_Error.Success) //maintenance
            {
                MechaParamP900 mechaParam = queryResult.Value[0];
                SetVendorNameFromEMX(ref mechaParam);
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, mechaParam);
            }
            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(queryResult.Error), null);
        }

        /// <summary>
        /// Success depends only on the EMX_INFO_1 lookup; the returned parameter comes from the
        /// second lookup for the same ID.
        /// </summary>
        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            var emxInfoResult = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] emxInfo);
            var mechaParamResult = EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP900 mechaParam);

            if (emxInfoResult != EMXResult.SUCCESS)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.EmxFileNotFound, null);
            }

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, mechaParam);
        }

        /// <summary>
        /// Runs in a fixed order. First, on-printer media require the printer to be online before
        /// anything is written. With profiles, a new EMX file is created and its ID replaces emxId
        /// for the EMX steps. Next, the file's profile list is read and the file is edited with the
        /// parameters and ink densities. Finally, on-printer media that the printer holds as user
        /// media are updated on the printer too. The returned ID is the written parameters'
        /// MediaID, and it is returned even when a later EMX step fails.
        /// </summary>
        public override async Task<Result<EmxPrinterError, uint?> > EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, uint inkDensityColor, uint inkDensityBlack, System.Collections.Generic.IEnumerable<IccProfileInfo>? profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            EMX_INK_DENSITY_INFO_1 inkDensityInfo =  new EMX_INK_DENSITY_INFO_1();
            inkDensityInfo.ink_density_color = inkDensityColor;
            inkDensityInfo.ink_density_black = inkDensityBlack;
            uint updEmxId = emxId;
            if (isOnPrinterMedia)
            {
                var statusResult = await PrinterIF.EP_IsOnlineAsync(_handle);
                if (statusResult != EP_Error.Success)
                {
                    return Result.New<EmxPrinterError>(EmxPrinterError.Printer);
                }
            }

            CPBCommon printerValue;
            if (profiles != null)
            {
                // The parameters written come from re-reading the newly created file rather than
                // from mechaParam, so they reflect what the file creation stored.
                var emxProfiles = profiles.Select(o => o.ToPrinterValue()).ToArray();
                var createOutParam = mechaParam.ToPrinterValue();
                if (EmxSdk.CreateEMXFile(Series, emxId, createOutParam, emxProfiles, out var emxInfo) != EMXResult.SUCCESS)
                {
                    return Result.New<EmxPrinterError>(EmxPrinterError.EmxFileCreate);
                }

                var emxMechaParamResult = GetEmxMechaParam(emxInfo.id);
                if (emxMechaParamResult.Error != EmxPrinterError.Success)
                {
                    return Result.New<EmxPrinterError>(emxMechaParamResult.Error);
                }

                printerValue = emxMechaParamResult.Value;
                updEmxId = emxInfo.id;
            }
            else
            {
                printerValue = mechaParam.ToPrinterValue();
            }

            // The profiles already stored in the EMX file are read back and passed into the edit
            // along with the new parameters.
            var emxProfilesResult = EmxSdk.GetEMXInfo(Series, updEmxId, out EMX_PROFILE_INFO_1[] emxProfilesInfo);
            if (emxProfilesResult != EMXResult.SUCCESS)
            {
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EmxFileApply, printerValue.MediaID);
            }

            var emxEditResult = EmxSdk.EditEMXFile(Series, updEmxId, printerValue, inkDensityInfo, emxProfilesInfo, out var emxInfoResult);
            if (emxEditResult != EMXResult.SUCCESS)
            {
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EmxFileApply, printerValue.MediaID);
            }

            if (isOnPrinterMedia)
            {
                // The printer is queried with the original emxId. If it has no user media with
                // that ID, the printer is left unchanged and Success is still returned, since the
                // EMX file was updated.
                var userMediaResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.UserMediaP900);
                if (userMediaResult.Error == EP_Error.Success)
                {
                    EP_Error ret = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerValue);
                    return Result.New<EmxPrinterError, uint?>(ToEmxPrinterError(ret), printerValue.MediaID);
                }
            }

            return Result.New<EmxPrinterError, uint?>(EmxPrinterError.Success, printerValue.MediaID); ;
        }
    }
}
