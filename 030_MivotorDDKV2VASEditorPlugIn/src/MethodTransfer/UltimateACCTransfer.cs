using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// Specific method translation object for Ultimate ACC and VAS.
    /// </summary>
    internal class UltimateACCTransfer : UltimateWPSTransfer
    {
        /// <summary>
        /// Adds no behavior of its own; everything comes from UltimateWPSTransfer for the given
        /// main device.
        /// </summary>
        internal UltimateACCTransfer(ISymbol mainDevice) : base(mainDevice)
        {
        }

    }
}
