// Stand-in for the Vanquish framework's relay module: a device "name" whose State the host sets and the device reports ("RelayN.State").
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils.Modules
{
    public class VanquishModule_Relay : VanquishModule_Base
    {
        private readonly string m_Name;
        private readonly string m_InternalName;
        private Vanquish_PropertyInt m_State;

        public VanquishModule_Relay(int index, string name)
            : this(index, name, 0)
        {
        }

        public VanquishModule_Relay(int index, string name, int ioIndex)
            : this("Relay" + (ioIndex > 0 ? ioIndex : index), name)
        {
        }

        /// <summary>A relay the device names internalName ("Sampler.Relay1").</summary>
        public VanquishModule_Relay(string internalName, string name)
        {
            m_InternalName = internalName;
            m_Name = name;
        }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_DDKDevice = driverInfo.DDK.CreateDevice(m_Name, "Relay " + m_InternalName);
            m_State = new Vanquish_PropertyInt(driverInfo.DDK, m_DDKDevice, "State", "Relay state (0 = off, 1 = on)", AuditLevel.Normal, 0, 1);
            m_State.InitSymbol(commLink, m_InternalName + ".State", false);
            m_Properties.Add(m_State);
        }

        public override string ModuleName() { return m_Name; }
    }
}
