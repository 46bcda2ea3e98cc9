/*
 * Turns a user-defined gradient into the flow-gradient shutdown stage. The stage lasts for the
 * gradient's duration plus a short fixed tail, and the gradient data writes its own steps into the
 * stage it is given. The settings node is queried again on every call rather than cached.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
	public class CustomGradientTask : ISmartXTask {
		private ISmartXCustomGradientNode m_SettingsNode;
		/// <summary>
		/// 0.05 minutes is 3 seconds added after the gradient ends.
		/// </summary>
		private static readonly MethodTime CustomGradientEndDelay = MethodTime.FromMinutes(0.05);

		public CustomGradientTask(ISmartXCustomGradientNode settingsNode) {
			if (settingsNode == null) {
				throw new ArgumentNullException(nameof(settingsNode));
			}
			m_SettingsNode = settingsNode;
		}

		public void OnDefineStages(SmartXDefineStageArgs args) {
			var duration = m_SettingsNode.GetGradientData().GradientDuration + CustomGradientEndDelay;
			args.RegisterStage(SmartShutdownStage.FlowGradient, duration);
		}

		public void OnCreateSteps(SmartXCreateStepsArgs args) {
			m_SettingsNode.GetGradientData().CreateSteps(args.Method, args.Stage);
		}

		public bool CanCreateSteps {
			get {
				var gradientData = m_SettingsNode.GetGradientData();
				return m_SettingsNode.CanCreateSteps && gradientData.HasValidGradientSteps();
			}
		}
	}
}
