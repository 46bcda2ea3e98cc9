// Stand-in for the raw-data files the COM raw-data readers (DS2KRIOLib, NEORIOLib, XCALRIOLib, CHROMQUESTRIOLib)
// read: a plain text trace in the workbook folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders.RawData
{
    /// <summary>
    /// One trace: NAME=value property lines and "x y" point lines. A line "spectrum NAME=value ..." starts a
    /// spectrum of the trace, whose points follow it. Lines starting with "//" are comments.
    /// </summary>
    internal class TraceFile
    {
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<double[]> Points = new List<double[]>();
        public readonly List<TraceFile> Spectra = new List<TraceFile>();

        /// <summary>Reads the file an identifier names: the part before the first "!".</summary>
        public static TraceFile Open(string identifier)
        {
            string path = identifier.Split('!')[0];
            if (!File.Exists(path))
                throw new FileNotFoundException("No raw data file", path);
            TraceFile trace = new TraceFile(), into = trace;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                    continue;
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "spectrum")
                {
                    into = new TraceFile();
                    trace.Spectra.Add(into);
                    for (int i = 1; i < words.Length; i++)
                        into.SetProperty(words[i]);
                }
                else if (line.Contains("="))
                    into.SetProperty(line);
                else
                    into.Points.Add(new[] { Parse(words[0]), Parse(words[1]) });
            }
            return trace;
        }

        void SetProperty(string assignment)
        {
            int at = assignment.IndexOf('=');
            Properties[assignment.Substring(0, at).Trim()] = assignment.Substring(at + 1).Trim();
        }

        static double Parse(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>A property's text; a missing property is an error, as the readers report it.</summary>
        public object Property(string name)
        {
            string value;
            if (!Properties.TryGetValue(name, out value))
                throw new ArgumentException("No property " + name);
            return value;
        }

        double Number(string name, Func<double> otherwise)
        {
            string value;
            return Properties.TryGetValue(name, out value) ? Parse(value) : otherwise();
        }

        public double xMin { get { return Number("XMIN", () => Points.Count > 0 ? Points[0][0] : 0); } }
        public double xMax { get { return Number("XMAX", () => Points.Count > 0 ? Points[Points.Count - 1][0] : 0); } }
        public double yMin { get { return Number("YMIN", () => Points.Count > 0 ? Min(1) : 0); } }
        public double yMax { get { return Number("YMAX", () => Points.Count > 0 ? -Min(-1) : 0); } }
        public double yFSDMin { get { return Number("YFSDMIN", () => yMin); } }
        public double yFSDMax { get { return Number("YFSDMAX", () => yMax); } }
        /// <summary>The spacing of the x values.</summary>
        public double xFactor { get { return Number("XFACTOR", () => Points.Count > 1 ? (xMax - xMin) / (Points.Count - 1) : 0); } }

        double Min(int sign)
        {
            double min = double.MaxValue;
            foreach (double[] point in Points)
                min = Math.Min(min, sign * point[1]);
            return sign * min;
        }

        /// <summary>The 1-based point, as the readers count.</summary>
        public void Point(int index, ref double x, ref double y)
        {
            x = Points[index - 1][0];
            y = Points[index - 1][1];
        }
    }
}
