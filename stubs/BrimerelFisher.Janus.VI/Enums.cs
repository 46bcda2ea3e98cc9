// Stand-in for the maker's VI library: the kinds of editor control, method runtime and status message.
namespace BrimerelFisher.Janus.VI
{
    public enum UserControlType
    {
        WindowsForms,
        WPF,
    }

    public enum MethodRuntimeType
    {
        /// <summary>The method runs for its Runtime.</summary>
        Time,
        /// <summary>The method runs until it is stopped.</summary>
        Infinite,
    }

    public enum StatusMsgType
    {
        Error,
        Warning,
    }
}
