// Stand-in for the host kit's numeric property control (V2 shared components): a label and a text box writing a device property's value into the method.
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.SharedComponents.AdvancedControls
{
    public class SimpleNumericPropertyControl : PropertyRowControl
    {
        private PropertyStepTextController m_Controller;

        public SimpleNumericPropertyControl(INumericProperty property, string labelText)
            : base(property, labelText, new TextBox())
        {
        }

        /// <summary>The property's value in the method; the text box is bound on first use, once a page holds it.</summary>
        public INumericSymbolValue GetSymbolValue()
        {
            if (m_Controller == null)
            {
                m_Controller = new PropertyStepTextController(Page, Editor, Property);
                Editor.TextChanged += (s, e) => m_Controller.Write();
            }
            return (INumericSymbolValue)m_Controller.SymbolValue;
        }

        /// <summary>The text box's controller (bound on first use).</summary>
        public PropertyStepTextController Controller
        {
            get { GetSymbolValue(); return m_Controller; }
        }

        /// <summary>The property's own part of the page.</summary>
        public IEditorComponent EditorComponent { get { return Controller.EditorComponent; } }

        public void AttachToSymbolValueChangedEvent(PropertyChangedEventHandler handler)
        {
            GetSymbolValue().PropertyChanged += handler;
        }
    }
}
