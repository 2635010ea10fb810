/*
 * Notifies the local agent service over HTTP. One call asks it to open the tray UI; the other
 * posts the host environment as JSON. Both block until the POST completes and log, rather than
 * throw, any exception. Each call creates and disposes its own HttpClient.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using Brimerel.Agent.Shell.Services.BrowserSupport;
using Brimerel.Agent.Shell.Services.Logging;
using Brimerel.Agent.Shell.Utils;

namespace Brimerel.Agent.Shell.Services.Ipc
{
    interface IIpcManager
    {
        void SendClientInfo();

        void SendOpenTrayUI();
    }

    [ExcludeFromCodeCoverage]
    class IpcManager : IIpcManager
    {
        private ITrayLogger _logger;

        public IpcManager(ITrayLogger logger)
        {
            _logger = logger;
        }

        public void SendOpenTrayUI()
        {
            try
            {
                _logger.LogNotify(
                    TrayConstants.EventSourceTray, 
                    "Sending open TrayUI http call", 
                    ProgressNotifyColor.LogOnly);

                using (HttpClient httpClient = new HttpClient())
                {
                    // The URL is the agent endpoint, the API root and a fixed route, joined with
                    // slashes.
                    var url = TrayConstants.AgentServiceEndPoint + "/" + TrayConstants.LocalApiRoot + "/general/opentrayui";

                    var taskPost = httpClient.PostAsync(url, new StringContent(string.Empty));
                    // Blocking on Result makes the call synchronous, and failures arrive wrapped
                    // in an AggregateException that lands in the catch. The response is not
                    // inspected, so an HTTP error status does not reach the log.
                    var result = taskPost.Result;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(TrayConstants.EventSourceTray, ex);
            }
        }

        public void SendClientInfo()
        {
            try
            {
                _logger.LogNotify(
                    TrayConstants.EventSourceTray, 
                    "Sending client information", 
                    ProgressNotifyColor.LogOnly);

                using (HttpClient httpClient = new HttpClient())
                {
                    var url = TrayConstants.AgentServiceEndPoint + "/" + TrayConstants.LocalApiRoot + "/general/sendClientInfo";

                    // The body is the shared HostEnvironmentInfo, serialized from its public
                    // properties.
                    var taskPost = httpClient.PostAsJsonAsync(url, HostEnvironmentInfo.Instance);
                    var result = taskPost.Result;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(TrayConstants.EventSourceTray, ex);
            }
        }
    }
}
