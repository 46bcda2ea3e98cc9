// Stand-in for the host kit's factory of advanced property controls (V2 shared components).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public static class AdvancedControlFactory
    {
        /// <summary>A list of the property's discrete values; null when the device has no such property or it has none.</summary>
        public static LegalValuesPropertyControl CreateLegalValuesPropertyControl(IDevice device, string propertyName, string labelText)
        {
            var property = device.Child(propertyName) as INumericProperty;
            return property == null || property.DataType.DiscreteValues == null ? null : new LegalValuesPropertyControl(device, propertyName, labelText);
        }

        /// <summary>A text box for the property's value; null when the device has no such numeric property.</summary>
        public static SimpleNumericPropertyControl CreateSimpleNumericPropertyControl(IDevice device, string propertyName, string labelText)
        {
            var property = device.Child(propertyName) as INumericProperty;
            return property == null ? null : new SimpleNumericPropertyControl(property, labelText);
        }
    }
}
