/*
 * Main-window state for a tabbed media tool with four tab view models: download, management,
 * third-vendor media info and export. InitializeAsync must run first: it enumerates printers,
 * picks the starting tab from the launch arguments, and sets up default media while reporting
 * progress through Progress. It then gives every tab the printer list and an initial printer. When
 * the user switches tabs, SelectedTab carries the chosen printer from the old tab to the new one
 * and tells both tabs about the switch. Commands show version information and open the online
 * manual.
 */
using MediaAssistant.Printers.Common;
using MediaAssistant.Core;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.PrinterEnumration;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Services.ShowInformationService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using System.IO;

namespace MediaAssistant.ViewModels
{
	class MainWindowViewModel : BindableBase
	{
		private static readonly ILogger logger = LoggerService.GetLogger();

		#region 変数

		/// <summary>
		/// Relative path; InitializeAsync appends it to the machine-wide CommonApplicationData
		/// folder to find the default emx presets.
		/// </summary>
		private static readonly string _defaultEmxDirectory = @"MIVOLIX\Mivolix Media Installer\preset\emx";
		/// <summary>
		/// The value of this argument is a printer queue name; -download and -edit below matter
		/// only by their presence.
		/// </summary>
		private static readonly string _argkeyPrinter = "-p";
		private static readonly string _argkeyDownload = "-download";
		private static readonly string _argkeyEdit = "-edit";

		private IShowMessageService _showMessageService;
		private IShowInformationService _showInformationService;
		private PrinterEnumrationUseCase _printerEnumUseCase;

		private TabViewModelBase selectedTab;

		public TabViewModelBase DownloadViewModel { get; private set; }
		public TabViewModelBase ManagementViewModel { get; private set; }
		public TabViewModelBase ThirdVendorMediaInfoViewModel { get; private set; }
		public TabViewModelBase ExportViewModel { get; private set; }

		/// <summary>
		/// 選択したTabによって表示するViewModelに変更する
		/// </summary>
		public TabViewModelBase SelectedTab
		{
			get
			{
				return selectedTab;
			}
			set
			{
				var oldValue = selectedTab;
				// SetProperty returns true only when the value actually changes, so selecting the
				// current tab again triggers nothing.
				if (SetProperty(ref selectedTab, value))
				{
					OnSelectedTabChanged(oldValue, value);
				}
			}
		}
		/// <summary>
		/// IsActive is updated whenever a side is non-null, but OnActivate runs only when both tabs
		/// exist. Example: the old tab has printer A and the new tab has B, so the new tab is set
		/// to A and both get isAllChanged = true.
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

			var isAllChanged = false;
			// The very first assignment has a null old tab, so the initial selection never calls
			// OnActivate.
			if (oldValue == null || newValue == null)
			{
				return;
			}
			if (oldValue.SelectedPrinter != null && oldValue.SelectedPrinter != newValue.SelectedPrinter)
			{
				newValue.SelectedPrinter = oldValue.SelectedPrinter;
				isAllChanged = true;
			}
			oldValue.OnActivate(false, isAllChanged);
			newValue.OnActivate(true, isAllChanged);
		}

		private bool isWorking;
		public bool IsWorking
		{
			get
			{
				return isWorking;
			}
			set
			{
				SetProperty<bool>(ref isWorking, value);
			}
		}
		#endregion
		/// <summary>
		/// DefaultMediaSettingsCallback fills this during default-media setup, and InitializeAsync
		/// clears it afterwards.
		/// </summary>
		public ProgressInfo Progress { get; } = new ProgressInfo();
		public Boolean ShowAdditionalMessage { get; set;} = true;

		#region コンストラクタ
		public MainWindowViewModel(MediaManagementViewModel managementViewModel,
			MediaDownloadViewModel downloadViewModel,
			ThirdVendorMediaInfoViewModel thirdVendorMediaInfoViewModel,
			PrinterEnumrationUseCase printerEnumUseCase,
			IShowMessageService showMessageService,
			IShowInformationService showInformationService,
			MediaExportViewModel mediaExportViewModel)
		{
			ManagementViewModel = managementViewModel;
			DownloadViewModel = downloadViewModel;
			ThirdVendorMediaInfoViewModel = thirdVendorMediaInfoViewModel;
			_printerEnumUseCase = printerEnumUseCase;
			_showMessageService = showMessageService;
			_showInformationService = showInformationService;

			// Uses the same Japan/Japanese-UI condition that SelectInitialTab uses for its
			// printer-based tab switch.
			ShowAdditionalMessage = (Settings.Region.Equals("JP") && Settings.UILangName.Equals("ja"));
			ExportViewModel = mediaExportViewModel;
		}
		/// <summary>
		/// 画面描画後初期化して表示
		/// </summary>
		public void OnContentRendered(object sender, EventArgs e)
		{

			// Re-raising the notification makes the bindings read the tab chosen before the window
			// finished rendering.
			OnPropertyChanged("SelectedTab");
		}

		/// <summary>
		/// 引数による初期表示Tabの設定
		/// </summary>
		/// <param name="argsDictionary">引数データ</param>
		/// <param name="connectionPrinters">接続プリンターリスト</param>
		public void SelectInitialTab(IReadOnlyDictionary<string, string> argsDictionary, IEnumerable<EnumPrinterItem> connectionPrinters)
		{
			// -download wins over -edit; -edit and no key both lead to the management tab.
			if (argsDictionary.ContainsKey(_argkeyDownload))
			{
				SelectedTab = DownloadViewModel;
			}
			else if (argsDictionary.ContainsKey(_argkeyEdit))
			{
				SelectedTab = ManagementViewModel;
			}
			else
			{
				SelectedTab = ManagementViewModel;
			}

			//日本のみ、エラーコードからの起動時にページ切替を行う
			if (Settings.Region.Equals("JP") && Settings.UILangName.Equals("ja"))
			{
				if(argsDictionary.ContainsKey(_argkeyPrinter))
				{
					// Matches the -p value against queue names with string.Equals, which is
					// case-sensitive. If no connected printer matches, the tab chosen above stays.
					var connectionPrinter = connectionPrinters.FirstOrDefault(p => p.Printer.QueueName.Equals(argsDictionary[_argkeyPrinter]));
					if(connectionPrinter != null)
					{
						var modelName = connectionPrinter.Printer.Series;
						// Only these four series names redirect to the third-vendor media tab; any
						// other model keeps the earlier choice.
						if (modelName == "SC-P900 Series" || modelName == "SC-PX1VL" || modelName == "SC-P700 Series" || modelName == "SC-PX1V")
						{
							SelectedTab = ThirdVendorMediaInfoViewModel;
						}
					}
				}
			}
		}
		public void DefaultMediaSettingsCallback(
			string printer,
			int completed,
			int total)
		{
			// For example, 5 of 5 ends the progress display and returns without updating Total,
			// Value or Message.
			if (total == completed)
			{
				Progress.Completed();
				return;
			}
			Progress.Total = total;
			Progress.Value = completed;
			// The printer name goes on the first line and the explanatory text on the second.
			Progress.Message = printer + "\n" + Resources.Str_ProgressView_Explanation;
		}
		#endregion

		#region 初期化処理
		/// <summary>
		/// 初期化して画面表示する
		/// </summary>
		/// <param name="argsDictionary">起動時引数</param>
		public async Task<MainWindowViewModelErrors> InitializeAsync(IReadOnlyDictionary<string, string> argsDictionary)
		{
			var ret = MainWindowViewModelErrors.NoError;

			IsWorking = true;
			// When -p is absent, FirstOrDefault returns a default key/value pair, so argPrinter is
			// null.
			var argPrinter = argsDictionary.FirstOrDefault(arg => arg.Key.Equals(_argkeyPrinter)).Value;

			//後でフォルダを参照するため先にプリンタリストを取得する
			var printers = await _printerEnumUseCase.EnumPrinterAsync();
			//プリンタリストを取得出来なかったら終了する
			if (printers.Count() == 0)
			{
				return MainWindowViewModelErrors.PrinterNotFound;
			}

			// The tab is chosen before the slower media setup, so the starting tab is decided from
			// the enumerated list.
			SelectInitialTab(argsDictionary, printers);

			// プリンタ登録時のデフォルトのine/emx設定を読み込み設定する
			var defaultEmxDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _defaultEmxDirectory);
			// A failure here is only logged; startup continues and the tabs are still filled.
			var defaultMediaSettingsResult = await _printerEnumUseCase.SetupDefaultMediaAsync(defaultEmxDir, DefaultMediaSettingsCallback);
			if (defaultMediaSettingsResult != PrinterEnumerationErrors.NoError)
			{
				logger.Error($"SetupDefaultMediaAsync: {defaultMediaSettingsResult}");
			}

			//プログレスビューのリセット
			Progress.Clear();

			// Each tab gets its own ObservableCollection built from the same enumeration, so the
			// tabs do not share one list object.
			foreach (var tab in new TabViewModelBase[] { DownloadViewModel, ManagementViewModel, ThirdVendorMediaInfoViewModel, ExportViewModel })
			{
				tab.PrinterList = new ObservableCollection<IEmxPrinter>(printers.Select(p => p.Printer));
				EnumPrinterItem initialItem;
				if (!string.IsNullOrEmpty(argPrinter))
				{
					// If -p names an unknown queue, the loop stops at the first tab. That tab
					// keeps its list without an initial printer, the later tabs are not filled,
					// and the caller gets NotSupportedPrinter.
					initialItem = printers.FirstOrDefault(p => p.Printer.QueueName.Equals(argPrinter));
					if (initialItem == null)
					{
						ret = MainWindowViewModelErrors.NotSupportedPrinter;
						break;
					}
				}
				else
				{
					// printers was checked to be non-empty above, so without -p this is the first
					// enumerated printer and is not null.
					initialItem = printers.FirstOrDefault();
				}
				tab.SetInitialPrinter(initialItem.Printer, initialItem.IsOnline);
			}

			IsWorking = false;
			return ret;
		}
		#endregion

		#region ShowInformationCommand
		private RelayCommand showInformationCommand;
		/// <summary>
		/// ShowInformationCommand
		/// </summary>
		public RelayCommand ShowInformationCommand
		{
			get
			{
				// Created on first access and then reused, so bindings always receive the same
				// command instance.
				return showInformationCommand
					?? (showInformationCommand = new RelayCommand(ShowInformation));
			}
		}

		private void ShowInformation()
		{
			_showInformationService.ShowVersionInfo();
		}

		#endregion
		#region ShowManualCommand
		private RelayCommand showManualCommand;
		/// <summary>
		/// ShowManualCommand
		/// </summary>
		public RelayCommand ShowManualCommand
		{
			get
			{
				return showManualCommand
					?? (showManualCommand = new RelayCommand(ShowManual));
			}
		}

		private void ShowManual()
		{
			// The manual location comes from the localized resources and is handed to
			// Process.Start, so it opens with whatever the system associates with that location.
			Process.Start(Resources.Str_Common_App_ManualSite);
		}

		#endregion

		#region private methods

		/// <summary>
		/// Logs every result, then turns printer-enumeration failures into user messages titled
		/// with the application name.
		/// </summary>
		private void ShowMessage(PrinterEnumerationErrors result, object param = null)
		{

			logger.Info($"ShowMessage: {result}");

			switch (result)
			{
				case PrinterEnumerationErrors.PrinterConnectionError:
					_showMessageService.Show(Resources.Str_Message_Common_ErrorPrinterConnection, Resources.Str_Common_App_Name);
					break;
				case PrinterEnumerationErrors.ApplicationConfigurationError:
					//モジュール読み込み失敗
					_showMessageService.Show(Resources.Str_Message_Common_ErrorLoadModule, Resources.Str_Common_App_Name);
					break;
				case PrinterEnumerationErrors.InsufficientBankError:
					_showMessageService.Show(Resources.Str_Message_MediaManagement_ErrorNotSufficientMediaBank2, Resources.Str_Common_App_Name);
					break;
				case PrinterEnumerationErrors.MediaSyncError:
					// A media sync failure is written to the log only, and no dialog is shown.
					logger.Error("Failed to run ConvertTool.");
					break;
				case PrinterEnumerationErrors.Unknown:
				// Unknown and any value not listed here throw; only NoError below
				// passes silently.
				default:
					throw new Exception();
				case PrinterEnumerationErrors.NoError:
					break;
			}
		}
		#endregion
	}
}
