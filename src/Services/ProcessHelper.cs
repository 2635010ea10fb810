/*
 * Starts a process from a path or URL behind an interface, so callers such as the file and link
 * proxies can be given a substitute.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Brimerel.Agent.Shell.Services
{
    public interface IProcessHelper
    {
        Process Start(string path);
    }

    [ExcludeFromCodeCoverage]
    class ProcessHelper : IProcessHelper
    {
        public Process Start(string path)
        {
            return Process.Start(path);
        }
    }
}
