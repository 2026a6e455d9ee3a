/*
 * Adapts the shared EMX printer base to the P85 family. It maps the printer's series to query and
 * file series strings, reads standard and user media settings from the printer through PrinterIF,
 * and overlays values from the EMX files read through EmxSdk. Standard media take almost all of
 * their settings from the EMX file, while user media take only the vendor name from it. Lookups by
 * ID first ask the printer for its standard media ID list to decide which path to take.
 * EditMediaAsync runs its steps in a fixed order (an optional create, then a reread, the file edit
 * and the printer write), and each step feeds the media ID and parameters of the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MediaAssistant.Core;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Entities.Enums;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P85;
using Sdk = MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers
{
	/// <summary> プリンタP85のEMX情報クラス </summary>
	public class EmxPrinterP85 : EmxPrinter
	{
		/// <summary>紙種検索用のパラメータ（プリンタシリーズ毎に異なるため）</summary>
		public override string QueryParam
		{
			get
			{
				// Any series that no case matches, including an unknown or empty one, falls
				// through to the last case, so the query string is never null.
				switch (Series)
				{
					case SCP8500D: return "scp85xxD";
					case SCT7700D: return "sct77xxD";
					case SCP6500: return "scp65xx";
					case SCP6500D: return "scp65xxD";
					case SCT3700: return "sct37xx";
					case SCT3700D: return "sct37xxD";
					case SCT5700D: return "sct57xxD";
					case SCP8500DL: return "scp85xxDL";
					case SCT7700DL: return "sct77xxDL";
					case SCT5700DM: return "sct57xxDM";
					case SCP8500DM: return "scp85xxDM";
					case SCT7700DM:
					default: return "sct77xxDM";
				}
			}
		}


		public override string EmxSeries
		{
			get
			{
				// Returns the matched series constant itself, and like QueryParam maps every
				// unmatched series to the same default, so EMX lookups for an unrecognised series
				// go to that default's files.
				switch (Series)
				{
					case SCP8500D: return SCP8500D;
					case SCP6500: return SCP6500;
					case SCP6500D: return SCP6500D;
					case SCT7700D: return SCT7700D;
					case SCT3700: return SCT3700;
					case SCT3700D: return SCT3700D;
					case SCT5700D: return SCT5700D;
					case SCP8500DL: return SCP8500DL;
					case SCT7700DL: return SCT7700DL;
					case SCT5700DM: return SCT5700DM;
					case SCP8500DM: return SCP8500DM;
					case SCT7700DM:
					default: return SCT7700DM;
				}
			}
		}

		public EmxPrinterP85(string name,string series, string serial) : base(name, series, serial) { }

		/// <summary>
		/// Gives true only when the status call succeeds and the first option entry has PS_option
		/// equal to 1; any SDK error gives false rather than an exception.
		/// </summary>
		public async Task<bool> HasPSUnitAsync()
		{
			var res = await PrinterIF.EP_GetStatusOptionAsync(_handle);
			return res.Error == Sdk.EP_Error.Success && res.Value.First().PS_option == 1;
		}

		protected override MediaRecord CreateMediaRecord(Sdk.CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
		{
			// The second argument is the inverse of isStandardMedia, so it is true for user media.
			var type = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);

			// Only P85 mechanical parameters yield a record; any other CPBCommon subtype makes the
			// method return null, which callers must handle.
			var mp = mechaParam as Sdk.MechaParamP85;
			if (mp != null) return new MediaRecordP85(emxInfo, mp, type);

			return null;
		}

		/// <summary>
		/// On success the caller's reference is replaced by the EMX file's object, keeping only the
		/// printer's media name; on any EMX error the printer's values are left as they are. The
		/// ref parameter lets callers swap an array element in place.
		/// </summary>
		protected void SetStandardMediaMechaParamFromEmx(ref Sdk.MechaParamP85 standardMechaParam)
		{
			Sdk.MechaParamP85 emxMechaParam;
			// 標準紙は、EMXファイルから取得した設定情報を表示する。
			var error = Sdk.EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out emxMechaParam);
			if (error == Sdk.EMXResult.SUCCESS)
			{
				// ICC Profileのパスにしたくないため例外的にMediaNameのみコピーする.
				standardMechaParam.MediaName.CopyTo(emxMechaParam.MediaName, 0);
				// Assigning through ref makes the caller's variable or array slot point to the EMX
				// object, so the object read from the printer is dropped once its name has been
				// copied over.
				standardMechaParam = emxMechaParam;
			}

		}

		/// <summary>
		/// Unlike the standard path, only Vendor is taken from the EMX file; all other user
		/// settings stay as read from the printer, and a missing EMX file leaves Vendor unchanged.
		/// </summary>
		protected void SetVendorNameFromEmx(ref Sdk.MechaParamP85 userMechaParam)
		{
			Sdk.MechaParamP85 emxMechaParam;
			var error = Sdk.EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out emxMechaParam);
			if (error == Sdk.EMXResult.SUCCESS)
			{
				// ブランド名のみ取得する。
				userMechaParam.Vendor = emxMechaParam.Vendor;
			}
		}
		protected override async Task<Result<EmxPrinterError, Sdk.CPBCommon[]>> GetStandardMediaMechaParamListAsync()
		{
			// uint.MaxValue as the ID asks for every standard media entry in one call, returned as
			// an array.
			var ret = await PrinterIF.EP_GetMediaInfoIDAsync<Sdk.MechaParamP85>(_handle, uint.MaxValue, Sdk.EP_MediaType.StandardMediaP85);
			if (ret.Error == Sdk.EP_Error.Success)
			{
				for (var i = 0; i < ret.Value.Length; i++)
				{
					// The genuine-media flag is saved before the swap and set again afterwards, so
					// the replacement object from the EMX file carries the printer's value for it.
					var genuine = ret.Value[i].IsPrintersGenuineMedia;
					SetStandardMediaMechaParamFromEmx(ref ret.Value[i]);
					ret.Value[i].IsPrintersGenuineMedia = genuine;
				}
			}
			// The array is returned even when the call failed; the error is mapped by
			// ToEmxPrinterError and callers must check it before using the value.
			return Result.New<EmxPrinterError, Sdk.CPBCommon[]>(ToEmxPrinterError(ret.Error), ret.Value);
		}

		protected override async Task<Result<EmxPrinterError, Sdk.CPBCommon[]>> GetUserMediaMechaParamListAsync()
		{
			// Same all-entries request as the standard list but for user media, so each element
			// gets only its vendor name from EMX.
			var ret = await PrinterIF.EP_GetMediaInfoIDAsync<Sdk.MechaParamP85>(_handle, uint.MaxValue, Sdk.EP_MediaType.UserMediaP85);
			if (ret.Error == Sdk.EP_Error.Success)
			{
				for (var i = 0; i < ret.Value.Length; i++)
				{
					SetVendorNameFromEmx(ref ret.Value[i]);
				}
			}
			return Result.New<EmxPrinterError, Sdk.CPBCommon[]>(ToEmxPrinterError(ret.Error), ret.Value);

		}


		protected override async Task<Result<EmxPrinterError, Sdk.CPBCommon>> GetMediaInfoIDAsync(uint emxId)
		{
			// The standard media ID list decides which reader handles emxId; a failure to get it
			// is reported as PrinterIsInProgress instead of the SDK error.
			var res = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
			if (res.Error != Sdk.EP_Error.Success) return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.PrinterIsInProgress, null);
			if (res.Value.Any(o => o == emxId)) return await GetStandardMediaMechaParamAsync(emxId);
			// IDs not in the standard list are treated as user media, which can fall back to the
			// EMX file when the printer no longer holds them.
			return await GetUserMediaMechaParamAsync(emxId);
		}

		protected override async Task<Result<EmxPrinterError, Sdk.CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
		{
			var res = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
			if (res.Error != Sdk.EP_Error.Success) return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.PrinterIsInProgress, null);
			if (res.Value.Any(o => o == emxId)) return await GetStandardMediaMechaParamAsync(emxId);
			// Differs from GetMediaInfoIDAsync only here: this user path has no EMX fallback, so
			// media absent from the printer end as an error.
			return await GetUserMediaMechaParamOnPrinterAsync(emxId);
		}

		protected override async Task<Result<EmxPrinterError, Sdk.CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
		{
			var ret = await PrinterIF.EP_GetMediaInfoIDAsync<Sdk.MechaParamP85>(_handle, emxId, Sdk.EP_MediaType.StandardMediaP85);
			if (ret.Error == Sdk.EP_Error.Success)
			{
				// 標準紙は、EMXファイルから取得した設定情報を表示する。
				var standardMediaSetting = ret.Value.First();
				// Only the first returned entry is used, and after the call the local holds the
				// EMX object when the file was found.
				SetStandardMediaMechaParamFromEmx(ref standardMediaSetting);
				return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.NoError, standardMediaSetting);
			}
			return Result.New<EmxPrinterError, Sdk.CPBCommon>(ToEmxPrinterError(ret.Error), null);
		}
		protected override async Task<Result<EmxPrinterError, Sdk.CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
		{
			var ret = await PrinterIF.EP_GetMediaInfoIDAsync<Sdk.MechaParamP85>(_handle, emxId, Sdk.EP_MediaType.UserMediaP85);
			if (ret.Error == Sdk.EP_Error.Success)
			{
				Sdk.MechaParamP85 userMechaParam = ret.Value[0];
				SetVendorNameFromEmx(ref userMechaParam);
				return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.NoError, userMechaParam);
			}
			else if (ret.Error == Sdk.EP_Error.NotFound)
			{
				// EasyPrint 上に存在しない(もうセットされいない）紙の場合には、old_media扱いで対応する。
				Sdk.MechaParamP85 oldMediaMechaParam;
				// A NotFound from the printer is recovered by reading the full settings from the
				// EMX file; other errors, or a missing file, fall through to the mapped printer
				// error.
				var errSdk = Sdk.EmxSdk.GetEMXInfo(Series, emxId, out oldMediaMechaParam);
				if (errSdk == Sdk.EMXResult.SUCCESS)
				{
					// Vendor comes from the same EMX file that supplied the rest of these
					// settings.
					SetVendorNameFromEmx(ref oldMediaMechaParam);
					return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.NoError, oldMediaMechaParam);
				}
			}
			return Result.New<EmxPrinterError, Sdk.CPBCommon>(ToEmxPrinterError(ret.Error), null);

		}
		protected async Task<Result<EmxPrinterError, Sdk.CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
		{
			var ret = await PrinterIF.EP_GetMediaInfoIDAsync<Sdk.MechaParamP85>(_handle, emxId, Sdk.EP_MediaType.UserMediaP85);
			if (ret.Error == Sdk.EP_Error.Success)
			{
				var userMechaParam = ret.Value[0];
				SetVendorNameFromEmx(ref userMechaParam);
				return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.NoError, userMechaParam);
			}
			return Result.New<EmxPrinterError, Sdk.CPBCommon>(ToEmxPrinterError(ret.Error), null);

		}

		/// <summary>
		/// Builds settings from the EMX files alone, without the printer; only the first lookup's
		/// failure is reported, as ExFileNotFound.
		/// </summary>
		public override Result<EmxPrinterError, Sdk.CPBCommon> GetEmxMechaParam(uint emxId)
		{
			Sdk.EMX_INFO_1[] emxInfo;
			var errorEx = Sdk.EmxSdk.GetEMXInfo(Series, emxId, out emxInfo);
			if (errorEx != Sdk.EMXResult.SUCCESS)
			{
				return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.ExFileNotFound, null);
			}

			Sdk.EMX_PROFILE_INFO_1[] profileInfo;
			Sdk.EmxSdk.GetEMXInfo(Series, emxId, out profileInfo);

			var recommendPmi = emxInfo.First().recommend_pmi;
			// Chooses the CMYK2RGB profile whose pmi matches the file's recommended pmi, else the
			// first CMYK2RGB profile; the nullable cast lets ?? see that nothing matched. Example:
			// profiles (CMYK2RGB, pmi 2) and (CMYK2RGB, pmi 5) with recommend_pmi 5 pick the
			// second; with recommend_pmi 7 they pick the first.
			var profile = profileInfo.Where(o => o.type == Sdk.PROFILE_TYPE.CMYK2RGB).Where(o => o.pmi == recommendPmi).Cast<Sdk.EMX_PROFILE_INFO_1?>().FirstOrDefault() ??
						  profileInfo.Where(o => o.type == Sdk.PROFILE_TYPE.CMYK2RGB).Cast<Sdk.EMX_PROFILE_INFO_1?>().FirstOrDefault();

			Sdk.MechaParamP85 mechaParam;
			Sdk.EmxSdk.GetEMXInfo(Series, emxId, out mechaParam);
			// The profile path bytes are copied over the start of IccProfile; when no CMYK2RGB
			// profile exists the field keeps what the EMX read put there.
			if (profile != null) profile.Value.path.CopyTo(mechaParam.IccProfile, 0);

			return Result.New<EmxPrinterError, Sdk.CPBCommon>(EmxPrinterError.NoError, mechaParam);
		}

        /// <summary>
        /// EMXプロフィールを編集する。
        /// </summary>
        public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, uint inkDensityColor, uint inkDensityBlack,
                                                        IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            // The ink density values are passed to the edit step unchanged in both branches.
            var inkDensityInfo = new Sdk.EMX_INK_DENSITY_INFO_1();
            inkDensityInfo.ink_density_color = inkDensityColor;
            inkDensityInfo.ink_density_black = inkDensityBlack;

            var editMediaId = emxId;

            // For media on the printer, an offline printer stops the edit before any EMX file is
            // created or changed.
            if (isOnPrinterMedia)
            {
                var err = await PrinterIF.EP_IsOnlineAsync(_handle);
                if (err != Sdk.EP_Error.Success)
                {
                    return Result.New<EmxPrinterError>(EmxPrinterError.PrinterIsInProgress);
                }
            }

            Sdk.CPBCommon mechaParamSdk;

            // EMXのプロフィールを編集する
            if (profiles != null)
            {
                // With profiles given, a new EMX file is created from the app settings and
                // profiles, and the new file's ID becomes the target of the later edit.
                var profileInfo = profiles.Select(o => o.ToPrinterValue()).ToArray();

                mechaParamSdk = mechaParam.ToPrinterValue();

                // P85はEMXを作成する前に設定する。（設定項目が増えたため）
                Sdk.OptionInfoP85 optionInfo = null;
                // optionInfo stays null when no target profile type is given, and CreateEMXFile
                // receives that null.
                if (targetProfileType.HasValue)
                {
                    optionInfo = new Sdk.OptionInfoP85 { targetProfileType = targetProfileType.Value };
                }

                Sdk.EMX_INFO_1 outMedia;
                // The cast expects the app settings to convert to P85 parameters; another subtype
                // throws InvalidCastException here.
                var resCreateFile = Sdk.EmxSdk.CreateEMXFile(Series, emxId, Sdk.EMX_CREATE_TYPE.P85, (Sdk.MechaParamP85)mechaParamSdk, profileInfo, profileInfo.Length, optionInfo, out outMedia);
                if (resCreateFile != Sdk.EMXResult.SUCCESS)
                {
                    return Result.New<EmxPrinterError>(EmxPrinterError.CreateMediaFailed);
                }

                // Rereads the newly created file so the later edit starts from the values stored
                // in it, including the CMYK2RGB profile chosen by GetEmxMechaParam.
                var updatedMechaParam = GetEmxMechaParam(outMedia.id);
                if (targetProfileType.HasValue)
                {
                    var p85 = updatedMechaParam.Value as Sdk.MechaParamP85;
                    if (p85 != null)
                    {

                        // The first supplied profile of the target type wins; with none, the
                        // profile path from the reread stays.
                        var sdkProfile = profiles.FirstOrDefault(o => o.Type == targetProfileType.Value);
                        if (sdkProfile != null)
                        {
                            // The buffer is zeroed first so a shorter UTF-8 path leaves no bytes
                            // of the old one. Example: replacing a 30-byte path with a 20-byte one
                            // leaves bytes 20 to 29 zero.
                            Array.Clear(p85.IccProfile, 0, p85.IccProfile.Length);
                            System.Text.Encoding.UTF8.GetBytes(sdkProfile.Path).CopyTo(p85.IccProfile, 0);
                            LoggerService.GetLogger().Info(string.Format("Profile: {0}", sdkProfile.Path));
                        }
                    }
                }

                if (updatedMechaParam.Error != EmxPrinterError.NoError)
                {
                    return Result.New<EmxPrinterError>(updatedMechaParam.Error);
                }

                // From here on the edit uses the reread parameters and the created file's ID, not
                // the caller's values or emxId.
                mechaParamSdk = updatedMechaParam.Value;
                editMediaId = outMedia.id;
            }
            else
            {
                // Without profiles, the existing file's ICC path is read so that the caller's
                // other settings can be written back with it.
                var value = GetEmxMechaParam(emxId);

                if (value.Error != EmxPrinterError.NoError)
                {
                    return Result.New<EmxPrinterError>(value.Error);
                }

                // Only P85 app settings get the ICC path copied in; other MechaParamInfoBase types
                // are converted as passed.
                if (mechaParam is PrinterMediaInfoP85 inP85)
                {
                    if (value.Value is Sdk.MechaParamP85 emxMechaParam)
                    {
                        var outP85 = emxMechaParam.ToAppValue() as PrinterMediaInfoP85; //アプリ値に変換する
                        inP85.IccProfile = outP85.IccProfile;
                    }
                }
                mechaParamSdk = mechaParam.ToPrinterValue();
            }

            // 編集するEMXを選択する
            Sdk.EMX_PROFILE_INFO_1[] profile;
            // The target file's profile list is read here and passed unchanged to the edit.
            var resEmxInfo = Sdk.EmxSdk.GetEMXInfo(Series, editMediaId, out profile);

            if (resEmxInfo != Sdk.EMXResult.SUCCESS)
            {
                // Edit failures still return the media ID from the parameters, so the caller can
                // tell which media failed.
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditMediaFailed, mechaParamSdk.MediaID);
            }

            Sdk.EMX_INFO_1 emx;
            var resEdit = Sdk.EmxSdk.EditEMXFile(Series, editMediaId, mechaParamSdk, inkDensityInfo, profile, out emx);
            if (resEdit != Sdk.EMXResult.SUCCESS)
            {
                return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditMediaFailed, mechaParamSdk.MediaID);
            }

            if (isOnPrinterMedia)
            {
                // The printer is written only when it still holds emxId as user media; otherwise
                // the method ends after the file update with NoError.
                var res = await PrinterIF.EP_GetMediaInfoIDAsync<Sdk.MechaParamP85>(_handle, emxId, Sdk.EP_MediaType.UserMediaP85);
                if (res.Error == Sdk.EP_Error.Success)
                {
                    // The printer entry is addressed by the original emxId, while mechaParamSdk
                    // may carry the new file's media ID.
                    var err = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, mechaParamSdk);
                    return Result.New<EmxPrinterError, uint?>(ToEmxPrinterError(err), mechaParamSdk.MediaID);
                }
            }
            return Result.New<EmxPrinterError, uint?>(EmxPrinterError.NoError, mechaParamSdk.MediaID);
        }

		/// <summary>
		/// Falls back to RGB when the option info cannot be read from the EMX file for mediaID.
		/// </summary>
		public Sdk.PROFILE_TYPE GetTargetProfileType(uint mediaID)
		{
			Sdk.OptionInfoP85 option;
			var resEmxInfo = Sdk.EmxSdk.GetEMXInfo(Series, mediaID, out option);
			if (resEmxInfo != Sdk.EMXResult.SUCCESS)
			{
				return Sdk.PROFILE_TYPE.RGB;
			}
			return option.targetProfileType;
		}
	}
}
