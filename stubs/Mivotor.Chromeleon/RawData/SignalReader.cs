// Stand-in for the host's signal reader (Mivotor.Chromeleon.RawData): a signal's points by index and its metadata, and a reader made from points computed in memory.
namespace Mivotor.Chromeleon.RawData
{
    public interface ISignalReader
    {
        int Count { get; }
        DataPoint this[int index] { get; }
        string ChannelName { get; }
        string DetectorDevice { get; }
        string DriverId { get; }
        double LegacyFactor { get; }
        double LegacyDetectorRangeMax { get; }
        double Level { get; }
        Axis TimeAxis { get; }
        Axis SignalAxis { get; }
    }

    /// <summary>What a signal computed in memory (a derivative) is made with.</summary>
    public class SignalCreationMetadata
    {
        public string ChannelName { get; set; }
        public string ChromatogramLabel { get; set; }
        public bool SignalIsContinuous { get; set; }
        public bool SignalIsEvaluated { get; set; }
        public string SignalQuantity { get; set; }
        public string SignalUnit { get; set; }
        public string TimeUnit { get; set; }
        public string DetectorDevice { get; set; }
        public string DriverId { get; set; }
        public double LegacyFactor { get; set; }
        public double LegacyDetectorRangeMax { get; set; }
        public double Level { get; set; }
    }

    public partial class NativeSignalReader : ISignalReader
    {
        public int Count { get { return Points.Count; } }
        public DataPoint this[int index] { get { return Points[index]; } }
        public string ChannelName { get { return Metadata.ChannelName; } }
        public string DetectorDevice { get { return Metadata.DetectorDevice; } }
        public string DriverId { get { return Metadata.DriverId; } }
        public double LegacyFactor { get { return Metadata.LegacyFactor; } }
        public double LegacyDetectorRangeMax { get { return Metadata.LegacyDetectorRangeMax; } }
        public double Level { get { return Metadata.Level; } }
        public Axis TimeAxis { get { return Metadata.TimeAxis; } }
        public Axis SignalAxis { get { return Metadata.SignalAxis; } }

        public static ISignalReader Create(DataPointList points, SignalCreationMetadata metadata)
        {
            return new NativeSignalReader(points, new SignalMetadata
            {
                ChannelName = metadata.ChannelName,
                Label = metadata.ChromatogramLabel,
                IsContinuous = metadata.SignalIsContinuous,
                IsEvaluated = metadata.SignalIsEvaluated,
                TimeAxis = new Axis(metadata.TimeUnit, "Time"),
                SignalAxis = new Axis(metadata.SignalUnit, metadata.SignalQuantity),
                DetectorDevice = metadata.DetectorDevice,
                DriverId = metadata.DriverId,
                LegacyFactor = metadata.LegacyFactor,
                LegacyDetectorRangeMax = metadata.LegacyDetectorRangeMax,
                Level = metadata.Level,
            });
        }
    }
}
