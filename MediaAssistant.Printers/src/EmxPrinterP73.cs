/*
 * Lists and reads the standard and user media on one printer series, and edits user media through
 * the printer connection (`_handle`) and the media definition (EMX) files. Printer queries return
 * `MechaParamP73` values, which are then patched from the EMX file for the same series and media
 * ID. For standard media the whole parameter is replaced, and for user media only the vendor is
 * copied. Lookups by ID first fetch the standard-media ID summary to choose the standard or user
 * path. Editing may rebuild the EMX file with profiles, then rewrites it with ink density, and
 * only then updates the printer copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P73;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.Extensions;

namespace MediaAssistant.Printers
{
    public class EmxPrinterP73 : EmxPrinter
    {
        public override string QueryParam
        {
            get
            {
                // Every series other than SCP7300, including unknown ones, falls through to the
                // SCP9300 value.
                switch (Series)
                {
                    case SCP7300:
                        return "scp73xx";
                    case SCP9300:
                    default:
                        return "scp93xx";
                }
            }
        }
        public override string EmxSeries { get;  } = "SC-P9300 Series";

        public EmxPrinterP73(string name, string series, string serial)
            : base(name, series, serial)
        {
        }

        protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            // The media type is chosen with the flag inverted, so standard media is passed as
            // false.
            var type = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);

            // A `CPBCommon` from another series yields null rather than a record.
            if (mechaParam is MechaParamP73 mechaParamP73)
            {
                return new MediaRecordP73(emxInfo, mechaParamP73, type);
            }

            return null;
        }

        // 標準メディアのNameはCPBから取得できないため、エクスプローラーから取る。
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP73 standardMechaParam)
        {
            MechaParamP73 emxMechaParam;
            // When the EMX lookup fails, the printer's parameter is kept unchanged. On success,
            // the printer's `MediaName` is copied into the EMX parameter, which then replaces the
            // caller's value entirely.
            if (EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out emxMechaParam) == EMXResult.NoError)
            {
                standardMechaParam.MediaName.CopyTo(emxMechaParam.MediaName, 0);
                standardMechaParam = emxMechaParam;
            }
        }

        // メディア情報からベンダー名を取得するのはCPBどころかエクスプローラーからも取れない。エクスプローラーから取っているのは、SDKで取れないのは不便だからサポートしてくれ！とリクエストしているのプレッシャー目的。
        protected void SetVendorNameFromEmx(ref MechaParamP73 userMechaParam)
        {
            MechaParamP73 emxMechaParam;
            // Only `Vendor` is taken from the EMX file, and the rest of the printer's user-media
            // parameter stays as read. A failed lookup leaves `Vendor` as the printer reported it.
            if (EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out emxMechaParam) == EMXResult.NoError)
            {
                userMechaParam.Vendor = emxMechaParam.Vendor;
            }
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            var standardMediaResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP73>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP73);
            if (standardMediaResult.Error == EP_Error.NoError)
            {
                for (int i = 0; i < standardMediaResult.Value.Length; i++)
                {
                    // The flag is saved before the replacement and written back afterwards,
                    // because the replacement would otherwise carry the EMX file's value instead
                    // of the printer's.
                    var isPrintersGenuine = standardMediaResult.Value[i].IsPrintersGenuineMedia;
                    // Passing the array element by ref patches the list in place, so the returned
                    // array holds the merged values.
                    SetStandardMediaMechaParamFromEmx(ref standardMediaResult.Value[i]);
                    standardMediaResult.Value[i].IsPrintersGenuineMedia = isPrintersGenuine;
                }
            }

            // The array is returned even when the error is not `NoError`; callers must check the
            // error first.
            return Result.New<EmxPrinterError, CPBCommon[]>(ToEmxPrinterError(standardMediaResult.Error), standardMediaResult.Value);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP73>(_handle, uint.MaxValue, EP_MediaType.UserMediaP73);
            if (result.Error == EP_Error.NoError)
            {
                for (int i = 0; i < result.Value.Length; i++)
                {
                    SetVendorNameFromEmx(ref result.Value[i]);
                }
            }

            return Result.New<EmxPrinterError, CPBCommon[]>(ToEmxPrinterError(result.Error), result.Value);
        }

        /// <summary>
        /// プリンターに登録された登録メディアから指定されたIDのパラメーターを返却する。
        /// </summary>
        /// <preconditions>通信接続が完了していること。</preconditions>
        /// <returns>パラメーター(標準, ユーザー, エラーがパラメーター)</returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (result.Error != EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.Communication, default(CPBCommon));
            }

            // The summary is a list of standard media IDs. An ID missing from it is treated as
            // user media.
            if (result.Value.Any(o => o == emxId))
            {
                return await GetStandardMediaMechaParamAsync(emxId);
            }

            // Unlike `GetMediaInfoIDOnPrinterAsync`, this path can fall back to the EMX file when
            // the printer does not hold the user medium.
            return await GetUserMediaMechaParamAsync(emxId);
        }

        /// <summary>
        /// プリンターに登録された登録メディアから指定されたIDのパラメーターを返却する。
        /// </summary>
        /// <preconditions>通信接続が完了していること。</preconditions>
        /// <returns>パラメーター(標準, ユーザー, エラーがパラメーター)</returns>
        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var standardMediaSummaryResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
            if (standardMediaSummaryResult.Error != EP_Error.NoError)
            {
                return Result.New(EmxPrinterError.Communication, default(CPBCommon));
            }

            if (standardMediaSummaryResult.Value.Any(o => o == emxId))
            {
                return await GetStandardMediaMechaParamAsync(emxId);
            }

            // This path never consults the EMX file for a medium that is missing on the printer,
            // so `NotFound` is returned as an error.
            return await GetUserMediaMechaParamOnPrinterAsync(emxId);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP73>(_handle, emxId, EP_MediaType.StandardMediaP73);
            if (result.Error != EP_Error.NoError)
                return Result.New(ToEmxPrinterError(result.Error), default(CPBCommon));

            // Only the first element is used, and a successful query is assumed to return at least
            // one.
            var standardMechaParam = result.Value[0];
            var isPrintersGenuine = standardMechaParam.IsPrintersGenuineMedia;
            SetStandardMediaMechaParamFromEmx(ref standardMechaParam);
            standardMechaParam.IsPrintersGenuineMedia = isPrintersGenuine;

            return Result.New(EmxPrinterError.NoError, (CPBCommon)standardMechaParam);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP73>(_handle, emxId, EP_MediaType.UserMediaP73);
            if (result.Error == EP_Error.NoError)
            {
                var userMechaParam = result.Value[0];
                SetVendorNameFromEmx(ref userMechaParam);

                return Result.New(EmxPrinterError.NoError, (CPBCommon)userMechaParam);
            }
            // A user medium that exists only as an EMX file is still returned as success, built
            // from that file. Any other printer error, or a missing file, returns the printer's
            // error.
            if (result.Error == EP_Error.NotFound)
            {
                if (EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP73 emxMechaParam) == EMXResult.NoError)
                {
                    // The vendor is read again from the same EMX file and ID.
                    SetVendorNameFromEmx(ref emxMechaParam);

                    return Result.New(EmxPrinterError.NoError, (CPBCommon)emxMechaParam);
                }
            }

            return Result.New(ToEmxPrinterError(result.Error), default(CPBCommon));
        }

        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP73>(_handle, emxId, EP_MediaType.UserMediaP73);
            if (result.Error == EP_Error.NoError)
            {
                var userMechaParam = result.Value[0];
                SetVendorNameFromEmx(ref userMechaParam);

                return Result.New(EmxPrinterError.NoError, (CPBCommon)userMechaParam);
            }

            return Result.New(ToEmxPrinterError(result.Error), default(CPBCommon));
        }

        /// <summary>
        /// EMXからメディアパラメーターを返却する。
        /// </summary>
        /// <preconditions></preconditions>
        /// <returns>EMXパラメーター(エラー)、</returns>
        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            var emxResult = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] emxInfos);
            // This call's own result is ignored. Only the `EMX_INFO_1` lookup above decides
            // whether the file counts as readable.
            EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP73 emxMechaParam);
            if (emxResult != EMXResult.NoError)
                return Result.New(EmxPrinterError.EmxFile, default(CPBCommon));

            return Result.New(EmxPrinterError.NoError, (CPBCommon)emxMechaParam);
        }

        /// <summary>
        /// ユーザーメディアを編集する。
        /// </summary>
        /// <preconditions>メディア情報とメカ系パラメーターが指定出来ること。プロファイルが不要の場合、null を代入すること。(ユーザーメディアを編集するのに、プロファイルは不要やろうけど)</preconditions>
        /// <param name="profiles">プロファイル情報。不要(=プロファイル再構築する必要がない)の場合、null。</param>
        /// <param name="targetProfileType">プロファイルを再構築したときの対象タイプ。この値は、現在の使われているメディアのプロセスタイプから指定してください。使っているメディアを編集する場合、プリンター側が出力時に意識する。2step目を使った場合は3step目は1step目の設定を引き継ぐ。</param>
        /// <param name="isOnPrinterMedia">プリンター本体に登録する場合は、true</param>
        public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, uint inkDensityColor, uint inkDensityBlack, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            var inkDensityInfo = new EMX_INK_DENSITY_INFO_1 { ink_density_color = inkDensityColor, ink_density_black = inkDensityBlack };
            var updEmxId = emxId;

            // The online check is done only for printer-registered media, so offline editing of
            // EMX-only media still proceeds.
            if (isOnPrinterMedia)
            {
                if (await PrinterIF.EP_IsOnlineAsync(_handle) != EP_Error.NoError) // >P9#xx ユーザーメディア登録でオフラインを考慮する
                    return Result.New(EmxPrinterError.Communication);
            }

            CPBCommon printerValue;
            // With profiles, the EMX file is recreated first and may receive a new ID. The
            // parameter used from then on is reread from that file rather than taken from the
            // caller. Without profiles, `updEmxId` stays equal to `emxId` and the caller's
            // parameter is used directly.
            if (profiles != null)
            {
                EMX_PROFILE_INFO_1[] infos = profiles.Select(o => o.ToPrinterValue()).ToArray();
                var mecha = mechaParam.ToPrinterValue();
                if (EmxSdk.CreateEMXFile(Series, emxId, mecha, infos, out EMX_INFO_1 stepParamUpdated) != EMXResult.NoError)
                    return Result.New(EmxPrinterError.EmxFileCreation);
                var emxInfoResult = GetEmxMechaParam(stepParamUpdated.id);
                if (emxInfoResult.Error != EmxPrinterError.NoError)
                    return Result.New(emxInfoResult.Error);
                printerValue = emxInfoResult.Value;
                updEmxId = stepParamUpdated.id;
            }
            else
            {
                printerValue = mechaParam.ToPrinterValue();
            }

            // The current step information of the file is read so that the edit can be passed the
            // existing entries alongside the new parameter and ink density.
            if (EmxSdk.GetEMXInfo(Series, updEmxId, out EMX_INFO_1[] updEmx) != EMXResult.NoError)
                return Result.New(EmxPrinterError.EmxFileEdit, new uint?(printerValue.MediaID));

            // Failures here still return the media ID, so the caller can tell which medium was
            // being edited.
            if (EmxSdk.EditEMXFile(Series, updEmxId, printerValue, inkDensityInfo, updEmx, out EMX_INFO_1 _) != EMXResult.NoError)
                return Result.New(EmxPrinterError.EmxFileEdit, new uint?(printerValue.MediaID));

            if (isOnPrinterMedia)
            {
                // The printer is updated only if it already holds `emxId` as user media. If that
                // query fails, the printer is left untouched and `NoError` is still returned,
                // because the EMX file has already been edited.
                var mediaInfoResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP73>(_handle, emxId, EP_MediaType.UserMediaP73);
                if (mediaInfoResult.Error == EP_Error.NoError)
                    return Result.New(ToEmxPrinterError(await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerValue)), new uint?(printerValue.MediaID));
            }
            return Result.New(EmxPrinterError.NoError, new uint?(printerValue.MediaID));
        }
    }
}
