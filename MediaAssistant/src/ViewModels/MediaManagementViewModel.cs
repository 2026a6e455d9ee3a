/*
 * View model for a media management tab: it lists the selected printer's media in a sortable grid
 * and runs edit, copy, remove, restore, register, import and export on the selected record through
 * MediaManagementUseCase. Commands wrap their work in RunAsync, so IsWorking stays raised for the
 * whole operation. Most operations finish in ReloadAndShow, which reloads the grid through
 * RefreshMediaList, reselects a media by ID and turns the use case's MediaManagementErrors result
 * into a dialog through ShowMessage. SelectedPrinter, SelectedMedia and MediaRecords are the
 * shared state, and a printer change or tab activation triggers a reload. Sort choices from header
 * clicks are stored and only applied when MediaRecords is next assigned.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Common;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Services.InformationMessageService;
using MediaAssistant.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace MediaAssistant.ViewModels
{
    /// <summary>
    /// メディア管理タブ: the selected printer's media list, and the management use case run on
    /// the selected record (edit, copy, remove, restore, register, import, export).
    /// </summary>
    public class MediaManagementViewModel : TabViewModelBase
    {
        #region field
        /// <summary>
        /// Every printer and media operation is delegated to this use case; the view model only
        /// picks arguments, reloads and reports.
        /// </summary>
        private readonly MediaManagementUseCase _mediaManagementUseCase;
        private readonly InformationMessageService _informationMessageService;
        /// <summary>
        /// One instance is reused for every opening of the export window; ShowExportView hands it
        /// the current printer before showing it.
        /// </summary>
        private readonly MediaExportViewModel _exportViewModel;

        /// <summary>
        /// Token in the EmxNotFound message text that ShowMessage replaces with the media name
        /// passed as param.
        /// </summary>
        private static readonly string PlaceHolderMediaName = "{{MediaName}}";

        /// <summary>
        /// Supplies the template SortDescription that the MediaRecords setter fills in; as a struct
        /// it is copied there, so this field itself is never modified by that setter.
        /// </summary>
        private SortDescription temporarySortState;
        /// <summary>
        /// Null until the first header click, which keeps the grid unsorted until then.
        /// </summary>
        private string sortHeaderName;
        private bool isAsceding;
        private ObservableCollection<MediaRecord> mediaRecords;
        private ICollectionView mediaRecordsView;
        private MediaRecord selectedMedia;
        #endregion

        /// <summary>
        /// Only stores dependencies; _showMessageService is not declared here and is assigned on
        /// the base class. No list is loaded until a printer is set.
        /// </summary>
        public MediaManagementViewModel(MediaManagementUseCase mediaManagementUseCase,
            IShowMessageService showMessageService,
            InformationMessageService informationMessageService,
            MediaExportViewModel exportViewModel)
        {
            _mediaManagementUseCase = mediaManagementUseCase;
            _showMessageService = showMessageService;
            _informationMessageService = informationMessageService;
            _exportViewModel = exportViewModel;
        }

        public override void SetInitialPrinter(IEmxPrinter selectPrinter, bool isPrinterOnline)
        {
            _logger.Info("SetInitialPrinter");
            // The base call runs first so SelectedPrinter and state are updated before the online
            // check decides whether to load.
            base.SetInitialPrinter(selectPrinter, isPrinterOnline);

            // プリンタの接続がオフラインの場合
            if (!isPrinterOnline)
            {
                // An inactive tab stays silent when the printer is offline; in both cases no
                // reload happens, so the grid keeps whatever it showed before.
                if (IsActive)
                {
                    _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);
                }
                return;
            }

            OnSelectedPrinterChanged();
        }

        /// <summary>
        /// Reloads with a sync, but without forcing it, each time the printer changes.
        /// </summary>
        protected override async void OnSelectedPrinterChanged()
        {
            _logger.Info("OnSelectedPrinterChanged");
            base.OnSelectedPrinterChanged();

            // プリンタ切り替え時にメディアリストを取得する
            await RunAsync(() => RefreshMediaList(true, false));
        }

        /// <summary>
        /// A plain tab switch reloads the list; a printer change reloads through
        /// OnSelectedPrinterChanged.
        /// </summary>
        public override async void OnActivate(bool isActive, bool isPrinterChanged)
        {
            base.OnActivate(isActive, isPrinterChanged);

            // A null printer is skipped because RefreshMediaList would have nothing to enumerate.
            if (isActive && !isPrinterChanged && SelectedPrinter != null)
            {
                await RunAsync(() => RefreshMediaList(true, false));
            }
        }

        #region public
        /// <summary>
        /// ソート用の状況
        /// </summary>
        public SortDescription TemporarySortState { get => temporarySortState; set => temporarySortState = value; }
        /// <summary>
        /// ソート時のヘッダー名
        /// </summary>
        public string SortHeaderName { get => sortHeaderName; set => sortHeaderName = value; }
        /// <summary>
        /// アセンドかディセンドか
        /// </summary>
        public bool IsAsceding { get => isAsceding; set => isAsceding = value; }

        /// <summary>
        /// データグリッド用のデータ達. Replacing the list rebuilds MediaRecordsView and reapplies
        /// the sort chosen by header clicks.
        /// </summary>
        public ObservableCollection<MediaRecord> MediaRecords
        {
            get => mediaRecords;
            set
            {
                // Each assignment replaces the collection, so the default view obtained next is a
                // different view with no sort descriptions and the sort must be added again.
                SetProperty(ref mediaRecords, value);
                var collectionView = CollectionViewSource.GetDefaultView(mediaRecords);
                MediaRecordsView = collectionView;
                // The local copy is filled from SortHeaderName and IsAsceding; for example, header
                // "MediaName" with IsAsceding false adds one descending description on MediaName.
                SortDescription sortDescription = TemporarySortState;
                sortDescription.PropertyName = SortHeaderName;
                sortDescription.Direction = IsAsceding ? ListSortDirection.Ascending : ListSortDirection.Descending;
                // No header has been clicked while the name is null, so the records stay in the
                // order the use case returned them.
                if (sortDescription.PropertyName != null)
                {
                    collectionView.SortDescriptions.Add(sortDescription);
                }
            }
        }

        /// <summary>
        /// collectionviewの元
        /// </summary>
        public ICollectionView MediaRecordsView
        {
            get => mediaRecordsView;
            // Bound by the grid; the MediaRecords setter assigns it, and nothing else does.
            set => SetProperty(ref mediaRecordsView, value);
        }

        /// <summary>
        /// 選択したメディア情報
        /// </summary>
        public MediaRecord SelectedMedia
        {
            get => selectedMedia;
            set => SetProperty(ref selectedMedia, value);
        }

        private ICommand columnHeaderClickCommand;
        /// <summary>
        /// データグリッドのヘッダーの委任コマンド (parameter: the column's SortMemberPath).
        /// </summary>
        public ICommand ColumnHeaderClickCommand => columnHeaderClickCommand ?? (columnHeaderClickCommand = new RelayCommand<string>(ExecuteColumnHeaderClickCommand));

        /// <summary>
        /// Clicking the current column flips the direction, and a different column starts
        /// ascending. It takes effect the next time MediaRecords is assigned.
        /// </summary>
        private void ExecuteColumnHeaderClickCommand(string headername)
        {
            // Example: clicking "ID" gives ascending, clicking "ID" again gives descending, then
            // clicking "MediaName" gives ascending again.
            IsAsceding = SortHeaderName == headername ? !IsAsceding : true;
            SortHeaderName = headername;
        }

        private RelayCommand refreshCommand;
        /// <summary>
        /// 一覧の更新 (with a forced sync)
        /// </summary>
        public RelayCommand RefreshCommand => refreshCommand ?? (refreshCommand = new RelayCommand(
            async () => await RunAsync(() => RefreshMediaList(true, true)),
            () => SelectedPrinter != null));

        private RelayCommand importMediaCommand;
        /// <summary>
        /// ファイルから読み込み: imports the chosen files and selects the first one.
        /// </summary>
        public RelayCommand ImportMediaCommand => importMediaCommand ?? (importMediaCommand = new RelayCommand(
            async () => await RunAsync(ImportMedia),
            () => SelectedPrinter != null));

        private async Task ImportMedia()
        {
            _logger.Info("ImportMedia");
            // The ForceImport setting is passed through unchanged; result.Value is the ID that
            // ReloadAndShow selects after reloading.
            var result = await _mediaManagementUseCase.ImportMediaAsync(SelectedPrinter, PrinterList, Properties.Settings.Default.ForceImport);
            await ReloadAndShow(result.Error, result.Value);
        }

        private RelayCommand editMediaCommand;
        /// <summary>
        /// 編集: opens MediaEditDialog through the use case's dialog service.
        /// </summary>
        public RelayCommand EditMediaCommand => editMediaCommand ?? (editMediaCommand = new RelayCommand(
            async () => await RunAsync(EditMedia),
            () => SelectedPrinter != null && SelectedMedia != null && SelectedMedia.CanEdit));

        private async Task EditMedia()
        {
            _logger.Info("EditMedia");
            // The record is captured before the await because the reload inside ReloadAndShow
            // replaces SelectedMedia; its ID and name are still needed afterwards.
            var media = SelectedMedia;
            var result = await _mediaManagementUseCase.EditMediaAsync(SelectedPrinter, media.ID, media.IsOnPrinter, media.IsOnPC);
            // When the use case returns no ID, the edited media's own ID is selected again.
            await ReloadAndShow(result.Error, result.Value ?? media.ID, media.MediaName);
        }

        private RelayCommand copyMediaCommand;
        /// <summary>
        /// 複写: the copy is selected afterwards.
        /// </summary>
        public RelayCommand CopyMediaCommand => copyMediaCommand ?? (copyMediaCommand = new RelayCommand(
            async () => await RunAsync(CopyMedia),
            () => SelectedPrinter != null && SelectedMedia != null));

        private async Task CopyMedia()
        {
            _logger.Info("CopyMedia");
            var media = SelectedMedia;
            var result = await _mediaManagementUseCase.CloneMediaAsync(SelectedPrinter, media.ID);
            // The copy's returned ID is selected; the completion dialog appears only on NoError,
            // and other results go through the error mapping.
            await ReloadAndShow(result.Error, result.Value, media.MediaName, Resources.Str_Message_MediaManagement_CompleteCopyMedia);
        }

        private RelayCommand removeMediaCommand;
        /// <summary>
        /// プリンタから削除
        /// </summary>
        public RelayCommand RemoveMediaCommand => removeMediaCommand ?? (removeMediaCommand = new RelayCommand(
            async () => await RunAsync(RemoveMedia),
            () => SelectedPrinter != null && SelectedMedia != null && SelectedMedia.CanRemove && SelectedMedia.IsOnPrinter));

        private async Task RemoveMedia()
        {
            _logger.Info("RemoveMedia");
            var media = SelectedMedia;
            var result = await _mediaManagementUseCase.RemoveMediaAsync(SelectedPrinter, media.ID, false);
            // selectId is null, so RefreshMediaList falls back to the current selection's ID; if
            // the record still exists on the PC, it stays selected.
            await ReloadAndShow(result, null, media.MediaName, Resources.Str_Message_MediaManagement_CompleteRemoveMedia);
        }

        private RelayCommand removePCMediaCommand;
        /// <summary>
        /// PCから削除
        /// </summary>
        public RelayCommand RemovePCMediaCommand => removePCMediaCommand ?? (removePCMediaCommand = new RelayCommand(
            async () => await RunAsync(RemovePCMedia),
            () => SelectedPrinter != null && SelectedMedia != null && SelectedMedia.CanRemove && SelectedMedia.IsOnPC));

        private async Task RemovePCMedia()
        {
            _logger.Info("RemovePCMedia");
            var media = SelectedMedia;
            var result = await _mediaManagementUseCase.RemoveMediaPCOnlyAsync(SelectedPrinter, media.ID);
            // Same flow as RemoveMedia, but through the PC-only removal.
            await ReloadAndShow(result, null, media.MediaName, Resources.Str_Message_MediaManagement_CompleteRemoveMedia);
        }

        private RelayCommand restoreMediaCommand;
        /// <summary>
        /// ダウンロード: fetches the selected media again from the content server.
        /// </summary>
        public RelayCommand RestoreMediaCommand => restoreMediaCommand ?? (restoreMediaCommand = new RelayCommand(
            async () => await RunAsync(RestoreMedia),
            () => SelectedPrinter != null && SelectedMedia != null));

        private async Task RestoreMedia()
        {
            _logger.Info("RestoreMedia");
            var media = SelectedMedia;
            var result = await _mediaManagementUseCase.RestoreMediaAsync(SelectedPrinter, media.ID);
            // No completion message is passed, so a successful restore shows nothing and only
            // errors produce a dialog.
            await ReloadAndShow(result, media.ID, media.MediaName);
        }

        private RelayCommand setToPrinterCommand;
        /// <summary>
        /// プリンタに登録: registers a media that is only on the PC from its file.
        /// </summary>
        public RelayCommand SetToPrinterCommand => setToPrinterCommand ?? (setToPrinterCommand = new RelayCommand(
            async () => await RunAsync(SetToPrinter),
            () => SelectedPrinter != null && SelectedMedia != null && SelectedMedia.IsOnPC && !SelectedMedia.IsOnPrinter));

        private async Task SetToPrinter()
        {
            _logger.Info("SetToPrinter");
            var media = SelectedMedia;
            // Registration works from the record's EMX path and file name, not its ID; the ID is
            // used only to reselect it afterwards.
            var result = await _mediaManagementUseCase.SetSelectedMediaAsync(SelectedPrinter, PrinterList, Properties.Settings.Default.ForceImport, media.EmxPath, media.EmxFileName);
            await ReloadAndShow(result, media.ID, media.MediaName);
        }

        private RelayCommand exportMediaCommand;
        /// <summary>
        /// ファイルに保存: the selected media, under its own vendor name.
        /// </summary>
        public RelayCommand ExportMediaCommand => exportMediaCommand ?? (exportMediaCommand = new RelayCommand(
            async () => await RunAsync(ExportMedia),
            () => SelectedPrinter != null && SelectedMedia != null && SelectedMedia.CanExport));

        private async Task ExportMedia()
        {
            _logger.Info("ExportMedia");
            var media = SelectedMedia;
            // The result is shown directly with no reload, since saving to a file does not change
            // the list.
            var result = await _mediaManagementUseCase.ExportMediaAsync(SelectedPrinter, media, null);
            ShowMessage(result, media.MediaName);
        }

        private RelayCommand showExportViewCommand;
        /// <summary>
        /// Opens the export window (MediaExportView) for the current printer, then reloads.
        /// </summary>
        public RelayCommand ShowExportViewCommand => showExportViewCommand ?? (showExportViewCommand = new RelayCommand(
            () => ShowExportView(),
            () => SelectedPrinter != null));

        /// <summary>
        /// Async void because the command's execute delegate is synchronous; awaits inside it run
        /// after the command has returned.
        /// </summary>
        private async void ShowExportView()
        {
            _logger.Info("ShowExportView");
            // The view is created first: it sets the view model's Win, which messages while loading use.
            var exportView = new MediaExportView(_exportViewModel)
            {
                Owner = Application.Current?.MainWindow
            };
            // Only a different printer is assigned, since assigning it makes the export view model
            // load its own list; for the same printer the list is refreshed explicitly instead.
            if (_exportViewModel.SelectedPrinter != SelectedPrinter)
            {
                // The export view model loads its list when its printer changes.
                _exportViewModel.SelectedPrinter = SelectedPrinter;
            }
            else
            {
                await _exportViewModel.RefreshMediaList();
            }
            // ShowDialog blocks until the window closes, so the reload below sees whatever the
            // export window changed.
            exportView.ShowDialog();

            await RunAsync(() => RefreshMediaList(true, false));
        }

        private RelayCommand<MediaRecord> showEmxInformationCommand;
        /// <summary>
        /// 情報ボタン: shows the record's Information.txt (parameter, or the selected record).
        /// </summary>
        public RelayCommand<MediaRecord> ShowEmxInformationCommand => showEmxInformationCommand ?? (showEmxInformationCommand = new RelayCommand<MediaRecord>(ShowEmxInformation));

        private void ShowEmxInformation(MediaRecord record)
        {
            _logger.Info("ShowEmxInformation");
            // A record passed from a row button takes priority over the grid selection.
            var media = record ?? SelectedMedia;
            if (media == null)
            {
                return;
            }

            string infoPath = GetEmxInformationPath(media);
            if (infoPath == null)
            {
                // A missing information file is reported with the ImportError message.
                ShowMessage(MediaManagementErrors.ImportError);
                return;
            }
            _informationMessageService.ShowDialog(File.ReadAllText(infoPath), Resources.Str_InformationDialog_Title, false);
        }
        #endregion

        #region private
        /// <summary>
        /// Runs one operation with IsWorking raised for its length.
        /// </summary>
        private async Task RunAsync(System.Func<Task> operation)
        {
            // Raised before the operation starts so the UI reflects work in progress during every
            // await inside it.
            IsWorking = true;
            try
            {
                await operation();
            }
            finally
            {
                // Cleared in finally so a throwing operation cannot leave IsWorking stuck true.
                IsWorking = false;
            }
        }

        /// <summary>
        /// After an operation: reload the list (also on error, because the printer may have
        /// changed part way), select the given media, then show the result.
        /// </summary>
        private async Task ReloadAndShow(MediaManagementErrors result, uint? selectId, string mediaName = null, string completeMessage = null)
        {
            // An aborted operation skips the reload, so cancelling a dialog leaves the grid and
            // the selection untouched.
            if (result != MediaManagementErrors.Abort)
            {
                await RefreshMediaList(false, false, selectId);
            }
            // Example: CopyMedia with NoError shows the copy-complete text, while
            // InsufficientBankError reloads the list and then shows the bank message through
            // ShowMessage.
            if (result == MediaManagementErrors.NoError && completeMessage != null)
            {
                _showMessageService.Show(completeMessage, Resources.Str_Common_App_Name);
                return;
            }
            ShowMessage(result, mediaName);
        }

        /// <summary>
        /// Fills the grid with the printer's media, then optionally syncs; shows a listing error.
        /// </summary>
        private async Task RefreshMediaList(bool shouldSyncMedia, bool forceSync, uint? selectId = null)
        {
            if (SelectedPrinter == null)
            {
                return;
            }
            // Listing never syncs; any sync happens below, only after the grid is filled.
            var enumResult = await _mediaManagementUseCase.EnumMediaAsync(SelectedPrinter);
            if (enumResult.Error != MediaManagementErrors.NoError)
            {
                // On failure the grid is cleared rather than left showing the previous list.
                MediaRecords = new ObservableCollection<MediaRecord>();
                ShowMessage(enumResult.Error);
                return;
            }

            // The ID is read before the list is replaced, since SelectedMedia still refers to a
            // record from the old list.
            var keepId = selectId ?? SelectedMedia?.ID;
            MediaRecords = new ObservableCollection<MediaRecord>(enumResult.Value);
            // Records are new objects after each reload, so the match is by ID. For example,
            // keepId 5 reselects the record with ID 5, and if it is gone, FirstOrDefault yields
            // null and the selection is cleared.
            SelectedMedia = MediaRecords.FirstOrDefault(m => m.ID == keepId);

            if (shouldSyncMedia)
            {
                // The sync result is discarded here, and the grid is not reloaded after it.
                await _mediaManagementUseCase.SyncMediaAsync(SelectedPrinter, forceSync);
            }
        }

        private static string GetEmxInformationPath(MediaRecord media)
        {
            // A record with no EMX path has no information file to look for.
            if (string.IsNullOrEmpty(media.EmxPath))
            {
                return null;
            }
            // 言語優先, then English.
            string getInfoPath(string locale) => Path.Combine(media.EmxPath, "files", locale, "Information.txt");
            // Layout is EmxPath/files/<locale>/Information.txt, tried first for the current
            // language.
            string infoPath = getInfoPath(Core.Entities.Settings.LangName);
            if (!File.Exists(infoPath))
            {
                // Example: LangName "ja" with only files/en/Information.txt present returns the
                // English path; with neither present, null is returned.
                infoPath = getInfoPath("en");
            }
            return File.Exists(infoPath) ? infoPath : null;
        }

        /// <summary>
        /// Maps a use case result to a message; NoError and Abort show nothing, a failed sync is
        /// only logged.
        /// </summary>
        private void ShowMessage(MediaManagementErrors result, string mediaName = null)
        {
            // Every result is logged, including the silent ones.
            _logger.Info($"ShowMessage: {result}");
            string message;
            switch (result)
            {
                case MediaManagementErrors.NoError:
                case MediaManagementErrors.Abort:
                    return;
                // A failed sync shows no dialog, so a listing that already succeeded is not
                // interrupted.
                case MediaManagementErrors.MediaSyncError:
                    _logger.Error("Failed to run ConvertTool.");
                    return;
                case MediaManagementErrors.NetworkError:
                case MediaManagementErrors.MediaDownloadFailed:
                    message = Resources.Str_Message_Common_ErrorNetConnection;
                    break;
                case MediaManagementErrors.PrinterConnectionError:
                    message = Resources.Str_Message_Common_ErrorPrinterConnection;
                    break;
                case MediaManagementErrors.ApplicationConfigurationError:
                    message = Resources.Str_Message_Common_ErrorLoadModule;
                    break;
                case MediaManagementErrors.InsufficientBankError:
                    message = Resources.Str_Message_MediaManagement_ErrorNotSufficientMediaBank2;
                    break;
                case MediaManagementErrors.EmxNotFound:
                case MediaManagementErrors.MediaNotFound:
                    // Calls from RefreshMediaList pass no name; with a null replacement,
                    // String.Replace removes the placeholder instead of filling it.
                    message = Resources.Str_Message_MediaManagement_ErrorEmxNotFound2.Replace(PlaceHolderMediaName, mediaName);
                    break;
                case MediaManagementErrors.InvalidMediaFormat:
                    message = Resources.Str_Message_MediaManagement_ErrorInvalidMediaFormat;
                    break;
                case MediaManagementErrors.NotSupportedMedia:
                case MediaManagementErrors.NotSupportedEpml:
                    message = Resources.Str_Message_MediaManagement_ErrorNotSupportedMedia;
                    break;
                case MediaManagementErrors.AlredyRegisteredLatestMedia:
                    message = Resources.Str_Message_MediaManagement_ErrorAlredyRegisterdLatestMedia;
                    break;
                case MediaManagementErrors.EmxAccessError:
                    message = Resources.Str_Message_MediaManagement_WarningCannotRegisterMedia;
                    break;
                case MediaManagementErrors.ImportError:
                    message = Resources.Str_Message_Common_ErrorFileImport;
                    break;
                case MediaManagementErrors.ExportError:
                    message = Resources.Str_Message_Common_ErrorFileExport;
                    break;
                case MediaManagementErrors.MediaUnmatch:
                    message = Resources.Str_Message_MediaManagement_ErrorImportMediaUnmatch;
                    break;
                case MediaManagementErrors.NotFoundEMXID:
                    message = Resources.Str_Message_MediaManagement_ErrorNotFoundEMXID;
                    break;
                // Any result not listed above gets the generic message and an error log line.
                default:
                    _logger.Error($"Unexpected result: {result}");
                    message = Resources.Str_Message_Unknown_UnhandledError;
                    break;
            }
            // Every mapped error is shown with the application name as the caption.
            _showMessageService.Show(message, Resources.Str_Common_App_Name);
        }
        #endregion
    }
}
