using System;
using System.Linq;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    /// <summary>
    /// This is a perfect candidate to be as an interface in plugin API, as for example
    /// is the IPeakWidth, when we are working with own MWI from the plugin
    /// </summary>
    public interface IInjectModeProvider
    {
        /// <summary>
        /// Listeners should reread IsInjectModeUserDefinedProgram whenever this event is raised.
        /// </summary>
        event EventHandler<EventArgs> InjectModeUserDefinedProgramChanged;

        bool IsInjectModeUserDefinedProgram { get; }
    }
}
