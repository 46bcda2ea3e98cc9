/*
 * Driver identifier strings that the PlugIn class's DriverID attributes are bound to.
 */
namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    internal static class DriverID
    {
        public const string VWD3000 = "Mivotor.VWD3000";
        public const string ICS_VWD3000 = "Mivotor.ICS_VWD3000";
    }
}
