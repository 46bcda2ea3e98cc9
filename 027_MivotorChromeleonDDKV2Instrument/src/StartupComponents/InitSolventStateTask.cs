using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Implementation of ISmartXTask for initializes the solvent state at the beginning of the method
    /// </summary>
    public class InitSolventStateTask : ISmartXTask
    {
        /// <summary>
        /// Must be the same instance the pumps use; resetting a separate instance would leave the
        /// composition they track untouched.
        /// </summary>
        private PumpSolventState m_State;
        private Func<bool> m_Enabler;

        /// <summary>
        /// Constructor of InitSolventStateTask
        /// </summary>
        /// <param name="state">
        /// the instance of SolventState, if any pump is using a SolventState, 
        /// it has to use the same solventState which is handled at application level
        /// </param>
        /// <param name="enabler">it can't be null</param>
        public InitSolventStateTask(PumpSolventState state, Func<bool> enabler)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            m_State = state;
            m_Enabler = enabler;
        }

        /// <summary>
        /// Implementation of the OnDefineStages event
        /// At the WakeUp stage, the solvent state is re-initialized
        /// </summary>
        /// <param name="args">a SmartXDefineStageArgs, it must be non-null</param>
        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // The reset is tied to the WakeUp stage at time zero.
            args.RegisterStage(SmartStartupStage.WakeUp, MethodTime.Zero);
        }

        /// <summary>
        /// Implementation of the OnCreateSteps event
        /// It resets the solvent state
        /// </summary>
        /// <param name="args">a SmartXCreateStepsArgs, it must be non-null</param>
        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            // Writes no method step; it only resets the shared tracked state, so later composition
            // writes start from a reset state.
            m_State.Reset();
        }


        /// <summary>
        /// Get whether the Task can generate steps or not
        /// </summary>
        public bool CanCreateSteps
        {
            get
            {
                // Re-evaluated on every query, so the result follows the current startup setting.
                return m_Enabler.Invoke();
            }
        }
    }
}
