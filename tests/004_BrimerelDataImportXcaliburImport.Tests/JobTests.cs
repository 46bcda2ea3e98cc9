/*
 * Runs the Xcalibur raw and sequence importers on the sample files and checks the sequences,
 * injections, signals, spectra and MS data they build. Each test opens an Import, which grants the
 * privilege, collects import events and supplies the root folder. The test then inspects the
 * result through Import.Injections. PreImport's folder grouping is checked with a temporary folder
 * made and deleted around it. The sample-type mapping is checked by calling the converter
 * directly.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel.DataImport.XcaliburImportPlugin;
using Brimerel.DataImport.XcaliburImportPlugin.Properties;
using Brimerel.ImportFramework.ImportedResultsFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Xunit;
using XSample = BrimerelFisher.Foundation.IO.SampleType;

namespace XcaliburImportPlugin.Tests
{
    /// <summary>One test per job, through the importers as the host calls them.</summary>
    public class JobTests
    {
        [Fact]
        public void OneRawFileBecomesASequenceWithItsInjection()
        {
            using (var import = new Import())
            {
                var sequence = import.Run(new XcaliburRawImporter(), Import.Sample("run01.raw"));
                // The new sequence is placed directly under the import's root folder.
                Assert.Same(import.Root, sequence.Parent);
                var injection = Import.Injections(sequence).Single();
                Assert.Equal("Caffeine std 1", injection.Name);
                Assert.Equal("A1", injection.Position.Value);
                Assert.Equal((double)SampleType.Standard, injection.Type.Value);
                Assert.Equal("Level 1", injection.Comment.Value);
                Assert.Equal(3, injection.Status.Value);
                Assert.Equal(new DateTime(2026, 1, 5, 10, 0, 0), injection.InjectTime.Value);
                Assert.Equal("procmeth", injection.ProcessingMethod.Name);
                // The injection was committed in the single scope this import completed; Import's
                // constructor emptied that list beforehand.
                Assert.Equal(CacheTransactionScope.Completed.Single(), injection.CommittedInScope);
            }
        }

        [Fact]
        public void ManyRawFilesBecomeOneInjectionEachBrokenOnesSkipped()
        {
            using (var import = new Import())
            {
                var importer = new XcaliburRawImporter();
                var files = new[] { "run01.raw", "broken.raw", "run02.raw" }.Select(Import.Sample).ToArray();
                var set = importer.PreImport(files.Select(f => new FileInfo(f))).Single();
                // PreImport returns the files in this order, with the broken one last.
                Assert.Equal(new[] { "run02.raw", "run01.raw", "broken.raw" }, set.Value.Select(f => f.Name));
                var sequence = import.Run(importer, set.Value.Select(f => f.FullName).ToArray());
                // The broken file yields no injection and raises no event. The two good files
                // follow PreImport's order.
                Assert.Equal(new[] { "Unknown 7", "Caffeine std 1" }, Import.Injections(sequence).Select(i => i.Name));
                Assert.Empty(import.Events);
            }
        }

        [Fact]
        public void SequenceFileFindsItsRawFilesBesideIt()
        {
            using (var import = new Import())
            {
                // The sequence file names its raw files, and these are looked up in the sequence
                // file's own folder.
                var sequence = import.Run(new XcaliburSldImporter(), Import.Sample("runs.sld"));
                var injections = Import.Injections(sequence);
                Assert.Equal(new[] { "Caffeine std 1", "Unknown 7" }, injections.Select(i => i.Name));
                Assert.Equal("runs", injections[0].ProcessingMethod.Name);
                Assert.Equal("Level 1", injections[0].Comment.Value);
                Assert.Equal("Second row", injections[1].Comment.Value);
                Assert.Equal("B3", injections[1].Position.Value);
                // A row whose raw file is absent is reported once by name and skipped, while the
                // other rows still import.
                Assert.Equal(new[] { string.Format(Resources.UnableToLocateRawFile, "s03.raw") }, import.Events);
            }
        }

        [Fact]
        public void PreImportGroupsByFolder()
        {
            // A copy of run01.raw goes into a second folder, so the same file name appears in two
            // places.
            string other = Path.Combine(Path.GetTempPath(), "xcal-" + Guid.NewGuid());
            Directory.CreateDirectory(other);
            File.Copy(Import.Sample("run01.raw"), Path.Combine(other, "run01.raw"));
            try
            {
                var sets = new XcaliburRawImporter().PreImport(new[] { Import.Sample("run01.raw"), Path.Combine(other, "run01.raw"), Import.Sample("run02.raw") }.Select(f => new FileInfo(f))).ToList();
                // One set per folder, keyed by the folder path, with the samples folder first. The
                // copy does not merge with the original.
                Assert.Equal(new[] { Path.GetDirectoryName(Import.Sample("run01.raw")), other }, sets.Select(s => s.Key));
                Assert.Equal(new[] { "run02.raw", "run01.raw" }, sets[0].Value.Select(f => f.Name));
            }
            finally
            {
                Directory.Delete(other, true);
            }
        }

        [Fact]
        public void TracesBecomeNamedSignalsAndBadOnesAreDropped()
        {
            using (var import = new Import())
            {
                var injection = Import.Injections(import.Run(new XcaliburRawImporter(), Import.Sample("run02.raw"))).Single();
                var signals = injection.Children.OfType<Signal>().ToArray();
                // Each trace is named device, dash, channel name. Only these two signals are
                // expected, so a dropped trace leaves no entry.
                Assert.Equal(new[] { "DiodeArray - " + Resources.Chan_Name_Channel_1, "DiodeArray - " + Resources.Chan_Name_Channel_2 }, signals.Select(s => s.Name));
                Assert.Equal("Absorbance", signals[0].Reader.Metadata.SignalAxis.Quantity);
                Assert.Equal(Resources.Axis_Unit_UAU, signals[0].Reader.Metadata.SignalAxis.Unit);
                Assert.Equal("DiodeArray", signals[0].Reader.Metadata.DetectorDevice);
                Assert.Equal(800, signals[0].Reader.Metadata.LegacyDetectorRangeMax);
            }
        }

        [Fact]
        public void PdaScansOfTheTraceBecomeTheSpectralField()
        {
            using (var import = new Import())
            {
                var injection = Import.Injections(import.Run(new XcaliburRawImporter(), Import.Sample("pda.raw"))).Single();
                var field = injection.Children.OfType<SpectralField>().Single();
                // The keys are scan times. The third scan's points carry Y values 1.5, 6.0 and
                // 2.5.
                Assert.Equal(new[] { 0.1, 0.2, 0.4 }, field.Writer.Spectra.Select(s => s.Key));
                Assert.Equal(new[] { 1.5, 6.0, 2.5 }, field.Writer.Spectra[2].Value.Select(p => p.Y));
                Assert.Equal(Resources.Axis_Label_Wavelength, field.Writer.Metadata.ScanAxis.Quantity);
            }
        }

        [Fact]
        public void MassSpectrometerDataIsHandedOnAsTheFileBytes()
        {
            using (var import = new Import())
            {
                var injection = Import.Injections(import.Run(new XcaliburRawImporter(), Import.Sample("run01.raw"))).Single();
                // The MS item carries the raw file's bytes unchanged. run02.raw yields no MS item.
                Assert.Equal(File.ReadAllBytes(Import.Sample("run01.raw")), injection.Children.OfType<MSRawItem>().Single().Data);
                Assert.Empty(Import.Injections(import.Run(new XcaliburRawImporter(), Import.Sample("run02.raw"))).Single().Children.OfType<MSRawItem>());
            }
        }

        [Fact]
        public void SampleTypesMapToTheHostsFour()
        {
            // Nine source types fold into four host types. QC and calibration kinds count as
            // Standard, cleaning counts as Blank, and None and Solvent become Undefined.
            var expected = new[]
            {
                (XSample.Blank, SampleType.Blank), (XSample.Unknown, SampleType.Sample), (XSample.Standard, SampleType.Standard),
                (XSample.QC, SampleType.Standard), (XSample.SystemSuitabilityQC, SampleType.Standard), (XSample.PreStandardCalibration, SampleType.Standard),
                (XSample.CleaningOrBlank, SampleType.Blank), (XSample.None, SampleType.Undefined), (XSample.Solvent, SampleType.Undefined),
            };
            Assert.All(expected, e => Assert.Equal(e.Item2, XcaliburRawFileConverter.GetSampleType(e.Item1)));
        }
    }
}
