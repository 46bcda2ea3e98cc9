using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Implementation of ISmartXTask for waiting until the lamp intensity reaches the configured value
    /// </summary>
    public class LampIntensityTask : ISmartXTask
    {
        private ISmartXPropertyNode m_SettingsNode;

        /// <summary>
        /// Constructor of LampIntensityTask
        /// </summary>
        /// <param name="node">a ISmartXPropertyNode, it must be non-null</param>
        public LampIntensityTask(ISmartXPropertyNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            m_SettingsNode = node;
        }

        /// <summary>
        /// Get whether the Task can generate steps or not
        /// </summary>
        public bool CanCreateSteps
        {
            get
            {
                return m_SettingsNode.CanCreateSteps;
            }
        }

        /// <summary>
        /// Implementation of the OnCreateSteps event
        /// </summary>
        /// <param name="args">a SmartXCreateStepsArgs, it must be non-null</param>
        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
        }

        /// <summary>
        /// Implementation of the OnDefineStages event
        /// </summary>
        /// <param name="args">a SmartXDefineStageArgs, it must be non-null</param>
        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            // The task writes no step of its own. It extends the shared system wait with a compare
            // clause, so the run waits until the intensity condition holds.
            ICommonWaitTask commonWaitTask = args.SystemTasks.Find(SystemTaskId.SystemWait) as ICommonWaitTask;
            // The target is formatted through the property's numeric type rather than a plain
            // double conversion, so the clause uses that type's number format.
            var lampIntensity = (m_SettingsNode.Property.ValueType as ITypeNumeric).ToString(m_SettingsNode.ValueAsDouble, new NumericFormatInfo(true));
            // Produces a clause of the form "<symbol path> >= <value>".
            string intensityClause = string.Format("{0} >= {1}", ((ISymbol)m_SettingsNode.Property).Path, lampIntensity);
            commonWaitTask.AddCompareClause(intensityClause);
        }
    }
}
