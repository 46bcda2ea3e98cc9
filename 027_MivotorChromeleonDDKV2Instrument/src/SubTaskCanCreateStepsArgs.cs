/*
 * Event arguments whose CanCreateSteps flag starts as false and can be set by a handler.
 */
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class SubTaskCanCreateStepsArgs : EventArgs
    {
        public SubTaskCanCreateStepsArgs()
        { }

        public bool CanCreateSteps { get; set; }
    }
}
