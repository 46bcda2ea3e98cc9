// Stand-in for the host kit's range label (V2 editor components): shows the range and unit of a property of the page's symbol.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyRangeLabel : Label
    {
        public PropertyRangeLabel()
        {
            AutoSize = true;
        }

        /// <summary>Dotted path of the property below the page's symbol.</summary>
        public string SymbolPath { get; set; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            var page = Page.Of(this);
            var symbol = page == null || SymbolPath == null ? null : ((Symbol)page.Symbol).Find(SymbolPath) as NumericProperty;
            Text = symbol == null ? string.Empty : symbol.DataType.RangeText;
        }
    }
}
