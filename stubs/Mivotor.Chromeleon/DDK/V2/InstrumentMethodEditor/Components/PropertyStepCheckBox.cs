// Stand-in for the host kit's property check box (V2 editor components): checked writes 1, unchecked 0 into the property's step.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepCheckBox : CheckBox
    {
        private PropertyStepCheckBoxController m_Controller;

        /// <summary>Dotted path of the property below the page's symbol.</summary>
        public string SymbolPath { get; set; }

        /// <summary>Made on first use (at the latest when the box shows), once the box is on its page.</summary>
        public PropertyStepCheckBoxController Controller
        {
            get { return m_Controller ?? (m_Controller = new PropertyStepCheckBoxController(Page.Of(this), this, SymbolPath)); }
        }

        public IEditorComponent EditorComponent { get { return Controller.EditorComponent; } }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            var page = Page.Of(this);
            if (m_Controller == null && page != null && page.Method != null && SymbolPath != null)
                m_Controller = new PropertyStepCheckBoxController(page, this, SymbolPath);
        }
    }
}
