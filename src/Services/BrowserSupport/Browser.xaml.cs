/*
 * Hosts the embedded Chromium control. The constructor configures the control and wraps it in a
 * BrowserService. Whenever the data context changes, that service is handed to the new context if
 * the context implements ISupportBrowserService. The Loaded and Unloaded handlers only write to
 * the console.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CefSharp;

namespace Brimerel.Agent.Shell.Services.BrowserSupport
{
    [ExcludeFromCodeCoverage]
    public partial class Browser : UserControl
    {
        private IBrowserService _browserService;

        public Browser()
        {
            InitializeComponent();
            CefBrowser.Loaded += CefBrowser_Loaded;
            CefBrowser.Unloaded += CefBrowser_Unloaded;
            // The application cache is turned off before the service wraps the control.
            CefBrowser.BrowserSettings = new BrowserSettings() { ApplicationCache = CefState.Disabled };
            // One service instance lives as long as this control and is handed to every later data
            // context.
            _browserService = new BrowserService(CefBrowser);
        }

        private void CefBrowser_Unloaded(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("Unloaded");
        }

        private void CefBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("Loaded");
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as ISupportBrowserService)?.SetBrowserService(_browserService);
        }
    }
}
