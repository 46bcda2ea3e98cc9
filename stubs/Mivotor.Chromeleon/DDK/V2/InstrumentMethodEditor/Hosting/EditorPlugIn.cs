// Stand-in for the host program's editor side handed to a plug-in (V2): device symbol, device models, detectors and data acquisition.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    /// <summary>
    /// Stands in for the host's editor object, which returns itself from its device-model, system,
    /// data-acquisition, pump, injector and detector properties and keeps the models, detectors and
    /// injectors that plug-ins add in plain lists. Pumps are looked up again on each read, among
    /// the flow devices directly under the root symbol.
    /// </summary>
    public class EditorPlugIn : IEditorPlugIn, IDeviceModelCollection, ISystemComponent, IDataAcquisitionComponent, IPumpSubsystem, IInjectorSubsystem, IInjectorDeviceCollection, Extensions.ITransferPlugInInfo, IDetectorCollection
    {
        public EditorPlugIn(ISymbol symbol)
        {
            Symbol = symbol;
            Models = new List<DeviceModel>();
            Detectors = new List<Detector>();
            Channels = new ChannelDescriptionCollection();
        }

        public ISymbol Symbol { get; private set; }
        /// <summary>The method the plug-in's pages edit; the host sets it before Initialize.</summary>
        public EditMethod Method { get; set; }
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
        public IPumpSubsystem PumpSubsystem { get { return this; } }
        private MethodTransfer m_Transfer;
        /// <summary>The host's method transfer for this device; nothing asks it while the method is only edited.</summary>
        public InstrumentMethodTransfer.IMethodTransferInfo MethodTransferInfo { get { return m_Transfer ?? (m_Transfer = new MethodTransfer((Symbol)Symbol)); } }
        public IInjectorDeviceCollection InjectorDevices { get { return this; } }
        /// <summary>The plug-in's injectors (BasicInjectorComponent puts them here).</summary>
        public IList<InjectorDevice> Injectors { get; } = new List<InjectorDevice>();
        public event System.EventHandler<InjectorSelectionChangeArgs> OnApplyInjectorSelection;

        /// <summary>The instrument's devices that deliver a flow.</summary>
        public IList<IPumpDescription> Pumps
        {
            get
            {
                var root = (Symbol)Symbol;
                while (root.Parent != null)
                    root = root.Parent;
                return root.Children.Where(d => d.Type == SymbolType.Device && Symbols.DeviceHelper.GenericPump.IsFlowDevice(d))
                    .Select(d => (IPumpDescription)new PumpDescription(d)).ToList();
            }
        }

        public System.Collections.Generic.IEnumerator<IInjectorDevice> GetEnumerator()
        {
            return Injectors.Cast<IInjectorDevice>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Raised by an injector whose selection the user changed.</summary>
        internal void ApplyInjectorSelection(InjectorDevice injector)
        {
            OnApplyInjectorSelection?.Invoke(injector, new InjectorSelectionChangeArgs(injector.Selected ? DeviceSelectionChangeContext.AddDevice : DeviceSelectionChangeContext.RemoveDevice, true));
        }

        private class PumpDescription : IPumpDescription, IPumpPropertyDescription
        {
            public PumpDescription(ISymbol device)
            {
                DeviceSymbol = (IDevice)device;
            }

            public IDevice DeviceSymbol { get; private set; }
            public IPumpPropertyDescription FlowProperty { get { return this; } }
            public INumericProperty Property { get { return Symbols.DeviceHelper.GenericPump.GetFlowSymbol(DeviceSymbol); } }
        }
        IDetectorCollection IDataAcquisitionComponent.Detectors { get { return this; } }

        IEnumerator<IDetector> IEnumerable<IDetector>.GetEnumerator()
        {
            return Detectors.Cast<IDetector>().GetEnumerator();
        }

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
