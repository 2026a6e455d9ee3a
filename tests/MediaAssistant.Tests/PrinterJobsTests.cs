/*
 * Runs the printer jobs end to end against a native printer library whose queues and media come
 * from a config file the constructor writes. The jobs covered are enumeration, media listing,
 * copy, edit, export, import, removal, driver sync and driver-only mode. xUnit builds a new
 * instance per test, so each test gets its own temp folder and config. Each test also resets the
 * native library and reinitialises the static EmxPrinter before StartAsync enumerates the
 * printers. One MediaManagementUseCase is wired to two fakes, and a test sets the fake's chosen
 * path or edit delegate before the call that reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaDownload;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.UseCases.PrinterEnumration;
using MediaAssistant.Printers;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Printers.Services.EnumPrinterService;
using MediaAssistant.Printers.Services.MediaSyncService;
using Xunit;

namespace MediaAssistant.Tests
{
    /// <summary>
    /// The printer jobs (start, media management tab, export window) through the use cases and the
    /// printer classes as App joins them, against the native printer stand-in (stubs/native).
    /// </summary>
    public class PrinterJobsTests : IDisposable
    {
        /// <summary>
        /// Reloads the library from the file named by MA_PRINTER_STUB_CONFIG and returns how many
        /// printers it read, for example 9 for the constructor's config and 2 for the bare one.
        /// </summary>
        [DllImport("EP_PrinterSDK32.dll")]
        private static extern int PrinterStub_Reset();

        /// <summary>
        /// Standard media IDs written into the config lines and later looked up by ID. StdP900 is
        /// listed under two printers.
        /// </summary>
        private const uint StdP75 = 0x1001, StdP75B = 0x1002, StdP9500 = 0x1101;
        private const uint StdP900 = 0x2001, StdP85 = 0x3001, StdP110 = 0x4001, StdP53 = 0x5001, StdP205 = 0x6001;

        /// <summary>
        /// Holds the config, exported files and imported files. Dispose deletes it recursively.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ma-printer-" + Path.GetRandomFileName());
        private readonly FakeDialogs _dialogs = new FakeDialogs();
        private readonly FakeFiles _files = new FakeFiles();
        /// <summary>
        /// Built with null download and content-server services; the fakes serve as open service,
        /// save service and dialog service.
        /// </summary>
        private readonly MediaManagementUseCase _media;

        public PrinterJobsTests()
        {
            Directory.CreateDirectory(_dir);
            var config = Path.Combine(_dir, "printers.txt");
            // Each printer line gives the queue, series, serial number and an online flag (0 means
            // offline), and media lines belong to the printer line above them. The last queue has
            // no media and a series that no printer class handles.
            File.WriteAllLines(config, new[]
            {
                "printer|Studio A|SC-P7500 Series|A000000001|1",
                Media(StdP75, 10001, typeof(MechaParamP75), "Photo Paper Gloss"),
                Media(StdP75B, 10001, typeof(MechaParamP75), "Matte Paper"),
                "printer|Studio B|SC-P9500 Series|B000000002|1",
                Media(StdP9500, 10001, typeof(MechaParamP75), "Proofing Paper"),
                "printer|Desk|SC-P700 Series|C000000003|1",
                Media(StdP900, 10003, typeof(MechaParamP900), "Luster Paper"),
                "printer|Plotter|SC-P8500D Series|D000000004|1",
                Media(StdP85, 10005, typeof(MechaParamP85), "Coated Paper"),
                "printer|Wide|SC-P11000D Series|E000000005|1",
                Media(StdP110, 10007, typeof(MechaParamP110), "Backlit Film"),
                "printer|Proof|SC-P5300 Series|F000000006|1",
                Media(StdP53, 10009, typeof(MechaParamP53), "Fine Art Paper"),
                "printer|Banner|SC-P20500 Series|G000000007|1",
                Media(StdP205, 10011, typeof(MechaParamP205), "Canvas"),
                "printer|Switched Off|SC-P900 Series|H000000008|0",
                Media(StdP900, 10003, typeof(MechaParamP900), "Luster Paper"),
                "printer|Office Plotter|SC-T5400 Series|Q000000009|1",
            });
            // Must be set before the reset, because the reset reads the config named here.
            Environment.SetEnvironmentVariable("MA_PRINTER_STUB_CONFIG", config);
            Assert.Equal(9, PrinterStub_Reset());
            // EmxPrinter holds static state, so every test sets Normal mode again, whatever mode
            // the last test left behind.
            EmxPrinter.Initialize(new PrinterInterface(), new MediaSyncServiceFactory(), ActionMode.Normal);
            _media = new MediaManagementUseCase(new MediaDownloadUseCase(null), null, _files, _files, _dialogs);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MA_PRINTER_STUB_CONFIG", null);
            // Runs after the variable is cleared, so the library is left without this test's
            // printers. The count is not checked here.
            PrinterStub_Reset();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Writes the size of the mecha-parameter struct that the printer's class uses into the
        /// media line. Example: "media|4097|10001|&lt;size of MechaParamP75&gt;|Photo Paper Gloss"
        /// for StdP75.
        /// </summary>
        private static string Media(uint id, int type, Type mecha, string name) => $"media|{id}|{type}|{Marshal.SizeOf(mecha)}|{name}";

        /// <summary>
        /// Builds a fresh enumeration each call, so the result reflects the current ActionMode and
        /// the current native config.
        /// </summary>
        private async Task<List<EnumPrinterItem>> StartAsync()
        {
            var enumeration = new PrinterEnumrationUseCase(new EnumPrinterService(), _media);
            return (await enumeration.EnumPrinterAsync()).ToList();
        }

        /// <summary>
        /// Single throws if the queue is missing or listed twice, which fails the test at once.
        /// </summary>
        private static IEmxPrinter Printer(IEnumerable<EnumPrinterItem> items, string queue) => items.Single(o => o.Printer.QueueName == queue).Printer;

        /// <summary>
        /// Returns null when the ID is not in the list, which the PC-only removal test relies on. A
        /// list error fails the test instead.
        /// </summary>
        private async Task<MediaRecord> RecordAsync(IEmxPrinter printer, uint id)
        {
            var list = await _media.EnumMediaAsync(printer);
            Assert.Equal(MediaManagementErrors.NoError, list.Error);
            return list.Value.SingleOrDefault(o => o.ID == id);
        }

        /// <summary>Copies a standard medium (PC side only) and sets the copy to the printer from its stored file.</summary>
        private async Task<uint> CopyToPrinterAsync(IEmxPrinter printer, ObservableCollection<IEmxPrinter> printers, uint standardId)
        {
            // The clone exists only on the PC at first, so the record must show as unregistered on
            // the printer.
            var copy = await _media.CloneMediaAsync(printer, standardId);
            Assert.Equal(MediaManagementErrors.NoError, copy.Error);
            var record = await RecordAsync(printer, copy.Value.Value);
            Assert.True(record.IsUnregisteredOnPrinter);
            // Imports the clone's stored file back onto the same printer. This is the step that
            // registers it there.
            Assert.Equal(MediaManagementErrors.NoError, await _media.SetSelectedMediaAsync(printer, printers, false, record.EmxPath, record.EmxFileName));
            // The result wraps a nullable ID, which is why the test reads Value twice.
            return copy.Value.Value;
        }

        [Fact]
        public async Task Start_enumerates_and_opens_the_printers_of_each_series()
        {
            var items = await StartAsync();

            // The SC-T5400 queue is of a series that no printer class supports: it is left out.
            Assert.Equal(8, items.Count);
            var a = Printer(items, "Studio A");
            Assert.IsType<EmxPrinterP75>(a);
            // The display name is the queue followed by the serial number in parentheses.
            Assert.Equal("Studio A(A000000001)", a.DisplayName);
            // The series reported for this printer is not the series string written in its config
            // line.
            Assert.Equal("SC-P9500 Series", a.EmxSeries);
            Assert.IsType<EmxPrinterP900>(Printer(items, "Desk"));
            Assert.IsType<EmxPrinterP85>(Printer(items, "Plotter"));
            Assert.IsType<EmxPrinterP110>(Printer(items, "Wide"));
            Assert.IsType<EmxPrinterP53>(Printer(items, "Proof"));
            Assert.IsType<EmxPrinterP205>(Printer(items, "Banner"));
            var off = items.Single(o => o.Printer.QueueName == "Switched Off");
            Assert.False(off.IsOnline);
            // An offline printer gives no serial, so it keeps the placeholder serial number.
            Assert.Equal(EmxPrinter.UnknownSerialNumber, off.Printer.SerialNumber);
        }

        [Fact]
        public async Task Media_list_shows_the_standard_media_of_the_printer()
        {
            var a = Printer(await StartAsync(), "Studio A");

            var list = await _media.EnumMediaAsync(a);

            Assert.Equal(MediaManagementErrors.NoError, list.Error);
            // Standard media are those still registered on the printer.
            var names = list.Value.Where(o => !o.IsUnregisteredOnPrinter).Select(o => o.MediaName).ToList();
            Assert.Contains("Photo Paper Gloss", names);
            Assert.Contains("Matte Paper", names);
            Assert.All(list.Value.Where(o => o.ID == StdP75), o => Assert.Equal(MediaType.Standard, o.MediaType));
        }

        [Fact]
        public async Task Media_list_shows_the_user_media_of_a_printer_without_standard_media()
        {
            var config = Path.Combine(_dir, "bare.txt");
            File.WriteAllLines(config, new[]
            {
                "printer|Studio A|SC-P7500 Series|A000000001|1",
                Media(StdP75, 10001, typeof(MechaParamP75), "Photo Paper Gloss"),
                "printer|Bare|SC-P7500 Series|K000000010|1",
            });
            Environment.SetEnvironmentVariable("MA_PRINTER_STUB_CONFIG", config);
            // Only two printers this time; the bare one has no media lines.
            Assert.Equal(2, PrinterStub_Reset());
            var items = await StartAsync();
            var bare = Printer(items, "Bare");

            // The source ID is a standard medium of the other printer of the same series, yet the
            // bare printer clones it and registers the copy.
            var id = await CopyToPrinterAsync(bare, new ObservableCollection<IEmxPrinter>(items.Select(o => o.Printer)), StdP75);

            Assert.False((await RecordAsync(bare, id)).IsUnregisteredOnPrinter);
        }

        [Fact]
        public async Task Export_writes_a_media_file_that_the_other_printer_imports()
        {
            var items = await StartAsync();
            var a = Printer(items, "Studio A");
            var b = Printer(items, "Studio B");
            var printers = new ObservableCollection<IEmxPrinter>(items.Select(o => o.Printer));
            // Only the exportable list is used as the source of the record to export.
            var exportable = await _media.EnumExportableMediaAsync(a);
            var record = exportable.Value.Single(o => o.ID == StdP75);
            _files.Chosen = Path.Combine(_dir, "export.emx");

            // The single export writes to the path SelectFile returns, here export.emx in the temp
            // folder.
            Assert.Equal(MediaManagementErrors.NoError, await _media.ExportMediaAsync(a, record, "Vendor"));
            // Reading the ID back from the written file shows that the export kept the standard
            // ID.
            Assert.Equal(StdP75, a.GetEmxID(_files.Chosen));
            // Importing on the other printer keeps the same ID and name, which the next checks
            // read.
            Assert.Equal(MediaManagementErrors.NoError, await _media.SetSelectedMediaAsync(b, printers, false, _dir, "export.emx"));

            var imported = await RecordAsync(b, StdP75);
            Assert.False(imported.IsUnregisteredOnPrinter);
            Assert.Equal("Photo Paper Gloss", imported.MediaName);
        }

        [Fact]
        public async Task Export_window_writes_the_checked_media_to_the_chosen_folder()
        {
            var a = Printer(await StartAsync(), "Studio A");
            var checkedMedia = (await _media.EnumExportableMediaAsync(a)).Value.Where(o => o.ID == StdP75 || o.ID == StdP75B).ToList();
            checkedMedia.ForEach(o => o.IsMediaChecked = true);
            // SelectFolder returns only the parent of this path, so the chosen folder is the temp
            // folder and folder-choice is never created.
            _files.Chosen = Path.Combine(_dir, "folder-choice");

            var paths = _media.MakeExportPathList(a, checkedMedia, "Vendor");
            // Nothing is exported yet, so no name in the list clashes with a file already in the
            // folder.
            Assert.Empty(_media.CheckFileExist(paths));
            Assert.Equal(MediaManagementErrors.NoError, await _media.ExportMultipleMediaAsync(a, checkedMedia, "Vendor", paths));

            // The names after the folder come in reverse order of the checked list, so the file
            // IDs read StdP75B, then StdP75.
            Assert.Equal(new[] { StdP75B, StdP75 }, paths.Skip(1).Select(name => a.GetEmxID(Path.Combine(_dir, name))));
            // A finished multiple export clears every checkbox.
            Assert.All(checkedMedia, o => Assert.False(o.IsMediaChecked));
            // After the export every name in the list exists, so the check reports all of them.
            Assert.Equal(paths.Skip(1), _media.CheckFileExist(paths));
        }

        [Fact]
        public async Task Copy_makes_a_new_medium_on_the_pc()
        {
            var a = Printer(await StartAsync(), "Studio A");

            var copy = await _media.CloneMediaAsync(a, StdP75);

            Assert.Equal(MediaManagementErrors.NoError, copy.Error);
            // A copy gets a new ID and "(Copy)" appended to its name.
            Assert.NotEqual(StdP75, copy.Value.Value);
            var record = await RecordAsync(a, copy.Value.Value);
            Assert.Equal("Photo Paper Gloss(Copy)", record.MediaName);
            Assert.True(record.IsUnregisteredOnPrinter);
        }

        [Fact]
        public async Task Remove_from_printer_takes_the_medium_off_the_printer_only()
        {
            var items = await StartAsync();
            var a = Printer(items, "Studio A");
            var id = await CopyToPrinterAsync(a, new ObservableCollection<IEmxPrinter>(items.Select(o => o.Printer)), StdP75);
            // CopyToPrinterAsync has registered the copy, so removal starts from a medium that is
            // on the printer.
            Assert.False((await RecordAsync(a, id)).IsUnregisteredOnPrinter);

            // Removing with false takes the medium off the printer, and the record stays on the PC
            // as unregistered.
            Assert.Equal(MediaManagementErrors.NoError, await _media.RemoveMediaAsync(a, id, false));

            Assert.True((await RecordAsync(a, id)).IsUnregisteredOnPrinter);
        }

        [Fact]
        public async Task Remove_from_pc_deletes_the_stored_medium()
        {
            var a = Printer(await StartAsync(), "Studio A");
            var id = (await _media.CloneMediaAsync(a, StdP75)).Value.Value;

            // PC-only removal deletes the stored file: GetEmxInfo returns null and the list no
            // longer has the ID.
            Assert.Equal(MediaManagementErrors.NoError, await _media.RemoveMediaPCOnlyAsync(a, id));

            Assert.Null(a.GetEmxInfo(id));
            Assert.Null(await RecordAsync(a, id));
        }

        [Fact]
        public async Task Remove_all_clears_the_user_media_of_the_printer()
        {
            var items = await StartAsync();
            var a = Printer(items, "Studio A");
            var printers = new ObservableCollection<IEmxPrinter>(items.Select(o => o.Printer));
            var first = await CopyToPrinterAsync(a, printers, StdP75);
            var second = await CopyToPrinterAsync(a, printers, StdP75B);

            // Removes the user copies from the printer, while the standard medium stays
            // registered.
            Assert.Equal(MediaManagementErrors.NoError, await _media.RemoveAllMediaAsync(a));

            Assert.True((await RecordAsync(a, first)).IsUnregisteredOnPrinter);
            Assert.True((await RecordAsync(a, second)).IsUnregisteredOnPrinter);
            Assert.False((await RecordAsync(a, StdP75)).IsUnregisteredOnPrinter);
        }

        [Fact]
        public async Task Media_sync_runs_the_drivers_tool_only_after_a_change()
        {
            var driverDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "driverstub");
            var toolLog = Path.Combine(driverDir, "convert.log");
            // Points the driver directory at the folder holding DRIVER.VIF and the conversion
            // tool, which logs its arguments to convert.log.
            Environment.SetEnvironmentVariable("MA_DRIVER_STUB_DIR", driverDir);
            try
            {
                var items = await StartAsync();
                var a = Printer(items, "Studio A");
                var id = await CopyToPrinterAsync(a, new ObservableCollection<IEmxPrinter>(items.Select(o => o.Printer)), StdP75);
                // The first sync after the copy runs the tool. Deleting the log afterwards lets
                // the next checks see whether it runs again.
                Assert.True(await a.SyncMediaAsync(false));
                File.Delete(toolLog);

                // Nothing changed since the last sync: the tool is not started.
                Assert.True(await a.SyncMediaAsync(false));
                Assert.False(File.Exists(toolLog));

                // Removing from the printer counts as a change and runs the tool itself once, with
                // /P and the queue name.
                Assert.Equal(MediaManagementErrors.NoError, await _media.RemoveMediaAsync(a, id, false));
                Assert.Equal(new[] { "[/P] [Studio A]" }, File.ReadAllLines(toolLog));
            }
            finally
            {
                // Clears the variable even when an assertion fails, so later tests do not find
                // this driver folder.
                Environment.SetEnvironmentVariable("MA_DRIVER_STUB_DIR", null);
            }
        }

        [Fact]
        public async Task Edit_changes_the_medium_on_the_pc_and_the_printer_for_each_model()
        {
            var items = await StartAsync();
            var printers = new ObservableCollection<IEmxPrinter>(items.Select(o => o.Printer));
            // One standard medium per printer class, because each class has its own
            // mecha-parameter layout.
            var cases = new[] { ("Studio A", StdP75), ("Desk", StdP900), ("Plotter", StdP85), ("Wide", StdP110), ("Proof", StdP53), ("Banner", StdP205) };
            foreach (var (queue, standardId) in cases)
            {
                var printer = Printer(items, queue);
                var id = await CopyToPrinterAsync(printer, printers, standardId);
                // Replaced on each pass. The lambda captures that pass's queue, so each edit
                // writes its own name.
                _dialogs.Edit = async (p, emxId) =>
                {
                    var dialog = await EditMediaViewModelBase.CreateAsync(p, emxId, _files);
                    dialog.MediaName = "Edited " + queue;
                    // Returns the edited parameters. The second argument is left null.
                    return new MediaEditResult(dialog.MechaParam, null);
                };

                // The name must change both on the printer and in the PC copy, which the next two
                // checks read.
                var result = await _media.EditMediaAsync(printer, id, true, false);

                Assert.Equal(MediaManagementErrors.NoError, result.Error);
                Assert.Equal("Edited " + queue, (await printer.GetMechaParamInfoOnPrinterAsync(id)).Value.MediaName);
                Assert.Equal("Edited " + queue, printer.GetEmxInfo(id).MediaName);
            }
        }

        [Fact]
        public async Task Driver_only_mode_lists_every_queue_and_writes_media_through_the_driver()
        {
            var items = await StartAsync();
            var a = Printer(items, "Studio A");
            // The clone is made in Normal mode, before the switch, so its stored file exists for
            // the driver-only import.
            var copy = (await _media.CloneMediaAsync(a, StdP75)).Value.Value;
            var stored = await RecordAsync(a, copy);
            // Driver-only mode is set globally and changes what the next enumeration returns.
            EmxPrinter.Initialize(new PrinterInterface(), new MediaSyncServiceFactory(), ActionMode.DriverOnly);

            var driverItems = await StartAsync();

            // Still eight queues, and every one counts as online, the switched-off one included.
            // No serial is read, so each printer keeps the placeholder.
            Assert.Equal(8, driverItems.Count);
            Assert.All(driverItems, o => Assert.True(o.IsOnline));
            var driverA = Printer(driverItems, "Studio A");
            Assert.Equal(EmxPrinter.UnknownSerialNumber, driverA.SerialNumber);
            var printers = new ObservableCollection<IEmxPrinter>(driverItems.Select(o => o.Printer));
            // Imports the stored copy through the driver in this mode.
            Assert.Equal(MediaManagementErrors.NoError, await _media.SetSelectedMediaAsync(driverA, printers, false, stored.EmxPath, stored.EmxFileName));

            // Normal mode again, so a fresh enumeration can ask the printer whether the copy
            // arrived.
            EmxPrinter.Initialize(new PrinterInterface(), new MediaSyncServiceFactory(), ActionMode.Normal);
            Assert.False((await RecordAsync(Printer(await StartAsync(), "Studio A"), copy)).IsUnregisteredOnPrinter);
        }

        [Fact]
        public async Task Offline_printer_reports_a_connection_error()
        {
            var off = Printer(await StartAsync(), "Switched Off");

            // An offline printer fails both listing and remove-all with PrinterConnectionError.
            Assert.Equal(MediaManagementErrors.PrinterConnectionError, (await _media.EnumMediaAsync(off)).Error);
            Assert.Equal(MediaManagementErrors.PrinterConnectionError, await _media.RemoveAllMediaAsync(off));
        }

        [Fact]
        public async Task Media_id_that_is_not_there_is_refused()
        {
            var a = Printer(await StartAsync(), "Studio A");

            // An ID with no medium makes both copy and edit fail with EmxNotFound. The edit
            // delegate is never set in this test.
            Assert.Equal(MediaManagementErrors.EmxNotFound, (await _media.CloneMediaAsync(a, 0x0BADF00D)).Error);
            Assert.Equal(MediaManagementErrors.EmxNotFound, (await _media.EditMediaAsync(a, 0x0BADF00D, true, false)).Error);
        }

        [Fact]
        public async Task File_that_is_not_a_media_file_is_not_imported()
        {
            var items = await StartAsync();
            var a = Printer(items, "Studio A");
            File.WriteAllText(Path.Combine(_dir, "notes.emx"), "not a media file");

            var result = await _media.SetSelectedMediaAsync(a, new ObservableCollection<IEmxPrinter>(items.Select(o => o.Printer)), false, _dir, "notes.emx");

            // A text file saved as .emx is refused with ImportError, and no series can be read
            // from it.
            Assert.Equal(MediaManagementErrors.ImportError, result);
            Assert.Null(a.GetEmxSeries(Path.Combine(_dir, "notes.emx")));
        }

        /// <summary>Answers every confirmation with yes; the edit dialog is played by the test.</summary>
        private class FakeDialogs : IMediaManagementDialogService
        {
            /// <summary>
            /// Set by the edit test before EditMediaAsync; ShowEditDialogAsync calls it directly.
            /// </summary>
            public Func<IEmxPrinter, uint, Task<MediaEditResult>> Edit;

            public Task<MediaEditResult> ShowEditDialogAsync(IEmxPrinter printer, uint emxId) => Edit(printer, emxId);
            public bool ConfirmRestoreMedia() => true;
            public bool ConfirmCopyMedia() => true;
            public bool ConfirmRemoveMedia() => true;
            public bool ConfirmRemovePCMedia() => true;
            public bool ConfirmImport() => true;
        }

        /// <summary>File dialogs that return the path chosen by the test.</summary>
        private class FakeFiles : IOpenFileService, ISaveFileService
        {
            /// <summary>
            /// The path returned by both file pickers. SelectFolder returns only its parent folder.
            /// </summary>
            public string Chosen;

            public string SelectFile() => Chosen;
            public string[] SelectFiles() => new[] { Chosen };
            /// <summary>
            /// Opens the file read-only; the caller must dispose the stream.
            /// </summary>
            public Stream Read(string path) => new FileStream(path, FileMode.Open, FileAccess.Read);
            public string SelectFile(string initialFileName = null) => Chosen;
            public string SelectFolder(string initialFileName = null) => Path.GetDirectoryName(Chosen);
            public void Write(string path, Stream stream) => throw new NotSupportedException();
        }
    }
}
