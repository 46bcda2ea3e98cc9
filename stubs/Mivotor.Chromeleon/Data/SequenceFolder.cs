// Stand-in for the host's data store (Mivotor.Chromeleon.Data): a sequence read from a folder NAME.seq on this machine, an injection a file NAME.inj in it (in name order), in the plain text form below.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An injection file: <c>status NAME</c> (an InjectionStatus, default Okay), <c>type NAME</c> (an InjectionType,
    /// default Sample), then per signal <c>signal CHANNEL UNIT</c> followed by its points, one <c>MINUTES VALUE</c> a line.
    /// Blank lines and lines starting with # are skipped.
    /// </summary>
    public static class SequenceFolder
    {
        /// <summary>The sequence of the folder with its injections and their signals; FormatException names a line it cannot read.</summary>
        public static Sequence Read(string folder)
        {
            var sequence = new Sequence { Name = Path.GetFileNameWithoutExtension(folder.TrimEnd('/', '\\')) };
            foreach (string file in Directory.GetFiles(folder, "*.inj").OrderBy(f => f, StringComparer.Ordinal))
            {
                var injection = new Injection(Path.GetFileNameWithoutExtension(file)) { Url = new Uri(Path.GetFullPath(file)) };
                injection.Status.Value = (double)InjectionStatus.Okay;
                injection.Type.Value = (double)InjectionType.Sample;
                sequence.Injections.Add(injection);
                ReadInjection(file, injection);
            }
            return sequence;
        }

        private static void ReadInjection(string file, Injection injection)
        {
            DataPointList points = null;
            SignalMetadata metadata = null;
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(file))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                double time, value;
                InjectionStatus status;
                InjectionType type;
                if (words[0] == "status" && words.Length == 2 && Enum.TryParse(words[1], out status))
                    injection.Status.Value = (double)status;
                else if (words[0] == "type" && words.Length == 2 && Enum.TryParse(words[1], out type))
                    injection.Type.Value = (double)type;
                else if (words[0] == "signal" && words.Length == 3)
                {
                    Add(points, metadata, injection);
                    points = new DataPointList();
                    metadata = new SignalMetadata { ChannelName = words[1], TimeAxis = new Axis("min", "Time"), SignalAxis = new Axis(words[2], "Signal"), IsFinished = true, IsContinuous = true, LegacyFactor = 1 };
                }
                else if (points != null && words.Length == 2 && double.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time)
                    && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    points.Add(new DataPoint(time, value));
                else
                    throw new FormatException(file + "(" + lineNo + "): expected status, type, signal CHANNEL UNIT or MINUTES VALUE");
            }
            Add(points, metadata, injection);
        }

        private static void Add(DataPointList points, SignalMetadata metadata, Injection injection)
        {
            if (points != null && points.Count > 0)
                new Signal(new NativeSignalReader(points, metadata), injection);
        }
    }
}
