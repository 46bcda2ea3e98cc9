// Stand-in for the host kit's information about an edited method (V2 editor).
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface IEditMethodInfo
    {
        /// <summary>From the start of the run to the end of the method.</summary>
        MethodTimeRange GetMethodRunTime();
    }
}
