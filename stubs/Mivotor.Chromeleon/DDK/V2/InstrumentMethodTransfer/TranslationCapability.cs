// Stand-in for the host kit's answer whether a plug-in translates a source driver's method (V2 method transfer).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public enum TranslationCapability
    {
        NotPossible,
        Possible,
        /// <summary>The plug-in maps each source symbol itself.</summary>
        MappedTranslation,
        /// <summary>The plug-in takes the method over without asking.</summary>
        IrresistibleTranslation,
    }
}
