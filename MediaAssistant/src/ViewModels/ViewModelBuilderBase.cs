/*
 * Composition root for the main window: it wires use cases, dialog and message services, and tab
 * view models into a MainWindowViewModel. The content server accessor and file download service
 * come from the Set methods called before BuildAsync, either the real ones here or the dummy ones
 * in the derived builder. BuildAsync passes whatever those fields hold, so a field left unset
 * reaches the use cases as null. The download and ThirdVendor info tabs are initialized one after
 * the other before the management parts are built.
 */
using System.Threading.Tasks;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaDownload;
using MediaAssistant.Core.UseCases.MediaInfoSearch;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.UseCases.MediaSearch;
using MediaAssistant.Core.UseCases.PrinterEnumration;
using MediaAssistant.Printers.Services.EnumPrinterService;
using MediaAssistant.Services.ContentServerAccessor;
using MediaAssistant.Services.FileDownloadService;
using MediaAssistant.Services.InformationMessageService;
using MediaAssistant.Services.MediaDownloadDialogService;
using MediaAssistant.Services.MediaManagementDialogService;
using MediaAssistant.Services.OpenFileService;
using MediaAssistant.Services.SaveFileService;
using MediaAssistant.Services.ShowInformationService;
using MediaAssistant.Services.ShowMessageBoxService;
using System.IO;
using System.Windows;

namespace MediaAssistant.ViewModels
{
    abstract class ViewModelBuilderBase
    {
        /// <summary>
        /// Every dialog and message box built here is owned by this window.
        /// </summary>
        Window _owner;

        protected IContentServerAccessor _contentServerAccessor;

        protected IFileDownloadService _fileDownloadService;

        public ViewModelBuilderBase(Window owner) => _owner = owner;

        /// <summary>
        /// Each call replaces the accessor with a new one for the given URI.
        /// </summary>
        public void SetContentServer(string uri) => _contentServerAccessor = new ContentServerAccessor(uri);

        public void SetFileDownloadService() => _fileDownloadService = new FileDownloadService();

        public async Task<MainWindowViewModel> BuildAsync()
        {
            // One information message service is shared by the download, ThirdVendor info,
            // management and export view models.
            var informationMessageService = new InformationMessageService(_owner);

            var mediaSearchUseCase = new MediaSearchUseCase(_contentServerAccessor);
            // The same download use case is later passed to the management use case, so both paths
            // download through one service.
            var mediaDownloadUseCase = new MediaDownloadUseCase(_fileDownloadService);
            var mediaInfoSearchUseCase = new MediaInfoSearchUseCase(_contentServerAccessor);
            var showInformationService = new ShowInformationService(_owner);

            // Besides the OK-only error box, the tab gets an OK/Cancel question box and the Yes/No
            // register prompt.
            var downloadVM = new MediaDownloadViewModel(
                mediaSearchUseCase,
                mediaDownloadUseCase,
                informationMessageService,
                new ShowMessageBoxService(_owner), // エラー表示等用
                new ShowMessageBoxService(_owner, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question),
                new MediaDownloadDialogService(_owner) // メディア選択時の確認ダイアログ用
                );

            // Awaited before the next view model is created, so an exception here ends the build.
            await downloadVM.InitializeAsync();

            var thirdVendorMediaInfoVM = new ThirdVendorMediaInfoViewModel(
                mediaInfoSearchUseCase,
                informationMessageService,
                new ShowMessageBoxService(_owner), // エラー表示等用
                new ShowMessageBoxService(_owner, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question)
                );

            await thirdVendorMediaInfoVM.InitializeAsync();

            // The save picker is fixed to .emy files. The open picker accepts .emx, .emy, .emy2
            // and .epml in a single filter entry.
            var managementManagementSIS = new SaveFileService()
            {
                Filter = "EMY File(*.emy)|*.emy"
            };

            var managementOIS = new OpenFileService()
            {
                Filter = "EMX and EMY and EMYv2 and EPML File (*.emx;*.emy;*.emy2;*.epml)|*.emx;*.emy;*.emy2;*.epml"
            };

            var managementDialogService = new MediaManagementDialogService(_owner);

            // This OK-only service is shared by the management, export and main window view
            // models.
            var messageService = new ShowMessageBoxService(_owner);

            // One management use case instance serves the management view model, the export view
            // model and printer enumeration.
            var useCase = new MediaManagementUseCase(
                mediaDownloadUseCase,
                _contentServerAccessor,
                managementManagementSIS,
                managementOIS,
                managementDialogService);

            // The same export view model goes to both the management view model and the main
            // window view model.
            MediaExportViewModel exportViewModel = new MediaExportViewModel(useCase, messageService, informationMessageService);

            var managementVM = new MediaManagementViewModel(
                useCase,
                messageService,
                informationMessageService,
                exportViewModel);

            var printerEnumrationUseCase = new PrinterEnumrationUseCase(
                new EnumPrinterService(),
                useCase);

            return new MainWindowViewModel(
                managementVM,
                downloadVM,
                thirdVendorMediaInfoVM,
                printerEnumrationUseCase,
                messageService,
                showInformationService,
                exportViewModel);
        }
    }

    /// <summary>
    /// Adds nothing to the base; callers use the base Set methods to install the real services.
    /// </summary>
    class ProductionViewModelBuilder : ViewModelBuilderBase
    {
        public ProductionViewModelBuilder(Window owner) : base(owner) { }
    }

    /// <summary>
    /// Adds setters for the dummy content server accessor and for a download service that returns a
    /// given stream. The base setters remain available.
    /// </summary>
    class DummyViewModelBuilder : ViewModelBuilderBase
    {
        public DummyViewModelBuilder(Window owner) : base(owner) { }

        public void SetDummyContentServer() => _contentServerAccessor = new DummyContentServerAccessor();

        /// <summary>
        /// Every download then returns this same stream instance, whatever its arguments.
        /// </summary>
        public void SetDummyFileDownloadService(Stream stream) => _fileDownloadService = new DummyFileDownloadService(stream);
    }
}
