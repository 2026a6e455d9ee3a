/*
 * Drives a media search tab. It loads vendor, type and group filter lists from the search use
 * case, runs a search for the selected printer, and registers the checked results on that printer
 * through the download use case. Printer selection and tab activation both lead to
 * OnPrinterSelected, which clears results, reloads the filter lists and searches again starting
 * from page 1. Page changes trigger a new search through the CurrentPage setter. Each search
 * replaces SearchResults, whose setter rebuilds the view, reapplies the stored column sort and
 * rewires the check tracking that enables the register button.
 */
using MediaAssistant.Common;
using MediaAssistant.Core;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaDownload;
using MediaAssistant.Core.UseCases.MediaSearch;
using MediaAssistant.Properties;
using MediaAssistant.Services.InformationMessageService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using MediaAssistant.Core.Services;

namespace MediaAssistant.ViewModels
{
    /// <summary>
    /// Tab view model whose search state (filter selections, page number, sort column) persists
    /// across searches, while SearchResults is replaced wholesale by each search.
    /// </summary>
    internal class MediaDownloadViewModel : TabViewModelBase
    {
        /// <summary>
        /// Page size, used only to turn the use case's total into a page count: a total of 45 gives
        /// ceil(45 / 20.0) = 3 pages.
        /// </summary>
        private static readonly int RecordsPerPage = 20;

        /// <summary>
        /// Vendor ID preselected after a successful initialization; if no loaded vendor has this
        /// ID, FirstOrDefault yields a default pair with a null key and a null name.
        /// </summary>
        private static readonly int MivolixVendorID = 9;

        private MediaSearchUseCase _mediaSearchUseCase;

        private MediaDownloadUseCase _mediaDownloadUseCase;

        private InformationMessageService _informationMessageService;

        private IShowMessageService _showConfirmService;

        private IMediaDownloadDialogService _showMediaDialogService;
        /// <summary>
        /// Stores the injected services; two IShowMessageService instances are taken so that plain
        /// notices and the yes/no confirmation before registering can come from different
        /// implementations.
        /// </summary>
        public MediaDownloadViewModel(MediaSearchUseCase mediaSearchUseCase,
            MediaDownloadUseCase mediaDownloadUseCase,
            InformationMessageService informationMessageService,
            IShowMessageService showMessageService,
            IShowMessageService showConfirmService,
            IMediaDownloadDialogService showMediaDialogService)
        {
            _mediaSearchUseCase = mediaSearchUseCase;
            this._mediaDownloadUseCase = mediaDownloadUseCase;
            this._informationMessageService = informationMessageService;
            _showMessageService = showMessageService;
            this._showConfirmService = showConfirmService;
            this._showMediaDialogService = showMediaDialogService;
        }

        /// <summary>
        /// Runs when a printer is assigned. An offline printer only produces a connection message,
        /// and only while this tab is active, so background tabs stay silent; an online printer
        /// goes through OnSelectedPrinterChanged to reload filters and search.
        /// </summary>
        public override void SetInitialPrinter(IEmxPrinter selectPrinter, bool isPrinterOnline)
        {
            _logger.Info(nameof(SetInitialPrinter));

            base.SetInitialPrinter(selectPrinter, isPrinterOnline);

            if (isPrinterOnline == false)
            {
                if (IsActive)
                {
                    _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);
                }

                // Returning here skips the refresh, so the previous result list stays on screen
                // unchanged.
                return;
            }

            OnSelectedPrinterChanged();
        }

        private RegionTypes selectedRegion = RegionTypes.Japan;

        public RegionTypes SelectedRegion
        {
            get => selectedRegion;
            set { SetProperty(ref selectedRegion, value); }
        }

        /// <summary>
        /// Each filter list holds ID/name pairs; after InitializeAsync, index 0 is always the All
        /// entry, whose ID is null.
        /// </summary>
        private ObservableCollection<KeyValuePair<int?, string>> mediaVendorList;

        public ObservableCollection<KeyValuePair<int?, string>> MediaVendorList
        {
            get => mediaVendorList;
            set { SetProperty(ref mediaVendorList, value); }
        }

        /// <summary>
        /// The Key of each selection is what SearchCurrentPage passes to SearchAll, so choosing All
        /// passes null for that filter.
        /// </summary>
        private KeyValuePair<int?, string> selectedVendor;

        public KeyValuePair<int?, string> SelectedVendor
        {
            get => selectedVendor;
            set { SetProperty(ref selectedVendor, value); }
        }

        private ObservableCollection<KeyValuePair<int?, string>> mediaTypeList;

        public ObservableCollection<KeyValuePair<int?, string>> MediaTypeList
        {
            get => mediaTypeList;
            set { SetProperty(ref mediaTypeList, value); }
        }

        private KeyValuePair<int?, string> selectedMediaType;

        public KeyValuePair<int?, string> SelectedMediaType
        {
            get => selectedMediaType;
            set { SetProperty(ref selectedMediaType, value); }
        }

        private ObservableCollection<KeyValuePair<int?, string>> mediaGroupList;

        public ObservableCollection<KeyValuePair<int?, string>> MediaGroupList
        {
            get => mediaGroupList;
            set { SetProperty(ref mediaGroupList, value); }
        }

        private KeyValuePair<int?, string> selectedMediaGroup;

        public KeyValuePair<int?, string> SelectedMediaGroup
        {
            get => selectedMediaGroup;
            set { SetProperty(ref selectedMediaGroup, value); }
        }

        /// <summary>
        /// 推奨メディア一覧
        /// </summary>
        private ICollectionView mediaRecordsView;
        /// <summary>
        /// Replaced by the SearchResults setter with the default view of each new collection; the
        /// list control binds to this view, not to the collection.
        /// </summary>
        public ICollectionView MediaRecordsView
        {
            get => mediaRecordsView;
            set { SetProperty(ref mediaRecordsView, value); }
        }

        /// <summary>
        /// Sort state is kept in plain properties without change notification; it is read only when
        /// SearchResults is assigned, so a header click takes effect on the next result set rather
        /// than immediately.
        /// </summary>
        private SortDescription temporarySortState;
        public SortDescription TemporarySortState
        {
            get { return temporarySortState; }
            set { temporarySortState = value; }
        }

        private string sortHeaderName;
        public string SortHeaderName
        {
            get { return sortHeaderName; }
            set { sortHeaderName = value; }
        }

        private bool isAsceding;
        public bool IsAsceding
        {
            get { return isAsceding; }
            set { isAsceding = value; }
        }

        /// <summary>
        /// 検索結果
        /// </summary>
        private ObservableCollection<SearchRecord> searchResults = null;
        /// <summary>
        /// Assigning a new collection also swaps MediaRecordsView, so bindings receive the new rows
        /// together with the restored sort.
        /// </summary>
        public ObservableCollection<SearchRecord> SearchResults
        {
            get => searchResults;

            set
            {
                SetProperty(ref searchResults, value);

                var view = CollectionViewSource.GetDefaultView(searchResults);
                MediaRecordsView = view;

                // ソートをTemporarySortStateから
                // 設定する
                var desc = TemporarySortState;
                // desc is a copy of the TemporarySortState struct with column and direction
                // overridden; it is added only once a header has been clicked, because until then
                // SortHeaderName is null.
                desc.PropertyName = SortHeaderName;
                if (IsAsceding)
                {
                    desc.Direction = ListSortDirection.Ascending;
                }
                else
                {
                    desc.Direction = ListSortDirection.Descending;
                }
                if (desc.PropertyName != null)
                {
                    view.SortDescriptions.Add(desc);
                }

                // The register button is disabled for every new result set and is re-enabled only
                // by a check change handled below.
                IsEnableDownloadButton = false;
                foreach (var v in this.SearchResults)
                {
                    // Each record gets its own handler, which rescans the whole current collection
                    // on any IsMediaChecked change: checking two items and unchecking one keeps
                    // the button enabled, and unchecking the last disables it.
                    v.PropertyChanged += (object s, PropertyChangedEventArgs e) =>
                    {
                        if (e.PropertyName == nameof(SearchRecord.IsMediaChecked))
                        {
                            if (SearchResults.Where(i => i.IsMediaChecked).Count() == 0)
                            {
                                IsEnableDownloadButton = false;
                            }
                            else
                            {
                                IsEnableDownloadButton = true;
                            }
                        }
                    };
                }
            }
        }

        private ICommand columnHeaderClickCommand;
        /// <summary>
        /// Created lazily on first access and cached, so the view always binds the same instance;
        /// no can-execute predicate is given.
        /// </summary>
        public ICommand ColumnHeaderClickCommand =>
            columnHeaderClickCommand ??
            (columnHeaderClickCommand = new RelayCommand<string>(ExecuteColumnHeaderClickCommand, null));

        /// <summary>
        /// ListVeiwのヘッダーエリアがクリックされたときに呼び出す
        /// </summary>
        /// <param name="headername"></param>
        private void ExecuteColumnHeaderClickCommand(string headername)
        {
            // Clicking the same header again flips the direction, and clicking a different header
            // starts ascending: clicks on Name, Name, Size give ascending, descending, ascending.
            if (SortHeaderName == headername)
            {
                // 同じヘッダーが連続でクリックされたときはソートの方向を切り替える
                if (IsAsceding == false)
                {
                    IsAsceding = true;
                }
                else
                {
                    IsAsceding = false;
                }
            }
            else
            {
                IsAsceding = true;
            }
            // ソートのプロパティとしてヘッダー名を設定
            SortHeaderName = headername;
        }

        private int numberOfPages = 0;
        /// <summary>
        /// Set only in SearchCurrentPage and never below 1, because the use case total is clamped
        /// to at least 1 before the division.
        /// </summary>
        public int NumberOfPages
        {
            get { return numberOfPages; }
            set { SetProperty(ref numberOfPages, value); }
        }

        private SearchRecord selectedRecord;
        public SearchRecord SelectedRecord
        {
            get { return selectedRecord; }
            set { SetProperty(ref selectedRecord, value); }
        }

        private IEnumerable selectedItems;
        public IEnumerable SelectedItems
        {
            get { return selectedItems; }
            set { SetProperty(ref selectedItems, value); }
        }

        /// <summary>
        /// 「メディア登録」ボタンの有効／無効
        /// </summary>
        private bool isEnableDownloadButton;
        public bool IsEnableDownloadButton
        {
            get { return isEnableDownloadButton; }
            set { SetProperty(ref isEnableDownloadButton, value); }
        }

        /// <summary>
        /// ページコントロールの現在のページ
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// Starts at 1. A page change from the pager starts a search only when SetProperty reports
        /// a change; code that must move the page without searching writes currentPage and raises
        /// the notification itself.
        /// </summary>
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (SetProperty(ref currentPage, value))
                {
                    // ページが変更されたら、
                    // 該当ページの推奨メディア情報を取得する
                    OnCurrentPageChanged();
                }
            }
        }

        /// <summary>
        /// Starts true, but every SearchCore and RegisterMedia run sets it to false.
        /// </summary>
        private bool isCheckAll = true;
        public bool IsCheckAll
        {
            get { return isCheckAll; }
            set { SetProperty(ref isCheckAll, value); }
        }

        /// <summary>
        /// CurrentPageプロパティの値が変わったときに呼び出す
        /// ページネーションの番号を操作したり、ページ遷移ボタンを押すなどページングが変更されたときに呼びだされるメソッド
        /// </summary>
        private async void OnCurrentPageChanged()
        {
            // Started as async void from the property setter, so the setter returns before the
            // search ends; the new page is searched with the current filters, and connection
            // errors are always shown, since this method has no silent mode.
            _logger.Info(nameof(OnCurrentPageChanged));

            IsWorking = true;

            // Only the two connection errors produce a message; any other result is ignored here.
            switch (await SearchCurrentPage())
            {
                // Net接続エラー
                case MediaSearchErrors.ConnectionError:
                    {
                        _showMessageService.Show(Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);
                        break;
                    }

                // プリンタ未接続エラー
                case MediaSearchErrors.PrinterNotConnectionError:
                    {
                        _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);
                        break;
                    }

                default:
                    break;
            }
            IsWorking = false;
        }

        protected async Task OnPrinterSelected()
        {
            // IsActive is read before any await, so whether messages appear depends on the tab
            // state when the refresh began. Results are cleared, the filter lists reloaded, and
            // then SearchCore searches from page 1.
            var showMessage = IsActive;

            // 検索結果を一度クリア
            this.SearchResults?.Clear();

            // メディア情報を再取得
            await InitializeAsync(false);

            // ALL Media を検索
            await SearchCore(showMessage);
        }

        protected override async void OnSelectedPrinterChanged()
        {
            _logger.Info(nameof(OnSelectedPrinterChanged));

            base.OnSelectedPrinterChanged();

            // Runs the base handling first, then the refresh, which is awaited inside this async
            // void method.
            await OnPrinterSelected();
        }

        //--------------------------------------------------------------------------------
        #region Search Command

        public bool IsInitialized => _mediaSearchUseCase.IsInitialized;

        /// <summary>
        /// 推奨メディア検索をするコマンド
        /// </summary>
        private RelayCommand searchCommand;
        public RelayCommand SearchCommand =>
            searchCommand ?? (searchCommand = new RelayCommand(Search));

        private async void Search()
        {
            // The search button always passes showMessage as true, so unlike a printer-driven
            // refresh it reports every error.
            _logger.Info(nameof(Search));

            // 推奨メディアを検索
            await SearchCore();
        }

        /// <summary>
        /// Resets to page 1 and searches with the current filters. If the use case is not
        /// initialized, it initializes first and stops on failure. A showMessage of false
        /// suppresses every error message. The finally clears IsWorking on all paths, including the
        /// early return.
        /// </summary>
        private async Task SearchCore(bool showMessage = true)
        {
            _logger.Info(nameof(SearchCore));

            IsCheckAll = false;

            try
            {
                IsWorking = true;

                if (IsInitialized == false)
                {
                    // 初期化
                    if (await InitializeAsync(false) == false)
                    {
                        // 通信エラー
                        if (showMessage)
                        {
                            _showMessageService.Show(Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);
                        }

                        return;
                    }
                }

                // Writing the backing field bypasses the CurrentPage setter, which would otherwise
                // start a second search through OnCurrentPageChanged; the explicit notification
                // still moves the pager to 1.
                currentPage = 1;
                OnPropertyChanged(nameof(CurrentPage));

                // 検索
                var error = await SearchCurrentPage();
                if (showMessage)
                {
                    switch (error)
                    {
                        // 通信エラー.
                        case MediaSearchErrors.ConnectionError:
                            {
                                _showMessageService.Show(Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);
                                break;
                            }
                        // プリンタ未接続エラー.
                        case MediaSearchErrors.PrinterNotConnectionError:
                            {
                                _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);
                                break;
                            }
                        default:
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
        /// Calls SearchAll with the selected printer, RegionTypes.None, the keys of the three
        /// filter selections and the printer's QueryParam, then publishes Results and recomputes
        /// the page count. SelectedPrinter must be non-null here, because QueryParam is read
        /// without a null check.
        /// </summary>
        private async Task<MediaSearchErrors> SearchCurrentPage()
        {
            var Error = await _mediaSearchUseCase.SearchAll(SelectedPrinter, RegionTypes.None, SelectedVendor.Key, SelectedMediaType.Key, SelectedMediaGroup.Key, new List<string>() { SelectedPrinter.QueryParam });

            // The use case total is clamped to at least 1 before division: a total of 0 becomes 1,
            // and ceil(1 / 20.0) = 1, so an empty result still shows one page.
            var totalNumberOfRecords = Math.Max(_mediaSearchUseCase.TotalPages, 1);
            var results = _mediaSearchUseCase.Results;
            // Assigning a new collection runs the SearchResults setter, which reapplies the sort
            // and rewires check tracking.
            SearchResults = new ObservableCollection<SearchRecord>(results);

            NumberOfPages = (int)Math.Ceiling(totalNumberOfRecords / (float)RecordsPerPage);

            // 一つ前ページに戻す
            if (CurrentPage > NumberOfPages)
            {
                // If the page is now past the end, for example page 5 with only 3 pages, it is
                // pulled back to 3 through the backing field, so no further search is started.
                currentPage = NumberOfPages;
                OnPropertyChanged(nameof(CurrentPage));
            }

            // The error is returned without being shown, so each caller decides whether to report
            // it.
            return Error;
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region RegisterMedia Command

        private RelayCommand registerMediaCommand;
        /// <summary>
        /// Can execute only while IsEnableDownloadButton is true, which the check tracking keeps
        /// tied to at least one checked result.
        /// </summary>
        public RelayCommand RegisterMediaCommand =>
            registerMediaCommand ?? (registerMediaCommand = new RelayCommand(RegisterMedia, () => IsEnableDownloadButton));

        private async void RegisterMedia()
        {
            // Registers the checked records on the printer after confirmation, reports success or
            // lists the failed items, then unchecks everything and reloads the current page.
            _logger.Info(nameof(RegisterMedia));

            try
            {
                IsWorking = true;

                // This is a deferred query, evaluated again at each use, so it reflects the check
                // state at that moment; every use below happens before the unchecking loop.
                var selectedMediaList = SearchResults.Where(i => i.IsMediaChecked);
                // An empty selection or a declined confirmation returns early, and the finally
                // still clears IsWorking.
                if (selectedMediaList.Count() == 0)
                {
                    return;
                }

                var result = this._showConfirmService.Show(Resources.Str_Message_MediaDownload_ConfirmRegisterMedia, Resources.Str_Common_App_Name);
                // Any result other than true cancels the registration.
                if (result != true)
                {
                    return;
                }

                // Each checked record becomes one download entry built from its Url, FileName and
                // MediaStatus.
                IEnumerable<MediaDownloadInfo> targetMedias = selectedMediaList.Select(o =>
                        new MediaDownloadInfo
                        {
                            url = o.Url,
                            name = o.FileName,
                            status = o.MediaStatus,
                        });

                var downloadResult = await _mediaDownloadUseCase.Download(SelectedPrinter, targetMedias);

                if (downloadResult.Error == MediaDownloadErrors.None)
                {
                    _showMessageService.Show(Resources.Str_Message_MediaDownload_CompleteRegisterMedia, Resources.Str_Common_App_Name);
                }
                else
                {
                    // A non-null Value lists the URLs that failed; a null one is reported as a
                    // network connection error.
                    var failedUrlList = downloadResult.Value;
                    if (failedUrlList != null)
                    {
                        // Failed URLs are matched back to the checked records by Url, and their
                        // display names are shown one per line after the error text; a URL that
                        // matches no checked record adds no line.
                        var foundMedias = selectedMediaList.Where(o => failedUrlList.Any(p => p == o.Url));
                        var failedMedias = foundMedias.Select(o => o.MediaName);
                        var mediaDisplayNames = string.Join("\n", failedMedias);
                        var message = "";
                        switch (downloadResult.Error)
                        {
                            case Core.UseCases.MediaDownload.MediaDownloadErrors.DownloadError:
                                message = Resources.Str_Message_MediaDownload_ErrorDownloadMedia;
                                break;
                            case Core.UseCases.MediaDownload.MediaDownloadErrors.PrinterConnectionError:
                                message = Resources.Str_Message_Common_ErrorPrinterConnection;
                                break;
                            // BankFullError and any error not listed above share the bank-full
                            // message.
                            case Core.UseCases.MediaDownload.MediaDownloadErrors.BankFullError:
                            default:
                                message = Resources.Str_Message_MediaDownload_ErrorRegisterMediaBankFull2;
                                break;
                        }
                        _showMessageService.Show($"{message}\n{mediaDisplayNames}", Resources.Str_Common_App_Name);
                    }
                    else
                    {
                        _showMessageService.Show(Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);
                    }
                }

                // Unchecking each record fires its handler, which disables the register button
                // once no record is left checked.
                foreach (SearchRecord recommend in selectedMediaList)
                {
                    recommend.IsMediaChecked = false;
                }
                IsCheckAll = false;

                // Reloads the current page with the same filters; its error result is discarded,
                // so no message follows a failed reload.
                await SearchCurrentPage();
            }
            finally
            {
                IsWorking = false;
            }
        }

        #endregion

        //--------------------------------------------------------------------------------
        #region Show EMX information command

        private RelayCommand<SearchRecord> showEmxInformationCommand;
        public RelayCommand<SearchRecord> ShowEmxInformationCommand =>
            showEmxInformationCommand ?? (showEmxInformationCommand = new RelayCommand<SearchRecord>(ShowEmxInformation));

        private void ShowEmxInformation(SearchRecord record)
        {
            _logger.Info(nameof(ShowEmxInformation));

            // Shows the record's Information text in the information dialog; record must be
            // non-null, because its property is read directly.
            _informationMessageService.ShowDialog(record.Information, Resources.Str_InformationDialog_Title);
        }

        #endregion

        #region Initialize

        public async Task<bool> InitializeAsync(bool isSilentMode)
        {
            // With isSilentMode true, no request is made and the error stays Unknown, so the
            // fallback below runs and the method returns false. Only ConnectionError and Unknown
            // count as failure; any other result continues and reads Keys.
            _logger.Info(nameof(InitializeAsync));

            Core.UseCases.MediaSearch.MediaSearchErrors error = Core.UseCases.MediaSearch.MediaSearchErrors.Unknown;
            if (isSilentMode == false)
            {
                error = await _mediaSearchUseCase.InitializeAsync(new List<string>() { SelectedPrinter?.QueryParam });
            }

            // 取得に失敗した場合、メーカー、用紙展開情報をAllに設定する
            if (error == Core.UseCases.MediaSearch.MediaSearchErrors.ConnectionError
                || error == Core.UseCases.MediaSearch.MediaSearchErrors.Unknown)
            {
                // Fallback: the vendor and group lists shrink to the single All entry and it is
                // selected; the type list and its selection are not changed.
                MediaVendorList = new ObservableCollection<KeyValuePair<int?, string>>() {
                    new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All)
                };
                SelectedVendor = MediaVendorList.FirstOrDefault();

                MediaGroupList = new ObservableCollection<KeyValuePair<int?, string>>() {
                    new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All)
                };
                SelectedMediaGroup = MediaGroupList.FirstOrDefault();

                return false;
            }

            SelectedRegion = RegionTypes.Japan;

            var x = _mediaSearchUseCase.Keys;
            // Vendors become ID/name pairs, the All entry is inserted at index 0, and the vendor
            // matching MivolixVendorID is preselected instead of All.
            MediaVendorList = new ObservableCollection<KeyValuePair<int?, string>>(x.MediaVendors.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
            MediaVendorList.Insert(0, new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All));
            SelectedVendor = MediaVendorList.FirstOrDefault((o) => o.Key == MivolixVendorID);

            // The type list is rebuilt and its selection is reset to All.
            MediaTypeList = new ObservableCollection<KeyValuePair<int?, string>>(x.MediaTypes.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
            MediaTypeList.Insert(0, new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All));
            SelectedMediaType = MediaTypeList.FirstOrDefault();

            // The group list is completed, All entry included, before it is assigned; the
            // selection is then reset to All.
            var mediaList = new ObservableCollection<KeyValuePair<int?, string>>(x.MediaGroup.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
            mediaList.Insert(0, new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All));
            MediaGroupList = mediaList;
            SelectedMediaGroup = mediaList.FirstOrDefault();

            return true;
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region TabViewModelBase override

        public override async void OnActivate(bool isActive, bool isPrinterChanged)
        {
            // On activation without a printer change, the tab refreshes as it does after a printer
            // selection: filters are reloaded and page 1 is searched. Deactivation, or activation
            // together with a printer change, starts no search here.
            base.OnActivate(isActive, isPrinterChanged);

            if (isActive && !isPrinterChanged)
            {
                await OnPrinterSelected();
            }
        }
        #endregion
        //--------------------------------------------------------------------------------
    }
}
