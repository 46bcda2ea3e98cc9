// Stand-in for the host kit's detector list of the instrument system's data acquisition (V2).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDetectorCollection : System.Collections.Generic.IEnumerable<IDetector>
    {
        /// <param name="selected">Whether a new method uses the detector.</param>
        IDetector Add(ISymbol symbol, bool selected);
    }
}
