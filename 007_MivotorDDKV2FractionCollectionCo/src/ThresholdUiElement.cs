using Mivotor.Plotting;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DataAccess;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Defines which portion of a peaks threshold was "hit" by the mouse.
    /// </summary>
    internal enum ThresholdUiElement
    {
        /// <summary>
        /// Zero is None, so default values mean no hit; Level is the only hittable part.
        /// </summary>
        None = 0,
        Level = 1
    }
}
