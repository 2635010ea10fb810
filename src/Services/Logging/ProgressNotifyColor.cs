/*
 * Notification levels: Error and Warning map to the matching log levels, and every other value is
 * logged as information.
 */
namespace Brimerel.Agent.Shell.Services.Logging
{
    public enum ProgressNotifyColor
    {
        Black = 0,
        Error = 1,
        Warning = 2,
        Gray = 3,
        Blue = 4,
        Purple = 5,
        LogOnly = 6
    }
}
