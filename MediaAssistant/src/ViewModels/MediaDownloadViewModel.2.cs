/*
 * Backs a tab that searches a printer's downloadable media page by page and registers the checked
 * results on the printer. Selecting a printer or activating the tab clears the results and fetches
 * filter keys through InitializeAsync, which fills the vendor, media type and group lists. It then
 * runs SearchCore, which resets to page 1 and calls SearchCurrentPage. SearchCurrentPage requests
 * one page of 20 records, replaces SearchResults, recomputes NumberOfPages and clamps CurrentPage.
 * Assigning SearchResults builds a fresh default view and reapplies the sort state recorded by
 * header clicks. Long operations hold IsWorking true, and error codes become message boxes only
 * when messages are wanted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections;

using MediaAssistant.Printers.Common;
using MediaAssistant.Core.UseCases.MediaSearch;
using MediaAssistant.Core.Entities;

using MediaAssistant.Core.Services;
using MediaAssistant.Services.InformationMessageService;
using MediaAssistant.Core.UseCases.MediaDownload;

namespace MediaAssistant.ViewModels
{
    using Properties = MediaAssistant.Printers.Properties;
    internal class MediaDownloadViewModel : TabViewModelBase
    {
        /// <summary>
        /// Page size for each search request and the step for its offset: page 3 asks for records
        /// starting at offset (3 - 1) * 20 = 40.
        /// </summary>
        private static readonly int RecordsPerPage = 20;
        /// <summary>
        /// Vendor ID preselected after a successful InitializeAsync; if no fetched vendor has this
        /// ID, SelectedVendor falls to the default pair with a null key and null text, which
        /// matches no list entry.
        /// </summary>
        private static readonly int MivolixVendorID = 9;

        #region "Field"

        // コアビジネスロジックへの参照
        private MediaSearchUseCase _mediaSearchUseCase;
        private MediaDownloadUseCase _mediaDownloadUseCase;
        private InformationMessageService _informationMessageService;

        // ダイアログサービス
        private IShowMessageService _showConfirmService;
        private IMediaDownloadDialogService _showMediaDialogService;

        // コンボボックスの選択データ
        private RegionTypes selectedRegion = RegionTypes.Local;
        /// <summary>
        /// Each filter list holds (ID, name) pairs, and InitializeAsync puts an "All" entry with a
        /// null key at index 0.
        /// </summary>
        private ObservableCollection<KeyValuePair<int?, string>> mediaVendorList;
        private KeyValuePair<int?, string> selectedVendor;
        private ObservableCollection<KeyValuePair<int?, string>> mediaTypeList;
        private KeyValuePair<int?, string> selectedMediaType;
        private ObservableCollection<KeyValuePair<int?, string>> mediaGroupList;
        private KeyValuePair<int?, string> selectedMediaGroup;

        // DataGrid ソート情報
        private ICollectionView mediaRecordsView;
        /// <summary>
        /// Template copied as a struct on every SearchResults assignment before its property name
        /// and direction are filled in.
        /// </summary>
        private SortDescription temporarySortState;
        /// <summary>
        /// Stays null until a header is clicked, and while it is null no sort is added to the
        /// results view.
        /// </summary>
        private string sortHeaderName;
        /// <summary>
        /// False by default; the first click on any header sets it true.
        /// </summary>
        private bool isAsceding;

        // 検索結果
        private ObservableCollection<SearchRecord> searchResults;
        private ICommand columnHeaderClickCommand;

        /// <summary>
        /// After any search this is at least 1, because the total it is derived from is raised to 1
        /// before the division.
        /// </summary>
        private int numberOfPages;
        private SearchRecord selectedRecord;
        private IEnumerable selectedItems;
        private bool isMultipleSelected;
        private int currentPage;
        /// <summary>
        /// Starts true, but SearchCore and RegisterMedia both set it false.
        /// </summary>
        private bool isCheckAll = true;

        // インスタンスコマンド
        private RelayCommand searchCommand;
        private RelayCommand registerMediaCommand;
        private RelayCommand<SearchRecord> showEmxInformationCommand;

        #endregion

        #region "Constructor"

        /// <summary>
        /// Two IShowMessageService instances arrive separately: one shows plain notices, and the
        /// other's Show result decides whether RegisterMedia goes ahead.
        /// </summary>
        public MediaDownloadViewModel(MediaSearchUseCase mediaSearchUseCase, 
                                      MediaDownloadUseCase mediaDownloadUseCase,
                                      InformationMessageService informationMessageService,
                                      IShowMessageService showMessageService,
                                      IShowMessageService showConfirmService,
                                      IMediaDownloadDialogService showMediaDialogService)
        {
            // 検索ユースケーススクリプト
            this._mediaSearchUseCase = mediaSearchUseCase;

            // ダウンロードユースケース
            this._mediaDownloadUseCase = mediaDownloadUseCase;

            // エラー情報ダイアログサービス
            this._informationMessageService = informationMessageService;

            // メッセージ表示サービス
            this._showMessageService = showMessageService;

            // 確認ダイアログ表示サービス
            this._showConfirmService = showConfirmService;

            this._showMediaDialogService = showMediaDialogService;
        }

        public override void SetInitialPrinter(IEmxPrinter selectPrinter, bool isPrinterOnline)
        {
            _logger.Info("SetInitialPrinter");
            base.SetInitialPrinter(selectPrinter, isPrinterOnline);
            
            // With the printer offline, the user is told only if this tab is active, and no search
            // runs. Online, the path goes through OnSelectedPrinterChanged, which reloads the keys
            // and results.
            if (isPrinterOnline == false)
            {
                // プリンタオフラインを通知
                if (IsActive == true)
                {
                    _showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorPrinterConnection, 
                                             Properties.Resources.Str_Common_App_Name);
                }

                return;
            }

            // プリンタを選択する
            OnSelectedPrinterChanged();
        }

        #endregion

        #region "Public Fields"


        public RegionTypes SelectedRegion
        {
            get
            {
                return this.selectedRegion;
            }
            set
            {
                SetProperty(ref this.selectedRegion , value);
            }
        }

        /// <summary>
        /// 供給元選択リスト
        /// </summary>
        public ObservableCollection<KeyValuePair<int?, string>> MediaVendorList
        {
            get
            {
                return this.mediaVendorList;
            }
            set
            {
                SetProperty(ref this.mediaVendorList, value);
            }
        }

        /// <summary>
        /// 供給元選択リストのインデックス
        /// </summary>
        public KeyValuePair<int?, string> SelectedVendor
        {
            get
            {
                return this.selectedVendor;
            }
            set
            {
                SetProperty(ref this.selectedVendor, value);
            }
        }

        /// <summary>
        /// 用紙タイプ選択リスト
        /// </summary>
        public ObservableCollection<KeyValuePair<int?, string>> MediaTypeList
        {
            get
            {
                return this.mediaTypeList;
            }
            set
            {
                SetProperty(ref this.mediaTypeList, value);
            }
        }

        /// <summary>
        /// 用紙タイプ選択リストのインデックス
        /// </summary>
        public KeyValuePair<int?, string> SelectedMediaType
        {
            get
            {
                return this.selectedMediaType;
            }
            set
            {
                SetProperty(ref this.selectedMediaType, value);
            }
        }
        
        /// <summary>
        /// グループリスト
        /// </summary>
        public ObservableCollection<KeyValuePair<int?, string>> MediaGroupList
        {
            get
            {
                return this.mediaGroupList;
            }
            set
            {
                SetProperty(ref this.mediaGroupList, value);
            }
        }

        /// <summary>
        /// グループリストのインデックス
        /// </summary>
        public KeyValuePair<int?, string> SelectedMediaGroup
        {
            get
            {
                return this.selectedMediaGroup;
            }
            set
            {
                SetProperty(ref this.selectedMediaGroup, value);
            }
        }

        /// <summary>
        /// Set here from the SearchResults setter, to the default view of the new results
        /// collection.
        /// </summary>
        public ICollectionView MediaRecordsView
        {
            get
            {
                return this.mediaRecordsView;
            }
            set
            {
                SetProperty(ref this.mediaRecordsView, value);
            }
        }

        /// <summary>
        /// These sort properties raise no change notification; changing them does not touch the
        /// view until SearchResults is next assigned.
        /// </summary>
        public SortDescription TemporarySortState
        {
            get
            {
                return this.temporarySortState;
            }
            set
            {
                this.temporarySortState = value;
            }
        }

        public string SortHeaderName
        {
            get
            {
                return this.sortHeaderName;
            }
            set
            {
                this.sortHeaderName = value;
            }
        }

        public bool IsAsceding
        {
            get
            {
                return this.isAsceding;
            }
            set
            {
                this.isAsceding = value;
            }
        }

        /// <summary>
        /// 結果一覧リスト
        /// </summary>
        public ObservableCollection<SearchRecord> SearchResults
        {
            get
            {
                return this.searchResults;
            }
            set
            {
                SetProperty(ref this.searchResults, value);

                // A new collection gets its own default view, so its SortDescriptions start empty
                // and the sort added below is the only one.
                var defaultCollectionView = CollectionViewSource.GetDefaultView(this.searchResults) as ICollectionView;
                this.MediaRecordsView = defaultCollectionView;

                // Example: after a header whose parameter is "Name" is clicked twice,
                // SortHeaderName is "Name" and IsAsceding is false, so the new view sorts by Name
                // descending.
                var newSortDescription = this.TemporarySortState;
                newSortDescription.PropertyName = this.SortHeaderName;

                if (this.IsAsceding == true)
                {
                    newSortDescription.Direction = ListSortDirection.Ascending;
                }
                else
                {
                    newSortDescription.Direction = ListSortDirection.Descending;
                }

                // Add, Remove, Clearなどは、しなくても良い
                if (newSortDescription.PropertyName != null)
                {
                    // The sort orders only the records already loaded for this page, since the
                    // collection holds a single page of results.
                    defaultCollectionView.SortDescriptions.Add(newSortDescription);
                }
            }
        }

        #region Bindings
        #region DataGrid使うな病対策

        public ICommand ColumnHeaderClickCommand
        {
            get 
            {
                // Created on first read and then reused; its string parameter becomes the sort
                // property name.
                return columnHeaderClickCommand ?? (columnHeaderClickCommand = new RelayCommand<string>(ExecuteColumnHeaderClickCommand));
            }
        }

        /// <summary>
        /// Records the sort state only: clicking the same header again toggles the direction, and
        /// clicking a different header starts ascending. Nothing is re-sorted here; the state is
        /// applied when SearchResults is next assigned, for example after a page change or a
        /// search.
        /// </summary>
        private void ExecuteColumnHeaderClickCommand(string headername)
        {
            string headerName = headername;
            if (this.SortHeaderName == headerName)
            {
                if (this.IsAsceding == false)
                {
                    this.IsAsceding = true;
                }
                else
                {
                    this.IsAsceding = false;
                }
            }
            else
            {
                this.IsAsceding = true;
            }

            this.SortHeaderName = headerName;
        }
        #endregion
        #endregion

        public int NumberOfPages
        {
            get
            {
                return this.numberOfPages;
            }
            set
            {
                SetProperty(ref this.numberOfPages, value);
            }
        }

        public SearchRecord SelectedRecord
        {
            get
            {
                return this.selectedRecord;
            }
            set
            {
                SetProperty(ref this.selectedRecord, value);
            }
        }

        public IEnumerable SelectedItems
        {
            get
            {
                return this.selectedItems;
            }
            set
            {
                SetProperty(ref this.selectedItems, value);

                // Fewer than two selected records, including none, clears IsMultipleSelected; two
                // or more sets it.
                if (this.selectedItems.Cast<SearchRecord>().Count() < 2)
                {
                    this.IsMultipleSelected = false;
                }
                else 
                {
                    this.IsMultipleSelected = true;
                }
            }
        }

        public bool IsMultipleSelected
        {
            get
            {
                return this.isMultipleSelected;
            }
            set
            {
                SetProperty(ref this.isMultipleSelected, value);
            }
        }

        /// <summary>
        /// 現在選択されているページ番号
        /// 1から始まる
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            set
            {
                // OnCurrentPageChanged runs only when SetProperty returns true, so setting the
                // same page again does not search. Code that must move the page without searching
                // writes the field and raises PropertyChanged itself.
                if (SetProperty(ref this.currentPage, value))
                {
                    this.OnCurrentPageChanged();
                }
            }
        }

        /// <summary>
        /// 全件選択チェックボックスのチェック状態
        /// </summary>
        public bool IsCheckAll
        {
            get
            {
                return this.isCheckAll;
            }
            set
            {
                SetProperty(ref this.isCheckAll, value);
            }
        }

        #endregion

        #region "Event handler"
        /// <summary>
        /// async void handler started from the CurrentPage setter: it loads the new page and
        /// reports network or printer errors, while any other error value is not shown.
        /// </summary>
        private async void OnCurrentPageChanged()
        {
            _logger.Info("OnCurrentPageChanged");
            IsWorking = true;
            var errors = await this.SearchCurrentPage();
            switch(errors)
            {
                case MediaSearchErrors.NetworkError:
                    this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorNetConnection, Properties.Resources.Str_Common_App_Name);
                    break;

                case MediaSearchErrors.PrinterConnectionError:
                    this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorPrinterConnection, Properties.Resources.Str_Common_App_Name);
                    break;
            }

            IsWorking = false;
        }

        /// <summary>
        /// ネットワークアクセスが有効時にプリンタが変更された通知(アグリゲータから)
        /// </summary>
        protected async Task OnPrinterSelected()
        {
            // IsActive is read before any await, so whether messages appear depends on whether the
            // tab was active when the reload began.
            bool showMessage = IsActive;

            // クリア
            SearchResults?.Clear();

            // クエリキーなどを一式リフレッシュ
            await InitializeAsync();

            // 検索コア
            await SearchCore(showMessage);
        }

        /// <summary>
        /// プリンターが変更されたときのイベントハンドラ
        /// </summary>
        protected override async void OnSelectedPrinterChanged()
        {
            // The base handling runs before the reload of keys and results.
            _logger.Info("OnSelectedPrinterChanged");
            base.OnSelectedPrinterChanged();

            // プリンタ変更時の処理のためのUseCaseコールします
            await OnPrinterSelected();
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Delegates to the search use case; SearchCore reads it to decide whether keys must be
        /// fetched before searching.
        /// </summary>
        public bool IsInitialized
        {
            get { return _mediaSearchUseCase.IsInitialized; }
        }

        #endregion

        #region "Commands"

        public RelayCommand SearchCommand
        {
            get
            {
                return this.searchCommand ?? (this.searchCommand = new RelayCommand(this.Search));
            }
        }

        /// <summary>
        /// async void entry for the Search command; because showMessage defaults to true, errors
        /// are always reported here.
        /// </summary>
        private async void Search()
        {
            _logger.Info("Search");
            await SearchCore();
        }

        private async Task SearchCore(bool showMessage = true)
        {
            _logger.Info("SearchCore");
            // The check-all box is cleared before every search, including one that stops on a
            // failed key fetch.
            this.IsCheckAll = false;
            try
            {
                IsWorking = true;
                // 固有のクエリキーが空の場合はサーバからフェッチする
                if (this.IsInitialized == false)
                {
                    // A failed fetch returns early, and the finally block still resets IsWorking.
                    var isSuccess = await InitializeAsync();
                    if (isSuccess == false)
                    {
                        if (showMessage == true)
                        {
                            this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorNetConnection, Properties.Resources.Str_Common_App_Name);
                        }

                        return;
                    }
                }

                // 最初に1ページ目を表示する
                this.currentPage = 1;
                // The field is written directly so the CurrentPage setter does not start a second
                // search through OnCurrentPageChanged; the notification keeps the bound page
                // control in step.
                this.OnPropertyChanged("CurrentPage");

                // 現在表示すべきページデータを取得する

                var errors = await this.SearchCurrentPage();
                // With showMessage false, as when OnPrinterSelected runs on an inactive tab,
                // errors are dropped silently.
                if (showMessage == true)
                {
                    switch (errors)
                    {
                        case MediaSearchErrors.NetworkError:
                            this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorNetConnection, Properties.Resources.Str_Common_App_Name);
                            break;

                        case MediaSearchErrors.PrinterConnectionError:
                            this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorPrinterConnection, Properties.Resources.Str_Common_App_Name);
                            break;
                    }
                }
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// The region argument is always Global here, whatever SelectedRegion holds.
        /// SelectedPrinter must be non-null, because QueryParam is read without a null check.
        /// </summary>
        private async Task<MediaSearchErrors> SearchCurrentPage()
        {
            // 現在表示すべきページデータを取得する
            var errors = await this._mediaSearchUseCase.Search(this.SelectedPrinter, RegionTypes.Global, SelectedVendor.Key, SelectedMediaType.Key, SelectedMediaGroup.Key, new List<string>() { SelectedPrinter.QueryParam }, RecordsPerPage, (this.CurrentPage - 1) * RecordsPerPage);
            // A TotalPages value below 1, such as 0 for no hits, is raised to 1, so the page count
            // computed below is never 0.
            var totalPages = Math.Max(this._mediaSearchUseCase.TotalPages, 1);
            // Assigning SearchResults below also rebuilds MediaRecordsView and reapplies the
            // header sort.
            var reults = this._mediaSearchUseCase.Results;

            // UIスレッドで、SearchResultsに代入する
            this.SearchResults = new ObservableCollection<SearchRecord>(reults);

            // ページ数をリフレッシュ
            this.NumberOfPages = (int)Math.Ceiling((float)totalPages / (float)RecordsPerPage);

            // 最後のページを超えて表示しようとしていたら、最後のページに合わせる
            if (this.CurrentPage > this.NumberOfPages)
            {
                // The field is written for the same reason as in SearchCore, since the setter
                // would start another search. Example: on page 4 with a total of 45, NumberOfPages
                // becomes ceil(45 / 20) = 3 and the page drops to 3.
                this.currentPage = this.NumberOfPages;
                this.OnPropertyChanged("CurrentPage");
            }

            // Errors are returned rather than shown, so each caller decides whether to report
            // them; RegisterMedia ignores them.
            return errors;
        }

        public RelayCommand RegisterMediaCommand
        {
            get
            {
                return this.registerMediaCommand ?? (this.registerMediaCommand = new RelayCommand(this.RegisterMedia));
            }
        }

        private async void RegisterMedia()
        {
            _logger.Info("RegisterMedia");
            try
            {
                IsWorking = true;
                // Deferred LINQ query: it is evaluated again at each use below (the count,
                // building the downloads, matching failures, unchecking), always against the
                // current checked flags.
                var selectedMediaList = SearchResults.Where(i => i.IsMediaChecked == true);
                // Returning here still runs the finally block, so IsWorking is reset.
                if (selectedMediaList.Count() == 0)
                {
                    // 選択無しで登録はしない
                    return;
                }

                // 登録確認ダイアログを表示
                if (this._showConfirmService.Show(Properties.Resources.Str_Message_MediaDownload_ConfirmRegisterMedia, Properties.Resources.Str_Common_App_Name) != true)
                {
                    // Any answer other than true cancels without downloading.
                    return;
                }

                // 複数選択のダウンロードを処理
                var downloads = selectedMediaList.Select(o => new MediaDownloadInfo()
                {
                    url = o.Url,
                    name = o.FileName,
                    status = o.MediaStatus,
                });

                // Download receives a lazy sequence of MediaDownloadInfo, each carrying one
                // checked record's Url, FileName and MediaStatus.
                var errors = await this._mediaDownloadUseCase.Download(SelectedPrinter, downloads, false);

                if (errors.Error == MediaDownloadErrors.NoError)
                {
                    this._showMessageService.Show(Properties.Resources.Str_Message_MediaDownload_CompleteRegisterMedia, Properties.Resources.Str_Common_App_Name);
                }
                else
                {
                    // When Value is not null, it lists the URLs that could not be registered, and
                    // checked records are matched by Url to print their names. Example: with A
                    // (u1) and B (u2) checked and Value [u2], the message is the chosen text, a
                    // newline, then B's MediaName.
                    var failedUrlList = errors.Value;
                    if (failedUrlList != null)
                    {
                        // Valueが入っている場合は、メディア登録エラー

                        var medialist = string.Join("\n",
                                                    selectedMediaList
                                                        .Where(o => failedUrlList.Any(p => p == o.Url))
                                                        .Select(o => o.MediaName)
                                                   );

                        string errorMessageID;
                        // InsufficientBankError picks its own message, and every other error that
                        // comes with a URL list uses the offline message.
                        if (errors.Error == MediaDownloadErrors.InsufficientBankError)
                        {
                            // バンクフルの場合はメッセージが異なる
                            errorMessageID = Properties.Resources.Str_Message_MediaDownload_ErrorRegisterMediaBankFull2;
                        }
                        else
                        {
                            errorMessageID = Properties.Resources.Str_Message_MediaDownload_ErrorRegisterMediaOffline;
                        }

                        this._showMessageService.Show(string.Format("{0}\n{1}", errorMessageID, medialist), Properties.Resources.Str_Common_App_Name);
                    }
                    else
                    {
                        // Valueが入っていない場合は、ネットワーク接続エラー
                        this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorNetConnection, Properties.Resources.Str_Common_App_Name);
                    }
                }

                // 登録した用紙の選択状態を解除する
                foreach (var i in selectedMediaList)
                {
                    // Unchecking runs whatever the outcome, after the success message or any error
                    // message; only the two early returns skip it.
                    i.IsMediaChecked = false;
                }
                this.IsCheckAll = false;

                // 検索結果のリストを更新する
                await SearchCurrentPage();
            }
            finally
            {
                IsWorking = false;
            }
        }

        public RelayCommand<SearchRecord> ShowEmxInformationCommand
        {
            get
            {
                return this.showEmxInformationCommand ?? (this.showEmxInformationCommand = new RelayCommand<SearchRecord>(this.ShowEmxInformation));
            }
        }

        /// <summary>
        /// EMX情報ダウンロード
        /// </summary>
        /// <param name="record"></param>
        private void ShowEmxInformation(SearchRecord record)
        {
            _logger.Info("ShowEmxInformation");
            // Shows the Information text of the record passed as the command parameter in the
            // information dialog.
            this._informationMessageService.ShowDialog(record.Information, Properties.Resources.Str_InformationDialog_Title, false); 
        }
        #endregion

        #region "Public methods"

        public async Task<bool> InitializeAsync()
        {
            _logger.Info("InitializeAsync");
            // With no printer selected, the list passed holds a single null entry.
            var err = await (_mediaSearchUseCase.InitializeAsync(new List<string>() { SelectedPrinter?.QueryParam }));
            // Only NetworkError counts as failure; any other value is taken as success, and the
            // fetched keys are read.
            if (err == MediaSearchErrors.NetworkError)
            {
                // 失敗＝初期化が行われていない状態でAPIが呼び出された

                // コンボボックスの要素を空にする
                this.MediaVendorList = new ObservableCollection<KeyValuePair<int?, string>>()
                {
                    new KeyValuePair<int?, string>(null, Properties.Resources.Str_MainWindow_ComboBox_All)
                };
                // On failure, the vendor and group lists shrink to just the "All" entry, which is
                // then selected; the media type list and its selection are left as they were.
                this.SelectedVendor = this.MediaVendorList.FirstOrDefault();

                this.MediaGroupList = new ObservableCollection<KeyValuePair<int?, string>>()
                {
                    new KeyValuePair<int?, string>(null, Properties.Resources.Str_MainWindow_ComboBox_All)
                };
                this.SelectedMediaGroup = this.MediaGroupList.FirstOrDefault();

                return false;
            }
            else
            {
                // 成功＝固有プリンタに紐づくキーがフェッチされた

                this.SelectedRegion = RegionTypes.Local;
                // Each list is rebuilt from the keys as (ID, Name) pairs, with the "All" entry
                // inserted at index 0.
                var keys = _mediaSearchUseCase.Keys;

                // 供給元を、キーから抽出
                this.MediaVendorList = new ObservableCollection<KeyValuePair<int?, string>>(keys.MediaVendors.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
                this.MediaVendorList.Insert(0, new KeyValuePair<int?, string>(null, Properties.Resources.Str_MainWindow_ComboBox_All));
                // The vendor selection prefers the entry with ID 9, while type and group fall back
                // to the "All" entry at index 0.
                this.SelectedVendor = this.MediaVendorList.FirstOrDefault(o => o.Key == MivolixVendorID);

                this.MediaTypeList = new ObservableCollection<KeyValuePair<int?, string>>(keys.MediaTypes.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
                this.MediaTypeList.Insert(0, new KeyValuePair<int?, string>(null, Properties.Resources.Str_MainWindow_ComboBox_All));
                this.SelectedMediaType = this.MediaTypeList.FirstOrDefault();

                // The group list is completed before it is assigned, so the property change
                // publishes the finished list.
                var mediaGroupList = new ObservableCollection<KeyValuePair<int?, string>>(keys.MediaGroup.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
                mediaGroupList.Insert(0, new KeyValuePair<int?, string>(null, Properties.Resources.Str_MainWindow_ComboBox_All));
                this.MediaGroupList = mediaGroupList;
                this.SelectedMediaGroup = mediaGroupList.FirstOrDefault();

                return true;
            }
        }

        /// <summary>
        /// async void override: after the base handling, activation without a printer change clears
        /// the results and reloads them. Activation that comes with a printer change is left to
        /// OnSelectedPrinterChanged so the reload does not run twice, and deactivation does nothing
        /// here.
        /// </summary>
        public async override void OnActivate(bool isActive, bool isPrinterChanged)
        {
            base.OnActivate(isActive, isPrinterChanged);

            if (isActive == true && isPrinterChanged == false)
            {
                // 選択プリンタ変更に伴うアクティベートでは
                // すでにOnSelectedPrinterChanged経由で呼ばれる
                await OnPrinterSelected();
            }
        }
        #endregion
    }
}
