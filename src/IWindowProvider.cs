/*
 * Supplies the shell's main and activity windows, and binds the activity window to its view model.
 */
using System.Windows;

namespace Brimerel.Agent.Shell
{
    interface IWindowProvider
    {
        Window GetMainWindow();

        Window GetActivityWindow();

        void SetupActivityWindow(ActivityWindowViewModel activityWindowViewModel);
    }
}
