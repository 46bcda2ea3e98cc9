// Stand-in for the host kit's numeric property symbol (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface INumericProperty : ISymbol
    {
        ITypeNumeric DataType { get; }
        /// <summary>False for a value the device only reports.</summary>
        bool Writeable { get; }
        /// <summary>The device's current value, as the symbol table holds it; null when it has none.</summary>
        double? Value { get; }
        /// <summary>The current value read from the device (the same value in this stand-in).</summary>
        double? OnlineValue { get; }
    }
}
