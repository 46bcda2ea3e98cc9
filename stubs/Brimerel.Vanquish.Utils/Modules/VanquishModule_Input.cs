// Stand-in for the Vanquish framework's digital input module: a device "name" whose State follows "InputN.State"
// and is handed to the host's input port.
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils.Modules
{
    public class VanquishModule_Input : VanquishModule_Base
    {
        private readonly IInputPort_Provider m_Port;
        private readonly int m_Index;
        private readonly string m_Name;
        private Vanquish_PropertyInt m_State;

        public VanquishModule_Input(IInputPort_Provider port, int index, string name)
        {
            m_Port = port;
            m_Index = index;
            m_Name = name;
        }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_DDKDevice = driverInfo.DDK.CreateDevice(m_Name, "Input " + m_Index);
            m_State = new Vanquish_PropertyInt(driverInfo.DDK, m_DDKDevice, "State", "Input state (0 = low, 1 = high)", AuditLevel.Normal, 0, 1);
            m_State.InitSymbol(commLink, "Input" + m_Index + ".State", true);
            m_State.ValueUpdated += (sender, args) =>
            {
                ValueUpdatedEventArgsInt intArgs = (ValueUpdatedEventArgsInt)args;
                if (m_Port != null && intArgs.NewValue.HasValue)
                    m_Port.UpdateState(intArgs.NewValue.Value != 0);
            };
            m_Properties.Add(m_State);
        }

        public override string ModuleName() { return m_Name; }
    }
}
