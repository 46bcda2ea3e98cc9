// Stand-in for the host kit's basic injector component (V2 editor components): puts an injector of the device into the instrument system.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class BasicInjectorComponent
    {
        /// <param name="injector">The injector's device symbol.</param>
        public BasicInjectorComponent(IDeviceModel deviceModel, ISymbol injector)
        {
            var model = (DeviceModel)deviceModel;
            var device = new InjectorDevice(model.Editor, injector);
            model.Editor.Injectors.Add(device);
            InjectorDevice = device;
        }

        public IInjectorDevice InjectorDevice { get; private set; }
    }
}
