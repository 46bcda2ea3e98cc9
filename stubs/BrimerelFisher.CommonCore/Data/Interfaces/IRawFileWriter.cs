// Stand-in for the maker's raw-file writer interface (BrimerelFisher.CommonCore.Data.Interfaces); 015 calls no member of it.
namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>A writer of a new raw file, as handed out by RawFileWriterAdapter.</summary>
    public interface IRawFileWriter
    {
    }
}
