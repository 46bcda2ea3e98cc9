/*
 * Covers the edge cases behind the job tests: file names that parse as other kinds or fail, atlas
 * ids, a missing snapshot and the cursor's limits. It also covers updates that replace the current
 * row object, recordset opens that fail or find no reader, and export and text round trips under a
 * culture with a decimal comma. The rest are spectra with a damaged CRC or an out-of-range time,
 * and the defaulting and remapping rules of the method rows. Folders, recordsets and spectra files
 * come from the helpers of CdsDataJobTests, and the class shares their Console collection because
 * Open redirects the console. The culture tests set the current thread's culture to de-DE and put
 * it back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookDataManager;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetManager;
using Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;
using Xunit;
using static CdsData.Tests.CdsDataJobTests;

namespace CdsData.Tests
{
    /// <summary>The rules, branches and error paths the 011 jobs rest on.</summary>
    [Collection("Console")]
    public class CdsDataRuleTests
    {
        [Fact]
        public void FileNameKindsAndBadNames()
        {
            var id = new DataId();
            // A .dir folder with no file in it parses as an AnalysisId, and the folder itself is
            // kept as WorkbookFolder.
            id.GetDataIdFromFilename(@"c:\d\proj\inst\run.dir");
            Assert.Equal(WorkbookFileType.AnalysisId, id.FileType);
            Assert.Equal("run", id.FileName);
            Assert.Equal(@"c:\d\proj\inst\run.dir", id.WorkbookFolder);

            // A .ana file inside the folder is also an AnalysisId. WorkbookFolder is then the
            // folder without the file, and Injection reads 1.
            id.GetDataIdFromFilename(@"c:\d\proj\inst\run.dir\run.ana");
            Assert.Equal(WorkbookFileType.AnalysisId, id.FileType);
            Assert.Equal(@"c:\d\proj\inst\run.dir", id.WorkbookFolder);
            Assert.Equal(1, id.Injection);

            // An r extension makes a RawDataId. Sample reads 1 here, where the i03 name in the job
            // test gave 15.
            id.GetDataIdFromFilename(@"c:\d\proj\inst\run.dir\00020015.r01");
            Assert.Equal(WorkbookFileType.RawDataId, id.FileType);
            Assert.Equal(1, id.Sample);

            // An unknown extension letter, and an injection with one digit instead of two, both
            // throw a plain Exception with the same message.
            Assert.Equal("Bad file name.", Assert.Throws<Exception>(() => id.GetDataIdFromFilename(@"c:\d\p\i\run.dir\00020015.x03")).Message);
            Assert.Equal("Bad file name.", Assert.Throws<Exception>(() => id.GetDataIdFromFilename(@"c:\d\p\i\run.dir\00020015.i3")).Message);
        }

        [Fact]
        public void AtlasIdChannelZeroIsChannelOne()
        {
            var id = new DataId();
            // A channel of 0 in the id is stored as channel 1, and Revision reads 1.
            id.GetDataIdFromAtlasDataId("p,i.run,2,3,0,1");
            Assert.Equal(1, id.Channel);
            Assert.Equal(1, id.Revision);
            // After the shorter id, which carries only project, instrument and name, Sample reads
            // 2.
            id.GetDataIdFromAtlasDataId("q,j.other");
            Assert.Equal("other", id.FileName);
            Assert.Equal(2, id.Sample);
        }

        [Fact]
        public void MissingSnapshotThrows()
        {
            // A fresh empty folder has no snapshot file, so loading throws FileNotFoundException
            // instead of returning a value.
            Assert.Throws<FileNotFoundException>(() => WorkbookDataManager.GetStaticWorkbookData(TempFolder(), "P", "I", "none"));
        }

        [Fact]
        public void CursorClampsAtBothEnds()
        {
            var table = new PKMTable();
            table.SetDataArray(new object[] { new cfs_pkm_data("A", 1, false), new cfs_pkm_data("B", 2, false), new cfs_pkm_data("C", 3, false) });
            // Moving past the last of the three rows sets RSEOF and leaves the current row on A.
            table.Move(5);
            Assert.True(table.RSEOF);
            Assert.Equal("A", table.current.pk_name);
            // MoveLast clears RSEOF.
            table.MoveLast();
            Assert.False(table.RSEOF);
            Assert.Equal("C", table.current.pk_name);
            // Move(-1), even from the last row, reports RSBOF.
            table.Move(-1);
            Assert.True(table.RSBOF);

            var empty = new PKMTable();
            // A null array gives an empty table that is at both BOF and EOF.
            empty.SetDataArray(null);
            Assert.True(empty.RSBOF && empty.RSEOF);
        }

        [Fact]
        public void UpdatesReachTheStoredRowsOfPpaPpa3AndProcp()
        {
            var ppa = new PPATable();
            ppa.SetDataArray(new object[] { new cfs_ppa_data() });
            // Assigning a new object to current and calling Update replaces the stored row, as
            // reading 1.5 back after MoveFirst shows. PPA3 and PROCP are checked for the same
            // rule.
            ppa.current = new cfs_ppa_data { start_x = 1.5 };
            ppa.Update();
            ppa.MoveFirst();
            Assert.Equal(1.5, ppa.current.start_x);

            var ppa3 = new PPA3Table();
            // PPA3 is filled from a List instead of an object array.
            ppa3.SetDataArrayFromList(new List<cfs_ppa3_data> { new cfs_ppa3_data() });
            ppa3.current = new cfs_ppa3_data { start_x = 2.5 };
            ppa3.Update();
            Assert.Equal(2.5, ppa3.GetDataArray()[0].start_x);

            var procp = new PROCPTable();
            // On an empty table, InsertNew(true) adds the first row, so the replacement has a row
            // to land in.
            procp.InsertNew(true);
            Assert.Equal(1, procp.GetRowCount());
            procp.current = new cfs_procp_data { ce_correction = true };
            procp.Update();
            procp.MoveFirst();
            Assert.True(procp.current.ce_correction);
        }

        [Fact]
        public void OpenFailsOnAMissingRecordsetAndReadsNothingForTablesWithoutAReader()
        {
            // The folder holds a recordset for sample 1 only.
            string folder = GidgProvider("G", 1);
            var missing = new GIDGTable();
            // Sample 9 has no file: Open returns false, prints a FileNotFoundException and leaves
            // the table empty.
            Assert.False(Open(missing, folder, 9, out string written));
            Assert.Contains("FileNotFoundException", written);
            Assert.Equal(0, missing.GetRowCount());

            var noReader = new PKMTable();
            // PKMTable gets no rows from Open even though the folder holds data; its return value
            // is not checked.
            Open(noReader, folder, 1, out written);
            Assert.Equal(0, noReader.GetRowCount());
        }

        [Fact]
        public void ARowWithAColumnOfAnotherTypeFailsTheOpenAndIsNotKept()
        {
            var table = new GIDGTable();
            // The area column is written as double instead of float. The read fails with
            // InvalidCastException and the row is not kept.
            Assert.False(Open(table, GidgProvider("G", 1, typeof(double)), 1, out string written));
            Assert.Contains("InvalidCastException", written);
            Assert.Equal(0, table.GetRowCount());
        }

        [Fact]
        public void RowsExportUnderADecimalCommaCultureAsCompilableCSharp()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 2.5 as 2,5, which would split a C# argument list; the assertions check
            // that a dot is written regardless.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var text = new StringWriter();
                new cfs_pkm_data("A", 2.5, true).ExportInitializer(new ExportUtility(text));
                Assert.Equal("new cfs_pkm_data(@\"A\", 2.5, true)", text.ToString());
                text = new StringWriter();
                // Only part of this export is checked: it ends with a closing parenthesis and
                // contains 1.5 between commas, so the culture has not split the number.
                new cfs_ssres_data { col_cap = 1.5 }.ExportInitializer(new ExportUtility(text));
                Assert.EndsWith(")", text.ToString());
                Assert.Contains(", 1.5, ", text.ToString());
                text = new StringWriter();
                // A timed group definition exports its start and end as a TimedIdentGroupRange
                // array.
                new cfs_pidp_data(new cfs_gidm_data { gp_name = "T", gp_type = GroupIdentType.PP_ID_TIMED_GROUP, start = 1.5, end = 2.25 })
                    .ExportInitializer(new ExportUtility(text));
                Assert.Contains("new TimedIdentGroupRange[] {new TimedIdentGroupRange(1.5, 2.25)}, ", text.ToString());
            }
            finally
            {
                // Restored in finally, so a failing assertion does not leave de-DE set for later
                // tests on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RawTraceTextReadsBackUnderADecimalCommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string path = Path.Combine(TempFolder(), "trace.txt");
                var trace = new RawDataTrace();
                // By the assertions, the nine numbers after the points set xFactor 1, xFSDMin 0,
                // xFSDMax 1.5, yFSDMin 0, yFSDMax 2.5, xMin 0.5, xMax 1, yMin 1.25 and yMax 2.5.
                trace.SetTrace(new[] { new RawDataPair(0.5, 1.25), new RawDataPair(1, 2.5) }, 1, 0, 1.5, 0, 2.5, 0.5, 1, 1.25, 2.5);
                trace.WriteRawTraceToText(path);
                var back = new RawDataTrace();
                back.ReadRawTraceFromText(path);
                Assert.Equal(new[] { 1, 0.5, 1, 1.25, 2.5, 0, 1.5, 0, 2.5 }, new[] { back.xFactor, back.xMin, back.xMax, back.yMin, back.yMax, back.xFSDMin, back.xFSDMax, back.yFSDMin, back.yFSDMax });
                // get_Point counts from 1: point 1 is the first pair written.
                back.DataPoints.get_Point(1, out double x, out double y);
                Assert.Equal(new[] { 0.5, 1.25 }, new[] { x, y });
                back.DataPoints.get_Point(2, out x, out y);
                Assert.Equal(new[] { 1, 2.5 }, new[] { x, y });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DamagedSpectrumFailsItsCrc()
        {
            byte[] file = WriteSpectra(new[] { 0.5, 1.0 });
            file[20] ^= 0xFF; // inside the first spectrum's payload
            // The CRC is not checked on opening: CRCFailed stays false until spectrum 0 is read,
            // and then turns true.
            using (var spectra = new Spectra(new MemoryStream(file), false))
            {
                Assert.False(spectra.CRCFailed);
                Assert.NotNull(spectra[0]);
                Assert.True(spectra.CRCFailed);
                // Index 2 is past the two spectra written and gives null instead of throwing.
                Assert.Null(spectra[2]);
            }
        }

        [Fact]
        public void SpectraOutsideTheRetentionTimesThrow()
        {
            // 2.0 lies beyond the last spectrum at 1.0, so GetSpectrumAtRT throws
            // ArgumentOutOfRangeException.
            byte[] file = WriteSpectra(new[] { 0.5, 1.0 });
            using (var spectra = new Spectra(new MemoryStream(file), false))
                Assert.Throws<ArgumentOutOfRangeException>(() => spectra.GetSpectrumAtRT(2.0));
        }

        [Fact]
        public void CurveTypeNoneReadsAsLinearAndDefaultsComeFromTheMethod()
        {
            // NONE assigned to rv_curve_type reads back as LINEAR; the calc row's curve_type
            // follows the same rule.
            var calm = new cfs_calm_data { curve_type = CurveFitType.QUADRATIC, force_thro_origin = true, rv_curve_type = CurveFitType.NONE };
            Assert.Equal(CurveFitType.LINEAR, calm.rv_curve_type);
            var calc = new cfs_calc_data { curve_type = CurveFitType.NONE };
            Assert.Equal(CurveFitType.LINEAR, calc.curve_type);
            // LoadDefaults copies the curve type and the origin forcing from the method row,
            // replacing the LINEAR that NONE read as.
            calc.LoadDefaults(calm);
            Assert.Equal(CurveFitType.QUADRATIC, calc.curve_type);
            Assert.True(calc.force_thro_origin);
        }

        [Fact]
        public void UnidentifiedResponseFactorModeIsRemappedUntilItThrows()
        {
            var calc = new cfs_calc_data { comp_type = ComponentType.UnidentifiedPeak, rf_mode = ResponseFactorMode.Standards };
            // For an unidentified peak, each call steps rf_mode on: Standards to NamedPeak, then
            // NamedPeak to PreviousPeak, and the third call throws.
            calc.UpdateUnidentRFMode();
            Assert.Equal(ResponseFactorMode.NamedPeak, calc.rf_mode);
            calc.UpdateUnidentRFMode();
            Assert.Equal(ResponseFactorMode.PreviousPeak, calc.rf_mode);
            Assert.Throws<ArgumentOutOfRangeException>(() => calc.UpdateUnidentRFMode());
        }

        [Fact]
        public void GroupDefinitionsBecomeNamedComponentsOrTimedRanges()
        {
            // A named group turns its peak name into the single component and has no timed ranges.
            var named = new cfs_pidp_data(new cfs_gidm_data { gp_name = "G", gp_type = GroupIdentType.PP_ID_NAMED_GROUP, pk_name = "Benzene" });
            Assert.Equal(new[] { "Benzene" }, named.named_ident_group_components);
            Assert.Empty(named.timed_ident_group_range);

            // A timed group keeps start and end as its one range, and the calibrate quantitation
            // type marks it as a calibration group.
            var timed = new cfs_pidp_data(new cfs_gidm_data { gp_name = "T", gp_type = GroupIdentType.PP_ID_TIMED_GROUP, start = 1, end = 2,
                quant_type = GroupQuantType.CQ_QUANT_CALIBRATE_GROUP });
            Assert.Equal(2, timed.timed_ident_group_range[0].end);
            Assert.True(timed.is_calibration_group);
        }

        [Fact]
        public void RetentionTimeUpdateRules()
        {
            var all = new cfs_pidp_data { pk_id_mode = IdentificationPeakIdMode.All };
            // Updating a row whose peak id mode is All throws a plain Exception.
            Assert.Throws<Exception>(() => all.UpdatePeakIdentificationMethod(1, RTUpdateModeType.Update));
            var pidp = new cfs_pidp_data { pk_max_x = 2, rt_update_count = 5 };
            // Update mode gives 3, halfway between 2 and 4. The count of 5 does not weight it, as
            // Average would: (2 * 5 + 4) / 6.
            pidp.UpdatePeakIdentificationMethod(4, RTUpdateModeType.Update);
            Assert.Equal(3, pidp.pk_max_x);
            // Initialise takes the new time as it is and restarts the count at 1.
            pidp.UpdatePeakIdentificationMethod(7, RTUpdateModeType.Initialise);
            Assert.Equal(7, pidp.pk_max_x);
            Assert.Equal(1, pidp.rt_update_count);
        }

        [Fact]
        public void ResultsAndCalibrationValuesAreCleared()
        {
            var ssres = new cfs_ssres_data();
            // Results are set to the NOT_CALCULATED marker, not to zero.
            ssres.SetResultsToNC();
            Assert.Equal(CDSMaths.NOT_CALCULATED, ssres.col_cap);

            var calv = new cfs_calv_data { std_volume = 5, std_purity = 50, DilutionFactor = 3, pk_name = "A" };
            // Volume, purity and dilution go back to 1, 100 and 1, while the peak name is kept.
            calv.InitialiseCalibrationValues();
            Assert.Equal(1, calv.std_volume);
            Assert.Equal(100, calv.std_purity);
            Assert.Equal(1, calv.DilutionFactor);
            Assert.Equal("A", calv.pk_name);
        }

        [Fact]
        public void TimedGroupWindowsRoundTripThroughText()
        {
            var calc = new cfs_calc_data();
            // Windows are written one per line as <start;end>.
            calc.group_time_windows_as_string = "<1.5;2.5>" + Environment.NewLine + "<3;4>";
            Assert.Equal(2, calc.group_time_windows.Length);
            Assert.Equal(2.5, calc.group_time_windows[0].end_time);
            // Reading back gives every line, the last one included, a trailing newline.
            Assert.Equal("<1.5;2.5>" + Environment.NewLine + "<3;4>" + Environment.NewLine, calc.group_time_windows_as_string);
            // A line with only one number is dropped, leaving only the first window.
            calc.group_time_windows_as_string = "<1;2>" + Environment.NewLine + "<3>";
            Assert.Equal("<1;2>" + Environment.NewLine, calc.group_time_windows_as_string);
        }
    }
}
