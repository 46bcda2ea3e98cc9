// Stand-in for the host kit's legal values property control (V2 shared components): a drop-down list of a property's legal values.
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Frame;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public class LegalValuesPropertyControl : ControlledPropertyControl
    {
        /// <summary>Lists the property's named values, else its legal values.</summary>
        public LegalValuesPropertyControl(ISymbol property, string labelText)
            : base(property, labelText, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList })
        {
            var type = property is NumericProperty ? ((NumericProperty)property).DataType : null;
            if (type != null)
                PropertyValueComboBox.Items.AddRange(type.DiscreteValues.Any()
                    ? type.DiscreteValues.Select(v => (object)v.Name).ToArray()
                    : type.Values.Select(v => (object)type.ToString(v)).ToArray());
        }

        public ComboBox PropertyValueComboBox { get { return (ComboBox)EditControl; } }
    }
}
