// Stand-in for CefSharp: the engine settings the shell fills in before Cef.Initialize.
using System.Collections.Generic;
using CefSharp.SchemeHandler;

namespace CefSharp
{
    public enum LogSeverity
    {
        Default,
        Verbose,
        Info,
        Warning,
        Error,
        Disable
    }

    public enum CefState
    {
        Default,
        Enabled,
        Disabled
    }

    public class CefSettings
    {
        public string CachePath { get; set; }

        public int RemoteDebuggingPort { get; set; }

        public LogSeverity LogSeverity { get; set; }

        public IList<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public FolderSchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public class BrowserSettings
    {
        public CefState ApplicationCache { get; set; }
    }
}
