/*
 * Adapts the EMX printer base class to the P53 series. Media parameter records are read from the
 * printer through PrinterIF and then patched with data from the local EMX store through EmxSdk.
 * Standard records are replaced by their EMX record when one exists, keeping only the printer's
 * media name, while user records take only the EMX vendor name. Lookups by a single ID first read
 * the printer's standard media summary to choose between the standard and the user path. Editing
 * writes the EMX file first and pushes the change to the printer only for user media already held
 * there, and every printer call uses the inherited _handle.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P53;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers
{
    public class EmxPrinterP53 : EmxPrinter
    {

        #region プロパティ
        /// <summary>
        /// Every Series value, SCP5300 or any other, yields the same query string, so the result
        /// does not depend on Series.
        /// </summary>
        public override string QueryParam => Series switch
        {
            SCP5300 => "scp53xx",
            _ => "scp53xx",
        }; 

        /// <summary>
        /// As with QueryParam, both arms return SCP5300.
        /// </summary>
        public override string EmxSeries => Series switch
        {
            SCP5300 => SCP5300,
            _ => SCP5300,
        };

        #endregion

        #region コンストラクタ
        public EmxPrinterP53(string name, string series, string serial) : base(name, series, serial) { }

        #endregion

        protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia) 
        {
            // The media type is looked up with the negated flag, so a standard record passes false
            // and a user record passes true; a mechaParam that is not a MechaParamP53 yields null
            // instead of a record.
            var mediaType = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);
            switch (mechaParam) 
            {
                case MechaParamP53 mecha:
                    return new MediaRecordP53(emxInfo, mecha, mediaType);

                default:
                    return null;
            }
        }

        #region プリンタとの通信処理
        /// <summary>
        /// 標準メディアメカパラを設定します。
        /// </summary>
        /// <param name="standardMechaParam"></param>
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP53 standardMechaParam)
        {
            // If the EMX store has no entry for this media ID, the printer's record is left
            // untouched.
            var result = EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out MechaParamP53 emx);
            if (result != EMXResult.OK) return;

            // The printer's media name is copied into the EMX record before the swap, so
            // afterwards every field comes from EMX except the name; because the parameter is by
            // ref, the caller's array element or local is replaced.
            standardMechaParam.MediaName.CopyTo(emx.MediaName, 0);
            standardMechaParam = emx;
        }

        /// <summary>
        /// ユーザーメディアメカパラにEMX情報ベンダー名を設定します。
        /// </summary>
        /// <param name="userMechaParam"></param>
        protected void SetVendorNameFromEmx(ref MechaParamP53 userMechaParam)
        {
            var result = EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out MechaParamP53 emx);
            if (result != EMXResult.OK) return;

            // Only the vendor is taken from EMX; every other field stays as the printer reported
            // it, and nothing changes when the EMX lookup fails.
            userMechaParam.Vendor = emx.Vendor;
        }

        /// <summary>
        /// 標準メディアのメカパラリストを取得します。
        /// </summary>
        /// <returns></returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // The list call passes uint.MaxValue in the ID slot that single lookups fill with an
            // EMX ID; the patching loop runs only on success.
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP53);
            if (result.Error == EP_Error.NoError)
            {
                // Passing the array element by ref writes the EMX record straight into the
                // returned array.
                for (int i = 0; i < result.Value.Length; i++)
                {
                    //情報取得エラーのときはEMX情報の値と置き換える
                    SetStandardMediaMechaParamFromEmx(ref result.Value[i]);
                }
            }

            // On failure the printer's array, whatever it holds, is still returned next to the
            // mapped error, so callers must check Error before using Value.
            return Result.New(ToEmxPrinterError(result.Error), (CPBCommon[])result.Value);
        }

        /// <summary>
        /// ユーザーメディアのメカパラリストを取得します。
        /// </summary>
        /// <returns></returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            // Same flow as the standard list, but each user record only gets its vendor name from
            // EMX.
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, uint.MaxValue, EP_MediaType.UserMediaP53);
            if (result.Error == EP_Error.NoError)
            {
                for (int i = 0; i < result.Value.Length; i++)
                {
                    //ベンダー名をEMX情報に置き換える
                    SetVendorNameFromEmx(ref result.Value[i]);
                }
            }

            return Result.New(ToEmxPrinterError(result.Error), (CPBCommon[])result.Value);
        }

        /// <summary>
        /// 標準メディア一覧にEMX IDが存在すれば標準メディアから取得する。
        /// そうでなければユーザーメディアから取得する。
        /// </summary>
        /// <param name="emxId"></param>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            //まずは標準メディア一覧にEMX IDが存在するか確認する
            var standardMediaListResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            // Any failure reading the summary, whatever its code, is reported as PrinterAccess
            // with no record.
            if (standardMediaListResult.Error != EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.PrinterAccess, (CPBCommon)null);
            }

            //あればGetMediaInfoで取得（標準メディア）
            //なければGetMediaInfoIDOnPrinterで取得（ユーザーメディア）
            if (standardMediaListResult.Value.Any(o => o == emxId))
            {
                // A match in the summary's EMX IDs sends the request down the standard path, which
                // also patches the record from EMX.
                return await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                // IDs not in the summary are treated as user media, and this path falls back to
                // the EMX store when the printer reports the ID as not found.
                return await GetUserMediaMechaParamAsync(emxId);
            }
        }

        /// <summary>
        /// 標準メディア一覧にEMX IDが存在すれば標準メディアから取得する。
        /// そうでなければユーザーメディアから取得する。
        /// </summary>
        /// <param name="emxId"></param>
        /// <returns></returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            //まずは標準メディア一覧にEMX IDが存在するか確認する
            var standardMediaListResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (standardMediaListResult.Error != EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.PrinterAccess, (CPBCommon)null);
            }

            //あればGetMediaInfoで取得（標準メディア）
            //なければGetMediaInfoIDOnPrinterで取得（ユーザーメディア）
            if (standardMediaListResult.Value.Any(o => o == emxId))
            {
                return await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                // Unlike GetMediaInfoIDAsync, the user path here never falls back to EMX, so media
                // absent from the printer returns the mapped printer error.
                return await GetUserMediaMechaParamOnPrinterAsync(emxId);
            }
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId) 
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.StandardMediaP53);
            if (result.Error != EP_Error.NoError) 
            {
                return Result.New(ToEmxPrinterError(result.Error), (CPBCommon)null);
            }

            //情報取得エラー時はEMXから取得
            var mechaParam = result.Value[0];
            // Only the first returned record is used; since mechaParam is a local, the EMX
            // replacement reaches the returned value but not result.Value.
            SetStandardMediaMechaParamFromEmx(ref mechaParam);

            return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.UserMediaP53);
            if (result.Error == EP_Error.NoError)
            {
                //ベンダー名をEMX情報に置き換える
                var mechaParam = result.Value[0];
                SetVendorNameFromEmx(ref mechaParam);

                return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam);
            }

            //プリンタに入っておらずEMXには存在する場合はEMX情報で取得
            if (result.Error == EP_Error.NotFound)
            {
                // Example: an ID the printer reports as NotFound but that EMX holds is returned
                // from EMX with NoError; if EMX also lacks it, the NotFound error is mapped and
                // returned.
                var emxResult = EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP53 mecha);
                if (emxResult == EMXResult.OK)
                {
                    // This repeats the EMX lookup using the record's own MediaID to set Vendor.
                    SetVendorNameFromEmx(ref mecha);

                    return Result.New(EmxPrinterError.NoError, (CPBCommon)mecha);
                }
            }

            // Any other printer error, or NotFound with no EMX entry, ends here with a null
            // record.
            return Result.New(ToEmxPrinterError(result.Error), (CPBCommon)null);
        }

        /// <summary>
        /// Printer-only variant of the user lookup, used by GetMediaInfoIDOnPrinterAsync; it has no
        /// EMX fallback.
        /// </summary>
        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.UserMediaP53);
            if (result.Error == EP_Error.NoError)
            {
                //ベンダー名をEMX情報に置き換える
                var mechaParam = result.Value[0];
                SetVendorNameFromEmx(ref mechaParam);

                return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam);
            }

            return Result.New(ToEmxPrinterError(result.Error), (CPBCommon)null);
        }
        #endregion


        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {

                // Two lookups run on the same ID: success is decided only by the EMX_INFO_1
                // lookup, and the returned record comes from the MechaParamP53 lookup, whose
                // status is not examined.
                var emxInfoResult = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] emxInfo);
                EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP53 mechaParam);
            if (emxInfoResult != EMXResult.OK)
            {
                return Result.New(EmxPrinterError.Unknown, (CPBCommon)null);
            }

            return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam);
        }
        

        public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, System.Collections.Generic.IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            CPBCommon printerValue;
            // With profiles, a new EMX file is created from the parameters and profiles, and the
            // record read back by its new id becomes the value to store; without profiles the
            // parameters are converted directly.
            if (profiles != null)
            {
                var emxProfiles = profiles.Select(o => o.ToPrinterValue()).ToArray();
                var emxValue = mechaParam.ToPrinterValue();
                var createRet = EmxSdk.CreateEMXFile(Series, emxId, emxValue, emxProfiles, out var tmpEMXInfo);
                if (createRet != EMXResult.OK)
                {
                    return (Result<EmxPrinterError, uint?>)Result.New(EmxPrinterError.CreateMedia);
                }

                // A read-back failure is passed through with its own error code instead of
                // CreateMedia.
                var tmpMecha = GetEmxMechaParam(tmpEMXInfo.id);
                if (tmpMecha.Error != EmxPrinterError.NoError)
                {
                    return (Result<EmxPrinterError, uint?>)Result.New(tmpMecha.Error);
                }
                printerValue = tmpMecha.Value;
            }
            else
            {
                printerValue = mechaParam.ToPrinterValue();
            }
            // The profile list for the target emxId is read from EMX and passed unchanged into the
            // edit.
            var emxInfoRet = EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] emxInfos);

            if (emxInfoRet != EMXResult.OK)
            {
                // From here on failures report EditMedia but still carry the MediaID of
                // printerValue.
                return Result.New(EmxPrinterError.EditMedia, (uint?)printerValue.MediaID);
            }

            var ret = EmxSdk.EditEMXFile(Series, emxId, printerValue, emxInfos, out var emxInfo);
            if (ret != EMXResult.OK)
            {
                return Result.New(EmxPrinterError.EditMedia, (uint?)printerValue.MediaID);
            }

            // The printer is updated only when the caller marks the media as on the printer and
            // the printer actually holds emxId as user media; otherwise the EMX edit alone counts
            // as success.
            if (isOnPrinterMedia)
            {
                var checkEmxIDResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.UserMediaP53);
                if (checkEmxIDResult.Error == EP_Error.NoError)
                {
                    var result = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerValue);
                    var emxPrinterErr = ToEmxPrinterError(result);
                    return Result.New(emxPrinterErr, (uint?)printerValue.MediaID);
                }
            }

            // The returned ID is printerValue's MediaID, which with profiles is taken from the
            // record read back from the created file rather than from emxId.
            return Result.New(EmxPrinterError.NoError, (uint?)printerValue.MediaID);
        }

    }
}
