/*
 * Passes WPF startup and exit to a ShellBootStrap made with this App: its startup runs after the
 * base handler, and its exit runs before it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Brimerel.Agent.Shell
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// Hands startup and exit to ShellBootStrap.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class App : Application
    {
        private readonly IApplicationSurrogate _surrogate;

        public App()
        {
            // Built in the constructor, so it exists before any startup event arrives.
            _surrogate = new ShellBootStrap(this);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _surrogate.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _surrogate.OnExit(e);
            base.OnExit(e);
        }
    }
}
