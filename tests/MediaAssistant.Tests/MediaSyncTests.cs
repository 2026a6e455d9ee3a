using System;
using System.IO;
using System.Threading.Tasks;
using MediaAssistant.Printers.Services.MediaSyncService;
using Xunit;

namespace MediaAssistant.Tests
{
    // The spooler stand-in (stubs/native/driverstub.c, loaded as winspool.drv) reports the folder
    // named by MA_DRIVER_STUB_DIR as the driver directory; stubs/native/Makefile fills
    // <output>/driverstub with the driver's DRIVER.VIF and the conversion tool stand-in 3/EMXConv.exe,
    // which appends its arguments to convert.log there and exits with MA_DRIVER_STUB_TOOL_EXIT.
    public class MediaSyncTests : IDisposable
    {
        private static readonly string DriverDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "driverstub");
        private static readonly string ToolLog = Path.Combine(DriverDir, "convert.log");

        public MediaSyncTests()
        {
            Environment.SetEnvironmentVariable("MA_DRIVER_STUB_DIR", DriverDir);
            File.Delete(ToolLog);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MA_DRIVER_STUB_DIR", null);
            Environment.SetEnvironmentVariable("MA_DRIVER_STUB_TOOL_EXIT", null);
        }

        [Fact]
        public async Task SyncMediaAsyncFailsWhenTheToolExitsNonzero()
        {
            Environment.SetEnvironmentVariable("MA_DRIVER_STUB_TOOL_EXIT", "2");
            var service = new MediaSyncServiceFactory().Create("Stub Printer 1");
            Assert.False(await service.SyncMediaAsync());
            Assert.True(File.Exists(ToolLog));
        }

        [Fact]
        public void FactoryReturnsNullWhenTheDriverHasNoTool()
        {
            var emptyDriverDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ma-driver-" + Path.GetRandomFileName())).FullName;
            Environment.SetEnvironmentVariable("MA_DRIVER_STUB_DIR", emptyDriverDir);
            Assert.Null(new MediaSyncServiceFactory().Create("Stub Printer 1"));
        }
    }
}
