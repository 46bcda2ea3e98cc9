// Stand-in for the host kit's format of a value as text (V2 symbol table).
namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
    public class FormatInfo
    {
        /// <summary>Values by number, without names.</summary>
        public static readonly FormatInfo DefaultFormat = new FormatInfo(false);

        /// <param name="useNames">Write a named value (e.g. "Infinite") by its name.</param>
        public FormatInfo(bool useNames)
        {
            UseNames = useNames;
        }

        public bool UseNames { get; set; }

        /// <summary>A value in its type's digits, by number.</summary>
    }
}
