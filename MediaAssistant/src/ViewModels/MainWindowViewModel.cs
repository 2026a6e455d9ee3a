/*
 * Drives the main window. InitializeAsync finds the connected printers and picks the starting tab
 * from command-line keys and the region and UI language. On a silent reset it clears every
 * printer's media, then installs the default media set from a folder that depends on silent mode,
 * and gives each of the four tab view models a printer list and an initial printer. Progress from
 * the default-media step flows through DefaultMediaSettingsCallback into the shared Progress
 * object. Tab switches go through the SelectedTab setter, which keeps the chosen printer across
 * tabs.
 */
using MediaAssistant.Common;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.PrinterEnumration;
using MediaAssistant.Services.ShowInformationService;
using MediaAssistant.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MediaAssistant.ViewModels
{
    internal class MainWindowViewModel : BindableBase
    {
        private static readonly ILogger logger = LoggerService.GetLogger();

        /// <summary>
        /// Services and use case are set once in the constructor; the use case serves both printer
        /// enumeration and default media setup.
        /// </summary>
        IShowMessageService _showMessageService;
        IShowInformationService _showInformationService;
        PrinterEnumrationUseCase _printerEnumUseCase;

        #region プロパティ

        /// <summary>
        /// 各タブの表示
        /// </summary>
        #region プロパティ
        public TabViewModelBase DownloadViewModel { get; private set; }
        public TabViewModelBase ManagementViewModel { get; private set; }
        public TabViewModelBase ThirdVendorMediaInfoViewModel { get; private set; }
        public TabViewModelBase ExportViewModel { get; private set; }

        private TabViewModelBase selectedTab;
        /// <summary>
        /// Assigning this property is the only path that drives tab activation; writing the backing
        /// field directly would skip IsActive updates and printer hand-over.
        /// </summary>
        public TabViewModelBase SelectedTab
        {
            get { return this.selectedTab; }
            set
            {
                // The old value must be captured before SetProperty overwrites the field,
                // otherwise the change handler could not deactivate the previous tab.
                var oldValue = this.selectedTab;
                // The handler runs only when SetProperty reports a change, so re-selecting the
                // same tab does nothing.
                if (this.SetProperty(ref this.selectedTab, value))
                {
                    this.OnSelectedTabChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Flips IsActive on both tabs, then carries the printer over. Example: leaving a tab set
        /// to printer A for one set to printer B copies A into the new tab and calls
        /// OnActivate(false, true) on the old tab and OnActivate(true, true) on the new one.
        /// </summary>
        private void OnSelectedTabChanged(TabViewModelBase oldValue, TabViewModelBase newValue)
        {
            if (oldValue != null)
            {
                oldValue.IsActive = false;
            }
            if (newValue != null)
            {
                newValue.IsActive = true;
            }

            var isPrinterChanged = false;
            // On the first selection oldValue is null, so only IsActive is set and OnActivate is
            // not called on either tab.
            if(oldValue != null && newValue != null)
            {
                // If the old tab has no printer, or both already share the same one, the new tab
                // keeps its own printer and both OnActivate calls get false for the change flag.
                if(oldValue.SelectedPrinter != null
                    && oldValue.SelectedPrinter != newValue.SelectedPrinter)
                {
                    //続行プリンタを引き継ぎ
                    newValue.SelectedPrinter = oldValue.SelectedPrinter;
                    isPrinterChanged = true;
                }

                oldValue.OnActivate(false, isPrinterChanged);
                newValue.OnActivate(true, isPrinterChanged);
            }
        }

        private bool isWorking;
        public bool IsWorking
        {
            get { return this.isWorking; }
            set { this.SetProperty(ref this.isWorking, value); }
        }
        /// <summary>
        /// One shared instance, bound by the view and updated by DefaultMediaSettingsCallback and
        /// cleared at the end of InitializeAsync.
        /// </summary>
        public ProgressInfo Progress { get; } = new ProgressInfo();

        public bool ShowAdditionalMessage { get; set; } = true;
        #endregion

        #endregion

        #region コンストラクタ
        public MainWindowViewModel(
            MediaManagementViewModel managementViewModel,
            MediaDownloadViewModel downloadViewModel,
            ThirdVendorMediaInfoViewModel thirdVendorMediaInfoViewModel,
            PrinterEnumrationUseCase printerEnumUseCase,
            IShowMessageService showMessageService,
            IShowInformationService showInformationService,
            MediaExportViewModel mediaExportViewModel)
        {
            this.ManagementViewModel = managementViewModel;
            this.DownloadViewModel = downloadViewModel;
            this.ThirdVendorMediaInfoViewModel = thirdVendorMediaInfoViewModel;
            this._printerEnumUseCase = printerEnumUseCase;
            this._showMessageService = showMessageService;
            this._showInformationService = showInformationService;

            // 出力メディア量をプリンターから取得するかの表示制御
            this.ShowAdditionalMessage = (Settings.Region.Equals("JP") && Settings.UILangName.Equals("ja"));
            this.ExportViewModel = mediaExportViewModel;
        }
        #endregion

        #region 非同期初期化処理

        /// <summary>
        /// Raises the change notice for SelectedTab without going through the setter, so the view
        /// re-reads a tab chosen before rendering and no activation logic runs again.
        /// </summary>
        public void OnContentRendered(object sender, EventArgs e)
        {
            this.OnPropertyChanged("SelectedTab");
        }

        //定数定義
        //コマンドライン引数のキー
        private static readonly string _argkeyPrinter= "-p";
        /// <summary>
        /// Keys are matched exactly against the parsed argument dictionary; only their presence
        /// matters for tab choice, while the -p key also carries a queue name.
        /// </summary>
        private static readonly string _argkeyDownload = "-download";
        private static readonly string _argkeyEdit = "-edit";

        //"Media フォルダーはユーザーが編集できず、かつシステム設定の為にアクセスが必要"
        //管理者権限でインストールされるフォルダ
        private static readonly string _defaultEmxDirectory="MIVOLIX\\Mivolix Media Installer\\preset\\emx";
        /// <summary>
        /// Relative folder name, resolved next to the running executable in silent mode.
        /// </summary>
        private static readonly string _silentEmxDirectory="emx";

        /// <summary>
        /// Download wins over edit when both keys are given; edit and no key both lead to the
        /// management tab. The region check below can then override that choice.
        /// </summary>
        public void SelectInitialTab(IReadOnlyDictionary<string, string> argsDictionary, IEnumerable<EnumPrinterItem> connectionPrinters)
        {
            if (argsDictionary.ContainsKey(_argkeyDownload))
            {
                this.SelectedTab = this.DownloadViewModel;
            }
            else if (argsDictionary.ContainsKey(_argkeyEdit))
            {
                this.SelectedTab= this.ManagementViewModel;
            } else 
            {
                // 初期表示タブはマネジメントタブ
                this.SelectedTab = this.ManagementViewModel;
            }

            // Driverの動作再現を行う為、UILangとRegionがjpの場合は、印刷タブを開く。
            if( Settings.Region.Equals("JP") && Settings.UILangName.Equals("ja"))
            {
                // Needs all three: JP region with ja UI, a -p key, and a connected printer whose
                // queue name equals its value exactly; a printer in one of the listed series then
                // opens the third-vendor tab.
                if (argsDictionary.ContainsKey(_argkeyPrinter))
                {
                    //第３ソリューションプリンターの指定がある場合は
                    //印刷タブを選択する
                    EnumPrinterItem printerItem = connectionPrinters.FirstOrDefault(p => p.Printer.QueueName.Equals(argsDictionary[_argkeyPrinter]));
                    if (printerItem != null)
                    {
                        switch (printerItem.Printer.EmxSeries)
                        {
                            case "SC-P900 Series":
                            case "SC-PX1VL":
                            case "SC-P700 Series":
                            case "SC-PX1V":
                                this.SelectedTab = this.ThirdVendorMediaInfoViewModel;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 　デフォルトメディアの設定が進行中の進捗度
        /// </summary>
        public void DefaultMediaSettingsCallback(string printer,int completed,int total)
        {
            // Completion is detected by equality, so a call with completed and total both zero
            // also ends the progress display.
            if(completed == total)
            {
                this.Progress.Completed();
            }
            else
            {                
                // Example: printer "X" at 3 of 10 sets Total 10 and Value 3 and shows "X" above
                // the explanation text on a second line.
                this.Progress.Total = total;                
                this.Progress.Value = completed;         
                this.Progress.Message = $"{printer}\n{Properties.Resources.Str_ProgressView_Explanation}";
            }
        }

        /// <summary>
        /// 　初期化処理
        /// </summary>
        public async Task<MainWindowViewModelErrors> InitializeAsync(IReadOnlyDictionary<string, string> argsDictionary, bool isSilent, bool isReset, SilentInstallLog silentInstallLog)
        {
            // Returns PrinterNotFound or NotSupportedPrinter; a failed default media setup is only
            // logged and still yields NoError.
            var ret = MainWindowViewModelErrors.NoError;

            this.IsWorking = true;
         
            // When -p is absent FirstOrDefault yields a default pair whose Value is null, which
            // the IsNullOrEmpty check below treats as no printer requested.
            var argPrinter = argsDictionary.FirstOrDefault(arg => arg.Key.Equals(_argkeyPrinter)).Value;
            var printers = await this._printerEnumUseCase.EnumPrinterAsync();
            
            // Stops before any tab selection, media clearing or setup when no printer is
            // connected.
            if (printers.Count() == 0)
            {                
                return MainWindowViewModelErrors.PrinterNotFound;
            }
            this.SelectInitialTab(argsDictionary, printers);

            PrinterEnumerationErrors resultSetDefMedia;
            // Clearing happens only when both silent and reset are requested, and runs printer by
            // printer before the default media is installed.
            if (isSilent && isReset)
            {
                foreach(var item in printers)
                {
                    await item.Printer.ClearAllEmxMediaAsync();
                }
            }

            string emxDirectoryPath="";

            // デフォルトメディアの設定
            if (!isSilent)
            {
                // Interactive runs read presets from the common application data folder, under the
                // fixed relative path above.
                emxDirectoryPath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    MainWindowViewModel._defaultEmxDirectory);

            }
            else
            {
                var exePath = System.IO.Path.Combine(
                   System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                   MainWindowViewModel._silentEmxDirectory);

                emxDirectoryPath = exePath;
              
            }
            
            // The callback keeps Progress updated while presets are installed; the silent log is
            // passed as given.
            resultSetDefMedia = await this._printerEnumUseCase.SetupDefaultMediaAsync(emxDirectoryPath, DefaultMediaSettingsCallback,silentInstallLog);
            if (resultSetDefMedia != PrinterEnumerationErrors.NoError)
            {
                logger.Error($"SetupDefaultMediaAsync: {resultSetDefMedia}");
            }
           

            // プリンターリストを更新
            this.Progress.Clear();
            // Each tab gets its own ObservableCollection built from the same enumeration, so
            // changes to one tab's list do not show in another.
            foreach (var tab in new[] { this.DownloadViewModel, this.ManagementViewModel, this.ThirdVendorMediaInfoViewModel, this.ExportViewModel })
            {
                tab.PrinterList = new ObservableCollection<IEmxPrinter>(printers.Select(p => p.Printer));
                EnumPrinterItem printer;
                if (!String.IsNullOrEmpty(argPrinter))
                {
                    // Queue names are compared exactly and case-sensitively; the first match is
                    // used.
                    printer = printers.FirstOrDefault(p => p.Printer.QueueName.Equals(argPrinter));
                    if (printer == null)
                    {
                        ret = MainWindowViewModelErrors.NotSupportedPrinter;
                        // The loop stops at the first tab, so that tab and the ones after it get
                        // no initial printer and IsWorking is then cleared.
                        break;
                    }
                }
                else
                {
                    // Printers are non-empty here because of the earlier count check, so this
                    // always finds a printer.
                    printer = printers.FirstOrDefault();
                }

                // 初期選択プリンターを設定
                tab.SetInitialPrinter(printer.Printer, printer.IsOnline);
                // An offline initial printer is recorded as a network error in the silent log,
                // once per tab.
                if (silentInstallLog != null && !printer.IsOnline)
                {
                    silentInstallLog.SetNeworkError();
                }
            }

            this.IsWorking = false;

            return ret;
        }

        #endregion

        #region コマンド

        #region アプリ情報表示

        private RelayCommand showInformationCommand;
        public RelayCommand ShowInformationCommand
        {
            // Built on first access and cached, so the view always binds the same command
            // instance.
            get { return this.showInformationCommand ?? (this.showInformationCommand = new RelayCommand(this.ShowInformation)); }
        }

        private void ShowInformation()
        {
            this._showInformationService.ShowVersionInfo();
        }
        #endregion

        #region マニュアル表示
        private RelayCommand showManualCommand;
        public RelayCommand ShowManualCommand
        {
            get { return this.showManualCommand ?? (this.showManualCommand = new RelayCommand(this.ShowManual)); }
        }

        private void ShowManual()
        {
            // Hands the resource string to the shell, which opens it with the default handler.
            Process.Start(Properties.Resources.Str_Common_App_ManualSite);
        }
        #endregion

        #endregion

        #region メソッド
        /// <summary>
        /// Logs every result, then shows a message for connection, module-load and capacity errors.
        /// The conversion tool failure is only logged, the listed benign results show nothing, and
        /// any other value throws.
        /// </summary>
        private void ShowMessage(PrinterEnumerationErrors result, object param = null)
        {
            logger.Info($"ShowMessage: {result}");
            switch (result)
            {
                case PrinterEnumerationErrors.RefreshPrinterListError:
                case PrinterEnumerationErrors.RefreshMediaListError:
                    this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorPrinterConnection, Properties.Resources.Str_Common_App_Name);
                    break;

                case PrinterEnumerationErrors.InitializeModuleError:
                    this._showMessageService.Show(Properties.Resources.Str_Message_Common_ErrorLoadModule, Properties.Resources.Str_Common_App_Name);
                    break;

                case PrinterEnumerationErrors.ErrorMediaCapacity: // メディア登録数が規定数を超える
                    this._showMessageService.Show(Properties.Resources.Str_Message_MediaManagement_ErrorNotSufficientMediaBank2, Properties.Resources.Str_Common_App_Name);
                    break;

                case PrinterEnumerationErrors.ErrorConvertTool:
                    logger.Error("Failed to run ConvertTool.");
                    break;

                case PrinterEnumerationErrors.NoError:
                case PrinterEnumerationErrors.NotSupportedPrinter:
                case PrinterEnumerationErrors.AlreadyExistsMediaError:
                case PrinterEnumerationErrors.NoEmxFile:
                case PrinterEnumerationErrors.NoEmbdData:
                case PrinterEnumerationErrors.RegisterOverOrCancel:
                case PrinterEnumerationErrors.NoAuthority:
                    break;

                default:
                    throw new Exception();
            }
        }

        #endregion
    }
}
