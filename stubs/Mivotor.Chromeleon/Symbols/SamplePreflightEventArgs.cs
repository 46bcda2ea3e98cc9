// Stand-in for the host kit's SamplePreflightEventArgs and its handler: a sample of a batch the host checks.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class SamplePreflightEventArgs : EventArgs
    {
        public SamplePreflightEventArgs(ISamplePreflight samplePreflight, IBatchPreflight batchPreflight = null)
        {
            SamplePreflight = samplePreflight;
            m_batchPreflight = batchPreflight;
        }

        private readonly IBatchPreflight m_batchPreflight;

        public ISamplePreflight SamplePreflight { get; private set; }
        public IBatchEntryPreflight BatchEntryPreflight { get { return SamplePreflight as IBatchEntryPreflight; } }
        /// <summary>The batch the sample belongs to: the sequence, or the sample where it is its own batch.</summary>
        public IBatchPreflight BatchPreflight { get { return m_batchPreflight ?? SamplePreflight as IBatchPreflight; } }
        public IRunContext RunContext { get { return SamplePreflight.RunContext; } }
    }

    public delegate void SamplePreflightEventHandler(SamplePreflightEventArgs args);
}
