/*
 * Represents a printer of the P85 family. It maps the Series string to a query token and a series
 * constant, and reads standard and user media parameters from the printer through PrinterIF,
 * filling them in from local EMX data that EmxSdk.GetEMXInfo looks up by Series and media ID.
 * Lookups by ID first fetch the printer's standard-media ID summary to decide which path to take.
 * Editing builds the parameters, either by creating an EMX file from supplied profiles or by
 * converting the app's values. It then writes them with EditEMXFile and, when asked, pushes them
 * to the printer if the printer already holds that user media. Every printer call passes the
 * inherited _handle, and every EMX lookup passes the inherited Series.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MediaAssistant.Printers
{
    public class EmxPrinterP85 : EmxPrinter
    {
        /// <summary>
        /// Maps Series to the token used in queries. Any Series not listed, including null, takes
        /// the default branch and yields "sct77xxDM", the same as SCT7700DM.
        /// </summary>
        public override string QueryParam
        {
            get
            {
                switch (Series)
                {
                    case EmxPrinter.SCP8500D:
                        return "scp85xxD";
                    case EmxPrinter.SCP6500:
                        return "scp65xx";
                    case EmxPrinter.SCP6500D:
                        return "scp65xxD";
                    case EmxPrinter.SCT7700D:
                        return "sct77xxD";
                    case EmxPrinter.SCT3700:
                        return "sct37xx";
                    case EmxPrinter.SCT3700D:
                        return "sct37xxD";
                    case EmxPrinter.SCT5700D:
                        return "sct57xxD";
                    case EmxPrinter.SCP8500DL:
                        return "scp85xxDL";
                    case EmxPrinter.SCT7700DL:
                        return "sct77xxDL";
                    case EmxPrinter.SCT5700DM:
                        return "sct57xxDM";
                    case EmxPrinter.SCP8500DM:
                        return "scp85xxDM";
                    case EmxPrinter.SCT7700DM:
                    default:
                        return "sct77xxDM";
                }
            }
        }
        /// <summary>
        /// Returns the EmxPrinter constant equal to Series. An unknown Series is normalised to
        /// SCT7700DM, so this never returns a value outside the listed constants.
        /// </summary>
        public override string EmxSeries
        {
            get
            {
                switch (Series)
                {
                    case EmxPrinter.SCP8500D:
                        return EmxPrinter.SCP8500D;
                    case EmxPrinter.SCP6500:
                        return EmxPrinter.SCP6500;
                    case EmxPrinter.SCP6500D:
                        return EmxPrinter.SCP6500D;
                    case EmxPrinter.SCT7700D:
                        return EmxPrinter.SCT7700D;
                    case EmxPrinter.SCT3700:
                        return EmxPrinter.SCT3700;
                    case EmxPrinter.SCT3700D:
                        return EmxPrinter.SCT3700D;
                    case EmxPrinter.SCT5700D:
                        return EmxPrinter.SCT5700D;
                    case EmxPrinter.SCP8500DL:
                        return EmxPrinter.SCP8500DL;
                    case EmxPrinter.SCT7700DL:
                        return EmxPrinter.SCT7700DL;
                    case EmxPrinter.SCT5700DM:
                        return EmxPrinter.SCT5700DM;
                    case EmxPrinter.SCP8500DM:
                        return EmxPrinter.SCP8500DM;
                    case EmxPrinter.SCT7700DM:
                    default:
                        return EmxPrinter.SCT7700DM;
                }
            }
        }

        public EmxPrinterP85(string name, string series, string serial)
            : base(name, series, serial)
        {
        }

        /// <summary>
        /// PS Unit 接続状態を返す
        /// </summary>
        public async Task<bool> HasPSUnitAsync()
        {
            // Because the operator short-circuits, Value is only read when the call succeeded, and
            // only the first status entry is checked; a PS_option of 1 counts as connected.
            var result = await EmxPrinter.PrinterIF.EP_GetStatusOptionAsync(_handle);
            return (result.Error == MediaAssistant.Printers.SDK.EP_Error.NoError) && (result.Value.First().PS_option == 1);
        }
        protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            // The flag is the negation of isStandardMedia, so it is true for user media.
            var type = this.GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);

            // Only P85 parameters produce a record; any other CPBCommon subtype yields null, which
            // callers have to handle.
            if (mechaParam is MechaParamP85 mechaParamP85)
            {
                return new MediaAssistant.Printers.P85.MediaRecordP85(emxInfo, mechaParamP85, type);
            }
            return null;
        }
        /// <summary>
        /// Replaces the printer-reported record with the full record from the local EMX data for
        /// the same MediaID, but first copies the printer's MediaName bytes into it so the name
        /// shown on the printer survives. If the EMX lookup fails, the argument is left untouched.
        /// </summary>
        protected void SetStandardMediaMechaParamFromEmx(ref MediaAssistant.Printers.SDK.MechaParamP85 standardMechaParam)
        {
            MediaAssistant.Printers.SDK.MechaParamP85 emxMechaParam;

            if (MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out emxMechaParam) == EMXResult.OK)
            {
                // The copy has to happen before the reassignment below, because afterwards the
                // printer's name buffer is no longer reachable.
                standardMechaParam.MediaName.CopyTo(emxMechaParam.MediaName, 0);
                standardMechaParam = emxMechaParam;
            }
        }
        /// <summary>
        /// Unlike the standard-media helper, this keeps every printer-reported field and takes only
        /// Vendor from the EMX data; if the lookup fails, Vendor stays as the printer gave it.
        /// </summary>
        protected void SetVendorNameFromEmx(ref MediaAssistant.Printers.SDK.MechaParamP85 userMechaParam)
        {
            MediaAssistant.Printers.SDK.MechaParamP85 emxMechaParam;

            if (MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out emxMechaParam) == EMXResult.OK)
            {
                userMechaParam.Vendor = emxMechaParam.Vendor;
            }
        }
        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // Passes uint.MaxValue where the single-item calls pass a media ID, and the result is
            // treated as the whole list of standard media.
            var result = await EmxPrinter.PrinterIF.EP_GetMediaInfoIDAsync<MediaAssistant.Printers.SDK.MechaParamP85>(_handle, uint.MaxValue, MediaAssistant.Printers.SDK.EP_MediaType.StandardMediaP85);
            if (result.Error == MediaAssistant.Printers.SDK.EP_Error.NoError)
            {
                for (int i = 0; i < result.Value.Length; ++i)
                {
                    // Passing by ref lets the helper swap the array slot for the EMX-derived
                    // object instead of changing a local copy of the reference.
                    SetStandardMediaMechaParamFromEmx(ref result.Value[i]);
                }
            }

            // The array is returned alongside the mapped error even when the call failed, so
            // callers must check Error before using Value.
            return Result.New(EmxPrinter.ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            // Same list request as for standard media, but with the user media type, and each
            // entry only gets its Vendor refreshed.
            var result = await EmxPrinter.PrinterIF.EP_GetMediaInfoIDAsync<MediaAssistant.Printers.SDK.MechaParamP85>(_handle, uint.MaxValue, MediaAssistant.Printers.SDK.EP_MediaType.UserMediaP85);
            if(result.Error == MediaAssistant.Printers.SDK.EP_Error.NoError)
            {
                for (int i = 0; i < result.Value.Length; ++i)
                {
                    SetVendorNameFromEmx(ref result.Value[i]);
                }
            }
            
            return Result.New(EmxPrinter.ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            // Decides between standard and user media by whether the ID appears in the printer's
            // standard-media summary.
            var idResult = await EmxPrinter.PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if(idResult.Error != MediaAssistant.Printers.SDK.EP_Error.NoError)
            {
                // A failed summary is reported as Unknown rather than as the mapped SDK error.
                return Result.New(EmxPrinterError.Unknown, default(CPBCommon));
            }

            // For example, with a summary of {1, 2, 3}, ID 2 takes the standard path and ID 5
            // takes the user path.
            if (idResult.Value.Any(o => o == emxId))
            {
                //Standard
                return await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                //User
                return await GetUserMediaMechaParamAsync(emxId);
            }
        }

        /// <summary>
        /// Same dispatch as GetMediaInfoIDAsync, but the user path has no local-EMX fallback, so
        /// user media missing from the printer comes back as an error.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var idResult = await EmxPrinter.PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (idResult.Error != MediaAssistant.Printers.SDK.EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.Unknown, default(CPBCommon));
            }

            if (idResult.Value.Any(o => o == emxId))
            {
                //Standard
                return await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                //User
                return await GetUserMediaMechaParamOnPrinterAsync(emxId);
            }
        }
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            // Fetches the single standard entry for emxId and uses only its first element.
            var result = await EmxPrinter.PrinterIF.EP_GetMediaInfoIDAsync<MediaAssistant.Printers.SDK.MechaParamP85>(_handle, emxId, MediaAssistant.Printers.SDK.EP_MediaType.StandardMediaP85);
            if (result.Error != MediaAssistant.Printers.SDK.EP_Error.NoError)
            {
                return Result.New(EmxPrinter.ToEmxPrinterError(result.Error), default(CPBCommon));
            }
            var standardMechaParam = result.Value[0];
            // The returned record carries the EMX data with the printer's media name.
            SetStandardMediaMechaParamFromEmx(ref standardMechaParam);

            return Result.New(EmxPrinterError.NoError, standardMechaParam as CPBCommon);
        }

        /// <summary>
        /// For user media, a NotFound answer from the printer falls back to the local EMX record
        /// for the same ID, so media that exists only as an EMX file still resolves.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var result = await EmxPrinter.PrinterIF.EP_GetMediaInfoIDAsync<MediaAssistant.Printers.SDK.MechaParamP85>(_handle, emxId, MediaAssistant.Printers.SDK.EP_MediaType.UserMediaP85);
            if (result.Error == MediaAssistant.Printers.SDK.EP_Error.NoError)
            {
                var userMechaParam = result.Value[0];
                SetVendorNameFromEmx(ref userMechaParam);
                return Result.New(EmxPrinterError.NoError, userMechaParam as CPBCommon);
            }
            else if (result.Error == MediaAssistant.Printers.SDK.EP_Error.NotFound)
            {
                MediaAssistant.Printers.SDK.MechaParamP85 emxMechaParam;
                if (MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, emxId, out emxMechaParam) == EMXResult.OK)
                {
                    // The vendor is read from the same EMX lookup that produced this record.
                    SetVendorNameFromEmx(ref emxMechaParam);
                    return Result.New(EmxPrinterError.NoError, emxMechaParam as CPBCommon);
                }
            }

            // Reached for errors other than NotFound, or when the EMX fallback also fails; the
            // printer's original error is the one that gets mapped.
            return Result.New(EmxPrinter.ToEmxPrinterError(result.Error), default(CPBCommon));
        }

        /// <summary>
        /// Printer-only variant of the user media lookup, used when the caller needs what is
        /// actually stored on the printer.
        /// </summary>
        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var result = await EmxPrinter.PrinterIF.EP_GetMediaInfoIDAsync<MediaAssistant.Printers.SDK.MechaParamP85>(_handle, emxId, MediaAssistant.Printers.SDK.EP_MediaType.UserMediaP85);
            if (result.Error == MediaAssistant.Printers.SDK.EP_Error.NoError)
            {
                var userMechaParam = result.Value[0];
                SetVendorNameFromEmx(ref userMechaParam);
                return Result.New(EmxPrinterError.NoError, userMechaParam as CPBCommon);
            }
            return Result.New(EmxPrinter.ToEmxPrinterError(result.Error), default(CPBCommon));
        }

        /// <summary>
        /// Builds a P85 parameter set purely from local EMX data. GetEMXInfo is called three times
        /// with different out types to get the info entries, the profile entries and the mechanical
        /// parameters for the same ID.
        /// </summary>
        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            MediaAssistant.Printers.SDK.EMX_INFO_1[] emxInfoList;
            var result = MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, emxId, out emxInfoList);
            if (result != EMXResult.OK)
            {
                // Only a failure of the first lookup is reported, as GetMedia.
                return Result.New(EmxPrinterError.GetMedia, default(CPBCommon));
            }
            MediaAssistant.Printers.SDK.EMX_PROFILE_INFO_1[] profileInfoList;
            MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, emxId, out profileInfoList);

            //Search recommended profile
            var info = emxInfoList[0];
            var recommendPmi = info.recommend_pmi;

            MediaAssistant.Printers.SDK.EMX_PROFILE_INFO_1? profileInfo = null;
            // Only CMYK2RGB profiles are candidates. The one whose pmi equals recommend_pmi wins,
            // otherwise the first CMYK2RGB profile is used. For example, with [(RGB, pmi 2),
            // (CMYK2RGB, pmi 1), (CMYK2RGB, pmi 2)] and a recommend_pmi of 2, the third entry is
            // chosen; with a recommend_pmi of 7, the second entry is chosen.
            var filteredProfiles = profileInfoList.Where(o => o.type == MediaAssistant.Printers.SDK.PROFILE_TYPE.CMYK2RGB);

            var recommends = filteredProfiles.Where(o => o.pmi == recommendPmi);
            if(recommends.Count() > 0)
            {
                profileInfo = recommends.First();
            }
            else if(filteredProfiles.Count() > 0)
            {
                profileInfo = filteredProfiles.First();
            }

            MediaAssistant.Printers.SDK.MechaParamP85 mechaParam;
            MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, emxId, out mechaParam);
            if (profileInfo != null)
            {
                var profile = profileInfo.Value;
                // The path bytes overwrite IccProfile from index 0 without clearing the rest of
                // the buffer. When no candidate exists, IccProfile stays as the EMX data gave it.
                profile.path.CopyTo(mechaParam.IccProfile, 0);
            }

            return Result.New(EmxPrinterError.NoError, mechaParam as CPBCommon);
        }
        /// <summary>
        /// With profiles, a new EMX file is created and its parameters are read back; without them,
        /// the caller's parameters are used but the existing ICC profile is preserved. Both
        /// branches then rewrite the EMX file for emxId and may push the result to the printer.
        /// </summary>
        public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(
            uint emxId, MechaParamInfoBase mechaParam, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            MediaAssistant.Printers.SDK.CPBCommon mechaParamP85;
            if (profiles != null)
            {
                var profileInfoArray = profiles.Select(o => MediaAssistant.Printers.Entities.SdkValueConverter.ToPrinterValue(o)).ToArray();
                var emxMechaParam = MediaAssistant.Printers.Entities.SdkValueConverter.ToPrinterValue(mechaParam);
                MediaAssistant.Printers.SDK.OptionInfoP85 option = null;
                if (targetProfileType.HasValue)
                {
                    // The cast converts the app enum to the SDK enum by numeric value.
                    option = new MediaAssistant.Printers.SDK.OptionInfoP85()
                    {
                        targetProfileType = (MediaAssistant.Printers.SDK.PROFILE_TYPE)targetProfileType.Value,
                    };
                }
                MediaAssistant.Printers.SDK.EMX_INFO_1 createResult;
                var ret = MediaAssistant.Printers.SDK.EmxSdk.CreateEMXFile(Series, emxId, MediaAssistant.Printers.SDK.EMX_CREATE_TYPE.P85, (MediaAssistant.Printers.SDK.MechaParamP85)emxMechaParam, profileInfoArray, profileInfoArray.Length, option, out createResult);
                if (ret != MediaAssistant.Printers.SDK.EMXResult.OK)
                {
                    return Result.New(EmxPrinterError.Unknown, default(uint?));
                }
                // Reads the created file back by the ID that CreateEMXFile reports, so IccProfile
                // holds the recommended-profile choice made in GetEmxMechaParam.
                var emxIdResult = GetEmxMechaParam(createResult.id);
                if (targetProfileType.HasValue)
                {
                    if (emxIdResult.Value is MediaAssistant.Printers.SDK.MechaParamP85 emxMechaParamP85)
                    {
                        // Uses the first supplied profile of the requested type; if there is none,
                        // the recommended profile chosen on read-back stays in place.
                        var profile = profiles.FirstOrDefault<IccProfileInfo>(o => o.Type == targetProfileType.Value);
                        if (profile != null)
                        {
                            // The whole buffer is zeroed first so that a shorter path leaves no
                            // trailing bytes from the previous one.
                            Array.Clear(emxMechaParamP85.IccProfile, 0, emxMechaParamP85.IccProfile.Length);
                            Encoding.UTF8.GetBytes(profile.Path).CopyTo(emxMechaParamP85.IccProfile, 0);
                            Core.Services.LoggerService.LoggerService.GetLogger().Info($"Profile: {profile.Path}");
                        }
                    }
                }
                // The profile override above runs before this check, but on error only the error
                // is returned.
                if (emxIdResult.Error != EmxPrinterError.NoError)
                {
                    return Result.New(emxIdResult.Error, default(uint?));
                }
                mechaParamP85 = emxIdResult.Value;
            }
            else
            {
                var emxIdResult = GetEmxMechaParam(emxId);
                if (emxIdResult.Error != EmxPrinterError.NoError)
                {
                    return Result.New(emxIdResult.Error, default(uint?));
                }
                // Copies the current ICC profile from the EMX file into the app-side object before
                // conversion, so an edit without profiles does not replace the stored profile.
                if (mechaParam is MediaAssistant.Printers.P85.PrinterMediaInfoP85 printerMediaInfoP85)
                {
                    if(emxIdResult.Value is MediaAssistant.Printers.SDK.MechaParamP85 emxMechaParam)
                    {
                        var emxP85 = MediaAssistant.Printers.Entities.SdkValueConverter.ToAppValue(emxMechaParam);
                        printerMediaInfoP85.IccProfile = emxP85.IccProfile;
                    }
                }
                mechaParamP85 = MediaAssistant.Printers.Entities.SdkValueConverter.ToPrinterValue(mechaParam);
            }

            MediaAssistant.Printers.SDK.EMX_PROFILE_INFO_1[] profileInfoList;
            // The following steps use emxId, not the ID reported by CreateEMXFile.
            if (MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, emxId, out profileInfoList) != EMXResult.OK)
            {
                // Failures from here on are reported as CreateMedia, but they still return the
                // MediaID so the caller can identify the media.
                return Result.New(EmxPrinterError.CreateMedia, (uint?)mechaParamP85.MediaID);
            }

            MediaAssistant.Printers.SDK.EMX_INFO_1 editResult;
            var ret2 = MediaAssistant.Printers.SDK.EmxSdk.EditEMXFile(Series, emxId, mechaParamP85, profileInfoList, out editResult);
            if (ret2 != MediaAssistant.Printers.SDK.EMXResult.OK)
            {
                return Result.New(EmxPrinterError.CreateMedia, (uint?)mechaParamP85.MediaID);
            }

            // The printer is only updated when it already holds user media with this ID; if that
            // lookup fails, the method returns NoError without writing to the printer.
            if (isOnPrinterMedia)
            {
                var getResult = await EmxPrinter.PrinterIF.EP_GetMediaInfoIDAsync<MediaAssistant.Printers.SDK.MechaParamP85>(_handle, emxId, MediaAssistant.Printers.SDK.EP_MediaType.UserMediaP85);
                if (getResult.Error == MediaAssistant.Printers.SDK.EP_Error.NoError)
                {

                    var error = await EmxPrinter.PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, mechaParamP85);
                    return Result.New(EmxPrinter.ToEmxPrinterError(error), (uint?)mechaParamP85.MediaID);
                }
            }
            return Result.New(EmxPrinterError.NoError, (uint?)mechaParamP85.MediaID);
        }


        /// <summary>
        /// Reads the target profile type stored in the EMX option data for the media, and falls
        /// back to RGB when the lookup fails.
        /// </summary>
        public MediaAssistant.Printers.SDK.PROFILE_TYPE GetTargetProfileType(uint mediaID)
        {
            MediaAssistant.Printers.SDK.OptionInfoP85 option;
            if (MediaAssistant.Printers.SDK.EmxSdk.GetEMXInfo(Series, mediaID, out option) != EMXResult.OK)
            {
                return MediaAssistant.Printers.SDK.PROFILE_TYPE.RGB;
            }
            return option.targetProfileType;
        }
    }
}
