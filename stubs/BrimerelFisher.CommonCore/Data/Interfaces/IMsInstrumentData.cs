// Stand-in for the maker's MS scan data interface (BrimerelFisher.CommonCore.Data.Interfaces); 015 only names it.
namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>The data of one MS scan (015's ReplacementScan.NewScanData).</summary>
    public interface IMsInstrumentData
    {
    }
}
