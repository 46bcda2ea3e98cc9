/*
 * Step-creation arguments for a sub-task that runs between two time steps.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class SubTaskCreateStepsArgs : SmartXCreateStepsArgs
    {
        public SubTaskCreateStepsArgs(IEditSmartXMethod method,
                                      ITimeStep beginTimeStep, ITimeStep endTimeStep, SmartXMethodType methodType)
            : base(method, null, methodType)
        {
            // Neither time step is checked, so both may be null.
            BeginTimeStep = beginTimeStep;
            EndTimeStep = endTimeStep;
        }

        public ITimeStep BeginTimeStep { get; private set; }

        public ITimeStep EndTimeStep { get; private set; }
    }
}
