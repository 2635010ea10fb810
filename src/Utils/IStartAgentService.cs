/*
 * A single parameterless Start operation for starting the agent service.
 */
namespace Brimerel.Agent.Shell.Utils
{
    interface IStartAgentService
    {
        void Start();
    }
}
