// Stand-in for the host kit's controller of a property step control (V2 editor): the help bubble with the property's range.
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public abstract class PropertyStepController
    {
        private readonly ToolTip m_Bubble = new ToolTip { IsBalloon = true };

        /// <summary>While ShowHelpBubble is set, entering the control shows the property's range beside it.</summary>
        protected PropertyStepController(Control control, ISymbol symbol)
        {
            ShowHelpBubble = true;
            var property = symbol as NumericProperty;
            control.Enter += (s, e) =>
            {
                if (ShowHelpBubble && property != null)
                    m_Bubble.Show(property.DataType.RangeText, control, 0, control.Height, 3000);
            };
        }

        public bool ShowHelpBubble { get; set; }
    }
}
