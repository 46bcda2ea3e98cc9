// Stand-in for the host kit's sampler side: a program's steps as a list, named int values, the broadcast step of a
// program, the inject handler of a sampler device (Position, Volume, Inject), and the samples of a batch.
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Symbols
{
    public interface IProgramSteps : IEnumerable<IProgramStep>
    {
        int Count { get; }
    }

    public interface INamedInt
    {
        string Name { get; }
        int Value { get; }
    }

    public interface INamedIntList : IEnumerable<INamedInt>
    {
        int Count { get; }
        INamedInt this[int index] { get; }
        /// <summary>The named value with this value, or null.</summary>
        INamedInt Find(int value);
    }

    /// <summary>A program step that broadcasts an event (e.g. Inject).</summary>
    public interface IBroadcastStep : IProgramStep
    {
        Broadcast Broadcast { get; }
    }

    /// <summary>The inject function of a sampler device: its Position and Volume, and the Inject command.</summary>
    public interface IInjectHandler
    {
        IIntProperty PositionProperty { get; }
        IDoubleProperty VolumeProperty { get; }
        ICommand InjectCommand { get; }
        /// <summary>The driver tells the host that the injection happened.</summary>
        void NotifyInjectResponse();
    }

    public enum SampleType
    {
        Unknown = 0,
        InjectVial = 1,
        Blank = 2,
        BlankRun = 3,
    }

    public interface IBatchEntryPreflightList : IList<IBatchEntryPreflight>
    {
    }

    public delegate void SamplePreflightEventHandler(SamplePreflightEventArgs args);

    public class SamplePreflightEventArgs : System.EventArgs
    {
        public SamplePreflightEventArgs(ISamplePreflight sample)
        {
            SamplePreflight = sample;
        }

        public ISamplePreflight SamplePreflight { get; private set; }
        public IBatchEntryPreflight BatchEntryPreflight { get { return SamplePreflight as IBatchEntryPreflight; } }
        public IBatchPreflight BatchPreflight { get { return SamplePreflight as IBatchPreflight; } }
        public IRunContext RunContext { get { return SamplePreflight.RunContext; } }
    }
}
