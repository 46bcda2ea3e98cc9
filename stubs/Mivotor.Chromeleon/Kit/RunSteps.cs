// Stand-in for the host program's Latch step of a program, and the batch and sequence a checked program runs in.
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class LatchStep : ILatchStep
    {
        public LatchStep(RetentionTime retention)
        {
            Retention = retention;
        }

        public RetentionTime Retention { get; private set; }
    }

    /// <summary>A batch (and sequence) of one injection that runs the checked program.</summary>
    public class Batch : IBatchPreflight, ISequencePreflight, IBatchEntryPreflight
    {
        public Batch(IRunContext runContext)
        {
            RunContext = runContext;
        }

        public string Name { get { return "Sequence"; } }
        public IRunContext RunContext { get; private set; }
        public string LocalUrl { get { return "Sequence"; } }
        public int Number { get { return 1; } }
        public IBatchEntryPreflightList Entries { get { return new EntryList { this }; } }
        public IList<ISamplePreflight> Samples { get { return new ISamplePreflight[] { this }; } }
        public SampleType SampleType { get { return SampleType.InjectVial; } }
        public IList<ICustomVariable> CustomInjectionVariables { get { return new ICustomVariable[0]; } }
        public string Position { get; set; } = "1";
        public double InjectVolume { get; set; }
        public bool UpdatesWanted { get; set; }
        public object CustomData { get; set; }
        public int RunningIndex { get; set; } = -1;
        public ISamplePreflight RunningSample { get { return RunningIndex == 0 ? this : null; } }
        public string RunningID { get { return RunningIndex == 0 ? LocalUrl + "#1" : null; } }
        public int? LastPreparingIndex { get; set; }
        public Mivotor.Chromeleon.DDK.InstrumentID InstrumentID { get { return RunContext.InstrumentID; } }

        internal class EntryList : List<IBatchEntryPreflight>, IBatchEntryPreflightList
        {
        }

        public ISamplePreflight EmergencyProgramPreflight { get { return null; } }
        public int? FirstPreparingIndex { get; set; }
    }
}
