// Stand-in for the host kit's StandardPropertyID: properties with a name and meaning fixed by the host (Kit.StandardNames gives the names).
namespace Mivotor.Chromeleon.Symbols
{
    public enum StandardPropertyID
    {
        Elements_ModelNo,
        IntControl_Ready,
        CurrentLimitValueRO,
        CurrentReadbackRO,
        EditInfo,
        IsReady,
        SampleTemperature,
        SampleTemperatureSetpoint,
    }
}
