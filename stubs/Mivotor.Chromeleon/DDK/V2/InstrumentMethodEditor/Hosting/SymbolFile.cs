// Stand-in for the host program's symbol tree of a driver (V2): read from a small text file instead of a running driver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    /// <summary>
    /// One symbol a line: <c>KIND PATH [key=value ...]</c>; KIND is device, system, channel, property or command,
    /// PATH is dotted from the device. Keys: driver= (device), audit= (level name or number),
    /// for a property type=int|double, min=, max=, digits= (double; default 2), unit=, default=,
    /// value= (the device's current value), writeable=false (a value the device only reports).
    /// Blank lines and lines starting with # are skipped.
    /// </summary>
    public static class SymbolFile
    {
        public static IList<Symbol> Read(string fileName)
        {
            var devices = new List<Symbol>();
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    ReadLine(line, devices);
                }
                catch (Exception ex) when (ex is FormatException || ex is KeyNotFoundException || ex is ArgumentException)
                {
                    throw new FormatException(fileName + "(" + lineNo + "): " + ex.Message, ex);
                }
            }
            return devices;
        }

        private static void ReadLine(string line, List<Symbol> devices)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
                throw new FormatException("expected KIND PATH");
            var keys = new Dictionary<string, string>();
            for (int i = 2; i < words.Length; i++)
            {
                int eq = words[i].IndexOf('=');
                if (eq <= 0)
                    throw new FormatException("expected key=value, got '" + words[i] + "'");
                keys[words[i].Substring(0, eq)] = words[i].Substring(eq + 1);
            }
            string value;
            var audit = keys.TryGetValue("audit", out value) ? (AuditLevel)Enum.Parse(typeof(AuditLevel), value) : default(AuditLevel);
            string path = words[1];
            int dot = path.LastIndexOf('.');
            string name = path.Substring(dot + 1);
            if (words[0] == "device")
            {
                if (dot >= 0)
                    throw new FormatException("a device path has no dot");
                var device = new Symbol(name, SymbolType.Device, null, audit);
                device.DriverId = keys.TryGetValue("driver", out value) ? value : name;
                devices.Add(device);
                return;
            }
            Symbol parent = dot < 0 ? null : FindParent(path.Substring(0, dot), devices);
            if (parent == null)
                throw new FormatException("no parent for '" + path + "'");
            switch (words[0])
            {
                case "system": new Symbol(name, SymbolType.System, parent, audit); break;
                case "channel": new Symbol(name, SymbolType.Channel, parent, audit); break;
                case "command": new Command(name, parent, audit); break;
                case "property":
                    string type = keys.TryGetValue("type", out value) ? value : "double";
                    if (type != "int" && type != "double")
                        throw new FormatException("property type must be int or double");
                    int digits = type == "int" ? 0 : keys.TryGetValue("digits", out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 2;
                    var dataType = new NumericType(Number(keys["min"]), Number(keys["max"]), digits, keys.TryGetValue("unit", out value) ? value : null);
                    var property = new NumericProperty(name, parent, audit, dataType);
                    if (keys.TryGetValue("default", out value))
                        property.Default = dataType.Parse(value);
                    if (keys.TryGetValue("value", out value))
                        property.Value = Number(value);
                    if (keys.TryGetValue("writeable", out value))
                        property.Writeable = bool.Parse(value);
                    break;
                default: throw new FormatException("unknown kind '" + words[0] + "'");
            }
        }

        private static Symbol FindParent(string path, List<Symbol> devices)
        {
            int dot = path.IndexOf('.');
            Symbol device = devices.Find(d => d.Name == (dot < 0 ? path : path.Substring(0, dot)));
            return device == null || dot < 0 ? device : device.Find(path.Substring(dot + 1));
        }

        private static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
