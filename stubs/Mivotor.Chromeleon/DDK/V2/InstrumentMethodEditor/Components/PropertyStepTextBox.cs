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
            get { return m_Controller ?? (m_Controller = Bind(Page.Of(this))); }
        }

        public IEditorComponent EditorComponent { get { return Controller.EditorComponent; } }
        /// <summary>The box shows the property's range as its tool tip.</summary>
        public bool HasInfoProvider { get; set; }
        /// <summary>The tool tip that shows the range; null: the box makes its own.</summary>
        public ToolTip SymbolInfoToolTip { get; set; }

        /// <summary>Every change of the text is written, also one the page makes.</summary>
        private PropertyStepTextController Bind(Page page)
        {
            var controller = new PropertyStepTextController(page, this, SymbolPath);
            var property = ((Symbol)page.Symbol).Find(SymbolPath) as NumericProperty;
            if (HasInfoProvider && property != null)
                (SymbolInfoToolTip ?? new ToolTip()).SetToolTip(this, property.DataType.RangeText);
            TextChanged += (s, e) => controller.Write();
            return controller;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            var page = Page.Of(this);
            if (m_Controller == null && page != null && page.Method != null && SymbolPath != null)
                m_Controller = Bind(page);
        }
    }
}
