/// <summary>
/// Holds the driver identifier that the editor plug-in's DriverID attribute uses.
/// </summary>
internal static class DriverId
{
    public const string BrimerelMsDriver = "Brimerel.MassSpectrometer";
}
