/*
 * Reads, merges and edits media parameter records for one printer family by combining two sources:
 * the printer, reached through PrinterIF and the connection handle, and EMX files, reached through
 * EmxSdk under the current Series. Standard media are read from the printer and then replaced by
 * their EMX record, keeping only the printer's media name. User media keep the printer's data and
 * take only the vendor from EMX. Single-ID lookups first fetch the printer's standard-media
 * summary to decide which path to take. Edits always rewrite the EMX file and write to the printer
 * only when asked and when the printer already holds that user media.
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
		/// Maps the six listed Series values to their query strings; any other Series, including
		/// null, falls through to the default string.
		/// </summary>
		public override string QueryParam
		{
			get
			{
				switch (Series)
				{
					case (SCT7600D_CMYK):
						return "sct76xxD";

					case (SCT7600D_CMYKLcLm):
						return "sct76xxDLcLm";

					case (SCT5600D_CMYK):
						return "sct56xxD";

					case (SCT5600D_CMYKLcLm):
						return "sct56xxDLcLm";

					case (SCT5600DM_CMYK):
						return "sct56xxDM";

					case (SCT5600DM_CMYKLcLm):
						return "sct56xxDMLcLm";

					default:
						return "scp110xxD";
				}
			}
		}

		/// <summary>
		/// Returns the matched Series constant unchanged, so any unlisted series is reported as
		/// SCP11000D.
		/// </summary>
		public override string EmxSeries
		{
			get
			{
				switch (Series)
				{
					case (SCT7600D_CMYK):
						return SCT7600D_CMYK;

					case (SCT7600D_CMYKLcLm):
						return SCT7600D_CMYKLcLm;

					case (SCT5600D_CMYK):
						return SCT5600D_CMYK;

					case (SCT5600D_CMYKLcLm):
						return SCT5600D_CMYKLcLm;

					case (SCT5600DM_CMYK):
						return SCT5600DM_CMYK;

					case (SCT5600DM_CMYKLcLm):
						return SCT5600DM_CMYKLcLm;

					default:
						return SCP11000D;
				}
			}
		}

		// constructor.-----------------------------------------------------------
		public EmxPrinterP110(string name, string series, string serial) : base(name, series, serial)
		{ }

		/// <summary>
		/// The media type is looked up with the inverted flag, and the result is null when the
		/// record is not MechaParamP110.
		/// </summary>
		protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
		{
			var mediaType = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);
			if (mechaParam is MechaParamP110 mechaParamP110)
			{
				return new MediaRecordP110(emxInfo, mechaParamP110, mediaType);
			}
			return null;
		}

		/// <summary>
		/// On success the printer's media name is copied into the EMX record, and then the whole
		/// parameter set is replaced by the EMX one. Only the name survives from the printer.
		/// Through ref, the replacement reaches the caller's variable or array slot. If the lookup
		/// fails, the input is left as it was.
		/// </summary>
		protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP110 standardMechaParam)
		{
			if (EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out MechaParamP110 fromEmx) == EMXResult.OK)
			{
				standardMechaParam.MediaName.CopyTo(fromEmx.MediaName, 0);
				standardMechaParam = fromEmx;
			}
		}

		/// <summary>
		/// Only Vendor is taken from EMX. All other fields stay as the printer reported them, and
		/// nothing changes if the lookup fails.
		/// </summary>
		protected void SetVendorNameFromEmx(ref MechaParamP110 userMechaParam)
		{
			if (EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out MechaParamP110 fromEmx) == EMXResult.OK)
			{
				userMechaParam.Vendor = fromEmx.Vendor;
			}
		}

		protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
		{
			// uint.MaxValue is passed in place of a single ID for this list request.
			var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP110);

			if (result.Error == EP_Error.NoError)
			{

				for (int i = 0; i < result.Value.Length; i++)
				{
					SetStandardMediaMechaParamFromEmx(ref result.Value[i]);
				}

			}

			// The array is passed back with the mapped error even when the call failed; the merge
			// above runs only on success.
			var value = ToEmxPrinterError(result.Error);

			CPBCommon[] array = result.Value;
			return Result.New<EmxPrinterError, CPBCommon[]>(value, array);
		}

		protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
		{
			// Same flow as the standard list, but each entry receives only the EMX vendor.
			var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, UInt32.MaxValue, EP_MediaType.UserMediaP110);

			if (result.Error == EP_Error.NoError)
			{

				for (int i = 0; i < result.Value.Length; i++)
				{
					SetVendorNameFromEmx(ref result.Value[i]);
				}

			}

			var value = ToEmxPrinterError(result.Error);

			CPBCommon[] array = result.Value;
			return Result.New<EmxPrinterError, CPBCommon[]>(value, array);
		}

		protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
		{
			// The summary lists standard-media IDs. For example, if it holds 3 and emxId is 3, the
			// standard path is taken; any ID not in it is treated as user media.
			var result = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);

			if (result.Error != EP_Error.NoError)
			{
				// A summary failure is always reported as Unknown, whatever the underlying error
				// was.
				return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Unknown, null);
			}

			Result<EmxPrinterError, CPBCommon> mechaParamResult = null;

			if (result.Value.Any(o => o == emxId))
			{
				mechaParamResult = await GetStandardMediaMechaParamAsync(emxId);
			}
			else
			{
				// This user path can fall back to the EMX file when the printer does not have the
				// media.
				mechaParamResult = await GetUserMediaMechaParamAsync(emxId);
			}

			return mechaParamResult;
		}

		protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
		{
			var result = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);

			if (result.Error != EP_Error.NoError)
			{
				return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.Unknown, null);
			}

			Result<EmxPrinterError, CPBCommon> mechaParamResult = null;

			if (result.Value.Any(o => o == emxId))
			{
				mechaParamResult = await GetStandardMediaMechaParamAsync(emxId);
			}
			else
			{
				// Unlike GetMediaInfoIDAsync, this path has no EMX fallback, so user media missing
				// on the printer come back as an error.
				mechaParamResult = await GetUserMediaMechaParamOnPrinterAsync(emxId);
			}

			return mechaParamResult;
		}

		protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
		{
			var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId, EP_MediaType.StandardMediaP110);

			if (result.Error != EP_Error.NoError)
			{
				return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(result.Error), null);
			}

			// Only the first returned element is used.
			var mechaParam = result.Value[0];
			SetStandardMediaMechaParamFromEmx(ref mechaParam);

			return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, mechaParam);
		}

		protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
		{
			var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId, EP_MediaType.UserMediaP110);

			if (result.Error == EP_Error.NoError)
			{
				var userMechaParam = result.Value[0];
				SetVendorNameFromEmx(ref userMechaParam);

				return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, userMechaParam);
			}

			// When the printer reports NotFound but an EMX file exists for the ID, the EMX data is
			// returned with NoError. Every other failure maps the printer error and returns a null
			// value.
			if (result.Error == EP_Error.NotFound &&
				EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP110 emxMechaParam) == EMXResult.OK)
			{
				SetVendorNameFromEmx(ref emxMechaParam);
				return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, emxMechaParam);

			}
			else
			{
				return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(result.Error), null);
			}
		}

		protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
		{
			var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId, EP_MediaType.UserMediaP110);

			if (result.Error == EP_Error.NoError)
			{
				var userMechaParam = result.Value[0];
				SetVendorNameFromEmx(ref userMechaParam);

				return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, userMechaParam);
			}

			return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(result.Error), null);
		}

		// GetEmxMechaParam:EMXからメカパラ情報を取得する.
		public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
		{
			// Success is judged only by the EMX_INFO_1 lookup, while the returned value comes from
			// the separate MechaParamP110 lookup, whose own result is not checked.
			var emxResult = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] emxValue);
			EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP110 value);
			if (emxResult != EMXResult.OK)
			{
				return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.GetMedia, null);
			}

			return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, value);
		}

		public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
		{
			CPBCommon printerValue;
			// When profiles are given, a new EMX file is built from the parameters and profiles,
			// and its parameters are read back by the ID it reports. Without profiles, the
			// parameters are converted directly.
			if (profiles != null)
			{
				var profilesSDK = profiles.Select(o => o.ToPrinterValue()).ToArray();
				var mechaParamSDK = mechaParam.ToPrinterValue();
				var createResult = EmxSdk.CreateEMXFile(Series, emxId, mechaParamSDK, profilesSDK, out EMX_INFO_1 createEmxInfo);

				if (createResult != EMXResult.OK)
				{
					return Result.New<EmxPrinterError>(EmxPrinterError.CreateMedia);
				}

				var emxResult = GetEmxMechaParam(createEmxInfo.id);

				if (emxResult.Error != EmxPrinterError.NoError)
				{
					return Result.New<EmxPrinterError>(emxResult.Error);
				}

				printerValue = emxResult.Value;
			}
			else
			{
				printerValue = mechaParam.ToPrinterValue();
			}

			// The profile info already stored for emxId is reused in the edit, so the profiles
			// passed in affect only the file created above.
			var emxGet = EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] emxProfiles);
			if (emxGet != EMXResult.OK)
			{
				// Failures still return printerValue.MediaID alongside the error code.
				return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditMedia, printerValue.MediaID);
			}

			var editResult = EmxSdk.EditEMXFile(Series, emxId, printerValue, emxProfiles, out EMX_INFO_1 editEmxInfo);

			if (editResult != EMXResult.OK)
			{
				return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EditMedia, printerValue.MediaID);
			}

			// The printer is updated only when on-printer media was requested and the printer
			// already holds that ID as user media. Otherwise only the EMX file is changed, and
			// NoError is returned.
			if (isOnPrinterMedia && (await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP110>(_handle, emxId, EP_MediaType.UserMediaP110)).Error == EP_Error.NoError)
			{
				var result = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerValue);
				return Result.New<EmxPrinterError, uint?>(ToEmxPrinterError(result), printerValue.MediaID);
			}
			else
			{
				return Result.New<EmxPrinterError, uint?>(EmxPrinterError.NoError, printerValue.MediaID);
			}

		}
	}
}
