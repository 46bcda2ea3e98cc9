/*
 * Drives the chromatography data layer the way a caller does. It covers file and id parsing in
 * DataId, saving and reloading a whole workbook snapshot, the row cursor of the table classes, and
 * loading a table from a recordset folder. It also covers exporting rows as C# initialisers and
 * CSV, the spectra file with its CRC, and retention-time updates. The internal helpers TempFolder,
 * Open, GidgProvider and WriteSpectra are shared with the rule tests, which import them with using
 * static. Open swaps Console.Out for a StringWriter while table.Open runs, which is why the class
 * sits in the Console collection and never runs beside the other tests of that collection.
 */
using System;
using System.Data;
using System.IO;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookDataManager;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetManager;
using Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData;
using Xunit;

namespace CdsData.Tests
{
    /// <summary>One test per job of 011, through the part's own classes as a caller drives them.</summary>
    [Collection("Console")] // Open writes its failures to the console, which the tests redirect
    public class CdsDataJobTests
    {
        /// <summary>
        /// Makes a new empty folder under the temp path with a GUID in its name, so each call gets
        /// its own. The trailing separator lets callers append a file name directly, as folder +
        /// "P_I_W.dat" does.
        /// </summary>
        internal static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cds011-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder + Path.DirectorySeparatorChar;
        }

        [Fact]
        public void DataIdIsParsedFromAWorkbookFileName()
        {
            var id = new DataId();
            // In 00020015.i03, the first four digits give channel 2, the last four give sample 15,
            // and the extension i03 gives an InjectId for injection 3. The three folders above it
            // give the project, the instrument and, without .dir, the file name.
            id.GetDataIdFromFilename(@"c:\d\proj\inst\run.dir\00020015.i03");
            Assert.Equal("proj", id.Project);
            Assert.Equal("inst", id.Instrument);
            Assert.Equal("run", id.FileName);
            Assert.Equal(2, id.Channel);
            Assert.Equal(15, id.Sample);
            Assert.Equal(3, id.Injection);
            Assert.Equal(WorkbookFileType.InjectId, id.FileType);
            // ShortId joins project and instrument with a comma and puts the file name after a
            // dot.
            Assert.Equal("proj,inst.run", id.ShortId());
        }

        [Fact]
        public void WorkbookSnapshotIsSavedAndLoadedBack()
        {
            string folder = TempFolder();
            var wb = new WorkbookData { ProjectName = "P", InstrumentName = "I", WorkbookName = "W" };
            wb.AddInstrumentMethodInfo("M1", 2, 1, 1, "<m/>");
            var peaks = new PeakResultsData { GidgEntries = new[] { new cfs_gidg_data { gp_name = "g", area = 2.5 } } };
            var raw = new WorkbookRawData();
            raw.CreateRawData();
            raw.SetRawData(new cfs_iif_data { ThreedFlag = true, DataDescriptor = "PDA", ProviderNo = RawDataProvider.ChromQuest }, "r.raw", null);
            // Nests one sample, one injection and one channel, so the loaded copy is checked at
            // index 0 on each level.
            wb.SampleDataEntries = new[] { new SampleData { InjectionDataEntries = new[] { new InjectionData {
                ChannelDataEntries = new[] { new ChannelData { PeakResultsDataEntries = new[] { peaks }, RawDataEntries = new[] { raw } } } } } } };

            // The snapshot goes to one file named from project, instrument and workbook joined by
            // underscores; GetStaticWorkbookData finds it by the same three names.
            WorkbookDataManager.SetStaticWorkbookData(wb, folder);
            WorkbookData back = WorkbookDataManager.GetStaticWorkbookData(folder, "P", "I", "W");

            Assert.True(File.Exists(folder + "P_I_W.dat"));
            Assert.Equal("W", back.WorkbookName);
            Assert.Equal("M1", back.InstrMethods[0].MethodId);
            ChannelData channel = back.SampleDataEntries[0].InjectionDataEntries[0].ChannelDataEntries[0];
            Assert.Equal(2.5, channel.PeakResultsDataEntries[0].GidgEntries[0].area);
            cfs_iif_data iif = channel.RawDataEntries[0].IifEntries[0];
            // The entry given to SetRawData comes back as IifEntries[0] with its 3D flag,
            // descriptor and provider intact.
            Assert.Equal(new object[] { true, "PDA", RawDataProvider.ChromQuest }, new object[] { iif.ThreedFlag, iif.DataDescriptor, iif.ProviderNo });
        }

        [Fact]
        public void TableCursorWalksEditsInsertsAndDeletes()
        {
            var table = new PKMTable();
            table.SetDataArray(new object[] { new cfs_pkm_data("A", 1, false), new cfs_pkm_data("B", 2, false) });
            table.MoveNext();
            Assert.Equal("B", table.current.pk_name);
            table.current.pk_name = "B2";
            // Update writes the edited current row back into the table's rows.
            table.Update();
            // InsertNew(true) adds an empty row at the end. After A is deleted, the rows read B2
            // and a row with no name.
            table.InsertNew(true);
            table.MoveFirst();
            table.Delete();
            cfs_pkm_data[] rows = table.GetDataArray();
            Assert.Equal(new[] { "B2", null }, Array.ConvertAll(rows, r => r.pk_name));

            table.SetDataArray(new object[] { new cfs_pkm_data("A", 1, false), new cfs_pkm_data("B", 2, false) });
            table.MoveNext();
            // With the cursor on B, InsertNew(false) inserts before it, so N lands between A and B
            // once Update stores it.
            table.InsertNew(false);
            table.current.pk_name = "N";
            table.Update();
            Assert.Equal(new[] { "A", "N", "B" }, Array.ConvertAll(table.GetDataArray(), r => r.pk_name));
        }

        [Fact]
        public void OpenMovesTheRecordsetRowsIntoTheTable()
        {
            // A folder holding one GIDG row named Aromatics with area 12.5, written for sample 1,
            // channel 2 and injection 3.
            string folder = GidgProvider("Aromatics", 12.5f);
            var table = new GIDGTable();
            bool opened = Open(table, folder, 1, out string written);
            // Only the last step may fail: OleDb's Fill from a recordset, which Mono lacks.
            Assert.True(opened || written.Contains("NotImplementedException"), written);
            // DataFilename is set even when the final fill fails. It carries the file name and the
            // sample, channel and injection numbers.
            Assert.Equal("GIDG-run_1_2_3.csv", table.DataFilename);
            Assert.Equal(1, table.GetRowCount());
            table.MoveFirst();
            Assert.Equal("Aromatics", table.current.gp_name);
            // 12.5 is exact as a float, so comparing it as a double needs no tolerance.
            Assert.Equal(12.5, table.current.area);
        }

        /// <summary>
        /// Opens an ADODB connection on the folder and calls table.Open for id proj,inst.run with
        /// the given sample, channel 2, injection 3 and table GIDG. It returns that result and
        /// hands back whatever was printed.
        /// </summary>
        internal static bool Open(GenericTable table, string folder, int sample, out string written)
        {
            var connection = new ADODB.Connection();
            connection.Open(folder);
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { return table.Open(connection, "proj,inst.run", sample, 2, 3, "GIDG"); }
            finally
            {
                Console.SetOut(console);
                written = output.ToString();
            }
        }

        /// <summary>
        /// Writes one GIDG row as a DataSet XML file with its schema, at
        /// GIDG/proj,inst.run,1,2,3.xml in a new temp folder, the name Open finds for sample 1. The
        /// area column is float unless areaType gives another type.
        /// </summary>
        internal static string GidgProvider(string name, float area, Type areaType = null)
        {
            string folder = TempFolder();
            var t = new DataTable("GIDG");
            t.Columns.Add("gp_name", typeof(string));
            foreach (string n in new[] { "area", "tot_pk_hght", "amt_abs_hght", "amt_pc_hght", "amt_norm_hght", "amt_mod_hght", "amt_abs_area",
                "amt_pc_area", "amt_norm_area", "amt_mod_area", "amt_grp_norm_area", "amt_grp_norm_hght", "amt_mod_user3", "amt_mod_user4", "amt_mod_user5" })
                t.Columns.Add(n, n == "area" && areaType != null ? areaType : typeof(float));
            foreach (string n in new[] { "quant_warn_hght", "quant_warn_area", "user_eq_warn" })
                t.Columns.Add(n, typeof(int));
            t.Columns.Add("reject_flag", typeof(short));
            DataRow row = t.NewRow();
            // Every column first gets 0 converted to its own type, so no value is left as DBNull;
            // the name and area are set after that.
            foreach (DataColumn c in t.Columns)
                row[c] = Convert.ChangeType(0, c.DataType);
            row["gp_name"] = name;
            row["area"] = area;
            t.Rows.Add(row);
            var set = new DataSet();
            set.Tables.Add(t);
            Directory.CreateDirectory(Path.Combine(folder, "GIDG"));
            set.WriteXml(Path.Combine(folder, "GIDG", "proj,inst.run,1,2,3.xml"), XmlWriteMode.WriteSchema);
            return folder;
        }

        [Fact]
        public void RowsExportAsCSharpInitialisers()
        {
            var text = new StringWriter();
            var calc = new cfs_calc_data();
            calc.group_time_windows = new[] { new cfs_timewindow_data(1.5, 2) };
            calc.calibration_standards = new cfs_cals_data[0];
            // The string is written as a verbatim literal and the numbers in C# form, giving a
            // constructor call that compiles.
            new cfs_pkm_data("A", 2, true).ExportInitializer(new ExportUtility(text));
            Assert.Equal("new cfs_pkm_data(@\"A\", 2, true)", text.ToString());
            text = new StringWriter();
            // The time windows come out as a typed array initialiser, and the default curve type
            // appears as CurveFitType.LINEAR.
            calc.ExportInitializer(new ExportUtility(text));
            Assert.Contains("new cfs_timewindow_data[] {new cfs_timewindow_data(1.5, 2)}", text.ToString());
            Assert.Contains("CurveFitType.LINEAR", text.ToString());
        }

        [Fact]
        public void RowsWriteCsvWithTheHeaderOnce()
        {
            string path = Path.Combine(TempFolder(), "gpt.csv");
            using (var csv = new StreamWriter(path))
            {
                var row = new cfs_gpt_data { total_id = "T", num_gps = 2 };
                // WriteValues takes whether to write the header first and returns that flag for
                // the next call. The first call writes the header and a row and returns false, so
                // the second writes only a row and also returns false.
                Assert.False(row.WriteValues(csv, row.WriteValues(csv, true)));
            }
            string[] lines = File.ReadAllLines(path);
            // The file holds one header and two rows.
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("total_id,num_gps,area,", lines[0]);
            // The string value is quoted and unset numbers are written as 0.
            Assert.StartsWith("\"T\",2,0,", lines[2]);
        }

        [Fact]
        public void SpectraAreWrittenAndReadBack()
        {
            byte[] file = WriteSpectra(new[] { 0.5, 1.0, 1.5 });
            // false opens the stream for reading, where WriteSpectra passes true to write.
            using (var spectra = new Spectra(new MemoryStream(file), false))
            {
                Assert.Equal(3u, spectra.Count);
                Assert.Equal(0.5, spectra.RTSpacing);
                Assert.Equal(42L, spectra.AcquTime);
                // Index 1 is the spectrum at 1.0, whose data was written as 1000 * 1.0 and 2000.
                Assert.Equal(new[] { 1000.0, 2000.0 }, spectra[1].Data);
                // 1.2 falls between the spectra at 1.0 and 1.5 and gets the one at 1.0.
                Assert.Equal(1.0, spectra.GetSpectrumAtRT(1.2).RT);
                Assert.False(spectra.CRCFailed);
            }
        }

        internal static byte[] WriteSpectra(double[] rts)
        {
            var stream = new MemoryStream();
            // Each CreateSpectrum adds a spectrum that the loop then fills. Close runs before
            // ToArray, so everything the Spectra object writes is in the stream when it is copied.
            var spectra = new Spectra(stream, true);
            spectra.RTSpacing = 0.5;
            spectra.AcquTime = 42;
            foreach (double rt in rts)
            {
                Spectrum s = spectra.CreateSpectrum(0);
                s.RT = rt;
                s.Data = new[] { 1000.0 * rt, 2000.0 };
            }
            spectra.Close();
            return stream.ToArray();
        }

        [Fact]
        public void CrcIsTheXmodemCrc16()
        {
            uint crc = 0;
            // 0x31C3 is the standard CRC-16/XMODEM check value for the nine ASCII digits
            // 123456789, starting from 0.
            Assert.Equal(0x31C3u, CRC.CalculateCRC(ref crc, "123456789"));
            uint[] table = CRC.InitCRCTable();
            // Starting from zero, the CRC of the single character b must equal entry b of the
            // lookup table, for all 256 values.
            for (int b = 0; b < 256; b++)
            {
                uint one = 0;
                Assert.Equal(table[b], CRC.CalculateCRC(ref one, ((char)b).ToString()));
            }
        }

        [Fact]
        public void RetentionTimeAverageMovesTheIdentificationWindow()
        {
            var pidp = new cfs_pidp_data { pk_max_x = 2.0, rt_update_count = 3, loc_win_minus = 0.2, loc_win_plus = 0.3 };
            // With Average, the stored time becomes the running mean: (2.0 * 3 + 4.0) / 4 = 2.5,
            // and the count goes from 3 to 4.
            pidp.UpdatePeakIdentificationMethod(4.0, RTUpdateModeType.Average);
            Assert.Equal(2.5, pidp.pk_max_x, 12);
            Assert.Equal(4, pidp.rt_update_count);
            // The window reaches loc_win_minus below and loc_win_plus above the updated time: 2.5
            // - 0.2 = 2.3 and 2.5 + 0.3 = 2.8.
            pidp.GetWindowFrame(out double left, out double right);
            Assert.Equal(2.3, left, 12);
            Assert.Equal(2.8, right, 12);
        }
    }
}
