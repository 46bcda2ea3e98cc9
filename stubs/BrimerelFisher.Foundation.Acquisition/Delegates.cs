// Stand-in for the maker's event delegate templates.
namespace BrimerelFisher.Foundation.Acquisition
{
    public delegate void EventHandlerTemplate();
    public delegate void EventHandlerTemplate<in T>(T arg);
    public delegate void EventHandlerTemplate<in T1, in T2>(T1 arg1, T2 arg2);
    public delegate void EventHandlerTemplate<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
}
