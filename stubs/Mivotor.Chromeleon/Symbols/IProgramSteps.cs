// Stand-in for the host kit's IProgramSteps and IRampStep: the steps of a program, and a step that ramps a property.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
    public interface IProgramSteps : IEnumerable<IProgramStep>
    {
        int Count { get; }
    }

    public interface IRampStep : IProgramStep
    {
        IDoublePropertyValue StartValue { get; }
        IDoublePropertyValue EndValue { get; }
        RetentionTime Duration { get; }
    }

    /// <summary>A program line that sends a broadcast (Inject, ...).</summary>
    public interface IBroadcastStep : IProgramStep
    {
        Broadcast Broadcast { get; }
    }

    /// <summary>Program lines that wait for or latch another device.</summary>
    public interface ILatchStep : IProgramStep
    {
    }

    public interface ISyncStep : IProgramStep
    {
    }
}
