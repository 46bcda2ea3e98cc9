namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    /// <summary>
    /// Each value must equal, character for character, the driver identifier recorded in existing
    /// methods for that detector.
    /// </summary>
    internal static class DriverIDs
    {
        //Needed for upgrade support. Do not chnage.
        public const string Dad3000 = "Mivotor.DAD3000";
        //Needed for upgrade support. Do not chnage.
        public const string Mwd3000 = "Mivotor.MWD3000";
        //Needed for upgrade support. Do not chnage.
        public const string Vdad = "Brimerel.Vanquish.DAD";
        //Needed for upgrade support. Do not chnage.
        public const string Vmwd = "Brimerel.Vanquish.MWD";
        //Needed for upgrade support. Do not chnage.
        public const string Vwd3000 = "Mivotor.VWD3000";
        //Needed for upgrade support. Do not chnage.
        public const string Vvwd = "Brimerel.Vanquish.VWD";
    }

    /// <summary>
    /// Vvwd here must stay equal to DriverIDs.Vvwd; change both together.
    /// </summary>
    internal static class DriverId
    {
        public const string Vvwd = "Brimerel.Vanquish.VWD";
    }
}
