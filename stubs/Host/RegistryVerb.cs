// Stand-in for a device installer's registry entries: imports a .reg file into the registry (Mono keeps its own, in files).
using System;
using System.IO;
using Microsoft.Win32;

namespace Host
{
    /// <summary>
    /// <c>registry FILE.reg</c>: as <c>reg import</c> does, each <c>[HKEY_LOCAL_MACHINE\KEY]</c> section is created and each
    /// <c>"Name"="value"</c> line below it set as a string; <c>[-HKEY_LOCAL_MACHINE\KEY]</c> deletes the key with its subkeys.
    /// </summary>
    public static class RegistryVerb
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Host.exe registry FILE.reg");
                return 2;
            }
            Import(File.ReadAllLines(args[0]));
            return 0;
        }

        public static void Import(string[] lines)
        {
            RegistryKey key = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    key?.Close();
                    key = null;
                    bool delete = line.StartsWith("[-");
                    string path = line.Trim('[', ']', '-');
                    const string root = "HKEY_LOCAL_MACHINE\\";
                    if (!path.StartsWith(root))
                        throw new NotSupportedException("only HKEY_LOCAL_MACHINE: " + path);
                    path = path.Substring(root.Length);
                    if (delete)
                        Registry.LocalMachine.DeleteSubKeyTree(path, false);
                    else
                        key = Registry.LocalMachine.CreateSubKey(path);
                    Console.WriteLine((delete ? "deleted " : "key ") + path);
                }
                else if (line.StartsWith("\"") && key != null)
                {
                    int eq = line.IndexOf("\"=\"", StringComparison.Ordinal);
                    string name = line.Substring(1, eq - 1), value = line.Substring(eq + 3).TrimEnd('"');
                    key.SetValue(name, value);
                    Console.WriteLine("  " + name + " = " + value);
                }
            }
            key?.Close();
        }
    }
}
