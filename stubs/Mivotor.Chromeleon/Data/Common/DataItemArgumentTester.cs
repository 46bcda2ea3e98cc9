// Stand-in for the host's item name rules (Mivotor.Chromeleon.Data.Common): the kinds of item and the characters their names may not hold.
using System.IO;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common
{
    public enum ItemTypeId
    {
        Injection,
        MSImportItem,
        ItemSignal,
        ItemSpectralField,
    }

    public static class DataItemArgumentTester
    {
        /// <summary>The name with each character a file name may not hold replaced, trimmed.</summary>
        public static string SanitiseItemName(string name, ItemTypeId type, string replacement)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' });
            return string.Concat(name.Select(c => invalid.Contains(c) ? replacement : c.ToString())).Trim();
        }
    }
}
