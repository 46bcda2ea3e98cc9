// Stand-in for the host kit's IDDK: what the host hands a driver in Init to build its symbols (Kit.Ddk implements it).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.DDK
{
    public interface IDDK
    {
        IDevice CreateDevice(string name, string helpText);
        IChannel CreateChannel(string name, string helpText, ITypeDouble signalType);
        ITypeString CreateString(int maximumLength);
        ITypeInt CreateInt(int lowerLimit, int upperLimit);
        ITypeDouble CreateDouble(double minimum, double maximum, int digits);
        IDevice CreateDeviceOnInstrument(string name, string helpText, long instrumentMap);
        IChannel CreateChannelOnInstrument(string name, string helpText, ITypeDouble signalType, long instrumentMap);
        IInputPort_Provider CreateInputPort(IPortProvidingDriver driver, string name);
        IPumpStrokePort_Provider CreatePumpStrokePort(IPortProvidingDriver driver, string name);
        /// <summary>A user driver allocates another driver's port by name (null when there is none).</summary>
        IPort AllocatePort(IPortUsingDriver driver, PortTypes type, string name);
        void FreePort(IPortUsingDriver driver, IPort port);
        /// <summary>Asks for a property of another driver's device; the answer comes to the callback.</summary>
        void RequestPropertyValue(string instrumentName, string deviceName, string propertyName, RequestPropertyValueCallback callback);
        /// <summary>The instruments the driver is configured for (one bit each).</summary>
        long? InstrumentMap { get; }
        /// <summary>Writes to the audit trail of the driver (not of a device).</summary>
        void AuditMessage(AuditLevel level, string text);
        string GetInstrumentName(InstrumentID instrument);
        DiagnosticsV2.IDiagnostics Diagnostics { get; }
        ILogger Logger { get; }
        /// <summary>The driver tells the host that its instrument is no longer connected.</summary>
        void Disconnect();
        /// <summary>Raised for a Disconnect line of a program while it is checked.</summary>
        event CommandEventHandler OnPreflightDisconnect;
    }
}
