using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// One timed integration event of a channel (VTIE table).
    /// </summary>
    [Serializable]
    internal class cfs_vtie_data
    {
        public int channel_no { get; set; }
        public IntegrationEventType tie_event { get; set; }
        public IntegrationEventState tie_state { get; set; }
        public double tie_time { get; set; }
        public double tie_value { get; set; }

        public cfs_vtie_data()
        {
        }

        public cfs_vtie_data(cfs_vtie_data from)
        {
            channel_no = from.channel_no;
            tie_event = from.tie_event;
            tie_state = from.tie_state;
            tie_time = from.tie_time;
            tie_value = from.tie_value;
        }
    }
}
