// Stand-in for CefSharp: what the shell asks of a browser.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser
    {
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        bool CanExecuteJavascriptInMainFrame { get; }

        void RegisterAsyncJsObject(string name, object objectToBind);

        void RegisterJsObject(string name, object objectToBind);

        Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args);

        void ExecuteScriptAsync(string methodName, params object[] args);
    }

    /// <summary>
    /// CefSharp's version carries the frame, URL and status; this stub carries nothing.
    /// </summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
    }

    public class JavascriptResponse
    {
        public string Message { get; set; }

        public object Result { get; set; }

        public bool Success { get; set; }
    }
}
