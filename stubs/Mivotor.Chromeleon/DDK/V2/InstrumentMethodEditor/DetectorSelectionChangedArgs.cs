// Stand-in for the host kit's arguments of a detector's applied selection (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class DetectorSelectionChangedArgs : EventArgs
    {
        public DetectorSelectionChangedArgs(bool updateScript)
        {
            UpdateScript = updateScript;
        }

        /// <summary>The method's steps are to follow the selection.</summary>
        public bool UpdateScript { get; private set; }
    }
}
