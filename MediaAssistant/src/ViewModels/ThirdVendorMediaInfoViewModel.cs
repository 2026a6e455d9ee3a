/*
 * Backs a tab that lists third-vendor media records for the selected printer, with vendor, media
 * type and group filters, paging and sortable columns. Printer changes and tab activation go
 * through OnPrinterSelected, which rebuilds the filter lists with InitializeAsync and then runs
 * SearchCore. Page changes run SearchCurrentPage through the CurrentPage setter. Every fetch goes
 * through the shared MediaInfoSearchUseCase, and its Keys, Results and TotalPages are read right
 * after each of its calls completes. The sort chosen by header clicks is kept in plain properties
 * and reapplied whenever SearchResults is replaced, and the nested DataGrid subclass mirrors the
 * view's last sort back onto its column headers.
 */
using MediaAssistant.Printers.Common;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaInfoSearch;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Services.InformationMessageService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MediaAssistant.ViewModels
{
    /// <summary>
    /// Only printers whose series matches one of four fixed strings get lookup data. For any other
    /// printer the vendor and group lists fall back to a single "All" entry, and printer selection
    /// starts no search.
    /// </summary>
    class ThirdVendorMediaInfoViewModel : TabViewModelBase
    {
        // Constants
        private static readonly int RecordsPerPage = 20;                                            //1ページあたりの検索件数

        /// <summary>
        /// Opened directly by OpenMediaSettingGuide, with no confirmation prompt and no scheme
        /// check.
        /// </summary>
        private static readonly string MediaSettingGuideUrl = "https://downloads.example/products/pro/download/mediainstaller/";

        /// <summary>
        /// サードベンダーメディア情報取得処理のインスタンス
        /// </summary>
        private MediaInfoSearchUseCase _mediaInfoSearchUseCase;

        /// <summary>
        /// インフォメーションメッセージ表示サービスのインスタンス
        /// </summary>
        private InformationMessageService _informationMessageService;

        /// <summary>
        /// 確認メッセージ表示のサービスのインスタンス
        /// </summary>
        private IShowMessageService _showConfirmService;

        public ThirdVendorMediaInfoViewModel(MediaInfoSearchUseCase mediaInfoSearchUseCase, InformationMessageService informationMessageService, IShowMessageService showMessageService, IShowMessageService showConfirmService)
        {
            _mediaInfoSearchUseCase = mediaInfoSearchUseCase;
            _informationMessageService = informationMessageService;
            _showMessageService = showMessageService;
            _showConfirmService = showConfirmService;
        }

        /// <summary>
        /// When the printer is offline, the error is shown only if this tab is active, and nothing
        /// is reloaded. An online printer goes through the same reload as a printer change.
        /// </summary>
        public override void SetInitialPrinter(IEmxPrinter selectPrinter, bool isPrinterOnline)
        {
            _logger.Info("SetInitialPrinter");

            base.SetInitialPrinter(selectPrinter, isPrinterOnline);
            if (!isPrinterOnline)
            {
                if (IsActive)
                {
                    _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);
                }
                return;
            }
            OnSelectedPrinterChanged();
        }

        //メディア製造元項目
        private ObservableCollection<KeyValuePair<int?, string>> mediaVendorList;
        public ObservableCollection<KeyValuePair<int?, string>> MediaVendorList { get => mediaVendorList; set => SetProperty(ref mediaVendorList, value); }

        // 選択中のメディア製造元"SelectedVendor"
        private KeyValuePair<int?, string> selectedVendor;
        public KeyValuePair<int?, string> SelectedVendor { get => selectedVendor; set => SetProperty(ref selectedVendor, value); }

        // メディアカテゴリ項目
        private ObservableCollection<KeyValuePair<int?, string>> mediaTypeList;
        public ObservableCollection<KeyValuePair<int?, string>> MediaTypeList { get => mediaTypeList; set => SetProperty(ref mediaTypeList, value); }

        // 選択中のメディアカテゴリ”SelectedMediaType”
        private KeyValuePair<int?, string> selectedMediaType;
        public KeyValuePair<int?, string> SelectedMediaType { get => selectedMediaType; set => SetProperty(ref selectedMediaType, value); }

        // メディアグループ項目
        private ObservableCollection<KeyValuePair<int?, string>> mediaGroupList;
        public ObservableCollection<KeyValuePair<int?, string>> MediaGroupList { get => mediaGroupList; set => SetProperty(ref mediaGroupList, value); }

        // 選択中のメディアグループ”SelectedMediaGroup”
        private KeyValuePair<int?, string> selectedMediaGroup;
        public KeyValuePair<int?, string> SelectedMediaGroup { get => selectedMediaGroup; set => SetProperty(ref selectedMediaGroup, value); }

        private RegionTypes selectedRegion = RegionTypes.Global;
        public RegionTypes SelectedRegion { get => selectedRegion; set => SetProperty(ref selectedRegion, value); }

        private ICollectionView mediaRecordsView;
        public ICollectionView MediaRecordsView { get => mediaRecordsView; set => SetProperty(ref mediaRecordsView, value); }

        /// <summary>
        /// Serves only as a template: the SearchResults setter copies this struct and overwrites
        /// the copy's property name and direction, so the stored value itself is not changed there.
        /// </summary>
        private SortDescription temporarySortState;
        public SortDescription TemporarySortState { get => temporarySortState; set => temporarySortState = value; }

        private string sortHeaderName;
        /// <summary>
        /// Header name and direction are plain fields that raise no change notification. They take
        /// effect only when SearchResults is next assigned.
        /// </summary>
        public string SortHeaderName { get => sortHeaderName; set => sortHeaderName = value; }

        private bool isAsceding;
        public bool IsAsceding { get => isAsceding; set => isAsceding = value; }

        private ObservableCollection<SearchRecord> searchResults;                                      //検索実行結果(メディア情報レコードのリスト)

        public ObservableCollection<SearchRecord> SearchResults
        {
            get => searchResults;
            set
            {
                SetProperty(ref searchResults, value);

                // Each new collection gets a fresh default view with no sort, so the remembered
                // sort has to be added again here. Until a header has been clicked, SortHeaderName
                // is null and the records keep the order the use case returned.
                MediaRecordsView = CollectionViewSource.GetDefaultView(searchResults);

                SortDescription sd = TemporarySortState;
                sd.PropertyName = SortHeaderName;
                if (IsAsceding) { sd.Direction = ListSortDirection.Ascending; }
                else { sd.Direction = ListSortDirection.Descending; }
                if (sd.PropertyName != null) { MediaRecordsView.SortDescriptions.Add(sd); }
            }
        }

        private ICommand columnHeaderClickCommand;
        public ICommand ColumnHeaderClickCommand => columnHeaderClickCommand ?? (columnHeaderClickCommand = new RelayCommand<string>(ExecuteColumnHeaderClickCommand));

        /// <summary>
        /// Records the choice only. Example: clicking header A once gives ascending, clicking A
        /// again gives descending, and clicking header B then resets the direction to ascending.
        /// </summary>
        private void ExecuteColumnHeaderClickCommand(string headername) //ヘッダーのクリックでソート並び順を昇順-降順でトグルさせる処理
        {
            if (SortHeaderName == headername)
            {
                if (IsAsceding == false) { IsAsceding = true; }
                else { IsAsceding = false; }
            }
            else
            {
                IsAsceding = true;
            }
            SortHeaderName = headername;
        }

        private int numberOfPages;
        public int NumberOfPages { get => numberOfPages; set => SetProperty(ref numberOfPages, value); } //ページネーションで表示されているページ数

        private SearchRecord selectedRecord;
        public SearchRecord SelectedRecord { get => selectedRecord; set => SetProperty(ref selectedRecord, value); }

        private int currentPage;
        public int CurrentPage
        {
            get => currentPage;
            set
            {
                // SetProperty returns true only when the value differs, so selecting the page
                // already shown fetches nothing. Code that must change the page without fetching
                // writes currentPage directly and raises the notification itself.
                if (SetProperty(ref currentPage, value))
                {
                    OnCurrentPageChanged();
                }
            }
        }

        /// <summary>
        /// An async void handler started from the setter. IsWorking marks the fetch, and only
        /// network and printer-connection errors are reported to the user.
        /// </summary>
        private async void OnCurrentPageChanged()
        {
            _logger.Info("OnCurrentPageChanged");

            IsWorking = true;

            switch (await SearchCurrentPage())
            {
                case MediaInfoSearchErrors.NetworkError:

                    _showMessageService.Show(Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);

                    break;

                case MediaInfoSearchErrors.PrinterConnectionError:

                    _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);

                    break;
            }

            IsWorking = false;
        }

        //メイン画面でプリンターが変更されたときプリンターコンテキスト情報に適合したサードベンダーメディア情報リストを表示する
        protected async Task OnPrinterSelected() //プリンターを変更したとき
        {
            // IsActive is read before any await, so whether messages appear depends on whether the
            // tab was active when the reload began.
            bool showMessage = IsActive;            
            // Old results are emptied before the lists are rebuilt, so an unsupported printer is
            // left showing no records.
            SearchResults?.Clear();            
            await InitializeAsync();            
            // Unsupported printers skip the search, since InitializeAsync did not query the use
            // case for them.
            if (IsSupportedThirdVendorMediaInfoView())
            { await SearchCore(showMessage); }
        }

        protected override async void OnSelectedPrinterChanged() //SelectedPrinter が変更されたときに呼び出される
        {
            _logger.Info("OnSelectedPrinterChanged");

            base.OnSelectedPrinterChanged();
            await OnPrinterSelected();
        }

        private bool IsSupportedThirdVendorMediaInfoView()
        {
            // An exact, case-sensitive comparison against four series strings. A null printer or a
            // null Series yields false.
            if (SelectedPrinter?.Series == "SC-P900 Series" || SelectedPrinter?.Series == "SC-PX1VL" || SelectedPrinter?.Series == "SC-P700 Series" || SelectedPrinter?.Series == "SC-PX1V") { return true; }
            else { return false; }
        }

        /// <summary>
        /// Reflects the use case, not this view model. InitializeAsync returns true for unsupported
        /// printers without calling the use case's initialization.
        /// </summary>
        public bool IsInitialized => _mediaInfoSearchUseCase.IsInitialized;

        //検索ボタンクリックでサードベンダー純正メディア情報を入手して表示・ページネーションの数を決定
        private RelayCommand searchCommand;
        public RelayCommand SearchCommand => searchCommand ?? (searchCommand = new RelayCommand(Search));

        /// <summary>
        /// Declared async void because RelayCommand takes a plain Action. A search started by the
        /// user always asks for messages.
        /// </summary>
        private async void Search()
        {
            _logger.Info("Search");            
            await SearchCore(true);
        }

        private async Task SearchCore(bool showMessage = true)
        {
            _logger.Info("SearchCore");

            try
            {
                // Set inside the try block so that the finally clears it on every path, including
                // the early return after a failed initialization.
                IsWorking = true;

                if (!IsInitialized)                                             //インスタンス初期化されてない
                {
                    // InitializeAsync returns false only for a network error, which is why the
                    // network message is the one shown here.
                    if (!await InitializeAsync())                               //Contexプロパティの非同期メソッドの戻り値がfalseだったら
                    {                    
                        if (showMessage) //メッセージを表示する
                        {
                            _showMessageService.Show(Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);
                        }               
                        return;                                                    
                    }
                }
                
                // A new search always starts at page 1. The field is written directly because the
                // CurrentPage setter would start a second fetch through OnCurrentPageChanged.
                currentPage = 1;
                OnPropertyChanged(nameof(CurrentPage));

                MediaInfoSearchErrors e = await SearchCurrentPage();            //サードベンダーメディア情報リストのページを表示・読み込み

                if (showMessage)                                                //メッセージを表示する
                {
                    switch (e) //MediaInfoSearchErrorのenum型で分岐させる
                    {
                        case MediaInfoSearchErrors.NetworkError:

                            _showMessageService.Show(Resources.Str_Message_Common_ErrorNetConnection, Resources.Str_Common_App_Name);

                            break;

                        case MediaInfoSearchErrors.PrinterConnectionError:

                            _showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);

                            break;
                    }
                }
            }
            finally
            {
                IsWorking = false;
            }
        }

        private async Task<MediaInfoSearchErrors> SearchCurrentPage()
        {
            // SelectedPrinter must be non-null here, since QueryParam is read without a null
            // check. The region passed is always Global. Each selection's Key is passed as its
            // filter, and it is null for the "All" entries. Offset example: page 3 with 20 per
            // page skips (3 - 1) * 20 = 40 records and asks for the next 20.
            MediaInfoSearchErrors result =
                await _mediaInfoSearchUseCase.Search(SelectedPrinter, RegionTypes.Global, SelectedVendor.Key, SelectedMediaType.Key, SelectedMediaGroup.Key, SelectedPrinter.QueryParam, RecordsPerPage, (CurrentPage - 1) * RecordsPerPage);
            
            // TotalPages is raised to at least 1 and then divided by the page size, rounding up.
            // For example, 45 gives ceil(45 / 20) = 3 pages, and 0 gives ceil(1 / 20) = 1, so
            // NumberOfPages is never below 1.
            int totalPage = Math.Max(_mediaInfoSearchUseCase.TotalPages, 1); //ページネーションの最大数

            IEnumerable<SearchRecord> records = _mediaInfoSearchUseCase.Results;
            // Assigning through the setter builds a new view and reapplies the remembered sort.
            SearchResults = new ObservableCollection<SearchRecord>(records);
            
            NumberOfPages = (int)Math.Ceiling((float)totalPage / RecordsPerPage);

            // When the page count shrinks below the current page, the page number is clamped to
            // the last page. The field is written directly so that no further fetch is triggered.
            if (CurrentPage > NumberOfPages)
            {
                currentPage = NumberOfPages;
                OnPropertyChanged(nameof(CurrentPage));
            }

            return result;
        }

        //メディア情報画面その②-1で「ウェブサイトへ移動する」ボタンのクリックで呼び出し
        private RelayCommand openMediaVendorWebSiteCommand;
        /// <summary>
        /// CanExecute requires a selected record, because OpenMediaVendorWebSite reads
        /// SelectedRecord.Url.
        /// </summary>
        public RelayCommand OpenMediaVendorWebSiteCommand => openMediaVendorWebSiteCommand ??
            (openMediaVendorWebSiteCommand = new RelayCommand(OpenMediaVendorWebSite, () => SelectedRecord != null));

        private void OpenMediaVendorWebSite()
        {
            _logger.Info("OpenMediaVendorWebSite");

            bool? result = _showConfirmService.Show(Resources.Str_Message_RecommendMediaDownload_ConfirmOpenMediaVendorWebSite, Resources.Str_Common_App_Name);
            if (result != true) { return; } //メッセージボックスで「はい」以外が選択された場合は処理終了
            string url = SelectedRecord.Url;
            // Only absolute http or https addresses are started. Anything else returns silently,
            // with no message.
            if (!IsWebUrl(url)) { return; }
            Process.Start(url);
        }

        private static bool IsWebUrl(string url)
        {
            // Relative text such as a bare host name fails TryCreate with UriKind.Absolute.
            // Schemes such as file or mailto parse but fail the scheme test.
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        //メディア情報画面その②-1で「メディアインストーラー対応台数」ボタンのクリックで呼び出し
        private RelayCommand<SearchRecord> showEmxInformationCommand;
        public RelayCommand<SearchRecord> ShowEmxInformationCommand => showEmxInformationCommand ?? (showEmxInformationCommand = new RelayCommand<SearchRecord>(ShowEmxInformation));


        /// <summary>
        /// Uses the record passed as the command parameter, not SelectedRecord, so the button acts
        /// on its own row. The record must be non-null, since Information is read from it.
        /// </summary>
        private void ShowEmxInformation(SearchRecord record) //ダイアログ表示
        {
            _logger.Info("ShowEmxInformation");
            _informationMessageService.ShowDialog(record.Information, Resources.Str_InformationDialog_Title, false, null);
        }

        //メディア情報画面その②-1で「メディア設定ガイドへ移動する」ボタンのクリックで呼び出し
        private RelayCommand openMediaSettingGuideCommand;
        public RelayCommand OpenMediaSettingGuideCommand => openMediaSettingGuideCommand ?? (openMediaSettingGuideCommand = new RelayCommand(OpenMediaSettingGuide));

        private void OpenMediaSettingGuide()
        {
            _logger.Info("OpenMediaSettingGuide");
            Process.Start(MediaSettingGuideUrl);
        }

        // サードベンダーメディア情報取得処理のクラスを初期化する
        public async Task<bool> InitializeAsync()
        {
            _logger.Info("InitializeAsync");

            // The vendor and group lists are first reset to a single null-keyed "All" entry. That
            // entry is all that remains for an unsupported printer or after a network error.
            MediaVendorList = new ObservableCollection<KeyValuePair<int?, string>>
            {
                new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All)
            };

            SelectedVendor = MediaVendorList.FirstOrDefault();

            MediaGroupList = new ObservableCollection<KeyValuePair<int?, string>>
            {
                new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All)
            };

            SelectedMediaGroup = mediaGroupList.FirstOrDefault();

            if (IsSupportedThirdVendorMediaInfoView())
            {
                // プリンターコンテキスト情報をデータベース照会用のキー情報に変換
                MediaInfoSearchErrors res = await _mediaInfoSearchUseCase.InitializeAsync(new List<string> { SelectedPrinter?.QueryParam });
                // Only NetworkError makes initialization fail. Any other result goes on to read
                // Keys.
                if (res == MediaInfoSearchErrors.NetworkError) { return false; } //ネットワーク接続エラーメッセージの表示用

                // SelectedRegion is set here, but SearchCurrentPage passes Global itself rather
                // than reading this property.
                SelectedRegion = RegionTypes.Global; //[IsInitialized] 領域,地区

                QueryKeys keys = _mediaInfoSearchUseCase.Keys; //キー情報

                //メディア製造元リスト
                ObservableCollection<KeyValuePair<int?, string>> source = new ObservableCollection<KeyValuePair<int?, string>>(keys.MediaVendors.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
                // The "All" entry with a null key is put in front of the list, so the default
                // selection passes no vendor filter to Search.
                source.Insert(0, new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All));
                MediaVendorList = source;
                SelectedVendor = MediaVendorList.FirstOrDefault();

                //メディア種類リスト
                MediaTypeList = new ObservableCollection<KeyValuePair<int?, string>>(keys.MediaTypes.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
                // Media types follow the same pattern as vendors and groups. The null-keyed entry
                // at index 0 is selected, so a fresh initialization clears every filter.
                MediaTypeList.Insert(0, new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All));
                SelectedMediaType = MediaTypeList.FirstOrDefault();

                //メディアグループリスト
                ObservableCollection<KeyValuePair<int?, string>> source0 = new ObservableCollection<KeyValuePair<int?, string>>(keys.MediaGroup.Select(o => new KeyValuePair<int?, string>(o.ID, o.Name)));
                source0.Insert(0, new KeyValuePair<int?, string>(null, Resources.Str_MainWindow_ComboBox_All));
                MediaGroupList = source0;
                SelectedMediaGroup = mediaGroupList.FirstOrDefault();
            }
            return true;
        }

        //画面がアクティブ時　または　プリンタ変更後最初のアクティブ時に呼び出される
        public override async void OnActivate(bool isActive, bool isPrinterChanged)
        {
            base.OnActivate(isActive, isPrinterChanged);

            // Reloads only on plain activation. When isPrinterChanged is true, nothing is reloaded
            // here.
            if (isActive && !isPrinterChanged)
            {
                await OnPrinterSelected();
            }
        }

        // ページネーション書式
        public class ThirdVendorMediaInfo : DataGrid
        {
            /// <summary>
            /// The old source is unhooked before the new one is hooked, so only the current items
            /// source raises View_CollectionChanged on this grid.
            /// </summary>
            protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
            {
                base.OnItemsSourceChanged(oldValue, newValue);
                if (oldValue is System.Collections.Specialized.INotifyCollectionChanged oldCollection)
                    oldCollection.CollectionChanged -= View_CollectionChanged;
                if (newValue is System.Collections.Specialized.INotifyCollectionChanged newCollection)
                    newCollection.CollectionChanged += View_CollectionChanged;
            }

            private void View_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {

                // Acts only when the sender is a collection view, such as MediaRecordsView. A
                // plain list sender is ignored.
                ICollectionView collection = sender as ICollectionView;
                if (collection != null)
                {
                    // The last sort description decides which column shows a sort direction.
                    // Columns are matched by comparing their SortMemberPath with the description's
                    // property name.
                    SortDescription sd = collection.SortDescriptions.LastOrDefault();
                    DataGridColumn column = Columns.FirstOrDefault((DataGridColumn x) => x.SortMemberPath == sd.PropertyName);
                    if (column != null)
                    {
                        column.SortDirection = new ListSortDirection?(sd.Direction);
                    }
                }
            }
        }
    }
}
