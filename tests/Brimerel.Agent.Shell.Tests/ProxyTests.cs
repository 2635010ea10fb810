/*
 * Exercises the page-facing proxies against recording fakes. Each proxy registers itself with the
 * browser service under a fixed name when constructed. Link and folder opening start a process
 * only for an http or https link or an existing folder, and otherwise log an Error naming the
 * source and the link or path. Dialog and host calls are checked by what their event handlers
 * return or record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.Agent.Shell.Services;
using Brimerel.Agent.Shell.Services.BrowserSupport;
using Brimerel.Agent.Shell.Services.DialogService;
using Brimerel.Agent.Shell.Services.Logging;
using Xunit;

namespace Brimerel.Agent.Shell.Tests
{
    public class ProxyTests
    {
        private readonly RecordingBrowserService _browser = new RecordingBrowserService();
        private readonly RecordingProcessHelper _processHelper = new RecordingProcessHelper();
        private readonly RecordingSerilogLogger _serilog = new RecordingSerilogLogger();
        private readonly TrayLogger _logger;

        public ProxyTests()
        {
            // The logger writes to the recording Serilog fake, so each test can read exactly what
            // was logged.
            _logger = new TrayLogger(new FakeAppSettings(), _serilog);
        }

        [Fact]
        public void LaunchWebLink_HttpLink_StartsParsedUri()
        {
            var proxy = new HyperLinkServiceProxy(_browser, _logger, _processHelper);

            proxy.LaunchWebLink("Almanac", "HTTPS://Example.com/a b");

            Assert.Same(proxy, _browser.Registered["webLinkService"]);
            Assert.Equal(new[] { "https://example.com/a%20b" }, _processHelper.Started);
            Assert.Empty(_serilog.Entries);
        }

        /// <summary>
        /// Non-http links and relative paths are refused; the logged link loses its trailing line
        /// break, and null is logged as empty text.
        /// </summary>
        [Theory]
        [InlineData("ftp://example.com/file\r\n", "ftp://example.com/file")]
        [InlineData("docs/help.html", "docs/help.html")]
        [InlineData(null, "")]
        public void LaunchWebLink_OtherLink_IsLoggedNotStarted(string webLink, string logged)
        {
            new HyperLinkServiceProxy(_browser, _logger, _processHelper).LaunchWebLink("Almanac", webLink);

            Assert.Empty(_processHelper.Started);
            var entry = _serilog.Entries.Single();
            Assert.Equal("Error", entry.Item1);
            Assert.StartsWith($"[Tray] There was a problem attempting to reach \"Almanac\" at \"{logged}\". Please verify the configuration.,error:'", entry.Item2);
        }

        [Fact]
        public void OpenWindowsExplorerPath_ExistingFolder_StartsFullPath()
        {
            // The trailing separator is trimmed so the expected value matches the normalised path
            // the proxy starts.
            var folder = Path.GetFullPath(Path.GetTempPath()).TrimEnd(Path.DirectorySeparatorChar);
            var proxy = new FileServiceProxy(_browser, _logger, _processHelper);

            // The "sub" and ".." parts fold away, so the process helper receives the full folder
            // path rather than the text as given.
            proxy.OpenWindowsExplorerPath("Almanac", Path.Combine(folder, "sub", ".."));

            Assert.Same(proxy, _browser.Registered["fileService"]);
            Assert.Equal(new[] { folder }, _processHelper.Started);
            Assert.Empty(_serilog.Entries);
        }

        [Fact]
        public void OpenWindowsExplorerPath_MissingFolder_IsLoggedWithRawPath()
        {
            // A missing folder is not opened, and the log shows the path exactly as passed, not
            // made full.
            new FileServiceProxy(_browser, _logger, _processHelper).OpenWindowsExplorerPath("Almanac", "no/such/folder");

            Assert.Empty(_processHelper.Started);
            var entry = _serilog.Entries.Single();
            Assert.Equal("Error", entry.Item1);
            Assert.StartsWith("[Tray] There was a problem attempting to reach path \"no/such/folder\". Please verify the configuration.,error:'", entry.Item2);
        }

        [Fact]
        public void DialogService_ReturnsWhatHandlerFilledIn()
        {
            var proxy = new DialogServiceProxy(_browser);
            // The proxy raises these events and returns whatever the handlers put into the event
            // args.
            proxy.GetSelectedFilePaths += (s, e) => e.FullPathArray = new[] { "a.txt", "b.txt" };
            proxy.GetSelectedFolder += (s, e) => e.FolderName = "experiments";

            Assert.Same(proxy, _browser.Registered["dialogService"]);
            Assert.Equal(new[] { "a.txt", "b.txt" }, proxy.GetUploadFilePathSelect());
            Assert.Equal("experiments", proxy.GetFolderPathSaveExperiment());
        }

        [Fact]
        public void DialogService_WithoutHandler_ReturnsNull()
        {
            // With no handler attached the args are never filled, so both calls return null.
            var proxy = new DialogServiceProxy(_browser);

            Assert.Null(proxy.GetUploadFilePathSelect());
            Assert.Null(proxy.GetFolderPathSaveExperiment());
        }

        [Fact]
        public void HostService_PageCallsRaiseTheirEventsAndReloadReachesBrowser()
        {
            var proxy = new HostServiceProxy(_browser);
            var raised = new List<string>();
            proxy.RestoreWindowRequested += (s, e) => raised.Add("restore");
            proxy.MinimizeWindowRequested += (s, e) => raised.Add("minimize");
            proxy.ExitApplicationRequested += (s, e) => raised.Add("exit");
            proxy.StartAgentServiceRequested += (s, e) => raised.Add("restart");
            proxy.AgentServiceRunningChanged += (s, running) => raised.Add("running:" + running);

            proxy.RestoreWindow();
            proxy.MinimizeWindow();
            proxy.ExitApplication();
            // RestartAgentService raises StartAgentServiceRequested, and
            // NotifyAgentServiceRunningChanged passes its flag as the event value; Reload goes to
            // the browser service, not to an event.
            proxy.RestartAgentService();
            proxy.NotifyAgentServiceRunningChanged(true);
            proxy.NotifyAgentServiceRunningChanged(false);
            proxy.Reload();

            Assert.Same(proxy, _browser.Registered["hostService"]);
            Assert.Equal(new[] { "restore", "minimize", "exit", "restart", "running:True", "running:False" }, raised);
            Assert.Equal(1, _browser.ReloadCount);
        }

        [Fact]
        public void HostService_GetHostEnvironment_AnswersThisMachine()
        {
            // Values come from Environment for the running machine and user, with IsTrayUI true.
            var info = new HostServiceProxy(_browser).GetHostEnvironment();

            Assert.True(info.IsTrayUI);
            Assert.Equal(Environment.MachineName, info.MachineName);
            Assert.Equal(Environment.UserName, info.UserName);
            Assert.Equal(Environment.UserDomainName, info.UserDomainName);
        }
    }
}
