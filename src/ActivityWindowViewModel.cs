/*
 * Turns tray progress notifications into colored lines in the activity window's feedback text.
 * LogProgressNotification drops log-only events and prefixes each message with its source. It then
 * asks SameAsLastErrorMessage whether a repeated error should be suppressed, maps the notification
 * color to a brush color and appends the line, adding a timestamped hint for errors. The feedback
 * target arrives later through Init, and ClearCommand empties it.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Brimerel.Agent.Shell.Services.Logging;
using BrimerelFisher.UXLibrary.Common;

namespace Brimerel.Agent.Shell
{
    internal class ActivityWindowViewModel : ViewModelBase, ITrayLogSink
    {
        /// <summary>
        /// Identical consecutive errors are shown for the first occurrence plus seven repeats; from
        /// the ninth in a row they are dropped.
        /// </summary>
        private const int MaxCountSameError = 7;

        private SmartFeedback _feedback;
        private string _lastErrorMsg;
        private int _sameErrorMsgCount;

        public ICommand ClearCommand { get; }

        public ActivityWindowViewModel()
        {
            ClearCommand = new DelegateCommand(ClearCommandExecute);
        }

        public void Init(SmartFeedback feedback)
        {
            _feedback = feedback;
        }

        public void LogProgressNotification(NotifyEventArgs notifyEventArgs)
        {
            if (notifyEventArgs.Color == ProgressNotifyColor.LogOnly)
            {
                return;
            }

            // The duplicate check runs on this text before the time suffix is added, so the same
            // error at different times still counts as a repeat.
            string msg = $"[{notifyEventArgs.EventSource}] {notifyEventArgs.Message}";

            if (SameAsLastErrorMessage(notifyEventArgs.Color, msg))
            {
                return;
            }

            // Black, and any color without a case below, stays black.
            Color color = Colors.Black;

            switch (notifyEventArgs.Color)
            {
                case ProgressNotifyColor.Error:
                    color = Colors.Red;
                    break;

                case ProgressNotifyColor.Warning:
                    color = Colors.DarkOrange;
                    break;

                case ProgressNotifyColor.Gray:
                    color = Colors.Gray;
                    break;

                case ProgressNotifyColor.Blue:
                    color = Colors.Blue;
                    break;

                case ProgressNotifyColor.Purple:
                    color = Colors.Purple;
                    break;
            }

            string errSuffix = null;
            if (notifyEventArgs.Color == ProgressNotifyColor.Error)
            {
                errSuffix = ". See log at " + DateTime.Now.ToString("HH:mm:ss");
            }

            // Until Init supplies a target, lines are discarded.
            _feedback?.Text(msg + errSuffix + "\n", null, color);
        }

        private void ClearCommandExecute(object para)
        {
            _feedback.Clear();
        }

        /// <summary>
        /// Tracks runs of identical error text. Black, Gray, Blue and Purple messages end a run,
        /// while Warning and other colors leave it untouched. Example: errors A, A, A... get counts
        /// 0, 1, ..., 7 and are shown; the ninth A makes the count 8 and is suppressed.
        /// </summary>
        private bool SameAsLastErrorMessage(ProgressNotifyColor notifyColor, string currMsg)
        {
            switch (notifyColor)
            {
                case ProgressNotifyColor.Black:
                case ProgressNotifyColor.Gray:
                case ProgressNotifyColor.Blue:
                case ProgressNotifyColor.Purple:
                    _lastErrorMsg = null;
                    return false;
                case ProgressNotifyColor.Error:
                    if (currMsg != null && currMsg.Equals(_lastErrorMsg))
                    {
                        _sameErrorMsgCount++;
                        if (_sameErrorMsgCount > MaxCountSameError)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        _sameErrorMsgCount = 0;
                        _lastErrorMsg = currMsg;
                    }

                    return false;
                default:
                    return false;
            }
        }
    }
}
