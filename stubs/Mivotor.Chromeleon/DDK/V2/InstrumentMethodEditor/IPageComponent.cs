// Stand-in for the host kit's page component (V2): the page's symbol and the events the host raises on it.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IPageComponent : IEditorComponent
    {
        ISymbol Symbol { get; }
        IEditMethod EditMethod { get; }
        /// <summary>A new step for the symbol, not yet in any time step.</summary>
        ISymbolStep CreateStep(ISymbol symbol);
        event EventHandler<PageEnterArgs> PageEnterEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
        /// <summary>Raised on every page when the wizard finishes, after all pages were validated.</summary>
        event EventHandler<EventArgs> WizardFinishEvent;
    }
}
