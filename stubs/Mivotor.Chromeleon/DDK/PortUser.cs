// Stand-in for the host kit's ports as a user driver sees them (a sampler allocates a pump's stroke-sync port), and
// the host's answer to a request for another driver's property value.
using System;

namespace Mivotor.Chromeleon.DDK
{
    public interface IPort
    {
        string PortName { get; }
        string DriverName { get; }
    }

    public delegate void PortEventHandler(IPort port);
    public delegate void PortErrorHandler(IPort port, int errorCode, string errorMessage);

    public interface IPumpStrokePort_User : IPort_User
    {
        /// <summary>The pump can give a sync point; else why not.</summary>
        bool IsReady(out int errorCode, out string errorMessage);
        bool IsVirtualMode();
        void StartSyncCycle();
        event PortEventHandler OnSyncPoint;
        event PortErrorHandler OnStrokeError;
    }

    public class RequestPropertyValueArgs : EventArgs
    {
        public RequestPropertyValueArgs(InstrumentID instrumentID, bool found, string value)
        {
            InstrumentID = instrumentID;
            Found = found;
            Value = value;
        }

        public InstrumentID InstrumentID { get; private set; }
        public bool Found { get; private set; }
        public string Value { get; private set; }
        public string Unit { get; set; }
    }

    public delegate void RequestPropertyValueCallback(RequestPropertyValueArgs args);
}
