/*
 * Shared names for the application, the local agent service endpoint and API root, and the log
 * event sources.
 */
namespace Brimerel.Agent.Shell.Utils
{
    static class TrayConstants
    {
        public const string ApplicationName = "BrimerelFisher Almanac Agent";

        public const string AgentServiceEndPoint = "http://127.0.0.1:42827";

        public const string LocalApiRoot = "agent";

        public const string EventSourceTray = "Tray";

        public const string EventSourceStartup = "Startup";
    }
}
