// Stand-in for the host kit's enable controller (V2 editor components): controls enabled while a switch property (a check box's value) is on.
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class EnableController
    {
        private readonly PropertyStepController m_Switch;

        /// <summary>The controlled items follow the switch's value (on: not 0) whenever it changes and when the page is entered.</summary>
        public EnableController(IEditorComponent component, PropertyStepController controller)
        {
            m_Switch = controller;
            ControlledItems = new List<Control>();
            controller.SymbolValue.PropertyChanged += (s, e) => Update();
            component.PageEnterEvent += (s, e) => Update();
        }

        public List<Control> ControlledItems { get; private set; }

        private void Update()
        {
            var value = m_Switch.SymbolValue as INumericSymbolValue;
            bool on = value != null && value.Value.GetValueOrDefault() != 0;
            foreach (var control in ControlledItems)
                control.Enabled = on;
        }
    }
}
