// Stand-in for the host program's inject handler of a sampler device (behind IInjectHandler): the properties Position
// and Volume and the command Inject (with Position and Volume parameters); prints when the driver reports the injection.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class InjectHandler : IInjectHandler
    {
        private readonly Device m_Device;

        public InjectHandler(Device device, DoubleType volumeType, IntType positionType)
        {
            m_Device = device;
            PositionProperty = device.CreateProperty("Position", "Vial position of the next injection", positionType);
            VolumeProperty = device.CreateProperty("Volume", "Volume of the next injection", volumeType);
            Command inject = device.Add(new Command(device, "Inject", "Injects Volume from Position"));
            inject.AddParameter("Position", "Vial position", positionType);
            inject.AddParameter("Volume", "Injection volume", volumeType);
            InjectCommand = inject;
        }

        public IIntProperty PositionProperty { get; private set; }
        public IDoubleProperty VolumeProperty { get; private set; }
        public ICommand InjectCommand { get; private set; }

        public void NotifyInjectResponse()
        {
            m_Device.Ddk.Write(m_Device.Name + ": injection done");
        }
    }
}
