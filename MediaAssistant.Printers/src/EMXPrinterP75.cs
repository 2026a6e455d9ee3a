/*
 * Reads, converts and edits media parameters for the P7500/P9500 printer family by combining live
 * printer queries through PrinterIF with media data held in EMX files through EmxSdk. Standard
 * media read from the printer is replaced by its EMX-file version, keeping only the printer's
 * media name and genuine-media flag. User media only takes its vendor name from the EMX file.
 * EditMediaAsync is the write path: it optionally creates a new EMX file from supplied profiles,
 * edits the EMX file with the new ink densities, and then pushes the parameters to the printer
 * when the media is on it. GetEmxMechaParam picks the ICC profile for a media, and the edit path
 * relies on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.Extensions;
using MediaAssistant.Printers.P75;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Core.UseCases.MediaManagement;
using System.IO;


namespace MediaAssistant.Printers
{
    public class EmxPrinterP75 : EmxPrinter
    {
        public override string QueryParam
        {
            get
            {
                // Only the SCP7500 series maps to "scp75xx"; every other series value, including
                // unknown ones, falls through to "scp95xx".
                switch (Series)
                {
                    case SCP7500:
                        return "scp75xx";
                    default:
                        return "scp95xx";
                }
            }
        }

        public override string EmxSeries { get; } = "SC-P9500 Series";

        public EmxPrinterP75(string name, string series, string serial)
            : base(name, series, serial)
        {
        }

        public async Task<bool> HasPSUnitAsync()
        {
            var result = await PrinterIF.EP_GetStatusOptionAsync(_handle);
            // Any status error is reported as "no PS unit" rather than as a failure, so callers
            // cannot tell an error from a missing unit.
            if (result.Error != EP_Error.SC_OK)
            {
                return false;
            }

            // Only the first option record is examined, and the unit counts as present only when
            // its PS_option flag is exactly 1.
            var options = result.Value.First();
            return options.PS_option == 1;
        }

        protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            var mediaType = GetMediaTypeForRecord(mechaParam.MediaID, isStandardMedia: !isStandardMedia);

            // Any parameter object that is not MechaParamP75 yields null instead of a record.
            if (mechaParam is MechaParamP75 mecha)
            {
                return new MediaRecordP75(emxInfo, mecha, mediaType);
            }
            return null;
        }

        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP75 standardMechaParam)
        {
            // When the EMX lookup fails, the printer-supplied parameters are left untouched.
            if (EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out MechaParamP75 emxMechaParam) == EMXResult.SC_EMX_INFO_OK)
            {
                // The printer's media name bytes are written over the EMX copy's name before the
                // swap, so the result is the EMX parameters carrying the printer's name. Passing
                // by ref lets the caller's variable or array slot be replaced outright.
                standardMechaParam.MediaName.CopyTo(emxMechaParam.MediaName, 0);
                standardMechaParam = emxMechaParam;
            }
        }

        protected void SetVendorNameFromEmx(ref MechaParamP75 userMechaParam)
        {
            if (EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out MechaParamP75 emxMechaParam) == EMXResult.SC_EMX_INFO_OK)
            {
                // Only Vendor is taken from the EMX file, and it is left unchanged when the lookup
                // fails.
                userMechaParam.Vendor = emxMechaParam.Vendor;
            }
        }

        protected override async Task<Core.Entities.Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // uint.MaxValue is passed where the single-item lookups pass a specific emxId, and the
            // whole returned array is processed.
            var standardMediaMechaParamList = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP75);

            if (standardMediaMechaParamList.Error == EP_Error.SC_OK)
            {
                for (var i = 0; i < standardMediaMechaParamList.Value.Length; i++)
                {
                    // The swap in SetStandardMediaMechaParamFromEmx replaces the whole entry, so
                    // the printer's genuine-media flag is saved here and written back afterwards.
                    var tempIsPrintersGenuineMedia = standardMediaMechaParamList.Value[i].IsPrintersGenuineMedia;
                    SetStandardMediaMechaParamFromEmx(ref standardMediaMechaParamList.Value[i]);
                    standardMediaMechaParamList.Value[i].IsPrintersGenuineMedia = tempIsPrintersGenuineMedia;
                }
            }

            // The converted error and the raw array are returned together even on failure; callers
            // must check the error before trusting the array.
            var error = ToEmxPrinterError(standardMediaMechaParamList.Error);
            CPBCommon[] value = standardMediaMechaParamList.Value;
            
            return Result.New(error, value);
        }

        protected override async Task<Core.Entities.Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            var userMediaMechaParamList = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, uint.MaxValue, EP_MediaType.UserMediaP75);

            if (userMediaMechaParamList.Error == EP_Error.SC_OK)
            {
                for (var i = 0; i < userMediaMechaParamList.Value.Length; i++)
                {
                    SetVendorNameFromEmx(ref userMediaMechaParamList.Value[i]);
                }
            }

            var error = ToEmxPrinterError(userMediaMechaParamList.Error);
            CPBCommon[] value = userMediaMechaParamList.Value;
            
            return Result.New(error, value);
        }

        protected override async Task<Core.Entities.Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            // The standard-media summary is a list of IDs. Membership decides which lookup runs;
            // for example, if the summary holds 5 and 9, ID 9 goes to the standard path and ID 12
            // goes to the user path.
            var summary = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (summary.Error != EP_Error.SC_OK)
            {
                // Both this and the on-printer variant report any summary failure as PrinterError,
                // discarding the underlying error code.
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.PrinterError, null);
            }

            var result = summary.Value.Any(o => o == emxId)
                ? await GetStandardMediaMechaParamAsync(emxId)
                : await GetUserMediaMechaParamAsync(emxId);

            return result;
        }

        protected override async Task<Core.Entities.Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var summary = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (summary.Error != EP_Error.SC_OK)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.PrinterError, null);
            }

            // Unlike GetMediaInfoIDAsync, this variant uses the user lookup that has no EMX-file
            // fallback, so media absent from the printer comes back as an error.
            var result = summary.Value.Any(o => o == emxId)
                ? await GetStandardMediaMechaParamAsync(emxId)
                : await GetUserMediaMechaParamOnPrinterAsync(emxId);

            return result;
        }

        protected override async Task<Core.Entities.Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            var standardMediaMechaParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, emxId, EP_MediaType.StandardMediaP75);

            if (standardMediaMechaParamResult.Error != EP_Error.SC_OK)
            {
                return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(standardMediaMechaParamResult.Error), null);
            }

            // Only the first element of the returned array is used for a single-ID request.
            var standardMediaMechaParam = standardMediaMechaParamResult.Value[0];
            SetStandardMediaMechaParamFromEmx(ref standardMediaMechaParam);

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.OK, standardMediaMechaParam);
        }

        protected override async Task<Core.Entities.Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var userMediaMechaParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, emxId, EP_MediaType.UserMediaP75);
            if (userMediaMechaParamResult.Error == EP_Error.SC_OK)
            {
                var userMechaParam = userMediaMechaParamResult.Value[0];
                SetVendorNameFromEmx(ref userMechaParam);

                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.OK, userMechaParam);
            }
            else if (userMediaMechaParamResult.Error == EP_Error.NotFound &&
                     EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP75 mechaParam) == EMXResult.SC_EMX_INFO_OK)
            {
                SetVendorNameFromEmx(ref mechaParam);
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.OK, mechaParam);
            }

            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(userMediaMechaParamResult.Error), null);
        }

        protected async Task<Core.Entities.Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var userMediaMechaParamResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, emxId, EP_MediaType.UserMediaP75);
            if (userMediaMechaParamResult.Error == EP_Error.SC_OK)
            {
                var userMechaParam = userMediaMechaParamResult.Value[0];
                SetVendorNameFromEmx(ref userMechaParam);

                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.OK, userMechaParam);
            }            

            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(userMediaMechaParamResult.Error), null);
        }

        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            // Only this first lookup's result decides success or failure; the results of the
            // profile and parameter lookups that follow are not checked.
            var result = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] emxInfos);
            EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] profiles);

            if (result != EMXResult.SC_EMX_INFO_OK)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.ConvertInfoError, null);
            }

            var recommendPmi = emxInfos[0].recommend_pmi;
            EMX_PROFILE_INFO_1? profileInfo = null;

            // Profiles are picked in this priority order: recommended RGB, recommended CMYK, any
            // RGB, then any CMYK, taking the first match each time. For example, with
            // recommend_pmi 3, an RGB profile with pmi 1 and a CMYK profile with pmi 3, the CMYK
            // one is chosen.
            var rgbProfiles =
                from profile in profiles
                where profile.type == PROFILE_TYPE.RGB
                select profile;
            var cmykProfiles =
                from profile in profiles
                where profile.type == PROFILE_TYPE.CMYK
                select profile;
            var recommendedRgbProfiles =
                from profile in rgbProfiles
                where profile.pmi == recommendPmi
                select profile;
            var recommendedCmykProfiles =
                from profile in cmykProfiles
                where profile.pmi == recommendPmi
                select profile;

            if (recommendedRgbProfiles.Count() > 0)
            {
                profileInfo = recommendedRgbProfiles.First();
            }
            else if (recommendedCmykProfiles.Count() > 0)
            {
                profileInfo = recommendedCmykProfiles.First();
            }
            else if (rgbProfiles.Count() > 0)
            {
                profileInfo = rgbProfiles.First();
            }
            else if (cmykProfiles.Count() > 0)
            {
                profileInfo = cmykProfiles.First();
            }

            EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP75 emxMechaParam);
            // With no profile of either type, IccProfile keeps whatever the EMX parameters already
            // held.
            if (profileInfo.HasValue)
            {
                // The path bytes are copied from index 0 without clearing, so bytes beyond a
                // shorter path stay as they were.
                profileInfo.Value.path.CopyTo(emxMechaParam.IccProfile, 0);
            }

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.OK, emxMechaParam);
        }

        public override async Task<Core.Entities.Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, uint inkDensityColor, uint inkDensityBlack, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            CPBCommon editMechaParam;

            var inkDensityInfo = new EMX_INK_DENSITY_INFO_1()
            {
                ink_density_color = inkDensityColor,
                ink_density_black = inkDensityBlack
            };

            var newEmxId = emxId;

            // Online status is checked only for on-printer media, and before any EMX file is
            // touched, so an offline printer leaves the files unchanged.
            if (isOnPrinterMedia)
            {
                var result = await PrinterIF.EP_IsOnlineAsync(_handle);
                if (result != EP_Error.SC_OK)
                {
                    return Result.New(EmxPrinterError.PrinterError);
                }
            }

            // A profile list triggers creation of a new EMX file. Its ID (emxInfoResul.id) becomes
            // newEmxId, and the EMX edits that follow use that ID.
            if (profiles != null)
            {
                var emxProfiles = profiles.Select(o => o.ToPrinterValue()).ToArray();
                var printerMechaParam = mechaParam.ToPrinterValue();

                var emxInfoResul = new EMX_INFO_1();
                OptionInfoP75 optionInfo = null;

                // The target profile type is passed in OptionInfoP75 only when one is given;
                // otherwise optionInfo stays null. GetTargetProfileType reads it back later and
                // defaults to RGB.
                if (targetProfileType.HasValue)
                {
                    optionInfo = new OptionInfoP75()
                    {
                        targetProfileType = (PROFILE_TYPE)targetProfileType.Value
                    };
                }
                
                var result = EmxSdk.CreateEMXFile(Series, emxId, EMX_CREATE_TYPE.P75, (MechaParamP75)printerMechaParam, emxProfiles, emxProfiles.Length, optionInfo,
                                                  out emxInfoResul);
                if (result != EMXResult.SC_EMX_INFO_OK)
                {
                    return Result.New(EmxPrinterError.EditMediaError);
                }

                // Parameters are read back from the newly created file so that editMechaParam
                // reflects what the SDK stored, including the profile GetEmxMechaParam picked.
                var mechaParamResult = GetEmxMechaParam(emxInfoResul.id);
                if (targetProfileType.HasValue && mechaParamResult.Value is MechaParamP75 param)
                {
                    var fileInfo = profiles.FirstOrDefault(o => o.Type == targetProfileType);
                    if (fileInfo != null)
                    {
                        // The buffer is cleared before copying because a shorter UTF-8 path would
                        // otherwise leave the tail of the previously chosen path behind.
                        Array.Clear(param.IccProfile, 0, param.IccProfile.Length);
                        Encoding.UTF8.GetBytes(fileInfo.Path).CopyTo(param.IccProfile, 0);

                        LoggerService.GetLogger().Info($"Profile: {fileInfo.Path}");
                    }
                }

                // This error check comes after the profile override on purpose: the override only
                // runs when Value is MechaParamP75, so a failed read never reaches it.
                if (mechaParamResult.Error != EmxPrinterError.OK)
                {
                    return Result.New(mechaParamResult.Error);
                }

                editMechaParam = mechaParamResult.Value;
                newEmxId = emxInfoResul.id;
            }
            else
            {
                // Without new profiles, the current ICC profile is copied from the EMX file onto
                // the caller's info object. This keeps converting the caller's parameters from
                // overwriting the stored profile.
                var currentMechaParamResult = GetEmxMechaParam(emxId);
                if (currentMechaParamResult.Error != EmxPrinterError.OK) {
                    return Result.New(currentMechaParamResult.Error);
                }

                if (mechaParam is PrinterMediaInfoP75 printerInfo &&
                    currentMechaParamResult.Value is MechaParamP75 printerParam )
                {
                    var printerMechaParam = printerParam.ToAppValue();
                    printerInfo.IccProfile = printerMechaParam.IccProfile;
                }

                editMechaParam = mechaParam.ToPrinterValue();
            }

            // The profile set is re-read from newEmxId and handed back unchanged to EditEMXFile,
            // so this step changes only the parameters and ink densities.
            if (EmxSdk.GetEMXInfo(Series, newEmxId, out EMX_PROFILE_INFO_1[] currentEmxProfiles) != EMXResult.SC_EMX_INFO_OK)
            {
                // EMX failures still return the media ID alongside the error so callers can
                // identify which media failed.
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditMediaParamError, editMechaParam.MediaID);
            }
            if (EmxSdk.EditEMXFile(Series, newEmxId, editMechaParam, inkDensityInfo, currentEmxProfiles, out var emxInfoResul2) != EMXResult.SC_EMX_INFO_OK)
            {
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditMediaParamError, editMechaParam.MediaID);
            }

            if (isOnPrinterMedia)
            {
                // The printer is probed with the original emxId, not newEmxId. If it has no such
                // user media, the edit counts as done and OK is returned without writing to the
                // printer.
                var result0 = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP75>(_handle, emxId, EP_MediaType.UserMediaP75);
                if (result0.Error != EP_Error.SC_OK)
                {
                    return Result.New<EmxPrinterError, uint?>(EmxPrinterError.OK, editMechaParam.MediaID);
                }

                // The printer-side write uses the original emxId. Its result is the only printer
                // error this method passes through after the EMX edits have already been saved.
                var result = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, editMechaParam);
                return Result.New<EmxPrinterError, uint?>(ToEmxPrinterError(result), editMechaParam.MediaID);
            }

            return Result.New<EmxPrinterError, uint?>(EmxPrinterError.OK, editMechaParam.MediaID);
        }

        public PROFILE_TYPE GetTargetProfileType(uint mediaID)
        {
            // When the option info cannot be read, RGB is the default, matching GetEmxMechaParam's
            // preference for RGB profiles.
            if (EmxSdk.GetEMXInfo(Series, mediaID, out OptionInfoP75 options) != EMXResult.SC_EMX_INFO_OK)
            {
                return PROFILE_TYPE.RGB;
            }

            return options.targetProfileType;
        }
    }
}
