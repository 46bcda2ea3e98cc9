// Stand-in for the host's raw data (Mivotor.Chromeleon.RawData): data points, axes and the 2D signal of an injection.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.RawData
{
    public struct DataPoint
    {
        public DataPoint(double time, double value)
        {
            X = time;
            Y = value;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    public class DataPointList : List<DataPoint>
    {
        public DataPointList()
        {
        }

        public DataPointList(int capacity) : base(capacity)
        {
        }
    }

    public class Axis
    {
        public Axis()
        {
        }

        public Axis(string unit, string quantity)
        {
            Unit = unit;
            Quantity = quantity;
        }

        public string Unit { get; set; }
        public string Quantity { get; set; }

        public override string ToString()
        {
            return Quantity + " [" + Unit + "]";
        }
    }

    public class SignalMetadata
    {
        public string ChannelName { get; set; }
        public string User { get; set; }
        public Axis TimeAxis { get; set; }
        public Axis SignalAxis { get; set; }
        public double LegacyFactor { get; set; }
        public double LegacyDetectorRangeMax { get; set; }
        public string Label { get; set; }
        public bool IsFinished { get; set; }
        public bool IsEvaluated { get; set; }
        public bool IsContinuous { get; set; }
        public string DriverId { get; set; }
        public string DetectorDevice { get; set; }
        public double Level { get; set; }
    }

    /// <summary>Reads a signal's points as they are handed in.</summary>
    public partial class NativeSignalReader
    {
        public NativeSignalReader(DataPointList points, SignalMetadata metadata)
        {
            Points = points;
            Metadata = metadata;
        }

        public DataPointList Points { get; private set; }
        public SignalMetadata Metadata { get; private set; }
    }

    /// <summary>A 2D signal, stored below its injection.</summary>
    public class Signal : DataItem, ISignal
    {
        private readonly IInjection m_Injection;

        public Signal(NativeSignalReader reader, IInjection injection)
        {
            m_Injection = injection;
            Reader = reader;
            Name = reader.Metadata.ChannelName;
            injection.Children.Add(this);
        }

        public NativeSignalReader Reader { get; private set; }
        public ISignalReader SignalReader { get { return Reader; } }
        public SignalMetadata Metadata { get { return Reader.Metadata; } }
        public IChromatogram Chromatogram { get { return new Chromatogram(m_Injection, new Channel(Name), this, null); } }

        public override string Describe()
        {
            var m = Reader.Metadata;
            var p = Reader.Points;
            return "Signal '" + Name + "' " + p.Count + " points " + Point(p.First()) + " .. " + Point(p.Last()) + ", time " + m.TimeAxis + ", signal " + m.SignalAxis
                + ", detector " + m.DetectorDevice + ", driver " + m.DriverId + ", user " + m.User + ", range max " + m.LegacyDetectorRangeMax.ToString(CultureInfo.InvariantCulture);
        }

        internal static string Point(DataPoint point)
        {
            return "(" + point.X.ToString(CultureInfo.InvariantCulture) + ", " + point.Y.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
