using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// The DelayMode enumeration determines the unit to be used for the offset,
    /// the time or the volume.
    /// </summary>
    public enum DelayMode
    {
        /// <summary>Offset is specified in time units.</summary>
        Time,
        /// <summary>Offset is specified in volume units.</summary>
        Volume
    } ;
}
