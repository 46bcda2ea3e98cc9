// Stand-in for the maker's raw-file library: a raw file, read from a text form of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BrimerelFisher.Foundation.IO
{
    /// <summary>
    /// The text form, one item a line (# starts a comment): <c>xraw</c> (first line), <c>created
    /// 2026-01-05T10:00:00</c>, <c>creator NAME</c>, <c>detector TYPE</c> (XcaliburDetectorType of the
    /// run), <c>maxintensity N</c>, <c>sample KEY=VALUE|...</c> (the sequence row: name, vial, type,
    /// comment), then per instrument <c>instrument TYPE [xaxis=TEXT] [yaxis=TEXT]</c> followed by its
    /// <c>trace TRACETYPE TIME:VALUE[@SCAN] ...</c> and <c>scan N RT POSITION:VALUE ...</c> lines.
    /// </summary>
    public class RawFile : IDisposable
    {
        private readonly List<Instrument> m_Instruments = new List<Instrument>();
        private Instrument m_Selected;
        private RunHeader m_RunHeader;

        public string FileName { get; private set; }
        public DateTime CreationDate { get; private set; }
        public string CreatorId { get; private set; }
        public SequenceRow SeqRow { get; private set; }
        public int InstrumentCount { get { return m_Instruments.Count; } }

        public bool Open(string fileName)
        {
            return Open(fileName, OpenFlag.ReadOnly);
        }

        /// <summary>False when the file is missing or not in the raw text form.</summary>
        public bool Open(string fileName, OpenFlag flag)
        {
            Close();
            try
            {
                var lines = File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
                if (lines.Count == 0 || lines[0] != "xraw")
                    return false;
                m_RunHeader = new RunHeader();
                foreach (string line in lines.Skip(1))
                    Read(line);
            }
            catch (Exception ex) when (ex is IOException || ex is FormatException || ex is ArgumentException || ex is UnauthorizedAccessException || ex is IndexOutOfRangeException
                || ex is InvalidOperationException) // a trace or scan line before any instrument line
            {
                Close();
                return false;
            }
            FileName = Path.GetFullPath(fileName);
            return true;
        }

        public void Close()
        {
            m_Instruments.Clear();
            m_Selected = null;
            SeqRow = null;
            FileName = null;
        }

        public void Dispose()
        {
            Close();
        }

        public int GetInstrumentCountOfType(InstrumentType type)
        {
            if (type == InstrumentType.TypeMassSpec)
                type = InstrumentType.Mass;
            return m_Instruments.Count(i => i.Type == type);
        }

        /// <summary>The index-th (from 1) instrument of the type; later reads go to it.</summary>
        public void SelectInstrument(InstrumentType type, int index)
        {
            m_Selected = m_Instruments.Where(i => i.Type == type).ElementAt(index - 1);
        }

        public ChromatogramData GetChromatogramData(ChromatogramSettings[] settings)
        {
            var traces = settings.Select(s => Selected.Traces.TryGetValue(s.Trace, out var t) ? t : new Trace()).ToList();
            return new ChromatogramData
            {
                PositionsArray = traces.Select(t => t.Times.ToArray()).ToArray(),
                IntensitiesArray = traces.Select(t => t.Values.ToArray()).ToArray(),
                ScanNumbersArray = traces.Select(t => t.Scans.ToArray()).ToArray(),
            };
        }

        public RawScan GetRawScan(int scanNumber)
        {
            RawScan scan;
            if (!Selected.Scans.TryGetValue(scanNumber, out scan))
                throw new ArgumentOutOfRangeException(nameof(scanNumber), "no scan " + scanNumber);
            return scan;
        }

        public double RTFromScanNumber(int scanNumber)
        {
            return GetRawScan(scanNumber).RetentionTime;
        }

        public RunHeader GetRunHeader()
        {
            return m_RunHeader;
        }

        public InstID GetInstID()
        {
            return new InstID { Xaxis = Selected.XAxis, Yaxis = Selected.YAxis };
        }

        private Instrument Selected
        {
            get { return m_Selected ?? throw new InvalidOperationException("no instrument selected"); }
        }

        private void Read(string line)
        {
            int space = line.IndexOf(' ');
            string key = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (key)
            {
                case "created": CreationDate = DateTime.Parse(rest, CultureInfo.InvariantCulture); break;
                case "creator": CreatorId = rest; break;
                case "detector": m_RunHeader.EnumVirtualDeviceType = (XcaliburDetectorType)Enum.Parse(typeof(XcaliburDetectorType), rest); break;
                case "maxintensity": m_RunHeader.MaxIntegIntensity = Number(rest); break;
                case "sample": SeqRow = SequenceRow.Parse(rest); break;
                case "instrument":
                    var instrument = new Instrument { Type = (InstrumentType)Enum.Parse(typeof(InstrumentType), words[0]) };
                    foreach (string word in words.Skip(1))
                    {
                        if (word.StartsWith("xaxis="))
                            instrument.XAxis = word.Substring(6);
                        else if (word.StartsWith("yaxis="))
                            instrument.YAxis = word.Substring(6);
                        else
                            throw new FormatException("unknown '" + word + "'");
                    }
                    m_Instruments.Add(instrument);
                    m_Selected = instrument;
                    break;
                case "trace":
                    var trace = new Trace();
                    foreach (string point in words.Skip(1))
                    {
                        string[] parts = point.Split(':', '@');
                        trace.Times.Add(Number(parts[0]));
                        trace.Values.Add(Number(parts[1]));
                        trace.Scans.Add(parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 0);
                    }
                    Selected.Traces[(ChromatogramSettings.TraceType)Enum.Parse(typeof(ChromatogramSettings.TraceType), words[0])] = trace;
                    break;
                case "scan":
                    var points = words.Skip(2).Select(p => p.Split(':')).ToList();
                    Selected.Scans[int.Parse(words[0], CultureInfo.InvariantCulture)] = new RawScan
                    {
                        RetentionTime = Number(words[1]),
                        Positions = points.Select(p => Number(p[0])).ToArray(),
                        Intensities = points.Select(p => Number(p[1])).ToArray(),
                    };
                    break;
                default: throw new FormatException("unknown line '" + line + "'");
            }
        }

        private static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private class Instrument
        {
            public InstrumentType Type;
            public string XAxis;
            public string YAxis;
            public readonly Dictionary<ChromatogramSettings.TraceType, Trace> Traces = new Dictionary<ChromatogramSettings.TraceType, Trace>();
            public readonly Dictionary<int, RawScan> Scans = new Dictionary<int, RawScan>();
        }

        private class Trace
        {
            public readonly List<double> Times = new List<double>();
            public readonly List<double> Values = new List<double>();
            public readonly List<int> Scans = new List<int>();
        }
    }
}
