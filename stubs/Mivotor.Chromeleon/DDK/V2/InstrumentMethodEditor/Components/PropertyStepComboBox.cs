// Stand-in for the host kit's combo box of a property step (V2 editor components): picks or types a property's value in the method.
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepComboBox : ComboBox
    {
        private PropertyStepTextController m_Controller;

        /// <summary>Dotted path of the property below the page's symbol.</summary>
        public string SymbolPath { get; set; }

        /// <summary>Made on first use (at the latest when the box shows), once the page holds the box.</summary>
        public PropertyStepTextController Controller
        {
            get { return m_Controller ?? (m_Controller = PropertyStepBinding.Bind(this, SymbolPath)); }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (m_Controller == null)
                m_Controller = PropertyStepBinding.Bind(this, SymbolPath);
        }
    }
}
