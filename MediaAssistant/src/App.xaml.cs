/*
 * Runs the WPF application's startup and shutdown. The constructor sets up file logging and an
 * unhandled-exception handler, and `_logger` is shared by every later handler. `OnStartup` works
 * through a fixed order of steps. It checks for administrator rights and a single instance, then
 * parses the command line and initializes `EmxPrinter` with the mode chosen there. It applies the
 * theme, then builds and shows the main window with its view model. Last, it initializes the view
 * model with the parsed arguments and shuts down on two specific errors or when `-autoclose` is
 * given. `OnExit` logs and releases the single-instance lock.
 */
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Printers;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.Services.MediaSyncService;
using MediaAssistant.Properties;
using MediaAssistant.Utility;
using MediaAssistant.ViewModels;
using MediaAssistant.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;

namespace MediaAssistant
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Switch names and values are compared with `Equals`, which is ordinal and case-sensitive,
        /// so "-T" or "Dark" are not recognised. For `-autoclose`, only the key's presence matters.
        /// </summary>
        private static readonly string _argkeyAutoClose = "-autoclose";
        private static readonly string _argkeyTheme = "-t";
        private static readonly string _argvalDark = "dark";
        private static readonly string _argkeyMode = "-m";
        private static readonly string _argvalDriverOnly = "driveronly";

        /// <summary>
        /// Stays null until `OnStartup` gets past both the admin and single-instance checks.
        /// </summary>
        private Window _mainWindow;
        private ILogger _logger;

        public App()
        {
            // Registered first in the constructor, so exceptions raised later on any thread are
            // routed to `CurrentDomain_UnhandledException`.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            var fileLogger = new FileLogger("%ALLUSERSPROFILE%/MIVOLIX/Mivolix Media Installer/log/UI");
            // A Debug threshold keeps debug-level entries in the UI log as well as higher levels.
            fileLogger.Threshold = LogLevels.Debug;

            // Initialize must run before `GetLogger`, which returns the logger configured here.
            LoggerService.Initialize(fileLogger);
            _logger = LoggerService.GetLogger();
            var assembly = Assembly.GetEntryAssembly();
            _logger.Info(assembly, "Startup");
        }

        protected bool IsAdmin()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The admin check comes before the single-instance check, so a non-admin launch exits
            // before `SingleInstanceAppChecker.Initialize` is called.
            if (!IsAdmin())
            {
                _logger.Error("Permissin Error: MediaInstaller needs administrator permission.", "Startup");
                MessageBox.Show(MediaAssistant.Printers.Properties.Resources.Str_Message_Unknown_UnhandledError,MediaAssistant.Printers.Properties.Resources.Str_Common_App_Name);
                this.Shutdown();
                return;
            }

            if (!SingleInstanceAppChecker.Initialize())
            {
                _logger.Info("Already running another instance.", "Startup");
                MessageBox.Show(MediaAssistant.Printers.Properties.Resources.Str_Message_Startup_AlertMultipleStartup, MediaAssistant.Printers.Properties.Resources.Str_Common_App_Name);
                // Before this instance exits, a null message goes out through `IpcNortifier`.
                IpcNortifier.Send(null);
                this.Shutdown();
                return;
            }

            var argDictionary = new CommandLineParser(e.Args).Options;
            // Joining the dictionary prints each entry in `KeyValuePair` format, for example "[-m,
            // driveronly]".
            _logger.Info("CommandLine : " + string.Join(", ", argDictionary), "Startup");

            // Initialize driver mediator
            var mediaSyncFactory = new MediaSyncServiceFactory();
            var printerInterface = new PrinterInterface();
            var actionMode = parseMode(argDictionary);
            // `EmxPrinter` is initialized before the window and view model are built, using the
            // mode parsed from `-m`.
            EmxPrinter.Initialize(printerInterface, mediaSyncFactory, actionMode);

            // The theme dictionary is merged before `MainWindow` is constructed.
            SetTheme(argDictionary);

            _mainWindow = new MainWindow();
            var contentServerUrl = Settings.Default.ContentServerUri;
            var builder = new ProductionViewModelBuilder(_mainWindow);
            builder.SetContentServer(contentServerUrl);
            builder.SetFileDownloadService();
            var viewModel = await builder.BuildAsync();
            _mainWindow.DataContext = viewModel;
            // The handler is attached before `Show`, so the window's first `ContentRendered` event
            // reaches the view model.
            _mainWindow.ContentRendered += viewModel.OnContentRendered;
            _mainWindow.Show();

            // Runs only after the window is visible.
            var error = await viewModel.InitializeAsync(argDictionary);
            // Only `PrinterNotFound` and `NotSupportedPrinter` end the app here. Any other value
            // is logged at error level and startup continues.
            switch (error)
            {
                case MainWindowViewModelErrors.PrinterNotFound:
                    _logger.Error("Failed to initialize window.", "Startup");
                    MessageBox.Show(MediaAssistant.Printers.Properties.Resources.Str_Message_Startup_AlertDriverNotFound, MediaAssistant.Printers.Properties.Resources.Str_Common_App_Name);
                    this.Shutdown();
                    return;
                case MainWindowViewModelErrors.NotSupportedPrinter:
                    _logger.Error("Not supported printer.", "Startup");
                    MessageBox.Show(MediaAssistant.Printers.Properties.Resources.Str_Message_Startup_AlertAppIsOld, MediaAssistant.Printers.Properties.Resources.Str_Common_App_Name);
                    this.Shutdown();
                    return;
                default:
                    _logger.Error($"Initialize Error: {error}", "Startup");
                    break;
            }
            // Checked only after initialization, so `-autoclose` closes the app once it has
            // finished.
            if (argDictionary.ContainsKey(_argkeyAutoClose))
            {
                Shutdown();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            _logger.Info("Shutdown successfully.", "Shutdown");
            // Called after `base.OnExit` and the shutdown log entry.
            SingleInstanceAppChecker.Release();
        }

        private void SetTheme(IReadOnlyDictionary<string, string> argsDictionary)
        {
            var lightThemeName = "/Styles/Colors.Light.xaml";
            // When "-t" is absent, `FirstOrDefault` returns a default `KeyValuePair` whose `Value`
            // is null, so the light theme stays. A value of "dark" selects the dark theme, while
            // "Dark" does not.
            var requestedThemeName = argsDictionary.FirstOrDefault(arg => arg.Key.Equals(_argkeyTheme)).Value;
            var themeName = lightThemeName;
            if (!string.IsNullOrEmpty(requestedThemeName) && requestedThemeName.Equals(_argvalDark))
            {
                themeName = "/Styles/Colors.Dark.xaml";
            }
            // The relative URI is resolved against the application's own resources. The dictionary
            // is added to `MergedDictionaries` rather than replacing the existing ones.
            var themeDict = new ResourceDictionary { Source = new Uri(themeName, UriKind.Relative) };
            Current.Resources.MergedDictionaries.Add(themeDict);
        }

        private ActionMode parseMode(IReadOnlyDictionary<string, string> argsDictionary)
        {
            var mode = ActionMode.Normal;
            // Uses the same lookup as `SetTheme`. A missing `-m`, or any value other than exactly
            // "driveronly", gives `ActionMode.Normal`.
            var modeString = argsDictionary.FirstOrDefault(arg => arg.Key.Equals(_argkeyMode)).Value;
            if (!string.IsNullOrEmpty(modeString) && modeString.Equals(_argvalDriverOnly))
            {
                mode = ActionMode.DriverOnly;
            }
            return mode;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The null second argument is passed in place of the category strings used elsewhere.
            // The exception object is then logged as a separate Fatal entry.
            _logger.Fatal("Unhandled exception is occured.", null);
            _logger.Fatal(e.ExceptionObject, null);
            MessageBox.Show(MediaAssistant.Printers.Properties.Resources.Str_Message_Unknown_UnhandledError, MediaAssistant.Printers.Properties.Resources.Str_Common_App_Name);
        }
    }
}
