/*
 * Gives the P205 printer model its media handling by joining two sources: the printer, reached
 * through PrinterIF with the shared _handle, and local EMX media files, read and written through
 * EmxSdk keyed by Series and a media ID. Reads take parameters from the printer first and then
 * overlay or fill them from the EMX file: standard media takes most fields from the file, and user
 * media takes only the vendor. A media ID counts as standard only when it appears in the printer's
 * standard media summary. Edits first create or update the EMX file, and only then push the
 * parameters to the printer when the media lives there.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Printers.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Printers
{
    /// <summary>
    /// Each lookup asks for the P205 media types and casts results to MechaParamP205, so it relies
    /// on the base class for the handle, Series and error mapping.
    /// </summary>
    public class EmxPrinterP205 : EmxPrinter
    {
        public override string QueryParam => "scp205xx";

        public override string EmxSeries => SCP20500;

        public EmxPrinterP205(string name, string series, string serial) : base(name, series, serial)
        { }

        /// <summary>
        /// Reports a PS unit only when the first status option entry has PS_option equal to 1. Any
        /// communication error reads as false, not as a failure.
        /// </summary>
        public async Task<bool> HasPSUnitAsync()
        {
            var result = await PrinterIF.EP_GetStatusOptionAsync(_handle);
            if (result.Error == EP_Error.OK && result.Value.First().PS_option == 1)
            {
                return true;
            }
            return false;
        }

        protected override MediaRecord CreateMediaRecord(
            CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            // User media is flagged as the inverse of isStandardMedia, so the base class sees the
            // same media under the opposite flag.
            var mtType = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);

            // Only P205 mechanical parameters produce a record. Any other CPBCommon subtype falls
            // through and yields null, which callers must handle.
            switch (mechaParam)
            {
                case MechaParamP205 p205:
                    return new P205.MediaRecordP205(emxInfo, p205, mtType);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Replaces the printer's standard media parameters with those in the EMX file when one
        /// exists for the ID. The printer-supplied media name is copied into the file's record
        /// first, so only the name survives from the printer. If the file is missing, the printer's
        /// values are left untouched.
        /// </summary>
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP205 standardMechaParam)
        {
            if (EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out MechaParamP205 mechaParamP205) == EMXResult.OK)
            {
                standardMechaParam.MediaName.CopyTo(mechaParamP205.MediaName, 0);
                standardMechaParam = mechaParamP205;
            }
        }

        /// <summary>
        /// Unlike standard media, user media keeps every printer field and takes only Vendor from
        /// the EMX file. Nothing changes when no file exists.
        /// </summary>
        protected void SetVendorNameFromEmx(ref MechaParamP205 userMechaParam)
        {
            if (EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out MechaParamP205 mechaParamP205) == EMXResult.OK)
            {
                userMechaParam.Vendor = mechaParamP205.Vendor;                          //vendor was stored in EMXInfo
            }
        }

        protected async override Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // Passing uint.MaxValue as the ID asks for the whole standard media list instead of a
            // single entry.
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(
                _handle, uint.MaxValue, EP_MediaType.StandardMediaP205);

            if (result.Error == EP_Error.OK)
            {
                for (var i = 0; i < result.Value.Length; i++)
                {
                    // The EMX overlay below replaces the whole struct, so the genuine media flag
                    // from the printer is saved here and restored afterwards.
                    var isGenuineMedia = result.Value[i].IsPrintersGenuineMedia;
                    SetStandardMediaMechaParamFromEmx(ref result.Value[i]);
                    result.Value[i].IsPrintersGenuineMedia = isGenuineMedia;
                }
            }

            // On error the array is still passed through, so callers must check the error before
            // using the value.
            return Result.New(ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
        }

        protected async override Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(
                _handle, uint.MaxValue, EP_MediaType.UserMediaP205);

            if (result.Error == EP_Error.OK)
            {
                for (var i = 0; i < result.Value.Length; i++)
                {
                    SetVendorNameFromEmx(ref result.Value[i]);
                }
            }

            return Result.New(ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
        }

        /// <summary>
        /// Sorts the ID by the printer's standard summary. For example, if the summary holds 10 and
        /// 11, ID 11 is read as standard and ID 40 as user media. A failed summary read always
        /// reports CommunicateFailed, whatever the printer error was.
        /// </summary>
        protected async override Task<Result<EmxPrinterError, CPBCommon>>
            GetMediaInfoIDAsync(uint emxId)
        {
            var oResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (oResult.Error != EP_Error.OK)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.CommunicateFailed, null);
            }

            Result<EmxPrinterError, CPBCommon> result;
            if (oResult.Value.Any(o => o == emxId))
            {
                result = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                result = await GetUserMediaMechaParamAsync(emxId);
            }

            return result;
        }

        /// <summary>
        /// Same split as GetMediaInfoIDAsync, but user media must exist on the printer. A NotFound
        /// there is returned as an error instead of falling back to the local EMX file.
        /// </summary>
        protected async override Task<Result<EmxPrinterError, CPBCommon>>
            GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var oResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (oResult.Error != EP_Error.OK)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.CommunicateFailed, null);
            }

            Result<EmxPrinterError, CPBCommon> result;
            if (oResult.Value.Any(o => o == emxId))
            {
                result = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                result = await GetUserMediaMechaParamOnPrinterAsync(emxId);
            }

            return result;
        }

        protected async override Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle, emxId, EP_MediaType.StandardMediaP205);
            if (result.Error != EP_Error.OK)
            {
                return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(result.Error), null);
            }

            // Only the first returned entry is used for a single ID.
            var standardMechaParamP205 = result.Value[0];
            SetStandardMediaMechaParamFromEmx(ref standardMechaParamP205);

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, standardMechaParamP205);
        }

        protected async override Task<Result<EmxPrinterError, CPBCommon>>
            GetUserMediaMechaParamAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle, emxId, EP_MediaType.UserMediaP205);

            if (result.Error == EP_Error.OK)
            {
                var value = result.Value[0];
                SetVendorNameFromEmx(ref value);

                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, value);
            }
            else if (result.Error == EP_Error.NotFound)
            {
                if (EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP205 userMechaParamP205) == EMXResult.OK)
                {
                    SetVendorNameFromEmx(ref userMechaParamP205);
                    return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, userMechaParamP205);
                }
            }

            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(result.Error), null);
        }

        protected async Task<Result<EmxPrinterError, CPBCommon>>
            GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(
                _handle, emxId, EP_MediaType.UserMediaP205);
            if (result.Error == EP_Error.OK)
            {
                var value = result.Value[0];
                SetVendorNameFromEmx(ref value);

                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, value);
            }

            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(result.Error), null);
        }

        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            //parameters
            var result = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] emxInfo);
            // Only the first read, of the EMX_INFO_1 data, decides success. The profile and
            // parameter reads don't change the returned error.
            if (result != EMXResult.OK)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.SDKError, null);
            }
            EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] profileInfo);
            var info = emxInfo[0];

            EMX_PROFILE_INFO_1? profile = null;
            // Picks the colour profile to show as the ICC profile. It prefers a CMYK2RGB profile
            // whose pmi equals the media's recommended pmi, and otherwise takes the first CMYK2RGB
            // profile. For example, with CMYK2RGB profiles at pmi 1 and 2 and recommend_pmi 2, the
            // pmi 2 entry wins. If no CMYK2RGB profile exists, IccProfile stays as it was read
            // from the file.
            var matchProfile = profileInfo.Where(
                o => o.type == PROFILE_TYPE.CMYK2RGB);
            var matchProfileWithRadius = matchProfile.Where(o => o.pmi == info.recommend_pmi);
            if (matchProfileWithRadius.Count() > 0)
            {
                profile = matchProfileWithRadius.First();
            }
            else if (matchProfile.Count() > 0)
            {
                profile = matchProfile.First();
            }

            _ = EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP205 tempParam);
            if (profile != null)
                profile.Value.path.CopyTo(tempParam.IccProfile, 0);

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Success, tempParam);
        }

        public async override Task<Result<EmxPrinterError, uint?>>
            EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam,
            uint inkDensityColor, uint inkDensityBlack,
            IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType,
            bool isOnPrinterMedia)
        {
            var inkDenInfo = new EMX_INK_DENSITY_INFO_1()
            {
                ink_density_color = inkDensityColor,
                ink_density_black = inkDensityBlack,
            };

            // The result ID starts as the given ID. It changes only when a new EMX file is created
            // from profiles.
            uint outMediaID = emxId;
            // Checks that the printer is online before any file is created or edited, so an
            // offline printer leaves the local files unchanged.
            if (isOnPrinterMedia)
            {
                var isOnline = await PrinterIF.EP_IsOnlineAsync(_handle);
                if (isOnline != EP_Error.OK)
                {
                    return (Result<EmxPrinterError, uint?>)Result.New(EmxPrinterError.CommunicateFailed);
                }
            }

            CPBCommon editEmxParam;

            // With profiles supplied, a new EMX file is built from the edited parameters and
            // profiles, and later steps work on the new file's ID. Without profiles, the existing
            // file for emxId is edited in place.
            if (profiles != null)
            {
                var profileArray = profiles.Select(o => o.ToPrinterValue()).ToArray();
                var mechaInfo = mechaParam.ToPrinterValue();
                // Options stay at their default when no target type is given. Otherwise they carry
                // that type into the created file.
                OptionInfoP205 options = default;
                if (targetProfileType != null)
                {
                    options = new OptionInfoP205
                    {
                        targetProfileType = targetProfileType.Value,
                    };
                }

                if (EmxSdk.CreateEMXFile(Series, emxId, EMX_CREATE_TYPE.P205, (MechaParamP205)mechaInfo,
                    profileArray, profileArray.Length, options, out EMX_INFO_1 data) != EMXResult.OK)
                {
                    return (Result<EmxPrinterError, uint?>)Result.New(EmxPrinterError.EmxFileError);
                }

                var emxParam = GetEmxMechaParam(data.id);
                if (targetProfileType != null)
                {
                    if (emxParam.Value is MechaParamP205 createdParam)
                    {
                        var profile = profiles.FirstOrDefault(
                            o => o.Type == targetProfileType.Value);
                        if (profile != null)
                        {
                            // The buffer is cleared before the path is copied in. Without this, a
                            // shorter UTF-8 path would keep trailing bytes from the previous
                            // profile path. A path longer than the buffer makes CopyTo throw.
                            Array.Clear(createdParam.IccProfile, 0, createdParam.IccProfile.Length);
                            System.Text.Encoding.UTF8.GetBytes(profile.Path).CopyTo(createdParam.IccProfile, 0);
                            LoggerService.GetLogger().Info($"Profile: {profile.Path}");
                        }
                    }
                }

                if (emxParam.Error != EmxPrinterError.Success)
                {
                    return (Result<EmxPrinterError, uint?>)Result.New(emxParam.Error);
                }
                editEmxParam = emxParam.Value;
                outMediaID = data.id;
            }
            else
            {
                var emxParam = GetEmxMechaParam(emxId);
                if (emxParam.Error != EmxPrinterError.Success)
                {
                    return (Result<EmxPrinterError, uint?>)Result.New(emxParam.Error);
                }

                // Copies the file's current ICC profile into the edited parameters, so an edit
                // without new profiles keeps the profile already assigned.
                if (mechaParam is P205.PrinterMediaInfoP205 p205MediaInfo)
                {
                    if (emxParam.Value is MechaParamP205 originalCmy)
                    {
                        var cmyAppValue = originalCmy.ToAppValue();
                        p205MediaInfo.IccProfile = cmyAppValue.IccProfile;
                    }
                }

                editEmxParam = mechaParam.ToPrinterValue();
            }

            //edit
            if (EmxSdk.GetEMXInfo(Series, outMediaID, out EMX_PROFILE_INFO_1[] outProfiles) != EMXResult.OK)
            {
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditEmxFileError, editEmxParam.MediaID);
            }
            if (EmxSdk.EditEMXFile(Series, outMediaID, editEmxParam, inkDenInfo, outProfiles, out EMX_INFO_1 editData) != EMXResult.OK)
            {
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditEmxFileError, editEmxParam.MediaID);
            }

            // The printer is updated under the original emxId, after the file edit has succeeded.
            if (isOnPrinterMedia)
            {
                var medias = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(
                    _handle, emxId, EP_MediaType.UserMediaP205);
                // When the printer holds no user media with this ID, the file edit stands and the
                // call reports success without writing to the printer.
                if (medias.Error != EP_Error.OK)
                {
                    return Result.New<EmxPrinterError, uint?>(EmxPrinterError.Success, editEmxParam.MediaID);
                }

                var result = await PrinterIF.EP_EditMediaInfoIDAsync(
                    _handle, emxId, editEmxParam);
                return Result.New<EmxPrinterError, uint?>(ToEmxPrinterError(result), editEmxParam.MediaID);
            }
            else
            {
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.Success, editEmxParam.MediaID);
            }
        }

        /// <summary>
        /// Falls back to RGB when the file's P205 options can't be read, for example when no EMX
        /// file exists for the ID.
        /// </summary>
        public PROFILE_TYPE GetTargetProfileType(uint mediaID)
        {
            if (EmxSdk.GetEMXInfo(Series, mediaID, out OptionInfoP205 result) != EMXResult.OK)
            {
                return PROFILE_TYPE.RGB;
            }

            return result.targetProfileType;
        }
    }
}
