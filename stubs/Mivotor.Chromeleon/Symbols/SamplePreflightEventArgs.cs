// Stand-in for the host kit's SamplePreflightEventArgs and its handler: a sample of a batch the host checks.
using System;

namespace Mivotor.Chromeleon.Symbols
{
    public class SamplePreflightEventArgs : EventArgs
    {
        public SamplePreflightEventArgs(ISamplePreflight samplePreflight)
        {
            SamplePreflight = samplePreflight;
        }

        public ISamplePreflight SamplePreflight { get; private set; }
    }

    public delegate void SamplePreflightEventHandler(SamplePreflightEventArgs args);
}
