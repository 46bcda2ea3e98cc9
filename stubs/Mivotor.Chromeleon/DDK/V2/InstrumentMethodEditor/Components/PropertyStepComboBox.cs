// Stand-in for the host kit's property combo box (V2 editor components): a combo box bound to a property of the page's symbol, listing its legal values.
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepComboBox : ComboBox
    {
        private PropertyStepTextController m_Controller;

        /// <summary>Dotted path of the property below the page's symbol.</summary>
        public string SymbolPath { get; set; }

        /// <summary>Made on first use, once the box is on its page.</summary>
        public PropertyStepTextController Controller
        {
            get { return m_Controller ?? (m_Controller = Bind(Page.Of(this))); }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            var page = Page.Of(this);
            if (m_Controller == null && page != null && page.Method != null && !string.IsNullOrEmpty(SymbolPath))
                m_Controller = Bind(page);
        }

        /// <summary>The list holds the property's legal values, else its named values by name; then the controller shows the method's one.</summary>
        private PropertyStepTextController Bind(Page page)
        {
            var property = ((Symbol)page.Symbol).Find(SymbolPath) as NumericProperty;
            if (property != null && property.DataType.Values.Count > 0)
                Items.AddRange(property.DataType.Values.Select(v => (object)property.DataType.ToString(v)).ToArray());
            else if (property != null && property.DataType.DiscreteValues != null)
                Items.AddRange(property.DataType.DiscreteValues.Select(v => (object)v.Name).ToArray());
            return new PropertyStepComboBoxController(page, this, SymbolPath);
        }
    }
}
