using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Brimerel.Agent.Shell
{
    /// <summary>
    /// Interaction logic for ActivityWindow.xaml
    /// Shows the activity feed; it lives as long as the program, so closing it only hides it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ActivityWindow : Window
    {
        public ActivityWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
