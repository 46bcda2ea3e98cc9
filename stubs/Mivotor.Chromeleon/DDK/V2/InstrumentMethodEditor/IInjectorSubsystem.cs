// Stand-in for the host kit's injector subsystem of the instrument system (V2 editor).
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IInjectorSubsystem
    {
        /// <summary>The devices whose readiness the injection waits for.</summary>
        ICollection<ISymbol> ReadyForInjectDevices { get; }
        IInjectorDeviceCollection InjectorDevices { get; }
    }
}
