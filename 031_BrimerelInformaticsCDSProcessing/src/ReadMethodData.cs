/*
 * Collects the method settings for one sample, injection and channel into a single MethodData by
 * reading a series of tables through AtlasDataReader. The constructor does all the work. Each Read
 * step opens a table through GetSpecificRS with a numeric identifier, rewinds it with MoveFirst
 * and stores its rows on MD. ReadData afterwards only hands back that filled object. The order of
 * calls matters because later steps use what earlier ones stored: the SS entry is built from the
 * PPA rows, CALC defaults come from the CALM record, and the unidentified-peak CALC row takes its
 * response mode from CALM.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    internal class ReadMethodData
    {
        /// <summary>
        /// Created up front so every Read step can assign into it; this is the object ReadData
        /// returns.
        /// </summary>
        private MethodData _MD = new MethodData();
        private AtlasDataReader _ADR;
        private DataId _DataId;
        private List<string> _channelComponents = new List<string>();

        /// <summary>
        /// Runs every read in a fixed sequence. Any exception from a read or a cast leaves the
        /// constructor, so no partly filled instance is handed out.
        /// </summary>
        public ReadMethodData(AtlasDataReader adr, DataId dataId)
        {
            ADR = adr;
            DataId = dataId;

            ReadPPAData();
            ReadPPA3Data();
            bool foundChanPPA = false;
            // Picks the first PPA row whose channel_no equals the requested channel. The break
            // stops a later row for the same channel from replacing the SS entry.
            foreach (cfs_ppa_data d in MD.PpaEntries)
            {
                if (d.channel_no == dataId.Channel)
                {
                    GenerateSSDataFromPPA(d);
                    foundChanPPA = true;
                    break;
                }
            }

            // Falls back to element 0 when no row matches, so at least one PPA row must exist;
            // with an empty array the index throws. For example, rows for channels 2 and 3 and a
            // request for channel 1 use the channel 2 row.
            if (!foundChanPPA) GenerateSSDataFromPPA(MD.PpaEntries[0]);

            ReadSCMData();
            ReadChannelData();
            ReadVticAndVtieData();
            ReadPIDPData();
            ReadGIDMData();
            // ReadCALMData must come before ReadCALCData, because CALC rows with use_def take
            // their defaults from MD.CalmEntries. Both must come before
            // WriteCalmRFModeToUnidentCalcRow, which reads both.
            ReadCALMData();
            ReadCALCData();
            WriteCalmRFModeToUnidentCalcRow();      // not done in Atlas (probably to simplify simultaneously reading of data)
            ReadCALVData();
            ReadCALSData();
            ReadStandards();
        }

        public MethodData MD
        {
            get { return _MD; }
            set { _MD = value; }
        }

        public AtlasDataReader ADR
        {
            get { return _ADR; }
            set { _ADR = value; }
        }

        public DataId DataId
        {
            get { return _DataId; }
            set { _DataId = value; }
        }

        private void ReadPPAData()
        {
            // Reads for the requested sample, injection and channel. The cast throws if
            // GetSpecificRS returns another table type for this identifier.
            ADR_PPATable ppaTable = (ADR_PPATable)ADR.GetSpecificRS(16777223, DataId.Sample, DataId.Injection, DataId.Channel);
            ppaTable.MoveFirst();
            MD.PpaEntries = ppaTable.GetArray();
        }

        private void ReadPPA3Data()
        {
            ADR_PPA3Table ppa3Table = (ADR_PPA3Table)ADR.GetSpecificRS(16777273, DataId.Sample, DataId.Injection, DataId.Channel);
            ppa3Table.MoveFirst();
            // Copies the rows into a new cfs_ppa3_data array of the same count, so MD holds a
            // typed array. PIDP, GIDM, CALC and CALV use the same pattern.
            ArrayList list = new ArrayList(ppa3Table.GetArray());
            int iLength = list.Count;
            MD.Ppa3Entries = new cfs_ppa3_data[iLength];
            list.CopyTo(MD.Ppa3Entries);
        }

        // generate one SSDATA struct from PPA map for calculating peaks
        private void GenerateSSDataFromPPA(cfs_ppa_data data)
        {
            // Passes the PPA fields straight to the SS constructor. The literal true and a second
            // body_id fill the last two parameters.
            cfs_ss_data ssData = new cfs_ss_data(data.stats_to_calc,
                data.max_fit_lo, data.width_fit_lo, data.width_fit_hi,
                data.tail_factor_lo, data.tail_factor_hi, data.moment_hi,
                data.tail_factor_pos, data.asymm_ratio_pos, data.void_vol_time,
                data.body_id, data.vv_time_type, data.res_ratio_const,
                data.col_eff_const, data.width_type, data.col_length,
                data.default_tick, data.res_pk_type, true, data.body_id);
            // Leaves MD.SsEntries with exactly one entry, replacing anything assigned before.
            MD.SsEntries = new cfs_ss_data[1];
            MD.SsEntries[0] = ssData;
        }

        private void ReadSCMData()
        {
            ADR_SCMTable scmTable = (ADR_SCMTable)ADR.GetSpecificRS(16777216, DataId.Sample, DataId.Injection, DataId.Channel);
            scmTable.MoveFirst();
            MD.ScmEntries = scmTable.GetArray();
        }

        // this opens the Channel table using ADR
        private void ReadChannelData()
        {
            // Passes channel 1 instead of DataId.Channel, so the same channel table is read
            // whichever channel was requested.
            ADR_CHANNELTable channelTable = (ADR_CHANNELTable)ADR.GetSpecificRS(16777283, DataId.Sample, DataId.Injection, 1);
            channelTable.MoveFirst();
            MD.ChannelEntries = channelTable.GetArray();
        }

        private void ReadVticAndVtieData()
        {
            List<cfs_vtic_data> vticList = new List<cfs_vtic_data>();
            List<cfs_vtie_data> vtieList = new List<cfs_vtie_data>();
            ADR_CHANNELTable chanTable = (ADR_CHANNELTable)ADR.GetSpecificRS(16777283, DataId.Sample, DataId.Injection, 1);
            chanTable.MoveFirst();

            // go through channel table and read data for each channel
            for (bool rseof = chanTable.RSBOF && chanTable.RSEOF; !chanTable.RSEOF || rseof; rseof = false)
            {
                int sample = DataId.Sample, injection = DataId.Injection;
                int channel = chanTable.current.channel_no;
                // empty channel table: use channel 1
                if (channel == 0 && rseof)
                    channel = 1;

                // read VTIC data
                ADR_VTICTable vticTable = (ADR_VTICTable)ADR.GetSpecificRS(184614928, sample, injection, channel);
                vticTable.MoveFirst();

                // read VTIE data
                ADR_VTIETable vtieTable = (ADR_VTIETable)ADR.GetSpecificRS(184614927, sample, injection, channel);
                vtieTable.MoveFirst();

                // Appends each channel's rows, so the final arrays hold all channels' rows in
                // channel-table order; with channels 1 and 2 the rows for 1 come first.
                vticList.AddRange(vticTable.GetArray());
                vtieList.AddRange(vtieTable.GetArray());

                // go to the next record
                if (!chanTable.RSEOF)
                    chanTable.MoveNext();
            }

            // save data
            MD.VticEntries = vticList.ToArray();
            MD.VtieEntries = vtieList.ToArray();
        }

        private void ReadPIDPData()
        {
            ADR_PIDPTable pidpTable = (ADR_PIDPTable)ADR.GetSpecificRS(16777225, DataId.Sample, DataId.Injection, DataId.Channel);
            pidpTable.MoveFirst();
            ArrayList list = new ArrayList(pidpTable.GetArray());
            _channelComponents.Add("_?Unident");
            // save the data
            int iLength = list.Count;
            MD.PidpEntries = new cfs_pidp_data[iLength];
            list.CopyTo(MD.PidpEntries);
        }

        private void ReadGIDMData()
        {
            ADR_GIDMTable gidmTable = (ADR_GIDMTable)ADR.GetSpecificRS(16777231, DataId.Sample, DataId.Injection, DataId.Channel);
            gidmTable.MoveFirst();
            ArrayList gidmList = new ArrayList(gidmTable.GetArray());
            int iLength = gidmList.Count;
            MD.GidmEntries = new cfs_gidm_data[iLength];
            gidmList.CopyTo(MD.GidmEntries);
        }

        private void ReadCALMData()
        {
            ADR_CALMTable calmTable = (ADR_CALMTable)ADR.GetSpecificRS(16777219, DataId.Sample, DataId.Injection, DataId.Channel);
            calmTable.MoveFirst();
            // Keeps only the current row after MoveFirst, so MD gets one CALM record rather than
            // an array.
            MD.SetCalmData(calmTable.current);
        }

        private void ReadCALCData()
        {
            ADR_CALCTable calcTable = (ADR_CALCTable)ADR.GetSpecificRS(16777220, DataId.Sample, DataId.Injection, DataId.Channel);
            calcTable.MoveFirst();
            ArrayList calcList = new ArrayList(calcTable.GetArray());
            int iLength = calcList.Count;
            // Casts each element to CALCData. Rows with use_def set are filled from the CALM
            // record before the array is stored.
            foreach (CALCData calc in calcList)
            {
                if (calc.use_def)
                    calc.LoadDefaults(MD.CalmEntries);
            }

            // save data
            MD.CalcEntries = new cfs_calc_data[iLength];
            calcList.CopyTo(MD.CalcEntries);
        }

        private void WriteCalmRFModeToUnidentCalcRow()
        {
            // Updates only the first UnidentifiedPeak row, and leaves everything unchanged when
            // there is none. The assignment reaches the stored row because the loop variable
            // refers to the array element itself.
            foreach (cfs_calc_data calc in MD.CalcEntries)
            {
                if (calc.comp_type == ComponentType.UnidentifiedPeak)
                {
                    calc.rf_mode = MD.CalmEntries.uncal_pk_rsp_type;
                    break;
                }
            }
        }

        private void ReadCALVData()
        {
            ADR_CALVTable calvTable = (ADR_CALVTable)ADR.GetSpecificRS(16777221, DataId.Sample, DataId.Injection, DataId.Channel);
            calvTable.MoveFirst();
            ArrayList calvArray = new ArrayList(calvTable.GetArray());
            int iLength = calvArray.Count;
            MD.CalvEntries = new cfs_calv_data[iLength];
            calvArray.CopyTo(MD.CalvEntries);
        }

        private void ReadCALSData()
        {
            ADR_CALSTable calsTable = (ADR_CALSTable)ADR.GetSpecificRS(16777229, DataId.Sample, DataId.Injection, DataId.Channel);
            calsTable.MoveFirst();
            MD.CalsEntries = calsTable.GetArray();
        }

        /// <summary>
        /// Returns the object filled by the constructor without reading again, so repeated calls
        /// give the same instance.
        /// </summary>
        public MethodData ReadData()
        {
            return MD;
        }

        private void ReadStandards()
        {
            // Uses table 9 at sample, injection and channel 1 instead of DataId. The standards
            // therefore do not depend on which sample, injection or channel was requested.
            ADR_STDTable stdTable = (ADR_STDTable)ADR.GetSpecificRS(9, 1, 1, 1);
            stdTable.MoveFirst();
            MD.StdEntries = stdTable.GetArray();
        }
    }
}
