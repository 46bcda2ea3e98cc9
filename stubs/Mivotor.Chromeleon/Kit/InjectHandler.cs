// Stand-in for the host program's inject handler (behind IInjectHandler): the Inject command with its Position and
// Volume parameters, and the Position, Volume and speed properties; prints the driver's inject response.
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.Kit
{
    public class InjectHandler : IInjectHandler
    {
        public InjectHandler(Device device, DoubleType speedType, IntType volumeType)
        {
            Device = device;
            Command inject = device.Add(new Command(device, "Inject", "Injects the sample."));
            inject.AddParameter("Position", "The vial position.", new IntType(0, int.MaxValue));
            inject.AddParameter("Volume", "The injection volume.", new DoubleType(0, volumeType.UpperLimit, 3));
            InjectCommand = inject;
            PositionProperty = device.Add(new IntProperty(device, device, "Position", "The vial position of the next injection.", new IntType(0, int.MaxValue)));
            VolumeProperty = device.Add(new DoubleProperty(device, device, "Volume", "The injection volume.", new DoubleType(volumeType.LowerLimit, volumeType.UpperLimit, 3)));
            SpeedProperty = device.Add(new DoubleProperty(device, device, "InjectionSpeed", "The injection speed.", speedType));
        }

        public Device Device { get; private set; }
        public ICommand InjectCommand { get; private set; }
        public IIntProperty PositionProperty { get; private set; }
        public IDoubleProperty VolumeProperty { get; private set; }
        public IDoubleProperty SpeedProperty { get; private set; }

        public void NotifyInjectResponse()
        {
            Device.Ddk.Write("DDK: inject response from " + Device.Name);
        }
    }
}
