// Stand-in for the host kit's text box of a property step (V2 editor components): its text is the property's value in the method.
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepTextBox : TextBox
    {
        private PropertyStepTextController m_Controller;

        /// <summary>Dotted path of the property below the page's symbol.</summary>
        public string SymbolPath { get; set; }

        /// <summary>Made on first use (at the latest when the box shows), once the page holds the box; every text change is written.</summary>
        public PropertyStepTextController Controller
        {
            get { Bind(); return m_Controller; }
        }

        public IEditorComponent EditorComponent { get { return Controller.EditorComponent; } }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Bind();
        }

        private void Bind()
        {
            if (m_Controller != null)
                return;
            m_Controller = PropertyStepBinding.Bind(this, SymbolPath);
            TextChanged += (s, e) => m_Controller.Write();
        }
    }
}
