/*
 * Holds one timed integration event of a channel (its event kind, state, time and value) as
 * settable properties, and can duplicate it with the copy constructor.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// One timed integration event of a channel (VTIE table).
    /// </summary>
    [Serializable]
    internal class cfs_vtie_data
    {
        private int _channel_no;
        private IntegrationEventType _tie_event;
        private IntegrationEventState _tie_state;
        private double _tie_time;
        private double _tie_value;

        public int channel_no { get { return _channel_no; } set { _channel_no = value; } }
        public IntegrationEventType tie_event { get { return _tie_event; } set { _tie_event = value; } }
        public IntegrationEventState tie_state { get { return _tie_state; } set { _tie_state = value; } }
        public double tie_time { get { return _tie_time; } set { _tie_time = value; } }
        public double tie_value { get { return _tie_value; } set { _tie_value = value; } }

        public cfs_vtie_data()
        {
        }

        /// <summary>
        /// All five fields are value types, so the copy is fully independent of its source. A null
        /// from throws NullReferenceException, and a field added later needs its own line here.
        /// </summary>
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
