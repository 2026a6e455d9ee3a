/*
 * Adapts the generic EMX printer base to the SC-P900 family. It reads standard and user media
 * parameter blocks from the printer through PrinterIF and overlays each block with the EMX SDK's
 * data for the same media ID. Standard media take the whole EMX block but keep the printer's
 * product name, while user media take only the vendor name from EMX. Single-ID lookups first read
 * the printer's standard media summary to choose between those two paths. Editing writes an EMX
 * file and can push the result back to the printer. Printer calls use the _handle and SDK calls
 * use the Series, both of which come from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.P900;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Printers.Entities;

namespace MediaAssistant.Printers
{
    /// <summary>
    /// SC-P900用 EmxPrinterクラス
    /// </summary>
    public class EmxPrinterP900 : EmxPrinter
    {
        #region Public Properties
        /// <summary>
        /// Two series pairs share one key each, and a Series matching none of the four cases yields
        /// an empty string rather than an exception.
        /// </summary>
        public override String QueryParam
        {
            get
            {
                switch (Series)
                {
                    case SCP900:
                    case SCPX1VL: return "scp9xx";
                    case SCP700:
                    case SCPX1V: return "scp7xx";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Fixed for every instance whatever Series it was built with, unlike QueryParam.
        /// </summary>
        public override String EmxSeries { get; } = "SC-P900 Series";

        #endregion

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="name">プリンタ名</param>
        /// <param name="series">シリーズ名</param>
        /// <param name="serial">シリアル番号</param>
        public EmxPrinterP900(string name, string series, string serial)
            : base(name, series, serial)
        {
        }

        
        #region Protected override Methods

        /// <summary>
        /// メディア設定用のレコードを作成します
        /// </summary>
        /// <param name="mechaParam">メカパラデータ</param>
        /// <param name="emxInfo">EMX情報</param>
        /// <returns>レコード</returns>
        protected override Core.UseCases.MediaManagement.MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, Boolean isStandardMedia)
        {
            // The flag is negated on the way in, so the second argument is true for user media and
            // false for standard media.
            Core.UseCases.MediaManagement.MediaType mediaType = this.GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);
            // Only a P900 block can become a MediaRecordP900, so any other CPBCommon subtype, or
            // null, gives a null record that callers must handle.
            if (mechaParam is MechaParamP900 mechaParamP900)
            {
                return new MediaRecordP900(emxInfo, mechaParamP900, mediaType);
            }
            return null;
        }

        /// <summary>
        /// 標準メディアメカパラを更新します
        /// </summary>
        /// <param name="standardMechaParam">標準メディアメカパラ</param>
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP900 standardMechaParam)
        {
            // When the SDK has no EMX data for this media ID, the printer's block is left as it
            // was.
            if (EmxSdk.GetEMXInfo(this.Series, standardMechaParam.MediaID, out MechaParamP900 emxMechaParam) == EMXResult.OK)
            {
                // 商品名はPDLのものをそのまま使う。
                standardMechaParam.MediaName.CopyTo(emxMechaParam.MediaName, 0);
                // The printer's name was copied into the EMX block just before this, so after the
                // swap the caller's variable holds the EMX values with the printer's product name;
                // because it is passed by ref, an array element passed in is replaced in place.
                standardMechaParam = emxMechaParam;
            }
        }

        /// <summary>
        /// ユーザーメディアメカパラ更新します
        /// </summary>
        /// <param name="userMechaParam">ユーザーメディアメカパラ</param>
        protected void SetVendorNameFromEMX(ref MechaParamP900 userMechaParam)
        {
            // A failed SDK lookup leaves the block untouched, and on success only Vendor changes
            // while every other field stays as read from the printer.
            if (EmxSdk.GetEMXInfo(this.Series, userMechaParam.MediaID, out MechaParamP900 emxMechaParam) == EMXResult.OK)
            {
                userMechaParam.Vendor = emxMechaParam.Vendor;
            }
        }
        
        /// <summary>
        /// プリンタから標準メディア用のメカパラを取得します。
        /// </summary>
        /// <returns>標準メディア用メカパラ</returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // Unlike the single-ID readers, which use only Value[0], this method merges and
            // returns the whole Value array.
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP900);
            if (mechaParam.Error == EP_Error.NoError)
            {
                for (int i = 0; i < mechaParam.Value.Length; i++)
                {
                    // The element is passed by ref, so the merged block replaces it inside the
                    // same array that is returned below.
                    SetStandardMediaMechaParamFromEmx(ref mechaParam.Value[i]);
                }
            }

            // Value is returned even when Error is not NoError, in which case no merging was done,
            // so callers must check Error first.
            return Result.New<EmxPrinterError, CPBCommon[]>(ToEmxPrinterError(mechaParam.Error), mechaParam.Value);
        }

        /// <summary>
        /// プリンタからユーザーメディア用のメカパラを取得します。
        /// </summary>
        /// <returns>ユーザーメディア用メカパラ</returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, uint.MaxValue, EP_MediaType.UserMediaP900);
            if (mechaParam.Error == EP_Error.NoError)
            {
                for (int i = 0; i < mechaParam.Value.Length; i++)
                {
                    // Only Vendor is overwritten, in place, in each returned element.
                    SetVendorNameFromEMX(ref mechaParam.Value[i]);
                }
            }

            return Result.New<EmxPrinterError, CPBCommon[]>(ToEmxPrinterError(mechaParam.Error), mechaParam.Value);
        }

        /// <summary>
        /// プリンタからメディアメカパラを取得します。
        /// </summary>
        /// <param name="emxId">emx ID</param>
        /// <returns>メディア用メカパラ</returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            // The standard media summary decides the route: an ID listed in it is read as standard
            // media, and any other ID is read as user media.
            var standardMediaList = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (standardMediaList.Error != EP_Error.NoError)
            {
                // A failed summary read is reported as Unknown rather than passed through
                // ToEmxPrinterError.
                return Result.New(EmxPrinterError.Unknown, (CPBCommon)null);
            }

            Result<EmxPrinterError, CPBCommon> mechaParam;
            // For example, with a summary of {1, 2, 3}, an emxId of 2 takes the standard path and
            // an emxId of 7 takes the user path.
            if (standardMediaList.Value.Any(o => (o == emxId)))
            {
                mechaParam = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                // This reader falls back to the SDK's EMX data when the printer reports NotFound.
                mechaParam = await GetUserMediaMechaParamAsync(emxId);
            }

            return mechaParam;
        }

        /// <summary>
        /// Routes the same way as GetMediaInfoIDAsync, but its user branch reads from the printer
        /// only, so an ID the printer lacks is returned as an error instead of being served from
        /// EMX data.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var standardMediaList = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (standardMediaList.Error != EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.Unknown, (CPBCommon)null);
            }

            Result<EmxPrinterError, CPBCommon> mechaParam;
            if (standardMediaList.Value.Any(o => (o == emxId)))
            {
                mechaParam = await GetStandardMediaMechaParamAsync(emxId);
            }
            else
            {
                mechaParam = await GetUserMediaMechaParamOnPrinterAsync(emxId);
            }

            return mechaParam;
        }

        /// <summary>
        /// Reads one standard block by ID and merges the EMX data into it, keeping the printer's
        /// product name.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.StandardMediaP900);
            if (mechaParam.Error != EP_Error.NoError)
            {
                return Result.New(ToEmxPrinterError(mechaParam.Error), (CPBCommon)null);
            }
            // Only the first element of the returned array is used.
            MechaParamP900 mechaParam900 = mechaParam.Value[0];
            SetStandardMediaMechaParamFromEmx(ref mechaParam900);
            return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam900);
        }

        /// <summary>
        /// A printer read that succeeds gets its vendor from EMX, and a NotFound falls back to the
        /// SDK's own block when one exists for this ID.
        /// </summary>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.UserMediaP900);
            if (mechaParam.Error == EP_Error.NoError)
            {
                var mechaParam900 = mechaParam.Value[0];
                SetVendorNameFromEMX(ref mechaParam900);

                return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam900);
            }
            else if ((mechaParam.Error == EP_Error.NotFound) &&
                (EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP900 param) == EMXResult.OK))
            {
                // Here the block came from the SDK lookup in the condition above, not from the
                // printer.
                SetVendorNameFromEMX(ref param); // コマーシャルメディアワード用 (SC-P700)

                return Result.New(EmxPrinterError.NoError, (CPBCommon)param);
            }
            else
            {
                // Any other error, or NotFound with no EMX data, is translated and returned with a
                // null block.
                return Result.New(ToEmxPrinterError(mechaParam.Error), (CPBCommon)null);
            }
        }

        /// <summary>
        /// Unlike GetUserMediaMechaParamAsync, a NotFound from the printer is returned as an error
        /// here, with no EMX fallback.
        /// </summary>
        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.UserMediaP900);
            if (mechaParam.Error != EP_Error.NoError)
            {
                return Result.New(ToEmxPrinterError(mechaParam.Error), (CPBCommon)null);
            }

            var mechaParam900 = mechaParam.Value[0];
            SetVendorNameFromEMX(ref mechaParam900);  // コマーシャルメディアワード用 (SC-P700)

            return Result.New(EmxPrinterError.NoError, (CPBCommon)mechaParam900);
        }

        /// <summary>
        /// Reads the EMX data for one ID straight from the SDK, with no printer call.
        /// </summary>
        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            var ret = EmxSdk.GetEMXInfo(this.Series, emxId, out EMX_INFO_1[] emx);

            var ret2 = EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP900 emxMechaParam);

            // Whether the call succeeds depends on the EMX_INFO_1 lookup, and a failure is
            // reported as NotFound with a null block.
            if (ret != EMXResult.OK)
            {
                return Result.New(EmxPrinterError.NotFound, (CPBCommon)null);
            }

            return Result.New(EmxPrinterError.NoError, (CPBCommon)emxMechaParam);
        }


        /// <summary>
        /// メディアを編集します
        /// </summary>
        /// <param name="emxId">emx ID</param>
        /// <param name="mechaParam">メカパラデータ</param>
        /// <param name="profiles">ICCプロファイル</param>
        /// <param name="targetProfileType">変更するプロファイルの種別</param>
        /// <returns>レコード</returns>
        public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(
            uint emxId,
            MechaParamInfoBase mechaParam,
            IEnumerable<IccProfileInfo> profiles,
            ProfileTypes? targetProfileType,
            Boolean isOnPrinterMedia)
        {
            // Without profiles, the caller's parameters are edited in directly. With profiles, a
            // new EMX file is created first and the parameters read back from it are used instead.
            CPBCommon printerMechaParam;
            if (profiles is null)
            {
                printerMechaParam = mechaParam.ToPrinterValue();
            }
            else
            {
                var printerProfileArray = profiles.Select(o => o.ToPrinterValue()).ToArray();
                var printerMechaParamOrig = mechaParam.ToPrinterValue();
                // A failed creation returns CreateMedia with no MediaID.
                if (EmxSdk.CreateEMXFile(Series, emxId, printerMechaParamOrig, printerProfileArray, out EMX_INFO_1 createdEmx) != EMXResult.OK)
                {
                    return Result.New(EmxPrinterError.CreateMedia);
                }
                // The block is read back by the created file's own id, not by emxId.
                var emxMechaParamResult = GetEmxMechaParam(createdEmx.id);
                if (emxMechaParamResult.Error != EmxPrinterError.NoError)
                {
                    return Result.New(emxMechaParamResult.Error);
                }
                printerMechaParam = emxMechaParamResult.Value;
            }

            // Any failure from here on is reported as PrinterConnection but still carries the
            // MediaID.
            if (EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] profileInfos) != EMXResult.OK)
            {
                return Result.New(EmxPrinterError.PrinterConnection, (uint?)printerMechaParam.MediaID);
            }

            // The EMX file under emxId is edited using the profile list read just above.
            if (EmxSdk.EditEMXFile(Series, emxId, printerMechaParam, profileInfos, out EMX_INFO_1 editedEmx) != EMXResult.OK)
            {
                return Result.New(EmxPrinterError.PrinterConnection, (uint?)printerMechaParam.MediaID);
            }

            // The printer is updated only for on-printer media, and only if the printer still
            // holds this ID as user media; otherwise the EMX edit alone counts as success.
            if (isOnPrinterMedia)
            {
                var mediaInfoResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP900>(_handle, emxId, EP_MediaType.UserMediaP900);
                if (mediaInfoResult.Error == EP_Error.NoError)
                {
                    var res = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerMechaParam);
                    // The printer's edit result is translated, and the MediaID is returned whether
                    // it failed or not.
                    return Result.New(ToEmxPrinterError(res), (uint?)printerMechaParam.MediaID);
                }
            }
            return Result.New(EmxPrinterError.NoError, (uint?)printerMechaParam.MediaID);
        }

        #endregion
    }
}
