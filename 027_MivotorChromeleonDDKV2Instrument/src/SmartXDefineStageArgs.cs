/*
 * Gives a stage-definition handler a narrow view of a define-stage context and binds it to one
 * task. Each RegisterStage overload forwards to the context together with the task stored at
 * construction, so handlers never pass the task themselves. SystemTasks and
 * AddStageMinimumDelayTime forward to the context unchanged.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class SmartXDefineStageArgs : EventArgs
    {
        /// <summary>
        /// Attached to every stage registered through this instance; it cannot be changed after
        /// construction.
        /// </summary>
        private object m_Task;
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="task"/> is <c>null</c>.</exception>
        public SmartXDefineStageArgs(ISmartXDefineStageContext context, object task)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            if (task == null)
                throw new ArgumentNullException("task");

            Context = context;
            m_Task = task;
        }

        /// <summary>
        /// Private, so handlers reach the context only through the members below.
        /// </summary>
        private ISmartXDefineStageContext Context { get; set; }

        /// <inheritdoc cref="ISmartXDefineStageContext.RegisterStage(string,Mivotor.Chromeleon.DDK.V2.Symbols.MethodTime,object)"/>
        public void RegisterStage(string stageName, MethodTime stageDuration)
        {
            Context.RegisterStage(stageName, stageDuration, m_Task);
        }

        /// <inheritdoc cref="ISmartXDefineStageContext.RegisterStage(string,Mivotor.Chromeleon.DDK.V2.Symbols.MethodTime,object)"/>
        public void RegisterStage(SmartStartupStage startupStage, MethodTime stageDuration)
        {
            // The stage is registered under the enum member's ToString name. A string-based call
            // such as AddStageMinimumDelayTime must use that same name to refer to this stage.
            Context.RegisterStage(startupStage.ToString(), stageDuration, m_Task);
        }

        /// <inheritdoc cref="ISmartXDefineStageContext.RegisterStage(string,Mivotor.Chromeleon.DDK.V2.Symbols.MethodTime,object)"/>
        public void RegisterStage(SmartShutdownStage shutdownStage, MethodTime stageDuration)
        {
            // Like the startup overload, this uses the enum's ToString result as the stage name.
            Context.RegisterStage(shutdownStage.ToString(), stageDuration, m_Task);
        }

        /// <see cref="ISmartXDefineStageContext.SystemTasks"/>
        public ISystemTaskCollection SystemTasks
        {
            get
            {
                return Context.SystemTasks;
            }
        }


        /// <inheritdoc cref="ISmartXDefineStageContext.AddStageMinimumDelayTime"/>
        public void AddStageMinimumDelayTime(string firstStage, string secondStage, MethodTime minimumDelayTime)
        {
            Context.AddStageMinimumDelayTime(firstStage, secondStage, minimumDelayTime);
        }
    }
}
