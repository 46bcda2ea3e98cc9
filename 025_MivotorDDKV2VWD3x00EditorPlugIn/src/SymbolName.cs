/*
 * Symbol names; Wavelength is looked up under channel symbols both to identify UV channels and to
 * read grid values.
 */
namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    internal static class SymbolName
    {
        public const string Wavelength = "Wavelength";
        public const string Data_Collection_Rate = "Data_Collection_Rate";
        public const string Autozero = "Autozero";
        public const string AutoZero_Done = "AZ_Done";
        public const string Ready = "Ready";
    }
}
