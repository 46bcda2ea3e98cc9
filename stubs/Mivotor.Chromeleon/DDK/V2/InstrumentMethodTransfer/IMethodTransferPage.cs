// Stand-in for the host kit's method transfer page (V2 method transfer): a page of the host's transfer wizard that a plug-in fills.
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public interface IMethodTransferPage
    {
        string Title { get; set; }
        string Description { get; set; }
        bool Visible { get; set; }
        /// <summary>What the user is told about the transfer.</summary>
        IMethodTransferMessages Messages { get; }
        /// <summary>The actions run on the target method when the transfer is executed.</summary>
        IStoredActions StoredActions { get; }
        /// <summary>The target device the source device at that path is transferred to, or null.</summary>
        IDevice DefaultTargetDevice(string sourceDevicePath);
        /// <summary>The path of the target device the source device at that path is transferred to, or null.</summary>
        string DefaultTargetDevicePath(string sourceDevicePath);
        event EventHandler<PageValidationArgs> PageValidationEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
    }
}
