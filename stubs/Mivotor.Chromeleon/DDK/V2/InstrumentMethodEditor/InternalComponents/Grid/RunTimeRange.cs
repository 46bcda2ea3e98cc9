// Stand-in for the host kit's run time range (V2 editor internal components): a start and end time in minutes, either of which may be the run's start or stop, and whether to flush in it.
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid
{
    public class RunTimeRange
    {
        public double? StartTime { get; set; }
        public double? EndTime { get; set; }
        public bool StartTimeIsStartRun { get; set; }
        public bool EndTimeIsStopRun { get; set; }
        public bool FlushEnabled { get; set; }

        /// <summary>A range over the whole run.</summary>
        public static RunTimeRange CreateRunTimeRange()
        {
            return new RunTimeRange { StartTime = 0, StartTimeIsStartRun = true, EndTimeIsStopRun = true };
        }
    }
}
