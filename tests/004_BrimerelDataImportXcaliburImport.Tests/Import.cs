/*
 * Sets up an import the way the host's import verb runs it. The constructor resets the privileges,
 * grants the import privilege unless asked not to, subscribes to ImportHelper.ImportEvent and
 * clears completed scopes. Run imports into Root and casts the result to a sequence. Dispose
 * unsubscribes and clears privileges, so each use belongs in a using block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;

// The importers report through static events and scopes: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace XcaliburImportPlugin.Tests
{
    /// <summary>An import as stubs/Host's import verb runs it: the user holds the privilege, events are collected, the files go below a folder.</summary>
    internal sealed class Import : IDisposable
    {
        public Import(bool privileged = true)
        {
            LogonData.Privileges.Clear();
            if (privileged)
                LogonData.Privileges.Add("ImportNonChromeleonData");
            ImportHelper.ImportEvent += OnEvent;
            // Cleared so a test can take Completed.Single() as this import's own scope.
            CacheTransactionScope.Completed.Clear();
        }

        public Folder Root { get; } = new Folder("Data");
        public IList<string> Events { get; } = new List<string>();

        public static string Sample(string name)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder until samples/004 exists. If it never does, the walk
            // reaches null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(dir, "samples", "004")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "samples", "004", name);
        }

        public ISequence Run(ImportPluginBase importer, params string[] files)
        {
            bool requiresLock;
            return (ISequence)importer.ImportSources(files, Root, out requiresLock);
        }

        public static Injection[] Injections(ISequence sequence) => sequence.Children.OfType<Injection>().ToArray();

        private void OnEvent(object sender, ImportEventArgs e) => Events.Add(e.Message);

        public void Dispose()
        {
            ImportHelper.ImportEvent -= OnEvent;
            LogonData.Privileges.Clear();
        }
    }
}
