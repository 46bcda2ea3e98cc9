// Stand-in for the host kit's property check box (V2 editor components): a check box bound to an on/off property of the page's symbol (checked is 1).
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepCheckBox : CheckBox
    {
        private CheckBoxController m_Controller;

        /// <summary>Dotted path of the property below the page's symbol.</summary>
        public string SymbolPath { get; set; }

        /// <summary>Made on first use, once the box is on its page.</summary>
        public PropertyStepController Controller
        {
            get { return m_Controller ?? (m_Controller = new CheckBoxController(this, Page.Of(this))); }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            var page = Page.Of(this);
            if (m_Controller == null && page != null && page.Method != null && SymbolPath != null)
                m_Controller = new CheckBoxController(this, page);
        }

        /// <summary>Shows the value on every page enter and method change; a click writes 1 or 0.</summary>
        private class CheckBoxController : PropertyStepController
        {
            private readonly SymbolValue m_Value;
            private bool m_Showing;

            public CheckBoxController(PropertyStepCheckBox box, Page page)
            {
                m_Value = page.Method.NewValue(((Symbol)page.Symbol).Find(box.SymbolPath));
                Action show = () => { m_Showing = true; box.Checked = m_Value.Value.HasValue && m_Value.Value.Value != 0; m_Showing = false; };
                show();
                page.PageEnterEvent += (s, e) => show();
                page.Method.Changed += (s, e) => show();
                box.CheckedChanged += (s, e) => { if (!m_Showing) m_Value.Value = box.Checked ? 1 : 0; };
            }

            public override ISymbolValue SymbolValue { get { return m_Value; } }
        }
    }
}
