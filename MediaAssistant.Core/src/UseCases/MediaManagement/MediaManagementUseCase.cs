/*
 * Coordinates media management for one printer through the injected printer interface,
 * content-server accessor, download use case, file pickers and confirmation dialogs. Most
 * operations follow the same order: confirm with the user or pick a file, act on the printer,
 * translate the printer's error code into a MediaManagementErrors value, and, only on success,
 * call the printer's sync. When a base media entry is missing, the code looks it up on the content
 * server by ID, region and model, downloads it through the download use case, and falls back to
 * asking the user for a local file. Bulk export relies on a path list built in one call and
 * consumed in the same order by a later call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaDownload;
using MediaAssistant.Core.Services;

namespace MediaAssistant.Core.UseCases.MediaManagement
{
    /// <summary>
    /// Holds no per-call state beyond the injected services, so one instance can serve every
    /// printer passed in; each method works only on the printer it is given.
    /// </summary>
    public class MediaManagementUseCase
    {
        /// <summary>
        /// Used only by RestoreMediaAsync, which every method that must bring a missing media entry
        /// onto the printer goes through.
        /// </summary>
        MediaDownloadUseCase _mediaDownloadUseCase;
        IContentServerAccessor _contentServerAccessor;

        ISaveFileService _saveFileService;
        IOpenFileService _openFileService;

        /// <summary>
        /// Despite its name, this service supplies every confirmation prompt used here (copy,
        /// remove, PC-only remove, import) as well as the edit dialog.
        /// </summary>
        IMediaManagementDialogService _showMediaEditService;

        public MediaManagementUseCase(MediaDownloadUseCase mediaDownloadUseCase, IContentServerAccessor contentServerAccessor, ISaveFileService saveFileService, IOpenFileService openFileService, IMediaManagementDialogService showMediaEditService)
        {
            _mediaDownloadUseCase = mediaDownloadUseCase;
            _contentServerAccessor = contentServerAccessor;
            _saveFileService = saveFileService;
            _openFileService = openFileService;
            _showMediaEditService = showMediaEditService;
        }

        /// <summary>
        /// 管理画面に表示するメディア情報のリストを取得する
        /// </summary>
        public async Task<Result<MediaManagementErrors, IEnumerable<MediaRecord>>> EnumMediaAsync(IEmxPrinter printer)
        {
            // Every printer error, whatever its kind, becomes PrinterConnectionError; the record
            // list is passed through unchanged, even when an error is reported.
            var ret = await printer.GetMediaRecordsAsync();
            return Result.New(ret.Error == EmxPrinterError.NoError ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterConnectionError, ret.Value);
        }

        public async Task<int> GetUserMediaBankAllCountAsync(IEmxPrinter printer)
        {
            return await printer.GetUserMediaBankAllCountAsync();
        }

        public async Task<int> GetUserMediaBankCountAsync(IEmxPrinter printer)
        {
            return await printer.GetUserMediaBankCountAsync();
        }

        /// <summary>
        /// 管理可能なメディア(読み込みと削除が不可能なメディア以外)の情報を取得する
        /// </summary>
        public async Task<Result<MediaManagementErrors, IEnumerable<MediaRecord>>> EnumExportableMediaAsync(IEmxPrinter printer)
        {
            // Uses the same error mapping as EnumMediaAsync, but over the printer's exportable
            // subset of records.
            var ret = await printer.GetExportableMediaRecordsAsync();
            return Result.New(ret.Error == EmxPrinterError.NoError ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterConnectionError, ret.Value);
        }

        /// <summary>
        /// 回収対象となったメディアを、プリンタから回収する
        /// もし新規にダウンロードしたメディアがあればこのタイミングでダウンロードを行う
        /// </summary>
        public async Task<bool> SyncMediaAsync(IEmxPrinter printer, bool forceSync = false)
        {
            // Other methods here pass true after they add or edit media and false after they
            // remove it; this wrapper defaults to false.
            return await printer.SyncMediaAsync(forceSync);
        }

        /// <summary>
        /// bankにコピーする
        /// </summary>
        public async Task<Result<MediaManagementErrors, uint?>> CloneMediaAsync(IEmxPrinter printer, uint emxId)
        {
            // The confirmation comes before any printer or network work, so declining costs
            // nothing and returns Abort with no ID.
            if(!_showMediaEditService.ConfirmCopyMedia())
            {
                return Result.New(MediaManagementErrors.Abort);
            }
            // A source that is not on the printer is fetched from the content server first, but
            // only for media types the printer reports as downloadable; any other missing ID is
            // EmxNotFound.
            if (printer.GetEmxInfo(emxId) == null)
            {
                if (!printer.IsDownloadableMediaType(emxId))
                {
                    return Result.New(MediaManagementErrors.EmxNotFound);
                }
                // Any restore failure (not found, network, bank space, connection) is returned as
                // is, and no copy is attempted.
                var result = await RestoreMediaAsync(printer, emxId);
                if (result != MediaManagementErrors.NoError)
                {
                    return Result.New(result);
                }
            }

            // The printer error codes fold into four outcomes: bank full, connection (NotFound is
            // counted here too), media-file access, and success; any other code becomes Unknown.
            var cloneResult = await printer.CloneEmxMediaAsync(emxId);
            switch (cloneResult.Error)
            {
                case EmxPrinterError.InsufficientBank:
                    return Result.New(MediaManagementErrors.InsufficientBankError);
                case EmxPrinterError.NotFound:
                case EmxPrinterError.PrinterConnection:
                case EmxPrinterError.PrinterAccess:
                    return Result.New(MediaManagementErrors.PrinterConnectionError);
                case EmxPrinterError.GetMedia:
                case EmxPrinterError.SetMedia:
                case EmxPrinterError.CreateMedia:
                case EmxPrinterError.DiskAccess:
                    return Result.New(MediaManagementErrors.EmxAccessError);
                case EmxPrinterError.NoError:
                    // A forced sync follows a successful copy. The new ID is returned even when
                    // that sync fails, so a caller can still select the copy while showing
                    // PrinterSyncError.
                    var syncResult = await printer.SyncMediaAsync(true);
                    return Result.New(syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterSyncError, cloneResult.Value);
                default:
                    return Result.New(MediaManagementErrors.Unknown);
            }
        }

        /// <summary>
        /// ビューワで選択されたすべてのメディアをプリンタから削除する
        /// </summary>
        public async Task<Result<MediaManagementErrors, IEnumerable<uint>>> RemoveMediaAsync(IEmxPrinter printer, IEnumerable<MediaManagementInfo> list)
        {
            var couldRemove = MediaManagementErrors.NoError;
            // The stack drains the selection in reverse order. After a confirmed run it is empty,
            // so the returned ID list is empty; after an abort it still holds every selected ID.
            var removeMediaList = new Stack<MediaManagementInfo>(list);

            if (_showMediaEditService.ConfirmRemoveMedia())
            {
                // Each item is popped only after its removal call returns, and the dialog is
                // suppressed because the single confirmation above covers the whole batch.
                while (removeMediaList.Count > 0)
                {
                    var removeMedia = removeMediaList.Peek();
                    var removeResult = await RemoveMediaAsync(printer, removeMedia.ID, true, false);
                    // The first failure is kept, so a later success does not hide it.
                    if (couldRemove == MediaManagementErrors.NoError)
                    {
                        couldRemove = removeResult;
                    }
                    removeMediaList.Pop();
                }
            }        
            else
            {
                couldRemove = MediaManagementErrors.Abort;
            }

            // The ID list is read from whatever remains in the stack, so its contents depend on
            // whether the loop above ran.
            return Result.New(couldRemove, removeMediaList.Select(o => o.ID).AsEnumerable());
        }

        /// <summary>
        /// メディアをプリンタから削除する
        /// </summary>
        public async Task<MediaManagementErrors> RemoveMediaAsync(IEmxPrinter printer, uint emxId, bool bMultiSelecting, bool showDialog = true)
        {
            // Batch callers pass showDialog false so the user is not asked once per item.
            if (showDialog && !_showMediaEditService.ConfirmRemoveMedia())
            {
                return MediaManagementErrors.Abort;
            }

            // Unregistering is followed by a non-forced sync, the same flag RemoveAllMediaAsync
            // uses after removal.
            var result = await printer.UnregisterEmxMediaAsync(emxId);
            switch (result)
            {
                case EmxPrinterError.NotFound:
                    return MediaManagementErrors.NoError;// 元から無いので削除は成功
                case EmxPrinterError.NoError:
                    // A sync failure after a successful unregister is reported as PrinterSyncError
                    // rather than a connection error, because the removal itself went through.
                    bool syncResult = await printer.SyncMediaAsync(false);
                    return syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterSyncError;
                default:
                    return MediaManagementErrors.PrinterConnectionError;
            }
        }

        /// <summary>
        /// 選択されたメディアファイルをローカルPCからプリンタに取り込む
        /// </summary>
        public async Task<MediaManagementErrors> selectedMediaImportAsync(IEmxPrinter printer, uint targetMediaID)
        {
            if (!_showMediaEditService.ConfirmImport())
            {
                return MediaManagementErrors.Abort;
            }

            // A null path means the file picker was cancelled; it is treated the same as declining
            // the confirmation.
            var emxFilePath = _openFileService.SelectFile();
            if (emxFilePath == null)
            {
                return MediaManagementErrors.Abort;
            }

            // 選択されたEMXがインストール対象のIDでない場合は、インポートできない
            if (printer.GetEmxID(emxFilePath) != targetMediaID)
            {
                // The ID read from the chosen file must equal targetMediaID exactly; a file for
                // any other media is refused before anything is sent to the printer.
                return MediaManagementErrors.MediaUnmatch;
            }

            // The file is opened read-only and handed straight to the printer import; any
            // non-success code becomes PrinterConnectionError.
            using (var emxStream = new FileStream(emxFilePath, FileMode.Open, FileAccess.Read))
            {
                if (await printer.ImportOnlyEmxMediaAsync(emxStream, null, true, true, 0, false) != EmxPrinterError.NoError )
                {
                    return MediaManagementErrors.PrinterConnectionError;
                }
            }

            // After a successful import the forced sync decides between NoError and
            // PrinterSyncError.
            return await printer.SyncMediaAsync(true) ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterSyncError;
        }

        /// <summary>
        /// メディアをPCからのみ削除する。プリンタ上のメディアは削除されない
        /// </summary>
        public async Task<MediaManagementErrors> RemoveMediaPCOnlyAsync(IEmxPrinter printer, uint emxId)
        {
            if (!_showMediaEditService.ConfirmRemovePCMedia())
            {
                return MediaManagementErrors.Abort;
            }

            // The mechanical-parameter query runs before the deletion, and its error is kept only
            // to detect whether the printer could be reached at the start.
            var isConnectedPrinter = await printer.GetMechaParamInfoAsync(emxId);
            // Deletion targets the PC-side store keyed by the printer's series and the media ID; a
            // failure returns before any sync.
            if (await printer.DeleteEmxMediaAsync(printer.EmxSeries, emxId) != EmxPrinterError.NoError)
            {
                return MediaManagementErrors.PrinterConnectionError;
            }

            bool syncResult = await printer.SyncMediaAsync(true);
            // Even after a successful deletion and sync, an earlier PrinterConnection error from
            // the query is what gets reported.
            if (isConnectedPrinter.Error == EmxPrinterError.PrinterConnection)
            {
                return MediaManagementErrors.PrinterConnectionError;
            }

            return syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterSyncError;
        }

        /// <summary>
        /// メディアを編集する
        /// </summary>
        public async Task<Result<MediaManagementErrors, uint?>> EditMediaAsync(IEmxPrinter printer, uint emxId, bool isOnPrinterMedia, bool isOnPCMedia)
        {
            // A null info means the media is not open on this side, so no dialog is shown.
            var emxInfo = printer.GetEmxInfo(emxId);
            if (emxInfo == null)
            {// EMXを開いていない
                return Result.New(MediaManagementErrors.EmxNotFound);
            }

            MediaEditResult result = await _showMediaEditService.ShowEditDialogAsync(printer, emxId);
            // A null dialog result, or one with neither mechanical parameters nor a profile,
            // counts as cancel; one of the two is enough to continue.
            if (result == null || (result.MechaParam == null && result.ProfileInfo == null))
            {
                return Result.New(MediaManagementErrors.Abort);
            }

            // Ink densities, profile and target profile all come from the dialog result;
            // isOnPrinterMedia tells the printer call whether the printer copy is being edited.
            var ret = await printer.EditMediaAsync(emxId, result.MechaParam, result.inkDensityColor, result.inkDensityBlack, result.ProfileInfo, result.TargetProfile, isOnPrinterMedia);
            if (ret.Error != EmxPrinterError.NoError)
            {
                return Result.New(MediaManagementErrors.PrinterConnectionError);
            }

            // プリンタ内メディアを変更したらプリンタ内メディアを確定する
            bool syncResult = await printer.SyncMediaAsync(true);

            // When the edit included a profile and a PC copy exists, that PC copy is deleted after
            // the sync. The sync result was captured earlier, so a deletion failure is the only
            // thing that can change the outcome here.
            if (result.ProfileInfo != null)
            {
                if (isOnPCMedia)
                {

                    // A failed PC-side deletion returns PrinterConnectionError without the edited
                    // ID, although the printer edit and sync have already happened.
                    if((await printer.DeleteEmxMediaAsync(printer.EmxSeries, emxId)) != EmxPrinterError.NoError)
                    {
                        return Result.New(MediaManagementErrors.PrinterConnectionError);
                    }
                }
            }


            // On success the value is the ID returned by the printer edit, which may differ from
            // emxId.
            return Result.New(syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterSyncError, ret.Value);
        }

        /// <summary>
        /// メディアをプリンタに書き込む
        /// </summary>
        public async Task<MediaManagementErrors> RestoreMediaAsync(IEmxPrinter printer, uint emxId)
        {
            // Three outcomes come back from the search: null when the server has no record, a
            // flagged object when the request failed, or an object with URL and file name.
            var downloadInfo = await SearchAsync(printer, emxId);
            if (downloadInfo == null)
            {
                return MediaManagementErrors.MediaNotFound;
            }
            else if (downloadInfo.isNetworkError)
            {
                return MediaManagementErrors.NetworkError;
            }

            // The two flags passed to the download use case are fixed for every restore; its
            // result is then folded into this class's error set.
            var result = await _mediaDownloadUseCase.Download(printer, downloadInfo, false, true);
            switch (result)
            {
                case MediaDownloadErrors.DownloadError:
                    return MediaManagementErrors.NetworkError;
                case MediaDownloadErrors.InsufficientBankError:
                    return MediaManagementErrors.InsufficientBankError;
                case MediaDownloadErrors.PrinterError:
                    return MediaManagementErrors.PrinterConnectionError;
                // Any download result not listed, including success, is treated as NoError.
                default:
                    return MediaManagementErrors.NoError;
            }
        }

        /// <summary>
        /// サーバからレコードを検索
        /// </summary>
        async Task<MediaDownloadInfo> SearchAsync(IEmxPrinter printer, uint emxId)
        {
            try
            {
                // The server is asked for a single media ID, filtered by the configured region and
                // this printer's query parameter; only the first matching record is used.
                var target = (await _contentServerAccessor.GetMediaListAPI(searchWord: null,
                                                                           region: Entities.Settings.Region,
                                                                           sortNo: null,
                                                                           start: null,
                                                                           count: null,
                                                                           year: null,
                                                                           mediaId: emxId,
                                                                           model: new[] { printer.QueryParam },
                                                                           unreleased: null,
                                                                           permanent: null))
                                                                           .Records
                                                                           .FirstOrDefault();
                // A record is turned into download info holding only its URL and file name.
                if (target != null)
                {
                    return new MediaDownloadInfo() { url = target.Url, name = target.FileName };
                }
            }catch(Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // Only HTTP request failures and cancellations, which include HttpClient timeouts,
                // are turned into a network-error marker; any other exception propagates to the
                // caller.
                return new MediaDownloadInfo() { isNetworkError = true };
            }

            // Reached only when the request succeeded and returned no records, which
            // RestoreMediaAsync maps to MediaNotFound.
            return null;
        }

        /// <summary>
        /// ビューワで選択されたメディアをPCに保存する
        /// </summary>
        public async Task<MediaManagementErrors> ExportMediaAsync(IEmxPrinter printer, MediaRecord mediaRecord, string inputVendorName)
        {
            // EMY and EMYv2 records always export as .emy2; any other type becomes .emx only when
            // the printer says its ICC profile can be distributed, and .emy2 otherwise.
            var extention = ".emy2";
            if (!(mediaRecord.EMXType == EMXType.EMYv2 || mediaRecord.EMXType == EMXType.EMY))
            {
                extention = printer.CanDistributeIccProfile(mediaRecord.ID) ? ".emx" : ".emy2";
            }

            string vendor = string.IsNullOrEmpty(inputVendorName) ? mediaRecord.Vendor : inputVendorName;
            // A non-empty vendor name from the caller replaces the record's vendor, and the same
            // value is also passed to the export. For example, queue Q1, vendor V, media "Paper/A"
            // with extension .emx gives "Q1_V_Paper/A.emx".
            string filename = string.Format("{0}_{1}_{2}{3}", printer.QueueName, vendor, mediaRecord.MediaName, extention);
            // Every character that Windows forbids in file names becomes '_', so the example above
            // becomes "Q1_V_Paper_A.emx". The whole name is sanitized, queue name included.
            filename = ReplaceInvalidFileNameChars(filename);
            // The sanitized name is only the suggestion shown in the save dialog; the user may
            // choose any path, and null means cancel.
            string outputPath = _saveFileService.SelectFile(filename);

            if (outputPath == null)
            {
                return MediaManagementErrors.Abort;
            }

            // Export failures arrive as EmxPrinterException rather than as a return code; access
            // and unknown-ID errors are kept apart, and all others become ExportError.
            try
            {
                await printer.ExportAsync(mediaRecord.ID, vendor, outputPath);
            }
            catch (EmxPrinterException e)
            {
                switch (e.Error)
                {
                    default:
                        return MediaManagementErrors.ExportError;
                    case EmxPrinterError.PrinterAccess:
                        return MediaManagementErrors.PrinterConnectionError;
                    case EmxPrinterError.NotFoundEMXID:
                        return MediaManagementErrors.NotFoundEMXID;
                }
            }

            return MediaManagementErrors.NoError;
        }

        public List<string> MakeExportPathList(IEmxPrinter printer, IEnumerable<MediaRecord> list, string vendorName)
        {
            // Performs the same replacement as ReplaceInvalidFileNameChars, as a local function.
            string validFileName(string name)
            {
                // ファイル名に使用できない文字をアンダースコアに変換
                foreach (var invalidChar in Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(invalidChar, '_');
                }

                return name;
            }

            var mergepathlist = new List<string>();
            // Both a null and an empty folder count as cancel, and the returned list is then
            // empty.
            var folderPath = _saveFileService.SelectFolder(null);
            if ((folderPath == null) || (folderPath == ""))
            {
                return mergepathlist;
            }

            // Index 0 of the result is always the folder, and the file names follow from index 1.
            // CheckFileExist and ExportMultipleMediaAsync both depend on this layout.
            mergepathlist.Add(folderPath);
            // The stack reverses the input, so the names are listed last record first.
            // ExportMultipleMediaAsync builds the same stack from the same list, which is what
            // pairs each name with its record.
            var exportList = new Stack<MediaRecord>(list);

            while (exportList.Count > 0)
            {
                var exportMedia = exportList.Peek();
                // A vendor that was entered overwrites Vendor on the caller's records; when
                // vendorName is null or empty, each record keeps its own, as in the single export.
                exportMedia.Vendor = string.IsNullOrEmpty(vendorName) ? exportMedia.Vendor : vendorName;
                var extention = ".emy2";
                // Unlike the single export, only EMYv2 forces .emy2 here; EMY records go through
                // the ICC profile check.
                if (exportMedia.EMXType != EMXType.EMYv2)
                {
                    extention = printer.CanDistributeIccProfile(exportMedia.ID) ? ".emx" : ".emy2";
                }
                string vendor = string.IsNullOrEmpty(exportMedia.Vendor) ? "" : exportMedia.Vendor;
                // The record's own file extension is appended before sanitizing so that the next
                // steps strip only that suffix. With media "Paper.v2" and file "x.emx", the name
                // "Q1_V_Paper.v2.emx" becomes "Q1_V_Paper.v2" and then "Q1_V_Paper.v2.emy2",
                // keeping ".v2".
                string filename = string.Format("{0}_{1}_{2}{3}", printer.QueueName, vendor, exportMedia.MediaName, Path.GetExtension(exportMedia.EmxFileName));
                filename = validFileName(filename);
                // Path.GetFileNameWithoutExtension removes only the last extension, which is why
                // the original one was added above.
                filename = Path.GetFileNameWithoutExtension(filename) + extention;//拡張子変更

                // Only the bare file name is stored; the folder is joined later from index 0.
                mergepathlist.Add(filename);//追加

                exportList.Pop();
            }

            return mergepathlist;
        }
        /// <summary>
        /// Expects the list from MakeExportPathList, with the folder at index 0, and returns the
        /// names that already exist there so the caller can ask about overwriting.
        /// </summary>
        public List<string> CheckFileExist(List<string> filePathList)
        {
            List<string> checkOverWrite = new List<string>();

            // Starting at 1 skips the folder entry. An empty list never touches index 0.
            for (int i = 1; i < filePathList.Count; i++)
            {
                var exportPath = filePathList[i];
                if (File.Exists(Path.Combine(filePathList[0], exportPath)))//ファイルが存在する場合
                {
                    checkOverWrite.Add(exportPath);
                }
            }

            return checkOverWrite;
        }

        /// <summary>
        /// ビューワで複数選択されたメディアを「任意のフォルダ」にそれぞれ保存する
        /// （例：A.emx B.emx C.emxがチェックされた状態で「単一PC保存」指定すると、DocumentフォルダA.emx B.emx C.emxが作成される）
        /// </summary>
        public async Task<MediaManagementErrors> ExportMultipleMediaAsync(IEmxPrinter printer, IEnumerable<MediaRecord> list, string vendorName, List<string> filePathList)
        {
            var exportList = new Stack<MediaRecord>(list);
            // The index starts at 1 because entry 0 is the folder. It advances once per record, so
            // the list must hold exactly one name per record in stack order.
            var numberOfPath = 1;

            while (exportList.Count > 0)
            {
                var exportMedia = exportList.Peek();
                exportMedia.Vendor = string.IsNullOrEmpty(vendorName) ? exportMedia.Vendor : vendorName;
                // For input [A, B, C], the stack yields C, B, A, and MakeExportPathList produced
                // [folder, nameC, nameB, nameA], so C is joined with index 1.
                var exportPath = Path.Combine(filePathList[0], filePathList[numberOfPath++]);
                try
                {
                    await printer.ExportAsync(exportMedia.ID, exportMedia.Vendor, exportPath);
                }
                catch (EmxPrinterException e)
                {
                    switch (e.Error)
                    {
                        default:
                            return MediaManagementErrors.ExportError;
                        case EmxPrinterError.PrinterAccess:
                            return MediaManagementErrors.PrinterConnectionError;
                        case EmxPrinterError.NotFoundEMXID:
                            return MediaManagementErrors.NotFoundEMXID;
                    }
                }
                // The check is cleared only after a successful export. The first failure returns
                // at once, leaving that record and every later one still checked.
                exportMedia.IsMediaChecked = false;
                exportList.Pop();
            }

            return MediaManagementErrors.NoError;
        }

        public async Task<Result<MediaManagementErrors, uint?>> ImportMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, bool isForceImport)
        {
            var selectedFilesDic = new Dictionary<string, string>();
            string[] filePaths = _openFileService.SelectFiles();
            if (filePaths == null)
            {
                return Result.New(MediaManagementErrors.Abort);
            }

            // Files are processed grouped by extension, in the default string ordering of the
            // extension, not in the order they were picked.
            string[] sortFilesPath = filePaths.OrderBy(file => Path.GetExtension(file)).ToArray();
            bool importCompleted = false;

            try
            {
                foreach (var filepath in sortFilesPath)
                {
                    // Each file is copied to a uniquely named temp file that keeps its extension,
                    // and every printer call below reads the copy rather than the original.
                    var temp = Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString() + Path.GetExtension(filepath));
                    File.Copy(filepath, temp, true);
                    // The original path is the key, kept so prompts can show the user's own file
                    // name; the temp path is the value. A duplicate key throws and ends in
                    // ImportError.
                    selectedFilesDic.Add(filepath, temp);
                }
                foreach (KeyValuePair<string, string> fileDic in selectedFilesDic)
                {
                    EmxPrinterError ret = EmxPrinterError.NoError;
                    MediaManagementErrors downloadRet = MediaManagementErrors.NoError;
                    string printerSeries;
                    // One stream is opened per temp copy and reused for every import attempt on
                    // that file below.
                    using (Stream stream = _openFileService.Read(fileDic.Value))
                    {
                        printerSeries = printer.GetEmxSeries(fileDic.Value);
                        // A file whose series differs from the printer's is marked Abort; the
                        // result switch treats Abort as "skip this file", so the loop moves on.
                        if (printer.EmxSeries != printerSeries)
                        {
                            ret = EmxPrinterError.Abort;
                        }
                        else
                        {
                            // A base ID of 0 means the file names no base media, and it is
                            // imported with the last flag set to true straight away.
                            uint baseMediaID = printer.GetBaseID(fileDic.Value);
                            if (baseMediaID == 0)
                            {// 元になるEMXが無いので回復できない
                                ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, true);
                            }
                            else
                            {
                                // When the base media is not on the printer, a restore is tried
                                // first. Only connection and network failures stop the whole
                                // import; not-found and other restore errors fall through, and
                                // downloadRet remembers the outcome.
                                if (printer.GetEmxInfo(baseMediaID) == null)
                                {
                                    downloadRet = await RestoreMediaAsync(printer, baseMediaID);
                                    if (downloadRet == MediaManagementErrors.MediaNotFound)
                                    {
                                        // 見つからなかった
                                    }
                                    else if (downloadRet == MediaManagementErrors.PrinterConnectionError)
                                    {
                                        return Result.New(MediaManagementErrors.PrinterConnectionError);
                                    }
                                    else if (downloadRet == MediaManagementErrors.NetworkError)
                                    {
                                        return Result.New(MediaManagementErrors.NetworkError );
                                    }
                                }

                                // Files without the original-type tag are imported directly;
                                // tagged files only get their base media installed below.
                                if (!printer.CheckOriginalTypeTag(fileDic.Value))
                                {// オリジナルメディアでなければ素直に処理
                                    ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, false);

                                    // AlreadyRegistered leads to a per-file question. On yes the
                                    // import is retried with the last flag set to true; on no the
                                    // file is marked Abort and skipped.
                                    if (ret == EmxPrinterError.AlreadyRegistered)
                                    {
                                        var filePathList = new List<string>();
                                        filePathList.Add(fileDic.Key);
                                        // The question is asked with the user's original path, not
                                        // the temp copy.
                                        var checkForceRegister = printer.ConformForceImport(filePathList);
                                        filePathList.Clear();//リストクリア

                                        if (checkForceRegister == true)
                                        {
                                            // An AllICCProfileMissing result on the retried import
                                            // tells the user and cancels the whole run; earlier
                                            // files stay imported.
                                            ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, true);

                                            if (ret == EmxPrinterError.AllICCProfileMissing)
                                            {
                                                printer.ConformAllICCProfileMissing(fileDic.Key);
                                                return Result.New(MediaManagementErrors.Abort);
                                            }
                                        }
                                        else
                                        {
                                            ret = EmxPrinterError.Abort;
                                        }
                                    }
                                    else if (ret == EmxPrinterError.AllICCProfileMissing)
                                    {
                                        // When the base was already present or was restored, a
                                        // missing profile cannot be fixed here, so the user is
                                        // told and the run stops.
                                        if (downloadRet == MediaManagementErrors.NoError)
                                        {
                                            printer.ConformAllICCProfileMissing(fileDic.Key);
                                            return Result.New(MediaManagementErrors.Abort);
                                        }
                                        else
                                        {
                                            // Otherwise the base could not be restored, and the
                                            // user is asked to supply the base media file by hand.
                                            if (!_showMediaEditService.ConfirmImport())
                                            {
                                                return Result.New(MediaManagementErrors.Abort);
                                            }

                                            var emxFilePath = _openFileService.SelectFile();
                                            if (emxFilePath == null)
                                            {
                                                return Result.New(MediaManagementErrors.Abort);
                                            }

                                            // The hand-picked file must carry exactly the base ID;
                                            // otherwise the whole run ends with MediaUnmatch.
                                            if (printer.GetEmxID(emxFilePath) != baseMediaID)
                                            {
                                                return Result.New(MediaManagementErrors.MediaUnmatch);
                                            }

                                            // The base file is imported first, and the original
                                            // file is imported again through the same stream only
                                            // when that succeeds.
                                            using (var baseStream = new FileStream(emxFilePath, FileMode.Open, FileAccess.Read))
                                            {
                                                ret = await printer.ImportOnlyEmxMediaAsync(baseStream, null, true, true, 0, false);
                                            }
                                            if (ret == EmxPrinterError.NoError)
                                            {
                                                ret = await printer.ImportOnlyEmxMediaAsync(stream, printers, isForceImport, false, 0, false);
                                            }
                                        }
                                    }
                                }
                                else if (printer.GetEmxInfo(baseMediaID) == null)
                                {
                                    // Reached only for a tagged file whose base is still absent
                                    // after the restore attempt. The user must supply the base
                                    // file, and only that base is imported; a tagged file whose
                                    // base is present imports nothing and leaves ret at NoError.
                                    if (!_showMediaEditService.ConfirmImport())
                                    {
                                        return Result.New(MediaManagementErrors.Abort);
                                    }

                                    var emxFilePath = _openFileService.SelectFile();
                                    if (emxFilePath == null)
                                    {
                                        return Result.New(MediaManagementErrors.Abort);
                                    }

                                    if (printer.GetEmxID(emxFilePath) != baseMediaID)
                                    {
                                        return Result.New(MediaManagementErrors.MediaUnmatch);
                                    }

                                    using (var baseStream = new FileStream(emxFilePath, FileMode.Open, FileAccess.Read))
                                    {
                                        ret = await printer.ImportOnlyEmxMediaAsync(baseStream, null, true, true, 0, false);
                                    }
                                }
                            }
                        }
                    }
                    // The first file with a result other than NoError or Abort ends the method.
                    // Returning from inside the loop skips the sync; the temp copies are then
                    // deleted by the finally block.
                    switch (ret)
                    {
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
                        case EmxPrinterError.ServerConnection:
                            return Result.New(MediaManagementErrors.NetworkError);
                        case EmxPrinterError.ImportSrcPrinterOffline:
                            // An offline source printer counts as success but still returns at
                            // once, so files later in the order are not processed.
                            return Result.New(MediaManagementErrors.NoError);
                        default:
                            return Result.New(MediaManagementErrors.ImportError);
                        case EmxPrinterError.NoError:
                        case EmxPrinterError.Abort:
                            break;
                    }
                }
                importCompleted = true;
            }
            catch (Exception)
            {
                // Any exception, including a failed temp copy or a duplicate path, becomes
                // ImportError, with no sync.
                return Result.New(MediaManagementErrors.ImportError);
            }
            finally
            {
                if (!importCompleted)
                {
                    foreach (var tempPath in selectedFilesDic.Values)
                    {
                        try
                        {
                            File.Delete(tempPath);
                        }
                        catch
                        {
                            // 失敗してたら残るだけなので
                        }
                    }
                }
            }

            // A single forced sync covers every file imported in the run.
            bool existsErrors = !await printer.SyncMediaAsync(true);
            // Zero is returned when nothing was selected.
            var baseID = (uint?)0; //ここでダメだった場合のデフォルト値も指定しておく
            //EMX2.0は安全対策（何もファイルなしにfirstOrDefaultするとnull落ちする）
            if (selectedFilesDic.Count > 0)
            { 
                // The returned ID comes only from the first file in the dictionary: the base ID
                // when it has the original-type tag, its own ID otherwise.
                if (printer.CheckOriginalTypeTag(selectedFilesDic.ElementAt(0).Value) == true)
                {
                    baseID = printer.GetBaseID(selectedFilesDic.ElementAt(0).Value);
                }
                else
                {
                    baseID = printer.GetEmxID(selectedFilesDic.ElementAt(0).Value);
                }

                foreach (KeyValuePair<string, string> fileDic in selectedFilesDic)
                {
                    try
                    {
                        // Temp copies are deleted one by one, and a failed deletion is ignored so
                        // that the result is still returned.
                        File.Delete(fileDic.Value);
                    }
                    catch
                    {
                        // 失敗してたら残るだけなので
                        // 処理は止めない
                    }
                }

                // Both returns build the same result; the branch only decides whether cleanup ran.
                return Result.New(existsErrors ? MediaManagementErrors.PrinterSyncError : MediaManagementErrors.NoError, baseID);
            }
            return Result.New(existsErrors ? MediaManagementErrors.PrinterSyncError : MediaManagementErrors.NoError, baseID);
        }

        /// <summary>
        /// メディアをインポートする
        /// </summary>
        public async Task<MediaManagementErrors> ImportSelectedMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, bool isForceImport, uint mediaID)
        {
            // Handles a single file that must be the given mediaID, unlike ImportMediaAsync, which
            // accepts many files of any ID.
            var selectedFilePath = _openFileService.SelectFile();
            if (selectedFilePath == null)
            {
                return MediaManagementErrors.Abort;
            }

            // The temp name is a fresh GUID, so the copy never overwrites an existing file; a copy
            // failure returns ImportError before anything reaches the printer.
            var emxfile = Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString() + Path.GetExtension(selectedFilePath));
            try
            {
                File.Copy(selectedFilePath, emxfile);
            }
            catch
            {
                return MediaManagementErrors.ImportError;
            }

            try
            {
                EmxPrinterError ret = EmxPrinterError.NoError;

                using (var stream = _openFileService.Read(emxfile))
                {
                    // Returning here, or at any of the aborts below, leaves the using block early;
                    // the temp file is then deleted by the finally block.
                    if (printer.GetEmxID(emxfile) != mediaID)
                    {
                        return MediaManagementErrors.MediaUnmatch;
                    }
                    ret = EmxPrinterError.NoError;
                    uint baseMediaID = printer.GetBaseID(emxfile);
                    // With no base ID, or with the base already on the printer, the file is
                    // imported at once with the last flag false.
                    if (baseMediaID == 0)
                    {// 元になるEMXが無いので回復できない
                        ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, false);
                    }
                    else if (printer.GetEmxInfo(baseMediaID) != null)
                    {
                        ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, false);
                    }
                    else
                    {
                        // Any restore failure, including not-found, falls back to asking the user
                        // for the base file.
                        var result = await RestoreMediaAsync(printer, baseMediaID);
                        if (result != MediaManagementErrors.NoError)
                        {// 見つからなかった場合も含む
                            if (!_showMediaEditService.ConfirmImport())
                            {
                                return MediaManagementErrors.Abort;
                            }

                            var edFilePath = _openFileService.SelectFile();
                            if (edFilePath == null)
                            {
                                return MediaManagementErrors.Abort;
                            }

                            if (printer.GetEmxID(edFilePath) != baseMediaID)
                            {
                                return MediaManagementErrors.MediaUnmatch;
                            }

                            // Only a failed base import is recorded in ret; a successful one
                            // leaves ret at NoError.
                            EmxPrinterError editEmx;
                            using (var baseStream = new FileStream(edFilePath, FileMode.Open, FileAccess.Read))
                            {
                                editEmx = await printer.ImportOnlyEmxMediaAsync(baseStream, null, true, true, 0, false);
                            }
                            if (editEmx != EmxPrinterError.NoError)
                            {
                                ret = editEmx;
                            }
                        }
                        // For untagged files this import overwrites ret, so an earlier base-import
                        // error is replaced by this result. Tagged files keep ret from the base
                        // step.
                        if (!printer.CheckOriginalTypeTag(emxfile))
                        {// オリジナルメディアでなければ素直に処理
                            ret = await printer.ImportOnlyAsync(stream, printers, isForceImport, false);
                        }
                    }
                }

                // Unlike ImportMediaAsync, ServerConnection is not listed and ends as ImportError,
                // while MediaUnmatch and AllICCProfileMissing have their own codes.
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
                        // An offline source printer is reported as success and skips the sync
                        // below.
                        return MediaManagementErrors.NoError;
                    case EmxPrinterError.MediaUnmatch:
                        return MediaManagementErrors.MediaUnmatch;
                    case EmxPrinterError.AllICCProfileMissing:
                        return MediaManagementErrors.AllICCProfileMissing;
                    default:
                        return MediaManagementErrors.ImportError;
                    case EmxPrinterError.NoError:
                        break;
                }
            }
            catch(Exception)
            {
                return MediaManagementErrors.ImportError;
            }
            finally
            {
                try
                {
                    File.Delete(emxfile);
                }
                catch
                {
                    // 失敗してたら残るだけなので
                }
            }

            bool existsErrors = !await printer.SyncMediaAsync(true);
            return existsErrors ? MediaManagementErrors.PrinterSyncError : MediaManagementErrors.NoError;
        }

        /// <summary>
        /// プリンタにメディアを登録し直す
        /// </summary>
        public async Task<Result<MediaManagementErrors, IEnumerable<uint>>> SetMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, bool isForceImport, IEnumerable<MediaManagementInfo> selectedMediaList)
        {
            // finalError keeps only the last failure seen, while registerErrorList collects the ID
            // of every failed media.
            MediaManagementErrors finalError = MediaManagementErrors.NoError;
            var registerErrorList = new List<uint>();

            foreach (var setMedia in selectedMediaList)
            {
                // Media whose type the printer reports as Undefined are skipped silently and never
                // appear in the error list.
                if (printer.GetMediaType(setMedia.ID) == MediaType.Undefined)
                {
                    continue;
                }

                // Each media is re-registered from its stored path and file name, and each success
                // triggers its own forced sync.
                var ret = await SetSelectedMediaAsync(printer, setMedia.Path, setMedia.FileName);
                if (ret != MediaManagementErrors.NoError)
                {
                    finalError = ret;
                    registerErrorList.Add(setMedia.ID);
                }
            }

            return Result.New(finalError, registerErrorList.AsEnumerable());
        }

        /// <summary>
        /// プリンタにメディアを登録し直す
        /// </summary>
        public async Task<MediaManagementErrors> SetSelectedMediaAsync(IEmxPrinter printer, string emxPath, string emxFileName)
        {
            // The folder and file name are joined with '/', so "C:\Media" and "a.emx" give
            // "C:\Media/a.emx", which Windows file APIs accept.
            var emxFilePathSB = new StringBuilder();
            emxFilePathSB.Append(emxPath);
            emxFilePathSB.Append("/");
            emxFilePathSB.Append(emxFileName);
            string emxFilePath = emxFilePathSB.ToString();

            try
            {
                using (var stream = _openFileService.Read(emxFilePath))
                {
                    // Registration results are mapped per code, with InvalidICCProfileSetting kept
                    // apart; an offline source printer counts as success and skips the sync.
                    var res = await printer.RegisterAsync(stream);
                    switch (res)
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
                        case EmxPrinterError.InvalidICCProfileSetting:
                            return MediaManagementErrors.InvalidICCProfileSetting;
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

            // The forced sync runs only after registration returned NoError.
            bool existsErrors = !await printer.SyncMediaAsync(true);
            return existsErrors ? MediaManagementErrors.PrinterSyncError : MediaManagementErrors.NoError;
        }

        public async Task<Result<MediaManagementErrors, uint?>> GetSelectedMediaAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, uint emxId)
        {
            // This is the same restore-if-missing sequence as CloneMediaAsync, without the
            // confirmation and without making a copy.
            if (printer.GetEmxInfo(emxId) == null)
            {
                // ダウンロードできないメディアの場合はエラーを返す
                if (!printer.IsDownloadableMediaType(emxId))
                {
                    return Result.New(MediaManagementErrors.EmxNotFound);
                }
                var result = await RestoreMediaAsync(printer, emxId);
                if (result != MediaManagementErrors.NoError)
                {
                    return Result.New(result);
                }
            }
            // The sync is forced even when the media was already present and nothing was restored.
            var syncResult = await printer.SyncMediaAsync(true);
            return Result.New(syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterSyncError);
        }

        /// <summary>
        /// プリンタ登録メディアを全て削除
        /// </summary>
        public async Task<MediaManagementErrors> RemoveAllMediaAsync(IEmxPrinter printer)
        {
            // Any result other than success is reported as PrinterConnectionError.
            var result = await printer.ClearAllEmxMediaAsync();
            switch (result)
            {
                default:
                    return MediaManagementErrors.PrinterConnectionError;
                case EmxPrinterError.NoError:
                    // Removal is followed by a non-forced sync, as in the single-media removal.
                    var syncResult = await printer.SyncMediaAsync(false);
                    return syncResult ? MediaManagementErrors.NoError : MediaManagementErrors.PrinterSyncError;
            }
        }

        /// <summary>
        /// ファイル名に使用できない文字をアンダースコアに置き換えます
        /// </summary>
        static internal string ReplaceInvalidFileNameChars(string name)
        {
            // Each forbidden character is replaced one at a time, so a name with several different
            // forbidden characters has each of them turned into '_'.
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var invalidChar in invalidFileNameChars)
            {
                name = name.Replace(invalidChar, '_');
            }
            return name;
        }
    }
}
