/*
 * Provides host details and window commands that page script reaches through the bound object
 * named hostService. HostEnvironmentInfo is a lazily created, lock-guarded single instance. Its
 * machine, OS and user values are read from Environment on every access, while its service root
 * path is read once at creation through Utils.RegistryInfoProvider. HostServiceProxy turns each
 * script call into an event for the shell to handle, except Reload, which goes straight to the
 * browser service.
 */
using System;

namespace Brimerel.Agent.Shell.Services.BrowserSupport
{
    public class HostEnvironmentInfo
    {
        private static readonly object _padlock = new object();

        private static HostEnvironmentInfo _instance = null;
        
        private bool _isTrayUi;

        private string _serviceRootPath;

        public bool IsTrayUI
        {
            get { return _isTrayUi; }
            // Only code in this assembly can change the flag; the constructor starts it as true.
            internal set { _isTrayUi = value; }
        }

        public string ServiceRootPath
        {
            get { return _serviceRootPath; }
        }

        public string MachineName
        {
            get { return Environment.MachineName; }
        }

        public string OSVersion
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public string UserDomainName
        {
            get { return Environment.UserDomainName; }
        }

        public string UserName
        {
            get { return Environment.UserName; }
        }
        
        private HostEnvironmentInfo()
        {
            _isTrayUi = true;
            Utils.RegistryInfoProvider registryInfoProvider = new Utils.RegistryInfoProvider();
            _serviceRootPath = registryInfoProvider.GetAlmanacRootPath();
        }

        public static HostEnvironmentInfo Instance
        {
            get
            {
                // The lock makes concurrent first accesses create exactly one instance.
                lock (_padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new HostEnvironmentInfo();
                    }

                    return _instance;
                }
            }
        }
    }

    public class HostServiceProxy
    {
        private IBrowserService _browser;

        public event EventHandler<bool> AgentServiceRunningChanged;

        public event EventHandler RestoreWindowRequested;

        public event EventHandler MinimizeWindowRequested;

        public event EventHandler StartAgentServiceRequested;

        public event EventHandler ExitApplicationRequested;

        public HostServiceProxy(IBrowserService browser)
        {
            _browser = browser;
            // Registration happens in the constructor, so script calls that arrive before the
            // shell subscribes to the events find no handlers and do nothing.
            browser.RegisterAsyncJsObject("hostService", this);
        }

        public HostEnvironmentInfo GetHostEnvironment()
        {
            return HostEnvironmentInfo.Instance;
        }

        public void NotifyAgentServiceRunningChanged(bool started)
        {
            AgentServiceRunningChanged?.Invoke(this, started);
        }

        public void RestoreWindow()
        {
            RestoreWindowRequested?.Invoke(this, EventArgs.Empty);
        }

        public void MinimizeWindow()
        {
            MinimizeWindowRequested?.Invoke(this, EventArgs.Empty);
        }

        public void ExitApplication()
        {
            ExitApplicationRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Script asks for a restart, but the event raised is StartAgentServiceRequested.
        /// </summary>
        public void RestartAgentService()
        {
            StartAgentServiceRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Reload()
        {
            _browser.Reload();
        }
    }
}
