// The start of part 011 (CDS data definitions): parses a data id, saves and loads a workbook
// snapshot, walks a table, opens a table from an Atlas workbook, writes and reads back spectra,
// and computes the CRC, on input the user names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookDataManager;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetManager;
using Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData;

namespace Host
{
    /// <summary>
    /// <c>cdsdata id PATH|ATLAS-ID</c>; <c>cdsdata snapshot FOLDER/ PROJECT INSTRUMENT WORKBOOK [METHOD-ID...]</c>;
    /// <c>cdsdata table FILE [rename=ROW:NAME] [insert=ROW] [delete=ROW]</c> (FILE: "name max_x" a line);
    /// <c>cdsdata open FOLDER GIDG|GPT DATA-ID SAMPLE INJECTION CHANNEL</c>;
    /// <c>cdsdata spectra RAWFILE INPUT [rt=RT]</c> (INPUT: "RT value..." a line); <c>cdsdata crc TEXT... | --table</c>.
    /// </summary>
    public static class CdsDataVerb
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static int Run(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "id": return Id(args[1]);
                case "snapshot": return Snapshot(args);
                case "table": return Table(args);
                case "open": return Open(args);
                case "spectra": return WriteAndReadSpectra(args);
                case "crc": return Crc(args);
                default:
                    Console.Error.WriteLine("usage: cdsdata id|snapshot|table|open|spectra|crc ... (see CdsDataVerb.cs)");
                    return 2;
            }
        }

        private static int Id(string text)
        {
            var id = new DataId();
            if (text.Contains("\\") || text.Contains("/"))
                id.GetDataIdFromFilename(text.Replace('/', '\\'));
            else
                id.GetDataIdFromAtlasDataId(text);
            Console.WriteLine("Project {0}, Instrument {1}, FileName {2}, Channel {3}, Sample {4}, Injection {5}, Revision {6}, FileType {7}",
                id.Project, id.Instrument, id.FileName, id.Channel, id.Sample, id.Injection, id.Revision, id.FileType);
            Console.WriteLine("WorkbookFolder {0}, ShortId {1}", id.WorkbookFolder, id.ShortId());
            return 0;
        }

        private static int Snapshot(string[] args)
        {
            var wb = new WorkbookData { ProjectName = args[2], InstrumentName = args[3], WorkbookName = args[4] };
            for (int i = 5; i < args.Length; i++)
                wb.AddInstrumentMethodInfo(args[i], 2, 1, i - 4, "<method id=\"" + args[i] + "\"/>");
            var peaks = new PeakResultsData { GidgEntries = new[] { new cfs_gidg_data { gp_name = "group 1", area = 12.5 } } };
            var channel = new ChannelData { PeakResultsDataEntries = new[] { peaks } };
            var sample = new SampleData { InjectionDataEntries = new[] { new InjectionData { ChannelDataEntries = new[] { channel } } } };
            sample.SetVsamData(new cfs_vsam_data { num_inj = 1, mth_id = args.Length > 5 ? args[5] : "" });
            wb.SampleDataEntries = new[] { sample };
            WorkbookDataManager.SetStaticWorkbookData(wb, args[1]);
            Console.WriteLine("saved {0}", WorkbookDataManager.GetFullSerializedFileName(args[1], args[2], args[3], args[4]));

            WorkbookData back = WorkbookDataManager.GetStaticWorkbookData(args[1], args[2], args[3], args[4]);
            Console.WriteLine("loaded {0}/{1}/{2}", back.ProjectName, back.InstrumentName, back.WorkbookName);
            foreach (WorkbookData.InstrMethodInfo m in back.InstrMethods ?? new List<WorkbookData.InstrMethodInfo>())
                Console.WriteLine("  instrument method {0} (sample {1}, injection {2}): {3}", m.MethodId, m.SampleNumber, m.InjectionNumber, m.MethodCfsml);
            cfs_gidg_data group = back.SampleDataEntries[0].InjectionDataEntries[0].ChannelDataEntries[0].PeakResultsDataEntries[0].GidgEntries[0];
            Console.WriteLine("  group {0}: area {1}; sample method {2}", group.gp_name, group.area.ToString(Inv), back.SampleDataEntries[0].VsamEntries.mth_id);
            return 0;
        }

        private static int Table(string[] args)
        {
            var rows = new List<object>();
            foreach (string line in File.ReadAllLines(args[1]))
            {
                string[] parts = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && !parts[0].StartsWith("#"))
                    rows.Add(new cfs_pkm_data(parts[0], double.Parse(parts[1], Inv), parts.Length > 2 && bool.Parse(parts[2])));
            }
            var table = new PKMTable();
            table.SetDataArray(rows.ToArray());
            for (int i = 2; i < args.Length; i++)
            {
                string[] op = args[i].Split('=', ':');
                table.Move(int.Parse(op[1]));
                if (op[0] == "rename")
                {
                    table.current.pk_name = op[2];
                    table.Update();
                }
                else if (op[0] == "insert")
                    table.InsertNew(true);
                else if (op[0] == "delete")
                    table.Delete();
            }
            Console.WriteLine("{0} rows:", table.GetRowCount());
            for (table.MoveFirst(); !table.RSEOF; table.MoveNext())
                Console.WriteLine("  {0}\t{1}\t{2}", table.current.pk_name, table.current.pk_max_x.ToString(Inv), table.current.is_group);
            var export = new ExportUtility(Console.Out);
            foreach (cfs_pkm_data row in table.GetDataArray())
            {
                row.ExportInitializer(export);
                export.WriteLine();
            }
            return 0;
        }

        private static int Open(string[] args)
        {
            var connection = new ADODB.Connection();
            connection.Open(args[1]);
            GenericTable table;
            if (args[2] == "GIDG")
                table = new GIDGTable();
            else
                table = new GPTTable();
            bool opened = table.Open(connection, args[3], int.Parse(args[4]), int.Parse(args[5]), int.Parse(args[6]), args[2]);
            Console.WriteLine();
            Console.WriteLine("Open returned {0}; {1} rows; CSV name {2}", opened, table.GetRowCount(), table.DataFilename);
            var csv = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
            bool header = true;
            foreach (object row in table.Rows)
                header = row is cfs_gidg_data ? ((cfs_gidg_data)row).WriteValues(csv, header) : ((cfs_gpt_data)row).WriteValues(csv, header);
            return 0;
        }

        private static int WriteAndReadSpectra(string[] args)
        {
            var input = new List<double[]>();
            foreach (string line in File.ReadAllLines(args[2]))
            {
                string[] parts = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && !parts[0].StartsWith("#"))
                    input.Add(Array.ConvertAll(parts, p => double.Parse(p, Inv)));
            }
            using (var file = new FileStream(args[1], FileMode.Create, FileAccess.ReadWrite))
            {
                var spectra = new Spectra(file, true);
                spectra.xFactor = 1;
                spectra.xMin = 0;
                spectra.xMax = input[0].Length - 2;
                spectra.RTSpacing = input.Count > 1 ? input[1][0] - input[0][0] : 0;
                spectra.AcquTime = 0;
                foreach (double[] values in input)
                {
                    Spectrum s = spectra.CreateSpectrum(0);
                    s.RT = values[0];
                    s.Data = new double[values.Length - 1];
                    Array.Copy(values, 1, s.Data, 0, s.Data.Length);
                    s.TIC = 0;
                    foreach (double v in s.Data)
                        s.TIC += v;
                }
                spectra.Close();
            }
            Console.WriteLine("wrote {0} spectra to {1} ({2} bytes)", input.Count, args[1], new FileInfo(args[1]).Length);
            using (var file = new FileStream(args[1], FileMode.Open, FileAccess.Read))
            using (var spectra = new Spectra(file, false))
            {
                Console.WriteLine("read {0} spectra; xMin {1}, xMax {2}, RT spacing {3}", spectra.Count, spectra.xMin, spectra.xMax, spectra.RTSpacing.ToString(Inv));
                for (uint i = 0; i < spectra.Count; i++)
                {
                    Spectrum s = spectra[i];
                    Console.WriteLine("  RT {0}: TIC {1}, {2} points: {3}", s.RT.ToString(Inv), s.TIC.ToString(Inv), s.Count,
                        string.Join(" ", Array.ConvertAll(s.Data, v => v.ToString(Inv))));
                }
                foreach (string arg in args)
                    if (arg.StartsWith("rt="))
                    {
                        Spectrum s = spectra.GetSpectrumAtRT(double.Parse(arg.Substring(3), Inv));
                        Console.WriteLine("  spectrum at RT {0}: RT {1}, data / 1000: {2}", arg.Substring(3), s.RT.ToString(Inv),
                            string.Join(" ", Array.ConvertAll(s.Data, v => v.ToString(Inv))));
                    }
                Console.WriteLine("CRC failed: {0}", spectra.CRCFailed);
            }
            return 0;
        }

        private static int Crc(string[] args)
        {
            if (args.Length > 1 && args[1] == "--table")
            {
                CRC.WriteCRCTable(CRC.InitCRCTable());
                Console.WriteLine("wrote {0}", Path.GetFullPath("CRCTable.txt"));
                return 0;
            }
            uint all = 0;
            for (int i = 1; i < args.Length; i++)
            {
                uint crc = 0;
                Console.WriteLine("CRC-16 of \"{0}\": 0x{1:x4}", args[i], CRC.CalculateCRC(ref crc, args[i]));
                CRC.CalculateCRC(ref all, args[i]);
            }
            Console.WriteLine("CRC-16 of them all, chained: 0x{0:x4}", all);
            return 0;
        }
    }
}
