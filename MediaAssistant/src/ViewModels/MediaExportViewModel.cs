/*
 * Lists the media a connected printer can export, then exports the checked items, shows an item's
 * information text, or deletes all media. Every load goes through the private RefreshMediaList. It
 * replaces MediaRecords, and that setter rebuilds MediaRecordsView and reapplies the column sort
 * that ExecuteColumnHeaderClickCommand recorded. Export runs as a fixed sequence: save the vendor
 * name to setting.plist, reject duplicate names, build paths, confirm overwrites, export, clear
 * the checks and close Win. Win must be assigned before any command runs, because export, messages
 * and the cursor all use it. IsWorking is raised for the length of each operation.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using MediaAssistant.Printers.Common;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Services.InformationMessageService;

namespace MediaAssistant.ViewModels
{
    public class MediaExportViewModel : TabViewModelBase
    {
        private readonly MediaManagementUseCase _mediaManagementUseCase;
        private readonly InformationMessageService _informationMessageService;

        /// <summary>
        /// Token in the EmxNotFound message text that ShowMessage replaces with the media name
        /// passed as param.
        /// </summary>
        private static readonly string PlaceHolderMediaName = "{{MediaName}}";

        /// <summary>
        /// Window that owns this view's message boxes and whose cursor ExportMedia changes.
        /// ExportMedia also closes it after an export.
        /// </summary>
        private Window m_win;

        public Window Win
        {
            get { return m_win; }
            set { m_win = value; }
        }

        /// <summary>
        /// Passed to the use case when building export paths and exporting. It is also stored in
        /// setting.plist under LastInputVendorName.
        /// </summary>
        private string inputVendorName;
        /// <summary>
        /// These three fields are written by header clicks and read only when MediaRecords is
        /// replaced. A click therefore takes effect at the next reload, not at once.
        /// </summary>
        private SortDescription temporarySortState;
        private string sortHeaderName;
        private bool isAsceding;

        public MediaExportViewModel(MediaManagementUseCase mediaManagementUseCase,
            IShowMessageService showMessageService,
            InformationMessageService informationMessageService)
        {
            _mediaManagementUseCase = mediaManagementUseCase;
            _showMessageService = showMessageService;
            _informationMessageService = informationMessageService;
        }


        /// <summary>
        /// プリンタが選択された際に呼び出される．
        /// </summary>
        /// <param name="selectPrinter">初期表示時に選択するプリンタ</param>
        /// <param name="isPrinterOnline">プリンタがオンラインであるかどうか</param>
        public override void SetInitialPrinter(IEmxPrinter selectPrinter, bool isPrinterOnline)
        {
            _logger.Info("SetInitialPrinter");
            base.SetInitialPrinter(selectPrinter, isPrinterOnline);

            // プリンタの接続がオフラインの場合
            if (!isPrinterOnline)
            {
                // The error is shown only if this tab is the visible one. In both cases the method
                // returns without loading the list.
                if (IsActive)
                {
                    _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection,
                        Resources.Str_Common_App_Name);
                }

                return;
            }

            // Only an online printer reaches this point. It goes through base handling and then
            // loads the list with a non-forced sync.
            OnSelectedPrinterChanged();
        }

        /// <summary>
        /// Shared loading path for printer selection and tab activation. It loads the list, then
        /// runs a non-forced sync, and shows any listing error through ShowMessage.
        /// </summary>
        protected async Task OnPrinterSelected()
        {
            IsWorking = true;

            // 取り込みバンク一覧を取得．同期が必要な場合は同期を行う
            var result = await RefreshMediaList(true);

            if (result != MediaManagementErrors.NoError)
            {
                ShowMessage(result);
            }

            IsWorking = false;
        }

        /// <summary>
        /// Same steps as OnPrinterSelected. A call with no arguments binds to this method rather
        /// than the private overload, because C# prefers the candidate that needs no default
        /// arguments. RemoveAllMedia relies on this.
        /// </summary>
        public async Task RefreshMediaList()
        {
            IsWorking = true;

            // 取り込みバンク一覧を取得．同期が必要な場合は同期を行う
            var result = await RefreshMediaList(true);

            if (result != MediaManagementErrors.NoError)
            {
                ShowMessage(result);
            }

            IsWorking = false;
        }


        protected override async void OnSelectedPrinterChanged()
        {
            _logger.Info("OnSelectedPrinterChanged");

            // Base handling runs first so that SelectedPrinter is updated before the list is
            // loaded for it.
            base.OnSelectedPrinterChanged();
            await OnPrinterSelected();
        }

        /// <summary>
        /// タブ切替によるタブ活性化/非活性化時に呼び出される．
        /// 初回起動のモデルの場合は、このメソッドの後、<see cref="SelectedPrinter"/>にnull以外の値がセットされる．
        /// </summary>
        /// <param name="isActive">真：切り替え後のタブがこのタブ、偽：切り替え後のタブがこのタブではない</param>
        /// <param name="isPrinterChanged">プリンタの選択が変わったかどうか true：変わった false：変わっていない</param>
        public override async void OnActivate(bool isActive, bool isPrinterChanged)
        {
            base.OnActivate(isActive, isPrinterChanged);

            // 起動時および、プリンタ変更時以外（タブ切替）
            if (isActive && !isPrinterChanged)
            {
                await OnPrinterSelected();
            }
        }



        public string InputVendorName
        {
            get { return inputVendorName; }
            set { inputVendorName = value; }
        }


        /// <summary>
        /// データグリッドのヘッダ列クリック時に一時保状態
        /// </summary>
        public SortDescription TemporarySortState
        {
            get { return temporarySortState; }
            set { temporarySortState = value; }
        }

        /// <summary>
        /// データグリッドで現在選択されてるソート文字
        /// </summary>
        public string SortHeaderName
        {
            get { return sortHeaderName; }
            set { sortHeaderName = value; }
        }

        /// <summary>
        /// 現在のデータグリッドの昇順
        /// </summary>
        public bool IsAsceding
        {
            get { return isAsceding; }
            set { isAsceding = value; }
        }

        private ObservableCollection<MediaRecord> mediaRecords;

        /// <summary>
        /// バンクリストのレコードソース
        /// </summary>
        public ObservableCollection<MediaRecord> MediaRecords
        {
            get => mediaRecords;
            set
            {
                SetProperty(ref mediaRecords, value);

                // A new default view is taken for each new collection. Sort descriptions from the
                // previous view therefore do not carry over and are rebuilt below.
                var view = CollectionViewSource.GetDefaultView(mediaRecords);
                MediaRecordsView = view;

                // ソート状態を取得
                SortDescription sd = TemporarySortState;
                sd.PropertyName = SortHeaderName;

                if (IsAsceding) { sd.Direction = ListSortDirection.Ascending; }
                else { sd.Direction = ListSortDirection.Descending; }

                // PropertyName stays null until a header has been clicked, so the first load is
                // left unsorted.
                if (sd.PropertyName != null)
                {
                    // ソート
                    view.SortDescriptions.Add(sd);
                }
            }
        }


        private ICommand columnHeaderClickCommand;

        /// <summary>
        /// データグリッドのヘッダ列クリックAction
        /// </summary>
        public ICommand ColumnHeaderClickCommand
        {
            get => columnHeaderClickCommand ?? (columnHeaderClickCommand = new RelayCommand<string>(ExecuteColumnHeaderClickCommand));
        }

        /// <summary>
        /// Clicking the same header again flips the direction, and clicking a new header starts
        /// ascending. Example: MediaName gives ascending, MediaName again gives descending, then a
        /// different header gives ascending.
        /// </summary>
        private void ExecuteColumnHeaderClickCommand(string headername)
        {
            if (SortHeaderName == headername)
            {
                IsAsceding = !IsAsceding;
            }
            else
            {
                IsAsceding = true;
            }

            SortHeaderName = headername;
        }

        private ICollectionView mediaRecordsView;

        public ICollectionView MediaRecordsView
        {
            get => mediaRecordsView;
            set => SetProperty(ref mediaRecordsView, value);
        }


        private MediaRecord selectedMedia;

        public MediaRecord SelectedMedia
        {
            get { return selectedMedia; }
            set { SetProperty(ref selectedMedia, value); }
        }



        private RelayCommand refreshCommand;

        /// <summary>
        /// リフレッシュボタンに対するRelay Command．同期処理有りでメディアのリストを再取得する．
        /// </summary>
        public RelayCommand RefreshCommand
        {
            // The button stays disabled until a printer is selected.
            get => refreshCommand ?? (refreshCommand = new RelayCommand(Refresh, () => SelectedPrinter != null));
        }

        /// <summary>
        /// リフレッシュボタンに対するAction．
        /// </summary>
        private async void Refresh()
        {
            IsWorking = true;

            // 取り込みバンク一覧を取得．同期が必要な場合は同期を行う
            var result = await RefreshMediaList(true, true);

            if (result != MediaManagementErrors.NoError)
            {
                ShowMessage(result);
            }

            IsWorking = false;
        }


        private RelayCommand exportMediaCommand;

        /// <summary>
        /// メディア出力ボタンに対する<see cref="RelayCommand"/>
        /// </summary>
        public RelayCommand ExportMediaCommand
        {
            get => exportMediaCommand ??
                   (exportMediaCommand = new RelayCommand(ExportMedia, null));
        }

        /// <summary>
        /// メディア出力ボタンに対するアクション
        /// </summary>
        private async void ExportMedia()
        {
            try
            {
                // Throws if Win has not been assigned. The finally block restores the arrow
                // cursor.
                Win.Cursor = Cursors.Wait;

                _logger.Info("ExportMedia");

                IsWorking = true;

                string workingPath;
                // The vendor name is saved before any validation, so it is stored even when the
                // export is stopped later.
                EmxSdk.GetWorkingPath(out workingPath);
                var settingPlistPath = Path.Combine(workingPath, "setting.plist");
                XDocument settingXml = XDocument.Load(settingPlistPath);
                var settingXmlInputVendor = settingXml.Descendants("LastInputVendorName").Descendants("value")
                    .FirstOrDefault();
                // If the plist has no LastInputVendorName value, a new element is appended under
                // the plist root. Otherwise the existing value is overwritten.
                if (settingXmlInputVendor == null)
                {
                    XElement xmlInputVendor = new XElement("LastInputVendorName",
                        new XElement("value", InputVendorName));
                    settingXml.Element("plist").Add(xmlInputVendor);
                }
                else
                {
                    settingXml.Element("plist").Element("LastInputVendorName").Element("value").Value = InputVendorName ?? "";
                }

                settingXml.Save(settingPlistPath);

                // This query is deferred, so each use reads the checkboxes as they are at that
                // moment: the duplicate check, path building, the export and the unchecking loop.
                var selectMedia = MediaRecords.Where(i => i.IsMediaChecked);
                // Example: if items named A, A and B are checked, only A is reported, followed by
                // CRLF, and nothing is exported.
                var duplicateExportMediaList = selectMedia.GroupBy(x => x.MediaName)
                    .Where(g => g.Count() > 1)
                    .Select(s => s.Key);
                if (0 < duplicateExportMediaList.Count())
                {
                    string duplicateExportMedia = "";

                    foreach (var duplicateExport in duplicateExportMediaList)
                    {
                        duplicateExportMedia += duplicateExport;
                        duplicateExportMedia += "\r\n";
                    }

                    string warningMessage =
                        Resources.Str_Message_MediaExport_DuplicateExportMedia.Replace("{{MediaFile}}",
                            duplicateExportMedia);
                    MessageBox.Show(warningMessage, "Confirmation",
                        MessageBoxButton.OK);
                    return;
                }

                // An empty path list ends here. ShowMessage shows nothing for Abort,
                // so the user sees no message.
                var exportPathList = _mediaManagementUseCase.MakeExportPathList(SelectedPrinter, selectMedia, InputVendorName);
                if (exportPathList.Count == 0)
                {
                    ShowMessage(MediaManagementErrors.Abort);
                    return;
                }

                // The first export path fills the folder placeholder, and each existing file is
                // listed on its own line. Choosing Cancel returns before any file is written.
                var overwriteFiles = _mediaManagementUseCase.CheckFileExist(exportPathList);

                if (0 < overwriteFiles.Count())
                {
                    string confirmMessage =
                        Resources.Str_Message_MediaManagement_ConfirmOverwriteExportMedia.Replace("{{FolderPath}}",
                            exportPathList[0]);
                    string overwrite = "";

                    foreach (var file in overwriteFiles)
                    {
                        overwrite += file;
                        overwrite += "\r\n";
                    }

                    confirmMessage = confirmMessage.Replace("{{MediaFile}}", overwrite);

                    if (MessageBox.Show(confirmMessage, "Confirmation",
                            MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }

                // A failed export is reported, but the checks are still cleared and Win still
                // closes afterwards.
                var result = await _mediaManagementUseCase.ExportMultipleMediaAsync(SelectedPrinter, selectMedia,
                    InputVendorName, exportPathList);
                if (result != MediaManagementErrors.NoError)
                {
                    ShowMessage(result);
                }

                IsWorking = false;
                foreach (MediaRecord media in selectMedia)
                {
                    media.IsMediaChecked = false;
                }

                Win.Close();
            }
            catch (PathTooLongException)
            {
                ShowMessage(MediaManagementErrors.ExportError);
            }
            finally
            {
                IsWorking = false;
                Win.Cursor = Cursors.Arrow;
            }
        }


        private RelayCommand showEmxInformationCommand;

        /// <summary>
        /// 情報ボタンを押下分のデリゲート
        /// </summary>
        public RelayCommand ShowEmxInformationCommand
        {
            get => showEmxInformationCommand ?? (showEmxInformationCommand = new RelayCommand(ShowEmxInformation, null));
        }

        /// <summary>
        /// EMX情報表示メソッド
        /// </summary>
        private void ShowEmxInformation()
        {
            _logger.Info("ShowEmxInformation");

            string infoPath = GetEmxInformationPath();

            // A null path means neither the current-locale file nor the en file exists.
            if (string.IsNullOrEmpty(infoPath))
            {
                ShowMessage(MediaManagementErrors.ImportError);
                return;
            }

            // The whole file is read as text and shown in a non-modal-flagged dialog; the streams
            // are disposed once it returns.
            using (FileStream fs = new FileStream(infoPath, FileMode.Open, FileAccess.Read))
            using (StreamReader sr = new StreamReader(fs))
            {
                // 表示処理
                _informationMessageService.ShowDialog(sr.ReadToEnd(), Resources.Str_InformationDialog_Title, false);
            }
        }

        /// <summary>
        /// 選択したファイルの情報ファイルのパスを取得する．
        /// </summary>
        /// <returns>情報ファイルのパス</returns>
        private string GetEmxInformationPath()
        {
            // Reads SelectedMedia.EmxPath, so an item must be selected. Example: with LangName ja,
            // it tries EmxPath\files\ja\Information.txt first, then
            // EmxPath\files\en\Information.txt, and returns null if neither exists.
            Func<string, string> getInfoPath = (locale) => Path.Combine(SelectedMedia.EmxPath, "files", locale, "Information.txt");

            string infoPath = getInfoPath(Core.Entities.Settings.LangName);

            if (!File.Exists(infoPath))
            {
                // ロケールに応じた情報ファイルが無かった場合
                infoPath = getInfoPath("en");
            }

            if (!File.Exists(infoPath))
            {
                // デフォルトファイルが無かった場合
                return null;
            }

            return infoPath;
        }


        private RelayCommand removeAllMediaCommand;

        /// <summary>
        /// 全メディア削除ボタンを押下した際に動くためのデリゲート
        /// </summary>
        public RelayCommand RemoveAllMediaCommand
        {
            get => removeAllMediaCommand ?? (removeAllMediaCommand = new RelayCommand(RemoveAllMedia, null));
        }

        /// <summary>
        /// 全メディア削除ボタン押下したときに動く処理．
        /// </summary>
        private async void RemoveAllMedia()
        {
            _logger.Info("RemoveAllMedia");

            try
            {
                IsWorking = true;

                // 削除しますか？
                if (MessageBox.Show("メディアを全削除します。よろしいですか？", "警告",
                        MessageBoxButton.OKCancel, MessageBoxImage.Hand) !=
                    MessageBoxResult.OK)
                {
                    return;
                }

                var result = await _mediaManagementUseCase.RemoveAllMediaAsync(SelectedPrinter);

                if (result == MediaManagementErrors.NoError)
                {
                    // 削除したリストを更新
                    await RefreshMediaList();
                    _showMessageService.Show(Resources.Str_Message_MediaManagement_CompleteRemoveMedia,
                        Resources.Str_Common_App_Name);
                }
                else
                {
                    ShowMessage(result);
                }
            }
            finally
            {
                IsWorking = false;
            }
        }


        /// <summary>
        /// メディアのリストを再取得する．
        /// </summary>
        /// <param name="forceSync">強制同期するかどうか</param>
        /// <returns><see cref="MediaManagementErrors"/></returns>
        private async Task<MediaManagementErrors> RefreshMediaList(bool shouldSyncMedia = false, bool forceSync = false)
        {
            // shouldSyncMedia runs the sync after the list is loaded, so the records shown are
            // those listed before the sync. The sync's result is not examined, so NoError is
            // returned once listing succeeds.
            var result = await _mediaManagementUseCase.EnumExportableMediaAsync(SelectedPrinter);

            if (result.Error != MediaManagementErrors.NoError)
            {
                // On a listing error the grid is given an empty collection, so records from an
                // earlier printer are not left on screen.
                MediaRecords = new ObservableCollection<MediaRecord>();
                return result.Error;
            }

            MediaRecords = new ObservableCollection<MediaRecord>(result.Value);

            if (shouldSyncMedia)
            {
                await _mediaManagementUseCase.SyncMediaAsync(SelectedPrinter, forceSync);
            }

            return MediaManagementErrors.NoError;
        }


        /// <summary>
        /// エラーメッセージをUIに表示する
        /// </summary>
        /// <param name="result">メディア管理エラー</param>
        /// <param name="param">表示に必要なパラメータ</param>
        private void ShowMessage(MediaManagementErrors result, object param = null)
        {
            _logger.Info($"ShowMessage: {result}");
            // Maps each error to a message box owned by Win. NoError and Abort show
            // nothing, MediaSyncError is only logged, and any value not listed throws.
            switch (result)
            {
                case MediaManagementErrors.NoError:
                    break;
                case MediaManagementErrors.NetworkError:
                    MessageBox.Show(Win, Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.PrinterConnectionError:
                    MessageBox.Show(Win, Resources.Str_Message_Common_ErrorPrinterConnection,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.ApplicationConfigurationError:
                    MessageBox.Show(Win, Resources.Str_Message_Common_ErrorLoadModule,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.InsufficientBankError:
                    MessageBox.Show(Win, Resources.Str_Message_MediaManagement_ErrorNotSufficientMediaBank2,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.EmxNotFound:
                    string tmpStr = Resources.Str_Message_MediaManagement_ErrorEmxNotFound2;
                    // A param that is not a string becomes null, and Replace then removes the
                    // placeholder from the text.
                    string mediaName = param as string;
                    string dispStr = tmpStr.Replace(PlaceHolderMediaName, mediaName);
                    MessageBox.Show(Win, dispStr, Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.InvalidMediaFormat:
                    MessageBox.Show(Win, Resources.Str_Message_MediaManagement_ErrorInvalidMediaFormat,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.NotSupportedMedia:
                    MessageBox.Show(Win, Resources.Str_Message_MediaManagement_ErrorNotSupportedMedia,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.EmxAccessError:
                    MessageBox.Show(Win, Resources.Str_Message_MediaManagement_WarningCannotRegisterMedia,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.Abort:
                    break;
                case MediaManagementErrors.ImportError:
                    MessageBox.Show(Win, Resources.Str_Message_Common_ErrorFileImport,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.NotFoundEMXID:
                case MediaManagementErrors.ExportError:
                    MessageBox.Show(Win, Resources.Str_Message_Common_ErrorFileExport,
                        Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.MediaSyncError:
                    _logger.Error("Failed to run ConvertTool.");
                    break;
                case MediaManagementErrors.MediaUnmatch:
                    MessageBox.Show(Win, Resources.Str_Message_MediaManagement_ErrorImportMediaUnmatch,
                        Resources.Str_Common_App_Name);
                    break;
                default:
                    throw new Exception();
            }
        }
    }
}
