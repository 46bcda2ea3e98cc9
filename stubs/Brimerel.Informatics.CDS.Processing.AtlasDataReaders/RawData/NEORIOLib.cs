// Stand-in for the COM raw-data reader NEORIOLib (traces kept in the workbook): the trace of
// "folder\name.ana!s,i,c" is the plain trace file "folder\name.ana.s.i.c".
namespace NEORIOLib
{
    public class AtlasRawDataClass : DS2KRIOLib.DS2KRawDataClass
    {
        protected override string FileOf(string identifier)
        {
            string[] parts = identifier.Split('!');
            return parts.Length > 1 ? parts[0] + "." + parts[1].Replace(',', '.') : identifier;
        }

        /// <summary>The Neo reader has no Close.</summary>
        public override void Close(string identifier) { throw new System.NotImplementedException(); }
    }
}
