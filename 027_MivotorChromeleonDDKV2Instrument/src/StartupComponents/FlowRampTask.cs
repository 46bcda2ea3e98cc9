/*
 * Builds the pump flow ramp of a SmartX startup, raising the flow to the final flow from the pump
 * flow settings. When StartFlow is zero, a preparatory ramp from zero comes first. OnDefineStages
 * must run before OnCreateSteps because it sets m_EndPrepareFlow, the flow where InitFlowRamp ends
 * and FlowRamp begins. Stage durations and step times both come from GetRampUpDownTime, which
 * divides the flow change by the pump's maximum ramp rate. InitFlowRamp also writes the ramp-rate
 * properties, the lower pressure limit and an optional solvent composition. FlowRamp sets the
 * configured pressure limits once the final flow is reached.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	/// <summary>
	/// This class ramps the flow from 0 to the final flow value. 
	/// </summary>
	public class FlowRampTask : ISmartXTask
	{
		private const string SymbolNamePressureLowerLimit = "Pressure.LowerLimit";
		private ISmartXPropertyNode m_PressureLowerLimitSetting;
		private INumericProperty m_PressureLowerLimit;
		private ISmartXPropertyNode m_PressureUpperLimitSetting;
		/// <summary>
		/// Never assigned, so it stays 0 and the constructor starts with the prepare ramp from zero
		/// unless StartFlow is set.
		/// </summary>
		private double DefaultStartFlow;
		/// <summary>
		/// With a final flow of 1.0 the prepare ramp ends at 1.0 / 10 = 0.1.
		/// </summary>
		private double PrepareRampFlowDivisor = 10;
		private INumericProperty m_FlowProperty;
		private PumpFlowSettings m_PumpFlowSettings;
		private ApplicationSolventSettings m_ApplicationSolventSettings;
		private PumpSolventState m_SolventState;
		private double m_EndPrepareFlow;
		private double m_StartFlow;

		/// <summary>
		/// Initializes a new instance of the class <see cref="FlowRampTask"/>.
		/// </summary>
		public FlowRampTask(ISymbol deviceSymbol, INumericProperty flow, PumpFlowSettings pumpFlowSettings, ApplicationSolventSettings applicationSolventSettings, PumpSolventState solventState, ISmartXPropertyNode pressureLowerLimitSetting, ISmartXPropertyNode pressureUpperLimitSetting)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException(nameof(deviceSymbol));
			}
			if (flow == null)
			{
				throw new ArgumentNullException(nameof(flow));
			}
			if (pumpFlowSettings == null)
			{
				throw new ArgumentNullException(nameof(pumpFlowSettings));
			}
			
			m_FlowProperty = flow;
			m_StartFlow = TypeHelper.ConvertUnitOfConstant(m_FlowProperty.DataType, "ml/min", DefaultStartFlow, true);
			m_PumpFlowSettings = pumpFlowSettings;
			m_ApplicationSolventSettings = applicationSolventSettings;
			m_SolventState = solventState;
			m_PressureLowerLimitSetting = pressureLowerLimitSetting;
			m_PressureUpperLimitSetting = pressureUpperLimitSetting;

			// May be null when the device has no such numeric child. OnCreateSteps checks for this
			// before writing the lower limit.
			m_PressureLowerLimit = deviceSymbol.Child(SymbolNamePressureLowerLimit) as INumericProperty;
		}

		/// <summary>
		/// Gets or sets the minimum duration for the up and ramp down flow steps.
		/// </summary>
		public MethodTime MinimumDuration { get; set; }

		/// <summary>
		/// Gets or sets the flow the ramp starts with.
		/// </summary>
		public double StartFlow
		{
			get
			{
				return m_StartFlow;
			}
			set
			{
				// The setter applies the same conversion as the constructor, so the getter returns
				// the converted value rather than the raw one assigned.
				m_StartFlow = TypeHelper.ConvertUnitOfConstant(m_FlowProperty.DataType, "ml/min", value, true);
			}
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnDefineStages(SmartXDefineStageArgs args)
		{
			double finalFlow = m_PumpFlowSettings.FinalFlowNode.ValueAsDouble.Value;

			// Example: start flow 0 and final flow 1.0 give m_EndPrepareFlow 0.1. InitFlowRamp
			// then covers 0 to 0.1 with no minimum duration, and FlowRamp covers 0.1 to 1.0 with
			// MinimumDuration. A nonzero start flow skips InitFlowRamp, and FlowRamp begins at
			// that flow.
			if (StartFlow == 0)
			{
				m_EndPrepareFlow = finalFlow / this.PrepareRampFlowDivisor;
				args.RegisterStage(SmartStartupStage.InitFlowRamp, this.GetRampUpDownTime(0, m_EndPrepareFlow, MethodTime.Zero));
			}
			else
			{
				m_EndPrepareFlow = StartFlow;
			}
			args.RegisterStage(SmartStartupStage.FlowRamp, this.GetRampUpDownTime(m_EndPrepareFlow, finalFlow, MinimumDuration));

		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnCreateSteps(SmartXCreateStepsArgs args)
		{
			var stage = args.Stage;
			// Stages are matched by comparing their names with the enum's string form.
			if (stage.Name == SmartStartupStage.InitFlowRamp.ToString())
			{
				this.WriteFlowRampUpDownProperties(args);
				if (m_PressureLowerLimit != null)
				{
					double lowerLimit = TypeHelper.ClipValueToRange(m_PressureLowerLimit.ValueType, 0);
					args.Method.AddPropertyStep(stage, m_PressureLowerLimit, lowerLimit);
				}
				if (m_ApplicationSolventSettings != null)
				{
					m_SolventState.WriteApplicationSolventComposition(m_ApplicationSolventSettings, args.Method, stage.TimeSteps[0], PumpSolventState.StepType.OptionalStep);
				}
				// Writes flow 0 at the stage start, then m_EndPrepareFlow at the ramp duration
				// computed from the same inputs as the registered stage length.
				this.WriteRamp(args, 0, m_EndPrepareFlow, MethodTime.Zero);
			}
			else if (stage.Name == SmartStartupStage.FlowRamp.ToString())
			{
				if (m_ApplicationSolventSettings != null)
				{
					m_SolventState.WriteApplicationSolventComposition(m_ApplicationSolventSettings, args.Method, stage.TimeSteps[0], PumpSolventState.StepType.OptionalStep);
				}
				double endFlow = m_PumpFlowSettings.FinalFlowNode.ValueAsDouble.Value;
				// The end time of the ramp is kept so the pressure limits below take effect only
				// once the final flow is reached.
				MethodTime lastRampTime = this.WriteRamp(args, m_EndPrepareFlow, endFlow, this.MinimumDuration);

				if (m_PressureLowerLimitSetting != null && m_PressureLowerLimitSetting.CanCreateSteps)
				{
					args.Method.AddPropertyStep(stage, lastRampTime, m_PressureLowerLimitSetting.Property as INumericProperty, m_PressureLowerLimitSetting.ValueAsDouble.Value);
				}
				if (m_PressureUpperLimitSetting != null && m_PressureUpperLimitSetting.CanCreateSteps)
				{
					args.Method.AddPropertyStep(stage, lastRampTime, m_PressureUpperLimitSetting.Property as INumericProperty, m_PressureUpperLimitSetting.ValueAsDouble.Value);
				}
			}
		}

		private void WriteFlowRampUpDownProperties(SmartXCreateStepsArgs args)
		{
			var stage = args.Stage;
	
			// Set Pump.FlowRampUp.MaxRate, Pump.FlowRampDown.MaxRate properties on first step 
			foreach (INumericProperty prop in this.m_PumpFlowSettings.GetAllFlowRampProperties())
			{
				// Only ramp properties that have a base method value get a step. The others are
				// left untouched.
				double? methodValue = this.m_PumpFlowSettings.GetFlowRampBaseMethodValue(prop);
				if (methodValue.HasValue)
				{
					args.Method.AddPropertyStep(stage, prop, methodValue.Value);
				}
			}
		}

		/// <summary>
		/// Returns: Last time rstep of this ramp.
		/// </summary>
		private MethodTime WriteRamp(SmartXCreateStepsArgs args, double beginFlow, double endFlow, MethodTime minimumDuration)
		{
			var stage = args.Stage;

			// The begin flow is written without a time offset, and the end flow is written at the
			// ramp duration. The pump therefore ramps between the two values, and that offset is
			// returned.
			args.Method.AddPropertyStep(stage, m_FlowProperty, beginFlow);
                       
			MethodTime rampUpDownTime = this.GetRampUpDownTime(beginFlow, endFlow, minimumDuration);

			args.Method.AddPropertyStep(stage, rampUpDownTime, m_FlowProperty, endFlow);
			return rampUpDownTime;
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public bool CanCreateSteps
		{
			// Whether steps are created depends only on the final flow node, not on the pressure
			// or solvent settings.
			get { return m_PumpFlowSettings.FinalFlowNode.CanCreateSteps; }
		}

		/// <summary>
		/// Gets prepare ramp flow (Formula: final flow / 10).
		/// </summary>
		private double GetPrepareRampFlow()
		{
			double finalFlow = m_PumpFlowSettings.FinalFlowNode.ValueAsDouble.Value;
			// Same formula as in OnDefineStages, for example 2.0 / 10 = 0.2.
			return finalFlow / this.PrepareRampFlowDivisor;
		}

		private MethodTime GetRampUpDownTime(double startFlow, double endFlow, MethodTime minimumDuration)
		{
			double diffFlow = endFlow - startFlow;
			double rampDurationMin = 0;
			if (diffFlow != 0)
			{
				// A rising flow uses the maximum ramp-up rate and a falling flow uses the
				// ramp-down rate. An infinite rate, or a rate of zero or less, leaves the duration
				// at 0, so only the minimum duration applies.
				double maxRampingFlowValue = diffFlow > 0 ? m_PumpFlowSettings.GetMaxFlowRampUp() : m_PumpFlowSettings.GetMaxFlowRampDown();

				if (maxRampingFlowValue == double.PositiveInfinity)
				{
					rampDurationMin = 0;
				}
				else if (maxRampingFlowValue > 0)
				{
					// ml/min / (ml/min/min) = min
					rampDurationMin = Math.Abs(diffFlow) / maxRampingFlowValue;
				}
			}
			// Adding 0.0005 before rounding to three decimals pushes fractions up. For example,
			// 0.4 / 3 = 0.13333 becomes 0.13383 and rounds to 0.134. A change of 0.9 at rate 0.3
			// gives 3 minutes. The result is never below minimumDuration.
			return MethodTime.FromMinutes(Math.Max(rampDurationMin > 0 ? Math.Round(rampDurationMin + 0.0005, 3, MidpointRounding.AwayFromZero) : 0, minimumDuration.Minutes));
		}

		private static double? GetFlowRampOnlineValue(INumericProperty property)
		{
			// A null online value, or one whose formatted text is "Infinite", is returned as
			// positive infinity. Any other value is returned as read.
			double? onlineValue = property.OnlineValue;
			if (onlineValue == null)
			{
				return double.PositiveInfinity;
			}
			else if (property.DataType.ToString(onlineValue, new NumericFormatInfo(true)).Equals("Infinite", StringComparison.InvariantCultureIgnoreCase))
			{
				return double.PositiveInfinity;
			}
			else
			{
				return onlineValue;
			}
		}
     }
}
