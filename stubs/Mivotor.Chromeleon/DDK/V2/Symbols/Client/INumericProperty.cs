// Stand-in for the host kit's numeric property symbol (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface INumericProperty : IProperty
    {
        ITypeNumeric DataType { get; }
        /// <summary>False for a value the device only reports.</summary>
        bool Writeable { get; }
        /// <summary>The value the device reports now, or null.</summary>
        double? OnlineValue { get; }
        /// <summary>The property's present value (a configured one's setting), or null.</summary>
        double? Value { get; }
    }
}
