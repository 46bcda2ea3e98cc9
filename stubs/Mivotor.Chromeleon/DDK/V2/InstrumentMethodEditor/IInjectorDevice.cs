// Stand-in for the host kit's injector device of the instrument system (V2): a sampler's injector and whether the method uses it.
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IInjectorDevice
    {
        ISymbol Symbol { get; }
        /// <summary>True when the method injects with it.</summary>
        bool Selected { get; }
        /// <summary>Raised after the user's selection of the injector is applied.</summary>
        event EventHandler<DeviceSelectionChangeArgs> OnApplyDeviceSelection;
    }

    public class DeviceSelectionChangeArgs : EventArgs
    {
        public DeviceSelectionChangeArgs(bool updateScript)
        {
            UpdateScript = updateScript;
        }

        /// <summary>The method's steps are to follow the selection.</summary>
        public bool UpdateScript { get; private set; }
    }

    public enum DeviceSelectionChangeContext
    {
        /// <summary>A device was added to the method.</summary>
        AddDevice,
        /// <summary>A device was taken out of the method.</summary>
        RemoveDevice,
    }

    /// <summary>The selection of one of the system's injectors, applied.</summary>
    public class InjectorSelectionChangeArgs : EventArgs
    {
        public InjectorSelectionChangeArgs(DeviceSelectionChangeContext context, bool updateScript)
        {
            Context = context;
            UpdateScript = updateScript;
        }

        /// <summary>How the selection changed.</summary>
        public DeviceSelectionChangeContext Context { get; private set; }
        public bool UpdateScript { get; private set; }
    }
}
