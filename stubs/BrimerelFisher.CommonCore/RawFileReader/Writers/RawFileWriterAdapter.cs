// Stand-in for the maker's raw-file writer factory (BrimerelFisher.CommonCore.RawFileReader.Writers) that 015 forwards to.
using System.IO;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.RawFileReader.Writers
{
    /// <summary>Creates the raw file a writer writes to.</summary>
    public static class RawFileWriterAdapter
    {
        /// <summary>
        /// Creates <paramref name="fileName"/>. When it exists already and renaming is permitted,
        /// the first free name "name_1.ext", "name_2.ext", ... is taken instead; without
        /// permission the existing file is replaced.
        /// </summary>
        public static IRawFileWriter GetRawFileWriter(string fileName, bool permitRenaming)
        {
            string name = fileName;
            for (int i = 1; permitRenaming && File.Exists(name); i++)
                name = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)),
                    Path.GetFileNameWithoutExtension(fileName) + "_" + i + Path.GetExtension(fileName));
            using (new FileStream(name, permitRenaming ? FileMode.CreateNew : FileMode.Create))
            {
            }
            return new RawFileWriter();
        }

        private sealed class RawFileWriter : IRawFileWriter
        {
        }
    }
}
