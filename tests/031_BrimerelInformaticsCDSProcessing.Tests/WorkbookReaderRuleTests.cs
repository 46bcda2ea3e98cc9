/*
 * Exercises the error paths of ReadWorkbookData and ReadRawData on copies of the sample workbook.
 * CopyWithout copies the sample run.dir into a new temp folder, leaving out the named files, then
 * builds a DataId for the copy. Each test removes different files and checks what the reader
 * returns, throws or reports. The class shares the Progress collection with WorkbookReaderTests
 * because ProgressUpdater is static and one test listens to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;
using Xunit;

namespace ReadAtlasWorkbook.Tests
{
    /// <summary>The error paths the reads rest on, on copies of the sample workbook with a file taken away.</summary>
    [Collection("Progress")]
    public class WorkbookReaderRuleTests
    {
        static DataId CopyWithout(params string[] files)
        {
            string from = WorkbookReaderTests.SampleId().WorkbookFolder;
            // Each call gets its own GUID-named folder, and the last part stays run.dir to match
            // the sample's layout.
            string to = Path.Combine(Path.GetTempPath(), "wb031-" + Guid.NewGuid().ToString("N"), "run.dir");
            Directory.CreateDirectory(to);
            // Only top-level files are copied, and a file is skipped when its name is among those
            // given.
            foreach (string file in Directory.GetFiles(from))
                if (Array.IndexOf(files, Path.GetFileName(file)) < 0)
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            return WorkbookReaderTests.SampleId(to);
        }

        [Fact]
        public void AWorkbookThatDoesNotOpenLeavesOnlyTheNames()
        {
            // Without ANA.txt the workbook does not open: ReadData returns false, but the workbook
            // name is still set and there are no sample entries.
            using (var reader = new ReadWorkbookData(CopyWithout("ANA.txt")))
            {
                Assert.False(reader.ReadData());
                Assert.Equal("run", reader.WbData.WorkbookName);
                Assert.Null(reader.WbData.SampleDataEntries);
            }
        }

        [Fact]
        public void AReadThatFailsPartwayEndsWithItsOwnErrorThroughTheDispose()
        {
            // With a raw trace file missing, the read fails partway through.
            DataId id = CopyWithout("00010002.r01");
            // The FormatException raised inside ReadData must leave the using block unchanged, so
            // the Dispose that runs while it propagates must not replace it with another error.
            var error = Assert.Throws<FormatException>(() =>
            {
                using (var reader = new ReadWorkbookData(id))
                    reader.ReadData();
            });
            Assert.StartsWith("No raw data trace could be read", error.Message);
        }

        [Fact]
        public void WithoutAnInstrumentIdNoInstrumentMethodIsReadAndTheUserIsWarned()
        {
            var warnings = new List<string>();
            // Only Warning updates are collected; other progress messages are ignored.
            EventHandler<ProgressUpdater.ProgressUpdatedEventArgs> handler = (s, e) =>
            {
                if (e.UpdateType == ProgressUpdater.UpdateType.Warning)
                    warnings.Add(e.Message);
            };
            ProgressUpdater.ProgressUpdated += handler;
            try
            {
                using (var reader = new ReadWorkbookData(CopyWithout("Instrument.txt", "ProcessLog.txt")))
                {
                    Assert.True(reader.ReadData());
                    Assert.Null(reader.WbData.InstrMethods);
                    Assert.Null(reader.WbData.ProcessingLog);               // a missing log is no error
                }
            }
            finally
            {
                ProgressUpdater.ProgressUpdated -= handler;
            }
            // Both warnings are expected, in this order, and no other warning.
            Assert.Equal(new[] { "The instrument id could not be read (source 4294967295); no instrument methods are imported.",
                "No instrument method could be read from the workbook." }, warnings);
        }

        [Fact]
        public void ATraceMissingInTheRawFileIsReadFromTheWorkbookThroughNeo()
        {
            DataId id = CopyWithout("00010001.r01");
            File.Copy(Path.Combine(WorkbookReaderTests.SampleId().WorkbookFolder, "00010001.r01"),
                Path.Combine(id.WorkbookFolder, "run.ana.1.1.1"));
            id.Sample = id.Injection = id.Channel = 1;
            WorkbookRawData raw = new ReadRawData(WorkbookReaderTests.OpenSample(id), id).ReadData();
            Assert.Equal(5, raw.IifEntries[0].FSD);                        // Neo's Close, not implemented, is passed over
            Assert.Null(raw.RawDataFile);                                   // the raw file itself is missing
        }
    }
}
