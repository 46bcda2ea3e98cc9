// Stand-in for the host kit's sequence and batch preflight: the samples of a sequence and the events about them.
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
    public enum SampleType
    {
        Unknown,
        Standard,
        Blank,
        Validate,
        Matrix,
        Spiked
    }

    /// <summary>A line of a sequence.</summary>
    public interface IBatchEntryPreflight
    {
    }

    public interface ISamplePreflight : IBatchEntryPreflight
    {
        /// <summary>The sample's line number in the sequence.</summary>
        int Number { get; }
        string LocalUrl { get; }
        /// <summary>The vial position the sample is injected from.</summary>
        string Position { get; }
        SampleType SampleType { get; }
        IRunContext RunContext { get; }
    }

    public interface IBatchPreflight
    {
        /// <summary>The driver wants the host to keep it informed of changes.</summary>
        bool UpdatesWanted { get; set; }
    }

    public interface ISequencePreflight : IBatchPreflight
    {
        IEnumerable<IBatchEntryPreflight> Entries { get; }
        IList<ISamplePreflight> Samples { get; }
        ISamplePreflight RunningSample { get; }
        int RunningIndex { get; }
        /// <summary>The samples the host prepares ahead of the running one (indexes into Samples).</summary>
        int? FirstPreparingIndex { get; set; }
        int? LastPreparingIndex { get; set; }
    }

    public class SequencePreflightEventArgs : EventArgs
    {
        public SequencePreflightEventArgs(ISequencePreflight sequencePreflight)
        {
            SequencePreflight = sequencePreflight;
        }

        public ISequencePreflight SequencePreflight { get; private set; }
    }

    public class SamplePreflightEventArgs : EventArgs
    {
        public SamplePreflightEventArgs(ISamplePreflight samplePreflight)
        {
            SamplePreflight = samplePreflight;
        }

        public ISamplePreflight SamplePreflight { get; private set; }
    }

    public class BatchPreflightEventArgs : EventArgs
    {
        public BatchPreflightEventArgs(IBatchPreflight batchPreflight)
        {
            BatchPreflight = batchPreflight;
        }

        public IBatchPreflight BatchPreflight { get; private set; }
    }

    public delegate void SequencePreflightEventHandler(SequencePreflightEventArgs args);
    public delegate void SequenceChangeEventHandler(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs);
    public delegate void SamplePreflightEventHandler(SamplePreflightEventArgs args);
    public delegate void BatchPreflightEventHandler(BatchPreflightEventArgs args);
}
