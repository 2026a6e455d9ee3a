using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaDownload;
using MediaAssistant.Core.UseCases.MediaInfoSearch;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.UseCases.MediaSearch;
using MediaAssistant.Printers;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.Services.MediaSyncService;
using MediaAssistant.Services.ContentServerAccessor;
using MediaAssistant.Services.FileDownloadService;
using MediaAssistant.Stubs.ContentServer;
using Xunit;

namespace MediaAssistant.Tests
{
    /// <summary>
    /// The download tab, the third-vendor information tab and "restore from the server" against
    /// the content server stand-in (stubs/ContentServer), started here on a free loopback port with
    /// the program's Settings.Default.ContentServerUri pointed at it.
    /// The printer is a fake: under Mono the real one cannot import (EmxPrinter's import method
    /// names MessageBox, so WPF is loaded). What it is given is checked with the real printer
    /// class's file readers.
    /// </summary>
    public class ContentServerJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server, port and
        /// temporary folder.
        /// </summary>
        private readonly ContentServer _server = new ContentServer();
        /// <summary>
        /// Settings.Default is shared by the whole process, so the old value is kept here and put
        /// back in Dispose.
        /// </summary>
        private readonly string _oldUri;
        /// <summary>
        /// Captured before the constructor moves the current directory into _dir.
        /// </summary>
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// The random file name makes the folder unique to this instance.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ma-content-" + Path.GetRandomFileName());
        private readonly FakePrinter _printer;

        public ContentServerJobsTests()
        {
            // The server must be started before BaseUri is read on the next lines.
            _server.Start(FreePort());
            _oldUri = (string)AppSettings["ContentServerUri"];
            AppSettings["ContentServerUri"] = _server.BaseUri;
            Directory.CreateDirectory(_dir);
            // The imported copies live inside _dir, so the recursive delete in Dispose removes
            // them as well.
            _printer = new FakePrinter(Path.Combine(_dir, "imported"));
            // Under Mono the common documents folder is empty, so the download's shared copy goes
            // under the current directory: keep it in this test's folder.
            Environment.CurrentDirectory = _dir;
        }

        public void Dispose()
        {
            // The current directory is moved out of _dir before _dir is deleted below.
            Environment.CurrentDirectory = _oldDirectory;
            AppSettings["ContentServerUri"] = _oldUri;
            _server.Stop();
            Directory.Delete(_dir, true);
        }

        /// <summary>The program's Settings.Default (its ContentServerUri is pointed at the stand-in).</summary>
        private static ApplicationSettingsBase AppSettings => MediaAssistant.Properties.Settings.Default;

        /// <summary>
        /// Reading the setting at call time, not caching it, is what makes the constructor's
        /// redirection reach every use case.
        /// </summary>
        private static ContentServerAccessor Accessor() => new ContentServerAccessor((string)AppSettings["ContentServerUri"]);

        /// <summary>
        /// Restore needs only the download use case and the accessor here; the remaining three
        /// dependencies are passed as null.
        /// </summary>
        private static MediaManagementUseCase ManagementUseCase() =>
            new MediaManagementUseCase(new MediaDownloadUseCase(new FileDownloadService()), Accessor(), null, null, null);

        /// <summary>A printer of the scp9xx class, used here only to read media files.</summary>
        private static EmxPrinter FileReader()
        {
            // The static initialisation runs before the printer is constructed.
            EmxPrinter.Initialize(new PrinterInterface(), new MediaSyncServiceFactory(), ActionMode.Normal);
            // The printer has the SCP900 series, so GetEmxSeries on a downloaded file can be
            // compared with its EmxSeries.
            return new EmxPrinterP900("Desk", EmxPrinter.SCP900, "P000000001");
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the system choose a free port. The listener is stopped so
            // the server can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The download tab's call: one page of 20 records from the given offset.</summary>
        private async Task<MediaSearchUseCase> SearchAsync(int? vendor, int? type, int? group, int offset = 0)
        {
            var useCase = new MediaSearchUseCase(Accessor());
            // Search is only called after InitializeAsync has loaded the keys for the printer's
            // query parameter.
            Assert.Equal(MediaSearchErrors.NoError, await useCase.InitializeAsync(new[] { _printer.QueryParam }));
            // The page size is 20 and offset skips that many records. For example, an offset of
            // 120 starts at the 121st record.
            Assert.Equal(MediaSearchErrors.NoError, await useCase.Search(_printer, RegionTypes.Global, vendor, type, group, new[] { _printer.QueryParam }, 20, offset));
            return useCase;
        }

        [Fact]
        public async Task Download_tab_gets_the_keys_and_searches_a_later_page_with_filters()
        {
            // The maker's photo paper on rolls: 130 records (Vendor B's 6 of the same kind left
            // out); the seventh page of 20 holds the last 10.
            var search = await SearchAsync(9, 1, 1, 120);

            Assert.Contains(search.Keys.MediaVendors, k => k.ID == 9 && k.Name == "Printer maker");
            Assert.Contains(search.Keys.MediaGroup, k => k.ID == 1 && k.Name == "Roll");
            // TotalPages is compared with 130, the record count of this filter set.
            Assert.Equal(130, search.TotalPages);
            var results = search.Results.ToList();
            // Enumerable.Range(121, 10) yields 121 through 130: the 10 records left after skipping
            // 120 of 130.
            Assert.Equal(Enumerable.Range(121, 10).Select(n => "Photo Gloss " + n), results.Select(r => r.MediaName));
            Assert.All(results, r => Assert.Equal("Printer maker", r.Vendor));
            Assert.All(results, r => Assert.Equal("Photo Paper", r.MediaType));
            Assert.All(results, r => Assert.Equal(SearchRecordStatusType.NotAcquired, r.Status));
            Assert.All(results, r => Assert.StartsWith(_server.BaseUri + "files/", r.Url));
        }

        [Fact]
        public async Task Third_vendor_tab_finds_the_information_records()
        {
            var useCase = new MediaInfoSearchUseCase(Accessor());
            Assert.Equal(MediaInfoSearchErrors.NoError, await useCase.InitializeAsync(new[] { _printer.QueryParam }));

            // With null filters, SearchAll returns every information record for the query
            // parameter: 4 records from two vendors.
            var ret = await useCase.SearchAll(_printer, RegionTypes.Global, null, null, null, _printer.QueryParam);

            Assert.Equal(MediaInfoSearchErrors.NoError, ret);
            var results = useCase.Results.ToList();
            Assert.Equal(4, results.Count);
            Assert.All(results, r => Assert.True(r.HasInformation));
            Assert.Equal(new[] { "Vendor C", "Vendor D" }, results.Select(r => r.Vendor).Distinct().OrderBy(v => v));
        }

        [Fact]
        public async Task Download_gives_the_printer_the_listed_media_file()
        {
            // The served record is found by matching its ExtFileName to the listed file name,
            // which gives the id to expect in the file.
            var record = (await SearchAsync(22, null, null)).Results.First();
            var served = _server.Records.Single(r => r.ExtFileName == record.FileName);
            var download = new MediaDownloadUseCase(new FileDownloadService());

            var result = await download.Download(_printer, new[] { new MediaDownloadInfo { url = record.Url, name = record.FileName } }, false);

            Assert.Equal(MediaDownloadErrors.NoError, result.Error);
            // Along with NoError, Value is expected to be empty.
            Assert.Empty(result.Value);
            // One successful import must be followed by exactly one sync.
            Assert.Equal(1, _printer.Syncs);
            var file = _printer.Imported.Single();
            Assert.Equal(record.FileName, Path.GetFileName(file));
            var reader = FileReader();
            // The real reader parses the downloaded bytes, so this checks the file format and not
            // only the file name.
            Assert.Equal(served.EmxId, reader.GetEmxID(file));
            Assert.Equal(reader.EmxSeries, reader.GetEmxSeries(file));
        }

        [Fact]
        public async Task Restore_downloads_the_media_with_that_id()
        {
            // Restore looks the id up on the server and downloads that record. The single imported
            // file must carry the same id.
            Assert.Equal(MediaManagementErrors.NoError, await ManagementUseCase().RestoreMediaAsync(_printer, 910050007));

            Assert.Equal(910050007u, FileReader().GetEmxID(_printer.Imported.Single()));
        }

        [Fact]
        public async Task Restore_of_an_id_the_server_lacks_is_media_not_found()
        {
            // Id 123 is not on the server, so restore ends in MediaNotFound before anything
            // reaches the printer.
            Assert.Equal(MediaManagementErrors.MediaNotFound, await ManagementUseCase().RestoreMediaAsync(_printer, 123));
            Assert.Empty(_printer.Imported);
        }

        [Fact]
        public async Task A_refused_connection_is_a_network_error()
        {
            // Stopping the server before any call makes both use cases meet a refused connection
            // on the now unbound port.
            _server.Stop();
            var search = new MediaSearchUseCase(Accessor());

            Assert.Equal(MediaSearchErrors.NetworkError, await search.InitializeAsync(new[] { _printer.QueryParam }));
            // A failed initialisation leaves the search uninitialised.
            Assert.False(search.IsInitialized);
            Assert.Equal(MediaManagementErrors.NetworkError, await ManagementUseCase().RestoreMediaAsync(_printer, 910050007));
        }

        /// <summary>
        /// A printer of the scp9xx class that holds no media; it keeps a copy of each file it is
        /// asked to import.
        /// </summary>
        private class FakePrinter : IEmxPrinter
        {
            /// <summary>
            /// The folder where copies of imported files are kept.
            /// </summary>
            private readonly string _folder;

            public FakePrinter(string folder)
            {
                _folder = folder;
                // The folder is created here so that imports can write into it right away.
                Directory.CreateDirectory(folder);
            }

            /// <summary>
            /// Paths of the copies, in the order they were imported.
            /// </summary>
            public List<string> Imported { get; } = new List<string>();
            /// <summary>
            /// Counts calls to SyncMediaAsync so tests can check how often a sync followed an
            /// import.
            /// </summary>
            public int Syncs { get; private set; }

            public string DisplayName => "Desk";
            public string QueueName => "Desk";
            public string Series => EmxPrinter.SCP900;
            public string EmxSeries => EmxPrinter.SCP900;
            /// <summary>
            /// Server searches are filtered by this query parameter.
            /// </summary>
            public string QueryParam => "scp9xx";
            public string SerialNumber => "P000000001";
            public bool IsDriverSupported => false;

            /// <summary>
            /// Every id is reported as NotFound on the printer, so no media counts as already
            /// present.
            /// </summary>
            public Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoOnPrinterAsync(uint emxId) =>
                Task.FromResult(Result.New(EmxPrinterError.NotFound, (MechaParamInfoBase)null));

            public Core.Entities.EmxInfo GetEmxInfo(uint emxId) => null;

            public Task<EmxPrinterError> ImportOnlyEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers = null, bool limitImport = true, bool forceUpdate = true, int dummyBankNo = 0, bool isOverwrite = false)
            {
                // The stream is cast to FileStream to get the original file name, so this fake
                // works only when it is handed a FileStream. The copy is read from the stream's
                // current position.
                var copy = Path.Combine(_folder, Path.GetFileName(((FileStream)emxStream).Name));
                using (var file = File.Create(copy))
                    emxStream.CopyTo(file);
                Imported.Add(copy);
                return Task.FromResult(EmxPrinterError.NoError);
            }

            public Task<bool> SyncMediaAsync(bool forceSync = false)
            {
                Syncs++;
                // The sync always reports success.
                return Task.FromResult(true);
            }

            public void Dispose() { }
            /// <summary>
            /// Members that no test reaches throw NotSupportedException, so any unexpected call
            /// fails the test instead of passing silently.
            /// </summary>
            public bool OpenPrinter() => throw new NotSupportedException();
            public Task<bool> InitalizeAsync() => throw new NotSupportedException();
            public bool ClosePrinter() => throw new NotSupportedException();
            public Task<EmxPrinterError> RegisterEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers = null, bool limitImport = true, bool forceUpdate = true, int dummyBankNo = 0) => throw new NotSupportedException();
            public Task<EmxPrinterError> RegisterOnlyEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers = null, bool limitImport = true, bool forceUpdate = true, int dummyBankNo = 0) => throw new NotSupportedException();
            public Task<EmxPrinterError> UnregisterEmxMediaAsync(uint emxId) => throw new NotSupportedException();
            public Task<EmxPrinterError> DeleteEmxMediaAsync(string emxSeries, uint emxId) => throw new NotSupportedException();
            public bool CheckDistributableICC(string iccfilepath) => throw new NotSupportedException();
            public bool CanDistributeIccProfile(uint emxId) => throw new NotSupportedException();
            public bool CheckOriginalTypeTag(string filePath) => throw new NotSupportedException();
            public Task<EmxPrinterError> ClearAllEmxMediaAsync() => throw new NotSupportedException();
            public Task<Result<EmxPrinterError, uint?>> CloneEmxMediaAsync(uint emxId) => throw new NotSupportedException();
            public Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoAsync(uint emxId) => throw new NotSupportedException();
            public Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoWithoutCacheAsync(uint emxId) => throw new NotSupportedException();
            public bool IsDuplicateMedia(string filePath) => throw new NotSupportedException();
            public IEnumerable<IccProfileInfo> GetProfileInfo(uint emxId) => throw new NotSupportedException();
            public Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetMediaRecordsAsync() => throw new NotSupportedException();
            public Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetExportableMediaRecordsAsync() => throw new NotSupportedException();
            public Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia) => throw new NotSupportedException();
            public Task<PrinterInfoBase> GetStatusAsync() => throw new NotSupportedException();
            public Task<EmxPrinterError> ExportAsync(uint emxId, string vendor, string outPath) => throw new NotSupportedException();
            public Task<EmxPrinterError> ImportAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport) => throw new NotSupportedException();
            public Task<EmxPrinterError> ImportOnlyAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport, bool isOverwrite = false) => throw new NotSupportedException();
            public MediaType GetMediaType(uint emxId) => throw new NotSupportedException();
            public MediaType GetMediaTypeForRecord(uint emxId, bool isUserBank) => throw new NotSupportedException();
            public bool IsDownloadableMediaType(uint emxId) => throw new NotSupportedException();
            public uint GetEmxID(string filePath) => throw new NotSupportedException();
            public string GetEmxSeries(string filePath) => throw new NotSupportedException();
            public uint GetBaseID(string filepath) => throw new NotSupportedException();
            public bool ConformForceImport(List<string> mediaList) => throw new NotSupportedException();
        }
    }
}
