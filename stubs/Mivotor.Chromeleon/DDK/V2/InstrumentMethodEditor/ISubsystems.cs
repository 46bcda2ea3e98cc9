// Stand-in for the host kit's subsystems of the instrument system (V2): its pumps and its injectors.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IPumpSubsystem
    {
        IList<IPumpDescription> Pumps { get; }
    }

    public interface IPumpDescription
    {
        IDevice DeviceSymbol { get; }
        IPumpPropertyDescription FlowProperty { get; }
    }

    /// <summary>A property of a pump as the subsystem describes it.</summary>
    public interface IPumpPropertyDescription
    {
        INumericProperty Property { get; }
    }

    public interface IInjectorDeviceCollection : IEnumerable<IInjectorDevice>
    {
        /// <summary>Raised after the selection of one of the injectors is applied.</summary>
        event EventHandler<InjectorSelectionChangeArgs> OnApplyInjectorSelection;
    }

    /// <summary>Makes data types for values a page edits.</summary>
    public interface IChromeleonTypes
    {
        ITypeNumeric CreateNumericType(double minimum, double maximum, int digits, string unit);
    }

}
