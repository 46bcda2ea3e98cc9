using System;
using System.Globalization;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	/// <summary>
	/// Implements the warmup for the lamp.
	/// Writes a wait command until the lamp on time exceeds the warmup time.
	/// </summary>
	public class LampWarmupTask : ISmartXTask
	{
		private const double MinPerHour = 60.0;

		private INumericProperty m_LampOnTimeProperty;
		private ISmartXValueNode m_WarmupTimeNode;
		private ISmartXSettingsNode m_LampNode;

		/// <summary>
		/// Initializes a new instance of the class <see cref="LampWarmupTask"/>.
		/// </summary>
		public LampWarmupTask(ISmartXValueNode warmupTimeNode, ISmartXSettingsNode lampNode, INumericProperty lampOnTimeProperty)
		{
			if (warmupTimeNode == null)
			{
				throw new ArgumentNullException(nameof(warmupTimeNode));
			}

			if (lampNode == null)
			{
				throw new ArgumentNullException(nameof(lampNode));
			}

			if (lampOnTimeProperty == null)
			{
				throw new ArgumentNullException(nameof(lampOnTimeProperty));
			}

			m_WarmupTimeNode = warmupTimeNode;
			m_LampOnTimeProperty = lampOnTimeProperty;
			m_LampNode = lampNode;
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnDefineStages(SmartXDefineStageArgs args)
		{
			args.RegisterStage(SmartStartupStage.LampWarmupWait, MethodTime.Zero);
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnCreateSteps(SmartXCreateStepsArgs args)
		{
			// The warmup time is in minutes, while the lamp on-time is compared in hours.
			double warmupTimeInHours = m_WarmupTimeNode.ValueAsDouble.Value / MinPerHour;
			// Invariant culture keeps '.' as the decimal separator in the expression. F3 rounds
			// the value: 30 min gives "> 0.500" and 1 min gives "> 0.017".
			string expression = string.Format(CultureInfo.InvariantCulture, "{0} > {1:F3}", m_LampOnTimeProperty.Path, warmupTimeInHours);
			// The Wait command goes into the first time step of LampWarmupWait, which is
			// registered with zero duration.
			args.Method.AddSystemCommandStep(args.Stage.TimeSteps[0], "Wait", expression);
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public bool CanCreateSteps { get { return m_WarmupTimeNode.CanCreateSteps && m_LampNode.CanCreateSteps; } }
	}
}
