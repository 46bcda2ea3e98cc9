using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	/// <summary>
	/// This class opens the lamp shutter/source shutter in all situations
	/// even if the task is disabled and the stage itself is hidden/automatic.
	/// </summary>
	internal class OpenShutterTask : ISmartXTask
	{
		private readonly Func<bool> Enabler;
		private INumericProperty Property { get; set; }

		public OpenShutterTask( INumericProperty property, ISmartXSettingsNode node)
		{
			// The node is queried on every CanCreateSteps call, not once at construction.
			Enabler = ()=>node.CanCreateSteps;
			Property = property;
		}

		public OpenShutterTask(INumericProperty property, Func<bool> enabler)
		{
			Enabler = enabler;
			Property = property;
		}

		public void OnDefineStages(SmartXDefineStageArgs args)
		{
			args.RegisterStage(SmartStartupStage.LampOn, MethodTime.Zero);

		}

		public void OnCreateSteps(SmartXCreateStepsArgs args)
		{
			// The value 0 is written at the start of LampOn, which is registered with zero
			// duration.
			args.Method.AddPropertyStep(args.Stage, Property, 0);
		}

		public bool CanCreateSteps => Enabler();
	}
}
