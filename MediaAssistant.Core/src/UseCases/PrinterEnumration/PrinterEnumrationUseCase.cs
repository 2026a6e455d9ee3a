/*
 * Drives printer discovery and default-media installation over a cached list of printers.
 * EnumPrinterAsync, EnumOnlinePrinter or EnumOfflinePrinter fills the _printers field, and
 * SetupDefaultMediaAsync and SyncAllPrinterMediaAsync then iterate that same list, so one of the
 * enumeration methods must run first. Setup walks each online printer's folder under the given
 * directory, copies each .emx and .emy2 file to a temporary path, checks it against the printer,
 * restores missing base media through MediaManagementUseCase and registers the file. Progress goes
 * to the callback per file and, when given, to the silent install log, and each printer's media
 * list is synced after its files.
 */
using MediaAssistant.Core.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.MediaManagement;

namespace MediaAssistant.Core.UseCases.PrinterEnumration
{
    public class PrinterEnumrationUseCase
    {
        /// <summary>
        /// Receives the printer's queue name, the number of files started so far and that printer's
        /// total file count.
        /// </summary>
        public delegate void DefaultMediaSettingsCallback(string printer, int completed, int total);

        private static readonly ILogger logger = LoggerService.GetLogger();

        IEnumPrinterService _enumPrinterService;
        /// <summary>
        /// Last enumerated printers, shared by setup, sync and close, and replaced on every
        /// enumeration.
        /// </summary>
        IEnumerable<EnumPrinterItem> _printers;
        MediaManagementUseCase _mediaManagementuseCase;

        public PrinterEnumrationUseCase(IEnumPrinterService enumPrinterService, MediaManagementUseCase mediaManagementuseCase)
        {
            _enumPrinterService = enumPrinterService;
            _mediaManagementuseCase = mediaManagementuseCase;
        }

        /// <summary>
        /// Closes the printers from an earlier enumeration before replacing the list, then opens
        /// and initializes every returned printer, online or offline, before returning it.
        /// </summary>
        public async Task<IEnumerable<EnumPrinterItem>> EnumPrinterAsync()
        {
            if (_printers != null)
            {
                ClosePrinters();
            }

            _printers = await _enumPrinterService.EnumPrinterAsync();

            await OpenPrintersAsync();

            return _printers;
        }

        /// <summary>
        /// Opens and initializes printers one at a time in list order; an exception from one stops
        /// the rest.
        /// </summary>
        private async Task OpenPrintersAsync()
        {
            foreach (var p in _printers)
            {
                p.Printer.OpenPrinter();

                await p.Printer.InitalizeAsync();
            }
        }

        /// <summary>
        /// Replaces the cached list by a synchronous enumeration and returns only offline entries;
        /// printers are neither opened nor closed here.
        /// </summary>
        public IEnumerable<EnumPrinterItem> EnumOfflinePrinter()
        {
            _printers = _enumPrinterService.EnumPrinter();

            return _printers.Where(x => !x.IsOnline);
        }

        /// <summary>
        /// Same as EnumOfflinePrinter but keeps only online entries.
        /// </summary>
        public IEnumerable<EnumPrinterItem> EnumOnlinePrinter()
        {
            _printers = _enumPrinterService.EnumPrinter();

            return _printers.Where(x => x.IsOnline);

        }

        /// <summary>
        /// Runs the synchronous enumeration for its side effects only; the result is discarded and
        /// the cached list stays as it was.
        /// </summary>
        public void EnumPrinterRegister()
        {
            _enumPrinterService.EnumPrinter();
        }

        /// <summary>
        /// Errors from each printer are only logged, so the method returns NoError whenever it
        /// finishes.
        /// </summary>
        public async Task<PrinterEnumerationErrors> SetupDefaultMediaAsync(string emxDirectory, DefaultMediaSettingsCallback callback, SilentInstallLog silentInstallLog)
        {
            int size = 0;
            // With a silent install log, the total is counted up front from the same folders and
            // patterns as the per-printer pass; e.g. two online printers with 5 and 4 files give
            // 9, and a printer whose folder is missing adds 0.
            if (silentInstallLog != null)
            {
                foreach (var x in _printers)
                {
                    if (x.IsOnline)
                    {
                        string emxPath = x.Printer.EmxSeries;
                        string path = Path.Combine(emxDirectory, emxPath);
                        if (Directory.Exists(path))
                        {
                            var emxFiles = Directory.EnumerateFiles(path, "*.emx", SearchOption.TopDirectoryOnly);
                            size += emxFiles.Count();
                            emxFiles = Directory.EnumerateFiles(path, "*.emy2", SearchOption.TopDirectoryOnly);
                            size += emxFiles.Count();
                        }
                    }
                }

                silentInstallLog.SetAllCount(size);
            }

            // Printers are set up one after another in list order; offline entries are skipped.
            foreach (var x in _printers)
            {
                if (x.IsOnline)
                {
                    PrinterEnumerationErrors error =
                        await SetupDefaultMediaAsync(x.Printer, emxDirectory, callback, silentInstallLog);
                    if (error != PrinterEnumerationErrors.NoError)
                    {
                        logger.Error($"SetupDefaultMediaAsync: {error}");
                    }
                }
            }

            return PrinterEnumerationErrors.NoError;
        }

        /// <summary>
        /// Returns the mapped error of the last failing file, or NoError if every file succeeded.
        /// </summary>
        private async Task<PrinterEnumerationErrors> SetupDefaultMediaAsync(IEmxPrinter printer, string emxDirectory, DefaultMediaSettingsCallback callback, SilentInstallLog silentInstallLog)
        {
            logger.Info($"Setup DefaultMedia: printer={printer.QueueName}");

            if (printer == null)
            {
                throw new ArgumentNullException();
            }

            string emxPath = printer.EmxSeries;
            string path = Path.Combine(emxDirectory, emxPath);
            // A printer with no folder for its series has nothing to install, counts as success
            // and is not synced.
            if (!Directory.Exists(path))
            {
                return PrinterEnumerationErrors.NoError;
            }

            PrinterEnumerationErrors ret = PrinterEnumerationErrors.NoError;

            var emxFiles = Directory.EnumerateFiles(path, "*.emx", SearchOption.TopDirectoryOnly);
            var emyFiles = Directory.EnumerateFiles(path, "*.emy2", SearchOption.TopDirectoryOnly);
            // Only top-level files are taken, with all .emx files ahead of the .emy2 files.
            var files = emxFiles.Concat(emyFiles);

            // Example: 3 .emx and 2 .emy2 files give a total of 5, first reported as (queue, 0,
            // 5).
            int total = files.Count();
            int completed = 0;
            callback?.Invoke(printer.QueueName, completed, total);

            foreach (var file in files.Select((value, index) => new { value, index }))
            {
                logger.Info($"Setup DefaultMedia: file={Path.GetFileName(file.value)}");

                // completed is raised before the file is handled, so the callback reports files
                // started: the first file shows (queue, 1, 5), and the same value goes to
                // registration as the file's 1-based position.
                callback?.Invoke(printer.QueueName, ++completed, total);

                EmxPrinterError addError = EmxPrinterError.NoError;
                var error = MediaManagementErrors.NoError;

                // Each file is copied under a fresh GUID name in the temp folder, keeping its
                // extension, and the printer calls read the copy rather than the source; a failed
                // copy marks the file as aborted.
                string tmpsrc = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString() + Path.GetExtension(file.value));
                try
                {
                    File.Copy(file.value, tmpsrc);
                }
                catch
                {
                    addError = EmxPrinterError.Abort;
                }
                if (addError == EmxPrinterError.NoError)
                {
                    // The stream on the copy stays open through every check and registration that
                    // uses it, and the copy is deleted only after the stream is disposed.
                    try
                    {
                    using (FileStream stream = new FileStream(tmpsrc, FileMode.Open, FileAccess.Read))
                    {
                        string printerEmxSeries = printer.GetEmxSeries(tmpsrc);
                        // A file whose series differs from the printer's is rejected with Abort.
                        if (printer.EmxSeries != printerEmxSeries)
                        {
                            addError = EmxPrinterError.Abort;
                        }
                        else
                        {
                            uint baseMediaID = printer.GetBaseID(tmpsrc);
                            // A base ID of zero means the file is registered directly, with no
                            // base media step.
                            if (baseMediaID == 0)
                            {
                                // Both flags passed to registration are true only when a silent
                                // install log is present.
                                if (silentInstallLog != null)
                                {
                                    addError = await printer.RegisterEmxMediaAsync(stream, null, true, true, completed);
                                }
                                else
                                {
                                    addError = await printer.RegisterEmxMediaAsync(stream, null, false, false, completed);
                                }
                            }
                            else
                            {
                                // A base media not yet on the printer is restored first;
                                // MediaNotFound leaves addError unchanged so installation
                                // continues, connection and network failures map to printer and
                                // server connection errors, and any other result is ignored here.
                                if (printer.GetEmxInfo(baseMediaID) == null)
                                {
                                    error = await _mediaManagementuseCase.RestoreMediaAsync(printer, baseMediaID);
                                    if (error == MediaManagementErrors.MediaNotFound)
                                    {
                                    }
                                    else if (error == MediaManagementErrors.PrinterConnectionError)
                                    {
                                        addError = EmxPrinterError.PrinterConnection;
                                    }
                                    else if (error == MediaManagementErrors.NetworkError)
                                    {
                                        addError = EmxPrinterError.ServerConnection;
                                    }
                                }

                                // Files that fail CheckOriginalTypeTag are registered as
                                // themselves; files that pass it lead to the base media's own file
                                // being registered instead.
                                if (!printer.CheckOriginalTypeTag(tmpsrc))
                                {
                                    if (silentInstallLog != null)
                                    {
                                        addError = await printer.RegisterEmxMediaAsync(stream, null, true, true, completed);
                                    }
                                    else
                                    {
                                        addError = await printer.RegisterEmxMediaAsync(stream, null, false, false, completed);
                                    }
                                }
                                else
                                {
                                    // Looked up again because the restore above may have added the
                                    // base media; if it is still absent the file is aborted.
                                    if (printer.GetEmxInfo(baseMediaID) == null)
                                    {
                                        addError = EmxPrinterError.Abort;
                                    }
                                    else
                                    {
                                        EmxInfo baseMedia = printer.GetEmxInfo(baseMediaID);
                                        string path2 = Path.Combine(baseMedia.FilePath, baseMedia.FileName);
                                        // The base media file is read from the path stored in its
                                        // EmxInfo; if that file is missing the result is SetMedia.
                                        if (File.Exists(path2))
                                        {
                                            using (FileStream baseMediaStream = new FileStream(path2, FileMode.Open, FileAccess.Read))
                                            {
                                                addError = await printer.RegisterOnlyEmxMediaAsync(baseMediaStream, true, 0);
                                            }
                                        }
                                        else
                                        {
                                            addError = EmxPrinterError.SetMedia;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    }
                    finally
                    {
                    // Deletion failures are swallowed so a leftover temp file does not fail the
                    // install.
                    try
                    {
                        File.Delete(tmpsrc);
                    }
                    catch
                    {
                    }
                    }
                }

                // A failure updates ret and marks the file as failed in the log; ret is written
                // only here, so a later success does not clear an earlier failure.
                if (addError != EmxPrinterError.NoError)
                {
                    logger.Error($"Setup DefaultMedial: Failed to set media({addError})");
                    ret = ToPrinterEnumerationError(addError);
                    if (silentInstallLog != null)
                    {
                        await silentInstallLog.Update(Path.GetFileName(file.value), false);
                    }
                }
                else
                {
                    if (silentInstallLog != null)
                    {
                        await silentInstallLog.Update(Path.GetFileName(file.value), true);
                    }
                }
            }


            // The media list is synced once after all files, whether or not any failed.
            await printer.SyncMediaAsync(true);

            return ret;
        }

        /// <summary>
        /// Syncs online printers one at a time, passing false where setup passes true.
        /// </summary>
        public async Task SyncAllPrinterMediaAsync()
        {
            foreach (var p in _printers)
            {
                if (p.IsOnline)
                {
                    await p.Printer.SyncMediaAsync(false);
                }

            }
        }

        /// <summary>
        /// Closes every cached printer, online or not, before EnumPrinterAsync replaces the list.
        /// </summary>
        private void ClosePrinters()
        {
            foreach (var p in _printers)
            {
                p.Printer.ClosePrinter();
            }
        }

        /// <summary>
        /// AlreadyInstalledToPrinter counts as success and InsufficientBank keeps its own code;
        /// every other value, including unlisted ones, becomes PrinterConnectionError.
        /// </summary>
        private PrinterEnumerationErrors ToPrinterEnumerationError(EmxPrinterError src)
        {
            PrinterEnumerationErrors ret = PrinterEnumerationErrors.NoError;
            switch (src)
            {
                case EmxPrinterError.NoError:
                case EmxPrinterError.AlreadyInstalledToPrinter:
                    ret = PrinterEnumerationErrors.NoError;
                    break;

                case EmxPrinterError.InsufficientBank:
                    ret = PrinterEnumerationErrors.InsufficientBankError;
                    break;

                case EmxPrinterError.NotFound:
                case EmxPrinterError.PrinterConnection:
                case EmxPrinterError.PrinterAccess:
                case EmxPrinterError.SetMedia:
                case EmxPrinterError.CreateMedia:
                case EmxPrinterError.EditMedia:
                case EmxPrinterError.DiskAccess:
                case EmxPrinterError.NotSupportedMedia:
                case EmxPrinterError.NotSupportedEpml:
                case EmxPrinterError.GetCPBCommon:
                case EmxPrinterError.EMYv2InvalidICCProfile:
                case EmxPrinterError.NotFoundEMXID:
                case EmxPrinterError.AlreadyRegistered:
                case EmxPrinterError.AllICCProfileMissing:
                case EmxPrinterError.InvalidICCProfileSetting:
                case EmxPrinterError.ImportSrcPrinterOffline:
                case EmxPrinterError.ServerConnection:
                case EmxPrinterError.Unknown:
                default:
                    ret = PrinterEnumerationErrors.PrinterConnectionError;
                    break;
            }

            return ret;
        }
    }
}
