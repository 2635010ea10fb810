// Stand-in for CefSharp: a WPF control in the place of the embedded Chromium browser. It renders
// nothing and runs no script; a new address or a reload ends in FrameLoadEnd, as a finished load
// would, once the dispatcher's current work is done.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Load()));

        private readonly Dictionary<string, object> _boundObjects = new Dictionary<string, object>();

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public BrowserSettings BrowserSettings { get; set; }

        /// <summary>
        /// No script engine runs here, so script can never be executed.
        /// </summary>
        public bool CanExecuteJavascriptInMainFrame
        {
            get { return false; }
        }

        public void Reload(bool ignoreCache)
        {
            Load();
        }

        public void RegisterAsyncJsObject(string name, object objectToBind)
        {
            _boundObjects[name] = objectToBind;
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            _boundObjects[name] = objectToBind;
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args)
        {
            throw new InvalidOperationException("This stand-in runs no script.");
        }

        public void ExecuteScriptAsync(string methodName, params object[] args)
        {
            throw new InvalidOperationException("This stand-in runs no script.");
        }

        private void Load()
        {
            Dispatcher.BeginInvoke(new Action(() => FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs())));
        }
    }
}
