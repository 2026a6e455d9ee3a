/*
 * Lists the media that can be exported from the selected printer, keeps the grid sorted, and
 * exports the checked records. Printer selection or tab activation runs OnPrinterSelected, which
 * enumerates media through the use case, replaces MediaRecords and then syncs. The MediaRecords
 * setter rebuilds the collection view and reapplies the sort remembered from header clicks.
 * ExportMedia stores the vendor name in setting.plist, builds the output paths, asks before
 * overwriting, exports and closes Win. Failures come back as MediaManagementErrors, which
 * ShowMessage turns into message boxes, and the custom DataGrid copies the view's sort onto the
 * column header arrow.
 */
using MediaAssistant.Common;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Properties;
using MediaAssistant.Services.InformationMessageService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;

namespace MediaAssistant.ViewModels
{
    /// <summary>
    /// メディア書き出しリストで扱うデータを保持表示するクラス
    /// </summary>
    public class MediaExportViewModel : TabViewModelBase
    {
        #region field
        /// <summary>
        /// Supplies enumeration, sync, export and remove-all; every printer operation in this class
        /// goes through it.
        /// </summary>
        MediaManagementUseCase _mediaManagementUseCase;
        InformationMessageService _informationMessageService;
        /// <summary>
        /// Owner window for message boxes, the cursor target during export, and the window closed
        /// after export.
        /// </summary>
        System.Windows.Window m_win;

        /// <summary>
        /// ExportMedia dereferences this without a null check, so it has to be assigned before the
        /// export command runs.
        /// </summary>
        public System.Windows.Window Win
        {
            get { return m_win; }
            set { m_win = value; }
        }
        
        /// <summary>
        /// Token in the EmxNotFound message, replaced with the param passed to ShowMessage.
        /// </summary>
        const string PlaceHolderMediaName = "{{MediaName}}";
        #endregion

        public MediaExportViewModel(MediaManagementUseCase mediaManagementUseCase,
            IShowMessageService showMessageService,
            InformationMessageService informationMessageService)
        {
            _mediaManagementUseCase = mediaManagementUseCase;
            // _showMessageService is an inherited field; this class does not declare it.
            _showMessageService = showMessageService;
            _informationMessageService = informationMessageService;
        }

        public override void SetInitialPrinter(IEmxPrinter selectPrinter, bool isPrinterOnline)
        {
            _logger.Info("SetInitialPrinter");
            
            // The base call comes first so SelectedPrinter is in place before the list is loaded.
            base.SetInitialPrinter(selectPrinter, isPrinterOnline);
            // An offline printer gets no list load at all, and the connection error is shown only
            // when this tab is the active one.
            if (!isPrinterOnline)
            {
                if (IsActive)
                {
                    _showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorPrinterConnection, Properties.Resources.Str_Common_App_Name);
                }
                return;
            }

            // プリンタ選択時
            OnSelectedPrinterChanged();
        }

        #region public
        /// <summary>
        /// 入力されたベンダー名
        /// </summary>
        private string inputVendorName;
        /// <summary>
        /// ソート用の状況
        /// </summary>
        private SortDescription temporarySortState;
        /// <summary>
        /// ソート時のヘッダー名
        /// </summary>
        private string sortHeaderName;
        /// <summary>
        /// アセンドかディセンドか
        /// </summary>
        private Boolean isAsceding;

        /// <summary>
        /// Replaced with a new collection on every refresh, never edited in place; see the
        /// MediaRecords setter.
        /// </summary>
        private ObservableCollection<MediaRecord> mediaRecords;

        private ICommand columnHeaderClickCommand;

        /// <summary>
        /// プリンタからメディアリストを取得する処理
        /// </summary>
        protected async Task OnPrinterSelected()
        {
            // RefreshMediaList(true, false) enumerates, publishes the records, then runs a
            // non-forced sync.
            IsWorking = true;
            var result = await RefreshMediaList(true, false);

            if (result != MediaManagementErrors.Success)
            {
                ShowMessage(result);
            }
            IsWorking = false;
        }
        /// <summary>
        /// Same steps as OnPrinterSelected; RemoveAllMedia calls it to reload the list after a
        /// successful delete.
        /// </summary>
        public async Task RefreshMediaList()
        {
            IsWorking = true;
            var result = await RefreshMediaList(true, false);

            if (result != MediaManagementErrors.Success)
            {
                ShowMessage(result);
            }
            IsWorking = false;
        }

        protected override async void OnSelectedPrinterChanged()
        {
            _logger.Info("OnSelectedPrinterChanged");
            // Base handling first, so the reload below queries the newly selected printer.
            base.OnSelectedPrinterChanged();

            // プリンタ切り替え時にメディアリストを取得する
            await OnPrinterSelected();
        }
        /// <summary>
        /// プリンタは切り替えずに、タブを切り替えた場合の処理
        /// </summary>
        /// <param name="isActive"></param>
        /// <param name="isPrinterChanged"></param>
        public override async void OnActivate(bool isActive, bool isPrinterChanged)
        {
            base.OnActivate(isActive, isPrinterChanged);

            // プリンタが変わらず、アクティブになったときはメディアリストを更新する
            if (isActive && !isPrinterChanged)
            {
                await OnPrinterSelected();
            }
        }

        /// <summary>
        /// 入力されたベンダー名
        /// </summary>
        public string InputVendorName { get => inputVendorName; set => inputVendorName = value; }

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
        /// データグリッド用のデータ達
        /// </summary>
        public ObservableCollection<MediaRecord> MediaRecords
        {
            get => mediaRecords;
            set
            {
                // Each refresh assigns a new collection, so the default view fetched next is a new
                // view with no sort, and the saved sort is added to it.
                SetProperty(ref mediaRecords, value);
                var collectionView = CollectionViewSource.GetDefaultView(mediaRecords);
                MediaRecordsView = collectionView;
                // SortDescription is a struct, so only this local copy is changed and
                // TemporarySortState keeps its own values.
                SortDescription sortDesctiption = TemporarySortState;
                string sortPropertyName = SortHeaderName;
                sortDesctiption.PropertyName = sortPropertyName;
                // Example: one click on header "Name" gives SortHeaderName "Name" and IsAsceding
                // true, so the next refresh sorts Name ascending; a second click on the same
                // header flips it to descending.
                if (IsAsceding == true)
                {
                    sortDesctiption.Direction = ListSortDirection.Ascending;
                }
                else
                {
                    sortDesctiption.Direction = ListSortDirection.Descending;

                }
                // Before any header click SortHeaderName is null, so no sort is added and records
                // stay in enumeration order.
                if (sortDesctiption.PropertyName != null)
                {
                    collectionView.SortDescriptions.Add(sortDesctiption);
                }

            }
        }
        /// <summary>
        /// データグリッドのヘッダーの委任コマンド
        /// </summary>
        public ICommand ColumnHeaderClickCommand => columnHeaderClickCommand ?? (columnHeaderClickCommand = new RelayCommand<string>(ExecuteColumnHeaderClickCommand));

        /// <summary>
        /// Only records the header and direction; the new order is applied the next time
        /// MediaRecords is assigned.
        /// </summary>
        private void ExecuteColumnHeaderClickCommand(string headername)
        {
            // Clicking the current sort header toggles the direction; clicking any other header
            // starts at ascending.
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

        /// <summary>
        /// collectionviewの元
        /// </summary>
        private ICollectionView mediaRecordsView;
        /// <summary>
        /// Set only by the MediaRecords setter, to the default view of the current collection.
        /// </summary>
        public ICollectionView MediaRecordsView
        {
            get => mediaRecordsView;
            set { SetProperty(ref mediaRecordsView, value); }
        }

        /// <summary>
        /// GetEmxInformationPath reads EmxPath from this record, so it must be set before the
        /// information command runs.
        /// </summary>
        MediaRecord selectedMedia;
        /// <summary>
        /// 選択したメディア情報
        /// </summary>
        public MediaRecord SelectedMedia
        {
            get => selectedMedia;
            set { SetProperty(ref selectedMedia, value); }
        }

        /// <summary>
        /// Enabled only while a printer is selected; unlike a load on selection, this refresh
        /// forces the sync.
        /// </summary>
        private RelayCommand refreshCommand;
        /// <summary>
        /// データグリッドの表示を更新する用のコマンド
        /// </summary>
        public RelayCommand RefreshCommand => refreshCommand ?? (refreshCommand = new RelayCommand(
            () => Refresh(),
            () => SelectedPrinter != null
            ));

        //リフレッシュ用のメソッド
        private async void Refresh()
        {
            IsWorking = true;
            // forceSync is true here, the only difference from OnPrinterSelected.
            var result = await RefreshMediaList(true, true);
            if (result != MediaManagementErrors.Success)
            {
                ShowMessage(result);
            }
            IsWorking = false;
        }

        private RelayCommand exportMediaCommand;
        /// <summary>
        /// メディアを書き出しボタンのコマンド
        /// </summary>
        public RelayCommand ExportMediaCommand => exportMediaCommand ?? (exportMediaCommand = new RelayCommand(
            () => ExportMedia()
            ));
        //メディアリストの中からチェックされたメディアを書き出す
        private async void ExportMedia()
        {
            try
            {
                // The wait cursor and IsWorking are reset in the finally block, so early returns
                // and the long-path catch also restore them.
                Win.Cursor = System.Windows.Input.Cursors.Wait;
                _logger.Info("ExportMedia");
                IsWorking = true;

                string workingPath;
                // The SDK working folder holds setting.plist; despite its name, parentfolder is
                // the full path of that file.
                EmxSdk.GetWorkingPath(out workingPath);
                var parentfolder = System.IO.Path.Combine(workingPath, "setting.plist");
                // DTDs are parsed, but with no XmlResolver external resources are not loaded, and
                // entity expansion is capped at 10,000,000 characters.
                var readerSettings = new XmlReaderSettings
                {
                    IgnoreWhitespace = true,
                    DtdProcessing = DtdProcessing.Parse,
                    XmlResolver = null,
                    MaxCharactersFromEntities = 10000000
                };
                XDocument xtmpdoc;
                using (var reader = XmlReader.Create(parentfolder, readerSettings))
                {
                    xtmpdoc = System.Xml.Linq.XDocument.Load(reader);
                }
                // Searches the whole document for LastInputVendorName/value, while the update
                // branch below walks plist/LastInputVendorName/value as direct children of the
                // root.
                var xEditor = xtmpdoc.Descendants("LastInputVendorName").Descendants("value").FirstOrDefault();

                // On first use the entry is appended under the plist root; a null InputVendorName
                // gives an empty value element.
                if (xEditor == null)
                {
                    var xRoot = new XElement("LastInputVendorName", new XElement("value", InputVendorName));
                    XElement documentRoot = xtmpdoc.Element("plist");
                    documentRoot.Add(xRoot);
                }
                else
                {
                    XElement documentRoot = xtmpdoc.Element("plist");
                    XElement documentRoot1 = documentRoot.Element("LastInputVendorName");
                    XElement documentRoot2 = documentRoot1.Element("value");
                    documentRoot2.Value = InputVendorName ?? "";
                }
                // The file is saved before the selection is checked, so the vendor name is
                // remembered even when nothing is exported.
                xtmpdoc.Save(parentfolder);
                // Deferred query: Count, the export call and the unchecking loop each evaluate it
                // again against MediaRecords.
                var selectedMediaList = MediaRecords.Where(i => i.IsMediaChecked == true);

                // Nothing checked: return without a message; the finally block still restores the
                // cursor.
                if (selectedMediaList.Count() == 0)
                {
                    return;
                }

                var outputMediaPath = _mediaManagementUseCase.MakeExportPathList(SelectedPrinter, selectedMediaList, InputVendorName);

                // An empty path list maps to MediaRecordIsEmpty, which ShowMessage ignores, so
                // this also ends silently.
                if (outputMediaPath.Count == 0)
                {
                    ShowMessage(MediaManagementErrors.MediaRecordIsEmpty);
                    return;
                }

                // Returns the output files that already exist, which are the ones listed in the
                // overwrite prompt.
                var outputFilePathList = _mediaManagementUseCase.CheckFileExist(outputMediaPath);

                if (0 < outputFilePathList.Count())
                {
                    string msg;
                    string fileList;
                    // The first output path stands for the folder, and each existing file goes on
                    // its own line, separated by CRLF.
                    msg = Resources.Str_Message_MediaManagement_ConfirmOverwriteExportMedia.Replace("{{FolderPath}}", outputMediaPath[0]);
                    fileList = "";
                    foreach (var file in outputFilePathList)
                    {
                        fileList += file;
                        fileList += "\r\n";
                    }
                    msg = msg.Replace("{{MediaFile}}", fileList);
                    // Cancel aborts the whole export; OK overwrites every listed file.
                    if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        return;
                }

                var result = await _mediaManagementUseCase.ExportMultipleMediaAsync(SelectedPrinter, selectedMediaList, InputVendorName, outputMediaPath);

                // A failure is shown, but the code then still unchecks the records and closes the
                // window.
                if (result != MediaManagementErrors.Success)
                {
                    ShowMessage(result);
                }
                IsWorking = false;

                foreach (MediaRecord item in selectedMediaList)
                {
                    item.IsMediaChecked = false;
                }

                // Closes the owning window once the export has been attempted.
                Win.Close();
            }
            catch (PathTooLongException)
            {
                ShowMessage(MediaManagementErrors.ErrorToExportOnLongPath);
                return;
            }
            finally
            {
                IsWorking = false;
                Win.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        private RelayCommand showEmxInformationCommand;
        /// <summary>
        /// 注意メッセージを表示するボタンのコマンド
        /// </summary>
        public RelayCommand ShowEmxInformationCommand => showEmxInformationCommand ?? (showEmxInformationCommand = new RelayCommand(
            () => ShowEmxInformation()
            ));
        //注意メッセージウインドウを表示
        private void ShowEmxInformation()
        {
            _logger.Info("ShowEmxInformation");

            // A null or empty path means neither the language file nor the English file exists.
            string infoPath = GetEmxInformationPath();
            if (string.IsNullOrEmpty(infoPath))
            {
                ShowMessage(MediaManagementErrors.ErrorToExportOnNotFoundEmx);
                return;
            }
            // The whole text file is read and shown in the information dialog.
            using (FileStream fs = new FileStream(infoPath, FileMode.Open, FileAccess.Read))
            using (StreamReader sr = new StreamReader(fs))
            {
                
                _informationMessageService.ShowDialog(sr.ReadToEnd(), Properties.Resources.Str_InformationDialog_Title, false);
            }
        }

        /// <summary>
        /// Tries files/&lt;LangName&gt;/Information.txt under the media's EmxPath, then
        /// files/en/Information.txt. Example: with LangName "ja" it checks
        /// EmxPath\files\ja\Information.txt, then EmxPath\files\en\Information.txt, and returns
        /// null if neither exists.
        /// </summary>
        private string GetEmxInformationPath()
        {
            string getInfoPath(string locale) => Path.Combine(SelectedMedia.EmxPath, "files", locale, "Information.txt");
            string infoPath = getInfoPath(Core.Entities.Settings.LangName);

            // 言語優先
            if (!File.Exists(infoPath))
            {
                infoPath = getInfoPath("en");
            }
            if (!File.Exists(infoPath))
            {
                return null;
            }
            return infoPath;
        }

        private RelayCommand removeAllMediaCommand;
        public RelayCommand RemoveAllMediaCommand => removeAllMediaCommand ?? (removeAllMediaCommand = new RelayCommand(
            () => RemoveAllMedia()
            ));

        /// <summary>
        /// プリンタに登録されているメディアをすべて削除するメソッド
        /// </summary>
        private async void RemoveAllMedia()
        {
            _logger.Info("RemoveAllMedia");
            try
            {
                IsWorking = true;
                // Any answer other than OK, including closing the dialog, cancels the delete.
                if (MessageBox.Show("メディアを全削除します。よろしいですか？", "警告", MessageBoxButton.OKCancel, MessageBoxImage.Hand) != MessageBoxResult.OK)
                {
                    return;
                }

                var result = await _mediaManagementUseCase.RemoveAllMediaAsync(SelectedPrinter);
                if (result == MediaManagementErrors.Success)
                {
                    // The reload clears IsWorking itself, so the flag is already off while the
                    // completion message shows.
                    await RefreshMediaList();

                    _showMessageService.Show(Properties.Resources.Str_Message_MediaManagement_CompleteRemoveMedia, Properties.Resources.Str_Common_App_Name);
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

        #endregion

        /// <summary>
        /// Private overload told apart from the public parameterless RefreshMediaList by its
        /// optional parameters, which must be passed explicitly to reach it.
        /// </summary>
        async Task<MediaManagementErrors> RefreshMediaList(bool shouldSyncMedia = false, bool forceSync = false)
        {
            var enumResult = await _mediaManagementUseCase.EnumExportableMediaAsync(SelectedPrinter);

            // On failure the grid is cleared with an empty collection and sync is skipped, so
            // stale records from the previous printer are not left showing.
            if (enumResult.Error != MediaManagementErrors.Success)
            {
                this.MediaRecords = new ObservableCollection<MediaRecord>();
                return enumResult.Error;
            }

            // Records are published before the sync, and the sync result is not checked.
            this.MediaRecords = new ObservableCollection<MediaRecord>(enumResult.Value);

            if (shouldSyncMedia)
            {
                await _mediaManagementUseCase.SyncMediaAsync(SelectedPrinter, forceSync);
            }

            // Returns the enum's zero value; callers compare the result with Success.
            return 0;
        }

        /// <summary>
        /// Maps an error code to a message box owned by Win; codes with no case throw, so a new
        /// enum member needs a case here.
        /// </summary>
        void ShowMessage(MediaManagementErrors result, object param = null)
        {
            _logger.Info($"ShowMessage: {result}");
            switch (result)
            {
                // Success and MediaRecordIsEmpty show nothing, and ErrorConvertProcess only writes
                // a log entry.
                case MediaManagementErrors.Success:
                    break;

                case MediaManagementErrors.ErrorToCheckServerConnection:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_Common_ErrorNetConnection, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.PrinterNotFound:
                case MediaManagementErrors.ErrorToConnectPrinter:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_Common_ErrorPrinterConnection, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.InvalidLibrary:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_Common_ErrorLoadModule, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.ErrorNotSufficientMediaBank:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_MediaManagement_ErrorNotSufficientMediaBank2, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.ErrorEmxNotFound:
                    var msg = Properties.Resources.Str_Message_MediaManagement_ErrorEmxNotFound2;

                    // param is used only for this case; when it is missing or not a string,
                    // Replace receives null and the token is simply removed from the message.
                    var placeHolders = new Dictionary<string, string>()
                    {
                        [PlaceHolderMediaName] = param as string,
                    };

                    // Applies each placeholder replacement in turn to the message text.
                    msg = placeHolders.Keys.Aggregate(
                        msg,
                        (current, key) => current.Replace(key, placeHolders[key])
                        );

                    MessageBox.Show(Win, msg, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.ErrorEmxParsingFailed:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_MediaManagement_ErrorInvalidMediaFormat, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.PrinterDoesNotSupportsThisMedia:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_MediaManagement_ErrorNotSupportedMedia, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.CanNotRegisterDueToMediaBankFull:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_MediaManagement_WarningCannotRegisterMedia, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaManagementErrors.ErrorToExportOnNotFoundEmx:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_Common_ErrorFileImport, Properties.Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.ErrorToExportOnLongPath:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_Common_ErrorFileExport, Properties.Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.ErrorConvertProcess:
                    _logger.Error("Failed to run ConvertTool.", LogCategory.Message);
                    break;
                case MediaManagementErrors.MediaInfoNotMatchedWithStoredEmxPath:
                    MessageBox.Show(Win, Properties.Resources.Str_Message_MediaManagement_ErrorImportMediaUnmatch, Properties.Resources.Str_Common_App_Name);
                    break;
                case MediaManagementErrors.MediaRecordIsEmpty:
                    // メディアが一つも選択されていない時は何もしない
                    break;
                default:
                    throw new Exception();
            }
        }
    }

    /// <summary>
    /// リフレッシュボタンなど、ソート・フィルタリングを使用するデータグリッド用のクラス
    /// </summary>
    public class MediaExportManagementCustomDataGrid : DataGrid
    {
        /// <summary>
        /// Moves the handler from the old source to the new one, so a replaced items source stops
        /// raising events on this grid.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            if (oldValue is INotifyCollectionChanged observableCollection)
            {
                observableCollection.CollectionChanged -= View_CollectionChanged;
            }

            if (newValue is INotifyCollectionChanged observableCollection2)
            {
                observableCollection2.CollectionChanged += View_CollectionChanged;
            }
        }

        /// <summary>
        /// Runs only when the changing source is a collection view.
        /// </summary>
        private void View_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (sender is ICollectionView clv)
            {
                // The last sort description is the one whose column gets the header arrow.
                var sd = clv.SortDescriptions.LastOrDefault();
                var dg = this.Columns.FirstOrDefault(x => x.SortMemberPath == sd.PropertyName);

                if (dg != null)
                {
                    dg.SortDirection = sd.Direction;
                }
            }
        }
    }
}
