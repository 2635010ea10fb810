/*
 * Opens a web link from page script, through the bound object named webLinkService, by starting it
 * with the process helper and raising the started process's window. Failures are logged, not
 * thrown.
 */
using System;
using Brimerel.Agent.Shell.Resources;
using Brimerel.Agent.Shell.Services.BrowserSupport;
using Brimerel.Agent.Shell.Services.Logging;
using Brimerel.Agent.Shell.Utils;

namespace Brimerel.Agent.Shell.Services
{
    class HyperLinkServiceProxy
    {
        private readonly IBrowserService _browser;
        private readonly ITrayLogger _logger;
        private readonly IProcessHelper _processHelper;

        public HyperLinkServiceProxy(IBrowserService browser, ITrayLogger logger, IProcessHelper processHelper)
        {
            _logger = logger;
            _processHelper = processHelper;
            _browser = browser;
            _browser.RegisterAsyncJsObject("webLinkService", this);
        }

        public void LaunchWebLink(string productName, string webLink)
        {
            System.Diagnostics.Process process = null;

            try
            {
                Uri uri;
                if (!Uri.TryCreate(webLink, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    throw new ArgumentException("Only http and https links can be opened.", nameof(webLink));
                }

                // The normalized absolute form is started, not the raw input string.
                process = _processHelper.Start(uri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                // Trailing line breaks are stripped so the logged entry stays on one line; a null
                // link is logged as empty.
                webLink = webLink?.TrimEnd('\r', '\n');

                string errMsg = string.Format(ErrorStrings.WebLinkLaunchError, productName, webLink, string.Empty);

                _logger.LogError("Tray", ex, errMsg);
            }

            // Null means no new process was started, so there is no window to bring forward.
            if (process != null)
            {
                WindowsApi.SetForegroundWindow(process.MainWindowHandle.ToInt32());
                process.Dispose();
            }
        }
    }
}
