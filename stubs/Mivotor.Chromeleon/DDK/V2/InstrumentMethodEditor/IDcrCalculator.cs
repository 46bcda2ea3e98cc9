// Stand-in for the host kit's signal parameter calculator of a detector (V2): values of properties worked out from a peak width.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDcrCalculator
    {
        /// <summary>The value of the property for a peak width in minutes, or null.</summary>
        double? CalcValue(double peakWidthMinutes, INumericProperty property);
        IEnumerable<INumericProperty> GetProperties();
        string GetDisplayName(INumericProperty property);
    }
}
