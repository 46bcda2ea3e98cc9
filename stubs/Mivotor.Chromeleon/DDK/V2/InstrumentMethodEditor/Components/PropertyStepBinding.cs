// Stand-in for the host kit's binding of a property step control to its page (V2 editor components): the controller made on first use.
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    internal static class PropertyStepBinding
    {
        /// <summary>The controller of the property at the control's SymbolPath below its page's symbol; the page must hold the control.</summary>
        public static PropertyStepTextController Bind(Control control, string symbolPath)
        {
            var page = Page.Of(control);
            var symbol = page == null || symbolPath == null ? null : ((Symbol)page.Symbol).Find(symbolPath);
            if (symbol == null)
                throw new System.InvalidOperationException(control.Name + ": no property '" + symbolPath + "' below its page's symbol.");
            return new PropertyStepTextController(page, control, symbol);
        }
    }
}
