using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Writes the application solvent composition at the start of the PrePurge stage, unless a
    /// purge is enabled.
    /// </summary>
    public class PrePurgeSolventCompositionTask : ISmartXTask
    {
        private PumpSolventState m_SolventState;
        private ApplicationSolventSettings m_ApplicationSolventSettings { get; set; }

        /// <summary>
        /// Constructor of PrePurgeSolventCompositionTask
        /// </summary>
        /// <param name="applicationSolventSettings">the solvent description of application, it can't be null</param>
        /// <param name="solventState">the solvent state which record the solvent composition status, it can't be null</param>
        public PrePurgeSolventCompositionTask(ApplicationSolventSettings applicationSolventSettings, PumpSolventState solventState)
        {
            if (applicationSolventSettings == null)
            {
                throw new ArgumentNullException("applicationSolventSettings");
            }

            if (solventState == null)
            {
                throw new ArgumentNullException("solventState");
            }

            m_SolventState = solventState;
            m_ApplicationSolventSettings = applicationSolventSettings;
            // Until a caller supplies a predicate, purge counts as disabled, so the composition is
            // always written.
            this.IsPurgeEnabledFunc = () => false;
        }

        /// <summary>
        /// Predicate to check whether the purge is enabled or not.
        /// </summary>
        /// <remarks>
        /// A purge can be either a pump purge or a manual purge. One case where we do not
        /// want to have the preSolvent be changed is when a purge has been enabled.
        /// </remarks>
        public Func<bool> IsPurgeEnabledFunc
        {
            get;
            set;
        }

        private bool WriteApplicationSolventComposition
        {
            get
            {
                // The predicate is evaluated on every access, so a change of the purge setting
                // takes effect without rebuilding the task.
                return !this.IsPurgeEnabledFunc.Invoke();
            }
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // Registered at time zero of the PrePurge stage, so the composition step lands on the
            // stage's first time step.
            args.RegisterStage(SmartStartupStage.PrePurge, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var startupTimeStep = args.Stage.TimeSteps[0];

            if (this.WriteApplicationSolventComposition)
            {
                m_SolventState.WriteApplicationSolventComposition(m_ApplicationSolventSettings, args.Method, startupTimeStep, PumpSolventState.StepType.Step);
            }
        }

        public bool CanCreateSteps
        {
            get
            {
                // if any solvent is checked by user to change in method start, PrePurgeSolventCompositionTask
                // needs to be executed.
                if (this.WriteApplicationSolventComposition)
                {
                    // Any returns false for an empty solvent list, so with no solvent descriptions
                    // the task creates no steps. A single solvent node that can create steps
                    // is enough for the whole task.
                    return m_ApplicationSolventSettings.SolventDescriptions.Any(
                        solvent => solvent.SettingsNode.CanCreateSteps);
                }

                return false;
            }
        }
    }
}
