using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	/// <summary>
	/// This class writes the SmartX FlushSystem stage.
	/// </summary>
	public class FlushSystemTask : ISmartXTask
	{
		private FlushSystemSettings m_FlushSettings;
		private ApplicationSolventSettings m_ApplicationSolventSettings;
		private PumpSolventState m_SolventState;

		/// <summary>
		/// Initializes a new instance of the class <see cref="FlushSystemTask"/>.
		/// </summary>
		public FlushSystemTask(
			ApplicationSolventSettings applicationSettings,
			FlushSystemSettings flushSettings,
			PumpSolventState solventState)
		{
			if (applicationSettings == null)
			{
				throw new ArgumentNullException(nameof(applicationSettings));
			}
			if (flushSettings == null)
			{
				throw new ArgumentNullException(nameof(flushSettings));
			}
			if (solventState == null)
			{
				throw new ArgumentNullException(nameof(solventState));
			}

			m_ApplicationSolventSettings = applicationSettings;
			m_FlushSettings = flushSettings;
			m_SolventState = solventState;
			// The default gap between FlowRamp and FlushSystem is 2 min. Setting it to zero
			// registers no gap.
			this.FlowRampFlushSystemDelayTime = MethodTime.FromMinutes(2);
		}

		/// <summary>
		/// Gets or sets the minimum delay time between the flow ramp and flush system stage.
		/// </summary>
		public MethodTime FlowRampFlushSystemDelayTime { get; set; }

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnDefineStages(SmartXDefineStageArgs args)
		{
			// The stage length comes from the flush settings' total required time.
			args.RegisterStage(SmartStartupStage.FlushSystem, m_FlushSettings.GetTotalRequiredTime());
			if (this.FlowRampFlushSystemDelayTime != MethodTime.Zero)
			{
				args.AddStageMinimumDelayTime(SmartStartupStage.FlowRamp.ToString(), SmartStartupStage.FlushSystem.ToString(), this.FlowRampFlushSystemDelayTime);
			}
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnCreateSteps(SmartXCreateStepsArgs args)
		{
			// Timeline with ramp time R and flush duration F, for example R=1 and F=5 min. With
			// ramps: current composition at 0, flush at 1, flush again at 6, application at 7.
			// Without ramps: current and flush together at 1, flush at 6, application at 6.
			bool writeRamps = this.CanWriteRamps();
			var stage = args.Stage;
			MethodTime nextStepOffset = MethodTime.Zero;
			var timestep = args.Stage.TimeSteps[0];

			if (writeRamps)
			{
				this.m_SolventState.WriteCurrentSolventComposition(args.Method, timestep);
				nextStepOffset += m_FlushSettings.RampUpDownTime;
				timestep = args.Stage.TimeSteps.GetOrCreateTimeStep(stage.Time + nextStepOffset); // new method time for next step
				this.m_SolventState.WriteFlushSystemComposition(this.m_FlushSettings, args.Method, timestep);
			}
			else
			{
				// Ramping setting (Down/Up) are set to large number -> will overwrite the flow ramping method settings.
				// This leads to issues with the detector wavelength settings (wavelength change takes 1s per nm).
				nextStepOffset += m_FlushSettings.RampUpDownTime;
				timestep = args.Stage.TimeSteps.GetOrCreateTimeStep(stage.Time + nextStepOffset); // new method time for next step
				//Ramping starts as soon as method starts from here.
				this.m_SolventState.WriteCurrentSolventComposition(args.Method, timestep);
				this.m_SolventState.WriteFlushSystemComposition(this.m_FlushSettings, args.Method, timestep);
			}

			// The second flush-composition step comes F minutes after the first and marks the end
			// of the flush period.
			nextStepOffset += MethodTime.FromMinutes(m_FlushSettings.FlushDurationSettings.ValueAsDouble.Value);
			timestep = args.Stage.TimeSteps.GetOrCreateTimeStep(stage.Time + nextStepOffset); // new method time for next step
			this.m_SolventState.WriteFlushSystemComposition(this.m_FlushSettings, args.Method, timestep);

			if (writeRamps)
			{
				nextStepOffset += m_FlushSettings.RampUpDownTime;
				timestep = args.Stage.TimeSteps.GetOrCreateTimeStep(stage.Time + nextStepOffset); // new method time for next step
			}
			// The application composition is written as a vertex step, unlike the optional steps
			// written by FlowRampTask.
			this.m_SolventState.WriteApplicationSolventComposition(this.m_ApplicationSolventSettings, args.Method, timestep, PumpSolventState.StepType.Vertex);
		}

		/// <summary>
		/// Returns true when enough has many proportioning valves are available to allow gradient between
		/// current solvent, flush solvent and application solvent. E.g. pump has 2 heads therefore 2 proportioning valves (that are described by a struct):
		/// %A %B %C %D. Current solvent has the first struct assigned (%A), flush solvent the 2nd struct (%B) and application solvent (%C). The last struct (%D)
		/// can be used by the ramp settings (e.g. RampUnknown) are the ramp settings write a gradient with the flush solvent value.
		/// </summary>
		private bool CanWriteRamps()
		{
			// With fewer than two heads, ramps are always allowed.
			if (m_FlushSettings.HeadCount < 2)
			{
				return true;
			}
			IEnumerable<IStruct> usedSolventProportioningValves = m_SolventState.GetUsedSolvents();
			IEnumerable<IStruct> flushSettingsSolvents = m_FlushSettings.GetUsedSolvents();
			IEnumerable<IStruct> applicationSolvents = m_ApplicationSolventSettings.GetUsedSolvents();
			List<IStruct> solvents = new List<IStruct>(usedSolventProportioningValves.Union(flushSettingsSolvents).Union(applicationSolvents));

			// Ramps are refused when the solvents used by the current state, the flush settings
			// and the application settings together include both %A and %C, or both %B and %D.
			return !ContainsBothSolvents(solvents, "%A", "%C")
				&& !ContainsBothSolvents(solvents, "%B", "%D");
		}

		private static bool ContainsBothSolvents(IEnumerable<IStruct> solvents, string solvent1, string solvent2)
		{
			// Solvent names are compared without regard to case.
			bool containsSolventAC = solvents.Any(solvent => solvent.Name.Equals(solvent1, StringComparison.InvariantCultureIgnoreCase));
			bool containsSolventBD = solvents.Any(solvent => solvent.Name.Equals(solvent2, StringComparison.InvariantCultureIgnoreCase));
			return containsSolventAC && containsSolventBD;
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public bool CanCreateSteps
		{
			// The sequence always ends with the flush duration node, so it is never empty.
			get { return this.GetAllSettings().All(node => node.CanCreateSteps); }
		}

		/// <summary>
		/// The nodes are yielded lazily, so each CanCreateSteps call reads the current solvent
		/// descriptions.
		/// </summary>
		private IEnumerable<ISmartXSettingsNode> GetAllSettings()
		{
			foreach (SolventDescription solvent in m_ApplicationSolventSettings.SolventDescriptions)
			{
				yield return solvent.SettingsNode;
			}
			foreach (SolventDescription solvent in m_FlushSettings.SolventDescriptions)
			{
				yield return solvent.SettingsNode;
			}
			yield return m_FlushSettings.FlushDurationSettings;
		}

		private void WriteInitialSteps(IEditSmartXMethod method, IStage stage, MethodTime offset)
		{
			foreach (SolventDescription solvent in m_ApplicationSolventSettings.SolventDescriptions)
			{
				INumericProperty solventProperty = solvent.SolventProperty;
				double solventValue = solvent.SettingsNode.ValueAsDouble.Value;
				method.AddPropertyStep(stage, offset, solventProperty, solventValue);
			}
		}

		private void WriteFlushSteps(IEditSmartXMethod method, IStage stage, MethodTime offset)
		{
			foreach (SolventDescription solvent in m_FlushSettings.SolventDescriptions)
			{
				INumericProperty solventProperty = solvent.SolventProperty;
				double solventValue = solvent.SettingsNode.ValueAsDouble.Value;
				method.AddPropertyStep(stage, offset, solventProperty, solventValue);
			}
		}
	}
}
