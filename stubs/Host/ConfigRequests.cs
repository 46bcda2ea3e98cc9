// Stand-in for the drivers the project lacks: the host's own answers to what their configuration dialogs ask.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace Host
{
    /// <summary>Answers a configuration dialog's request where the project has no driver for its DriverID.</summary>
    public static class ConfigRequests
    {
        /// <summary>The folder whose files are listed as simulation (virtual mode) files; none when unset.</summary>
        public const string SimulationDirVariable = "HOST_SIMULATION_DIR";

        public static string Answer(string request)
        {
            string[] parts = request.Split('#');
            switch (parts[0])
            {
                case "ListComPorts":
                    // The serial ports of this machine, '#'-separated, as the drivers list them.
                    return string.Join("#", SerialPort.GetPortNames());
                case "GetMachineName":
                    return Environment.MachineName;
                case "GetVirtualModeFiles":
                    string dir = Environment.GetEnvironmentVariable(SimulationDirVariable);
                    return dir == null || !Directory.Exists(dir) ? "" : string.Join("#", Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
                case "IsUsedInXCalibur":
                    // "IsUsedInXCalibur#TYPE#": whether the vendor's acquisition program runs on this machine and holds the device.
                    return (Process.GetProcessesByName("XCalibur").Length > 0).ToString();
                default:
                    throw new NotSupportedException("no answer to " + request);
            }
        }
    }
}
