// Stand-in for the host kit's enable controller (V2 editor components): controls enabled while a property's value is on (not 0).
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class EnableController
    {
        private readonly PropertyStepController m_Controller;

        /// <summary>The controlled items follow on every page enter and every validated value.</summary>
        public EnableController(IEditorComponent component, PropertyStepController controller)
        {
            m_Controller = controller;
            ControlledItems = new List<Control>();
            component.PageEnterEvent += (s, e) => Update();
            controller.SymbolValue.OnValidation += (s, e) => Update();
        }

        public List<Control> ControlledItems { get; private set; }

        private void Update()
        {
            var value = m_Controller.SymbolValue as INumericSymbolValue;
            bool on = value != null && value.Value.HasValue && value.Value.Value != 0;
            foreach (var control in ControlledItems)
                control.Enabled = on;
        }
    }
}
