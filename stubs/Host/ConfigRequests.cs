// Stand-in for the drivers the project lacks: the host's own answers to what their configuration dialogs ask.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Xml.Linq;

namespace Host
{
    /// <summary>Answers a configuration dialog's request where the project has no driver for its DriverID.</summary>
    public static class ConfigRequests
    {
        /// <summary>The folder whose files are listed as simulation (virtual mode, demo) files; none when unset.</summary>
        public const string SimulationDirVariable = "HOST_SIMULATION_DIR";

        /// <summary>The wavelength ranges the detector offers, '#'-separated, as its driver would read them from the device.</summary>
        public const string WavelengthRangesVariable = "HOST_WAVELENGTH_RANGES";

        private static FileStream s_ConfigurationLock;
        private static bool s_OnlyConfiguration;

        public static string Answer(string request)
        {
            if (request.StartsWith("<"))
                return AnswerRequestObject(XElement.Parse(request));
            string[] parts = request.Split('#');
            switch (parts[0])
            {
                case "ListComPorts":
                    // The serial ports of this machine, '#'-separated, as the drivers list them.
                    return string.Join("#", SerialPort.GetPortNames());
                case "GetMachineName":
                    return Environment.MachineName;
                case "ListWavelengthRanges":
                    return Environment.GetEnvironmentVariable(WavelengthRangesVariable) ?? "";
                case "GetVirtualModeFiles":
                case "ListDemoFileNames":
                    string dir = Environment.GetEnvironmentVariable(SimulationDirVariable);
                    return dir == null || !Directory.Exists(dir) ? "" : string.Join("#", Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
                case "IsUsedInXCalibur":
                    // "IsUsedInXCalibur#TYPE#": whether the vendor's acquisition program runs on this machine and holds the device.
                    return (Process.GetProcessesByName("XCalibur").Length > 0).ToString();
                default:
                    throw new NotSupportedException("no answer to " + request);
            }
        }

        /// <summary>
        /// A request object sent as XML (024's SendReceiveRequest): the reply is the same object with Success and the
        /// asked values filled in.
        /// </summary>
        private static string AnswerRequestObject(XElement request)
        {
            bool success = true;
            switch ((string)request.Element("RequestType"))
            {
                case "CheckInstrumentConfig":
                    // One configuration per PC: the first host process to ask holds a lock on a file in the temp folder
                    // for its lifetime (a record lock, which other processes see; Mono's named mutex is per process).
                    if (s_ConfigurationLock == null)
                    {
                        s_ConfigurationLock = new FileStream(Path.Combine(Path.GetTempPath(), "Host.ThermalDesorberConfiguration.lock"),
                                                             FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                        try
                        {
                            s_ConfigurationLock.Lock(0, 1);
                            s_OnlyConfiguration = true;
                        }
                        catch (IOException)
                        {
                            s_OnlyConfiguration = false;
                        }
                    }
                    success = s_OnlyConfiguration;
                    break;
                case "ListSerialPorts":
                    request.SetElementValue("ComPorts", null);
                    request.Add(new XElement("ComPorts", SerialPort.GetPortNames().Select(p => new XElement("string", p))));
                    break;
                case "UpdateBonanzaPropertyValues":
                    // The driver's property entries: one a setup variable, with its value.
                    string setup = (string)request.Element("Configuration")?.Element("BonanzaInstrumentConfig");
                    success = !string.IsNullOrEmpty(setup);
                    if (success)
                        request.SetElementValue("PropertyEntriesXML", new XElement("PropertyEntries", XElement.Parse(setup).Elements("Variable")
                            .Select(v => new XElement("Property", new XAttribute("name", (string)v.Attribute("name")), v.Value))).ToString(SaveOptions.DisableFormatting));
                    else
                        request.SetElementValue("ErrorMessage", "The configuration holds no instrument setup.");
                    break;
                default:
                    throw new NotSupportedException("no answer to " + request);
            }
            request.SetElementValue("Success", success ? "true" : "false");
            return request.ToString(SaveOptions.DisableFormatting);
        }
    }
}
