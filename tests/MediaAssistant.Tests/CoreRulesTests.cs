/*
 * Checks media-management and media-search rules against Moq mocks, with no printer, server or
 * file system behind them except one temp folder. A shared helper builds the management use case
 * from default mocks, and one test passes its own save-file mock to steer which folder is chosen.
 * The first two tests cover how export file names are built and how existing files are found. The
 * last feeds five server results and per-ID printer answers into the search use case and checks
 * the status it derives for each ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaDownload;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.UseCases.MediaSearch;
using Moq;
using Xunit;

namespace MediaAssistant.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// Every dependency except the optional save service is a default Moq mock, so its members
        /// return default values such as null or false unless a test sets them up.
        /// </summary>
        private static MediaManagementUseCase UseCase(ISaveFileService save = null) =>
            new MediaManagementUseCase(new MediaDownloadUseCase(Mock.Of<IFileDownloadService>()),
                Mock.Of<IContentServerAccessor>(), save ?? Mock.Of<ISaveFileService>(),
                Mock.Of<IOpenFileService>(), Mock.Of<IMediaManagementDialogService>());

        /// <summary>
        /// Only ID, name, EMX type and file name vary, and the ID is the only numeric argument that
        /// differs between records. The other constructor arguments are fixed, so the tests depend
        /// only on those four.
        /// </summary>
        private static MediaRecord Record(uint id, string name, EMXType type, string file) =>
            new MediaRecord(id, 1, name, "", RecordStatusType.Applied, MediaType.Standard, false, true, true, true,
                "", file, "", type, 0);

        [Fact]
        public async Task ExportPathListNamesFilesPerQueueVendorAndMediaWithTheExtensionTheProfilesAllow()
        {
            var save = new Mock<ISaveFileService>();
            save.Setup(s => s.SelectFolder(null)).Returns("/out");
            var printer = new Mock<IEmxPrinter>();
            printer.SetupGet(p => p.QueueName).Returns("Queue");
            // Distribution is allowed for ID 1 only, and ID 3 has no setup, so the loose mock
            // answers false. Record 1 therefore keeps .emx while records 2 and 3 get .emy2. The
            // slash in Photo/Gloss becomes an underscore, giving Queue_Vendor_Photo_Gloss.emx.
            printer.Setup(p => p.CanDistributeIccProfile(1)).Returns(true);
            printer.Setup(p => p.CanDistributeIccProfile(2)).Returns(false);
            var list = new[] {
                Record(1, "Photo/Gloss", EMXType.EMX, "a.emx"),
                Record(2, "Matte", EMXType.EMX, "b.emx"),
                Record(3, "Canvas", EMXType.EMYv2, "c.emx"),
            };

            var paths = UseCase(save.Object).MakeExportPathList(printer.Object, list, "Vendor");

            // Folder first, then the records in the reversed order ExportMultipleMediaAsync pops them.
            Assert.Equal(new[] { "/out", "Queue_Vendor_Canvas.emy2", "Queue_Vendor_Matte.emy2", "Queue_Vendor_Photo_Gloss.emx" }, paths);
            // Building the list also writes the entered vendor into every record, and this side
            // effect is what makes the empty-vendor call below yield the same names.
            Assert.All(list, r => Assert.Equal("Vendor", r.Vendor));

            // With no vendor entered, each record keeps its own vendor, as a single export does.
            Assert.Equal(paths, UseCase(save.Object).MakeExportPathList(printer.Object, list, ""));
            // Exporting with an empty vendor must leave the vendor each record already carries,
            // here the one written by the first list call.
            await UseCase(save.Object).ExportMultipleMediaAsync(printer.Object, list, "", paths);
            Assert.All(list, r => Assert.Equal("Vendor", r.Vendor));

            // A cancelled folder choice, which is null, makes the whole list empty rather than a
            // list of names without a folder.
            save.Setup(s => s.SelectFolder(null)).Returns((string)null);
            Assert.Empty(UseCase(save.Object).MakeExportPathList(printer.Object, list, "Vendor"));
        }

        [Fact]
        public void CheckFileExistReportsOnlyNamesAlreadyInTheFolder()
        {
            // A random folder name keeps parallel or repeated runs from seeing each other's files.
            var dir = Path.Combine(Path.GetTempPath(), "ma-exist-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "there.emx"), "");

            // The first entry is the folder and the rest are file names in it. Only there.emx
            // exists, so only that name comes back and missing.emx is dropped.
            var existing = UseCase().CheckFileExist(new List<string> { dir, "missing.emx", "there.emx" });

            Assert.Equal(new[] { "there.emx" }, existing);
        }

        [Fact]
        public async Task SearchStatusComesFromTheLocalCopyAndThePrinter()
        {
            var server = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);
            var accessor = new Mock<IContentServerAccessor>();
            var none = new List<QueryKeyEntity>();
            // Empty vendor, type and group lists are enough for InitializeAsync to finish.
            accessor.Setup(a => a.GetQueryKeyAPI(It.IsAny<IEnumerable<string>>()))
                .ReturnsAsync(new QueryKeys { MediaVendors = none, MediaTypes = none, MediaGroup = none });
            // All five results carry the same server update time, so each ID's status depends only
            // on its local stamp and its printer answer.
            accessor.Setup(a => a.GetMediaListAPI(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<int?>(), It.IsAny<int?>(), It.IsAny<int?>(), It.IsAny<uint?>(), It.IsAny<IEnumerable<string>>(), It.IsAny<int?>(), It.IsAny<int?>()))
                .ReturnsAsync(new QueryResults { Total = 5, Records = Enumerable.Range(1, 5).Select(i => new QueryResult { EmxId = (uint)i, MediaGroup = 1, EmxUpdated = server }).ToList() });

            var printer = new Mock<IEmxPrinter>();
            EmxInfo Local(uint id, DateTime stamp) => new EmxInfo(id, "S", ".emx", "f", "p", stamp, "", "", "", "m", false, 0, 0, stamp);
            // Local stamps are the server instant shifted by one day either way. ID 1 has no local
            // copy, IDs 2 and 5 are older, and IDs 3 and 4 are newer.
            var older = server.AddDays(-1).ToLocalTime();
            var newer = server.AddDays(1).ToLocalTime();
            printer.Setup(p => p.GetEmxInfo(2)).Returns(Local(2, older));
            printer.Setup(p => p.GetEmxInfo(3)).Returns(Local(3, newer));
            printer.Setup(p => p.GetEmxInfo(4)).Returns(Local(4, newer));
            printer.Setup(p => p.GetEmxInfo(5)).Returns(Local(5, older));
            var absent = Result.New<EmxPrinterError, MechaParamInfoBase>(EmxPrinterError.NotFound, null);
            var present = Result.New<EmxPrinterError, MechaParamInfoBase>(EmxPrinterError.NoError, new Mock<MechaParamInfoBase>().Object);
            // Inclusive ranges: IDs 1 to 3 are missing from the printer, and IDs 4 and 5 are on
            // it.
            printer.Setup(p => p.GetMechaParamInfoOnPrinterAsync(It.IsInRange(1u, 3u, Moq.Range.Inclusive))).ReturnsAsync(absent);
            printer.Setup(p => p.GetMechaParamInfoOnPrinterAsync(It.IsInRange(4u, 5u, Moq.Range.Inclusive))).ReturnsAsync(present);

            var search = new MediaSearchUseCase(accessor.Object);
            // Search before InitializeAsync reports NetworkError.
            Assert.Equal(MediaSearchErrors.NetworkError, await search.Search(printer.Object, RegionTypes.Global, null, null, null, null, 100, 0));
            await search.InitializeAsync(null);
            Assert.Equal(MediaSearchErrors.NoError, await search.Search(printer.Object, RegionTypes.Global, null, null, null, null, 100, 0));
            // ID 1 has no local copy, so it is NotAcquired. IDs 2 and 5 have an older copy, so
            // they are UpdateAvailable whether or not the printer has them. ID 3 is newer but not
            // on the printer, so it is NotRegistered. ID 4 is newer and on the printer, so it is
            // Registered.
            Assert.Equal(new[] { SearchRecordStatusType.NotAcquired, SearchRecordStatusType.UpdateAvailable, SearchRecordStatusType.NotRegistered, SearchRecordStatusType.Registered, SearchRecordStatusType.UpdateAvailable },
                search.Results.Select(r => r.Status).ToArray());

            // A printer that cannot be asked aborts the page.
            printer.Setup(p => p.GetMechaParamInfoOnPrinterAsync(4)).ReturnsAsync(Result.New<EmxPrinterError, MechaParamInfoBase>(EmxPrinterError.PrinterConnection, null));
            Assert.Equal(MediaSearchErrors.PrinterConnectionError, await search.Search(printer.Object, RegionTypes.Global, null, null, null, null, 100, 0));
        }
    }
}
