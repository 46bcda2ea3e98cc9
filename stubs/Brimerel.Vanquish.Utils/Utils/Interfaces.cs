// Stand-in for the Vanquish framework's module interfaces: a driver module, its link to the device, the driver's info.
using System.Collections.Generic;
using System.Resources;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>A part of the driver: builds its symbols in Init and follows the device's status.</summary>
    public interface IVanquish_Module
    {
        void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner);
        bool Connect();
        bool Disconnect();
        bool ReadyForInject();
        string ModuleName();
        IDevice DDKDevice { get; }
        void OnStatusChange(VanquishCommPackage package);
        void OnRevoked(IPort_User port);
        IEnumerable<IVanquish_Module> ChildModules { get; }
    }

    /// <summary>A module that can say why it is not ready.</summary>
    public interface IVanquish_ModReadyCause
    {
        string NotReadyCause { get; }
    }

    /// <summary>A property that follows a device value.</summary>
    public interface IVanquish_Property
    {
        bool UpdateParameter(VanquishCommPackage package);
        /// <summary>The device's name of the value ("Sampler.WashTime").</summary>
        string InternalSymbolName { get; }
    }

    /// <summary>The link to the device: the driver's main device sends through it.</summary>
    public interface IVanquish_CommunicationLink
    {
        IDevice DDKMainDevice { get; }
        IDevice GetDeviceFromSource(string source);
        string GetPrefixFromSource(string source);
        ResourceManager FirmwareErrorList { get; }
        void TaskSend(string id);
        void TaskSend(string id, int value);
        void TaskSend(string id, string value);
        void TaskSend(VanquishCommPackage cmd);
    }

    /// <summary>What a module knows of its driver.</summary>
    public interface IDriverInfo
    {
        IDDK DDK { get; }
        IDevice DDKMainDevice { get; }
        string DriverID { get; }
    }
}

namespace Brimerel.Vanquish.Utils
{
    /// <summary>The link of a driver whose main device is the driver itself (the sampler's).</summary>
    public interface IVanquish_CommunicationLinkBL : IVanquish_CommunicationLink
    {
        /// <summary>Sends commands as one batch.</summary>
        void TaskSend(System.Collections.Generic.Queue<VanquishCommPackage> commands);
    }
}
