// Stand-in for the callers of the Vanquish TCC configuration library (002): runs its jobs on files the user names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Brimerel.Vanquish.TCC.Config;

namespace Host
{
    /// <summary>
    /// <c>Host.exe tccconfig CONFIG [STEP ...]</c>: no part calls the library, so this verb does what its driver and
    /// configuration dialog would: load (and upgrade) a stored configuration, change it step by step, print it, save it.
    /// </summary>
    public static class TccConfigVerb
    {
        private const string Usage =
            "usage: tccconfig CONFIG [STEP ...]       (ConfigurationData.Deserialize, then each step, then Serialize)\n" +
            "         steps: modules=N (SetConfigModuleCount), remove=I (RemoveConfigModule),\n" +
            "                hwlimits (SetHWLimits of each channel from its module's product line),\n" +
            "                query=NAME (channel and signal found by internal name), save=FILE\n" +
            "       tccconfig reply FILE              (a driver's reply, read by its root element)\n" +
            "       tccconfig request TYPE [ARGUMENT] (a Request as sent to the driver)";

        public static int Run(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            if (args[0] == "reply" && args.Length == 2)
                return Reply(File.ReadAllText(args[1]));
            if (args[0] == "request" && args.Length >= 2)
            {
                Request request = new Request((RequestType)Enum.Parse(typeof(RequestType), args[1]));
                if (args.Length > 2) request.Argument = args[2];
                Console.WriteLine(XmlSerializerDeserializer.Serialize(request));
                return 0;
            }

            string stored = File.ReadAllText(args[0]);
            XmlElement driver = (XmlElement)XmlFromString(stored).SelectSingleNode("/Configuration/Driver");
            Console.WriteLine("stored: configversion=" + Attribute(driver, "configversion") + " baseversion=" + Attribute(driver, "baseversion"));
            ConfigurationData config = ConfigurationData.Deserialize(stored);
            if (config == null)
            {
                Console.WriteLine("rejected: base version is not " + ConfigurationData.BaseVersion);
                return 1;
            }
            Console.WriteLine("loaded: configversion=" + config.Driver.ConfigVersion);
            Show(config);

            string saveTo = null;
            for (int i = 1; i < args.Length; i++)
            {
                string step = args[i];
                string value = step.Contains("=") ? step.Substring(step.IndexOf('=') + 1) : null;
                Console.WriteLine("> " + step);
                if (step.StartsWith("modules="))
                    config.SetConfigModuleCount(int.Parse(value));
                else if (step.StartsWith("remove="))
                    config.RemoveConfigModule(int.Parse(value));
                else if (step == "hwlimits")
                    for (int t = 0; t < config.Driver.TemperatureModules.Length; t++)
                    {
                        TemperatureModuleCfg channel = config.Driver.TemperatureModules[t];
                        char line = config.Driver.Connections[ConfigurationData.ModuleIndexFromName(channel.internalName)].ProductLineMarker;
                        channel.SetHWLimits(line, t % ConfigurationData.TempCfgPerModule);
                    }
                else if (step.StartsWith("query="))
                {
                    Query(config, value);
                    continue;
                }
                else if (step.StartsWith("save="))
                {
                    saveTo = value;
                    continue;
                }
                else
                {
                    Console.Error.WriteLine("unknown step '" + step + "'\n" + Usage);
                    return 2;
                }
                Show(config);
            }

            string xml = config.Serialize();
            if (saveTo == null)
                Console.WriteLine(xml);
            else
            {
                File.WriteAllText(saveTo, xml);
                Console.WriteLine("saved " + xml.Length + " characters to " + saveTo);
            }
            return 0;
        }

        private static void Show(ConfigurationData config)
        {
            DriverCfg d = config.Driver;
            Console.WriteLine("  modules=" + d.Connections.Length + " IsCombinedMode=" + config.IsCombinedMode + " IsShared=" + config.IsShared
                + " HasValves=" + config.HasValves + " AttachedTo=0x" + config.AttachedTo.ToString("X"));
            for (int m = 0; m < d.Connections.Length; m++)
                Console.WriteLine("  connection " + m + ": ModelNo=" + d.Connections[m].ModelNo + " ProductLine=" + d.Connections[m].ProductLineMarker
                    + " State=" + d.Connections[m].State + " USBAddress=" + d.Connections[m].USBAddress);
            foreach (TemperatureModuleCfg t in d.TemperatureModules)
                Console.WriteLine("  temperature " + t.internalName + " \"" + t.Name + "\" installed=" + t.Installed + " instrument=" + t.Instrument
                    + " limits=" + t.LowerLimit + ".." + t.UpperLimit);
            foreach (ColumnCfg c in d.Columns)
                Console.WriteLine("  column " + c.internalName + " \"" + c.Name + "\" installed=" + c.Installed + " instrument=" + c.Instrument + " flowpath=" + c.FlowPathIndex);
            foreach (ValveCfg v in d.Valves)
                Console.WriteLine("  valve " + v.internalName + " \"" + v.Name + "\" type=" + v.Type + " instrument=" + v.Instrument
                    + " extension=" + v.UsedAsExtensionValve + " kitvolume=" + v.MethodTransferKitVolume);
            foreach (SignalCfg s in d.Signals)
                Console.WriteLine("  signal " + s.internalName + " \"" + s.Name + "\" enabled=" + s.Enabled + " unit=" + s.Unit);
        }

        private static void Query(ConfigurationData config, string name)
        {
            TemperatureModuleCfg channel = config.GetTempModuleCfgFromChannelName(name);
            Console.WriteLine("  module index " + ConfigurationData.ModuleIndexFromName(name) + ", without index \"" + ConfigurationData.NameWithoutModuleIndex(name) + "\"");
            Console.WriteLine("  temperature channel: " + (channel == null ? "none" : channel.internalName + " \"" + channel.Name + "\""));
            SignalCfg signal = channel == null ? null : config.GetSignalCfgFromTempModuleName(channel.internalName);
            Console.WriteLine("  its signal: " + (signal == null ? "none" : signal.internalName + " \"" + signal.Name + "\""));
        }

        /// <summary>Reads a reply as the class whose root element it carries, prints it and writes it back.</summary>
        private static int Reply(string xml)
        {
            string root = XmlFromString(xml).DocumentElement.Name;
            Type type = root == "SendReceiveResponse" ? typeof(BrowseForHardwareResponse) : typeof(Request).Assembly.GetType("Brimerel.Vanquish.TCC.Config." + root);
            if (type == null)
            {
                Console.WriteLine("no reply class for <" + root + ">");
                return 1;
            }
            object reply = typeof(XmlSerializerDeserializer).GetMethod("Deserialize", new[] { typeof(string) }).MakeGenericMethod(type).Invoke(null, new object[] { xml });
            Console.WriteLine(type.Name + ":");
            Print(reply, "  ");
            BrowseForHardwareResponse browse = reply as BrowseForHardwareResponse;
            if (browse != null && browse.HardwareList != null)
                Console.WriteLine("  distinct hardware (by Address): " + new HashSet<Hardware>(browse.HardwareList).Count);
            Console.WriteLine(typeof(XmlSerializerDeserializer).GetMethod("Serialize").MakeGenericMethod(type).Invoke(null, new[] { reply }));
            return 0;
        }

        private static void Print(object value, string indent)
        {
            Type type = value.GetType();
            List<MemberInfo> members = new List<MemberInfo>(type.GetFields(BindingFlags.Public | BindingFlags.Instance));
            members.AddRange(type.GetProperties(BindingFlags.Public | BindingFlags.Instance));
            foreach (MemberInfo member in members)
            {
                object v = member is FieldInfo ? ((FieldInfo)member).GetValue(value) : ((PropertyInfo)member).GetValue(value, null);
                if (v is IEnumerable && !(v is string))
                {
                    Console.WriteLine(indent + member.Name + ":");
                    foreach (object item in (IEnumerable)v)
                        if (item.GetType().IsPrimitive || item is string) Console.WriteLine(indent + "  " + item);
                        else
                        {
                            Console.WriteLine(indent + "  -");
                            Print(item, indent + "    ");
                        }
                }
                else
                    Console.WriteLine(indent + member.Name + " = " + (v ?? "(null)"));
            }
        }

        private static XmlDocument XmlFromString(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        private static string Attribute(XmlElement element, string name)
        {
            return element == null || !element.HasAttribute(name) ? "(none)" : element.GetAttribute(name);
        }
    }
}
