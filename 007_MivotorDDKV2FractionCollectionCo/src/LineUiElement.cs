using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DataAccess;
using Mivotor.Plotting;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Defines which portion of a hard lines pair was "hit" by the mouse.
    /// </summary>
    internal enum LineUiElement
    {
        /// <summary>
        /// Zero is None, so a default-initialized value reports no hit.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2,
        Level = 3
    }
}
