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
        public IList<IBatchEntryPreflight> Entries { get { return new IBatchEntryPreflight[] { this }; } }
        public IList<ISamplePreflight> Samples { get { return new ISamplePreflight[] { this }; } }
        public ISamplePreflight EmergencyProgramPreflight { get { return null; } }
        public ISamplePreflight RunningSample { get { return this; } }
        public int RunningIndex { get { return 0; } }
        public int? FirstPreparingIndex { get; set; }
        public int? LastPreparingIndex { get; set; }
        public bool UpdatesWanted { get; set; }
        public string Position { get { return "1"; } }
        public SampleType SampleType { get { return SampleType.Unknown; } }
    }
}
