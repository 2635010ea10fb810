/*
 * Drives the tray main window and bridges it to the hosted browser page. The constructor only
 * creates the commands and stores the injected services. SetBrowserService must then run: it
 * connects page-side proxies whose events call back into these commands, fans log notifications
 * out to the tray logger and a new activity window view model, and builds the activity window.
 * Commands that touch windows marshal onto the UI dispatcher through SafeInvoke, while restarting
 * the agent service runs on a background task. Dispose detaches the two log handlers added in
 * SetBrowserService.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Serilog;
using Brimerel.Agent.Shell.Services;
using Brimerel.Agent.Shell.Services.BrowserSupport;
using Brimerel.Agent.Shell.Services.DialogService;
using Brimerel.Agent.Shell.Services.Ipc;
using Brimerel.Agent.Shell.Services.Logging;
using Brimerel.Agent.Shell.Utils;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace Brimerel.Agent.Shell
{
    internal class MainWindowViewModel : ViewModelBase, ISupportBrowserService, IDisposable
    {
        /// <summary>
        /// Page address returned by Source for the browser to load.
        /// </summary>
        private const string WidgetUrl = "brimerel://almanac/index.html";
        private readonly ITrayLogSink _logger;
        private Func<bool> _getIsTrayUI;
        private IWindowProvider _windowProvider;
        private IBrowserService _browserService;
        private TrayLogServiceProxy _logService;
        private DialogServiceProxy _dialogServiceProxy;
        private readonly IFileSystemDialogService _fileDialogService;
        private bool _isMinimized;
        private bool _isContextMenuShown;
        private ActivityWindowViewModel _activityWindowViewModel;
        private readonly IIpcManager _ipcManager;
        private readonly IStartAgentService _startAgentService;
        public event EventHandler<EventArgs> BrowserServiceSet;

        public ICommand CloseCommand { get; }
        public ICommand MinimizeCommand { get; }
        public ICommand RestoreCommand { get; }
        public ICommand ShowActivityWindowCommand { get; }
        public ICommand ShowFileDialogCommand { get; }
        public ICommand ShowFolderDialogCommand { get; }
        public ICommand RestartAgentServiceCommand { get; }
        public ICommand ReloadCommand { get; }
        public bool IsMinimized
        {
            get
            {
                return _isMinimized;
            }
            set
            {
                _isMinimized = value;
                OnPropertyChanged(nameof(IsMinimized));
            }
        }

        public bool IsContextMenuShown
        {
            get
            {
                return _isContextMenuShown;
            }
            set
            {
                _isContextMenuShown = value;
                OnPropertyChanged(nameof(IsContextMenuShown));
            }
        }

        public MainWindowViewModel(
            ITrayLogSink trayUiLogger,
            IFileSystemDialogService fileDialogService,
            IWindowProvider windowProvider,
            IIpcManager ipcManager,
            IStartAgentService startAgentService)
        {
            IsMinimized = true;  // Tray UI Starts out minimized
            _getIsTrayUI = () => IsTrayUI;

            CloseCommand = new DelegateCommand(CloseCommandExecute);
            MinimizeCommand = new DelegateCommand(MinimizeCommandExecute);
            RestoreCommand = new DelegateCommand(RestoreCommandExecute);
            ShowFileDialogCommand = new DelegateCommand(ShowFileDialogCommandExecute);
            ShowFolderDialogCommand = new DelegateCommand(ShowFolderDialogCommandExecute);
            ShowActivityWindowCommand = new DelegateCommand(ShowActivityWindowCommandExecute);
            RestartAgentServiceCommand = new DelegateCommand(RestartAgentServiceCommandExecute);
            ReloadCommand = new DelegateCommand(ReloadCommandExecute);
            _logger = trayUiLogger;
            _fileDialogService = fileDialogService;
            _windowProvider = windowProvider;
            _startAgentService = startAgentService;

            _ipcManager = ipcManager;
        }

        public string Source
        {
            get
            {
                return WidgetUrl;
            }
        }

        public bool IsTrayUI
        {
            get { return true; }
        }

        /// <summary>
        /// Must be called once the browser exists and before Reload, RestartAgentService, Minimize
        /// or ShowActivityWindow run, since those use the browser service, log proxy or activity
        /// window set up here.
        /// </summary>
        public void SetBrowserService(IBrowserService browserService)
        {
            _browserService = browserService;
            // The host's client info is posted to the agent service whenever the page has loaded.
            _browserService.SetLoadedActions(_ipcManager.SendClientInfo);
            _dialogServiceProxy = new DialogServiceProxy(_browserService);

            // The dialog proxy hands in an args object and the handler fills it with the chosen
            // paths or folder, so the answer travels back through the event args.
            _dialogServiceProxy.GetSelectedFilePaths += (s, e) =>
            {
                ShowFileDialogCommandExecute(e);
            };

            _dialogServiceProxy.GetSelectedFolder += (s, e) =>
            {
                ShowFolderDialogCommandExecute(e);
            };

            HostServiceProxy hostServiceProxy = new HostServiceProxy(_browserService);

            hostServiceProxy.RestoreWindowRequested += (s, e) =>
            {
                RestoreCommand.Execute(null);
            };

            hostServiceProxy.MinimizeWindowRequested += (s, e) =>
            {
                MinimizeCommand.Execute(null);
            };

            hostServiceProxy.ExitApplicationRequested += (s, e) =>
            {
                CloseCommand.Execute(null);
            };

            hostServiceProxy.StartAgentServiceRequested += (s, e) =>
            {
                RestartAgentServiceCommand.Execute(null);
            };

            // Only a change to running reloads the page; a false value is ignored.
            hostServiceProxy.AgentServiceRunningChanged += (s, running) =>
            {
                if (running)
                {
                    ReloadCommand.Execute(null);
                }
            };

            _logService = new TrayLogServiceProxy(_browserService);
            _logService.TrayUiNotifyEvent += _logger.LogProgressNotification;

            ProcessHelper processHelper = new ProcessHelper();
            // The hyperlink and file proxy instances are not stored; they receive the injected
            // sink as ITrayLogger, which is null if the sink does not implement that interface.
            ITrayLogger trayLogger = _logger as ITrayLogger;
            _ = new HyperLinkServiceProxy(_browserService, trayLogger, processHelper);
            _ = new FileServiceProxy(_browserService, trayLogger, processHelper);

            _activityWindowViewModel = new ActivityWindowViewModel();
            // The same log event also feeds the activity window, so each notification reaches both
            // the injected tray logger and this view model.
            _logService.TrayUiNotifyEvent += _activityWindowViewModel.LogProgressNotification;
            _windowProvider.SetupActivityWindow(_activityWindowViewModel);
        }

        private void ShowFolderDialogCommandExecute(object para)
        {
            string folderName = SafeInvoke(() =>
            {
                SelectDirectoryDialogOptions options = new SelectDirectoryDialogOptions { IsNewFolderButtonShown = true };
                return _fileDialogService.ShowSelectDirectoryDialog(null, options);
            });

            // para must be a SelectedFolderArgs, otherwise the cast throws InvalidCastException;
            // FolderName receives whatever the dialog returned.
            SelectedFolderArgs args = (SelectedFolderArgs)para;
            args.FolderName = folderName;
        }

        private void ShowFileDialogCommandExecute(object para)
        {
            // Runs the multi-select open dialog on the UI thread and stores the returned array in
            // the SelectedPathsArgs passed in; para of any other type makes the cast throw.
            string[] filePaths = SafeInvoke(() => _fileDialogService.ShowFileOpenDialog(
                    null,
                    new FileOpenDialogOptions
                    {
                        Title = "Select Files to Upload",
                        IsMultipleSelectionAllowed = true
                    }));

            SelectedPathsArgs args = (SelectedPathsArgs)para;
            args.FullPathArray = filePaths;
        }

        private void CloseCommandExecute(object para)
        {
            SafeInvoke(() =>
            {
                _windowProvider.GetMainWindow().Close();
            });
        }

        private void ShowActivityWindowCommandExecute(object para)
        {
            SafeInvoke(() =>
            {
                var activityWindow = _windowProvider.GetActivityWindow();
                // When SafeInvoke ran this directly because there is no Application, the window is
                // fetched but not shown.
                if (Application.Current != null)
                {
                    activityWindow.Show();
                    activityWindow.Activate();
                }
            });
        }

        private void MinimizeCommandExecute(object para)
        {
            // Set before the dispatcher call, so the flag changes on the calling thread even
            // though the window work happens on the UI thread.
            IsMinimized = true;

            SafeInvoke(() =>
            {
                _windowProvider.GetMainWindow().Visibility = Visibility.Hidden;
                // Closing the activity window only hides it, so it can be shown again.
                _windowProvider.GetActivityWindow().Close();
            });
        }

        private void RestoreCommandExecute(object para)
        {
            SafeInvoke(() =>
            {
                // Here the flag is cleared inside the dispatched action, on the UI thread, before
                // the window is shown and activated.
                IsMinimized = false;
                Window window = _windowProvider.GetMainWindow();
                window.Show();
                window.Activate();
            });
        }

        private void ReloadCommandExecute(object para)
        {
            // A reload puts the view model back into the minimized state before the page reloads.
            IsMinimized = true;

            SafeInvoke(() =>
            {
                _browserService.Reload();
            });
        }

        private void RestartAgentServiceCommandExecute(object para)
        {
            // Runs on a thread-pool task so the caller is not blocked by the start; exceptions are
            // caught and passed to the log proxy's LogError rather than left on the task.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    _logService.LogNotify("Tray", "RestartAgentServiceCommandExecute Delegate called", ProgressNotifyColor.Blue, null);
                    _startAgentService.Start();
                }
                catch (Exception e)
                {
                    _logService.LogError("Tray", e);
                }
            });
        }

        /// <summary>
        /// Runs the action inline when there is no WPF Application or when already on its
        /// dispatcher thread; otherwise it blocks on Dispatcher.Invoke until the UI thread has run
        /// it.
        /// </summary>
        private static void SafeInvoke(Action action)
        {
            // The UI Window isn't created in the agent tests so Application.Current will be null
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                action.Invoke();
                return;
            }

            Application.Current.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Same rule as the Action overload, returning the function's result to the calling thread.
        /// </summary>
        private static T SafeInvoke<T>(Func<T> func)
        {
            // The UI Window isn't created in the agent tests so Application.Current will be null
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                return func.Invoke();
            }

            return Application.Current.Dispatcher.Invoke(func);
        }

        /// <summary>
        /// Removes the handlers SetBrowserService attached; if it never ran, _logService is null
        /// and nothing is done.
        /// </summary>
        public void Dispose()
        {
            if (_logService != null)
            {
                _logService.TrayUiNotifyEvent -= _logger.LogProgressNotification;
                _logService.TrayUiNotifyEvent -= _activityWindowViewModel.LogProgressNotification;
            }
        }
    }
}
