/*
 * Error details deserialized from script JSON; ToString puts a fixed label in front of the
 * message.
 */
namespace Brimerel.Agent.Shell.Services.Logging
{
    public class TrayError
    {
        public string Message { get; set; }

        public override string ToString()
        {
            return "','Exception:':'" + Message;
        }
    }
}
