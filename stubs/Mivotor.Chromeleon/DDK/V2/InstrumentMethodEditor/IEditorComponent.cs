// Stand-in for the host kit's editor component (V2): a page's or device's symbol, its method, and the events the host raises on a page.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IEditorComponent
    {
        ISymbol Symbol { get; }
        IEditMethod EditMethod { get; }
        /// <summary>The instrument system the component belongs to.</summary>
        ISystemComponent SystemComponent { get; }
        bool Enabled { get; set; }
        /// <summary>Whether the component takes part in the method now; null when that is not known.</summary>
        bool? IsActive { get; }
        /// <summary>The instrument system the component's device is in.</summary>
        /// <summary>Enables or disables the component; with updateScript the method's steps follow.</summary>
        void SetEnabled(bool enabled, bool synchronizeValue);
        /// <summary>A new step for the symbol, made by this component, not yet in any time step.</summary>
        ISymbolStep CreateStep(ISymbol symbol);
        event EventHandler<PageEnterArgs> PageEnterEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
        /// <summary>Raised when the editor opens the method's device views, and when it closes them.</summary>
        event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent;
        event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent;
        /// <summary>Raised when the wizard finishes, before the method is written.</summary>
        event EventHandler<EventArgs> WizardFinishEvent;
        event EventHandler<EnabledChangedEventArgs> EnabledChanged;
    }
}
