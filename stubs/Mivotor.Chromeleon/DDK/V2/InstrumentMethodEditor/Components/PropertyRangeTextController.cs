// Stand-in for the host kit's range text controller (V2 editor components): a label showing the range and unit of a property.
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyRangeTextController
    {
        /// <summary>The label shows the property's range; no property, no text.</summary>
        public PropertyRangeTextController(IEditorComponent component, Label label, IProperty property)
        {
            var numeric = property as NumericProperty;
            label.Text = numeric == null ? string.Empty : numeric.DataType.RangeText;
        }
    }
}
