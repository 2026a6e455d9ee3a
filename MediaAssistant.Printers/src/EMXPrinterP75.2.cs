/*
 * Reads media parameter records for P75-series printers and fills in the fields the printer does
 * not report from the EMX SDK. Lookups go through PrinterIF using the inherited `_handle` and
 * `Series`. Standard media records are swapped for the EMX record but keep the printer's media
 * name, while user media records only take the EMX vendor name. `GetMediaInfoIDAsync` and
 * `GetMediaInfoIDOnPrinterAsync` first check the printer's standard-media summary to choose
 * between these two paths. `EditMediaAsync` builds a parameter record, either by creating a new
 * EMX file from profiles or from the existing EMX data, then edits the EMX file and optionally
 * pushes the record to the printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P75;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers
{
    public class EmxPrinterP75 : EmxPrinter
    {
        public override string EmxSeries { get; } = "SC-P9500 Series";

        public override string QueryParam
        {
            get
            {
                // SCP7500 maps to "scp75xx". SCP9500 and any other series value fall through to
                // "scp95xx".
                switch (Series)
                {
                    case SCP7500:
                        return "scp75xx";
                    case SCP9500:
                    default:
                        return "scp95xx";
                }
            }
        }

        public EmxPrinterP75(string name, string series, string serial) : base(name, series, serial)
        {
        }

        public async Task<bool> HasPSUnitAsync()
        {
            // Returns true only when the option query succeeds and its first entry has PS_option
            // equal to 1. `First()` throws if the returned sequence is empty.
            var getOptionResult = await PrinterIF.EP_GetStatusOptionAsync(_handle);
            return getOptionResult.Error == EP_Error.NoError
                   && getOptionResult.Value.First().PS_option == 1;
        }

        protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            // Non-standard media is passed to GetMediaTypeForRecord as the inverted flag. A record
            // is built only for P75 parameters; any other CPBCommon subtype yields null.
            var mediaType = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);
            if (mechaParam is MechaParamP75 paramP75)
            {
                return new MediaRecordP75(emxInfo, paramP75, mediaType);
            }

            return null;
        }

        /// <summary>
        /// EMX 取得メディア情報不足分
        /// </summary>
        /// <param name="standardMechaParam"></param>
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP75 standardMechaParam)
        {
            // On success the caller's reference is replaced by the EMX record. On failure the
            // printer's record is left untouched.
            var result = EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out MechaParamP75 mechaParam);
            if (result == EMXResult.OK)
            {
                // The printer's media name is copied into the EMX record before the swap, so the
                // name stored on the printer survives the replacement.
                standardMechaParam.MediaName.CopyTo(mechaParam.MediaName, 0);
                standardMechaParam = mechaParam;
            }
        }

        /// <summary>
        /// EMX 取得ベンダー名設定
        /// </summary>
        /// <param name="userMechaParam"></param>
        protected void SetVendorNameFromEmx(ref MechaParamP75 userMechaParam)
        {
            // Only Vendor is taken from EMX. Every other user-media field keeps the printer's
            // value, and a failed lookup changes nothing.
            var result = EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out MechaParamP75 mechaParam);
            if (result == EMXResult.OK)
            {
                userMechaParam.Vendor = mechaParam.Vendor;
            }
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // Called with uint.MaxValue as the ID, the result is treated as the full list of
            // standard media and walked element by element below.
            var getParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP75);
            if (getParamResult.Error == EP_Error.NoError)
            {
                for (int mediaIndex = 0; mediaIndex < getParamResult.Value.Length; mediaIndex++)
                {
                    // Passing the array element by ref lets the helper replace that slot with the
                    // EMX record in place.
                    SetStandardMediaMechaParamFromEmx(ref getParamResult.Value[mediaIndex]);
                }
            }

            // The array cast relies on MechaParamP75 being a CPBCommon subclass. The printer error
            // is mapped whether or not the call succeeded.
            return Result.New(ToEmxPrinterError(getParamResult.Error), (CPBCommon[])getParamResult.Value);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            // Same list query as for standard media, but for the user-media table.
            var getParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, uint.MaxValue, EP_MediaType.UserMediaP75);
            if (getParamResult.Error == EP_Error.NoError)
            {
                for (int mediaIndex = 0; mediaIndex < getParamResult.Value.Length; mediaIndex++)
                {
                    SetVendorNameFromEmx(ref getParamResult.Value[mediaIndex]);
                }
            }

            return Result.New(ToEmxPrinterError(getParamResult.Error), (CPBCommon[])getParamResult.Value);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            var getStandardMediaResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (getStandardMediaResult.Error != EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.GetMedia, (CPBCommon)null);
            }

            // An ID counts as standard media only if it appears in the printer's summary. Every
            // other ID is looked up as user media.
            var isStandardMedia = getStandardMediaResult.Value.Any(o => o == emxId);
            Result<EmxPrinterError, CPBCommon> getParamResult;
            if (isStandardMedia)
            {
                getParamResult = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                getParamResult = await GetUserMediaMechaParamAsync(emxId);
            }
            return getParamResult;
        }

        /// <summary>
        /// Differs from GetMediaInfoIDAsync only on the user-media branch, which never falls back
        /// to EMX data when the printer lacks the ID.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var getStandardMediaResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (getStandardMediaResult.Error != EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.GetMedia, (CPBCommon)null);
            }

            var isStandardMedia = getStandardMediaResult.Value.Any(o => o == emxId);
            Result<EmxPrinterError, CPBCommon> getParamResult;
            if (isStandardMedia)
            {
                getParamResult = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                getParamResult = await GetUserMediaMechaParamOnPrinterAsync(emxId);
            }
            return getParamResult;
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            var getMediaParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(
                    _handle, emxId, EP_MediaType.StandardMediaP75);
            if (getMediaParamResult.Error != EP_Error.NoError)
            {
                // Printer errors are mapped through ToEmxPrinterError here, unlike the summary
                // failure above, which always reports GetMedia.
                return Result.New(ToEmxPrinterError(getMediaParamResult.Error), (CPBCommon)null);
            }
            // Only the first returned element is used for a single-ID query.
            var mechaParam = getMediaParamResult.Value[0];
            SetStandardMediaMechaParamFromEmx(ref mechaParam);

            return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var getMediaParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, emxId, EP_MediaType.UserMediaP75);
            if (getMediaParamResult.Error == EP_Error.NoError)
            {
                var mp = getMediaParamResult.Value[0];
                SetVendorNameFromEmx(ref mp);
                return Result.New(EmxPrinterError.NoError, (CPBCommon)mp);
            }
            else if (getMediaParamResult.Error == EP_Error.NotFound)
            {
                var result = EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP75 mp);
                if (result == EMXResult.OK)
                {
                    SetVendorNameFromEmx(ref mp);
                    return Result.New(EmxPrinterError.NoError, (CPBCommon)mp);
                }
            }

            // Reached on any printer error other than NotFound, or on NotFound when the EMX lookup
            // also fails. Either way the mapped printer error is returned with a null record.
            return Result.New(ToEmxPrinterError(getMediaParamResult.Error), (CPBCommon)null);
        }

        /// <summary>
        /// Printer-only variant: NotFound is returned as an error rather than answered from EMX
        /// data.
        /// </summary>
        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var getMediaParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, emxId, EP_MediaType.UserMediaP75);
            if (getMediaParamResult.Error == EP_Error.NoError)
            {
                var mp = getMediaParamResult.Value[0];
                SetVendorNameFromEmx(ref mp);
                return Result.New(EmxPrinterError.NoError, (CPBCommon)mp);
            }

            return Result.New(ToEmxPrinterError(getMediaParamResult.Error), (CPBCommon)null);
        }

        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            var result = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] infos);
            // The result checked here is from the first EMX_INFO_1 lookup only. The profile and
            // mecha parameter lookups below are not checked.
            if (result != EMXResult.OK)
            {
                return Result.New(EmxPrinterError.GetMedia, (CPBCommon)null);
            }
            // The profile list is read separately from the EMX_INFO_1 entry, and its first element
            // supplies recommend_pmi.
            EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] profileInfos);
            var emxInfo = infos[0];
            var recommendPmi = emxInfo.recommend_pmi;
            EMX_PROFILE_INFO_1? profilePath = null;
            // The Where queries are lazy, so each Count() and First() below enumerates
            // profileInfos again.
            var rgbs = profileInfos.Where(o => o.type == PROFILE_TYPE.RGB);
            var cmyks = profileInfos.Where(o => o.type == PROFILE_TYPE.CMYK);
            var rgbMatchPmis = rgbs.Where(o => o.pmi == recommendPmi);
            var cmykMatchPmis = cmyks.Where(o => o.pmi == recommendPmi);
            // Selection order is RGB matching the recommended PMI, then CMYK matching it, then any
            // RGB, then any CMYK. For example, with recommend_pmi 2 and profiles RGB pmi 1 and
            // CMYK pmi 2, the CMYK entry wins. If no profile exists, IccProfile stays as EMX
            // returned it.
            if (rgbMatchPmis.Count() > 0)
            {
                profilePath = rgbMatchPmis.First();
            }
            else if(cmykMatchPmis.Count() > 0)
            {
                profilePath = cmykMatchPmis.First();
            }
            else if(rgbs.Count() > 0)
            {
                profilePath = rgbs.First();
            }
            else if(cmyks.Count() > 0)
            {
                profilePath = cmyks.First();
            }

            EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP75 mechaParam);
            if (profilePath != null)
            {
                // The chosen path's bytes are written from index 0 of IccProfile without clearing
                // it first.
                profilePath.Value.path.CopyTo(mechaParam.IccProfile, 0);
            }

            return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam);
        }

        public async override Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam,
            IEnumerable<IccProfileInfo> profiles = null, ProfileTypes? targetProfileType = null,
            bool isOnPrinterMedia = true)
        {
            CPBCommon convertedMechaParam;
            if (profiles != null)
            {
                // Profiles are present when a new EMX file is to be created. Both the profiles and
                // the app-side parameters are converted to SDK values first.
                var convertedProfiles = profiles.Select(o => SdkValueConverter.ToPrinterValue(o)).ToArray();
                var convertedAppMechaParam = SdkValueConverter.ToPrinterValue(mechaParam);
                OptionInfoP75 option = null;
                if (targetProfileType != null)
                {
                    option = new OptionInfoP75()
                    {
                        targetProfileType = (PROFILE_TYPE)targetProfileType.Value,
                    };

                }
                // The created file gets its own ID in createdInfo. The parameters are read back
                // through GetEmxMechaParam using that ID.
                var createResult = EmxSdk.CreateEMXFile(Series, emxId, EMX_CREATE_TYPE.P75, (MechaParamP75)convertedAppMechaParam, convertedProfiles, convertedProfiles.Length, option, out var createdInfo);
                if (createResult != EMXResult.OK)
                {
                    return Result.New(EmxPrinterError.CreateMedia);
                }

                var emxResult = GetEmxMechaParam(createdInfo.id);
                if (targetProfileType != null)
                {
                    // param is the same object as emxResult.Value, so the profile path written
                    // here carries into convertedMechaParam below.
                    if (emxResult.Value is MechaParamP75 param)
                    {
                        var profile =
                            profiles.FirstOrDefault(o => o.Type == targetProfileType.Value);
                        if (profile != null)
                        {
                            // The buffer is cleared so that a shorter path does not leave trailing
                            // bytes from the previous one. The path's UTF-8 bytes must fit in
                            // IccProfile, or CopyTo throws.
                            Array.Clear(param.IccProfile, 0, param.IccProfile.Length);
                            Encoding.UTF8.GetBytes(profile.Path).CopyTo(param.IccProfile, 0);
                            LoggerService.GetLogger().Info($"Profile: {profile.Path}");
                        }

                    }

                }

                if (emxResult.Error != EmxPrinterError.NoError)
                {
                    return Result.New(emxResult.Error);
                }
                convertedMechaParam = emxResult.Value;
            }
            else
            {
                var printerMechaParamResult = GetEmxMechaParam(emxId);
                if (printerMechaParamResult.Error != EmxPrinterError.NoError)
                {
                    return Result.New(printerMechaParamResult.Error);
                }
                // Without new profiles, only the ICC profile is taken from the EMX data. All other
                // fields come from the caller's mechaParam.
                if (mechaParam is PrinterMediaInfoP75 printerMechaParam)
                {
                    if (printerMechaParamResult.Value is MechaParamP75 printerMechaParamP75)
                    {
                        var temp = SdkValueConverter.ToAppValue(printerMechaParamP75);
                        printerMechaParam.IccProfile = temp.IccProfile;
                    }
                }
                convertedMechaParam = SdkValueConverter.ToPrinterValue(mechaParam);
            }

            // The EMX file's existing profile list is read and passed into EditEMXFile alongside
            // the new parameters.
            if (EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] emxInfos) != EMXResult.OK)
            {
                // Both failures here report EditMedia but still return the MediaID, so callers can
                // tell which media was involved.
                return Result.New(EmxPrinterError.EditMedia, (uint?)convertedMechaParam.MediaID);
            }

            var editResult = EmxSdk.EditEMXFile(Series, emxId, convertedMechaParam, emxInfos, out var info);
            if (editResult != EMXResult.OK)
            {
                return Result.New(EmxPrinterError.EditMedia, (uint?)convertedMechaParam.MediaID);
            }

            // The printer is updated only when asked and only if it already holds user media with
            // this ID. Otherwise the EMX edit alone counts as success.
            if (isOnPrinterMedia)
            {
                var getResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, emxId, EP_MediaType.UserMediaP75);
                if (getResult.Error != EP_Error.NoError)
                {
                    return Result.New(EmxPrinterError.NoError, (uint?)convertedMechaParam.MediaID);
                }

                //本体に送るメディア情報を登録
                var setResult = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, convertedMechaParam);
                // The MediaID is returned together with the mapped result of the printer edit.
                return Result.New(ToEmxPrinterError(setResult), (uint?)convertedMechaParam.MediaID);
            }
            else
            {
                return Result.New(EmxPrinterError.NoError, (uint?)convertedMechaParam.MediaID);
            }
        }

        /// <summary>
        /// ターゲットプロファイルタイプ取得
        /// </summary>
        /// <param name="mediaID"></param>
        /// <returns></returns>
        public PROFILE_TYPE GetTargetProfileType(uint mediaID)
        {
            // Falls back to RGB whenever the EMX option lookup fails.
            if (EmxSdk.GetEMXInfo(Series, mediaID, out OptionInfoP75 option) != EMXResult.OK)
            {
                return PROFILE_TYPE.RGB;
            }
            return option.targetProfileType;

        }

    }
}
