// Stand-in for the Vanquish framework's firmware check: the version of the firmware file shipped beside the driver
// ("VERSION=x.yy" in its first lines), compared with the module's firmware.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    public class FirmwareVersionCheck
    {
        /// <summary>Reads the firmware file beside the driver that creates the check.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FirmwareVersionCheck(string hexFileName)
        {
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), hexFileName);
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
                if (line.StartsWith("VERSION=", StringComparison.OrdinalIgnoreCase))
                    Version = line.Substring(8).Trim();
        }

        /// <summary>The shipped firmware's version, or null when no firmware file is shipped.</summary>
        public string Version { get; private set; }

        /// <summary>Tells the user when the module runs another firmware than the one shipped.</summary>
        public void CheckFirmware(string moduleVersion, IDevice device)
        {
            if (!string.IsNullOrEmpty(Version) && !string.IsNullOrEmpty(moduleVersion) && moduleVersion != Version)
                device.AuditMessage(AuditLevel.Warning, "The module's firmware " + moduleVersion + " differs from the firmware " + Version + " shipped with the driver.");
        }
    }
}
