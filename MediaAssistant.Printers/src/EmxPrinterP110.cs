/*
 * Adapts the general media-handling printer base to one printer family, where the series string
 * picks both the printer query key and the EMX series name. Media parameters are read from the
 * printer through PrinterIF as MechaParamP110 arrays and merged with local EMX definitions from
 * EmxSdk. Standard media take the whole EMX record except their name and genuine-media flag, while
 * user media take only the vendor from it. Lookups by ID first fetch the printer's standard-media
 * ID summary to decide which path to follow. Editing writes ink density and optional profiles into
 * the EMX file, then pushes the parameters to the printer only when the media is already stored
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P110;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers
{
    public class EmxPrinterP110 : EmxPrinter
    {
        /// <summary>
        /// Any series not listed here, including SCP11000D, falls through to "scp110xxD".
        /// </summary>
        public override string QueryParam
        {
            get
            {
                switch (Series)
                {
                    case SCT7600D_CMYK:
                        return "sct76xxD";

                    case SCT7600D_CMYKLcLm:
                        return "sct76xxDLcLm";

                    case SCT5600D_CMYK:
                        return "sct56xxD";

                    case SCT5600D_CMYKLcLm:
                        return "sct56xxDLcLm";

                    case SCT5600DM_CMYK:
                        return "sct56xxDM";

                    case SCT5600DM_CMYKLcLm:
                        return "sct56xxDMLcLm";

                    case SCP11000D:
                    default:
                        return "scp110xxD";
                }
            }
        }

        /// <summary>
        /// The six listed series are returned unchanged and every other value maps to SCP11000D, so
        /// this property only ever yields one of seven constants.
        /// </summary>
        public override string EmxSeries
        {
            get
            {
                switch (Series)
                {
                    case SCT7600D_CMYK:
                        return SCT7600D_CMYK;

                    case SCT7600D_CMYKLcLm:
                        return SCT7600D_CMYKLcLm;

                    case SCT5600D_CMYK:
                        return SCT5600D_CMYK;

                    case SCT5600D_CMYKLcLm:
                        return SCT5600D_CMYKLcLm;
                    case SCT5600DM_CMYK:
                        return SCT5600DM_CMYK;
                    case SCT5600DM_CMYKLcLm:
                        return SCT5600DM_CMYKLcLm;
                    case SCP11000D:
                    default:
                        return SCP11000D;
                }
            }
        }

        public EmxPrinterP110(string name, string series, string serial) : base(name, series, serial)
        {
        }

        /// <summary>
        /// Returns null when mechaParam is not a MechaParamP110, so callers must handle a null
        /// record. The flag passed to GetMediaTypeForRecord is the inverse of isStandardMedia.
        /// </summary>
        protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            MediaType mediaType = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);
            if (mechaParam is MechaParamP110 mechaParamP110)
            {
                return new MediaRecordP110(emxInfo, mechaParamP110, mediaType);
            }

            return null;
        }

        /// <summary>
        /// The ref parameter lets the caller's variable or array element be replaced by the EMX
        /// record; if the EMX lookup fails, the printer's values are left as they were.
        /// </summary>
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP110 standardMechaParam)
        {
            if (EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out MechaParamP110 emxMechaParam) == EMXResult.Success)
            {
                // The printer's media name is copied into the EMX record before the swap so that
                // the name survives it; CopyTo throws if the EMX name array is shorter.
                standardMechaParam.MediaName.CopyTo(emxMechaParam.MediaName, 0);
                standardMechaParam = emxMechaParam;
            }
        }

        /// <summary>
        /// Unlike the standard-media path, only Vendor comes from EMX here, and every other
        /// user-media field keeps the printer's value.
        /// </summary>
        protected void SetVendorNameFromEmx(ref MechaParamP110 userMechaParam)
        {
            if (EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out MechaParamP110 emxMechaParam) == EMXResult.Success)
            {
                userMechaParam.Vendor = emxMechaParam.Vendor;
            }
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // uint.MaxValue is passed as the ID where the whole list is wanted, in contrast to the
            // single-ID calls below that pass emxId.
            Result<EP_Error, MechaParamP110[]> result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP110);
            if (result.Error == EP_Error.Success)
            {
                for (int i = 0; i < result.Value.Length; i++)
                {
                    // The genuine-media flag is saved before the element may be replaced by the
                    // EMX record, and it is restored afterwards so that the printer's flag wins
                    // over the EMX one.
                    bool isPrintersGenuineMedia = result.Value[i].IsPrintersGenuineMedia;
                    SetStandardMediaMechaParamFromEmx(ref result.Value[i]);
                    result.Value[i].IsPrintersGenuineMedia = isPrintersGenuineMedia;
                }
            }

            // result.Value is passed through whatever the error, so callers should check the error
            // before using the array.
            return Result.New(ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            Result<EP_Error, MechaParamP110[]> result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, uint.MaxValue,
                EP_MediaType.UserMediaP110);
            if (result.Error == EP_Error.Success)
            {
                for (int i = 0; i < result.Value.Length; i++)
                {
                    SetVendorNameFromEmx(ref result.Value[i]);
                }
            }

            return Result.New(ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
        }

        /// <summary>
        /// An ID in the printer's standard-media summary is read as standard media. Any other ID
        /// goes to the user-media lookup, which can fall back to the local EMX definition. If the
        /// summary cannot be read, the result is ErrorOccured.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            Result<EP_Error, uint[]> result = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (result.Error != EP_Error.Success)
            {
                return Result.New(EmxPrinterError.ErrorOccured, (CPBCommon)null);
            }

            Result<EmxPrinterError, CPBCommon> result2 = await ((!result.Value.Any((uint o) => o == emxId)) ? GetUserMediaMechaParamAsync(emxId) : GetStandardMediaMechaParamAsync(emxId));
            return result2;
        }

        /// <summary>
        /// This matches GetMediaInfoIDAsync except that the user branch asks the printer only, so a
        /// user ID the printer does not hold gives an error instead of EMX data.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            Result<EP_Error, uint[]> result = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (result.Error != EP_Error.Success)
            {
                return Result.New(EmxPrinterError.ErrorOccured, (CPBCommon)null);
            }

            Result<EmxPrinterError, CPBCommon> result2 = await ((!result.Value.Any((uint o) => o == emxId)) ? GetUserMediaMechaParamOnPrinterAsync(emxId) : GetStandardMediaMechaParamAsync(emxId));
            return result2;
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            Result<EP_Error, MechaParamP110[]> result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId, EP_MediaType.StandardMediaP110);
            if (result.Error != EP_Error.Success)
            {
                return Result.New(ToEmxPrinterError(result.Error), (CPBCommon)null);
            }

            // Only the first element is used, which relies on a successful call returning at least
            // one entry.
            MechaParamP110 standardMechaParam = result.Value[0];
            SetStandardMediaMechaParamFromEmx(ref standardMechaParam);
            return Result.New(EmxPrinterError.Success, standardMechaParam as CPBCommon);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            Result<EP_Error, MechaParamP110[]> result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId,
                EP_MediaType.UserMediaP110);
            if (result.Error == EP_Error.Success)
            {
                MechaParamP110 mechaParamP = result.Value[0];
                SetVendorNameFromEmx(ref mechaParamP);
                return Result.New(EmxPrinterError.Success, mechaParamP as CPBCommon);
            }

            // When the printer reports NotFound, the local EMX definition stands in for the user
            // media. Any other printer error, or an EMX lookup failure, falls through to the
            // mapped error below.
            if (result.Error == EP_Error.NotFound && EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP110 emxMechaParam) == EMXResult.Success)
            {
                SetVendorNameFromEmx(ref emxMechaParam);
                return Result.New(EmxPrinterError.Success, emxMechaParam as CPBCommon);
            }

            return Result.New(ToEmxPrinterError(result.Error), (CPBCommon)null);
        }

        /// <summary>
        /// This has no EMX fallback, so media absent from the printer yields the printer's error.
        /// </summary>
        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            Result<EP_Error, MechaParamP110[]> result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId,
                EP_MediaType.UserMediaP110);
            if (result.Error == EP_Error.Success)
            {
                MechaParamP110 mechaParamP = result.Value[0];
                SetVendorNameFromEmx(ref mechaParamP);
                return Result.New(EmxPrinterError.Success, mechaParamP as CPBCommon);
            }

            return Result.New(ToEmxPrinterError(result.Error), (CPBCommon)null);
        }

        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            EMX_INFO_1[] emxInfos;
            // Success is decided only by this EMX_INFO_1 lookup; the status of the MechaParamP110
            // lookup on the next line is not checked before its value is returned.
            EMXResult emxInfoResult = EmxSdk.GetEMXInfo(Series, emxId, out emxInfos);
            EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP110 emxMechaParam);
            // Any nonzero EMX result is reported as EmxNotFound.
            if (emxInfoResult != 0)
            {
                return Result.New(EmxPrinterError.EmxNotFound, (CPBCommon)null);
            }

            return Result.New(EmxPrinterError.Success, emxMechaParam as CPBCommon);
        }

        public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, uint inkDensityColor, uint inkDensityBlack, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            EMX_INK_DENSITY_INFO_1 inkDensityInfo = new EMX_INK_DENSITY_INFO_1();
            inkDensityInfo.ink_density_color = inkDensityColor;
            inkDensityInfo.ink_density_black = inkDensityBlack;
            uint updEmxId = emxId;
            // For media stored on the printer, any nonzero value from EP_IsOnlineAsync stops the
            // edit before any file is touched.
            if (isOnPrinterMedia && await PrinterIF.EP_IsOnlineAsync(_handle) != 0)
            {
                return Result.New(EmxPrinterError.ErrorOccured);
            }

            CPBCommon printerValue;
            // With profiles, a new EMX file is created first. Its ID, which may differ from emxId,
            // becomes the edit target, and the parameters are re-read from that file instead of
            // taken from the caller.
            if (profiles != null)
            {
                EMX_PROFILE_INFO_1[] profileInfos = profiles.Select((IccProfileInfo o) => o.ToPrinterValue()).ToArray();
                CPBCommon mechaParamValue = mechaParam.ToPrinterValue();
                EMX_INFO_1 emxInfo;
                if (EmxSdk.CreateEMXFile(Series, emxId, mechaParamValue, profileInfos, out emxInfo) != 0)
                {
                    return Result.New(EmxPrinterError.FailedToCreateEmx);
                }

                Result<EmxPrinterError, CPBCommon> mechaParamInfo = GetEmxMechaParam(emxInfo.id);
                // Any nonzero error from the re-read is returned as it stands, with no media ID.
                if (mechaParamInfo.Error != 0)
                {
                    return Result.New(mechaParamInfo.Error);
                }

                printerValue = mechaParamInfo.Value;
                updEmxId = emxInfo.id;
            }
            else
            {
                // Without profiles, the caller's parameters are written to the existing emxId.
                printerValue = mechaParam.ToPrinterValue();
            }

            // The current EMX info for the target ID is read so that EditEMXFile receives the
            // existing entries. Both this failure and the edit failure report FailedToEditEmx
            // together with the media ID.
            if (EmxSdk.GetEMXInfo(Series, updEmxId, out EMX_INFO_1[] emxInfo2) != 0)
            {
                return Result.New(EmxPrinterError.FailedToEditEmx, (uint?)printerValue.MediaID);
            }

            if (EmxSdk.EditEMXFile(Series, updEmxId, printerValue, inkDensityInfo, emxInfo2, out EMX_INFO_1 emxInfo3) != 0)
            {
                return Result.New(EmxPrinterError.FailedToEditEmx, (uint?)printerValue.MediaID);
            }

            // The printer is only updated when the original emxId, not updEmxId, already exists
            // there as user media. Otherwise only the file has been edited and Success is
            // returned.
            if (isOnPrinterMedia)
            {
                Result<EP_Error, MechaParamP110[]> onPrinterMediaResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId,
                    EP_MediaType.UserMediaP110);
                if (onPrinterMediaResult.Error == EP_Error.Success)
                {
                    // The printer's result for the edit decides the returned error, mapped through
                    // ToEmxPrinterError.
                    return Result.New(ToEmxPrinterError(await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerValue)),
                        (uint?)printerValue.MediaID);
                }
            }

            // The returned ID is printerValue.MediaID. When profiles created a new EMX file, it
            // comes from that file and may differ from emxId.
            return Result.New(EmxPrinterError.Success, (uint?)printerValue.MediaID);
        }
    }
}
