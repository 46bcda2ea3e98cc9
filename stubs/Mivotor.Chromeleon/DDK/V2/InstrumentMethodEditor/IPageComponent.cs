// Stand-in for the host kit's page component (V2): the page's symbol and the events the host raises on it.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IPageComponent
    {
        ISymbol Symbol { get; }
        bool Enabled { get; set; }
        event EventHandler<PageEnterArgs> PageEnterEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
        /// <summary>Raised when the editor opens the method's device views, and when it closes them.</summary>
        event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent;
        event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent;
    }
}
