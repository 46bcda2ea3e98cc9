// Stand-in for the instrument server's audit trail messages (Mivotor.InstrumentServerInterfaces): a message with its category, level and property fields, and a read-only list of them.
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.InstrumentServerInterfaces
{
    public enum AuditTrailMessageCategory
    {
        Undefined,
        Info,
        Warning,
        Error,
        PropertyChanged,
        PropertyValue,
        Simulation,
        Instrument,
        FractionInfo,
    }

    /// <summary>What started or ended a fraction, as the engine numbers it.</summary>
    public enum FractionTriggerReason
    {
        None = 0,
        PeakStart = 1,
        PeakEnd = 2,
        TubeChange = 3,
        CollectPeriod = 4,
        Manual = 5,
        CollectOn = 6,
        CollectOff = 7,
    }

    /// <summary>A detector's part in a fraction: its delay and whether it saw a peak.</summary>
    public class PeakDetectorFractionInfo
    {
        public string PeakDetectorDeviceName { get; set; }
        public double DelayTime { get; set; }
        public bool PeakDetected { get; set; }
    }

    public class AuditTrailMessage
    {
        public AuditTrailMessageCategory Category { get; set; }
        public AuditLevel Level { get; set; }
        public string Message { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public string PropertyUnit { get; set; }
        public int FractionID { get; set; }
        public string FractionPosition { get; set; }
        public PeakDetectorFractionInfo[] PeakDetectorInfos { get; set; }
        public double FractionVolume { get; set; }
        public double MaximumVolume { get; set; }
        public double FractionStartTime { get; set; }
        public double FractionEndTime { get; set; }
        public FractionTriggerReason FractionStartReason { get; set; }
        public FractionTriggerReason FractionEndReason { get; set; }

        public override string ToString()
        {
            return Category + " " + Level + ": " + (Message ?? PropertyName + " = " + PropertyValue + (PropertyUnit == null ? "" : " " + PropertyUnit));
        }
    }
}
