/*
 * Owns the activity window: SetupActivityWindow creates it centered on screen, wraps its
 * FlowParagraph in a SmartFeedback handed to the view model's Init, and binds the view model as
 * its DataContext.
 */
using BrimerelFisher.UXLibrary.Common;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Brimerel.Agent.Shell
{
    internal class WindowProvider : IWindowProvider
    {
        private ActivityWindow _activityWindow;

        /// <summary>
        /// Null until SetupActivityWindow runs; each setup call replaces the window.
        /// </summary>
        public Window GetActivityWindow()
        {
            return _activityWindow;
        }

        [ExcludeFromCodeCoverage]
        public Window GetMainWindow()
        {
            return Application.Current?.MainWindow;
        }

        public void SetupActivityWindow(ActivityWindowViewModel activityWindowViewModel)
        {
            _activityWindow = new ActivityWindow();
            _activityWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            SmartFeedback feedback = new SmartFeedback(_activityWindow.FlowParagraph, null, null, null, null, 150);
            activityWindowViewModel.Init(feedback);

            _activityWindow.DataContext = activityWindowViewModel;
        }
    }
}
