/*
 * Fakes for the shell's services that record calls instead of acting. The browser service records
 * what proxies register and how often Reload runs, the process helper records paths instead of
 * starting them, the app settings hold one TfcEnvironment value, and the Serilog logger records
 * each call. Tests hand these to the proxies and TrayLogger and then read the recorded lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading.Tasks;
using Brimerel.Agent.Shell.Services;
using Brimerel.Agent.Shell.Services.BrowserSupport;
using Brimerel.Agent.Shell.Services.Logging;
using Xunit;

// TrayLogger replaces Serilog's static logger on construction, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brimerel.Agent.Shell.Tests
{
    /// <summary>
    /// Records what the proxies register and ask of the browser.
    /// </summary>
    internal class RecordingBrowserService : IBrowserService
    {
        /// <summary>
        /// Keyed by the name a proxy registers under; registering the same name again replaces the
        /// entry, so tests look each proxy up by name.
        /// </summary>
        public Dictionary<string, object> Registered { get; } = new Dictionary<string, object>();

        public int ReloadCount { get; private set; }

        public void Reload()
        {
            ReloadCount++;
        }

        /// <summary>
        /// Navigation and the loaded callback do nothing here, so no page-loaded action ever runs.
        /// </summary>
        public void Navigate(string address)
        {
        }

        public void SetLoadedActions(Action loadedAction)
        {
        }

        public void RegisterAsyncJsObject(string name, object objectToBind)
        {
            Registered[name] = objectToBind;
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            Registered[name] = objectToBind;
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args)
        {
            // Every evaluation gets a blank response: Success false, with Result and Message null.
            return Task.FromResult(new JavascriptResponse());
        }

        public void ExecuteScriptAsync(string methodName, params object[] args)
        {
        }
    }

    /// <summary>
    /// Records the paths it is asked to start and starts nothing.
    /// </summary>
    internal class RecordingProcessHelper : IProcessHelper
    {
        public List<string> Started { get; } = new List<string>();

        public Process Start(string path)
        {
            Started.Add(path);
            return null;
        }
    }

    internal class FakeAppSettings : IAppSettings
    {
        public FakeAppSettings(string tfcEnvironment = null)
        {
            // The TfcEnvironment key is always present; with no argument its value is null.
            Settings = new NameValueCollection { { "TfcEnvironment", tfcEnvironment } };
        }

        public NameValueCollection Settings { get; }
    }

    /// <summary>
    /// Records each Serilog call as level, message and exception message.
    /// </summary>
    internal class RecordingSerilogLogger : TrayLogger.ISerilogLogger
    {
        /// <summary>
        /// Each tuple holds the level name, the message and the exception message; the last is null
        /// for Information or when no exception is given.
        /// </summary>
        public List<Tuple<string, string, string>> Entries { get; } = new List<Tuple<string, string, string>>();

        public void Error(string msg, Exception exception)
        {
            Entries.Add(Tuple.Create("Error", msg, exception?.Message));
        }

        public void Warning(Exception exception, string msg)
        {
            Entries.Add(Tuple.Create("Warning", msg, exception?.Message));
        }

        public void Information(string msg)
        {
            Entries.Add(Tuple.Create("Information", msg, (string)null));
        }

        public void CloseAndFlush()
        {
        }
    }
}
