// Stand-in for the maker's raw-file library: one row of a sequence (the sample of a raw file).
using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.IO
{
    public class SequenceRow
    {
        public string SampleName { get; set; }
        public string Vial { get; set; }
        public SampleType Sample { get; set; }
        public string Comment { get; set; }
        /// <summary>The folder of the row's raw file.</summary>
        public string Path { get; set; }
        /// <summary>The raw file's name without extension.</summary>
        public string RawFile { get; set; }

        /// <summary>From <c>key=value|key=value...</c>: name, vial, type (a SampleType), comment, path, rawfile.</summary>
        internal static SequenceRow Parse(string text)
        {
            var row = new SequenceRow();
            foreach (string pair in text.Split('|'))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0)
                    throw new FormatException("expected key=value, got '" + pair + "'");
                string value = pair.Substring(eq + 1).Trim();
                switch (pair.Substring(0, eq).Trim())
                {
                    case "name": row.SampleName = value; break;
                    case "vial": row.Vial = value; break;
                    case "type": row.Sample = (SampleType)Enum.Parse(typeof(SampleType), value); break;
                    case "comment": row.Comment = value; break;
                    case "path": row.Path = value; break;
                    case "rawfile": row.RawFile = value; break;
                    default: throw new FormatException("unknown key '" + pair + "'");
                }
            }
            return row;
        }
    }
}
