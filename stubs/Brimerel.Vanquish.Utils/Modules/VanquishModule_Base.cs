// Stand-in for the Vanquish framework's common module body: the device a module builds its symbols on, and its link.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils
{
    public abstract class VanquishModule_Base : IVanquish_Module
    {
        protected IDriverInfo m_DriverInfo;
        protected IVanquish_CommunicationLink m_CommLink;
        protected IDevice m_DDKDevice;
        protected readonly List<Vanquish_Property> m_Properties = new List<Vanquish_Property>();

        public virtual void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo;
            m_CommLink = commLink;
            m_DDKDevice = owner;
        }

        public virtual bool Connect() { return true; }
        public virtual bool Disconnect() { return true; }
        public virtual bool ReadyForInject() { return true; }
        public virtual string ModuleName() { return GetType().Name; }
        public IDevice DDKDevice { get { return m_DDKDevice; } }

        public virtual void OnStatusChange(VanquishCommPackage package)
        {
            foreach (Vanquish_Property p in m_Properties)
                p.UpdateParameter(package);
        }

        public virtual void OnRevoked(IPort_User port) { }
        public virtual IEnumerable<IVanquish_Module> ChildModules { get { return new IVanquish_Module[0]; } }
    }
}
