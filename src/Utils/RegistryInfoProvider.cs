/*
 * Reads the Almanac ApplicationPath from the 32-bit registry view under HKLM and returns its
 * folder, e.g. "C:\App\a.exe" in quotes gives C:\App; a missing key or value gives null.
 */
using System.IO;
using Microsoft.Win32;

namespace Brimerel.Agent.Shell.Utils
{
    internal class RegistryInfoProvider
    {
        public const string AlmanacRootSection = @"SOFTWARE\WOW6432Node\Brimerel Scientific\Installed Version Info\Almanac";

        public string GetAlmanacRootPath()
        {
            using (var localMachineSubKey = Registry.LocalMachine.OpenSubKey(AlmanacRootSection))
            {
                var customPath = localMachineSubKey?.GetValue("ApplicationPath")?.ToString().Trim('"');
                return customPath == null ? null: Path.GetDirectoryName(customPath);
            }
        }
    }
}
