// Stand-in for the host kit's IProgramStep: one line of a program, at a retention time.
namespace Mivotor.Chromeleon.Symbols
{
    public interface IProgramStep
    {
        RetentionTime Retention { get; }
    }
}
