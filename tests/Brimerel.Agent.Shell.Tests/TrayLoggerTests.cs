/*
 * Checks the text and level TrayLogger gives each entry, mostly through the recording Serilog fake
 * and once through the real rolling JSON log file under CloudAgentLogPath. TrayLogServiceProxy is
 * the page's way in: its LogNotify parses any error as JSON and raises TrayUiNotifyEvent, which
 * the tests wire to LogProgressNotification.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel.Agent.Shell.Services.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brimerel.Agent.Shell.Tests
{
    public class TrayLoggerTests
    {
        private readonly RecordingSerilogLogger _serilog = new RecordingSerilogLogger();
        private readonly TrayLogger _logger;
        private readonly TrayLogServiceProxy _proxy = new TrayLogServiceProxy(new RecordingBrowserService());

        public TrayLoggerTests()
        {
            _logger = new TrayLogger(new FakeAppSettings(), _serilog);
        }

        [Fact]
        public void PageLogNotify_WithJsonError_IsWrittenToRollingJsonFile()
        {
            // A unique environment name makes the file pattern below match only this run's log
            // file.
            var environment = "Test" + Guid.NewGuid().ToString("N");
            var logger = new TrayLogger(new FakeAppSettings(environment));
            var browser = new RecordingBrowserService();
            var proxy = new TrayLogServiceProxy(browser);
            proxy.TrayUiNotifyEvent += logger.LogProgressNotification;

            proxy.LogNotify("Page", "Upload failed", ProgressNotifyColor.Error, "{\"Message\":\"disk full\"}");
            // The logger is disposed before the file is read, so the written entry can be checked.
            logger.Dispose();

            Assert.Same(proxy, browser.Registered["trayUILogService"]);
            var file = Directory.GetFiles(TrayLogger.CloudAgentLogPath(), "icagent_" + environment + "*").Single();
            var entry = JObject.Parse(File.ReadAllLines(file).Single());
            Assert.Equal("Error", (string)entry["Level"]);
            // The parsed error's Message becomes the ,error:'...' part, and the colour is appended
            // as /Error/.
            Assert.Equal("[Page] Upload failed,error:'disk full' /Error/", (string)entry["MessageTemplate"]);
            Assert.Contains("disk full", (string)entry["Exception"]);
        }

        [Fact]
        public void LogNotify_BlackHasNoLevelSuffix_OtherColoursDo()
        {
            _logger.LogNotify("Tray", "plain");
            // Black is the default and adds nothing; Blue stays at Information but adds /Blue/.
            _logger.LogNotify("Tray", "tinted", ProgressNotifyColor.Blue);

            Assert.Equal(Tuple.Create("Information", "[Tray] plain", (string)null), _serilog.Entries[0]);
            Assert.Equal(Tuple.Create("Information", "[Tray] tinted /Blue/", (string)null), _serilog.Entries[1]);
        }

        [Fact]
        public void LogProgressNotification_ErrorAndWarning_GoToTheirLevelsWithErrorText()
        {
            // Passed in directly, the message gains no error text; the TrayError's Message goes
            // only to the exception slot.
            _logger.LogProgressNotification(new NotifyEventArgs { EventSource = "Page", Message = "e", Color = ProgressNotifyColor.Error, Exception = new TrayError { Message = "bad" } });
            _logger.LogProgressNotification(new NotifyEventArgs { EventSource = "Page", Message = "w", Color = ProgressNotifyColor.Warning, Exception = new TrayError { Message = "odd" } });

            Assert.Equal(Tuple.Create("Error", "[Page] e /Error/", "bad"), _serilog.Entries[0]);
            Assert.Equal(Tuple.Create("Warning", "[Page] w /Warning/", "odd"), _serilog.Entries[1]);
        }

        [Fact]
        public void LogError_WithoutMessage_UsesCallerName_AndWritesSourceAndLevel()
        {
            // With no message given, the calling member's name, here this test's, stands in as the
            // message.
            _logger.LogError("Tray", new InvalidOperationException("broken"));

            Assert.Equal(Tuple.Create("Error", "[Tray] LogError_WithoutMessage_UsesCallerName_AndWritesSourceAndLevel,error:'broken' /Error/", "broken"), _serilog.Entries.Single());
        }

        [Fact]
        public void ProxyLogNotify_EmptyErrorSkipsParsing_InvalidJsonThrowsBack()
        {
            _proxy.TrayUiNotifyEvent += _logger.LogProgressNotification;

            // An empty error string is not parsed, so no error text is added; text that is not
            // JSON makes LogNotify throw a JsonException.
            _proxy.LogNotify("Page", "m", ProgressNotifyColor.Warning, string.Empty);

            Assert.Equal("[Page] m /Warning/", _serilog.Entries.Single().Item2);
            Assert.ThrowsAny<JsonException>(() => _proxy.LogNotify("Page", "m", ProgressNotifyColor.Error, "not json"));
        }

        [Fact]
        public void ProxyLogNotify_WithoutSubscriber_IsDropped()
        {
            // With no handler on TrayUiNotifyEvent the entry is dropped without an exception.
            Assert.Null(Record.Exception(() => _proxy.LogNotify("Page", "m", ProgressNotifyColor.Error, "{\"Message\":\"x\"}")));
        }
    }
}
