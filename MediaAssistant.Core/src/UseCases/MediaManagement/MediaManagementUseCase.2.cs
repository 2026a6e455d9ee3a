/*
 * Coordinates media operations on an IEmxPrinter: listing, cloning, removing, editing, exporting
 * and importing media, and downloading media that the printer lacks from the content server. A
 * public method typically asks the user first through the dialog or file services, then calls the
 * printer, maps its EmxPrinterError into MediaManagementErrors, and after a change calls
 * SyncMediaAsync so the cache matches the printer. The only state is the five services set in the
 * constructor. Batch export is a three-step sequence: MakeExportPathList, then CheckFileExist,
 * then ExportMultipleMediaAsync, all relying on the same path-list layout. RestoreMediaAsync
 * supplies missing media for clone, import and selection.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaDownload;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.MediaManagement
{
    /// <summary>
    /// MediaManagementクラス
    /// </summary>
    public class MediaManagementUseCase
    {
        #region property and member
        /// <summary>
        /// MediaDownloadUseCaseインスタンス
        /// </summary>
        private MediaDownloadUseCase _mediaDownloadUseCase;
        /// <summary>
        /// IContentServerAccessorインスタンス
        /// </summary>
        private IContentServerAccessor _contentServerAccessor;
        /// <summary>
        /// ISaveFileServiceインスタンス
        /// </summary>
        private ISaveFileService _saveFileService;
        /// <summary>
        /// IOpenFileServiceインスタンス
        /// </summary>
        private IOpenFileService _openFileService;
        /// <summary>
        /// IMediaManagementDialogServiceインスタンス
        /// </summary>
        private IMediaManagementDialogService _showMediaEditService;
        #endregion
        #region constructor
        /// <summary>
        /// MediaManegementUseCaseのインスタンスを作成します。
        /// </summary>
        /// <param name="mediaDownloadUseCase">MediaDowmloadUseCaseインスタンス</param>
        /// <param name="contentServerAccessor">IContentServerAccessorインスタンス</param>
        /// <param name="saveFileService">ISaveFileServiceインスタンス</param>
        /// <param name="openFileService">IOpenFileServiceインスタンス</param>
        /// <param name="showMediaEditService">IMediaManagementDialogServiceインスタンス</param>
        public MediaManagementUseCase(MediaDownloadUseCase mediaDownloadUseCase, IContentServerAccessor contentServerAccessor, ISaveFileService saveFileService, IOpenFileService openFileService, IMediaManagementDialogService showMediaEditService)
        {
            // 各メンバーの初期化
            this._mediaDownloadUseCase = mediaDownloadUseCase;
            this._contentServerAccessor = contentServerAccessor;
            this._saveFileService = saveFileService;
            this._openFileService = openFileService;
            this._showMediaEditService = showMediaEditService;
        }
        #endregion
        #region publicfunction
        /// <summary>
        /// プリンター差し込まれている機種が対応機種の場合にメディア情報リストを取得します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <returns>成功の場合:メディア情報リストの非同期処理タスク&#10;失敗の場合:MediaManagementErrors.PrinterConnectionError</returns>
        public async Task<Result<MediaManagementErrors, IEnumerable<MediaRecord>>> EnumMediaAsync(IEmxPrinter printer)
        {
            // Any error other than NoError is reported as PrinterConnectionError. result.Value is
            // passed on whatever the error, so callers should check the error before using the
            // list.
            var result = await printer.GetMediaRecordsAsync();
            return Result.New(result.Error == EmxPrinterError.NoError ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterConnectionError, result.Value);
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、書き出し可能対象のメディア情報リストを取得します
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <returns>成功の場合:書き出し可能対象のメディア情報リスト&#10;失敗の場合:MediaManagementErrors.PrinterConnectionError</returns>
        public async Task<Result<MediaManagementErrors, IEnumerable<MediaRecord>>> EnumExportableMediaAsync(IEmxPrinter printer)
        {
            // Same mapping as EnumMediaAsync, but it asks the printer for only the records it
            // reports as exportable.
            var result = await printer.GetExportableMediaRecordsAsync();
            return Result.New(result.Error == EmxPrinterError.NoError ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterConnectionError, result.Value);
        }
        /// <summary>
        /// 指定したプリンタのメディアを基準で画像キャッシュを更新します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="forceSync">有効の場合メディアキャッシュの画像キャッシュを強制的に書き換えるかどうかのフラグ</param>
        /// <returns>更新の結果を示す非同期処理タスク</returns>
        public async Task<bool> SyncMediaAsync(IEmxPrinter printer, bool forceSync = false)
        {
            // Passes the flag straight to the printer. True forces the image cache to be
            // rewritten; false leaves the refresh to the printer.
            return await printer.SyncMediaAsync(forceSync);
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したEMXIDのメディアを複製します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="emxId">複写するメディアのEMXID</param>
        /// <returns>成功の場合:複写先EMXID&#10;失敗の場合:MediaManagementErrors</returns>
        public async Task<Result<MediaManagementErrors,uint?>> CloneMediaAsync(IEmxPrinter printer,uint emxId)
        {
            // The user is asked before any lookup, so declining returns Abort without touching the
            // printer.
            if (!this._showMediaEditService.ConfirmCopyMedia())
            {
                return Result.New(MediaManagementErrors.Abort);
            }
            // A medium that is not registered can still be cloned if its type can be downloaded.
            // It is restored from the content server first, and any restore failure is returned as
            // is.
            if (printer.GetEmxInfo(emxId) == null)
            {
                if (printer.IsDownloadableMediaType(emxId))
                {
                    var ret = await RestoreMediaAsync(printer, emxId);
                    if(ret != MediaManagementErrors.NoError)
                    {
                        return Result.New(ret);
                    }
                }
                else
                {
                    return Result.New(MediaManagementErrors.EmxNotFound);
                }
            }

            // result.Value holds the EMXID of the new copy and is only returned on the NoError
            // branch.
            var result = await printer.CloneEmxMediaAsync(emxId);
            // The position of the default label does not affect matching: C# checks each case
            // label first, so NoError still reaches its own branch.
            switch (result.Error)
            {
                case EmxPrinterError.InsufficientBank:
                    return Result.New(MediaManagementErrors.InsufficientBankError);
                case EmxPrinterError.SetMedia:
                case EmxPrinterError.GetMedia:
                case EmxPrinterError.CreateMedia:
                case EmxPrinterError.DiskAccess:
                    return Result.New(MediaManagementErrors.EmxAccessError);
                case EmxPrinterError.NotFound:
                case EmxPrinterError.PrinterConnection:
                case EmxPrinterError.PrinterAccess:
                    return Result.New(MediaManagementErrors.PrinterConnectionError);
                default:
                    return Result.New(MediaManagementErrors.Unknown);
                case EmxPrinterError.NoError:
                    // The sync is forced because a new medium was added. If only the sync fails,
                    // the new ID is still returned, paired with MediaSyncError.
                    var syncResult = await printer.SyncMediaAsync(true);
                    return Result.New(syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError, result.Value);
            }
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したメディア情報リストのメディアを削除します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="list">削除するメディア情報リスト</param>
        /// <returns>成功の場合:削除するメディア情報リストの非同期処理タスク&#10;失敗の場合:MediaManagementErrors</returns>
        public async Task<Result<MediaManagementErrors, IEnumerable<uint>>> RemoveMediaAsync(IEmxPrinter printer, IEnumerable<MediaManagementInfo> list)
        {
            // errCode keeps the first failure from the loop below.
            var errCode = MediaManagementErrors.NoError;
            // The Stack yields items in reverse order of the input list, so removal runs from the
            // last item to the first.
            var removeMediaList = new Stack<MediaManagementInfo>(list);
            if (!this._showMediaEditService.ConfirmRemoveMedia())
            {
                // On Abort nothing has been removed, so every input ID is returned.
                return Result.New(MediaManagementErrors.Abort, removeMediaList.Select(o => o.ID).AsEnumerable());
            }
            while (removeMediaList.Count > 0)
            {
                var paramItem = removeMediaList.Peek();
                // Passing false for showDialog stops each item from asking again after the single
                // confirmation above. The first failure is kept, so a later success does not hide it.
                var removeResult = await RemoveMediaAsync(printer, paramItem.ID, true, false);
                // For example, results NoError, PrinterConnectionError, NoError leave errCode at
                // PrinterConnectionError.
                if (errCode == MediaManagementErrors.NoError)
                {
                    errCode = removeResult;
                }
                removeMediaList.Pop();
            }

            return Result.New(errCode, removeMediaList.Select(o => o.ID).AsEnumerable());
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したEMXIDのメディアを削除します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="emxId">削除するメディアのEMXID</param>
        /// <returns>MediaManagementErrors</returns>
        public async Task<MediaManagementErrors> RemoveMediaAsync(IEmxPrinter printer, uint emxId, bool bMultiSelecting, bool showDialog = true)
        {
            // Only callers that have already asked the user, such as the batch overload, pass
            // false.
            if(showDialog)
            {
                if (!this._showMediaEditService.ConfirmRemoveMedia())
                {
                    return MediaManagementErrors.Abort;
                }
            }
            // Only the printer's unregister result decides the outcome. Syncing happens only after
            // an actual removal.
            switch (await printer.UnregisterEmxMediaAsync(emxId))
            {
                // A medium the printer no longer has counts as removed, so NoError is returned and
                // no sync is done.
                case EmxPrinterError.NotFound:
                    return MediaManagementErrors.NoError;
                // A non-forced sync is enough here because media only disappear.
                case EmxPrinterError.NoError:
                    return (await printer.SyncMediaAsync(false) ?
                        MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError);
                // Every other printer error, such as an access failure, is reported as
                // PrinterConnectionError.
                default:
                    return MediaManagementErrors.PrinterConnectionError;
            }
        }
        /// <summary>
        /// インポートメニューイベント
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <returns>Task</returns>
        public async Task<MediaManagementErrors> selectedMediaImportAsync(IEmxPrinter printer, uint targetMediaID)
        {
            // The order is confirm, then pick a file, then verify the ID. Cancelling either dialog
            // returns Abort before any file is opened.
            if (!this._showMediaEditService.ConfirmImport())
            {
                return MediaManagementErrors.Abort;
            }

            string selectedFile = _openFileService.SelectFile();
            if (selectedFile == null)
            {
                return MediaManagementErrors.Abort;
            }

            // The chosen file must describe the same EMXID as targetMediaID. For example, a file
            // reporting 12 for target 15 gives MediaUnmatch without importing.
            if (printer.GetEmxID(selectedFile) != targetMediaID)
            {
                return MediaManagementErrors.MediaUnmatch;
            }

            EmxPrinterError ret;
            // The file is opened read-only and disposed before syncing, so it is released even if
            // the sync fails.
            using (var selectedStream = new FileStream(selectedFile, FileMode.Open, FileAccess.Read))
            {
                ret = await printer.ImportOnlyEmxMediaAsync(selectedStream);
            }
            // Every import error is reported as PrinterConnectionError here, unlike the finer
            // mapping in the other import methods.
            if (ret != EmxPrinterError.NoError)
            {
                return MediaManagementErrors.PrinterConnectionError;
            }
            // A forced sync refreshes the cache after a new medium is registered.
            bool syncresult = await printer.SyncMediaAsync(true);

            return syncresult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError;
        }
        /// <summary>
        /// PCのみのメディアを削除します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="emxId">削除するメディアのEMXID</param>
        /// <returns>MediaManagementErrors</returns>
        public async Task<MediaManagementErrors> RemoveMediaPCOnlyAsync(IEmxPrinter printer, uint emxId)
        {
            // The PC-side copy is removed by series and EMXID, after the user confirms.
            if (!this._showMediaEditService.ConfirmRemovePCMedia())
            {
                return MediaManagementErrors.Abort;
            }
            // The printer is queried before the deletion, and the query's error is kept only to
            // decide the final result.
            var isConnectedPrinter = await printer.GetMechaParamInfoAsync(emxId);
            // Any deletion error stops the method before syncing.
            if (await printer.DeleteEmxMediaAsync(printer.EmxSeries, emxId) != EmxPrinterError.NoError)
            {
                return MediaManagementErrors.PrinterConnectionError;
            }

            var syncResult = await printer.SyncMediaAsync(true);
            // If the earlier query reported PrinterConnection, the result is
            // PrinterConnectionError even though deletion and sync ran. Otherwise the sync result
            // decides between NoError and MediaSyncError.
            return (isConnectedPrinter.Error == EmxPrinterError.PrinterConnection) ? MediaManagementErrors.PrinterConnectionError : (syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError);
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したEMXIDのメディアを編集します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="emxId">編集するメディアのEMXID</param>
        /// <param name="isOnPrinterMedia">プリンター上にあるメディアならtrue</param>
        /// <param name="isOnPCMedia">プリンターにはないメディアならtrue</param>
        /// <returns>eMX編集ダイアログが閉じたらnull&#10;編集ダイアログで複写のチェックがついていれば複写後のEMXID;ついていなければ編集対象の値</returns>
        public async Task<Result<MediaManagementErrors, uint?>> EditMediaAsync(IEmxPrinter printer, uint emxId, bool isOnPrinterMedia, bool isOnPCMedia)
        {
            // The medium must already be registered. Unlike clone, no download is tried here.
            if (printer.GetEmxInfo(emxId) == null)
            {
                return Result.New(MediaManagementErrors.EmxNotFound);
            }

            var result = await _showMediaEditService.ShowEditDialogAsync(printer, emxId);
            // A dialog that returns nothing, or returns neither mechanical parameters nor a
            // profile, counts as cancelled.
            if (result == null || (result.MechaParam == null && result.ProfileInfo == null))
            {
                return Result.New(MediaManagementErrors.Abort);
            }

            // ret.Value carries the EMXID to report back: a copy's ID when the dialog chose to
            // copy, otherwise the edited one.
            var ret = await printer.EditMediaAsync(emxId, result.MechaParam, result.ProfileInfo, result.TargetProfile, isOnPrinterMedia);
            if (ret.Error != EmxPrinterError.NoError)
            {
                // Any edit error is reported as PrinterConnectionError, and no sync is done.
                return Result.New(MediaManagementErrors.PrinterConnectionError);
            }

            // The sync runs before the PC-side deletion below. Its result is the one returned, so
            // a later successful deletion does not change it.
            bool syncResult = await printer.SyncMediaAsync(false);

            // Only when a profile was edited and the medium exists only on the PC is the original
            // PC file deleted. A deletion failure overrides the sync result.
            if (result.ProfileInfo != null)
            {
                if (isOnPCMedia)
                {
                    if (await printer.DeleteEmxMediaAsync(printer.EmxSeries, emxId) != EmxPrinterError.NoError)
                    {
                        return Result.New(MediaManagementErrors.PrinterConnectionError);
                    }
                }
            }

            // A sync failure still returns the ID, paired with MediaSyncError.
            return Result.New(syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError, ret.Value);
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したEMXIDのメディアをダウンロードします。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="emxId">ダウンロードするメディアのEMXID</param>
        /// <returns>MediaManagementErrors</returns>
        public async Task<MediaManagementErrors> RestoreMediaAsync(IEmxPrinter printer, uint emxId)
        {
            // SearchAsync separates three outcomes: null for no matching record, a network-error
            // marker, or a URL and file name to download.
            var paramItem = await this.SearchAsync(printer, emxId);
            if (paramItem == null)
            {
                return MediaManagementErrors.MediaNotFound;
            }
            // Network failures are checked before downloading, so Download is only called with a
            // real URL.
            if (paramItem.isNetworkError)
            {
                return MediaManagementErrors.NetworkError;
            }
            // Download results not listed below map to NoError. For example, InsufficientBankError
            // from the download becomes InsufficientBankError here, while DownloadError becomes
            // NetworkError.
            return (await _mediaDownloadUseCase.Download(printer, paramItem, false, true))
                switch
                {
                    MediaDownloadErrors.DownloadError => MediaManagementErrors.NetworkError,
                    MediaDownloadErrors.InsufficientBankError => MediaManagementErrors.InsufficientBankError,
                    MediaDownloadErrors.PrinterError => MediaManagementErrors.PrinterConnectionError,
                    _ => MediaManagementErrors.NoError,
                };
        }
        /// <summary>
        /// メディア検索アクセス処理を行います。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="emxId">検索するメディアのEMXID</param>
        /// <returns>MediaDownloadInfo</returns>
        private async Task<MediaDownloadInfo> SearchAsync(IEmxPrinter printer, uint emxId)
        {
            try
            {
                // The query filters by region, by the single EMXID and by the printer's
                // QueryParam; the null arguments apply no other filter.
                var resultList = await this._contentServerAccessor.GetMediaListAPI(null, Settings.Region, null, null, null, null, (uint?)emxId, new string[] { printer.QueryParam }, null, null);
                // Only the first matching record is used; any others are ignored.
                var result = resultList.Records.FirstOrDefault();
                if (result != null)
                {
                    return new MediaDownloadInfo() { url = result.Url, name = result.FileName };
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // HttpClient reports timeouts as TaskCanceledException, so both timeouts and HTTP
                // failures become a network-error marker. Other exceptions propagate to the
                // caller.
                return new MediaDownloadInfo() { isNetworkError = true };
            }
            // Reached when the query succeeds but returns no records; RestoreMediaAsync turns this
            // into MediaNotFound.
            return null;
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したEMXIDのメディアを書き出します。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="mediaRecord">書き出すメディア</param>
        /// <param name="inputVendorName">ベンダー名、nullの場合にはメディア名</param>
        /// <returns>MediaManagementErrors</returns>
        public async Task<MediaManagementErrors> ExportMediaAsync(IEmxPrinter printer, MediaRecord mediaRecord, string inputVendorName)
        {
            // EMY and EMYv2 records always export as .emy2. Other types get .emx only if the
            // printer can distribute the ICC profile, and .emy2 otherwise.
            string emxType = ".emy2";
            if (mediaRecord.EMXType != EMXType.EMYv2 && mediaRecord.EMXType != EMXType.EMY)
            {
                emxType = printer.CanDistributeIccProfile(mediaRecord.ID) ? ".emx" : ".emy2";
            }

            // An empty or null vendor input falls back to the record's own vendor, and that same
            // name is passed to ExportAsync.
            var inVName = string.IsNullOrEmpty(inputVendorName) ? mediaRecord.Vendor : inputVendorName;
            // For example, queue "Q1", vendor "V" and media "Matte" with .emx give
            // "Q1_V_Matte.emx".
            var fileName = string.Format("{0}_{1}_{2}{3}", printer.QueueName, inVName, mediaRecord.MediaName, emxType);
            // Characters invalid in a file name become '_'. For example, media "A/B" turns
            // "Q1_V_A/B.emx" into "Q1_V_A_B.emx". A null path from the save dialog means the user
            // cancelled.
            fileName = MakeValidExportFileName(fileName);
            var path = _saveFileService.SelectFile(fileName);
            if (path == null)
            {
                return MediaManagementErrors.Abort;
            }

            try
            {
                // ExportAsync reports failure by throwing EmxPrinterException rather than by
                // returning an error code. Other exception types are not caught here.
                await printer.ExportAsync(mediaRecord.ID, inVName, path);
            }
            catch (EmxPrinterException e)
            {
                // PrinterAccess and NotFoundEMXID keep their own codes; every other printer error
                // becomes ExportError.
                switch (e.Error)
                {
                    case EmxPrinterError.PrinterAccess:
                        return MediaManagementErrors.PrinterConnectionError;
                    case EmxPrinterError.NotFoundEMXID:
                        return MediaManagementErrors.NotFoundEMXID;
                    default:
                        return MediaManagementErrors.ExportError;
                }
            }
            return MediaManagementErrors.NoError;
        }
        /// <summary>
        /// 書き出し用のメディアファイルパスリストを作る
        /// </summary>
        /// <param name="list">書き出すメディア情報</param>
        /// <returns>書き出し用ファイルパスリスト</returns>
        public List<string> MakeExportPathList(IEmxPrinter printer, IEnumerable<MediaRecord> list, string vendorName)
        {
            //名前の無効な文字を置き換える、カスタムの関数です。
            string validFileName(string name)
            {
                // Same replacement as MakeValidExportFileName.
                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(c, '_');
                }

                return name;
            }

            // The result has a fixed layout: index 0 is the chosen folder and each later entry is
            // a bare file name. CheckFileExist and ExportMultipleMediaAsync both rely on this.
            var pathList = new List<string>();
            var path = this._saveFileService.SelectFolder(null);
            // Cancelling or an empty folder gives an empty list, with no folder entry at index 0.
            if (path == null || path == "")
            {
                return pathList;
            }
            pathList.Add(path);

            // The Stack reverses the input order. ExportMultipleMediaAsync builds the same kind of
            // Stack from the same list, so entry i here matches its i-th export only if both
            // receive the list in the same order.
            var stack = new Stack<MediaRecord>(list);
            while (stack.Count > 0)
            {
                var item = stack.Peek();
                // A vendor that was entered overwrites each record's Vendor in place, so the caller's
                // objects carry the new vendor afterwards; with none, the record keeps its own.
                item.Vendor = string.IsNullOrEmpty(vendorName) ? item.Vendor : vendorName;
                // Only EMYv2 forces .emy2 here. Other types, including EMY, depend on whether the
                // ICC profile can be distributed.
                string emxType = ".emy2";
                if (item.EMXType != EMXType.EMYv2)
                {
                    emxType = printer.CanDistributeIccProfile(item.ID) ? ".emx" : ".emy2";
                }
                // A null vendor becomes an empty segment, giving names like "Q1__Matte".
                var retVendorName = string.IsNullOrEmpty(item.Vendor) ? "" : item.Vendor;
                // The record's own file extension is added first so that the extension removal
                // below strips that and not part of the media name.
                var fileNmae = string.Format("{0}_{1}_{2}{3}", printer.QueueName, retVendorName, item.MediaName, Path.GetExtension(item.EmxFileName));
                fileNmae = validFileName(fileNmae);
                // For example, media "Gloss 1.5" with EmxFileName "x.emx" gives "Q1_V_Gloss
                // 1.5.emx", which becomes "Q1_V_Gloss 1.5" and finally "Q1_V_Gloss 1.5.emy2".
                fileNmae = Path.GetFileNameWithoutExtension(fileNmae) + emxType;
                pathList.Add(fileNmae);
                stack.Pop();
            }
            return pathList;
        }
        /// <summary>
        /// Expects the MakeExportPathList layout and returns the names in it that already exist in
        /// the folder, so the caller can ask about overwriting before exporting.
        /// </summary>
        public List<string> CheckFileExist(List<string> filePathList)
        {
            var existPathList = new List<string>();

            // The loop starts at 1 because index 0 is the folder, not a file. A list with only the
            // folder, or an empty list, yields an empty result.
            for (var i = 1; i < filePathList.Count; i++)
            {
                var fileName = filePathList[i];
                var filePath = Path.Combine(filePathList[0], fileName);
                // Each name is combined with the folder at index 0. For example, "C:\out" and
                // "Q1_V_Matte.emx" are checked as "C:\out\Q1_V_Matte.emx".
                if (File.Exists(filePath))
                {
                    existPathList.Add(fileName);
                }
            }
            return existPathList;
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したメディア情報リストを複数書きだします。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="list">書き出すメディア情報リスト</param>
        /// <param name="vendorName">ベンダー名、nullの場合にはメディア名</param>
        /// <returns>MediaManagementErrors</returns>
        public async Task<MediaManagementErrors> ExportMultipleMediaAsync(IEmxPrinter printer, IEnumerable<MediaRecord> list, string vendorName, List<string> filePathList)
        {
            // The same reversed order as MakeExportPathList, so filePathList[i] is the name made
            // for this record.
            var exportList = new Stack<MediaRecord>(list);
            // i starts at 1 to skip the folder entry at index 0. filePathList needs at least as
            // many names as records, or indexing throws.
            int i = 1;
            while (exportList.Count > 0)
            {
                var exportMedia = exportList.Peek();
                // As in MakeExportPathList, an entered vendor overwrites the record's Vendor in
                // place, and that value is what ExportAsync writes.
                exportMedia.Vendor = string.IsNullOrEmpty(vendorName) ? exportMedia.Vendor : vendorName;
                var path = Path.Combine(filePathList[0], filePathList[i++]);
                try
                {
                    await printer.ExportAsync(exportMedia.ID, exportMedia.Vendor, path);
                }
                catch (EmxPrinterException e)
                {
                    // The first failure ends the batch. Records already exported stay exported and
                    // unchecked; the rest keep their check state.
                    switch (e.Error)
                    {
                        case EmxPrinterError.PrinterAccess:
                            return MediaManagementErrors.PrinterConnectionError;
                        case EmxPrinterError.NotFoundEMXID:
                            return MediaManagementErrors.NotFoundEMXID;
                        default:
                            return MediaManagementErrors.ExportError;
                    }
                }
                // Clearing the check marks this record as done, so the caller can tell exported
                // records from those left when a failure stopped the loop.
                exportMedia.IsMediaChecked = false;
                exportList.Pop();
            }
            return MediaManagementErrors.NoError;
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、選択したファイルのメディアをインポートします。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <returns>成功の場合:選択した先頭ファイルのEMXID&#10;失敗の場合:MediaManagementErrors</returns>
        public async Task<Result<MediaManagementErrors, uint?>> ImportMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, bool isForceImport)
        {
            // A null array means the dialog was cancelled. Nothing is copied or imported.
            string[] selectedFiles = _openFileService.SelectFiles();
            if (selectedFiles == null)
            {
                return Result.New(MediaManagementErrors.Abort);
            }

            // Maps each original path to its temporary copy, and is used by the finally block to
            // remove copies. Selecting the same path twice would make Add throw, which the outer
            // catch reports as ImportError.
            var files = new Dictionary<string, string>();
            try
            {
                foreach (string path in selectedFiles)
                {
                    // The copy keeps the original extension under a new GUID name, so the printer
                    // reads a private copy while the user's file is left as it is.
                    var pathTmp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString() + System.IO.Path.GetExtension(path));
                    File.Copy(path, pathTmp, true);
                    files.Add(path, pathTmp);
                }

                foreach (var fileDic in files)
                {
                    EmxPrinterError ret = EmxPrinterError.NoError;
                    // All later checks read the temporary copy, and the stream stays open for
                    // every import call in this block.
                    using (var stream = _openFileService.Read(fileDic.Value))
                    {
                        // A file whose series matches no known printer is marked Abort, and the
                        // switch below skips it without an error.
                        string series = printer.GetEmxSeries(fileDic.Value);
                        if (printers.FirstOrDefault(x => x.EmxSeries == series) == null)
                        {
                            ret = EmxPrinterError.Abort;
                        }
                        else
                        {
                            // A base ID of 0 means the file has no base medium, so it is imported
                            // directly with the last argument true.
                            uint targetEmxID = printer.GetBaseID(fileDic.Value);
                            if (targetEmxID == 0)
                            {
                                ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, true);
                            }
                            else
                            {
                                // The base medium must be registered before this file can be
                                // imported. If it is missing, it is downloaded first.
                                if (printer.GetEmxInfo(targetEmxID) == null)
                                {
                                    switch (await RestoreMediaAsync(printer, targetEmxID))
                                    {
                                        case MediaManagementErrors.NoError:
                                            break;
                                        // Network and printer failures while downloading the base
                                        // are both treated as a lost printer connection.
                                        case MediaManagementErrors.NetworkError:
                                        case MediaManagementErrors.PrinterConnectionError:
                                            {
                                                ret = EmxPrinterError.PrinterConnection;
                                                break;
                                            }
                                        // Any other restore result, such as MediaNotFound, lets
                                        // the user supply the base medium's file by hand.
                                        // Declining, cancelling or picking a file with another
                                        // EMXID ends the whole import, and no sync is done.
                                        default:
                                            {
                                                if (!this._showMediaEditService.ConfirmImport())
                                                {
                                                    return Result.New(MediaManagementErrors.Abort);
                                                }

                                                var epmlPath = _openFileService.SelectFile();

                                                if (epmlPath == null)
                                                {
                                                    return Result.New(MediaManagementErrors.Abort);
                                                }

                                                if (printer.GetEmxID(epmlPath) != targetEmxID)
                                                {
                                                    return Result.New(MediaManagementErrors.MediaUnmatch);
                                                }

                                                // The base file is read directly, not through a
                                                // temporary copy, and is disposed at the end of this
                                                // case block.
                                                using var epmlStream = new FileStream(epmlPath, FileMode.Open, FileAccess.Read);
                                                var registerResult = await printer.ImportOnlyEmxMediaAsync(epmlStream);
                                                if (registerResult != EmxPrinterError.NoError)
                                                {
                                                    ret = registerResult;
                                                }
                                                break;
                                            }
                                    }
                                }

                                // A failure from the base step skips importing this file; the
                                // failure is handled in the switch below.
                                if (ret == EmxPrinterError.NoError)
                                {
                                    //複写されたメディアのインポートで複写元メディアが見つからない場合は上書きインポートだけ行う
                                    if (!printer.CheckOriginalTypeTag(fileDic.Value))
                                    {
                                        // If CheckOriginalTypeTag returns true, nothing more is
                                        // imported for this file once its base is in place.
                                        ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, false);
                                        // AlreadyRegistered means the medium exists, so the user
                                        // is asked, by original path, whether to overwrite it. A
                                        // yes retries with the last argument true; a no makes the
                                        // file count as skipped.
                                        if (ret == EmxPrinterError.AlreadyRegistered)
                                        {
                                            var noLoadList = new List<string>();
                                            noLoadList.Add(fileDic.Key);
                                            var isConfirmed = printer.ConformForceImport(noLoadList);
                                            noLoadList.Clear();
                                            if (isConfirmed)
                                            {
                                                ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, true);
                                            }
                                            else
                                            {
                                                ret = EmxPrinterError.Abort;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The copy is deleted as soon as the file is done, so a long batch does not
                    // leave copies behind. The finally block tries again, and errors from either
                    // delete are ignored.
                    try
                    {
                        File.Delete(fileDic.Value);
                    }
                    catch { }

                    // NoError and Abort move on to the next file. Every other result ends the
                    // loop, so later files are not imported and no sync is done.
                    switch (ret)
                    {
                        case EmxPrinterError.NoError:
                            continue;
                        case EmxPrinterError.Abort:
                            continue;
                        case EmxPrinterError.NotSupportedMedia:
                            return Result.New(MediaManagementErrors.NotSupportedMedia);
                        case EmxPrinterError.NotSupportedEpml:
                            return Result.New(MediaManagementErrors.NotSupportedEpml);
                        case EmxPrinterError.SetMedia:
                            return Result.New(MediaManagementErrors.InvalidMediaFormat);
                        case EmxPrinterError.InsufficientBank:
                            return Result.New(MediaManagementErrors.InsufficientBankError);
                        case EmxPrinterError.PrinterConnection:
                            return Result.New(MediaManagementErrors.PrinterConnectionError);
                        // An offline import source ends the batch with NoError. The remaining
                        // files are skipped and no sync is done.
                        case EmxPrinterError.ImportSrcPrinterOffline:
                            return Result.New(MediaManagementErrors.NoError);
                        default:
                            return Result.New(MediaManagementErrors.ImportError);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including a failed copy or read, becomes ImportError. The finally
                // block still removes all copies.
                return Result.New(MediaManagementErrors.ImportError);
            }
            finally
            {
                foreach (var tmpPath in files.Values)
                {
                    try
                    {
                        File.Delete(tmpPath);
                    }
                    catch { }
                }
            }
            // The sync runs only after every file was imported or skipped.
            var syncresult = await printer.SyncMediaAsync(true);
            // The ID reported is read from the first file selected, even if that file was skipped.
            return Result.New(syncresult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError, (uint?)printer.GetEmxID(selectedFiles[0]));
        }
        public async Task<MediaManagementErrors> ImportSelectedMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, bool isForceImport, uint mediaID)
        {
            // Handles one chosen file that must match mediaID, and follows the same base-medium
            // steps as ImportMediaAsync.
            string selectedFile = _openFileService.SelectFile();
            if (selectedFile == null)
            {
                return MediaManagementErrors.Abort;
            }

            // A fresh GUID name keeps the copy from colliding with existing temp files. Copy runs
            // without overwrite, so any copy failure returns ImportError before the try block.
            string tmpsrc = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString() + System.IO.Path.GetExtension(selectedFile));
            try
            {
                File.Copy(selectedFile, tmpsrc);
            }
            catch
            {
                return MediaManagementErrors.ImportError;
            }

            try
            {
                EmxPrinterError ret;
                using (var stream = _openFileService.Read(tmpsrc))
                {
                    // The ID check runs on the temporary copy. Returning here still goes through
                    // the finally block, which deletes the copy.
                    if (printer.GetEmxID(tmpsrc) != mediaID)
                    {
                        return MediaManagementErrors.MediaUnmatch;
                    }

                    ret = EmxPrinterError.NoError;
                    uint targetEmxID = printer.GetBaseID(tmpsrc);
                    // Without a base medium the file is imported directly. With one, the base must
                    // be registered first.
                    if (targetEmxID == 0)
                    {
                        ret = await printer.ImportOnlyAsync(stream, printers, isForceImport);
                    }
                    else
                    {
                        if (printer.GetEmxInfo(targetEmxID) == null)
                        {
                            // Here any restore failure, including network errors, lets the user
                            // supply the base file by hand, unlike ImportMediaAsync.
                            if (await RestoreMediaAsync(printer, targetEmxID) != MediaManagementErrors.NoError)
                            {
                                if (!this._showMediaEditService.ConfirmImport())
                                {
                                    return MediaManagementErrors.Abort;
                                }

                                var epmlPath = _openFileService.SelectFile();

                                if (epmlPath == null)
                                {
                                    return MediaManagementErrors.Abort;
                                }

                                if (printer.GetEmxID(epmlPath) != targetEmxID)
                                {
                                    return MediaManagementErrors.MediaUnmatch;
                                }

                                using var epmlStream = new FileStream(epmlPath, FileMode.Open, FileAccess.Read);
                                var registerResult = await printer.ImportOnlyEmxMediaAsync(epmlStream);
                                if (registerResult != EmxPrinterError.NoError)
                                {
                                    ret = registerResult;
                                }
                            }
                            //複写されたメディアのインポートで複写元メディアが見つからない場合は上書きインポートだけ行う
                            if (ret == EmxPrinterError.NoError && !printer.CheckOriginalTypeTag(tmpsrc))
                            {
                                // If CheckOriginalTypeTag returns true, only the base medium is
                                // registered for this file.
                                ret = await printer.ImportOnlyAsync(stream, printers, isForceImport);
                            }
                        }
                        else
                        {
                            // The base is already registered, so the file is imported without any
                            // base check.
                            ret = await printer.ImportOnlyAsync(stream, printers, isForceImport);
                        }
                    }
                }
                // Only NoError reaches the sync below. An offline import source returns NoError at
                // once without syncing.
                switch (ret)
                {
                    case EmxPrinterError.NotSupportedMedia:
                        return MediaManagementErrors.NotSupportedMedia;
                    case EmxPrinterError.NotSupportedEpml:
                        return MediaManagementErrors.NotSupportedEpml;
                    case EmxPrinterError.SetMedia:
                        return MediaManagementErrors.InvalidMediaFormat;
                    case EmxPrinterError.InsufficientBank:
                        return MediaManagementErrors.InsufficientBankError;
                    case EmxPrinterError.PrinterConnection:
                        return MediaManagementErrors.PrinterConnectionError;
                    case EmxPrinterError.ImportSrcPrinterOffline:
                        return MediaManagementErrors.NoError;
                    case EmxPrinterError.MediaUnmatch:
                        return MediaManagementErrors.MediaUnmatch;
                    default:
                        return MediaManagementErrors.ImportError;
                    case EmxPrinterError.NoError:
                        break;
                }
            }
            catch (Exception)
            {
                return MediaManagementErrors.ImportError;
            }
            finally
            {
                // The copy is removed before the sync, whatever the outcome of the import.
                try
                {
                    File.Delete(tmpsrc);
                }
                catch { }
            }
            // The forced sync runs only for a successful import.
            var syncresult = await printer.SyncMediaAsync(true);
            return (syncresult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError);
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したメディア情報リストのデータをインポートします。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="list">インポートするメディア情報リスト</param>
        /// <returns>成功の場合:ドロップするメディア情報リストの非同期処理タスク&#10;失敗の場合:MediaManagementErrors</returns>
        public async Task<Result<MediaManagementErrors, IEnumerable<uint>>> SetMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, bool isForceImport, IEnumerable<MediaManagementInfo> list)
        {
            var errCode = MediaManagementErrors.NoError;
            // Items are processed in reverse of the input order, because of the Stack. Each call
            // to SetSelectedMediaAsync imports and syncs one file.
            var setMediaList = new Stack<MediaManagementInfo>(list);
            while (setMediaList.Count > 0)
            {
                var paramItem = setMediaList.Peek();
                // errCode is assigned on every pass, so after the loop it holds the result for the
                // item processed last.
                errCode = await SetSelectedMediaAsync(printer, printers, isForceImport, paramItem.Path, paramItem.FileName);
                setMediaList.Pop();
            }
            return Result.New(errCode, setMediaList.Select(o => o.ID).AsEnumerable());
        }
        /// <summary>
        /// プリンターに差し込まれている機種が対応機種の場合に、指定したメディアファイルのデータをインポートします。
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <param name="emxPath">インポートメディアファイルのフォルダパス</param>
        /// <param name="emxFileName">インポートメディアファイルのファイル名</param>
        /// <returns>MediaManagementErrors</returns>
        public async Task<MediaManagementErrors> SetSelectedMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, bool isForceImport, string emxPath, string emxFileName)
        {
            // The path is joined with '/', which Windows file APIs accept as a separator. For
            // example, "C:\media" and "a.emx" give "C:\media/a.emx".
            var sb = new StringBuilder();
            sb.Append(emxPath);
            sb.Append("/");
            sb.Append(emxFileName);
            var file = sb.ToString();

            try
            {
                // Any exception from opening or importing becomes ImportError. Returning inside
                // the using block still disposes the stream.
                using (var stream = _openFileService.Read(file))
                {
                    // ImportAsync is called with no base-medium or ID checks, unlike the other
                    // import methods.
                    var ret = await printer.ImportAsync(stream, printers, isForceImport);

                    switch (ret)
                    {
                        case EmxPrinterError.NotSupportedMedia:
                            return MediaManagementErrors.NotSupportedMedia;
                        case EmxPrinterError.NotSupportedEpml:
                            return MediaManagementErrors.NotSupportedEpml;
                        case EmxPrinterError.SetMedia:
                            return MediaManagementErrors.InvalidMediaFormat;
                        case EmxPrinterError.InsufficientBank:
                            return MediaManagementErrors.InsufficientBankError;
                        case EmxPrinterError.PrinterConnection:
                            return MediaManagementErrors.PrinterConnectionError;
                        // As in the other import methods, an offline import source counts as
                        // success but skips the sync.
                        case EmxPrinterError.ImportSrcPrinterOffline:
                            return MediaManagementErrors.NoError;
                        case EmxPrinterError.MediaUnmatch:
                            return MediaManagementErrors.MediaUnmatch;
                        default:
                            return MediaManagementErrors.ImportError;
                        case EmxPrinterError.NoError:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                return MediaManagementErrors.ImportError;
            }
            // A forced sync runs after each successful file, so SetMediaAsync syncs once per
            // imported item.
            var syncresult = await printer.SyncMediaAsync(true);
            return (syncresult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError);
        }
        public async Task<Result<MediaManagementErrors, uint?>> GetSelectedMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, uint emxId)
        {
            // Makes sure the medium is registered, downloading it when its type allows, and then
            // forces a sync. Only an error code is returned, with no ID.
            if (printer.GetEmxInfo(emxId) == null)
            {
                if (printer.IsDownloadableMediaType(emxId))
                {
                    var ret = await RestoreMediaAsync(printer, emxId);
                    if (ret != MediaManagementErrors.NoError)
                    {
                        return Result.New(ret);
                    }
                }
                else
                {
                    return Result.New(MediaManagementErrors.EmxNotFound);
                }
            }

            // The sync is forced even when the medium was already registered and nothing was
            // downloaded.
            var syncresult = await printer.SyncMediaAsync(true);
            return Result.New(syncresult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError);
        }
        /// <summary>
        /// 登録されているメディアをすべて削除する
        /// </summary>
        /// <param name="printer">プリンター</param>
        /// <returns>MediaManagementErrors</returns>
        public async Task<MediaManagementErrors> RemoveAllMediaAsync(IEmxPrinter printer)
        {
            // Nothing is synced if clearing fails. Every clear error is reported as
            // PrinterConnectionError.
            if (await printer.ClearAllEmxMediaAsync() != EmxPrinterError.NoError)
            {
                return MediaManagementErrors.PrinterConnectionError;
            }
            // A non-forced sync is enough because media were only removed.
            var syncResult = await printer.SyncMediaAsync(false);
            return (syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.MediaSyncError);
        }
        #endregion
        #region private
        /// <summary>
        /// ファイル名の無効な文字を'_'に置き換えます。
        /// </summary>
        /// <param name="name">ファイル名</param>
        /// <returns>置き換え後のファイル名</returns>
        internal static string MakeValidExportFileName(string name)
        {
            // Each character from GetInvalidFileNameChars becomes '_'. For example, "Q1:Matte?"
            // becomes "Q1_Matte_". The other characters are left unchanged.
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            return name;
        }
        #endregion
    }
}
