// Stand-in for the host program's data import: finds a plug-in's importers by their base class and imports files into a folder of the data tree.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;

namespace Host
{
    /// <summary>
    /// <c>import PLUGIN.dll [IMPORTER FILE... [--no-privilege]]</c>: loads the plug-in, lists its importers (the
    /// classes, public or not, derived from ImportPluginBase), creates the one named and imports the files
    /// as the host does: the user it runs as holds the privilege ImportNonChromeleonData (not with
    /// --no-privilege); an importer that takes several files gets the sets its PreImport makes, in their
    /// order, one Import each, else one Import a file; every import event is printed, then the data tree
    /// the imports made below the folder "Data" and the cache transaction scopes completed.
    /// </summary>
    public static class ImportVerb
    {
        public const string Privilege = "ImportNonChromeleonData";

        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Host.exe import PLUGIN.dll [IMPORTER FILE... [--no-privilege]]");
                return 2;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string path = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            var importers = Assembly.LoadFrom(args[0]).GetTypes().Where(t => typeof(ImportPluginBase).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            Console.WriteLine("importers: " + string.Join(", ", importers.Select(t => t.Name)));
            if (args.Length < 3)
                return 0;
            Type type = importers.FirstOrDefault(t => t.Name == args[1]);
            if (type == null)
            {
                Console.Error.WriteLine("no importer " + args[1]);
                return 1;
            }
            var files = args.Skip(2).Where(a => a != "--no-privilege").ToList();
            if (!args.Contains("--no-privilege"))
                LogonData.Privileges.Add(Privilege);
            ImportHelper.ImportEvent += (s, e) => Console.WriteLine("import event (" + s.GetType().Name + "): " + e.Message);
            var root = new Folder("Data");
            Import((ImportPluginBase)Activator.CreateInstance(type, true), files, root);
            root.Write(Console.Out);
            Console.WriteLine("cache transaction scopes completed: " + string.Join(", ", CacheTransactionScope.Completed));
            return 0;
        }

        /// <summary>As the host imports: by the sets the plug-in makes, or one file at a time.</summary>
        public static void Import(ImportPluginBase importer, IList<string> files, IParentItem parent)
        {
            importer.TransactionComment = "Import of " + string.Join(", ", files.Select(Path.GetFileName));
            var sets = importer.SupportsMultiFileImport
                ? importer.PreImport(files.Select(f => new FileInfo(f))).Select(s => s.Value.Select(f => f.FullName).ToList()).ToList()
                : files.Select(f => new List<string> { f }).ToList();
            foreach (var set in sets)
            {
                Console.WriteLine("import " + string.Join(", ", set.Select(Path.GetFileName)));
                bool requiresLock;
                var item = importer.ImportSources(set, parent, out requiresLock);
                if (item == null)
                    Console.WriteLine("import gave nothing");
            }
        }
    }
}
