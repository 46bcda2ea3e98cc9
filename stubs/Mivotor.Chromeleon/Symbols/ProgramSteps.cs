// Stand-in for the host kit's further program steps: a ramp of a property, and a Latch step.
namespace Mivotor.Chromeleon.Symbols
{
    /// <summary>A step that sets a ramp: the property's value at the start and at the end.</summary>
    public interface IRampStep : IProgramStep
    {
        IPropertyValue StartValue { get; }
        IPropertyValue EndValue { get; }
        RetentionTime Duration { get; }
    }

    /// <summary>A Latch step: the run waits for a device's signal.</summary>
    public interface ILatchStep : IProgramStep
    {
    }

    /// <summary>A step that sends a broadcast (Inject, Hold, ...).</summary>
    public interface IBroadcastStep : IProgramStep
    {
        Broadcast Broadcast { get; }
    }

    /// <summary>A Sync step: the run waits for the other devices.</summary>
    public interface ISyncStep : IProgramStep
    {
    }
}
