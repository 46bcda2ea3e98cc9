// Stand-in for the maker's raw-file library: chromatogram requests and data, scans, run header and instrument id.
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
    public class ChromatogramSettings
    {
        public enum TraceType
        {
            DiodeArraySignal1,
            DiodeArraySignal2,
            DiodeArraySignal3,
            DiodeArraySignal4,
            Analog1,
            Analog2,
            Analog3,
            Analog4,
            A2D1,
            A2D2,
            A2D3,
            A2D4,
            PDAScan,
        }

        public ChromatogramSettings(TraceType trace)
        {
            Trace = trace;
        }

        public TraceType Trace { get; private set; }
    }

    /// <summary>One trace a request: times (min), intensities and scan numbers.</summary>
    public class ChromatogramData
    {
        public double[][] PositionsArray { get; internal set; }
        public double[][] IntensitiesArray { get; internal set; }
        public int[][] ScanNumbersArray { get; internal set; }

        /// <summary>Keeps that many traces of that many readings (the first ones).</summary>
        public void SetReadingCount(int traces, int readings)
        {
            PositionsArray = Cut(PositionsArray, traces, readings);
            IntensitiesArray = Cut(IntensitiesArray, traces, readings);
            ScanNumbersArray = Cut(ScanNumbersArray, traces, readings);
        }

        private static T[][] Cut<T>(T[][] arrays, int traces, int readings)
        {
            var result = new T[System.Math.Min(traces, arrays.Length)][];
            for (int i = 0; i < result.Length; i++)
                result[i] = new List<T>(arrays[i]).GetRange(0, System.Math.Min(readings, arrays[i].Length)).ToArray();
            return result;
        }
    }

    public class ScanData
    {
        public double[] PositionsArray { get; internal set; }
        public double[] IntensitiesArray { get; internal set; }
    }

    /// <summary>A scan as the file holds it.</summary>
    public class RawScan
    {
        internal double RetentionTime;
        internal double[] Positions;
        internal double[] Intensities;

        public ScanData ToScanData()
        {
            return new ScanData { PositionsArray = Positions, IntensitiesArray = Intensities };
        }
    }

    public class RunHeader
    {
        public XcaliburDetectorType EnumVirtualDeviceType { get; internal set; }
        public double MaxIntegIntensity { get; internal set; }
    }

    public class InstID
    {
        public string Xaxis { get; internal set; }
        public string Yaxis { get; internal set; }
    }
}
