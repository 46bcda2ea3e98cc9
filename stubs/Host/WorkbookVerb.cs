// The start of part 031 (workbook reader): reads a workbook folder as the host's import does and
// prints the tree it built, with the reader's progress messages.
using System;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;

namespace Host
{
    /// <summary>
    /// <c>workbook PATH\NAME.ana [OPTIONS]</c>: reads the workbook whose folder holds NAME.ana (OPTIONS:
    /// ProgressUpdater flags, 1 verbose, 2 debug, 4 trace; default 0) and prints samples, injections,
    /// channels, peaks, raw data, methods, log, histories and instrument methods, then closes it.
    /// </summary>
    public static class WorkbookVerb
    {
        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: workbook PATH/NAME.ana [OPTIONS]");
                return 2;
            }
            var id = new DataId();
            id.GetDataIdFromFilename(System.IO.Path.GetFullPath(args[0]).Replace('/', '\\'));
            ProgressUpdater.Options = args.Length > 1 ? uint.Parse(args[1]) : 0u;
            ProgressUpdater.ProgressUpdated += (s, e) => Console.WriteLine("[{0}] {1}", e.UpdateType, e.Message);

            using (var reader = new ReadWorkbookData(id))
            {
                if (!reader.ReadData())
                {
                    Console.WriteLine("Workbook {0} could not be opened.", id.WorkbookFolder);
                    return 1;
                }
                Print(reader.WbData);
            }
            return 0;
        }

        private static void Print(WorkbookData wb)
        {
            Console.WriteLine("Workbook {0}/{1}/{2}", wb.ProjectName, wb.InstrumentName, wb.WorkbookName);
            foreach (SampleData sample in wb.SampleDataEntries)
            {
                Console.WriteLine("  Sample: method {0}, {1} injection(s), {2} internal standard(s)",
                    sample.VsamEntries.mth_id, sample.VsamEntries.num_inj, sample.IstdEntries.Length);
                foreach (InjectionData injection in sample.InjectionDataEntries)
                {
                    Console.WriteLine("    Injection {0}.{1}", injection.InjEntries.sam_no, injection.InjEntries.sam_inj_no);
                    foreach (ChannelData channel in injection.ChannelDataEntries)
                        PrintChannel(channel);
                }
            }
            foreach (MethodData method in wb.MethodDataEntries ?? new MethodData[0])
                Console.WriteLine("  Method {0}: {1} PPA, {2} CALC row(s), calibration {3}",
                    method.MethodName, method.PpaEntries.Length, method.CalcEntries.Length, method.CalmEntries.cal_type);
            foreach (object line in wb.ProcessingLog ?? new System.Collections.ArrayList())
                Console.WriteLine("  Log: {0}", line);
            Console.WriteLine("  Histories: {0} change(s), {1} audit event(s); {2} injection status row(s)",
                wb.VhistEntries.Count, wb.AudevtEntries.Count, wb.InjstEntries.Length);
            foreach (WorkbookData.InstrMethodInfo info in wb.InstrMethods ?? new System.Collections.Generic.List<WorkbookData.InstrMethodInfo>())
                Console.WriteLine("  Instrument method {0}.{1} type {2}: {3}", info.SampleNumber, info.InjectionNumber, info.SnapshotType,
                    info.IsMessagePlaceHolder ? info.Message : info.MethodId + " " + info.MethodCfsml);
        }

        private static void PrintChannel(ChannelData channel)
        {
            cfs_channel_data c = channel.ChannelEntries;
            Console.WriteLine("      Channel {0} '{1}' ({2}{3})", c.channel_no, c.channel_name, c.provider_no, c.threed_flag ? ", 3D" : "");
            foreach (PeakResultsData results in channel.PeakResultsDataEntries)
                foreach (cfs_pk_data peak in results.PkEntries)
                    Console.WriteLine("        Peak {0} {1} at {2}, height {3}", peak.pk_no, peak.pk_name, peak.raw_max_x, peak.raw_hght);
            foreach (WorkbookRawData raw in channel.RawDataEntries)
                if (raw != null)
                    foreach (cfs_iif_data iif in raw.IifEntries)
                        Console.WriteLine("        Raw data: {0} ({1}), FSD {2}, rate {3}, {4} point(s), temp file {5}",
                            iif.YAxisLabel, iif.ProviderNo, iif.FSD, iif.DataRate, iif.DataPoints, raw.RawDataFile != null);
        }
    }
}
