// Stand-in for the host kit's ports: what a driver provides to other drivers of the instrument (digital inputs,
// a pump's stroke sync) and what it uses of theirs. Kit.Port implements them.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK
{
    /// <summary>A driver that creates ports in InitPorts, before Init.</summary>
    public interface IPortProvidingDriver
    {
        void InitPorts(IDDK ddk);
    }

    /// <summary>A driver that uses ports of other drivers; the host tells it when one is taken back.</summary>
    public interface IPortUsingDriver
    {
        void OnRevoked(IPort_User port);
    }

    /// <summary>A port as its user sees it.</summary>
    public interface IPort_User : IPort
    {
    }

    /// <summary>A port as its provider sees it.</summary>
    public interface IPort_Provider : IPort
    {
        /// <summary>The users that have allocated the port.</summary>
        IList<IPort_User> AllocatedBy { get; }
    }

    /// <summary>A digital input the driver reports to the host.</summary>
    public interface IInputPort_Provider : IPort_Provider
    {
        void UpdateState(bool high);
    }

    public delegate string IPumpStrokePort_Provider_Handler_SV();
    public delegate bool IPumpStrokePort_Provider_Handler_BV();
    public delegate void IPumpStrokePort_Provider_Handler_VV();
    public delegate bool IPumpStrokePort_Provider_Handler_BIS(out int errorCode, out string errorMessage);

    /// <summary>A pump's stroke-sync port: a sampler asks for a sync cycle, the pump fires the sync point.</summary>
    public interface IPumpStrokePort_Provider : IPort_Provider
    {
        event IPumpStrokePort_Provider_Handler_SV OnGetPumpDeviceName;
        event IPumpStrokePort_Provider_Handler_BIS OnIsReady;
        event IPumpStrokePort_Provider_Handler_BV OnIsSyncing;
        event IPumpStrokePort_Provider_Handler_BV OnIsVirtualMode;
        event IPumpStrokePort_Provider_Handler_VV OnStartSyncCycle;
        void FireSyncPoint();
    }
}
