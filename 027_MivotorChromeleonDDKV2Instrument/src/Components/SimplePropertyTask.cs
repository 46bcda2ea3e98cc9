/*
 * Adds one property step to the generated instrument method, taking its value from a settings
 * node. The stage named at construction is registered at offset zero. Step creation binds the
 * node's current value to a new step for the chosen property in that stage's first time step. The
 * property comes either from the node itself or from a separately passed property.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// This Tasks adds one single property to the instrument method.
    /// </summary>
    public class SimplePropertyTask : ISmartXTask
    {
        public SimplePropertyTask(ISmartXPropertyNode settingsNode, string stageName)
        {
            if (settingsNode == null)
                throw new ArgumentNullException("settingsNode");
            if (string.IsNullOrEmpty(stageName))
                throw new StringNullOrEmptyException("stageName");

            m_SettingsNode = settingsNode;
            // Reads the node's property lazily, when steps are created, rather than capturing it
            // now.
            m_GetPropertyFunc = () => { return settingsNode.Property; };
            m_StageName = stageName;
        }

        public SimplePropertyTask(ISmartXValueNode settingsNode, IProperty property, string stageName)
        {
            if (settingsNode == null)
                throw new ArgumentNullException("settingsNode");
            if (property == null)
                throw new ArgumentNullException("property");
            if (string.IsNullOrEmpty(stageName))
                throw new StringNullOrEmptyException("stageName");

            m_SettingsNode = settingsNode;
            m_GetPropertyFunc = () => { return property; };
            m_StageName = stageName;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(m_StageName, m_Offset);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            IPropertyStep propertyStep = args.Method.CreateStep(m_GetPropertyFunc()) as IPropertyStep;
            // Copies the binding value, so the step carries whatever the node holds at step
            // creation.
            propertyStep.SymbolValue.BindingValue = m_SettingsNode.Value.BindingValue;
            // Expects the stage to contain at least one time step; the step goes into the first
            // one.
            args.Stage.TimeSteps[0].SymbolSteps.Add(propertyStep);
        }

        public bool CanCreateSteps
        {
            // Whether a step is created depends only on the node.
            get { return m_SettingsNode.CanCreateSteps; }
        }

        private ISmartXValueNode m_SettingsNode;
        private Func<IProperty> m_GetPropertyFunc;
        private string m_StageName;
        private MethodTime m_Offset = MethodTime.Zero;
    }
}
