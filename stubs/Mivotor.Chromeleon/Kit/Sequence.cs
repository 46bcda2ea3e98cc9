// Stand-in for the host program's sequence of samples (behind ISequencePreflight, ISamplePreflight): each sample injects
// from its vial position with a program of one Inject line; the host runs them one after the other.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class SamplePreflight : ISamplePreflight
    {
        public SamplePreflight(int number, string position, RunContext runContext)
        {
            Number = number;
            Position = position;
            LocalUrl = "sample-" + number.ToString(CultureInfo.InvariantCulture);
            SampleType = SampleType.Unknown;
            RunContext = runContext;
        }

        public int Number { get; private set; }
        public string LocalUrl { get; private set; }
        public string Position { get; private set; }
        public SampleType SampleType { get; private set; }
        public IRunContext RunContext { get; private set; }
    }

    public class SequencePreflight : ISequencePreflight
    {
        private readonly List<ISamplePreflight> m_Samples;

        public SequencePreflight(IEnumerable<SamplePreflight> samples)
        {
            m_Samples = samples.Cast<ISamplePreflight>().ToList();
        }

        public IEnumerable<IBatchEntryPreflight> Entries { get { return m_Samples; } }
        public IList<ISamplePreflight> Samples { get { return m_Samples; } }
        public ISamplePreflight RunningSample { get { return m_Samples[RunningIndex]; } }
        public int RunningIndex { get; internal set; }
        public int? FirstPreparingIndex { get; set; }
        public int? LastPreparingIndex { get; set; }
        public bool UpdatesWanted { get; set; }
    }
}
