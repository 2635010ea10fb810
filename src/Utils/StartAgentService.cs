/*
 * Starts the Almanac agent Windows service when it is neither running nor starting, by launching a
 * restart utility found in the install folder read from the registry by the constructor. The
 * utility is started elevated through the shell, and Start throws when the utility file is
 * missing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.ServiceProcess;
using Brimerel.Agent.Shell.Services.Logging;

namespace Brimerel.Agent.Shell.Utils
{
    [ExcludeFromCodeCoverage]
    internal class StartAgentService : IStartAgentService
    {
        /// <summary>
        /// Used both as the service name and as a process name.
        /// </summary>
        private static string AgentServiceName = "Brimerel.AlmanacAgent.Service";
        private static string AgentServiceRestartName = "Brimerel.Agent.ServiceRestart.exe";
        private ITrayLogger _logger;
        /// <summary>
        /// Read once at construction and never refreshed; null when the registry entry is missing.
        /// </summary>
        private string _servicePath;

        public StartAgentService(ITrayLogger logger)
        {
            _logger = logger;

            var registryInfoProvider = new RegistryInfoProvider();
            _servicePath = registryInfoProvider.GetAlmanacRootPath();
        }

        public void Start()
        {
            // Reading Status throws InvalidOperationException when no service with this name is
            // installed, so Start then fails before looking for the utility.
            using (var sc = new ServiceController(AgentServiceName))
            {
                if ((sc.Status == ServiceControllerStatus.Running) || (sc.Status == ServiceControllerStatus.StartPending))
                {
                    _logger.LogNotify("Tray", "Agent service is already running");
                    return;
                }

                _logger.LogNotify("Tray", $"Agent service status: {sc.Status}, running restart utility ...");
            }

            // Without an install folder in the registry there is no utility to find.
            var sourcePath = _servicePath == null ? null : Path.Combine(_servicePath, AgentServiceRestartName);
            // File.Exists returns false for a null path, so a missing install folder also ends in
            // this exception.
            if (!File.Exists(sourcePath))
            {
                _logger.LogNotify("Tray", "RestartUtilityFile not working");
                throw new Exception($"Agent Service restart utility not found at '{sourcePath}'");
            }

            // UseShellExecute is required for the runas verb, which makes Windows ask for
            // elevation; disposing the Process object afterwards releases only the handle and
            // leaves the utility running.
            using (var process = new Process
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = sourcePath,
                    UseShellExecute = true,
                    Verb = "runas",
                    CreateNoWindow = true
                }
            })
            {
                process.Start();
            }
        }

        private void WarnIfAgentServiceExeNotRunning()
        {
            try
            {
                // Looks for running processes named after the service; none found is logged as an
                // error, and a lookup failure is logged instead of thrown.
                var exe = Process.GetProcessesByName(AgentServiceName);
                if (exe.Length == 0)
                {
                    var message = $"'{AgentServiceName}' windows service is not running";
                    _logger.LogError("Startup", null, message);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Startup", ex);
            }
        }
    }
}
