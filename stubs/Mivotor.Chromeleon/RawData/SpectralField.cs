// Stand-in for the host's raw data (Mivotor.Chromeleon.RawData): a 3D spectral field, written spectrum by spectrum, stored below its injection.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.RawData
{
    public class SpectralFieldMetadata
    {
        public Axis ScanAxis { get; set; }
        public Axis SignalAxis { get; set; }
        public Axis TimeAxis { get; set; }
        public string Name { get; set; }
        public string DriverId { get; set; }
        public string DetectorDevice { get; set; }
        public bool IsFinished { get; set; }
        public bool IsTimeContinuous { get; set; }
        public string DetectorSerialNumber { get; set; }
    }

    public interface ISpectrumMetadata
    {
        double Time { get; }
    }

    public class SpectrumMetadata : ISpectrumMetadata
    {
        public SpectrumMetadata(double time)
        {
            Time = time;
        }

        public double Time { get; private set; }
        public Axis ScanAxis { get; set; }
        public Axis SignalAxis { get; set; }
    }

    public interface ISpectralFieldWriter
    {
        void AppendSpectrum(DataPointList spectrum, ISpectrumMetadata metadata);
    }

    public class SpectralFieldWriter : ISpectralFieldWriter
    {
        public SpectralFieldWriter(SpectralFieldMetadata metadata, int version)
        {
            Metadata = metadata;
            Version = version;
        }

        public SpectralFieldMetadata Metadata { get; private set; }
        public int Version { get; private set; }
        /// <summary>The spectra appended, in order: their time and points.</summary>
        public IList<KeyValuePair<double, DataPointList>> Spectra { get; } = new List<KeyValuePair<double, DataPointList>>();

        public void AppendSpectrum(DataPointList spectrum, ISpectrumMetadata metadata)
        {
            Spectra.Add(new KeyValuePair<double, DataPointList>(metadata.Time, spectrum));
        }
    }

    public class SpectralField : DataItem
    {
        public SpectralField(ISpectralFieldWriter writer, IInjection injection)
        {
            Writer = (SpectralFieldWriter)writer;
            Name = Writer.Metadata.Name;
            injection.Children.Add(this);
        }

        public SpectralFieldWriter Writer { get; private set; }

        public override string Describe()
        {
            var m = Writer.Metadata;
            return "SpectralField '" + Name + "' " + Writer.Spectra.Count + " spectra at "
                + string.Join(", ", Writer.Spectra.Select(s => s.Key.ToString(CultureInfo.InvariantCulture) + " min (" + s.Value.Count + " points)"))
                + ", scan " + m.ScanAxis + ", signal " + m.SignalAxis + ", time " + m.TimeAxis + ", detector " + m.DetectorDevice;
        }
    }
}
