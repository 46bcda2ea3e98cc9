/*
 * Tests the Xcalibur import plug-in's rules through the Import helper. They cover the privilege
 * check, how commits are batched, the reporting of files that cannot be opened, the single-file
 * rule for sequence import, and the date used to sort an unreadable file. Sample files come from
 * Import.Sample, and Events holds the messages the import reports.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel.DataImport.XcaliburImportPlugin;
using Brimerel.DataImport.XcaliburImportPlugin.Properties;
using Mivotor.Chromeleon.Data;
using Xunit;

namespace XcaliburImportPlugin.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void WithoutThePrivilegeNothingIsImported()
        {
            using (var import = new Import(privileged: false))
            {
                Assert.Null(import.Run(new XcaliburRawImporter(), Import.Sample("run01.raw")));
                Assert.Null(import.Run(new XcaliburSldImporter(), Import.Sample("runs.sld")));
                // Each refused run reports one privilege message, and nothing reaches the data
                // tree.
                Assert.Equal(2, import.Events.Count(e => e == Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX));
                Assert.Empty(import.Root.Children);
            }
        }

        [Fact]
        public void FilesAreCommittedFortyNineFirstThenFiftyABatch()
        {
            string dir = Path.Combine(Path.GetTempPath(), "xcal-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                // A hundred copies of one sample, named with three-digit numbers.
                var files = Enumerable.Range(0, 100).Select(i => Path.Combine(dir, "r" + i.ToString("000") + ".raw")).ToArray();
                foreach (string file in files)
                    File.Copy(Import.Sample("run02.raw"), file);
                using (var import = new Import())
                {
                    var injections = Import.Injections(import.Run(new XcaliburRawImporter(), files));
                    // Grouping by the scope each injection was committed in counts the injections
                    // per commit, in order of first appearance: 49, then 50, then the last 1, over
                    // three completed scopes.
                    var batches = injections.GroupBy(i => i.CommittedInScope).Select(g => g.Count()).ToArray();
                    Assert.Equal(new[] { 49, 50, 1 }, batches);
                    Assert.Equal(3, CacheTransactionScope.Completed.Count);
                }
            }
            finally
            {
                // Removes the copies even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SingleFileThatCannotBeOpenedIsReported()
        {
            using (var import = new Import())
            {
                Assert.Null(import.Run(new XcaliburRawImporter(), Import.Sample("broken.raw")));
                // The message carries the file's full path.
                Assert.Equal(new[] { string.Format(Resources.UnableToOpenRawFile, new FileInfo(Import.Sample("broken.raw")).FullName) }, import.Events);
            }
            string traceFirst = Path.Combine(Path.GetTempPath(), "xcal-" + Guid.NewGuid() + ".raw");
            // A file whose trace line comes before its instrument line is reported in the same way
            // as an unreadable one.
            File.WriteAllText(traceFirst, "xraw\ntrace Analog1 0.0:0.1 0.5:0.4\ninstrument Analog\n");
            using (var import = new Import())
            {
                Assert.Null(import.Run(new XcaliburRawImporter(), traceFirst));
                Assert.Equal(new[] { string.Format(Resources.UnableToOpenRawFile, traceFirst) }, import.Events);
            }
            File.Delete(traceFirst);
        }

        [Fact]
        public void SequenceImportTakesExactlyOneFile()
        {
            using (var import = new Import())
                Assert.Throws<InvalidOperationException>(() => import.Run(new XcaliburSldImporter(), Import.Sample("runs.sld"), Import.Sample("runs.sld")));
        }

        [Fact]
        public void UnreadableFileSortsLast()
        {
            // DateTime.MaxValue puts a file whose date cannot be read after every other file in
            // ascending order.
            Assert.Equal(DateTime.MaxValue, new XcaliburRawImporter().GetDateTime(new FileInfo(Import.Sample("broken.raw"))));
        }
    }
}
