// Stand-in for the caller of the GC7890 configuration helper (036): runs its jobs on files the user names.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Agilent.Analytical.WS7890.Client;
using GC7890ConfigHelper;
using XmlTools;

namespace Host
{
    /// <summary>
    /// <c>Host.exe gc7890 JOB ...</c>: the configuration helper is a library, so this verb calls it as its
    /// driver would. Jobs that change a configuration write it to OUT, or print it when OUT is left out.
    /// </summary>
    public static class Gc7890Verb
    {
        private const string Usage =
            "usage: gc7890 default\n" +
            "       gc7890 load CONFIG [OUT]                      (SetXmlDriverConfig on the default, version state)\n" +
            "       gc7890 show CONFIG                            (typed view of the working configuration)\n" +
            "       gc7890 build INSTRUMENT [OUT]                 (CreateConfigFromHardware; INSTRUMENT: a GC_Configuration as XML)\n" +
            "       gc7890 set CONFIG KIND INDEX SECTION.PROPERTY VALUE [OUT]\n" +
            "       gc7890 retype CONFIG KIND INDEX TYPE [OUT]    (ReconfigureDevice)\n" +
            "       gc7890 encode|decode CONFIG [OUT]\n" +
            "       gc7890 upgrade CONFIG [OUT]                   (ConfigUpdater to the default's version)\n" +
            "       gc7890 dump CONFIG [NODENAME]                 (XmlHelper.FormatXml)\n" +
            "       gc7890 template CONFIG KIND TYPE              (the template a device of that type is made from)\n" +
            "KIND: MainDevice, Injector, Sampler, Inlet, Detector, ChannelInfo, Oven, Column, AuxEPC, AuxPCM, Valve";

        public static int Run(string[] args)
        {
            string job = args.Length > 0 ? args[0].ToLowerInvariant() : "";
            int n = args.Length;
            ConfigManager manager;
            switch (job)
            {
                case "default":
                    manager = new ConfigManager();
                    Console.WriteLine("DefaultConfigVersion: " + ConfigManager.DefaultConfigVersion);
                    PrintVersion(manager);
                    Write(manager.GetXmlDriverConfig(), null);
                    return 0;
                case "load":
                    if (n < 2) break;
                    manager = Load(args[1]);
                    PrintVersion(manager);
                    Write(manager.GetXmlDriverConfig(), Arg(args, 2));
                    return 0;
                case "show":
                    if (n < 2) break;
                    manager = Load(args[1]);
                    PrintVersion(manager);
                    Console.WriteLine("CreateConfigObjectsFromXmlDocument: " + manager.CreateConfigObjectsFromXmlDocument());
                    Show(manager);
                    return 0;
                case "build":
                    if (n < 2) break;
                    GC_Configuration instrument;
                    using (StreamReader reader = new StreamReader(args[1]))
                        instrument = (GC_Configuration)new XmlSerializer(typeof(GC_Configuration)).Deserialize(reader);
                    manager = new ConfigManager();
                    bool built = manager.CreateConfigFromHardware(instrument);
                    Console.WriteLine("CreateConfigFromHardware: " + built);
                    if (!built) return 1;
                    // The hardware path loads no fields into the objects: show them as the document reads back.
                    ConfigManager shown = new ConfigManager();
                    shown.SetXmlDriverConfig(manager.GetXmlDriverConfig());
                    shown.CreateConfigObjectsFromXmlDocument();
                    Show(shown);
                    Write(manager.GetXmlDriverConfig(), Arg(args, 2));
                    return 0;
                case "set":
                    if (n < 6) break;
                    manager = LoadObjects(args[1]);
                    object device = Device(manager, args[2], int.Parse(args[3]));
                    string[] path = args[4].Split('.');
                    object section = device.GetType().GetProperty(path[0]).GetValue(device, null);
                    PropertyInfo property = section.GetType().GetProperty(path[1]);
                    property.SetValue(section, Parse(property.PropertyType, args[5]), null);
                    Print(args[2] + "[" + args[3] + "]", device, "");
                    Write(manager.GetXmlDriverConfig(), Arg(args, 6));
                    return 0;
                case "retype":
                    if (n < 5) break;
                    manager = LoadObjects(args[1]);
                    DeviceConfig retyped = (DeviceConfig)Device(manager, args[2], int.Parse(args[3]));
                    manager.ReconfigureDevice(retyped, args[2], args[4]);
                    Print(args[2] + "[" + args[3] + "]", retyped, "");
                    Write(manager.GetXmlDriverConfig(), Arg(args, 5));
                    return 0;
                case "encode":
                case "decode":
                    if (n < 2) break;
                    XmlDocument doc = new XmlDocument();
                    doc.Load(args[1]);
                    if (job == "encode") ConfigManager.EncodeDriverConfig(ref doc);
                    else ConfigManager.DecodeDriverConfig(ref doc);
                    Write(doc.OuterXml, Arg(args, 2));
                    return 0;
                case "upgrade":
                    if (n < 2) break;
                    string upgraded;
                    bool updated = new ConfigUpdater(File.ReadAllText(args[1])).Update(out upgraded, ConfigManager.DefaultConfigVersion);
                    Console.WriteLine("Update to version " + ConfigManager.DefaultConfigVersion + ": " + updated);
                    if (!updated) return 1;
                    Write(upgraded, Arg(args, 2));
                    return 0;
                case "dump":
                    if (n < 2) break;
                    XmlDocument dumped = new XmlDocument();
                    dumped.Load(args[1]);
                    XmlHelper helper = new XmlHelper(dumped.DocumentElement);
                    XmlNode node = n > 2 ? helper.RecursiveFindNodeWithName(dumped.DocumentElement, args[2]) : dumped.DocumentElement;
                    Console.Write(node == null ? "no node named " + args[2] + "\n" : helper.FormatXml(node));
                    return node == null ? 1 : 0;
                case "template":
                    if (n < 4) break;
                    XmlDocument templates = new XmlDocument();
                    templates.Load(args[1]);
                    XmlHelper finder = new XmlHelper();
                    XmlNode root = finder.RecursiveFindNodeWithName(templates.DocumentElement, "ConfigurationTemplate");
                    XmlNode template = finder.FindNodeWithNameAndAttribute_WhereInitializationTypeContains(root, "Device", "name", args[2], args[3]);
                    string initializationType;
                    Console.WriteLine(template != null && finder.FindAttribute(template, "InitializationType", out initializationType)
                        ? args[2] + " " + args[3] + ": template InitializationType=\"" + initializationType + "\""
                        : args[2] + " " + args[3] + ": no template");
                    return template == null ? 1 : 0;
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }

        private static string Arg(string[] args, int index)
        {
            return args.Length > index ? args[index] : null;
        }

        /// <summary>A new manager (the embedded default) that then takes the given configuration.</summary>
        private static ConfigManager Load(string file)
        {
            ConfigManager manager = new ConfigManager();
            manager.SetXmlDriverConfig(File.ReadAllText(file));
            return manager;
        }

        private static ConfigManager LoadObjects(string file)
        {
            ConfigManager manager = Load(file);
            if (!manager.CreateConfigObjectsFromXmlDocument())
                Console.WriteLine("CreateConfigObjectsFromXmlDocument: False");
            return manager;
        }

        private static void PrintVersion(ConfigManager manager)
        {
            Console.WriteLine("ConfigVersionState: " + manager.ConfigVersionState + " (document " + manager.ActualConfigVersion
                + ", default " + ConfigManager.DefaultConfigVersion + ")");
        }

        /// <summary>The device of a kind: the single object, or the INDEX-th entry of the kind's list.</summary>
        private static object Device(ConfigManager manager, string kind, int index)
        {
            MethodInfo getter = typeof(ConfigManager).GetMethod("Get" + kind + "Config");
            if (getter == null) throw new ArgumentException("unknown KIND " + kind);
            object devices = getter.Invoke(manager, null);
            IList list = devices as IList;
            return list != null ? list[index] : devices;
        }

        private static object Parse(Type type, string text)
        {
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static void Show(ConfigManager manager)
        {
            foreach (string kind in new[] { "MainDevice", "Injector", "Sampler", "Inlet", "Detector", "ChannelInfo", "Oven", "Column", "AuxEPC", "AuxPCM", "Valve" })
            {
                object devices = typeof(ConfigManager).GetMethod("Get" + kind + "Config").Invoke(manager, null);
                IList list = devices as IList;
                if (list == null)
                {
                    Print(kind, devices, "");
                    continue;
                }
                Console.WriteLine(kind + ": " + list.Count);
                for (int i = 0; i < list.Count; i++) Print(kind + "[" + i + "]", list[i], "  ");
            }
        }

        /// <summary>Prints each section of a device object with its readable values, sub-devices indented.</summary>
        private static void Print(string title, object device, string indent)
        {
            if (device == null)
            {
                Console.WriteLine(indent + title + ": none");
                return;
            }
            Console.WriteLine(indent + title);
            foreach (PropertyInfo section in device.GetType().GetProperties())
            {
                object value = section.GetValue(device, null);
                if (value is DeviceConfig) { Print(section.Name, value, indent + "  "); continue; }
                string line = indent + "  " + section.Name + ":";
                if (value != null)
                    foreach (PropertyInfo p in value.GetType().GetProperties())
                        line += " " + p.Name + "=" + Value(p, value);
                Console.WriteLine(value == null ? line + " none" : line);
            }
        }

        private static string Value(PropertyInfo property, object owner)
        {
            try
            {
                return Convert.ToString(property.GetValue(owner, null), CultureInfo.InvariantCulture);
            }
            catch (TargetInvocationException ex)
            {
                return "(" + ex.InnerException.GetType().Name + ")";
            }
        }

        /// <summary>Writes the XML indented to OUT, or to standard output.</summary>
        private static void Write(string xml, string outFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            if (outFile == null)
            {
                using (XmlWriter writer = XmlWriter.Create(Console.Out, settings)) doc.Save(writer);
                Console.WriteLine();
                return;
            }
            using (XmlWriter writer = XmlWriter.Create(outFile, settings)) doc.Save(writer);
            Console.WriteLine("written: " + outFile);
        }
    }
}
