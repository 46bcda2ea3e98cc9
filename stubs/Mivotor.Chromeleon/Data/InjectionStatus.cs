// Stand-in for the host's injection status and type numbers (Mivotor.Chromeleon.Data): Okay is the 3 an import gives a finished injection; the types follow SampleType.
namespace Mivotor.Chromeleon.Data
{
    public enum InjectionStatus
    {
        Idle = 0,
        Running = 1,
        Interrupted = 2,
        Okay = 3,
    }

    public enum InjectionType
    {
        Undefined = 0,
        Sample = 1,
        Standard = 2,
        Blank = 3,
        InjectBlank = 4,
    }
}
