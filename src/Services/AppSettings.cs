/*
 * Exposes the application's appSettings entries through an interface, so a consumer such as the
 * tray logger can be given another implementation.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Brimerel.Agent.Shell.Services
{
    interface IAppSettings
    {
        NameValueCollection Settings { get; }
    }

    [ExcludeFromCodeCoverage]
    class AppSettings : IAppSettings
    {
        public NameValueCollection Settings
        {
            get { return ConfigurationManager.AppSettings; }
        }
    }
}
