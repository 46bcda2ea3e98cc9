/*
 * During a SmartX startup in demo mode, points the device's DemoFileName property at a
 * startup-specific data file in the PrepareAcquisition stage, then writes the user's own file name
 * back in the StartEquilibration stage. The constructor resolves the DemoFileName child once.
 * OnDefineStages registers both stages, and OnCreateSteps adds at most one property step per
 * stage. Steps are created only while the demo-mode delegate returns true.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	/// <summary>
	/// Changes the DemoFileName property of a device to a SmartX acquisition specific data file
	/// and restores the original value set by the user.
	/// </summary>
	public class DetectorDemoFileTask : ISmartXTask
	{
		/// <summary>
		/// 0.05 minutes is 3 seconds. It is both the duration registered for StartEquilibration and
		/// the offset of the restore step inside that stage.
		/// </summary>
		private readonly MethodTime RestoreDemoFileDelay = MethodTime.FromMinutes(0.05);
		private Func<bool> m_IsInDemoModeFunc;
		private ISymbol m_DeviceSymbol;
		private IStringProperty m_DemoFilenameProperty;
		private string m_SmartXDemoFileName;
		private string m_DefaultDemoFileName;

		/// <summary>
		/// Initializes a new instance of the class <see cref="DetectorDemoFileTask"/>.
		/// </summary>
		public DetectorDemoFileTask(ISymbol deviceSymbol, Func<bool> isInDemoModeFunc, string smartXDemoFileName, string defaultDemoFileName)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException(nameof(deviceSymbol));
			}

			if (isInDemoModeFunc == null)
			{
				throw new ArgumentNullException(nameof(isInDemoModeFunc));
			}

			if (string.IsNullOrEmpty(smartXDemoFileName))
			{
				throw new StringNullOrEmptyException(nameof(smartXDemoFileName));
			}

			if (string.IsNullOrEmpty(defaultDemoFileName))
			{
				throw new StringNullOrEmptyException(nameof(defaultDemoFileName));
			}

			m_DeviceSymbol = deviceSymbol;
			m_IsInDemoModeFunc = isInDemoModeFunc;
			m_SmartXDemoFileName = smartXDemoFileName;
			m_DefaultDemoFileName = defaultDemoFileName;
			// The `as` cast gives null when the child is missing or is not a string property, and
			// the check below turns either case into an ArgumentException.
			m_DemoFilenameProperty = m_DeviceSymbol.Child("DemoFileName") as IStringProperty;
			if (m_DemoFilenameProperty == null)
			{
				throw new ArgumentException("Must define a property 'DemoFileName'", nameof(deviceSymbol));
			}
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public bool CanCreateSteps { get { return m_IsInDemoModeFunc(); } }

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnCreateSteps(SmartXCreateStepsArgs args)
		{
			if (args.Stage.Name == SmartStartupStage.PrepareAcquisition.ToString())
			{
				args.Method.AddPropertyStep(args.Stage, MethodTime.Zero, m_DemoFilenameProperty, m_SmartXDemoFileName);
			}
			else if (args.Stage.Name == SmartStartupStage.StartEquilibration.ToString())
			{
				// This is the value currently on the instrument when steps are built. An empty
				// value falls back to the default name.
				string demoFileName = m_DemoFilenameProperty.OnlineValue;
				if (demoFileName.Length == 0)
				{
					demoFileName = m_DefaultDemoFileName;
				}
				// The comparison ignores case under the current culture. If the instrument already
				// holds the startup file, no restore step is written, because it would only
				// reapply that file.
				if (!demoFileName.Equals(m_SmartXDemoFileName, StringComparison.CurrentCultureIgnoreCase))
				{
					args.Method.AddPropertyStep(args.Stage, this.RestoreDemoFileDelay, m_DemoFilenameProperty, demoFileName);
				}
			}
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnDefineStages(SmartXDefineStageArgs args)
		{
			args.RegisterStage(SmartStartupStage.PrepareAcquisition, MethodTime.Zero);
			args.RegisterStage(SmartStartupStage.StartEquilibration, this.RestoreDemoFileDelay);
		}
	}
}
