// Start of 040 (Mivotor.Pump4000Utils): reads a driver configuration and parses instrument responses.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Mivotor.Pump4000Utils;

namespace Host
{
    /// <summary>
    /// <c>pump4000 config FILE</c>: prints what ConfigurationParser reads from a driver configuration.
    /// <c>pump4000 response TEXT [INDEX] [GRADFACTOR]</c>: parses one instrument response.
    /// <c>pump4000 date [SECONDS]</c>, <c>pump4000 hex TEXT [START]</c>, <c>pump4000 bytes B0 B1 B2 B3 ...</c>:
    /// dates and raw data.
    /// </summary>
    public static class Pump4000Verb
    {
        public static int Run(string[] args)
        {
            string what = args.Length > 0 ? args[0] : "";
            if (what == "config" && args.Length > 1)
                PrintConfiguration(new ConfigurationParser(File.ReadAllText(args[1])));
            else if (what == "response" && args.Length > 1)
                PrintResponse(args[1].Replace("\\n", "\n"), args.Length > 2 ? int.Parse(args[2]) : 0,
                    args.Length > 3 ? double.Parse(args[3], CultureInfo.InvariantCulture) : 1.0);
            else if (what == "date")
            {
                int sec = args.Length > 1 ? int.Parse(args[1]) : Pump4000Utilities.SecondsSinceTimeReference;
                Console.WriteLine(sec + " s since 1970: " + Pump4000Utilities.GetDateFormatFromReferenceSeconds(sec));
            }
            else if (what == "hex" && args.Length > 1)
                Console.WriteLine("integer: " + Show(Pump4000Utilities.ConvertToInteger(args[1].ToCharArray(), args.Length > 2 ? int.Parse(args[2]) : 0)));
            else if (what == "bytes")
                Console.WriteLine("integers: " + Show(Pump4000Utilities.ConvertByteArrayToIntArray(args.Skip(1).Select(b => byte.Parse(b)).ToArray())));
            else
            {
                Console.Error.WriteLine("usage: pump4000 config FILE | response TEXT [INDEX] [GRADFACTOR] | date [SECONDS] | hex TEXT [START] | bytes B...");
                return 2;
            }
            return 0;
        }

        private static void PrintConfiguration(ConfigurationParser cfg)
        {
            Console.WriteLine("Driver: version " + cfg.DriverConfigurationVersion() + ", instrument map " + cfg.GetDriverInstrumentMap()
                + ", debug " + cfg.IsDebugMode + " (file '" + cfg.DebugFileName + "'), pump view " + cfg.ActivatePumpView
                + ", default config " + cfg.IsDefaultConfiguration);
            Console.WriteLine("Communication: address '" + cfg.USBAddress + "', demo mode " + cfg.IsDemoMode);
            Console.WriteLine("Pump type: " + cfg.PumpDriverType + ", subtype " + cfg.PumpSubType + ", degasser " + cfg.DegasserType
                + ", double flow mode " + cfg.IsInDoubleFlowMode + ", explicit pump link " + cfg.CfgVersionWithExplicitPumpLinkInfo);
            foreach (XmlNode dev in Select(cfg, "Configuration/Driver/Device"))
            {
                string d = dev.Attributes["name"].Value;
                Console.WriteLine("Device " + d + ": name '" + cfg.GetDeviceName(d) + "', instruments " + cfg.GetDeviceInstrumentMap(d)
                    + ", max purge " + cfg.MaxPurge(d) + ", curve " + cfg.HasCurve(d) + ", nano " + cfg.IsNanoFlowDevice(d)
                    + ", OAS sync " + cfg.SyncWithOASSampler(d) + ", Corona " + cfg.CoronaSupportEnabled(d));
                XmlNode limits = cfg.GetDeviceLimitsNode(d);
                if (limits != null)
                    foreach (XmlNode module in limits.ChildNodes.OfType<XmlElement>())
                        foreach (XmlNode p in module.ChildNodes.OfType<XmlElement>())
                            Console.WriteLine("  limit " + module.Name + "/" + p.Name + " = " + cfg.DoubleLimitParameter(d, module.Name, p.Name, double.NaN));
                if (cfg.SolventNumberNode(d) != null)
                    for (int i = 0; i < cfg.NumberOfSolvents(d); i++)
                        Console.WriteLine("  solvent " + (char)('A' + i) + ": '" + cfg.SolventName(d, i) + "'");
            }
            foreach (XmlNode ch in cfg.GetChannelNodeListPattern(""))
            {
                string c = ch.Attributes["name"].Value;
                Console.WriteLine("Channel " + c + " (" + ch.Attributes["supportedtype"]?.Value + "): name '" + cfg.ChannelName(c)
                    + "', enabled " + cfg.ChannelEnabled(c) + ", type " + cfg.ChannelType(c) + ", unit '" + cfg.ChannelUnit(c, "")
                    + "', factor " + cfg.ChannelFactor(c) + ", digits " + cfg.ChannelDigits(c) + ", hidden " + cfg.ChannelIsHidden(c));
            }
            foreach (string type in cfg.GetChannelNodeListPattern("").Cast<XmlNode>().Select(ch => ch.Attributes["supportedtype"]?.Value).Where(t => t != null).Distinct())
                Console.WriteLine("Channels of type " + type + ": " + cfg.NumberOfChannels(type));
            Console.WriteLine("Debug channels: " + cfg.NumberOfDebugChannels);
            foreach (XmlNode r in cfg.GetRelayNodeList())
                Console.WriteLine("Relay " + r.Attributes["name"].Value + ": name '" + cfg.RelayName(r.Attributes["name"].Value) + "', enabled " + cfg.RelayEnabled(r.Attributes["name"].Value));
            foreach (XmlNode n in cfg.GetInputNodeList())
                Console.WriteLine("Input " + n.Attributes["name"].Value + ": name '" + cfg.InputName(n.Attributes["name"].Value) + "', enabled " + cfg.InputEnabled(n.Attributes["name"].Value));
            foreach (XmlNode n in cfg.GetColumnNodeList())
                Console.WriteLine("Column " + n.Attributes["name"].Value + ": name '" + cfg.ColumnName(n.Attributes["name"].Value) + "', enabled " + cfg.ColumnEnabled(n.Attributes["name"].Value));
        }

        private static XmlNode[] Select(ConfigurationParser cfg, string xpath)
        {
            var doc = new XmlDocument();
            doc.LoadXml(cfg.XML);
            return doc.SelectNodes(xpath).Cast<XmlNode>().ToArray();
        }

        private static void PrintResponse(string response, int index, double gradFactor)
        {
            Console.WriteLine("integer: " + Show(Pump4000Utilities.GetIntParameterFromResponse(response)));
            Console.WriteLine("integer at " + index + ": " + Show(Pump4000Utilities.GetIntParameterFromResponse(response, index)));
            Console.WriteLine("string: " + Show(Pump4000Utilities.GetStringParameterFromResponse(response)));
            Console.WriteLine("strings: " + Show(Pump4000Utilities.GetStringParametersFromResponse(response)));
            Console.WriteLine("time: " + Show(Pump4000Utilities.GetTimeFromResponse(response)));
            Console.WriteLine("time at " + index + ": " + Show(Pump4000Utilities.GetTimeFromResponse(response, index)));
            Console.WriteLine("composition A,B,C,D (factor " + gradFactor + "): " + Show(Pump4000Utilities.GetCompositionFromResponse(response, gradFactor)));
        }

        private static string Show(object value)
        {
            if (value == null)
                return "(none)";
            if (value is System.Collections.IEnumerable list && !(value is string))
                return "{" + string.Join(", ", list.Cast<object>()) + "}";
            return value.ToString();
        }
    }
}
