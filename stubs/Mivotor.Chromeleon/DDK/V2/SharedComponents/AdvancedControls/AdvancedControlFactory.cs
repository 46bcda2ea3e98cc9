// Stand-in for the host kit's advanced control factory (V2 shared components): property controls for a device's property by name.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public static class AdvancedControlFactory
    {
        public static LegalValuesPropertyControl CreateLegalValuesPropertyControl(ISymbol device, string propertyName, string labelText)
        {
            return new LegalValuesPropertyControl(device.Child(propertyName), labelText) { Name = propertyName };
        }

        public static SimpleNumericPropertyControl CreateSimpleNumericPropertyControl(ISymbol device, string propertyName, string labelText)
        {
            return new SimpleNumericPropertyControl(device.Child(propertyName), labelText) { Name = propertyName };
        }
    }
}
