/*
 * Keeps one enumerated set of printers open and pushes each series' default media files into them.
 * EnumPrinterAsync must run first: it closes any earlier set, fetches the new list and opens and
 * initializes every printer in turn. SetupDefaultMediaAsync then walks the online printers,
 * registering or restoring media from the .emx and .emy2 files in a folder named after each
 * printer's series, and syncs each printer's media afterwards. Printer errors are mapped down to
 * two PrinterEnumerationErrors values and are only logged per printer.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.MediaManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.PrinterEnumration
{
    /// <summary>
    /// Pairs a printer with the online flag returned by the enumeration service; setup and sync
    /// skip entries where it is false.
    /// </summary>
    public class EnumPrinterItem
    {
        public IEmxPrinter Printer { get; }
        public bool IsOnline { get; }

        public EnumPrinterItem(IEmxPrinter printer, bool isOnline)
        {
            this.Printer = printer;
            this.IsOnline = isOnline;
        }
    }

    public class PrinterEnumrationUseCase
    {
        /// <summary>
        /// Progress report per printer: completed counts files started so far out of total, for
        /// example (0,3), (1,3), (2,3), (3,3) for three files.
        /// </summary>
        public delegate void DefaultMediaSettingsCallback(string printer, int completed, int total);

        private static readonly ILogger logger = LoggerService.GetLogger();

        private IEnumPrinterService _enumPrinterService;
        /// <summary>
        /// Null until EnumPrinterAsync completes, so the other public methods would throw
        /// NullReferenceException from their foreach if called earlier.
        /// </summary>
        private IEnumerable<EnumPrinterItem> _printers;
        private MediaManagementUseCase _mediaManagementuseCase;

        public PrinterEnumrationUseCase(IEnumPrinterService enumPrinterService,
            MediaManagementUseCase mediaManagementuseCase)
        {
            _enumPrinterService = enumPrinterService;
            _mediaManagementuseCase = mediaManagementuseCase;
        }

        public async Task<IEnumerable<EnumPrinterItem>> EnumPrinterAsync()
        {
            // Printers from a previous enumeration are closed before the list is replaced, so
            // their handles are not left open.
            if (_printers != null) ClosePrinters();
            _printers = await _enumPrinterService.EnumPrinterAsync();
            await OpenPrintersAsync();
            return _printers;
        }

        private async Task OpenPrintersAsync()
        {
            foreach (EnumPrinterItem p in _printers)
            {
                p.Printer.OpenPrinter();
                await p.Printer.InitalizeAsync();
            }
        }

        /// <summary>
        /// A printer's failure is logged and the loop moves on to the next printer, so the caller
        /// always receives NoError.
        /// </summary>
        public async Task<PrinterEnumerationErrors> SetupDefaultMediaAsync(string emxDirectory, DefaultMediaSettingsCallback callback)
        {
            foreach (EnumPrinterItem p in _printers)
            {
                if (p.IsOnline)
                {
                    PrinterEnumerationErrors ret = await SetupDefaultMediaAsync(p.Printer, emxDirectory, callback);
                    if (ret != PrinterEnumerationErrors.NoError)
                        logger.Error(string.Format("SetupDefaultMediaAsync: {0}", ret));
                }
            }
            return PrinterEnumerationErrors.NoError;
        }

        /// <summary>
        /// Returns NoError when no default-media folder exists for the series, otherwise the
        /// mapping of the last failed registration, or NoError if none failed.
        /// </summary>
        private async Task<PrinterEnumerationErrors> SetupDefaultMediaAsync(IEmxPrinter printer, string emxDirectory, DefaultMediaSettingsCallback callback)
        {
            logger.Info(string.Format("Setup DefaultMedia: printer={0}", printer.QueueName));

            if (printer == null)
            {
                throw new ArgumentNullException();
            }

            // epml_data_path
            string series = printer.EmxSeries;
            string epmlDataPath = Path.Combine(emxDirectory, series);
            if (!Directory.Exists(epmlDataPath))
            {
                // This early return also skips the SyncMediaAsync call at the end.
                return PrinterEnumerationErrors.NoError;
            }

            var ret = PrinterEnumerationErrors.NoError;

            // setup media from default emx file (each printer series has it own default media)
            var emx = Directory.EnumerateFiles(epmlDataPath, "*.emx", SearchOption.TopDirectoryOnly);
            var emy2 = Directory.EnumerateFiles(epmlDataPath, "*.emy2", SearchOption.TopDirectoryOnly);
            var enu = Enumerable.Concat(emx, emy2);
            // total is counted before the loop so the first callback can report 0 of total before
            // any file is handled.
            int total = enu.Count();
            int completed = 0;
            callback?.Invoke(printer.QueueName, completed, total);
            foreach (string file in enu)
            {

                logger.Info($"Setup DefaultMedia: file={Path.GetFileName(file)}");

                // The count is raised before the file is processed, so a file that later fails
                // still counts as completed.
                callback?.Invoke(printer.QueueName, ++completed, total);

                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    var media = EmxPrinterError.NoError;
                    var id = printer.GetBaseID(file);
                    // A base ID of 0 means the printer has nothing to match the file against, so
                    // it is registered as new media.
                    if (id == 0)
                    {
                        media = await printer.RegisterEmxMediaAsync(stream, null, false, false, completed);
                    }
                    else
                    {
                        // The printer already knows this ID: the file is registered again only
                        // when CheckOriginalTypeTag returns false.
                        if (printer.GetEmxInfo(id) != null)
                        {
                            if (!printer.CheckOriginalTypeTag(file))
                            {
                                media = await printer.RegisterEmxMediaAsync(stream, null, false, false, completed);
                            }
                        }
                        else
                        {
                            // The ID is unknown to the printer: it is restored only when the
                            // file's series equals the printer's, and it is registered afterwards
                            // only if the restore succeeds and the tag check is false.
                            var epmlSeries = printer.GetEmxSeries(file);
                            if (epmlSeries == printer.EmxSeries)
                            {
                                var restore = await _mediaManagementuseCase.RestoreMediaAsync(printer, id);
                                if (restore == MediaManagementErrors.NoError && !printer.CheckOriginalTypeTag(file))
                                {
                                    media = await printer.RegisterEmxMediaAsync(stream, null, false, false, completed);
                                }
                            }
                        }
                    }
                    if (media != EmxPrinterError.NoError)
                    {
                        logger.Error($"Setup DefaultMedial: Failed to set media({ media })");
                        // ret is overwritten on each failure, so only the last failed file decides
                        // the returned error.
                        ret = ToPrinterEnumerationError(media);
                    }
                }
            }

            // syncMedia
            await printer.SyncMediaAsync(false);

            return ret;
        }

        public async Task SyncAllPrinterMediaAsync()
        {
            foreach (EnumPrinterItem p in _printers)
            {
                if (p.IsOnline)
                {
                    await p.Printer.SyncMediaAsync(false);
                }
            }
        }

        private void ClosePrinters()
        {
            foreach (EnumPrinterItem p in _printers)
            {
                p.Printer.ClosePrinter();
            }
        }
        /// <summary>
        /// Only InsufficientBank keeps its own meaning; every other failure, including values not
        /// listed, becomes PrinterConnectionError.
        /// </summary>
        private PrinterEnumerationErrors ToPrinterEnumerationError(EmxPrinterError src)
        {
            var ret = PrinterEnumerationErrors.NoError;
            switch (src)
            {
                case EmxPrinterError.NoError:
                    ret = PrinterEnumerationErrors.NoError;
                    break;
                case EmxPrinterError.InsufficientBank:
                    ret = PrinterEnumerationErrors.InsufficientBankError;
                    break;
                case EmxPrinterError.NotFound:
                case EmxPrinterError.PrinterConnection:
                case EmxPrinterError.SetMedia:
                case EmxPrinterError.GetMedia:
                case EmxPrinterError.CreateMedia:
                case EmxPrinterError.EditMedia:
                case EmxPrinterError.DiskAccess:
                case EmxPrinterError.NotSupportedMedia:
                case EmxPrinterError.NotSupportedEpml:
                case EmxPrinterError.GetCPBCommon:
                case EmxPrinterError.EMYv2InvalidICCProfile:
                case EmxPrinterError.NotFoundEMXID:
                case EmxPrinterError.AlreadyRegistered:
                case EmxPrinterError.ImportSrcPrinterOffline:
                case EmxPrinterError.Unknown:
                default:
                    ret = PrinterEnumerationErrors.PrinterConnectionError;
                    break;
            }
            return ret;
        }
    }
}
