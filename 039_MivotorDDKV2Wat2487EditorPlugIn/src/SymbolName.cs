/*
 * Symbol names the plug-in looks up as child symbols of the device; the data collection rate name
 * uses underscores, unlike its constant name.
 */
using Mivotor.DDK.V2.Wat2487.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
    internal static class SymbolName
    {
        public const string Wavelength = "Wavelength";
        public const string FilterType = "FilterType";
        public const string FilterTimeConstant = "FilterTimeConstant";
        public const string DataCollectionRate = "Data_Collection_Rate";
        public const string Autozero = "Autozero";
    }
}
