/*
 * Lifecycle hooks an object implements to receive the WPF application's startup and exit events.
 */
using System.Windows;

namespace Brimerel.Agent.Shell
{
    public interface IApplicationSurrogate
    {
        void OnStartup(StartupEventArgs e);

        void OnExit(ExitEventArgs e);
    }
}
