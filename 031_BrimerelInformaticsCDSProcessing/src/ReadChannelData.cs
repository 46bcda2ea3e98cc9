/*
 * Reads one channel's peak results and raw data into a ChannelData. ReadAllData always reads the
 * peak data. It then picks the raw-data reader: first by whether a detector-file row gives an
 * alternative file name, then by the channel's provider number or 3D flag. Callers construct the
 * object, call ReadAllData, then take the result from ReadData. Cleanup deletes any raw-data files
 * marked as temporary once they are no longer needed.
 */
using System.IO;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    internal class ReadChannelData
    {
        static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ReadChannelData));

        public ReadChannelData(AtlasDataReader adr, DataId dataId, cfs_channel_data channel_data)
        {
            ADR = adr;
            // Works on its own DataId filled by CopyFrom rather than holding the caller's object,
            // because ReadInjectionData changes DataId.Channel on its shared instance for each
            // channel it reads.
            DataId clone = new DataId();
            clone.CopyFrom(dataId);
            DataId = clone; 
            CD.SetChannelData(channel_data);
            // Links the ChannelData back to this reader so it can reach the reader later.
            CD.ReaderHelper = this;
        }

        ~ReadChannelData()
        {
        }

        private ChannelData _CD = new ChannelData();

        public ChannelData CD
        {
            set
            {
                _CD = value;
            }
            get { return _CD; }
        }

        private AtlasDataReader _ADR;

        public AtlasDataReader ADR
        {
            set
            {
                _ADR = value;
            }
            get { return _ADR; }
        }
        private DataId _DataId;

        public DataId DataId
        {
            set
            {
                _DataId = value;
            }
            get { return _DataId; }
        }


        public void ReadAllData()
        {

            // Each channel holds exactly one peak-results entry and one raw-data entry, so both
            // arrays have length one.
            CD.PeakResultsDataEntries = new PeakResultsData[1];
            ReadPeakData readpeakdata = new ReadPeakData(ADR, DataId);
            CD.PeakResultsDataEntries[0] = readpeakdata.ReadData();
            CD.RawDataEntries = new WorkbookRawData[1];

            string AltFileName = string.Empty;
            // When a matching detector-file row exists, the provider number alone picks the
            // reader. For a provider other than ThreeDRio or ChromQuest, RawDataEntries[0] stays
            // null.
            if (CheckForAlternativeFilePath(DataId, CD.ChannelEntries, ref AltFileName))
            {
                
                if (CD.ChannelEntries.provider_no == RawDataProvider.ThreeDRio)
                {
                    ReadRaw3DData readraw3dData = new ReadRaw3DData(ADR, DataId, CD.ChannelEntries, AltFileName);
                    CD.RawDataEntries[0] = readraw3dData.ReadData();
                }
                else if (CD.ChannelEntries.provider_no == RawDataProvider.ChromQuest)
                {
                    // The stored file name is joined to the workbook folder. If AltFileName is
                    // already rooted, Path.Combine returns it unchanged.
                    string FullFilePath = Path.Combine(DataId.WorkbookFolder, AltFileName);
                    ReadChromQuestData readchromquestdata = new ReadChromQuestData(DataId, CD.ChannelEntries, FullFilePath);
                    CD.RawDataEntries[0] = readchromquestdata.ReadData();
                }
            }
            else
            {
                // Without an alternative file, the channel's 3D flag picks between the spectral
                // reader and the plain 2D reader.
                if (CD.ChannelEntries.threed_flag == true)
                {
                    ReadRaw3DData readraw3dData = new ReadRaw3DData(ADR, DataId, CD.ChannelEntries);
                    CD.RawDataEntries[0] = readraw3dData.ReadData();
                }
                else
                {
                    ReadRawData readrawdata = new ReadRawData(ADR, DataId);
                    CD.RawDataEntries[0] = readrawdata.ReadData();
                }
            }

            
        }

        public void Cleanup()
        {
            // Null entries are skipped, and only files flagged RawDataFileIsTemp are deleted, so
            // files that belong to the workbook are left in place.
            foreach (WorkbookRawData rd in CD.RawDataEntries)
            {
                if (rd != null)
                {
                    if (rd.RawDataFileIsTemp == true)
                    {
                        string DataFile = rd.RawDataFile;
                        File.Delete(DataFile);
                    }
                }
            }
        }

        private bool CheckForAlternativeFilePath(DataId dataId, cfs_channel_data channel_data, ref string AlternativeFilePath)
        {
            // Many Instruments use the "standard" CriticalFileSystem way of reading raw data files and have their full path 
            // set in this RIO test.
            // However CHROM uses a method of storing the raw data file path in the CHANNEL tables "data1" column. So this method
            // checks for the exception.
            // Note this will only work when CHROM data is used to create a NOA, because it needs access at the time of processing
            // to CHROM's workbook file in order to read this column. 
            // This issue is raised in OT-1032

            bool found = false;
            // Fetches the detector-file result set for this sample and injection. An empty set
            // means there is no alternative path and the method returns false.
            ADR_DETFILETable adr_detfile_table = (ADR_DETFILETable)ADR.GetSpecificRS(ResultSets.eNeoOADetFileRS, dataId.Sample, dataId.Injection, 1);
            if (adr_detfile_table.GetRowCount() == 0)
            {
                return found;
            }
            adr_detfile_table.MoveFirst();
            // Advances until a row matches the sample, the injection and a detector_no equal to
            // the channel's base_channel. For example, with base_channel 2 and rows for detectors
            // 1 and 2, the loop stops on the second row.
            while ((adr_detfile_table.current.sample_no != dataId.Sample || adr_detfile_table.current.injection_no != dataId.Injection || adr_detfile_table.current.detector_no != channel_data.base_channel) && !adr_detfile_table.RSEOF)
            {
                adr_detfile_table.MoveNext();
            }
            if (!adr_detfile_table.RSEOF)
            {
                // The path is set only on a match. Otherwise the ref argument keeps the value the
                // caller passed in.
                AlternativeFilePath = adr_detfile_table.current.rawfile_name;
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Returns the same ChannelData object, which is only filled after ReadAllData has run.
        /// </summary>
        public ChannelData ReadData()
        {
            return CD;
        }
    }
}
