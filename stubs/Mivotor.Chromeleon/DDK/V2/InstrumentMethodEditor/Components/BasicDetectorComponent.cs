// Stand-in for the host kit's basic detector component (V2 editor components): puts a detector of the device into the instrument system.
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class BasicDetectorComponent
    {
        private readonly DeviceModel m_Model;

        /// <summary>A detector that a new method uses.</summary>
        public BasicDetectorComponent(IDeviceModel deviceModel)
            : this(deviceModel, true)
        {
        }

        /// <param name="selected">Whether a new method uses the detector.</param>
        public BasicDetectorComponent(IDeviceModel deviceModel, bool selected)
        {
            m_Model = (DeviceModel)deviceModel;
            Detector = m_Model.Editor.Add(m_Model.Symbol, selected);
            DeviceComponent = new DeviceComponent(m_Model);
        }

        public IDetector Detector { get; private set; }
        /// <summary>The device as a whole in the method.</summary>
        public IEditorComponent DeviceComponent { get; private set; }

        /// <summary>A channel of the device acquired outside the detector (the system's data acquisition).</summary>
        public void AddAuxiliaryChannel(ISymbol channel)
        {
            m_Model.Editor.Channels.Add(channel);
        }
    }
}
