// Stand-in for the maker's enterprise tracing: writes each line to System.Diagnostics.Trace.
using System.Diagnostics;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    public static class Tracing
    {
        public enum Severity { Information, Warning, Error, Critical }

        public static void WriteLine(Severity severity, string group, string where, string text)
        {
            Trace.WriteLine(string.Format("{0} [{1}] {2}: {3}", severity, group, where, text));
        }
    }

    public static class EnterpriseSharedParams
    {
        public const string DefaultEnterpriseServiceMessageGroupIdentifier = "EnterpriseService";
    }
}
