/*
 * Event-argument types for the pump manual purge sub-task. The create-steps arguments extend the
 * sub-task arguments with a PumpManualPurgeSubTask id. The can-create arguments carry the same id
 * plus the inherited CanCreateSteps flag. The pump-properties arguments hold four settable values.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    #region PumpManualPurgeCreateStepsArgs

    public class PumpManualPurgeCreateStepsArgs : SubTaskCreateStepsArgs
    {
        public PumpManualPurgeCreateStepsArgs(IEditSmartXMethod method,
                                              ITimeStep beginTimeStep, ITimeStep endTimeStep,
                                              PumpManualPurgeSubTask id, SmartXMethodType methodType)
            : base(method, beginTimeStep, endTimeStep, methodType)
        {
            Id = id;
        }

        /// <summary>
        /// The id can only be set through the constructor.
        /// </summary>
        public PumpManualPurgeSubTask Id { get; private set; }
    }

    #endregion

    #region PumpManualPurgeCanCreateStepsArgs

    public class PumpManualPurgeCanCreateStepsArgs : SubTaskCanCreateStepsArgs
    {
        public PumpManualPurgeCanCreateStepsArgs(PumpManualPurgeSubTask id)
        {
            Id = id;
        }
        
        /// <summary>
        /// The inherited CanCreateSteps starts as false.
        /// </summary>
        public PumpManualPurgeSubTask Id { get; private set; }
    }

    #endregion

    #region PumpManualPurgeGetPumpPropertiesArgs

    /// <summary>
    /// PumpManualPurgeGetPumpPropertiesArgs
    /// </summary>
    public class PumpManualPurgeGetPumpPropertiesArgs : EventArgs
    {
        /// <summary>
        /// All four properties start at their defaults: null for PumpName and FlowType, 0 for
        /// PurgeFlow, and false for NeedSecondPurgeStep.
        /// </summary>
        public PumpManualPurgeGetPumpPropertiesArgs()
        {
        }

        public string PumpName { get; set; }

        public double PurgeFlow { get; set; }

        public ITypeNumeric FlowType { get; set; }

        public bool NeedSecondPurgeStep { get; set; }
    }

    #endregion
}
