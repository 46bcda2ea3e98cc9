/*
 * Stores the start and end time of one window and can write itself out as C# source text that
 * rebuilds the same object.
 */
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// A retention time window of a timed calibration group.
    /// </summary>
    [Serializable]
    internal class cfs_timewindow_data
    {
        private double _start_time;
        private double _end_time;

        public double start_time { get { return _start_time; } set { _start_time = value; } }
        public double end_time { get { return _end_time; } set { _end_time = value; } }

        public cfs_timewindow_data(double start_time, double end_time)
        {
            this.start_time = start_time;
            this.end_time = end_time;
        }

        /// <summary>
        /// Writes a constructor call in which both times are formatted with InvariantCulture, so
        /// start 1.5 and end 2.25 always give "new cfs_timewindow_data(1.5, 2.25)". A comma-decimal
        /// culture would otherwise give "1,5", and the argument list could not be read back.
        /// </summary>
        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_timewindow_data(" + start_time.ToString(CultureInfo.InvariantCulture) + ", " + end_time.ToString(CultureInfo.InvariantCulture) + ")");
        }
    }
}
