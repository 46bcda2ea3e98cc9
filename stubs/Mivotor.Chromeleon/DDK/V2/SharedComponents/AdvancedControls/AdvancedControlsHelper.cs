// Stand-in for the host kit's helpers of advanced property controls (V2 shared components).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public static class AdvancedControlsHelper
    {
        /// <summary>The value of the property's discrete value of that name; NaN when it has none of that name.</summary>
        public static double GetNumericValueFormLegalValue(string legalValue, IDevice device, string propertyName)
        {
            var values = (device.Child(propertyName) as INumericProperty)?.DataType.DiscreteValues;
            var found = values == null ? null : values.FindByName(legalValue);
            return found == null ? double.NaN : found.Value;
        }
    }
}
