// Stand-in for the host program's editor side handed to a plug-in (V2): device symbol, device models, detectors and data acquisition.
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public class EditorPlugIn : IEditorPlugIn, IDeviceModelCollection, ISystemComponent, IDataAcquisitionComponent, IInjectorSubsystem, Extensions.IEditorPlugInInfo, IDetectorCollection
    {
        public EditorPlugIn(ISymbol symbol)
        {
            Symbol = symbol;
            Models = new List<DeviceModel>();
            Detectors = new List<Detector>();
            Channels = new ChannelDescriptionCollection();
        }

        public ISymbol Symbol { get; private set; }
        public string DriverID { get { return ((Symbol)Symbol).DriverId; } }
        public IInjectorSubsystem InjectorSubsystem { get { return this; } }
        public ICollection<ISymbol> ReadyForInjectDevices { get; } = new List<ISymbol>();
        public IList<DeviceModel> Models { get; private set; }
        public IList<Detector> Detectors { get; private set; }
        /// <summary>Data acquisition channels outside a detector.</summary>
        public IChannelDescriptionCollection Channels { get; private set; }
        public IDeviceModelCollection DeviceModels { get { return this; } }
        public ISystemComponent System { get { return this; } }
        public IDataAcquisitionComponent DataAcquisition { get { return this; } }
        IDetectorCollection IDataAcquisitionComponent.Detectors { get { return this; } }

        public IChannelDescription CreateChannelDescription(IDevice device)
        {
            return new ChannelDescriptionCollection().Add(device);
        }

        public IDeviceModel Add(ISymbol symbol, DeviceIcon icon)
        {
            var model = new DeviceModel(this, symbol, icon);
            Models.Add(model);
            return model;
        }

        public IDeviceModel Add(ISymbol symbol, System.Drawing.Icon icon)
        {
            var model = new DeviceModel(this, symbol, icon);
            Models.Add(model);
            return model;
        }

        public IDetector Add(ISymbol symbol, bool selected)
        {
            var detector = new Detector(symbol, selected);
            Detectors.Add(detector);
            return detector;
        }
    }
}
