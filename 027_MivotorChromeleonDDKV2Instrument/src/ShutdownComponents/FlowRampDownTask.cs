/*
 * Builds the final-flow shutdown stage for a pump, and the constructor used decides which of two
 * paths it takes. With a usable custom gradient, the task repeats the gradient's final conditions
 * at the stage start. It then sets flow to its range minimum after the time the device's ramp-down
 * limit needs to take the gradient's final flow to zero. Otherwise it sets flow once at the stage
 * start, to a configured constant or the range minimum, inside an if block with condition "1". On
 * both paths the device's pressure lower limit, if present, is set to its range minimum at the
 * stage start.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
    public class FlowRampDownTask : ISmartXTask {
        // symbol names
        private const string SymbolNameMaximumFlowRampUp = "MaximumFlowRampUp";
        private const string SymbolNameMaximumFlowRampDown = "MaximumFlowRampDown";
        private const string SymbolNameMaximumFlowRamp = "MaximumFlowRamp";
        /// <summary>
        /// Looked up with this dotted name as written; a null result means no pressure step is
        /// added on either path.
        /// </summary>
        private const string SymbolPressureLowerLimit = "Pressure.LowerLimit";
        /// <summary>
        /// Compared case-insensitively with the formatted online value of a ramp property; a match
        /// counts as no ramp limit.
        /// </summary>
        private const string RampEnumInfinite = "Infinite";
        /// <summary>
        /// Set only by the first constructor, while m_FinalFlowSettings is set only by the second,
        /// so at most one of the two is non-null.
        /// </summary>
        private ISmartXCustomGradientNode m_CustomGradientNode;
        private ISmartXValueNode m_FinalFlowSettings;
        private INumericProperty m_Flow;
        private ISymbol m_DeviceSymbol;
        private INumericProperty m_MaximumFlowRampUp;
        /// <summary>
        /// GetMaxFlowRampDown prefers this property over m_MaximumFlowRamp when both exist.
        /// </summary>
        private INumericProperty m_MaximumFlowRampDown;
        private INumericProperty m_MaximumFlowRamp;
        private INumericProperty m_PressureLowerLimit;
        /// <summary>
        /// Evaluated on each CanCreateSteps read, so enabling follows the caller's current state.
        /// </summary>
        private Func<bool> m_IsEnabledFunc;

        /// <summary>
        /// Creates a new instance of <see cref="FlowRampDownTask"/>
        /// </summary>
        /// <param name="deviceSymbol">the plumbing device containing the flow limits</param>
        /// <param name="flow">the flow property</param>
        /// <param name="isEnabledFunc">the function that determines if this task should be done</param>
        /// <param name="customGradientNode">the node containing the gradient data, can be null</param>
        public FlowRampDownTask(ISymbol deviceSymbol, INumericProperty flow, Func<bool> isEnabledFunc, ISmartXCustomGradientNode customGradientNode) {
            if (deviceSymbol == null) throw new ArgumentNullException(nameof(deviceSymbol));
            if (flow == null) throw new ArgumentNullException(nameof(flow));
            if (isEnabledFunc == null) throw new ArgumentNullException(nameof(isEnabledFunc));

            m_DeviceSymbol = deviceSymbol;
            m_Flow = flow;
            m_IsEnabledFunc = isEnabledFunc;
            m_CustomGradientNode = customGradientNode;

            // The 'as' casts leave a field null when the child is missing or not numeric, and the
            // code that reads these fields checks for null.
            m_MaximumFlowRamp = m_DeviceSymbol.Child(SymbolNameMaximumFlowRamp) as INumericProperty;
            m_MaximumFlowRampUp = m_DeviceSymbol.Child(SymbolNameMaximumFlowRampUp) as INumericProperty;
            m_MaximumFlowRampDown = m_DeviceSymbol.Child(SymbolNameMaximumFlowRampDown) as INumericProperty;
            m_PressureLowerLimit = m_DeviceSymbol.Child(SymbolPressureLowerLimit) as INumericProperty;
        }

        /// <summary>
        /// Creates a new instance of <see cref="FlowRampDownTask"/>
        /// </summary>
        /// <param name="deviceSymbol">the plumbing device containing the flow limits</param>
        /// <param name="flow">the flow property</param>
        /// <param name="isEnabledFunc">the function that determines if this task should be done</param>
        /// <param name="finalFlowSettings">the node containing the constant flow value, can be null</param>
        public FlowRampDownTask(ISymbol deviceSymbol, INumericProperty flow, Func<bool> isEnabledFunc, ISmartXValueNode finalFlowSettings) {
            if (deviceSymbol == null) throw new ArgumentNullException(nameof(deviceSymbol));
            if (flow == null) throw new ArgumentNullException(nameof(flow));
            if (isEnabledFunc == null) throw new ArgumentNullException(nameof(isEnabledFunc));

            m_DeviceSymbol = deviceSymbol;
            m_Flow = flow;
            m_IsEnabledFunc = isEnabledFunc;
            // May be null; OnCreateSteps then falls back to the flow range minimum.
            m_FinalFlowSettings = finalFlowSettings;

            m_MaximumFlowRamp = m_DeviceSymbol.Child(SymbolNameMaximumFlowRamp) as INumericProperty;
            m_MaximumFlowRampUp = m_DeviceSymbol.Child(SymbolNameMaximumFlowRampUp) as INumericProperty;
            m_MaximumFlowRampDown = m_DeviceSymbol.Child(SymbolNameMaximumFlowRampDown) as INumericProperty;
            m_PressureLowerLimit = m_DeviceSymbol.Child(SymbolPressureLowerLimit) as INumericProperty;
        }

        private ICustomGradientData CustomGradientData {
            get {
                if (m_CustomGradientNode == null) {
                    return null;
                }
                return m_CustomGradientNode.GetGradientData();
            }
        }

        /// <summary>
        /// Needs all three: a gradient node, a node able to create steps, and valid gradient steps.
        /// With the value-node constructor this is always false.
        /// </summary>
        private bool HasValidCustomGradientData {
            get {
                if (CustomGradientData == null) {
                    return false;
                }
                if (!m_CustomGradientNode.CanCreateSteps) {
                    return false;
                }
                return CustomGradientData.HasValidGradientSteps();
            }
        }

        /// <summary>
        /// Called by the shutdown task to register the stage durations
        /// </summary>
        /// <param name="args">stuff</param>
        public void OnDefineStages(SmartXDefineStageArgs args) {
            // Zero unless valid gradient data exists, so the constant-flow path registers a
            // zero-length stage.
            var duration = GetRampDuration();
            args.RegisterStage(SmartShutdownStage.FinalFlow, duration);
        }

        /// <summary>
        /// Called by the shutdown task to create its steps
        /// </summary>
        /// <param name="args">stuff</param>
        public void OnCreateSteps(SmartXCreateStepsArgs args) {
            var stage = args.Stage;
            var time = stage.Time;
            // The first steps go into the time step at the stage start, which is created if
            // absent.
            var timeStep = stage.TimeSteps.GetOrCreateTimeStep(time);

            if (HasValidCustomGradientData) {
                CustomGradientData.DuplicateGradientFinalCondition(args.Method, timeStep);

                if (m_PressureLowerLimit != null) {
                    args.Method.AddPropertyStep(timeStep, m_PressureLowerLimit, m_PressureLowerLimit.DataType.Range.Minimum);
                }

                // Recomputes the duration registered in OnDefineStages, so the drop to minimum
                // flow lands at the end of the stage. For example, a final flow of 1.0 at a limit
                // of 0.3 per minute puts it 3.334 minutes in.
                time += GetRampDuration();
                timeStep = stage.TimeSteps.GetOrCreateTimeStep(time);
                args.Method.AddPropertyStep(timeStep, m_Flow, m_Flow.DataType.Range.Minimum);
            } else {
                if (m_PressureLowerLimit != null) {
                    args.Method.AddPropertyStep(timeStep, m_PressureLowerLimit, m_PressureLowerLimit.DataType.Range.Minimum);
                }
                var flow = m_FinalFlowSettings == null ? m_Flow.DataType.Range.Minimum : m_FinalFlowSettings.ValueAsDouble.Value;

                // Built as a standalone step rather than added to a time step, so it can be placed
                // inside the if block.
                var flowStep = args.Method.CreateStep(m_Flow) as IPropertyStep;
                (flowStep.SymbolValue as INumericSymbolValue).Value = flow;

                List<ISymbolStep> symbolSteps = new List<ISymbolStep>();
                symbolSteps.Add(flowStep);
                // The null argument gives the block no else branch; the flow step is its only
                // content.
                args.Method.AddIfBlock(timeStep, "1", symbolSteps, null);
            }
        }
        /// <summary>
        /// Determines is this task can create any method steps
        /// </summary>
        public bool CanCreateSteps {
            get {
                return m_IsEnabledFunc();
            }
        }

        /// <summary>
        /// Calculates how much time a flow ramp down would need
        /// </summary>
        private MethodTime GetRampDuration() {
            // No valid gradient data, or a gradient that sets no final flow for this property,
            // gives zero duration.
            if (HasValidCustomGradientData) {
                var finalGradFlow = CustomGradientData.GetGradientFinalFlow(m_Flow);
                if (!finalGradFlow.HasValue) {
                    return MethodTime.Zero;
                }
                // The ramp target is zero flow, not the range minimum that OnCreateSteps later
                // writes.
                return GetRampDuration(finalGradFlow.Value, 0);
            }
            return MethodTime.Zero;
        }

        private MethodTime GetRampDuration(double startFlow, double finalFlow) {
            // Negative when flow goes down; an increase or no change leaves the duration at zero.
            var flowDiff = finalFlow - startFlow;
            double rampDuration = 0;

            if (flowDiff < 0) {
                // performing some ramp down.
                var maxRampDown = GetMaxFlowRampDown();
                // No known limit, an infinite limit, or a limit of zero or below all leave the
                // duration at zero.
                if (maxRampDown.HasValue) {
                    if (maxRampDown.Value == double.PositiveInfinity) {
                        rampDuration = 0;
                    } else if (maxRampDown.Value > 0) {
                        // Example: start 1.0, final 0, limit 0.3 gives 1.0 / 0.3 = 3.3333, which
                        // the rounding below turns into 3.334 minutes.
                        rampDuration = -flowDiff / maxRampDown.Value; // the '-' make it positive
                    }
                }
            }

            // Round the ramp duration up to whole thousandths of a minute; no ramp gives zero.
            return MethodTime.FromMinutes((rampDuration > 0) ? Math.Round(rampDuration + 0.0005, 3, MidpointRounding.AwayFromZero) : 0);
        }

        /// <summary>
        /// Returns null only when the device has neither ramp property.
        /// </summary>
        private double? GetMaxFlowRampDown() {
            if (m_MaximumFlowRampDown != null) {
                return GetFlowRampOnlineValue(m_MaximumFlowRampDown);
            }
            if (m_MaximumFlowRamp != null) {
                return GetFlowRampOnlineValue(m_MaximumFlowRamp);
            }
            return null;
        }

        private static double? GetFlowRampOnlineValue(INumericProperty property) {
            // An unset online value is treated as unlimited.
            double? maximumFlowRampDown = property.OnlineValue;
            if (!maximumFlowRampDown.HasValue) {
                return double.PositiveInfinity;
            }
            // Formatting through the property's data type lets an enum-mapped value be compared by
            // its displayed name rather than its number.
            var maximumFlowRampDownEnum = property.DataType.ToString(maximumFlowRampDown, new NumericFormatInfo(true));
            if (maximumFlowRampDownEnum.Equals(RampEnumInfinite, StringComparison.InvariantCultureIgnoreCase)) {
                return double.PositiveInfinity;
            }
            return maximumFlowRampDown;
        }
    }
}
