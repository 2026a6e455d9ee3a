/*
 * Installs a file logger with an Info threshold as the global logger, logs one message below, at
 * and above it, and reads the file to check that only the last two were written.
 */
using System.IO;
using MediaAssistant.Core.Services.LoggerService;
using Xunit;

namespace MediaAssistant.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void FileLoggerWritesAtAndAboveThresholdOnly()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ma-log-" + Path.GetRandomFileName());
            var logger = new FileLogger(dir) { Threshold = LogLevels.Info };
            // Initialize sets the logger that GetLogger hands out, so the calls below reach this
            // file logger.
            LoggerService.Initialize(logger);
            ILogger log = LoggerService.GetLogger();
            log.Debug("below-threshold");
            log.Info("at-threshold");
            log.Error("above-threshold");
            var text = File.ReadAllText(logger.LogFilePath);
            Assert.DoesNotContain("below-threshold", text);
            Assert.Contains("at-threshold", text);
            Assert.Contains("above-threshold", text);
        }
    }
}
