using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	/// <summary>
	/// Wakes the device up from standby.
	/// </summary>
	public class DeviceWakeUpTask : ISmartXTask
	{
		private const string StandbySymbol = "Standby";
		private const string StandbyValue = "Standby";
		private const string NoStandbyValue = "NoStandby";
		private const double StandByStageDurationMinutes = 0.2;

		private INumericProperty m_StandBySymbol;

		private Func<bool> m_IsActiveFunc;

		/// <summary>
		/// Indicates whether this task can be used, with the given device.
		/// </summary>
		/// <param name="device">Symbol of the device.</param>
		public static bool CanUseTask(ISymbol device)
		{
			// This is the same test the constructor makes, so callers can check it first instead
			// of catching ArgumentException.
			return (device.Child(StandbySymbol) as INumericProperty) != null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceWakeUpTask "/> class.
		/// </summary>
		public DeviceWakeUpTask(ISymbol device, ISmartXSettingsNode settingsNode) : this(device, () => settingsNode.CanCreateSteps)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceWakeUpTask "/> class.
		/// </summary>
		public DeviceWakeUpTask(ISymbol device, Func<bool> isActiveFunc)
		{
			if (device == null)
			{
				throw new ArgumentNullException(nameof(device));
			}



			if (isActiveFunc == null)
			{
				throw new ArgumentNullException(nameof(isActiveFunc));
			}


			m_IsActiveFunc = isActiveFunc;
			m_StandBySymbol = device.Child(StandbySymbol) as INumericProperty;
			if (m_StandBySymbol == null)
			{
				throw new ArgumentException("Device doesn't define a 'Standby' property", nameof(device));
			}
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public bool CanCreateSteps { get { return m_IsActiveFunc(); } }

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnDefineStages(SmartXDefineStageArgs args)
		{
			// The system tasks are expected to contain WakeupWait. This adds a condition to that
			// wait: Standby must read NoStandby.
			var wait = args.SystemTasks.Find(SystemTaskId.WakeupWait) as ICommonWaitTask;
			wait.AddCompareClause(m_StandBySymbol, NoStandbyValue);

			// 0.2 min is 12 s.
			args.RegisterStage(SmartStartupStage.WakeUp, MethodTime.FromMinutes(StandByStageDurationMinutes));
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnCreateSteps(SmartXCreateStepsArgs args)
		{
			var step = args.Method.CreateStep(m_StandBySymbol) as IPropertyStep;
			// The value is parsed as an expression, so the symbolic NoStandby state is written
			// rather than a number.
			step.ValueExpression.Parse(NoStandbyValue, ExpressionParseOptions.None);

			// The step goes into the stage's first time step, which is the start of the stage.
			args.Stage.TimeSteps[0].SymbolSteps.Add(step);
		}
	}
}
