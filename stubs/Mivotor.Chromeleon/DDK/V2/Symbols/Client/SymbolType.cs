// Stand-in for the host kit's symbol type (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public enum SymbolType
    {
        /// <summary>The instrument: the root of the symbol table, holding the devices.</summary>
        Instrument,
        Device,
        /// <summary>A device on its own in the instrument (not part of another's module).</summary>
        StandaloneDevice,
        /// <summary>A group of a command's parameters or of properties.</summary>
        ParameterGroup,
        /// <summary>A text property.</summary>
        Text,
        System,
        Property,
        Command,
        /// <summary>A group of properties (IStruct), e.g. a pump's Flow or a detector's channel settings.</summary>
        Struct,
        /// <summary>A signal the device acquires.</summary>
        Channel,
        /// <summary>A channel of an optional unit, e.g. a detector's standby wavelength channel.</summary>
        Option,
        /// <summary>A 3D (spectral) trace.</summary>
        LCTrace,
        Group,
        DeviceList,
    }
}
