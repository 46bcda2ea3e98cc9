/*
 * Fills an InjectionData from the injection record and then builds one ChannelData per row of the
 * injection's virtual-channel result set. For each channel it sets DataId.Channel, constructs a
 * ReadChannelData, reads all of its data and stores the result at the zero-based slot. If there
 * are no rows, it reads a single default channel instead. The same DataId object is changed on
 * every pass, which is safe only because ReadChannelData keeps its own copy.
 */
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    /// <summary>
    /// Builds one ChannelData per virtual channel of the injection, with its peak results and raw
    /// data read.
    /// </summary>
    internal class ReadInjectionData
    {
        public ReadInjectionData(AtlasDataReader adr, DataId dataId, cfs_inj_data inj_data)
        {
            ADR = adr;
            DataId = dataId;
            ID.SetInjData(inj_data);

            ADR_VCHANNELTable adr_vchannel_table = (ADR_VCHANNELTable)ADR.GetSpecificRS(ResultSets.eNeoOASumVChanPath, DataId.Sample, DataId.Injection, 1);
            adr_vchannel_table.MoveFirst();
            int Channel_Count = adr_vchannel_table.GetRowCount();
            // No virtual-channel rows still gives one channel, filled below as channel 1 named
            // "Channel 1" with base_channel 1.
            if (Channel_Count == 0)
            {
                Channel_Count++;
            }
            ID.ChannelDataEntries = new ChannelData[Channel_Count];
            for (int indxChannel = 1; indxChannel <= Channel_Count; indxChannel++)
            {
                // The loop index is the fallback channel number. When rows exist it is replaced by
                // the row's channel_no. If Move throws, the exception is ignored and the index is
                // kept.
                DataId.Channel = indxChannel;
                if (adr_vchannel_table.GetRowCount() > 0)
                {
                    try
                    {
                        adr_vchannel_table.Move(indxChannel - 1);
                        DataId.Channel = adr_vchannel_table.current.channel_no;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    adr_vchannel_table.current.channel_no = indxChannel;
                    adr_vchannel_table.current.channel_name = string.Format("Channel {0}", indxChannel);
                    adr_vchannel_table.current.base_channel = 1; // currently 1 based numbering.
                }
                ReadChannelData rcd = new ReadChannelData(ADR, DataId, adr_vchannel_table.current);
                rcd.ReadAllData();
                // Channels are counted from 1 in the loop, so slot indxChannel - 1 keeps the array
                // zero-based.
                ID.ChannelDataEntries[indxChannel - 1] = rcd.ReadData();
            }
        }

        private InjectionData _ID = new InjectionData();

        public InjectionData ID
        {
            set
            {
                _ID = value;
            }
            get { return _ID; }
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

        public InjectionData ReadData()
        {
            return ID;
        }
    }
}
