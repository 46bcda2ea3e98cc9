// Stand-in for the host kit's text property symbol (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public interface IStringProperty : IProperty
    {
        /// <summary>The text the device reports now, or null.</summary>
        string OnlineValue { get; }
        /// <summary>The text the property holds (what editor plug-ins read, e.g. a model number).</summary>
        string Value { get; }
    }
}
