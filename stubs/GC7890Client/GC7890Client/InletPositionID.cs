// Stand-in for GC7890Client.InletPositionID of the maker's GC7890 driver library.
namespace GC7890Client
{
    /// <summary>
    /// ConfigManager walks PRIMARY..SECONDARY as indexes into the inlet arrays; InletConfig names
    /// the inlet by Front/Back. The two pairs are the same values.
    /// </summary>
    public enum InletPositionID
    {
        PRIMARY = 0,
        SECONDARY = 1,
        Front = PRIMARY,
        Back = SECONDARY,
    }
}
