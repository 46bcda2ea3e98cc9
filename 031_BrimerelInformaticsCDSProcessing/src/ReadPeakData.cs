/*
 * Gathers peak results, and the settings tables read alongside them, for one sample, injection and
 * channel into a single PeakResultsData. The constructor calls one reader per table. Each reader
 * opens its table through GetSpecificRS with a numeric identifier and the DataId values, rewinds
 * it and assigns its rows to a PD property; ReadData then just returns PD. Several readers share
 * one table class and differ only in identifier and target property. The last step patches the
 * unidentified-peak CALC row from the CALM rows, so it must stay after both of those reads.
 */
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    internal class ReadPeakData
    {
        /// <summary>
        /// PD is created before any read because every reader assigns into it. An exception from a
        /// read or cast leaves the constructor.
        /// </summary>
        public ReadPeakData(AtlasDataReader adr, DataId dataId)
        {
            PD = new PeakResultsData();
            ADR = adr;
            DataId = dataId;
            ReadPKData();
            ReadPKGData();
            ReadPKMData();
            ReadPKTData();
            ReadSQCalvData();
            ReadSUInjData();
            ReadVPpa3Data();
            ReadSIInjData();
            ReadSIPpaData();
            ReadSPInjData();
            ReadSPPidpData();
            ReadSCInjData();
            ReadSCCalsData();
            ReadSCIstdData();
            ReadSQInjData();
            ReadSQCalmData();
            ReadSQCalcData();
            ReadSuppa3Data();
            ReadSQCSTData();
            ReadIRCResultData();
            ReadGIDGData();
            ReadLibSrchResData();

            // Must stay after ReadSQCalmData and ReadSQCalcData, whose arrays it reads.
            WriteCalmRFModeToUnidentCalcRow();
        }

        /// <summary>
        /// These can be reassigned after construction, but all reads have already run by then, so
        /// changing ADR or DataId does not refresh PD.
        /// </summary>
        public PeakResultsData PD { get; set; }
        public AtlasDataReader ADR { get; set; }
        public DataId DataId { get; set; }

        private void ReadIRCResultData()
        {
            // Cast to the generic ADRTable<IRCRESULTData>; ReadLibSrchResData uses the same
            // generic form.
            ADRTable<IRCRESULTData> ircResultTable = (ADRTable<IRCRESULTData>)ADR.GetSpecificRS(33554451, DataId.Sample, DataId.Injection, DataId.Channel);
            ircResultTable.MoveFirst();
            PD.IRCResultEntries = ircResultTable.GetArray();
        }

        private void ReadPKData()
        {
            // Every reader follows the same three steps: fetch by identifier for DataId's sample,
            // injection and channel, rewind with MoveFirst, then assign GetArray to PD. A table of
            // an unexpected type makes the cast throw.
            ADR_PKTable pkTable = (ADR_PKTable)ADR.GetSpecificRS(33554433, DataId.Sample, DataId.Injection, DataId.Channel);
            pkTable.MoveFirst();
            PD.PkEntries = pkTable.GetArray();
        }

        private void ReadPKGData()
        {
            ADR_PKGTable pkgTable = (ADR_PKGTable)ADR.GetSpecificRS(33554434, DataId.Sample, DataId.Injection, DataId.Channel);
            pkgTable.MoveFirst();
            PD.PkgEntries = pkgTable.GetArray();
        }

        private void ReadPKMData()
        {
            ADR_PKMTable pkmTable = (ADR_PKMTable)ADR.GetSpecificRS(33554435, DataId.Sample, DataId.Injection, DataId.Channel);
            pkmTable.MoveFirst();
            PD.PkmEntries = pkmTable.GetArray();
        }

        private void ReadPKTData()
        {
            ADR_PKTTable pktTable = (ADR_PKTTable)ADR.GetSpecificRS(33554447, DataId.Sample, DataId.Injection, DataId.Channel);
            pktTable.MoveFirst();
            PD.PktEntries = pktTable.GetArray();
        }

        private void ReadSQCalvData()
        {
            // Reads a CALV table under a different identifier from the one ReadMethodData uses,
            // and stores it as its own PD array.
            ADR_CALVTable calvTable = (ADR_CALVTable)ADR.GetSpecificRS(201326645, DataId.Sample, DataId.Injection, DataId.Channel);
            calvTable.MoveFirst();
            PD.SQCalvEntries = calvTable.GetArray();
        }
        private void ReadSQCSTData()
        {
            ADR_SQCSTTable sqcstTable = (ADR_SQCSTTable)ADR.GetSpecificRS(201326646, DataId.Sample, DataId.Injection, DataId.Channel);
            sqcstTable.MoveFirst();
            PD.SqcstEntries = sqcstTable.GetArray();
        }

        private void ReadSUInjData()
        {
            // The SU, SI, SP, SC and SQ INJ reads all go through ADR_INJTable and differ only in
            // identifier and destination property.
            ADR_INJTable injTable = (ADR_INJTable)ADR.GetSpecificRS(201326602, DataId.Sample, DataId.Injection, DataId.Channel);
            injTable.MoveFirst();
            PD.SUInjEntries = injTable.GetArray();
        }

        private void ReadSIInjData()
        {
            ADR_INJTable injTable = (ADR_INJTable)ADR.GetSpecificRS(201326612, DataId.Sample, DataId.Injection, DataId.Channel);
            injTable.MoveFirst();
            PD.SIInjEntries = injTable.GetArray();
        }

        private void ReadSPInjData()
        {
            ADR_INJTable injTable = (ADR_INJTable)ADR.GetSpecificRS(201326622, DataId.Sample, DataId.Injection, DataId.Channel);
            injTable.MoveFirst();
            PD.SPInjEntries = injTable.GetArray();
        }

        private void ReadSCInjData()
        {
            ADR_INJTable injTable = (ADR_INJTable)ADR.GetSpecificRS(201326632, DataId.Sample, DataId.Injection, DataId.Channel);
            injTable.MoveFirst();
            PD.SCInjEntries = injTable.GetArray();
        }

        private void ReadSQInjData()
        {
            ADR_INJTable injTable = (ADR_INJTable)ADR.GetSpecificRS(201326642, DataId.Sample, DataId.Injection, DataId.Channel);
            injTable.MoveFirst();
            PD.SQInjEntries = injTable.GetArray();
        }

        private void ReadVPpa3Data()
        {
            // Stores its rows in SIPpa3Entries, while ReadSuppa3Data fills SUPpa3Entries from
            // another identifier.
            ADR_PPA3Table ppa3Table = (ADR_PPA3Table)ADR.GetSpecificRS(184614925, DataId.Sample, DataId.Injection, DataId.Channel);
            ppa3Table.MoveFirst();
            PD.SIPpa3Entries = ppa3Table.GetArray();
        }

        private void ReadSIPpaData()
        {
            ADR_PPATable ppaTable = (ADR_PPATable)ADR.GetSpecificRS(201326613, DataId.Sample, DataId.Injection,
                DataId.Channel);
            ppaTable.MoveFirst();
            PD.SIPpaEntries = ppaTable.GetArray();
        }

        private void ReadSuppa3Data()
        {
            ADR_PPA3Table ppa3Table = (ADR_PPA3Table)ADR.GetSpecificRS(201326653, DataId.Sample, DataId.Injection, DataId.Channel);
            ppa3Table.MoveFirst();
            PD.SUPpa3Entries = ppa3Table.GetArray();
        }

        private void ReadSPPidpData()
        {
            ADR_PIDPTable pidpTable = (ADR_PIDPTable)ADR.GetSpecificRS(201326623, DataId.Sample, DataId.Injection, DataId.Channel);
            pidpTable.MoveFirst();
            PD.SPPidpEntries = pidpTable.GetArray();
        }

        private void ReadSCCalsData()
        {
            ADR_CALSTable calsTable = (ADR_CALSTable)ADR.GetSpecificRS(201326633, DataId.Sample, DataId.Injection, DataId.Channel);
            calsTable.MoveFirst();
            PD.SCCalsEntries = calsTable.GetArray();
        }

        private void ReadSCIstdData()
        {
            ADR_ISTDTable istdTable = (ADR_ISTDTable)ADR.GetSpecificRS(201326634, DataId.Sample, DataId.Injection, DataId.Channel);
            istdTable.MoveFirst();
            PD.SCIstdEntries = istdTable.GetArray();
        }

        private void ReadSQCalmData()
        {
            // Keeps the whole CALM array, whereas ReadMethodData keeps only the current row; the
            // patch step later reads element 0.
            ADR_CALMTable calmTable = (ADR_CALMTable)ADR.GetSpecificRS(201326643, DataId.Sample, DataId.Injection, DataId.Channel);
            calmTable.MoveFirst();
            PD.SQCalmEntries = calmTable.GetArray();
        }

        private void ReadSQCalcData()
        {
            ADR_CALCTable calcTable = (ADR_CALCTable)ADR.GetSpecificRS(201326644, DataId.Sample, DataId.Injection, DataId.Channel);
            calcTable.MoveFirst();
            PD.SQCalcEntries = calcTable.GetArray();
        }

        private void ReadLibSrchResData()
        {
            ADRTable<LIBSRCHRESData> libSrchResTable = (ADRTable<LIBSRCHRESData>)ADR.GetSpecificRS(33554449, DataId.Sample, DataId.Injection, DataId.Channel);
            libSrchResTable.MoveFirst();
            PD.LibSrchResEntries = libSrchResTable.GetArray();
        }

        // this is not done in Atlas, but there seem to be no negative side effects
        private void WriteCalmRFModeToUnidentCalcRow()
        {
            // Only the first UnidentifiedPeak row is updated, taking the response type from the
            // first CALM row. At least one CALM row must exist whenever such a CALC row does, or
            // the index throws. With no UnidentifiedPeak row nothing changes.
            foreach (cfs_calc_data calc in PD.SQCalcEntries)
            {
                if (calc.comp_type == ComponentType.UnidentifiedPeak)
                {
                    calc.rf_mode = PD.SQCalmEntries[0].uncal_pk_rsp_type;
                    break;
                }
            }
        }

        private void ReadGIDGData()
        {
            ADR_GIDGTable gidgTable = (ADR_GIDGTable)ADR.GetSpecificRS(33554436, DataId.Sample, DataId.Injection, DataId.Channel);
            gidgTable.MoveFirst();
            PD.GidgEntries = gidgTable.GetArray();
        }

        /// <summary>
        /// Returns the instance filled in the constructor without reading again.
        /// </summary>
        public PeakResultsData ReadData()
        {
            return PD;
        }
    }
}
