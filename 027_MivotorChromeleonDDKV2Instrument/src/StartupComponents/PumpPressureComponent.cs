/*
 * Builds the pressure category of a pump's start-up settings and the tasks that write its values.
 * The constructor resolves the device's lower and upper pressure limit properties and, if a
 * channel is given, that channel's ripple upper limit, then builds everything at once. Callers
 * attach the category through AddSettingsNodesToParent and read LowerLimitSettings and
 * UpperLimitSettings, which PumpFlowDeviceComponent hands to its flow ramp task. During pre-purge
 * and at wake-up the lower limit is written as 0, clipped to its range, while the upper limit
 * takes the user's setting.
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
    /// Class Pressure Component
    /// </summary>
    internal class PumpPressureComponent : StartupComponentBase
    {
        #region Constants

        /// <summary>
        /// Shared by all instances. It is configured once in the static constructor to print units,
        /// and is used for the limit-gap text in the error message.
        /// </summary>
        private static readonly NumericFormatInfo PressureValueFormat;

        private const DeviceCategory Category = DeviceCategory.Pump;
        /// <summary>
        /// Default value given to the ripple upper limit node.
        /// </summary>
        private const double DefaultRippleUpperLimit = 3.0;
        /// <summary>
        /// Child symbol names looked up under the device (pressure limits) and under the channel
        /// (ripple).
        /// </summary>
        private const string SymbolNamePressureUpperLimit = "Pressure.UpperLimit";
        private const string SymbolNamePressureLowerLimit = "Pressure.LowerLimit";
        private const string SymbolNamePressureRippleUpperLimit = "Ripple.UpperLimit";
        private const string SymbolNameEquilibrate = "Equilibrate";
        #endregion
        #region Fields
        private INumericProperty m_PressureUpperLimit;
        private INumericProperty m_PressureLowerLimit;
        private ISmartXCategoryNode m_PressureCategorySetting;
        private ISmartXPropertyNode m_RippleUpperLimitSettings;
        private ISymbol m_Channel;
        private ISymbol m_DeviceSymbol;
        private ISmartXSettingsNode m_DeviceNode;
        private IProperty m_RippleUpperLimit;
        /// <summary>
        /// Required gap between the pressure limits, in bar. It is converted to the lower limit's
        /// unit in CreateComponents.
        /// </summary>
        private double m_PressureMinDiff;
        private bool m_PressureCanBeZero;

        #endregion

        static PumpPressureComponent()
        {
            PressureValueFormat = new NumericFormatInfo();
            PressureValueFormat.UseUnits = true;
        }
        #region Constructors

        /// <summary>
        /// Initialize a new Pressure Component
        /// </summary>
        public PumpPressureComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentNode, ISymbol channelSymbol, bool pressureCanBeZero)
            : base(startup)
        {
            if (deviceSymbol == null) throw new ArgumentNullException(nameof(deviceSymbol));
            if (parentNode == null) throw new ArgumentNullException(nameof(parentNode));

            m_DeviceSymbol = deviceSymbol;
            m_Channel = channelSymbol;
            m_DeviceNode = parentNode;
            m_PressureCanBeZero = pressureCanBeZero;

            m_PressureMinDiff = 5.0;

            // The as casts give null when the child is missing or of another type.
            // CreateComponents reads m_PressureLowerLimit.ValueType directly, so the device must
            // expose a numeric lower limit.
            m_PressureLowerLimit = m_DeviceSymbol.Child(SymbolNamePressureLowerLimit) as INumericProperty;
            m_PressureUpperLimit = m_DeviceSymbol.Child(SymbolNamePressureUpperLimit) as INumericProperty;
            // Without a channel the ripple property stays null, and CreateComponents skips ripple,
            // acquisition and equilibration.
            if (m_Channel != null)
            {
                // ripple limit is no more related to the device.
                m_RippleUpperLimit = m_Channel.Child(SymbolNamePressureRippleUpperLimit) as IProperty;
            }

            CreateComponents();
        }
        #endregion
        #region ISmartXSettingComponent implementation

        /// <summary>
        /// Adds the settings node(s) to the parent.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <exception cref="System.ArgumentNullException">parentNode</exception>
        public void AddSettingsNodesToParent(ISmartXSettingsNode parentNode)
        {
            // Only the category node is added; the limit and ripple nodes hang beneath it.
            if (parentNode == null) throw new ArgumentNullException(nameof(parentNode));
            parentNode.Children.Add(m_PressureCategorySetting);
        }

        #endregion
        #region Private Helper Methods
        /// <summary>
        /// Creates the components.
        /// </summary>
        private void CreateComponents()
        {
            m_PressureCategorySetting = Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, "PressureCategory"), Resources.StartupSettingsPressure);

            // Ripple, acquisition and equilibration tasks need both a channel and its ripple
            // property.
            if (m_RippleUpperLimit != null && m_Channel != null)
            {
                m_RippleUpperLimitSettings = Settings.CreatePropertyNode(m_RippleUpperLimit, Resources.StartupSettingsRippleUpperLimit, DefaultRippleUpperLimit);
                m_PressureCategorySetting.Children.Add(m_RippleUpperLimitSettings);

                ((ISmartXTaskCollection)Tasks).Add(new SimplePropertyTask(m_RippleUpperLimitSettings, SmartStartupStage.PrePurge.ToString()),
                          DeviceCategory.Pump);

                ((ISmartXTaskCollection)Tasks).Add(new AcquisitionTask(m_DeviceNode, m_Channel), DeviceCategory.Pump);

                // Equilibration is added only if the task accepts this channel.
                if (EquilibrationTask.CanUseTask(m_Channel))
                {
                    ((ISmartXTaskCollection)Tasks).Add(new EquilibrationTask(SmartX, m_PressureCategorySetting, m_Channel), DeviceCategory.Pump);
                }
            }

            // No default value is passed for either limit node.
            LowerLimitSettings = SmartX.Settings.CreatePropertyNode(m_PressureLowerLimit, Resources.StartupSettingsPressureLowerLimit, null);
            LowerLimitSettings.HelpText = Resources.StartupPressureLowerLimitHelpText;
            UpperLimitSettings = SmartX.Settings.CreatePropertyNode(m_PressureUpperLimit, Resources.StartupSettingsPressureUpperLimit, null);
            UpperLimitSettings.HelpText = Resources.StartupPressureUpperLimitHelpText;

            m_PressureCategorySetting.Children.Add(LowerLimitSettings);
            m_PressureCategorySetting.Children.Add(UpperLimitSettings);

            // Pairs the upper node (first) with the lower node (second) for the constraint set
            // below.
            ValueConstraintChecker valueChecker = new ValueConstraintChecker(UpperLimitSettings, LowerLimitSettings);

            ITypeNumeric lowerLimitType = m_PressureLowerLimit.ValueType as ITypeNumeric;
            // Expresses the 5 bar gap in the lower limit's unit. The error message shows that
            // value formatted with units.
            double limitDiff = Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper.TypeHelper.ConvertUnitOfConstant(lowerLimitType, "bar", m_PressureMinDiff, false);
            string diffStr = lowerLimitType.ToString(limitDiff, PressureValueFormat);
            string errorMsg = string.Format(Resources.PressureLimitError, diffStr);
            valueChecker.SetConstraint(ValueConstraintChecker.Val1GreaterEqualVal2(limitDiff),
                                       errorMsg);
            // 0 clipped into the lower limit type's allowed range. The same value is written by
            // the no-scope PrePurge task below and by the WakeUp Begin task.
            double lowerLimit = Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper.TypeHelper.ClipValueToRange(m_PressureLowerLimit.ValueType, 0d);
            // Lower Limit ValueTask, PrePurge, Begin
            ((ISmartXTaskCollection)Tasks).Add(new ConstantValueTask(() => LowerLimitSettings.CanCreateSteps,
                              m_PressureLowerLimit, lowerLimit, SmartStartupStage.PrePurge.ToString()), DeviceCategory.Pump);

            ((ISmartXTaskCollection)Tasks).Add(new SimplePropertyTask(UpperLimitSettings, SmartStartupStage.PrePurge.ToString()), DeviceCategory.Pump);

            // Repeats the PrePurge pair at the Begin stage, scoped to WakeUp, again gated by the
            // lower limit node's CanCreateSteps.
            Tasks.Add(new ConstantValueTask(() => LowerLimitSettings.CanCreateSteps,
                              m_PressureLowerLimit, lowerLimit, SmartStartupStage.Begin.ToString()), DeviceCategory.Pump, StartupScope.WakeUp);

            Tasks.Add(new SimplePropertyTask(UpperLimitSettings, SmartStartupStage.Begin.ToString()), DeviceCategory.Pump, StartupScope.WakeUp);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Created in CreateComponents, so they are set once the constructor returns.
        /// </summary>
        public ISmartXPropertyNode LowerLimitSettings
        {
            get;
            private set;
        }

        public ISmartXPropertyNode UpperLimitSettings
        {
            get;
            private set;
        }
        #endregion
    }
}
