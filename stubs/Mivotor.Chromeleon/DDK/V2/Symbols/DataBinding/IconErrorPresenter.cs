// Stand-in for the host kit's icon error presenter (V2 data binding): a help bubble on a control, or, while the control holds an error, its error icon instead.
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.DataBinding
{
    public class IconErrorPresenter
    {
        private readonly Control m_Control;
        private readonly ToolTip m_ToolTip = new ToolTip();
        private bool m_ShowHelpBubble;

        /// <param name="value">The value whose errors are shown; null when the control's owner shows them.</param>
        public IconErrorPresenter(Control control, ISymbolValue value)
        {
            m_Control = control;
        }

        public string HelpText { get; set; }
        /// <summary>The owner shows an error on the control.</summary>
        public bool ShowErrorProvider { get; set; }

        /// <summary>The help text shows as the control's tool tip.</summary>
        public bool ShowHelpBubble
        {
            get { return m_ShowHelpBubble; }
            set
            {
                m_ShowHelpBubble = value;
                m_ToolTip.SetToolTip(m_Control, value ? HelpText : null);
            }
        }
    }
}
