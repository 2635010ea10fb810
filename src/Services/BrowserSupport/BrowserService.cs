/*
 * Wraps a CefSharp browser behind IBrowserService and a CefSharp-free JavascriptResponse, so view
 * models can navigate, reload, bind .NET objects for page script and run script. Navigate and
 * Reload act only when the wrapped browser is a ChromiumWebBrowser. Script calls act only when the
 * main frame can run JavaScript. The action set through SetLoadedActions is marshalled onto the
 * WPF dispatcher thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using CefSharp.Wpf;

namespace Brimerel.Agent.Shell.Services.BrowserSupport
{
    public interface IBrowserService
    {
        void Reload();

        void Navigate(string address);

        void SetLoadedActions(Action loadedAction);

        void RegisterAsyncJsObject(string name, object objectToBind);

        void RegisterJsObject(string name, object objectToBind);

        Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args);

        void ExecuteScriptAsync(string methodName, params object[] args);
    }

    [ExcludeFromCodeCoverage]
    public class JavascriptResponse
    {
        public string Message { get; set; }

        public object Result { get; set; }

        public bool Success { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class BrowserService : IBrowserService
    {
        private IWebBrowser _browser;

        private Action _loadedAction;

        public BrowserService(IWebBrowser browser)
        {
            _browser = browser;
        }

        public void SetLoadedActions(Action loadedAction)
        {
            _loadedAction = loadedAction;
            // Each call adds another FrameLoadEnd handler, and every handler runs whichever action
            // was set last.
            _browser.FrameLoadEnd += BrowserFrameLoadEnd;
        }

        private void BrowserFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // CefSharp raises FrameLoadEnd off the WPF UI thread; Invoke runs the action
            // synchronously on the application dispatcher so it can touch WPF objects.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _loadedAction();
            });
        }

        /// <summary>
        /// Reload(true) ignores the cache; nothing happens when the wrapped browser is some other
        /// IWebBrowser.
        /// </summary>
        public void Reload()
        {
            (_browser as ChromiumWebBrowser)?.Reload(true);
        }

        public void Navigate(string address)
        {
            var chromiumWebBrowser = _browser as ChromiumWebBrowser;
            if (chromiumWebBrowser != null)
            {
                chromiumWebBrowser.Address = address;
            }
        }

        public void RegisterAsyncJsObject(string name, object objectToBind)
        {
            _browser.RegisterAsyncJsObject(name, objectToBind);
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            _browser.RegisterJsObject(name, objectToBind);
        }

        public async Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args)
        {
            if (_browser.CanExecuteJavascriptInMainFrame)
            {
                CefSharp.JavascriptResponse res = await _browser.EvaluateScriptAsync(methodName, args);
                return new JavascriptResponse
                {
                    Result = res.Result,
                    Message = res.Message,
                    Success = res.Success
                };
            }

            // When script cannot run, an empty response comes back: Success false, Result and
            // Message null.
            return new JavascriptResponse();
        }

        public void ExecuteScriptAsync(string methodName, params object[] args)
        {
            // Fire-and-forget: nothing is returned, and the call is skipped silently when the main
            // frame cannot run JavaScript.
            if (_browser.CanExecuteJavascriptInMainFrame)
            {
                _browser.ExecuteScriptAsync(methodName, args);
            }
        }
    }
}
