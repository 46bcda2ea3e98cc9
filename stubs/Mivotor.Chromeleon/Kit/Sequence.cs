// Stand-in for the host program's sequence of samples (behind ISequencePreflight, IBatchPreflight and
// IBatchEntryPreflight): each sample injects from its vial position with a program of one Inject line; the host runs
// them one after the other.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class SamplePreflight : IBatchEntryPreflight
    {
        public SamplePreflight(int number, string position, RunContext runContext)
        {
            Number = number;
            Position = position;
            Name = "Sample " + number.ToString(CultureInfo.InvariantCulture);
            LocalUrl = "sequence/" + number.ToString(CultureInfo.InvariantCulture);
            SampleType = SampleType.Unknown;
            RunContext = runContext;
        }

        public string Name { get; private set; }
        public int Number { get; private set; }
        public string LocalUrl { get; private set; }
        public string Position { get; private set; }
        public SampleType SampleType { get; private set; }
        public IRunContext RunContext { get; private set; }
        public IList<ICustomVariable> CustomInjectionVariables { get { return new ICustomVariable[0]; } }
        public double InjectVolume { get; set; }
    }

    public class SequencePreflight : ISequencePreflight, IBatchPreflight
    {
        private readonly List<SamplePreflight> m_Samples;

        public SequencePreflight(IEnumerable<SamplePreflight> samples)
        {
            m_Samples = samples.ToList();
        }

        public string Name { get { return "sequence"; } }
        public IList<ISamplePreflight> Samples { get { return m_Samples.Cast<ISamplePreflight>().ToList(); } }
        public IBatchEntryPreflightList Entries
        {
            get
            {
                Batch.EntryList list = new Batch.EntryList();
                list.AddRange(m_Samples);
                return list;
            }
        }
        public ISamplePreflight EmergencyProgramPreflight { get { return null; } }
        public ISamplePreflight RunningSample { get { return m_Samples[RunningIndex]; } }
        public int RunningIndex { get; internal set; }
        public int? FirstPreparingIndex { get; set; }
        public int? LastPreparingIndex { get; set; }
        public bool UpdatesWanted { get; set; }
        public object CustomData { get; set; }
        public string RunningID { get { return RunningSample.LocalUrl; } }
        public Mivotor.Chromeleon.DDK.InstrumentID InstrumentID { get { return RunningSample.RunContext.InstrumentID; } }
    }
}
