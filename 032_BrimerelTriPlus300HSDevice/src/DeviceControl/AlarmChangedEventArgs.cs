using System;
using System.Collections.Generic;
using Brimerel.TriPlus300HS.Device.StatusParameters;

namespace Brimerel.TriPlus300HS.Device.DeviceControl
{
    /// <summary>
    /// Used to communicate the changed alarmlist.
    /// </summary>
    public class AlarmChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The list is stored as given, and the public setter lets handlers replace it.
        /// </summary>
        public AlarmChangedEventArgs(IList<AlarmInfo> alarmInfos)
        {
            this.ActiveAlarms = alarmInfos;
        }

        /// <summary>
        /// All currently active alarms.
        /// </summary>
        public IList<AlarmInfo> ActiveAlarms { get; set; }
    }
}
