/*
 * Builds the start-up settings and tasks for one pump device symbol. The constructor checks its
 * arguments, resolves the pump's flow property and wraps the solvent symbols in one
 * PumpSolventState that every later task shares. A pump counts as isocratic when no solvent has a
 * default-set property. CreateComponents then builds pressure, flow, purge and system-flush parts
 * in that order and attaches their nodes to the device node. The callbacks and default flows are
 * read inside CreateComponents, so callers must set them between construction and that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Helper component for generating the start-up components for a pump device.
    /// </summary>
    public class PumpFlowDeviceComponent : StartupDeviceBase
    {
        /// <summary>
        /// Minimum length, in minutes, of the flow ramp task built in CreateFlowComponents.
        /// </summary>
        private const double DefaultFlowRampMinDurationMinutes = 1.0;

        /// <summary>
        /// When true, no ApplicationSolventSettings is created. That also drops the flush category,
        /// the pre-purge composition task and the purge solvent settings.
        /// </summary>
        private readonly bool m_IsIsocratic;
        private readonly bool m_SetPurgeFlow;

        private const DeviceCategory Category = DeviceCategory.Pump;

        /// <summary>
        /// Null for isocratic pumps. Its nullness is the switch that CreatePurgeComponents and
        /// CreateSystemFlushComponents use for their solvent-related parts.
        /// </summary>
        private Components.ApplicationSolventSettings m_ApplicationSolventSettings;
        private PumpFlowSettings m_FlowSettings;
        private PumpPressureComponent m_PumpPressureComponent;

        /// <summary>
        /// The purge category is always created in CreatePurgeComponents. The flush category stays
        /// null for isocratic pumps.
        /// </summary>
        private ISmartXCategoryNode m_PumpPurgeCategory;
        private ISmartXCategoryNode m_FlushSystemCategory;

        /// <summary>
        /// Flow property resolved in the constructor, which throws if the device has none. It also
        /// supplies the unit that default flows are converted to.
        /// </summary>
        private INumericProperty Flow { get; set; }

        /// <summary>
        /// One solvent state handed to the init, flow ramp, flush and purge tasks and the purge
        /// callbacks, so they all work on the same solvent data.
        /// </summary>
        private readonly PumpSolventState m_SolventState;

        /// <summary>
        /// Initializes a new <see cref="PumpFlowDeviceComponent" />.
        /// </summary>
        /// <param name="startup">The startup.</param>
        /// <param name="deviceSymbol">The device symbol.</param>
        /// <param name="parentSettingsNode">The parent settings node for all startup settings.</param>
        /// <exception cref="ArgumentNullException"><paramref name="deviceSymbol" /> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="parentSettingsNode" /> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="deviceSymbol" /> doesn't offer a flow.</exception>
        public PumpFlowDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentSettingsNode)
            : this(startup, deviceSymbol, parentSettingsNode, false)
        {
        }

        /// <summary>
        /// Initializes a new <see cref="PumpFlowDeviceComponent" />.
        /// </summary>
        /// <param name="startup">The startup.</param>
        /// <param name="deviceSymbol">The device symbol.</param>
        /// <param name="parentSettingsNode">The parent settings node for all startup settings.</param>
        /// <param name="bSetPurgeFlow">bSetPurgeFlow</param>
        /// <exception cref="ArgumentNullException"><paramref name="deviceSymbol" /> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="parentSettingsNode" /> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="deviceSymbol" /> doesn't offer a flow.</exception>
        public PumpFlowDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentSettingsNode, bool bSetPurgeFlow)
            : base(startup)
        {
            // Both are dereferenced later without further checks, so they are rejected here.
            if (deviceSymbol == null) throw new ArgumentNullException(nameof(deviceSymbol));
            if (parentSettingsNode == null) throw new ArgumentNullException(nameof(parentSettingsNode));

            DeviceSymbol = deviceSymbol;
            DeviceNode = parentSettingsNode;

            // By default there is no sampler lookup, the predicate rejects every sampler and no
            // callbacks are set. With these defaults CreatePurgeComponents falls back to the
            // built-in manual purge component.
            GetAutoPurgeSamplers = null;
            IsAutoPurgeSamplerPredicate = DefaultNoAutoPurgeSamplerAvailable;
            AutoPurgeTasks = null;
            ManualPurgeTasks = null;

            Flow = DeviceHelper.GenericPump.GetFlowSymbol(DeviceSymbol);
            if (Flow == null) throw new ArgumentException(Resources.DeviceMustHaveAFlowProperty, nameof(deviceSymbol));

            // Defaults are in ml/min. The final flow is converted to the flow property's unit in
            // CreateFlowComponents, and PumpManualPurgeComponent converts the purge flows.
            // ManualPurgeTasks receives them unconverted.
            DefaultFinalFlow = 1.0;
            DefaultPurgeFlow = 5.0;
            DefaultZeroFlow = 0.0;

            // Materialised into a list because the same symbols feed both the solvent state and
            // the isocratic check below.
            var solvents = new List<IStruct>(DeviceHelper.GenericPump.GetSolventSymbols(DeviceSymbol, false));
            m_SolventState = new PumpSolventState(solvents);

            // The tasks get a delegate rather than a value, so the device node's CanCreateSteps is
            // read each time the task calls it.
            Tasks.Add(new InitSolventStateTask(m_SolventState, () => DeviceNode.CanCreateSteps),
                      DeviceCategory.Pump, StartupScope.StartupAlways);

            Tasks.Add(new SolventNamesTask(SmartX, DeviceSymbol, () => DeviceNode.CanCreateSteps),
                      DeviceCategory.Pump, StartupScope.StartupAlways);

            // All returns true on an empty list, so a pump with no solvent symbols is also treated
            // as isocratic.
            m_IsIsocratic = solvents.All(symbol => symbol.DefaultSetProperty == null);

            m_SetPurgeFlow = bSetPurgeFlow;
        }

        /// <summary>
        /// Gets and sets the selection function for available autoPurge samplers.
        /// By default, no selection function is set.
        /// </summary>
        public Func<ISmartXPlugIn, ISymbol, Func<IDevice, bool>, IList<IDevice>> GetAutoPurgeSamplers { get; set; }

        /// <summary>
        /// Gets and sets the predicate that decides whether a sampler can be used for an autoPurge.
        /// </summary>
        public Func<IDevice, bool> IsAutoPurgeSamplerPredicate { get; set; }

        /// <summary>
        /// Callback for generating the startup components for an autopurge, given a list of autoPurge samplers.
        /// Args:
        /// * 1) The auto-purge container category node.
        /// * 2) This startup.
        /// * 3) List of samplers.
        /// * 4) PrePurgeSolventCompositionTask (Only not null when the pump has the composition capability.)
        /// * 5) PurgeSolventSettings
        /// * 6) PumpSolventState
        ///
        /// </summary>
        public Func<ISmartXCategoryNode, ISmartStartup, IList<IDevice>, PrePurgeSolventCompositionTask, PurgeSolventSettings, PumpSolventState, List<ISmartStartupTask>> AutoPurgeTasks { get; set; }

        /// <summary>
        /// Set by CreatePressureComponents. It stays null until then, and also when the device has
        /// no channel at Monitoring audit level or above.
        /// </summary>
        public Mivotor.Chromeleon.DDK.V2.Symbols.Client.ISymbol PressureChannel { get; private set; }

        /// <summary>
        /// Callback for generating the startup components for a manual purge.
        /// Args:
        /// * 1) The manual purge container category node.
        /// * 2) This startup.
        /// * 3) The device symbol.
        /// * 4) PurgeSolventSettings.
        /// * 5) PumpSolventState.
        /// </summary>
        public Func<ISmartXCategoryNode, ISmartStartup, ISymbol, PurgeSolventSettings, PumpSolventState, ISmartXSettingsNode, double, double, List<ISmartStartupTask>> ManualPurgeTasks { get; set; }

        /// <summary>
        /// The component registers its task in its own constructor, so nothing is returned here and
        /// the instance is not kept.
        /// </summary>
        private void DefaultManualPurgeComponent(ISmartStartup startup, ISymbol deviceSymbol,
                                                  PurgeSolventSettings solventSettings, PumpSolventState solventState, ISmartXSettingsNode parentNode, double purgeFlow, double purgeMinFlow)
        {
            new PumpManualPurgeComponent(startup, deviceSymbol, solventSettings, solventState, parentNode, purgeFlow, purgeMinFlow);
        }

        /// <summary>
        /// Default for IsAutoPurgeSamplerPredicate: rejects every sampler.
        /// </summary>
        private bool DefaultNoAutoPurgeSamplerAvailable(IDevice samplerDevice)
        {
            return false;
        }

        private ISymbol DeviceSymbol { get; set; }

        private ISmartXSettingsNode DeviceNode { get; set; }

        /// <summary>
        /// The default flow after the operating flow ramp.
        /// </summary>
        public double DefaultFinalFlow { get; set; }

        /// <summary>
        /// The default purge flow.
        /// </summary>
        public double DefaultPurgeFlow { get; set; }

        /// <summary>
        /// The default zero flow.
        /// </summary>
        public double DefaultZeroFlow { get; set; }

        /// <summary>
        /// Creates the required <see cref="ISmartXSettingsNode" />s and <see cref="ISmartXTask" />s and adds
        /// them as children to the parent node.
        /// </summary>
        public override void CreateComponents()
        {
            // Pressure must come first because CreateFlowComponents passes the pressure limit
            // nodes to the flow ramp task. Flow must precede purge and flush because it creates
            // m_ApplicationSolventSettings, which both test.
            CreatePressureComponents();

            CreateFlowComponents();

            CreatePurgeComponents();

            CreateSystemFlushComponents();

            // Children end up in this order: application solvent nodes (added during
            // CreateFlowComponents), final flow, pressure category, purge, flush.
            DeviceNode.Children.Add(m_FlowSettings.FinalFlowNode);

            if (m_PumpPressureComponent != null)
            {
                m_PumpPressureComponent.AddSettingsNodesToParent(DeviceNode);
            }

            if (m_PumpPurgeCategory != null)
            {
                DeviceNode.Children.Add(m_PumpPurgeCategory);
            }

            if (m_FlushSystemCategory != null)
            {
                DeviceNode.Children.Add(m_FlushSystemCategory);
            }
        }

        private void CreateFlowComponents()
        {
            // Solvent application settings exist only for pumps with at least one solvent that has
            // a default-set property.
            if (!m_IsIsocratic)
            {
                m_ApplicationSolventSettings = new Components.ApplicationSolventSettings(SmartX, DeviceSymbol);
            }

            // Converts DefaultFinalFlow from ml/min into the unit of the flow property's data
            // type.
            double defaultFlow = Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper.TypeHelper.ConvertUnitOfConstant(Flow.DataType, "ml/min", DefaultFinalFlow, true);

            m_FlowSettings = new PumpFlowSettings(DeviceSymbol, Flow, SmartX, defaultFlow);
            // Shows the final flow among the non-advanced settings.
            m_FlowSettings.FinalFlowNode.IsAdvancedSetting = false;

            if (m_ApplicationSolventSettings != null)
            {
                m_ApplicationSolventSettings.AddSettingsNodesToParent(DeviceNode);
            }

            // The ramp task receives the pressure component's limit nodes, or null for each when
            // there is no pressure component.
            ISmartXPropertyNode lowerLimitSettings = m_PumpPressureComponent == null ? null : m_PumpPressureComponent.LowerLimitSettings;
            ISmartXPropertyNode upperLimitSettings = m_PumpPressureComponent == null ? null : m_PumpPressureComponent.UpperLimitSettings;

            // With the defaults the ramp starts at 0.0 and lasts at least 1 minute.
            FlowRampTask flowRampTask = new FlowRampTask(DeviceSymbol, Flow, m_FlowSettings, m_ApplicationSolventSettings, m_SolventState, lowerLimitSettings, upperLimitSettings)
            {
                StartFlow = DefaultZeroFlow,
                MinimumDuration = MethodTime.FromMinutes(DefaultFlowRampMinDurationMinutes)
            };

            Tasks.Add(flowRampTask, DeviceCategory.Pump, StartupScope.StartupAlways);
        }

        private void CreatePressureComponents()
        {
            // True only when DefaultZeroFlow is exactly 0. The default 0.0 gives true; a caller
            // setting it to 0.1 gives false.
            bool pressureCanBeZero = DefaultZeroFlow == 0;
            // Takes the first channel at Monitoring audit level or higher. If none exists, null is
            // passed and the pressure component skips ripple, acquisition and equilibration.
            PressureChannel = GetChannels().FirstOrDefault();
            m_PumpPressureComponent = new PumpPressureComponent(SmartX, DeviceSymbol, DeviceNode, PressureChannel, pressureCanBeZero);
        }

        private void CreateSystemFlushComponents()
        {
            // Flushing is offered only for non-isocratic pumps. The category is left null
            // otherwise, so CreateComponents does not attach it.
            if (m_ApplicationSolventSettings != null)
            {
                m_FlushSystemCategory = Settings.CreateCategoryNode(DeviceSymbol, "FlushSystem", Resources.StartupSettingsFlushSystem, Resources.StartupSettingsFlushSystemHelpText);
                // Selectable, so the user can switch the flush on or off in the settings tree.
                m_FlushSystemCategory.SetSelectable(true);
                m_FlushSystemCategory.IsAdvancedSetting = false;
                FlushSystemSettings flushSystemSettings = new FlushSystemSettings(SmartX, DeviceSymbol);
                flushSystemSettings.AddSettingsNodesToParent(m_FlushSystemCategory);

                Tasks.Add(new FlushSystemTask(m_ApplicationSolventSettings, flushSystemSettings, m_SolventState),
                              DeviceCategory.Pump, StartupScope.StartupAlways);
            }
        }

        private void CreatePurgeComponents()
        {
            // The purge category is created for every pump, isocratic or not.
            m_PumpPurgeCategory = Settings.CreateCategoryNode(new SettingsID(DeviceSymbol, "PurgePump"), Resources.StartupSettingsPurgePump);
            m_PumpPurgeCategory.HelpText = Resources.StartupSettingsPurgePumpHelpText;
            m_PumpPurgeCategory.SetSelectable(true);
            m_PumpPurgeCategory.IsAdvancedSetting = false;

            PurgeSolventSettings prPurgeSolventSettings = null;
            PrePurgeSolventCompositionTask prePurgeSolventCompCom = null;
            // For isocratic pumps both objects stay null and are passed to the purge callbacks as
            // null. The pre-purge task is registered without a start-up scope via the interface's
            // two-argument Add.
            if (m_ApplicationSolventSettings != null)
            {
                prePurgeSolventCompCom = new PrePurgeSolventCompositionTask(m_ApplicationSolventSettings, m_SolventState);
                ((ISmartXTaskCollection)Tasks).Add(prePurgeSolventCompCom, DeviceCategory.Pump);

                ISmartXCategoryNode purgeSolventCategory = Settings.CreateCategoryNode(DeviceSymbol, "PurgeSolvents", Resources.StartupSettingsPurgeChannelsCategory, Resources.StartupSettingsPurgeChannelsCategoryHelpText);
                m_PumpPurgeCategory.Children.Add(purgeSolventCategory);

                prPurgeSolventSettings = new PurgeSolventSettings(SmartX, DeviceSymbol);
                prPurgeSolventSettings.AddSettingsNodesToParent(purgeSolventCategory);
            }

            // Auto purge is chosen only when the lookup is set, it returns at least one sampler,
            // and AutoPurgeTasks is set. Otherwise ManualPurgeTasks is used if set, and failing
            // that the default manual purge component.
            IList<IDevice> samplers = null;
            if (GetAutoPurgeSamplers != null)
            {
                samplers = GetAutoPurgeSamplers(SmartX.PlugIn, DeviceSymbol, IsAutoPurgeSamplerPredicate);
            }

            if (samplers != null && samplers.Count > 0
                && AutoPurgeTasks != null)
            {
                List<ISmartStartupTask> tasksRet = AutoPurgeTasks(m_PumpPurgeCategory, SmartX, samplers, prePurgeSolventCompCom, prPurgeSolventSettings, m_SolventState);
                foreach (ISmartStartupTask task in tasksRet)
                {
                    // Tasks that carry a scope are added with it. The rest go through the
                    // collection interface's scope-less Add.
                    if (task.StartupScope.HasValue)
                    {
                        this.Tasks.Add(task.SmartXTask, DeviceCategory.Pump, task.StartupScope.Value);
                    }
                    else
                    {
                        ((ISmartXTaskCollection)Tasks).Add(task.SmartXTask, DeviceCategory.Pump);
                    }
                }
            }
            else if (ManualPurgeTasks != null)
            {
                // The purge category is passed both as container and as parent settings node.
                // DefaultZeroFlow serves as the minimum purge flow.
                List<ISmartStartupTask> tasksRet = ManualPurgeTasks(m_PumpPurgeCategory, SmartX, DeviceSymbol, prPurgeSolventSettings, m_SolventState, m_PumpPurgeCategory, DefaultPurgeFlow, DefaultZeroFlow);
                foreach (ISmartStartupTask task in tasksRet)
                {
                    if (task.StartupScope.HasValue)
                    {
                        this.Tasks.Add(task.SmartXTask, DeviceCategory.Pump, task.StartupScope.Value);
                    }
                    else
                    {
                        ((ISmartXTaskCollection)Tasks).Add(task.SmartXTask, DeviceCategory.Pump);
                    }
                }

                // On both manual paths the pre-purge composition task runs only while the purge
                // category can create steps. The auto path leaves this to the callback.
                if (prePurgeSolventCompCom != null)
                {
                    prePurgeSolventCompCom.IsPurgeEnabledFunc = () => m_PumpPurgeCategory.CanCreateSteps;
                }
            }
            else
            {
                DefaultManualPurgeComponent(SmartX, DeviceSymbol, prPurgeSolventSettings, m_SolventState, m_PumpPurgeCategory, DefaultPurgeFlow, DefaultZeroFlow);
                if (prePurgeSolventCompCom != null)
                {
                    prePurgeSolventCompCom.IsPurgeEnabledFunc = () => m_PumpPurgeCategory.CanCreateSteps;
                }
            }
        }

        /// <summary>
        /// Gets the channel symbols of this device.
        /// </summary>
        /// <returns>An enumeration of channel symbols.</returns>
        private IEnumerable<ISymbol> GetChannels()
        {
            // Only channels with AuditLevel at Monitoring or higher. The result is lazy and is
            // re-filtered on each enumeration.
            return DeviceSymbol.ChildrenOfType(SymbolType.Channel).Where(channel => channel.AuditLevel >= SymbolUsageLevel.Monitoring);
        }
    }
}
