/*
 * Code-behind for the tray view: a left click on the tray icon restores the main window by running
 * the view model's RestoreCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Brimerel.Agent.Shell
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void TaskbarIcon_OnTrayLeftMouseDown(object sender, RoutedEventArgs e)
        {
            // Expects DataContext to be a MainWindowViewModel.
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            vm.RestoreCommand.Execute(null);
        }
    }
}
