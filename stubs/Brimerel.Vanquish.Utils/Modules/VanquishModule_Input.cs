// Stand-in for the Vanquish framework's digital input module: a device "name" whose State follows "InputN.State"
// and is handed to the host's input port.
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.Vanquish.Utils.Modules
{
    public class VanquishModule_Input : VanquishModule_Base
    {
        private readonly IInputPort_Provider m_Port;
        private readonly string m_InternalName;
        private readonly string m_Name;
        private Vanquish_PropertyInt m_State;

        public VanquishModule_Input(IInputPort_Provider port, int index, string name)
            : this(port, "Input" + index, name)
        {
        }

        /// <summary>An input the device names internalName ("Sampler.DigIn1").</summary>
        public VanquishModule_Input(IInputPort_Provider port, string internalName, string name)
        {
            m_Port = port;
            m_InternalName = internalName;
            m_Name = name;
        }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_DDKDevice = driverInfo.DDK.CreateDevice(m_Name, "Input " + m_InternalName);
            m_State = new Vanquish_PropertyInt(driverInfo.DDK, m_DDKDevice, "State", "Input state (0 = low, 1 = high)", AuditLevel.Normal, 0, 1);
            m_State.InitSymbol(commLink, m_InternalName + ".State", true);
            m_State.ValueUpdated += (sender, args) =>
            {
                ValueUpdatedEventArgsInt intArgs = (ValueUpdatedEventArgsInt)args;
                if (m_Port != null)
                    m_Port.UpdateState(intArgs.NewValue != 0);
            };
            m_Properties.Add(m_State);
        }

        public override string ModuleName() { return m_Name; }
    }
}
