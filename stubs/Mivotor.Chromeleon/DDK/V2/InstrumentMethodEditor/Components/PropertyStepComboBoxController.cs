// Stand-in for the host kit's combo box controller of a property step (V2 editor components): the text controller as a PropertyStepComboBox makes it.
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepComboBoxController : PropertyStepTextController
    {
        public PropertyStepComboBoxController(IEditorComponent component, ComboBox comboBox, string symbolPath)
            : base(component, comboBox, symbolPath)
        {
        }
    }
}
