/*
 * Base arguments for step-creation events: the method being edited, an optional stage and the
 * method type.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class SmartXCreateStepsArgs : EventArgs
    {
        public SmartXCreateStepsArgs(IEditSmartXMethod method, IStage stage, SmartXMethodType methodType)
        {
            // Only method is checked; stage may be null, and SubTaskCreateStepsArgs always passes
            // null.
            if (method == null)
                throw new ArgumentNullException("method");

            Method = method;
            Stage = stage;
            MethodType = methodType;
        }

        /// <summary>
        /// All three values are fixed by the constructor.
        /// </summary>
        public IEditSmartXMethod Method { get; private set; }

        public IStage Stage { get; private set; }

        public SmartXMethodType MethodType { get; private set; }
    }
}
