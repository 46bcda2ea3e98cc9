/*
 * Reads eluent compositions for solvent settings out of a base method. FlushSystemSettings adds a
 * flush-duration parameter node. When it reads a method, it takes the composition of the step with
 * the lowest %A as the flush composition and measures how long the method stays there. That
 * measured duration is kept in m_FlushDuration and is written into the node whenever the node asks
 * for its value. ApplicationSolventSettings takes the composition that the method's steps agree on
 * and stops at the first step that changes a value already read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    public class FlushSystemSettings : SolventSettings
    {
        /// <summary>
        /// Time of the step with the lowest %A found by ReadValuesFromBaseMethod; the flush
        /// duration is measured from this time.
        /// </summary>
        private MethodTime m_MinATime;
        private ISmartXParameterNode m_FlushDurationSettings;
        private const double m_RampUpDownTimeMinutes = 0.5;
        private const double m_FlushDurationDefaultMinutes = 5;
        private const double m_FlushPercentBDefaultValue = 80.0;
        /// <summary>
        /// Flush duration measured by ReadValuesFromBaseMethod; FlushDurationSettings_OnUpdateValue
        /// passes it to the duration node.
        /// </summary>
        private MethodTime m_FlushDuration;
        private ITypeNumeric m_FlushDurationType;

        /// <summary>
        /// Creates a new instance of FlushSystemSettings and initializes settings for each solvent
        /// </summary>
        /// <param name="smartX">Reference to the SmartX interface</param>
        /// <param name="deviceSymbol">ISymbol of the target device</param>
        /// <exception cref="ArgumentNullException">If smartX or deviceSymbol is null.</exception>
        public FlushSystemSettings(ISmartX smartX, ISymbol deviceSymbol)
            : base(smartX, deviceSymbol, "Flush.")
        {
            if (smartX == null)
            {
                throw new ArgumentNullException("smartX");
            }

            if (deviceSymbol == null)
            {
                throw new ArgumentNullException("deviceSymbol");
            }

            CreateSettings(smartX, deviceSymbol);

            // Set help text for the %B/%D settings
            foreach (SolventDescription description in SolventDescriptions)
            {
                String helpText = String.Format(Properties.Resources.FlushEluentCompositionHelpText,
                                                description.Symbol.Name);
                description.SettingsNode.HelpText = helpText;
            }
        }

        public ISmartXValueNode FlushDurationSettings
        {
            get { return m_FlushDurationSettings; }
        }

        public MethodTime RampUpDownTime
        {
            get { return MethodTime.FromMinutes(0.5); }
        }

        public MethodTime GetTotalRequiredTime()
        {
            // Every solvent node and the duration node must be able to create steps, so the
            // duration read below is expected to have a value.
            if (!AreAllValuesValid)
            {
                throw new InvalidOperationException("Not all values are valid");
            }

            // Half a minute of ramp on each side of the flush; a 5 minute flush gives 0.5 + 0.5 +
            // 5 = 6 minutes.
            double timeMinutes = 0.5 + 0.5 + m_FlushDurationSettings.ValueAsDouble.Value;
            return MethodTime.FromMinutes(timeMinutes);
        }

        private bool AreAllValuesValid
        {
            get { return GetAllSettingsNodes().All(setting => setting.CanCreateSteps); }
        }

        private IEnumerable<ISmartXSettingsNode> GetAllSettingsNodes()
        {
            foreach (SolventDescription solvent in SolventDescriptions)
            {
                yield return solvent.SettingsNode;
            }

            yield return m_FlushDurationSettings;
        }

        /// <summary>
        /// Creates all smartX settings
        /// </summary>
        /// <param name="smartX">Reference to the SmartX interface</param>
        /// <param name="deviceSymbol">ISymbol of the target device</param>
        private void CreateSettings(ISmartX smartX, ISymbol deviceSymbol)
        {
            // Durations from 0 to 1000 minutes, written with 3 decimals in "min".
            IRange<double> durationRange = smartX.Settings.CreateRange(0, 1000.0);
            m_FlushDurationType = smartX.Settings.CreateNumericType(durationRange, 3, "min", null);
            m_FlushDurationSettings = smartX.Settings.CreateParameterNode(
                new SettingsID(deviceSymbol, "FlushSystemDuration"),
                Properties.Resources.FlushSystemDurationDisplayName,
                m_FlushDurationType,
                FlushSystemSettings.m_FlushDurationDefaultMinutes);

            m_FlushDurationSettings.IsAdvancedSetting = false;
            m_FlushDurationSettings.OnUpdateValue += FlushDurationSettings_OnUpdateValue;
            m_FlushDurationSettings.HelpText = Properties.Resources.FlushSystemDurationHelpText;
        }

        public override void AddSettingsNodesToParent(ISmartXSettingsNode parentNode)
        {
            base.AddSettingsNodesToParent(parentNode);
            parentNode.Children.Add(m_FlushDurationSettings);
        }

        private void FlushDurationSettings_OnUpdateValue(object sender, SmartXUpdateValueArgs e)
        {
            // A measured, non-zero duration is shown as coming from the base method. Otherwise the
            // node falls back to the 5 minute default with the Default state.
            if (m_FlushDuration.Valid &&
                m_FlushDuration != MethodTime.Zero)
            {
                UpdateFlushDurationValue(m_FlushDuration.Minutes, ValueState.BaseMethod);
            }
            else
            {
                UpdateFlushDurationValue(FlushSystemSettings.m_FlushDurationDefaultMinutes, ValueState.Default);
            }

            e.Handled = true;
        }

        private void UpdateFlushDurationValue(double durationMinutes, ValueState newState)
        {
            // Rounds to the type's 3 decimals and then clips into the 0 to 1000 range; for
            // example, 1234.56789 becomes 1234.568 and then 1000.
            double valueRounded = Math.Round(durationMinutes,
                                             3,
                                             MidpointRounding.AwayFromZero);

            m_FlushDurationSettings.UpdateValue(Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper.TypeHelper.ClipValueToRange(m_FlushDurationType, valueRounded),
                                                newState);
        }

        private static bool AreSolventsEqual(double?[] a, double?[] b)
        {
            // Compares only as many entries as a has, so extra entries in b are ignored. A shorter
            // b gives false. With lifted !=, two nulls count as equal, but a null and a number do
            // not.
            for (int i = 0; i < a.Length; i++)
            {
                if (i >= b.Length)
                {
                    return false;
                }

                if (a[i] != b[i])
                {
                    return false;
                }
            }

            return true;
        }

        private static double? GetLastPropertyValue(ITimeStep timeStep, INumericProperty property)
        {
            // Takes the last step in this time step that sets the property, and returns its value
            // if that value is a constant.
            ISymbolStep lastStep = timeStep.SymbolSteps.LastOrDefault(step => step.Symbol == property);
            if (lastStep == null)
            {
                return null;
            }

            return (lastStep as IPropertyStep).ValueExpression.ValueAsConstantDouble;
        }

        protected override void ReadValuesFromBaseMethod(double?[] readValues, IBaseMethod method)
        {
            // Traverse the full method to find the time and the solvent values
            // of the step with the lowest %A, i.e. the used composition before
            // ramping down the system.
            double minAPercent = 100.0;
            // Resets the state from any earlier read, because this method can run again for
            // another base method.
            m_MinATime = new MethodTime();
            bool hadRampdown = false;
            m_FlushDuration = new MethodTime();

            // Get % B/D values
            foreach (TimestepSolventValues timestepValues in MethodSolventValueHelper.GetIncrementalSolventValues(method, SolventDescriptions))
            {
                // The initial step is skipped, so the starting composition can never be taken as
                // the flush composition.
                if (timestepValues.TimeStep.Time.IsInitial)
                {
                    continue;
                }

                // Each following step with the same composition as the current minimum extends the
                // flush up to that step's time.
                if (hadRampdown && AreSolventsEqual(timestepValues.Values, readValues))
                {
                    m_FlushDuration = timestepValues.TimeStep.Time - m_MinATime;
                    continue;
                }

                double? percentA = GetPercentA(timestepValues.Values);
                
                // A strictly lower %A starts a new candidate: its values become the read
                // composition and the duration starts again from zero. For example, steps at 2 min
                // (B 80), 7 min (B 80) and 7.5 min (B 0) give a minimum at 2 min and a duration of
                // 7 - 2 = 5 minutes.
                if (percentA.HasValue && percentA.Value < minAPercent)
                {
                    minAPercent = percentA.Value;
                    m_MinATime = timestepValues.TimeStep.Time;
                    timestepValues.Values.CopyTo(readValues, 0);
                    m_FlushDuration = MethodTime.Zero;
                    hadRampdown = true;
                    continue;
                }

                // Any other step ends the run of equal compositions, so a later return to the same
                // composition does not extend the flush.
                hadRampdown = false;
            }

            // If the run of equal compositions reaches the end of the method, the duration is
            // measured to the last time step of the method.
            if (hadRampdown)
            {
                // The flush got the last step
                ITimeStep lastTimeStep = method.GetAllTimeSteps().LastOrDefault();
                m_FlushDuration = lastTimeStep.Time - m_MinATime;
            }

            // A missing or zero duration falls back to the 5 minute default.
            if (!m_FlushDuration.Valid ||
                m_FlushDuration.Minutes == 0.0)
            {
                m_FlushDuration = MethodTime.FromMinutes(FlushSystemSettings.m_FlushDurationDefaultMinutes);
            }
        }

        private double? GetPercentA(double?[] values)
        {
            // %A is 100 minus the other solvents' percentages, and Sum skips null entries; for
            // example, B 30 and D 10 give A 60.
            double? sum = values.Sum();
            if (!sum.HasValue)
            {
                return null;
            }

            return 100.0 - sum.Value;
        }
    }

    public class ApplicationSolventSettings : SolventSettings
    {
        public ApplicationSolventSettings(ISmartX smartX, ISymbol deviceSymbol)
            : base(smartX, deviceSymbol, null)
        {
            // Set help text for the %A/%B/%C/%D settings
            foreach (SolventDescription description in SolventDescriptions)
            {
                String helpText = String.Format(Properties.Resources.EluentCompositionHelpText,
                                                description.Symbol.Name);
                description.SettingsNode.HelpText = helpText;
            }
        }

        /// <summary>
        /// Walks all time steps and builds up the composition step by step. Each step for which the
        /// helper returns true is taken over, unless it changes a value that was already read. In
        /// that case reading stops and the earlier composition is kept; for example, B 20 at the
        /// start followed by B 50 at 5 min keeps B 20.
        /// </summary>
        protected override void ReadValuesFromBaseMethod(double?[] readValues, IBaseMethod method)
        {
            double?[] values = new double?[SolventDescriptions.Count];
            foreach (ITimeStep timeStep in method.GetAllTimeSteps())
            {
                if (MethodSolventValueHelper.GetIncrementalSolventValues(timeStep, values, SolventDescriptions))
                {
                    for (int i = 0; i < SolventDescriptions.Count; i++)
                    {
                        // Do not overwrite values that are set already
                        if (readValues[i].HasValue &&
                            values[i].HasValue &&
                            readValues[i].Value != values[i].Value)
                        {
                            return;
                        }
                    }

                    values.CopyTo(readValues, 0);
                }
            }
        }
    }
}
