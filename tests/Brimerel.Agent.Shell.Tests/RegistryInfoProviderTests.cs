/*
 * Writes a quoted ApplicationPath under HKLM at AlmanacRootSection, checks the provider strips the
 * quotes and returns the executable's folder, then checks it returns null once the key is gone.
 */
using System.IO;
using Brimerel.Agent.Shell.Utils;
using Microsoft.Win32;
using Xunit;

namespace Brimerel.Agent.Shell.Tests
{
    public class RegistryInfoProviderTests
    {
        [Fact]
        public void GetAlmanacRootPath_QuotedApplicationPathGivesFolder_MissingKeyGivesNull()
        {
            var provider = new RegistryInfoProvider();
            using (var key = Registry.LocalMachine.CreateSubKey(RegistryInfoProvider.AlmanacRootSection))
            {
                key.SetValue("ApplicationPath", "\"" + Path.Combine("opt", "Almanac", "Almanac.exe") + "\"");
            }

            try
            {
                Assert.Equal(Path.Combine("opt", "Almanac"), provider.GetAlmanacRootPath());
            }
            finally
            {
                // Deleted in finally so a failed assertion leaves no key behind.
                Registry.LocalMachine.DeleteSubKeyTree(RegistryInfoProvider.AlmanacRootSection);
            }

            Assert.Null(provider.GetAlmanacRootPath());
        }
    }
}
