/*
 * Carries one notification's text, source, color and optional script-side error to the tray log
 * handlers.
 */
namespace Brimerel.Agent.Shell.Services.Logging
{
    class NotifyEventArgs
    {
        public string Message { get; set; }
        public string EventSource { get; set; }
        public ProgressNotifyColor Color { get; set; }
        public TrayError Exception { get; set; }
    }
}
