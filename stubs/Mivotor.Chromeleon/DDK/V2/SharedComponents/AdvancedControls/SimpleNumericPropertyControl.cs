// Stand-in for the host kit's simple numeric property control (V2 shared components): a text box for a number of a property.
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls.Frame;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public class SimpleNumericPropertyControl : ControlledPropertyControl
    {
        public SimpleNumericPropertyControl(ISymbol property, string labelText)
            : base(property, labelText, new TextBox())
        {
        }
    }
}
