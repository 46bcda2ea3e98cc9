// Stand-in for the host program's inject handler (behind IInjectHandler): the Inject command with its Position and
// Volume parameters, and the Position and Volume properties, of the driver's position and volume types; prints the
// driver's inject response.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class InjectHandler : IInjectHandler
    {
        public InjectHandler(Device device, DoubleType volumeType, IntType positionType)
        {
            Device = device;
            Command inject = device.Add(new Command(device, "Inject", "Injects the sample."));
            inject.AddParameter("Position", "The vial position.", positionType);
            inject.AddParameter("Volume", "The injection volume.", volumeType);
            InjectCommand = inject;
            PositionProperty = device.Add(new IntProperty(device, device, "Position", "The vial position of the next injection.", positionType));
            VolumeProperty = device.Add(new DoubleProperty(device, device, "Volume", "The injection volume.", volumeType));
        }

        public Device Device { get; private set; }
        public ICommand InjectCommand { get; private set; }
        public IIntProperty PositionProperty { get; private set; }
        public IDoubleProperty VolumeProperty { get; private set; }

        public void NotifyInjectResponse()
        {
            Device.Ddk.Write("DDK: inject response from " + Device.Name);
        }
    }
}
