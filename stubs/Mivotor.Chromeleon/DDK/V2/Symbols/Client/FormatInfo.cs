// Stand-in for the host kit's value format (V2 symbol table): the base of the numeric format.
namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public class FormatInfo
    {
        /// <summary>Values are written with their unit.</summary>
        public bool UseUnits { get; set; }
    }
}
