// Stand-in for the vendor library's tracer (Norrato.TOFDS.TracerUtils): tracing is not rebuilt, Initialize does nothing.
namespace Norrato.TOFDS.TracerUtils
{
    /// <summary>Turns a message box text into the user's language before the tracer shows it.</summary>
    public delegate string LocalizeMessage(string text);

    public static class Tracer
    {
        /// <summary>Would start the process's trace file under <paramref name="path"/>; the stand-in traces nothing.</summary>
        public static void Initialize(string appSubKeyName, string path, bool traceToConsole, bool showErrors, LocalizeMessage localize)
        {
        }
    }
}
