// Stand-in for the host kit's answer whether a plug-in translates a source driver's method (V2 method transfer).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public enum TranslationCapability
    {
        NotPossible,
        Possible,
    }
}
