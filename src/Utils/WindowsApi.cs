/*
 * P/Invoke declarations for User32 functions that show windows and bring them to the foreground;
 * window handles and process ids are passed as int.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Brimerel.Agent.Shell.Utils
{
    [ExcludeFromCodeCoverage]
    public static class WindowsApi
    {
        /// <summary>
        /// Standard show-window commands: show, and restore from minimized.
        /// </summary>
        public const int SHOWWINDOW_SHOW = 5;

        public const int SHOWWINDOW_RESTORE = 9;

        [DllImport("User32.dll")]
        public static extern int SetForegroundWindow(int hwnd);

        [DllImport("User32.dll")]
        public static extern int AllowSetForegroundWindow(int processId);

        [DllImport("User32")]
        public static extern int ShowWindow(int hwnd, int cmdShow);

        [DllImport("User32")]
        public static extern int ShowWindowAsync(int hwnd, int cmdShow);
    }
}
