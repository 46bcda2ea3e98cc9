// Stand-in for the Vanquish framework's relay module: a device "name" whose State the host sets and the device reports ("RelayN.State").
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils.Modules
{
    public class VanquishModule_Relay : VanquishModule_Base
    {
        private readonly int m_Index;
        private readonly string m_Name;
        private readonly int m_IOIndex;
        private Vanquish_PropertyInt m_State;

        public VanquishModule_Relay(int index, string name, int ioIndex)
        {
            m_Index = index;
            m_Name = name;
            m_IOIndex = ioIndex;
        }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_DDKDevice = driverInfo.DDK.CreateDevice(m_Name, "Relay " + m_Index);
            m_State = new Vanquish_PropertyInt(driverInfo.DDK, m_DDKDevice, "State", "Relay state (0 = off, 1 = on)", AuditLevel.Normal, 0, 1);
            m_State.InitSymbol(commLink, "Relay" + (m_IOIndex > 0 ? m_IOIndex : m_Index) + ".State", false);
            m_Properties.Add(m_State);
        }

        public override string ModuleName() { return m_Name; }
    }
}
