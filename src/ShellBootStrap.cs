/*
 * Boots the WPF tray agent: OnStartup moves the process into a shared working folder, hooks the
 * global exception handlers, starts CefSharp with an optional local scheme for the widget files,
 * then creates the logger and IPC manager and stops if another copy of the process keeps running.
 * Only after that check passes does it build the Autofac container, resolve the singleton view
 * model and show the main window. The container, the logger and the Application object are shared
 * by the event handlers, and ExitApp disposes the container, shuts CEF down and then shuts the
 * application down, always on the UI thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using CefSharp;
using CefSharp.SchemeHandler;
using Microsoft.Win32;
using Brimerel.Agent.Shell.Services;
using Brimerel.Agent.Shell.Services.Ipc;
using Brimerel.Agent.Shell.Services.Logging;
using Brimerel.Agent.Shell.Utils;
using BrimerelFisher.UXLibrary.Common.Services;
using Application = System.Windows.Application;
using Process = System.Diagnostics.Process;

namespace Brimerel.Agent.Shell
{
    /// <summary>
    /// Holds the tray agent's process-wide state; after construction, OnStartup and OnExit are its
    /// only public entry points.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ShellBootStrap : IApplicationSurrogate
    {
        /// <summary>
        /// Also used as the caption and text of every message box shown here.
        /// </summary>
        public const string ApplicationName = "BrimerelFisher Almanac Agent";
        /// <summary>
        /// Stays null until OnStartup creates it after CEF starts, which is why the
        /// unhandled-exception path calls it with a null-conditional.
        /// </summary>
        private TrayLogger _logger;
        /// <summary>
        /// Stays null until the single-instance check passes, so ExitApp disposes it with a
        /// null-conditional when exit comes earlier.
        /// </summary>
        private IContainer _container;

        private Application App { get; }

        public ShellBootStrap(Application application)
        {
            App = application;
        }

        public void OnStartup(StartupEventArgs e)
        {
            // Runs first so that relative file paths used by later steps resolve against the
            // shared working folder.
            SetWorkingDirectory();

            // Hooked before CEF and the logger exist so that failures in those steps still end in
            // a message box.
            SetupUnhandledExceptionHandlers();

            var appSettings = new AppSettings();

            // CefSharp requires Cef.Initialize before any browser exists, so this runs before any
            // window is created.
            CefInitialization(appSettings);

            _logger = new TrayLogger(appSettings);
            var ipcManager = new IpcManager(_logger);
            // When another copy keeps running, the check has already called ExitApp, so startup
            // returns here without a container or window.
            if (!EnsureSingleInstanceByProcess(ipcManager)) return;

            _container = SetupDI(_logger, ipcManager);


            // The view model is registered as a singleton, so OnPowerChange later resolves this
            // same instance.
            var viewModel = _container.Resolve<MainWindowViewModel>();
            var trayControl = new MainWindow();
            App.MainWindow = trayControl;
            trayControl.DataContext = viewModel;
            trayControl.Show();

            // Subscribed last so that power events never arrive before the container exists.
            SystemEvents.PowerModeChanged += OnPowerChange;
        }


        public void OnExit(ExitEventArgs e)
        {
            ExitApp();
        }

        private IContainer SetupDI(TrayLogger logger, IpcManager ipcManager)
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<WindowProvider>().As<IWindowProvider>().SingleInstance();
            builder.RegisterType<StartAgentService>().As<IStartAgentService>().SingleInstance();
            builder.RegisterType<FileSystemDialogService>().As<IFileSystemDialogService>().SingleInstance();
            builder.RegisterType<MainWindowViewModel>().AsSelf().SingleInstance();
            // The one logger object is exposed under both logging interfaces, and the same IPC
            // manager used by the single-instance check is shared with resolved services.
            builder.RegisterInstance(logger).As<ITrayLogSink>().As<ITrayLogger>();
            builder.RegisterInstance(ipcManager).As<IIpcManager>().SingleInstance();
            return builder.Build();
        }

        private void SetupUnhandledExceptionHandlers()
        {
            App.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // The "as" cast yields null when ExceptionObject is not an Exception; this event
            // cannot stop the process from terminating.
            var ex = unhandledExceptionEventArgs?.ExceptionObject as Exception;
            HandleUnhandledErrors(ex);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandleUnhandledErrors(e.Exception);
            // Marking it handled keeps the dispatcher running, so the app survives a UI-thread
            // exception once the message box is closed.
            e.Handled = true;
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            HandleUnhandledErrors(unobservedTaskExceptionEventArgs.Exception);
        }

        private void HandleUnhandledErrors(Exception ex)
        {
            // The full exception chain is logged before it is unwrapped for display.
            _logger?.LogError("Unhandled exception", ex);

            // Walks to the innermost exception so the box shows the root cause, e.g. a
            // TargetInvocationException wrapping an IOException displays the IOException.
            while (ex?.InnerException != null)
            {
                ex = ex.InnerException;
            }

            MessageBox.Show($"Error:\n{ex}", $"Unexpected exception. {ApplicationName}", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void CefInitialization(IAppSettings appSettings)
        {
            // For example, "9222" gives port 9222; "abc" counts as present but fails to parse, so
            // 8089 is used; a blank value leaves remote debugging unset.
            var cefRemoteDebuggingPort = appSettings.Settings["CefRemoteDebuggingPort"];
            var hasPort = !string.IsNullOrWhiteSpace(cefRemoteDebuggingPort);
            if (!hasPort || !int.TryParse(cefRemoteDebuggingPort, out var portNumber))
            {
                portNumber = 8089;
            }
            
            // This global flag is set before Cef.Initialize so that browsers created later use the
            // legacy binding mode.
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            var cefSettings = new CefSettings()
            {
                CachePath = string.Empty
            };

            if (hasPort)
            {
                cefSettings.RemoteDebuggingPort = portNumber;
            }
            cefSettings.LogSeverity = LogSeverity.Warning;

            // Null when building the scheme throws, in which case CEF starts without the brimerel
            // scheme.
            var almanacScheme = GetAlmanacScheme(appSettings);
            if (almanacScheme != null)
            {
                cefSettings.RegisterScheme(almanacScheme);
            }
            Cef.Initialize(cefSettings);
        }

      

        /// <summary>
        /// Builds the custom scheme that serves the widget's static files from disk; the folder
        /// comes from settings only in the LOCAL environment.
        /// </summary>
        private static CefCustomScheme GetAlmanacScheme(IAppSettings appSettings)
        {
            try
            {
                var tfcEnvironment = appSettings.Settings["TfcEnvironment"];
                var almanacWidgetPath = appSettings.Settings["ALMANAC_WIDGET_PATH"];
                // Outside LOCAL, or when no path is configured, the fixed folder under Program
                // Files is used.
                if (tfcEnvironment != "LOCAL" || string.IsNullOrWhiteSpace(almanacWidgetPath))
                {
                    almanacWidgetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Brimerel", "InstConnectAgent", "AlmanacWidget");
                }
                else
                {
                    // A path that does not begin with a drive letter from C to Z is rebased onto
                    // the ICSMain folder that contains the running assembly.
                    if (!Regex.IsMatch(almanacWidgetPath, @"^[c-z]:", RegexOptions.IgnoreCase))
                    {
                        var popupExeLocation = Assembly.GetExecutingAssembly().Location;
                        var mainStartIndex = popupExeLocation.IndexOf("ICSMain");
                        if (mainStartIndex != -1)
                        {
                            // The "+ 7" keeps the text "ICSMain" itself; e.g. setting
                            // "..\ICSMain\widget" with the assembly at "D:\src\ICSMain\bin\a.exe"
                            // becomes "D:\src\ICSMain\widget", and a setting without "ICSMain"
                            // stays unchanged.
                            almanacWidgetPath = Regex.Replace(almanacWidgetPath, "^.*?ICSMain", popupExeLocation.Substring(0, mainStartIndex + 7));
                        }
                    }
                }

                var almanacSchemeHandler = new FolderSchemeHandlerFactory(
                    rootFolder: almanacWidgetPath,
                    schemeName: "brimerel",
                    hostName: "almanac",
                    defaultPage: "index.html",
                     fileShare: FileShare.Read// Share mode for file opening, setting this to FileShare.Read allows re-builds of the WiX install
                    );

                return new CefCustomScheme
                {
                    SchemeName = "brimerel",
                    SchemeHandlerFactory = almanacSchemeHandler
                };
            }
            catch
            {
                // Any failure, including a settings lookup, disables the scheme instead of
                // stopping startup.
                return null;
            }
        }

        /// <summary>
        /// Returns false only after it has already shut the app down; an exception during the check
        /// is logged and startup continues.
        /// </summary>
        private bool EnsureSingleInstanceByProcess(IIpcManager ipcManager)
        {
            try
            {
                var exitApp = true;
                // Timing is only logged and does not affect the result.
                MeasureUtil.Measure(() =>
                {
                    var currentProcess = Process.GetCurrentProcess();
                    // Eight checks, each failing one followed by a 500 ms sleep, so a copy that
                    // exits within about four seconds does not block this one.
                    var retries = 8;
                    for (int i = 1; i <= retries; i++)
                    {
                        if (!IsAgentTrayAlreadyRunning(currentProcess))
                        {
                            exitApp = false;
                            return;
                        }

                        Thread.Sleep(500);
                    }

                    // Asks the running copy over IPC to open its tray UI before telling the user.
                    ipcManager.SendOpenTrayUI();
                    MessageBox.Show($"{ApplicationName} is already running.", ApplicationName);
                }, el =>
                {
                    _logger.LogNotify("Startup", $"Startup STEP EnsureSingleInstanceByProcess, elapsed:{el}ms", ProgressNotifyColor.LogOnly);
                });
                if (exitApp)
                {
                    ExitApp();
                    return false;
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Tray", e, "EnsureSingleInstanceByProcess", "EnsureSingleInstanceByProcess");
            }

            return true;
        }

        private bool IsAgentTrayAlreadyRunning(Process currentProcess)
        {
            // The count includes this process, so more than one means another copy; only the
            // process name is compared.
            return Process.GetProcesses().Count(p => p.ProcessName == currentProcess.ProcessName) > 1;
        }

        private void ExitApp()
        {
            // ExitApp can be reached off the UI thread, so it re-runs itself synchronously on the
            // dispatcher, where Application.Shutdown must run.
            if (!App.Dispatcher.CheckAccess())
            {
                App.Dispatcher.Invoke(() => ExitApp());
                return;
            }
            // The container goes first, then CEF, then the application.
            _container?.Dispose();
            Cef.Shutdown();
            App.Shutdown();
        }

        private void SetWorkingDirectory()
        {
            string workingDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                "Brimerel_InstrumentAgent", "WorkingDir");

            if (!Directory.Exists(workingDirectory))
            {
                Directory.CreateDirectory(workingDirectory);
            }

            Directory.SetCurrentDirectory(workingDirectory);
        }

        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            // Resolve returns the singleton created at startup.
            var viewModel = _container.Resolve<MainWindowViewModel>();
            if (viewModel != null && e.Mode == PowerModes.Resume)
            {
                // After a resume the page is reloaded 5 seconds later from a thread-pool
                // continuation.
                Task.Delay(5000).ContinueWith(_ => { viewModel.ReloadCommand.Execute(null); });
            }

            // On every power mode change the main window is redrawn 10 seconds later, marshalled
            // to the UI thread.
            Task.Delay(10000).ContinueWith(_ =>
            {
                Application.Current.Dispatcher.Invoke(() => { Application.Current.MainWindow.InvalidateVisual(); });
            });
        }
    }
}
