// Stand-in for the host kit's basic detector component (V2 editor components): puts a detector of the device into the instrument system.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class BasicDetectorComponent
    {
        /// <param name="selected">Whether a new method uses the detector.</param>
        public BasicDetectorComponent(IDeviceModel deviceModel, bool selected)
        {
            var model = (DeviceModel)deviceModel;
            Detector = model.Editor.Add(model.Symbol, selected);
        }

        public IDetector Detector { get; private set; }
    }
}
