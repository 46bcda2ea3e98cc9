/*
 * Reads the sample workbook in samples/031 and checks each reader. ReadWorkbookData covers the
 * whole tree, progress reporting and cleanup, while ReadPeakData, ReadMethodData, ReadRawData,
 * ReadRaw3DData and ReadChromQuestData each read one part. SampleId builds a DataId for the sample
 * folder or a given copy, OpenSample opens an AtlasDataReader on it, and At points a fresh id at
 * one sample, injection and channel. Tests that get temp trace files check their content and
 * delete them. The Progress collection keeps these tests from running in parallel with the rule
 * tests, since both use the static ProgressUpdater.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;
using Xunit;

namespace ReadAtlasWorkbook.Tests
{
    /// <summary>One test per job of 031, on the sample workbook samples/031 as the host verb reads it.</summary>
    [Collection("Progress")] // ProgressUpdater is static
    public class WorkbookReaderTests
    {
        /// <summary>The id of the sample workbook, or of a copy of it.</summary>
        internal static DataId SampleId(string folder = null)
        {
            // Without a folder, the search walks up from the base directory to the one holding
            // samples/031 and uses its proj/inst/run.dir.
            if (folder == null)
            {
                folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(folder, "samples", "031")))
                    folder = Path.GetDirectoryName(folder);
                folder = Path.Combine(folder, "samples", "031", "proj", "inst", "run.dir");
            }
            var id = new DataId();
            // The name is parsed with backslash separators, then WorkbookFolder is set explicitly,
            // so the id points at the given folder whatever the parse made of it.
            id.GetDataIdFromFilename(Path.Combine(folder, "run.ana").Replace('/', '\\'));
            id.WorkbookFolder = folder;
            return id;
        }

        internal static AtlasDataReader OpenSample(DataId id)
        {
            var adr = new AtlasDataReader();
            // Opens by the id's short form and its folder; a failed open fails the test right
            // here.
            Assert.True(adr.Open(id.ShortId(), id.WorkbookFolder));
            return adr;
        }

        static DataId At(int sample, int injection, int channel)
        {
            // Each call starts from a fresh SampleId, so changing sample, injection and channel
            // leaves other ids untouched.
            DataId id = SampleId();
            id.Sample = sample;
            id.Injection = injection;
            id.Channel = channel;
            return id;
        }

        [Fact]
        public void WorkbookIsReadIntoTheTree()
        {
            using (var reader = new ReadWorkbookData(SampleId()))
            {
                Assert.True(reader.ReadData());
                WorkbookData wb = reader.WbData;
                Assert.Equal("run", wb.WorkbookName);
                Assert.Equal(2, wb.SampleDataEntries.Length);
                Assert.Empty(wb.SampleDataEntries[0].IstdEntries);          // external standard
                // The second sample uses Toluene-d8 as its internal standard.
                Assert.Equal("Toluene-d8", wb.SampleDataEntries[1].IstdEntries[0].pk_name);
                ChannelData uv = wb.SampleDataEntries[0].InjectionDataEntries[0].ChannelDataEntries[0];
                Assert.Equal(new[] { "Benzene", "Toluene" }, uv.PeakResultsDataEntries[0].PkEntries.Select(p => p.pk_name));
                Assert.Equal(new[] { "Alias::M1:M1|||Name::M1", "Alias::I2:C2|||Name::C2" }, wb.MethodDataEntries.Select(m => m.MethodName));
                Assert.Equal(2, wb.ProcessingLog.Count);
                // The third instrument method is a placeholder whose message says it was not
                // acquired.
                Assert.Equal(new[] { false, false, true }, wb.InstrMethods.Select(m => m.IsMessagePlaceHolder));
                Assert.Contains("not acquired", wb.InstrMethods[2].Message);
            }
        }

        [Fact]
        public void ProgressIsReportedWithTraceLines()
        {
            var messages = new List<string>();
            EventHandler<ProgressUpdater.ProgressUpdatedEventArgs> handler = (s, e) => messages.Add(e.Message);
            ProgressUpdater.ProgressUpdated += handler;
            // Options and the handler are set on the static updater, so the finally block restores
            // both for the other tests.
            ProgressUpdater.Options = 0x04;
            try
            {
                using (var reader = new ReadWorkbookData(SampleId()))
                    reader.ReadData();
            }
            finally
            {
                ProgressUpdater.Options = 0;
                ProgressUpdater.ProgressUpdated -= handler;
            }
            // The first message is the entry trace of ReadData itself, so nothing is reported
            // before it.
            Assert.Equal(">> ReadWorkbookData.ReadData", messages[0]);
            Assert.Contains("Read the sample sequence.", messages);
            Assert.Contains(">> ReadWorkbookData.CloseWorkbook", messages);
        }

        [Fact]
        public void PeakResultsTakeTheCalibrationRFModeForUnidentifiedPeaks()
        {
            PeakResultsData peaks = new ReadPeakData(OpenSample(SampleId()), At(1, 1, 1)).ReadData();
            Assert.Equal(2, peaks.PkEntries.Length);
            // Per the test name, an unidentified peak takes its rf mode from the calibration; the
            // two entries are expected to read Standards and UserFactor.
            Assert.Equal(ResponseFactorMode.Standards, peaks.SQCalcEntries[0].rf_mode);
            Assert.Equal(ResponseFactorMode.UserFactor, peaks.SQCalcEntries[1].rf_mode);
        }

        [Fact]
        public void MethodIsReadWithDefaultsAndRFMode()
        {
            // Sample 2 uses a linear internal-standard calibration with one ss entry, and its calc
            // entry 1 reads UserFactor.
            MethodData method = new ReadMethodData(OpenSample(SampleId()), At(2, 1, 1)).ReadData();
            Assert.Equal(CalibrationTypeEnum.LinearInternalStandard, method.CalmEntries.cal_type);
            Assert.Single(method.SsEntries);
            Assert.Equal(ResponseFactorMode.UserFactor, method.CalcEntries[1].rf_mode);
        }

        [Fact]
        public void RawDataIsReadFromTheTraceAndCopiedToATempFile()
        {
            DataId id = At(1, 1, 1);
            WorkbookRawData raw = new ReadRawData(OpenSample(id), id).ReadData();
            Assert.Equal(5, raw.IifEntries[0].FSD);                        // 5000 / 1000: version 2
            Assert.Equal("mAU", raw.IifEntries[0].YAxisLabel);
            Assert.True(raw.RawDataFileIsTemp);
            // The temp file must hold the same text as the trace file 00010001.r01, and the test
            // deletes it itself.
            Assert.Equal(File.ReadAllText(Path.Combine(id.WorkbookFolder, "00010001.r01")), File.ReadAllText(raw.RawDataFile));
            File.Delete(raw.RawDataFile);

            DataId missing = At(3, 1, 1);                                   // neither DS2K nor Neo has a trace
            // The constructor already throws, before any ReadData call.
            Assert.Throws<FormatException>(() => new ReadRawData(OpenSample(missing), missing));
        }

        [Fact]
        public void PdaSpectraAreWrittenToAKeptTempFile()
        {
            DataId id = At(1, 1, 2);
            // The channel description is built by hand as a 3D channel with an unknown provider
            // instead of being read from the workbook.
            var channel = new cfs_channel_data { channel_no = 2, base_channel = 2, provider_no = RawDataProvider.Unknown, threed_flag = true, channel_descr = "UV;200-400" };
            WorkbookRawData raw = new ReadRaw3DData(OpenSample(id), id, channel).ReadData();
            Assert.True(raw.RawDataFileIsTemp);
            using (var stream = File.OpenRead(raw.RawDataFile))
            using (var spectra = new Spectra(stream, false))
            {
                // Read back as Spectra, the kept temp file must hold two spectra, the second at
                // retention time 1.5.
                Assert.Equal(2u, spectra.Count);
                Assert.Equal(1.5, spectra[1].RT);
                Assert.Equal(20, spectra[1].TIC);                           // TIC 60 over 3 points
                Assert.Equal(60, spectra.AcquTime);
            }
            File.Delete(raw.RawDataFile);
        }

        [Fact]
        public void ChromQuestTraceIsSavedAsPairsInATempFile()
        {
            DataId id = At(2, 1, 2);
            var channel = new cfs_channel_data { channel_no = 2, base_channel = 2, provider_no = RawDataProvider.ChromQuest, channel_descr = "Detector A" };
            WorkbookRawData raw = new ReadChromQuestData(id, channel, Path.Combine(id.WorkbookFolder, "cq0002.txt")).ReadData();
            Assert.True(raw.RawDataFileIsTemp);
            using (var stream = File.OpenRead(raw.RawDataFile))
            {
                // The ChromQuest temp file holds a RawDataPairs written with BinaryFormatter:
                // three points, the second with y = 40.
                var pairs = (RawDataPairs)new BinaryFormatter().Deserialize(stream);
                Assert.Equal(3, pairs.RawData.Length);
                Assert.Equal(40.0, pairs.RawData[1].y);
            }
            File.Delete(raw.RawDataFile);

            // Channel 3 has base channel 2, so no raw data file comes out, and the path passed is
            // not needed.
            var derived = new cfs_channel_data { channel_no = 3, base_channel = 2, channel_descr = "Detector A" };
            Assert.Null(new ReadChromQuestData(id, derived, "unused").ReadData().RawDataFile);
        }

        [Fact]
        public void DisposingTheReaderClosesTheWorkbookAndDeletesTheTempFiles()
        {
            var reader = new ReadWorkbookData(SampleId());
            reader.ReadData();
            // Collects the first raw data file of every channel of every injection of every
            // sample; each must exist while the reader lives and be gone after Dispose.
            string[] files = reader.WbData.SampleDataEntries.SelectMany(s => s.InjectionDataEntries)
                .SelectMany(i => i.ChannelDataEntries).Select(c => c.RawDataEntries[0].RawDataFile).ToArray();
            Assert.All(files, f => Assert.True(File.Exists(f)));
            reader.Dispose();
            Assert.All(files, f => Assert.False(File.Exists(f)));
        }
    }
}
