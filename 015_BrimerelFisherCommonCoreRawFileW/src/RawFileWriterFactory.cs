using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.CommonCore.RawFileReader.Writers;

namespace BrimerelFisher.CommonCore.RawFileWriter
{
    /// <summary>
    /// provides access to writers that create raw files
    /// </summary>
    public static class RawFileWriterFactory
    {
        /// <summary>
        /// gets a writer for a new raw file
        /// </summary>
        /// <param name="fileName">is the new file name to be tested</param>
        /// <param name="permitRenaming">controls if we are going to allow adjusting the name (normally true)</param>
        /// <returns>a writer that you can create on the fly</returns>
        public static IRawFileWriter GetRawFileWriter(string fileName, bool permitRenaming = true)
        {
            // creation is delegated to the adapter, and permitRenaming is passed through
            // unchanged, so a caller that leaves it out always sends true.
            return RawFileWriterAdapter.GetRawFileWriter(fileName, permitRenaming);
        }
    }
}
