/*
 * A SmartX task that creates no steps and only registers a minimum delay between two startup
 * stages, while the enabler delegate decides whether it takes part.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    public class StageDelayTask : ISmartXTask
    {
        private Func<bool> m_Enabler;

        /// <summary>
        /// Stage names are the enum member names produced by ToString.
        /// </summary>
        public StageDelayTask(Func<bool> enabler, SmartStartupStage firstStage, SmartStartupStage secondStage, MethodTime minimumDelayTime)
        {
            m_Enabler = enabler;
            FirstStage = firstStage.ToString();
            SecondStage = secondStage.ToString();
            MiniumDelayTime = minimumDelayTime;
        }

        public String FirstStage { get; private set; }

        public String SecondStage { get; private set; }

        /// <summary>
        /// Settable after construction; the value present when OnDefineStages runs is the one
        /// registered.
        /// </summary>
        public MethodTime MiniumDelayTime { get; set; }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // Stages are passed by name, so they must agree with the names under which other tasks
            // register them.
            args.AddStageMinimumDelayTime(FirstStage, SecondStage, MiniumDelayTime);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            // Do nothing
        }

        public bool CanCreateSteps
        {
            get { return m_Enabler(); }
        }
    }
}
