/*
 * Main window that hosts the browser UI. It parks itself off screen until it has been laid out,
 * then moves to the bottom right of the primary screen. Left-button drags inside the top 50-pixel
 * strip move the window, and Ctrl+Shift+Y asks the view model to show the context menu. Maximizing
 * is undone, and closing disposes the tray icon held by MainView when there is one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brimerel.Agent.Shell
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// This window is used to host the entire browser user interface
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class MainWindow : Window
    {
        private const int HeaderHeight = 50;
        private Point _startPoint;
        private bool _initialized;

        public MainWindow()
        {
            // Moves the window off screen temporarily until we can position it correctly. 
            Top = SystemParameters.PrimaryScreenHeight;

            InitializeComponent();
            Loaded += MainWindow_Loaded;
            PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDownHandler;
            PreviewMouseMove += PreviewMouseMoveHandler;
            AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyDownEvent));
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_initialized)
            {
                return;
            }

            PostLoadInit(Application.Current.MainWindow);
        }

        private void PostLoadInit(Window window)
        {
            // ApplicationIdle defers positioning until layout has finished, so ActualWidth and
            // ActualHeight hold real sizes; an exception while positioning is discarded and the
            // window stays where it is.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    try
                    {
                        PositionWindow(window);
                    }
                    catch (Exception)
                    {
                    }
                }));
        }

        /// <summary>
        /// Uses this window's rendered size with margins of 100 px from the right and 30 px from
        /// the bottom. Example: on a 1920x1080 screen, a 400x600 window gets Left 1420 and Top 450.
        /// </summary>
        private void PositionWindow(Window window)
        {
            // Primary screen width and height
            Point point = new Point(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

            // We want to position to the bottom right corner of the screen
            window.Left = point.X - ActualWidth - 100; // Most right
            window.Top = point.Y - ActualHeight - 30; // Most bottom
        }

        private void HandleKeyDownEvent(object sender, KeyEventArgs e)
        {
            // Only Ctrl+Shift+Y passes; both Ctrl and Shift must be held, while other modifiers
            // such as Alt are not checked.
            if (e.Key != Key.Y || (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != (ModifierKeys.Control | ModifierKeys.Shift))
            {
                return;
            }

            MainWindowViewModel vm = DataContext as MainWindowViewModel;

            if (vm != null)
            {
                vm.IsContextMenuShown = true;
            }
        }

        private void PreviewMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(this);
        }

        private void PreviewMouseMoveHandler(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(this);
            // Dragging starts only for moves inside the header strip with the left button held.
            // The pointer must also travel past the system drag threshold from where the press
            // began, so plain clicks there still reach their targets.
            if (mousePos.Y >= HeaderHeight || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (Math.Abs(mousePos.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(mousePos.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                ReleaseMouseCapture();
                DragMove();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (MainView.TaskBarIcon == null)
            {
                return;
            }

            MainView.TaskBarIcon.Dispose();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            // Maximizing is not supported; any maximize is immediately reverted to the normal
            // size.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DependencyObject source = e.Source as FrameworkElement;

            Window window = Window.GetWindow(source);

            window?.DragMove();
        }
    }
}
