// Stand-in for the host kit's property text box (V2 editor components): a text box bound to a property of the page's symbol.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepTextBox : TextBox
    {
        private PropertyStepTextController m_Controller;

        /// <summary>Dotted path of the property below the page's symbol.</summary>
        public string SymbolPath { get; set; }

        /// <summary>Made on first use, once the box is on its page.</summary>
        public PropertyStepTextController Controller
        {
            get { return m_Controller ?? (m_Controller = new PropertyStepTextController(Page.Of(this), this, SymbolPath)); }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            var page = Page.Of(this);
            if (m_Controller == null && page != null && page.Method != null && SymbolPath != null)
                m_Controller = new PropertyStepTextController(page, this, SymbolPath);
        }
    }
}
