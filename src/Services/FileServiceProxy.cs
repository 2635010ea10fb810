/*
 * Opens a folder chosen by page script, through the bound object named fileService, by starting it
 * with the process helper. It then brings the started process's main window to the front. Any
 * failure, including a missing folder, is logged rather than thrown to the caller.
 */
using System;
using System.IO;
using Brimerel.Agent.Shell.Resources;
using Brimerel.Agent.Shell.Services.BrowserSupport;
using Brimerel.Agent.Shell.Services.Logging;
using Brimerel.Agent.Shell.Utils;

namespace Brimerel.Agent.Shell.Services
{
    class FileServiceProxy
    {
        private readonly IBrowserService _browser;
        private readonly ITrayLogger _logger;
        private readonly IProcessHelper _processHelper;

        public FileServiceProxy(IBrowserService browser, ITrayLogger logger, IProcessHelper processHelper)
        {
            _logger = logger;
            _processHelper = processHelper;
            _browser = browser;
            _browser.RegisterAsyncJsObject("fileService", this);
        }

        public void OpenWindowsExplorerPath(string productName, string path)
        {
            System.Diagnostics.Process process = null;
            try
            {
                // Relative paths resolve against the current directory; null or malformed paths
                // throw here and are logged.
                var fullPath = Path.GetFullPath(path);
                if (!Directory.Exists(fullPath))
                {
                    throw new DirectoryNotFoundException(fullPath);
                }

                process = _processHelper.Start(fullPath);
            }
            catch (Exception ex)
            {
                string message = string.Format(
                    ErrorStrings.PathError,
                    path,
                    string.Empty);

                _logger.LogError("Tray", ex, message);
            }

            // Process.Start can return null when no new process was started, and then there is no
            // window to raise.
            if (process != null)
            {
                WindowsApi.SetForegroundWindow(process.MainWindowHandle.ToInt32());
                process.Dispose();
            }
        }
    }
}
