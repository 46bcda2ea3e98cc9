// Stand-in for the host kit's CmHelpers.EIntervalFormat: how the host shows an interval value.
namespace CmHelpers
{
    public enum EIntervalFormat
    {
        hh_mm,
        dd_hh_mm,
        Days_Hours = dd_hh_mm,
        MinutesSec,
    }
}
