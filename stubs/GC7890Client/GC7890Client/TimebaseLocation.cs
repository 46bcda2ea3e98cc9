// Stand-in for GC7890Client.TimebaseLocation of the maker's GC7890 driver library.
namespace GC7890Client
{
    /// <summary>
    /// The instrument side a device belongs to. Stored in the configuration by name and read back
    /// case-sensitively (ExtendedConfig.InitializeFromXml).
    /// </summary>
    public enum TimebaseLocation
    {
        Left,
        Right,
        Front_Inlet,
        Back_Inlet,
    }
}
