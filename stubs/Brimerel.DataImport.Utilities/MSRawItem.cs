// Stand-in for the maker's imported results framework (Brimerel.ImportFramework.ImportedResultsFramework): an injection's MS raw data, kept as the bytes read.
using System.IO;
using Mivotor.Chromeleon.Data;

namespace Brimerel.ImportFramework.ImportedResultsFramework
{
    public class MSRawImportMetadata
    {
        public string Name { get; set; }
    }

    /// <summary>The host parses the bytes itself; the item reads them all while it is made.</summary>
    public class MSRawItem : DataItem
    {
        public MSRawItem(Stream stream, MSRawImportMetadata metadata, IInjection injection)
        {
            Name = metadata.Name;
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                Data = copy.ToArray();
            }
            injection.Children.Add(this);
        }

        public byte[] Data { get; private set; }

        public override string Describe()
        {
            return "MSRawItem '" + Name + "' " + Data.Length + " bytes";
        }
    }
}
