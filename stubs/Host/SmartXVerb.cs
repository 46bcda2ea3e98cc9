// Stand-in for the host program's SmartX: starts a SmartX plug-in on a device and prints the smart startup, standby and shutdown methods it builds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host.SmartX;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Host
{
    /// <summary>
    /// <c>smartx PLUGIN.dll SYMBOLS-FILE [METHOD-FILE] [KIND:SETTINGS-ID=VALUE ...]</c>: builds the symbol
    /// table from the symbols file (SymbolFile) and the base method from the method file (BaseMethod),
    /// starts the plug-in whose DriverID is a device's driver, raises BaseMethodChanged and the node
    /// updates, applies the settings given (KIND startup, standby or shutdown; VALUE on or off selects a
    /// node, default takes back the choice, anything else is the node's value or, for a custom gradient,
    /// its MINUTES:FLOW points), and prints each kind's settings and the method it builds.
    /// </summary>
    public static class SmartXVerb
    {
        public static int Run(string[] args)
        {
            var files = args.Where(a => !a.Contains("=")).ToArray();
            if (files.Length < 2 || files.Length > 3)
            {
                Console.Error.WriteLine("usage: Host.exe smartx PLUGIN.dll SYMBOLS-FILE [METHOD-FILE] [KIND:SETTINGS-ID=VALUE ...]");
                return 2;
            }
            var host = Start(files[0], files[1], files.Length == 3 ? files[2] : null);
            if (host == null)
                return 1;
            foreach (string setting in args.Where(a => a.Contains("=")))
                Apply(host, setting);
            foreach (var kind in new[] { SmartXMethodType.Startup, SmartXMethodType.Standby, SmartXMethodType.Shutdown })
            {
                Console.WriteLine(kind + " settings:");
                foreach (var root in host.Roots(host.Part(kind)))
                    Write(root, "  ");
                Console.WriteLine(kind + " method:");
                host.Build(kind).Write(Console.Out);
            }
            return 0;
        }

        /// <summary>The host on the first device whose driver has a SmartX plug-in in the assembly, started and updated; null (and why) when none.</summary>
        public static SmartXHost Start(string plugInFile, string symbolsFile, string methodFile)
        {
            var devices = SymbolFile.Read(symbolsFile);
            string folder = Path.GetDirectoryName(Path.GetFullPath(plugInFile));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string path = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            var types = Assembly.LoadFrom(plugInFile).GetTypes().Where(t => typeof(IInitSmartXPlugIn).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            foreach (var device in devices)
            {
                var type = types.FirstOrDefault(t => t.GetCustomAttributes<DriverIDAttribute>().Any(a => a.ID == device.DriverId));
                if (type == null)
                {
                    Console.WriteLine("no SmartX plug-in for " + device.Path + " (driver " + device.DriverId + ")");
                    continue;
                }
                var table = new SymbolTable(devices);
                var baseMethod = new BaseMethod(table);
                if (methodFile != null)
                    baseMethod.Read(methodFile);
                var host = new SmartXHost((IDevice)device, device.DriverId, table, baseMethod);
                Console.WriteLine("plug-in " + type.FullName + " on " + device.Path);
                host.Start((IInitSmartXPlugIn)Activator.CreateInstance(type));
                host.ChangeBaseMethod();
                return host;
            }
            return null;
        }

        /// <summary>One KIND:SETTINGS-ID=VALUE (see the class); an unknown kind or node is reported and skipped, a value the node refuses is printed as its error.</summary>
        public static void Apply(SmartXHost host, string setting)
        {
            int colon = setting.IndexOf(':'), eq = setting.IndexOf('=');
            SmartXMethodType kind;
            var node = colon > 0 && colon < eq && Enum.TryParse(setting.Substring(0, colon), true, out kind)
                ? host.FindNode(kind, setting.Substring(colon + 1, eq - colon - 1)) : null;
            if (node == null)
            {
                Console.WriteLine("no setting " + setting.Substring(0, eq));
                return;
            }
            string value = setting.Substring(eq + 1);
            if (value == "on" || value == "off" || value == "default")
                node.Select(value == "default" ? (bool?)null : value == "on");
            else if (node is CustomGradientNode)
                ((CustomGradientNode)node).Set(value);
            else
                ((ValueNode)node).Value.BindingValue = value; // as the settings dialog: a value out of range is recorded as the node's error
        }

        private static void Write(SettingsNode node, string indent)
        {
            Console.WriteLine(indent + node.Describe());
            foreach (var child in node.ChildNodes)
                Write(child, indent + "  ");
        }
    }
}
