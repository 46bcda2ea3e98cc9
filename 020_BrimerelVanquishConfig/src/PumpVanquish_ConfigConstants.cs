/*
 * Supplies the degasser type choices as a new array of two localized resource strings on every
 * read.
 */
namespace Brimerel.Vanquish.Config
{
    class PumpVanquish_ConfigConstants
    {
        internal static string[] DegasserTypes
        {
            get { return new string[] { Brimerel.Vanquish.Config.Properties.Resources.None, Brimerel.Vanquish.Config.Properties.Resources.External }; }
        }
    }
}
