using System.IO;
using global::SmartX.Tests;

// One test at a time: Mono's test host crashed now and then with the classes in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NC_System.SmartXPlugIn.Tests
{
    /// <summary>The plug-in on this part's sample (samples/016), or on a changed copy of it.</summary>
    public class SmartX : SmartXSample
    {
        public static readonly string Samples = SampleFolder("016");

        public SmartX(string symbols = null, string method = null, params string[] settings)
            : base(typeof(Mivotor.DDK.V2.NC_System.SmartXPlugIn.PlugIn), symbols ?? Path.Combine(Samples, "NC.symbols"), method ?? Path.Combine(Samples, "method.txt"), settings)
        {
        }

        public static string Changed(string file, string text, string by)
        {
            return Changed(Samples, file, text, by);
        }
    }
}
