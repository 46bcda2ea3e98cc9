/*
 * Registers a single manual purge task for a pump. The constructor checks the device symbol and
 * parent node, converts the purge flow and minimum flow from ml/min into the unit of the pump's
 * flow property, and immediately builds the task. A caller therefore only needs to construct the
 * component. The task is gated by the parent node's CanCreateSteps and runs in the SystemStart
 * scope.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Helper component for generating the startup components for a pump purge.
    /// </summary>
    public class PumpManualPurgeComponent : StartupComponentBase
    {
        private const DeviceCategory Category = DeviceCategory.Pump;
        /// <summary>
        /// Solvent settings may be null: PumpFlowDeviceComponent passes null for isocratic pumps,
        /// and this class does not check it.
        /// </summary>
        private readonly PurgeSolventSettings m_PurgeSolventSettings;
        private readonly PumpSolventState m_SolventState;
        private readonly ISymbol m_DeviceSymbol;
        private readonly ISmartXSettingsNode m_ParentNode;
        private readonly double m_PurgeFlow;
        private readonly double m_PurgeMinFlow;

        public PumpManualPurgeComponent(ISmartStartup startup, ISymbol deviceSymbol, PurgeSolventSettings solventSettings,
                                    PumpSolventState solventState, ISmartXSettingsNode parentNode, double purgeFlow, double purgeMinFlow)
            : base(startup)
        {
            if (deviceSymbol == null) throw new ArgumentNullException(nameof(deviceSymbol));
            if (parentNode == null) throw new ArgumentNullException(nameof(parentNode));

            m_DeviceSymbol = deviceSymbol;
            m_PurgeSolventSettings = solventSettings;
            m_SolventState = solventState;
            m_ParentNode = parentNode;
            m_PurgeMinFlow = purgeMinFlow;

            // The flow property's data type supplies the target unit for both conversions below.
            INumericProperty flow = DeviceHelper.GenericPump.GetFlowSymbol(m_DeviceSymbol);
            m_PurgeFlow = Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper.TypeHelper.ConvertUnitOfConstant(flow.DataType, "ml/min", purgeFlow, true);
            m_PurgeMinFlow = Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper.TypeHelper.ConvertUnitOfConstant(flow.DataType, "ml/min", purgeMinFlow, true);
            CreateComponents();
        }

        /// <summary>
        /// Creates the required <see cref="ISmartXSettingsNode"/>s and <see cref="ISmartXTask"/>s and adds
        /// them as children to the parent node.
        /// </summary>
        private void CreateComponents()
        {
            // A delegate, so the task reads the parent node's current enabled state whenever it
            // asks, not the state at construction.
            Func<bool> canCreateSteps = () => m_ParentNode.CanCreateSteps;
            PumpManualPurgeTask pumpManualPurgeTask
                    = new PumpManualPurgeTask(m_DeviceSymbol,
                                              m_PurgeSolventSettings,
                                              m_SolventState,
                                              canCreateSteps,
                                              m_PurgeFlow);
            pumpManualPurgeTask.MinFlow = m_PurgeMinFlow;
            // Scoped to SystemStart, unlike the StartupAlways flow and flush tasks in
            // PumpFlowDeviceComponent.
            Tasks.Add(pumpManualPurgeTask, DeviceCategory.Pump, StartupScope.SystemStart);
        }
    }
}
