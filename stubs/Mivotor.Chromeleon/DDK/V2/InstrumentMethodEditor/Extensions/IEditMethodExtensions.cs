// Stand-in for the host kit's extension of an edited method (V2 editor): more about the method.
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface IEditMethodExtensions
    {
        IEditMethodInfo EditMethodInfo { get; }
        /// <summary>How the instrument's modules are connected, or null when the host does not know.</summary>
        IFluidicsInformation FluidicsInformation { get; }
        /// <summary>Where the method is stored (its sequence), or null.</summary>
        System.Uri ParentLocation { get; }
    }

    public interface IFluidicsInformation
    {
        /// <summary>True when liquid flows from the one device to the other.</summary>
        bool HasConnection(IDevice from, IDevice to);
    }
}
