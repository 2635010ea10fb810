/*
 * Receives log notifications from page script through the bound object named trayUILogService and
 * forwards them as NotifyEventArgs to the TrayUiNotifyEvent subscriber. Script errors arrive as
 * JSON and are deserialized into TrayError. Their message is appended to the text before the event
 * is raised.
 */
using System;
using Newtonsoft.Json;
using Brimerel.Agent.Shell.Services.BrowserSupport;

namespace Brimerel.Agent.Shell.Services.Logging
{
    class TrayLogServiceProxy
    {
        private readonly IBrowserService _browser;
        public event Action<NotifyEventArgs> TrayUiNotifyEvent;

        public TrayLogServiceProxy(IBrowserService browser)
        {
            _browser = browser;
            _browser.RegisterAsyncJsObject("trayUILogService", this);
        }

        public void LogNotify(string eventSource, string message, ProgressNotifyColor notifyColor, string jsonException)
        {
            TrayError trayError = null;
            // Null or empty JSON means no error object.
            if (!string.IsNullOrEmpty(jsonException))
            {
                trayError = JsonConvert.DeserializeObject<TrayError>(jsonException);
            }
            
            RaiseNotify(eventSource, notifyColor, message, trayError);
        }

        public void LogError(string eventSource, Exception ex, string message = null)
        {
            // Errors raised from .NET code always use the Error color.
            RaiseNotify(eventSource, ProgressNotifyColor.Error, message, new TrayError{Message = ex.Message});
        }

        private void RaiseNotify(string eventSource, ProgressNotifyColor notifyColor, string message, TrayError error = null)
        {
            // Without a subscriber nothing is built or raised.
            if (TrayUiNotifyEvent != null)
            {
                if (!string.IsNullOrEmpty(error?.Message))
                {
                    // For example, "Upload failed" with error "timeout" becomes "Upload
                    // failed,error:'timeout'".
                    message = message + ",error:'" + error.Message + "'";
                }

                var notifyArgs = new NotifyEventArgs
                {
                    Message = message,
                    EventSource = eventSource,
                    Exception = error,
                    Color = notifyColor,
                };

                TrayUiNotifyEvent(notifyArgs);
            }
        }
    }
}
