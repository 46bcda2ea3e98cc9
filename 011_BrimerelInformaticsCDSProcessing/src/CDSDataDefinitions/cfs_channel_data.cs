/*
 * Holds one channel record as a serializable object: instrument, detector, provider and device
 * identification, descriptive names, acquisition rate and inlet, a blank-channel id, and flags for
 * 3D data, disuse, preserved edits, subtraction and auxiliary status. The provider is stored as an
 * int but exposed as a RawDataProvider enum, with casts in both directions. Instances are built
 * empty, from a 19-argument constructor, or as a copy through CopyValues, which moves every value,
 * IsAuxiliary included, through the public properties.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// This class stores the channel information held in the 'cfs_channel' 
    /// table of the cfs file. 
    /// </summary>
    [Serializable]
    internal class cfs_channel_data
    {
        private int _instr_no;
        private int _detector_no;
        /// <summary>
        /// Kept as the raw integer; the full constructor stores its int argument here directly,
        /// with no conversion.
        /// </summary>
        private int _provider_no;
        private string _detector_descr;
        private bool _threed_flag;
        private int _device_id;
        private int _source_no;
        private bool _not_in_use;
        private int _channel_no;
        private string _channel_descr;
        private int _base_channel;
        private string _channel_name;
        private string _device_ident;
        private double _acq_rate;
        private int _inlet_id;
        private bool _preserve_edits;
        private bool _subtracted;
        /// <summary>
        /// A 64-bit id, while the other identifiers in this class are int.
        /// </summary>
        private long _blank_chan_id;

        // note: all fields must be written to the file in the order defined

        public int instr_no
        {
            get { return _instr_no; }
            set { _instr_no = value; }
        }

        public int detector_no
        {
            get { return _detector_no; }
            set { _detector_no = value; }
        }

        public RawDataProvider provider_no
        {
            // An enum cast does no range check, so any stored integer, even one with no named
            // RawDataProvider member, comes back as an enum value carrying that number, and the
            // setter's cast back to int returns it unchanged.
            get { return ((RawDataProvider)_provider_no); }
            set { _provider_no = ((int)value); }
        }

        public string detector_descr
        {
            get { return _detector_descr; }
            set { _detector_descr = value; }
        }

        public bool threed_flag
        {
            get { return _threed_flag; }
            set { _threed_flag = value; }
        }

        public int device_id
        {
            get { return _device_id; }
            set { _device_id = value; }
        }

        public int source_no
        {
            get { return _source_no; }
            set { _source_no = value; }
        }

        public bool not_in_use
        {
            get { return _not_in_use; }
            set { _not_in_use = value; }
        }

        public int channel_no
        {
            get { return _channel_no; }
            set { _channel_no = value; }
        }

        public string channel_descr
        {
            get { return _channel_descr; }
            set { _channel_descr = value; }
        }

        public int base_channel
        {
            get { return _base_channel; }
            set { _base_channel = value; }
        }

        public string channel_name
        {
            get { return _channel_name; }
            set { _channel_name = value; }
        }

        public string device_ident
        {
            get { return _device_ident; }
            set { _device_ident = value; }
        }

        public double acq_rate
        {
            get { return _acq_rate; }
            set { _acq_rate = value; }
        }

        public int inlet_id
        {
            get { return _inlet_id; }
            set { _inlet_id = value; }
        }

        public bool preserve_edits
        {
            get { return _preserve_edits; }
            set { _preserve_edits = value; }
        }

        public bool subtracted
        {
            get { return _subtracted; }
            set { _subtracted = value; }
        }

        public long blank_chan_id
        {
            get { return _blank_chan_id; }
            set { _blank_chan_id = value; }
        }

        /// <summary>
        /// Auto-property with no named backing field; the full constructor and CopyValues set it,
        /// and the default constructor leaves it false.
        /// </summary>
        public bool IsAuxiliary { get; set; }

        /// <summary>
        /// Leaves strings null, numbers zero and every flag false, IsAuxiliary included.
        /// </summary>
        public cfs_channel_data()
        {

        }

        public cfs_channel_data(int instr_no,
            int detector_no,
            int provider_no,
            string detector_descr,
            bool threed_flag,
            int device_id,
            int source_no,
            bool not_in_use,
            int channel_no,
            string channel_descr,
            int base_channel,
            string channel_name,
            string device_ident,
            double acq_rate,
            int inlet_id,
            bool preserve_edits,
            bool subtracted,
            long blank_chan_id,
            bool isAuxiliary)
        {
            // provider_no arrives here as an int, while the property takes the enum; any int value
            // is accepted.
            this._instr_no = instr_no;
            this._detector_no = detector_no;
            this._provider_no = provider_no;
            this._detector_descr = detector_descr;
            this._threed_flag = threed_flag;
            this._device_id = device_id;
            this._source_no = source_no;
            this._not_in_use = not_in_use;
            this._channel_no = channel_no;
            this._channel_descr = channel_descr;
            this._base_channel = base_channel;
            this._channel_name = channel_name;
            this._device_ident = device_ident;
            this._acq_rate = acq_rate;
            this._inlet_id = inlet_id;
            this._preserve_edits = preserve_edits;
            this._subtracted = subtracted;
            this._blank_chan_id = blank_chan_id;
            this.IsAuxiliary = isAuxiliary;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public cfs_channel_data(cfs_channel_data fromChannel)
        {
            // Delegates to CopyValues; a null argument throws NullReferenceException at the first
            // property read.
            this.CopyValues(fromChannel);
        }

        public void CopyValues(cfs_channel_data fromChannel)
        {
            // Every assignment goes through the properties of both objects. For provider_no that
            // means a conversion from int to enum and back, which leaves the number intact, so the
            // copy matches the source field for field.
            this.instr_no = fromChannel.instr_no;
            this.detector_no = fromChannel.detector_no;
            this.provider_no = fromChannel.provider_no;
            this.detector_descr = fromChannel.detector_descr;
            this.threed_flag = fromChannel.threed_flag;
            this.device_id = fromChannel.device_id;
            this.source_no = fromChannel.source_no;
            this.not_in_use = fromChannel.not_in_use;
            this.channel_no = fromChannel.channel_no;
            this.channel_descr = fromChannel.channel_descr;
            this.base_channel = fromChannel.base_channel;
            this.channel_name = fromChannel.channel_name;
            this.device_ident = fromChannel.device_ident;
            this.acq_rate = fromChannel.acq_rate;
            this.inlet_id = fromChannel.inlet_id;
            this.preserve_edits = fromChannel.preserve_edits;
            this.subtracted = fromChannel.subtracted;
            this.blank_chan_id = fromChannel.blank_chan_id;
            this.IsAuxiliary = fromChannel.IsAuxiliary;
        }
    }
}
