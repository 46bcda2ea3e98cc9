using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// A retention time window of a timed calibration group.
    /// </summary>
    [Serializable]
    internal class cfs_timewindow_data
    {
        public double start_time { get; set; }
        public double end_time { get; set; }

        public cfs_timewindow_data(double start_time, double end_time)
        {
            this.start_time = start_time;
            this.end_time = end_time;
        }

        public void ExportInitializer(ExportUtility writer)
        {
            writer.Write("new cfs_timewindow_data(" + start_time.ToString() + ", " + end_time.ToString() + ")");
        }
    }
}
