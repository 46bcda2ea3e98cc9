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
    /// One symbol a line: <c>KIND PATH [key=value ...]</c>; KIND is device, standalone (a module below a device), system, struct, group, channel,
    /// option, property, command or parameter (of a command), PATH is dotted from the device (a device
    /// may stand below another). Keys: driver= (device), audit= (level name or number), set=/get=
    /// (device or structure: the child that setting/reading it goes to), and for a property
    /// type=int|double|string, min=, max=, digits= (double; default 2), unit=, default=, writeable=false (a value the device only reports), online= (the
    /// value the device reports), names=NAME:VALUE,... (named values), values=V,... (the legal values), info= (what the driver tells beyond the type), help= (help text, _ for
    /// blanks); a
    /// parameter takes the same keys. A PATH without a dot that is no device is the instrument's own (e.g.
    /// <c>command Wait</c>): the devices stand below one instrument symbol without a name, the root of the
    /// symbol table. A channel is an IChannel. info= (device: the driver's additional information, XML without spaces);
    /// a string property's online= has environment variables such as %COMPUTERNAME% expanded. Blank lines and lines starting with # are skipped.
    /// </summary>
    public static class SymbolFile
    {
        public static IList<Symbol> Read(string fileName)
        {
            var devices = new List<Symbol>();
            var instrument = new Symbol(string.Empty, SymbolType.Instrument, null, default(AuditLevel));
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    ReadLine(line, instrument, devices);
                }
                catch (Exception ex) when (ex is FormatException || ex is KeyNotFoundException || ex is ArgumentException)
                {
                    throw new FormatException(fileName + "(" + lineNo + "): " + ex.Message, ex);
                }
            }
            return devices;
        }

        private static void ReadLine(string line, Symbol instrument, List<Symbol> devices)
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
            Symbol parent = dot < 0 ? instrument : FindParent(path.Substring(0, dot), devices);
            if (parent == null)
                throw new FormatException("no parent for '" + path + "'");
            StructSymbol group = null;
            switch (words[0])
            {
                case "device":
                case "standalone":
                    var device = new DeviceSymbol(name, parent ?? instrument, audit, words[0] == "device" ? SymbolType.Device : SymbolType.StandaloneDevice);
                    device.DriverId = keys.TryGetValue("driver", out value) ? value : name;
                    if (keys.TryGetValue("info", out value))
                        device.AdditionalInformation = value;
                    if (parent == instrument)
                        devices.Add(device);
                    group = device;
                    break;
                case "system": group = new StructSymbol(name, SymbolType.System, parent, audit); break;
                case "struct": group = new StructSymbol(name, SymbolType.Struct, parent, audit); break;
                case "channel": group = new ChannelSymbol(name, parent, audit); break;
                case "option": group = new StructSymbol(name, SymbolType.Option, parent, audit); break;
                case "group": group = new StructSymbol(name, SymbolType.Group, parent, audit); break;
                case "command": new CommandSymbol(name, parent, audit); break;
                case "parameter": new NumericParameter(name, parent, Type(keys)); break;
                case "property":
                    if (keys.TryGetValue("type", out value) && value == "string")
                    {
                        new StringProperty(name, parent, audit) { OnlineValue = keys.TryGetValue("online", out value) ? Environment.ExpandEnvironmentVariables(value) : null };
                        break;
                    }
                    var dataType = Type(keys);
                    var property = new NumericProperty(name, parent, audit, dataType);
                    if (keys.TryGetValue("default", out value))
                        property.Default = dataType.Parse(value);
                    if (keys.TryGetValue("online", out value))
                        property.OnlineValue = dataType.Parse(value);
                    if (keys.TryGetValue("writeable", out value))
                        property.Writeable = bool.Parse(value);
                    break;
                default: throw new FormatException("unknown kind '" + words[0] + "'");
            }
            var symbol = group ?? (parent == null ? null : (Symbol)parent.Child(name));
            if (symbol != null && keys.TryGetValue("info", out value))
                symbol.AdditionalInformation = value;
            if (symbol != null && keys.TryGetValue("help", out value))
                symbol.HelpText = value.Replace('_', ' ');
            if (group != null)
            {
                group.DefaultSetName = keys.TryGetValue("set", out value) ? value : null;
                group.DefaultGetName = keys.TryGetValue("get", out value) ? value : null;
            }
        }

        private static NumericType Type(Dictionary<string, string> keys)
        {
            string value;
            string type = keys.TryGetValue("type", out value) ? value : "double";
            if (type != "int" && type != "double")
                throw new FormatException("property type must be int, double or string");
            int digits = type == "int" ? 0 : keys.TryGetValue("digits", out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 2;
            var names = new List<KeyValuePair<string, double>>();
            if (keys.TryGetValue("names", out value))
                foreach (string pair in value.Split(','))
                    names.Add(new KeyValuePair<string, double>(pair.Substring(0, pair.IndexOf(':')), Number(pair.Substring(pair.IndexOf(':') + 1))));
            var dataType = new NumericType(Number(keys["min"]), Number(keys["max"]), digits, keys.TryGetValue("unit", out value) ? value : null, names);
            if (keys.TryGetValue("values", out value))
                dataType.Values = Array.ConvertAll(value.Split(','), dataType.Parse);
            return dataType;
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
