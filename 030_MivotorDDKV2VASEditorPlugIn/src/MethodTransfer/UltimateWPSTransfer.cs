/*
 * Maps devices and symbols from a source instrument method onto a target sampler during method
 * transfer. GetTranslateTarget handles one source device at a time. The main device goes to the
 * first target sampler. Relay and input sub-devices go to the target relay or input device at the
 * same position in the list. TranslateSymbol then rewrites each source symbol's path in one of
 * three ways: it renames the symbol, moves it under the target main device, or drops it by setting
 * an empty path. Symbol names it does not handle leave TargetSymbolPath as it was.
 */
namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer
{
	using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;
	using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

	#region Internal Classes

	internal class UltimateWPSTransfer : MethodTransferBase
	{
		#region Constructors 

		internal UltimateWPSTransfer(ISymbol mainDevice) : base(mainDevice) { }

		#endregion Constructors

		#region Internal Methods

		/// <summary>
		/// Fills in the query for one source device, setting a default target path, candidate paths
		/// and a match level; the query stays as it came in when nothing fits.
		/// </summary>
		internal void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
		{
			IDevice mainSourceDevice = this.GetSourceMainDevice(queryArgs.SourceDevice);

			// Paths are compared ordinally with invariant culture, so a difference in case means
			// the source device is not the main device.
			if (queryArgs.SourceDevice.Path.Equals(mainSourceDevice.Path, System.StringComparison.InvariantCulture))
			{
				IDevice targetMainDevice = this.FirstTargetSamplerDevice();

				// With no sampler in the target, no default or match level is set.
				if (targetMainDevice is object)
				{
					queryArgs.MatchLevel = ModuleMatchLevel.SeriesPerfectMatch;
					queryArgs.DefaultTargetDevicePath = targetMainDevice.Path;
				}
			}
			else
			{

				// A negative index means the source device is not one of the main device's relays,
				// so it is tried as an input device next.
				int index = this.GetSourceRelayDeviceIndex(mainSourceDevice, queryArgs.SourceDevice);

				if (0 <= index)
				{
					foreach (IDevice target in this.FindTargetRelayDevices())
					{
						queryArgs.MatchingTargetDevicePaths.Add(target.Path);
					}

					// Example: a source relay at index 1 with three target relays gets the second
					// target path as its default.
					if (queryArgs.MatchingTargetDevicePaths.Count > index)
					{
						queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[index];
						queryArgs.MatchLevel = ModuleMatchLevel.SeriesPerfectMatch;
					}
					else
					{
						// When there are fewer targets than needed, such as index 2 with two
						// target relays, the candidates are still offered with an empty default,
						// so none is chosen for the user; with no targets at all, the match level
						// is left unset.
						if (queryArgs.MatchingTargetDevicePaths.Count > 0)
						{
							queryArgs.DefaultTargetDevicePath = string.Empty;
							queryArgs.MatchLevel = ModuleMatchLevel.SeriesPerfectMatch;
						}
					}
				}
				else
				{
					// Input devices follow the same position-based rules as relays.
					index = this.GetSourceInputDeviceIndex(mainSourceDevice, queryArgs.SourceDevice);

					if (0 <= index)
					{
						foreach (IDevice target in this.FindTargetInputDevices())
						{
							queryArgs.MatchingTargetDevicePaths.Add(target.Path);
						}

						if (queryArgs.MatchingTargetDevicePaths.Count > index)
						{
							queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[index];
							queryArgs.MatchLevel = ModuleMatchLevel.SeriesPerfectMatch;
						}
						else
						{
							if (queryArgs.MatchingTargetDevicePaths.Count > 0)
							{
								queryArgs.DefaultTargetDevicePath = string.Empty;
								queryArgs.MatchLevel = ModuleMatchLevel.SeriesPerfectMatch;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets args.TargetSymbolPath for a source symbol; an empty string means the symbol has no
		/// counterpart and is dropped.
		/// </summary>
		internal void TranslateSymbol(TranslateSymbolEventArgs args)
		{
			IDevice mainSourceDevice = this.GetSourceMainDevice(args.SourceSymbol);
			ISymbol targetSymbol;

			// The parent is compared by reference with the main device found for this symbol.
			if (args.SourceSymbol.Parent == mainSourceDevice)
			{
				switch (args.SourceSymbol.Name)
				{
					case "InjectMode":
					case "PunctureSpeed":
					case "LoopWashFactor":
					case "WashVolume":
					case "AcquireExclusiveAccess":
					case "ReleaseExclusiveAccess":
					case "SampleHeightOffset_T":
					case "SampleHeightOffset_10":
					case "SampleHeightOffset_22":
					case "SampleHeightOffset_40":
					case "SampleHeightOffset_72":
					case "SampleHeightOffset_96":
					case "SampleHeightOffset_384":
					case "SampleHeightOffset_24deep":
					case "SampleHeightOffset_96deep":
					case "SampleHeightOffset_384deep":
					case "DeepWellAdapterHeight":
					case "ReagentLiquidHeight":
					case "ReagentAVial":
					case "ReagentBVial":
					case "ReagentCVial":
					case "ReagentDVial":
					case "ReagentEVial":
					case "ReagentFVial":
					case "ReagentGVial":
					case "ReagentHVial":
					case "PrepVial":
					case "DispenseDelay":
					case "LeakAlarmOff":
					case "PositionCalculator":
					case "IncrementPositionCalculator":
					case "Standby":
					case "ReadyTempDelta":
					case "MaxInjectVolume":
					case "WashBufferLoop":
					case "WashSampleLoop":
					case "FillWashPort":
					case "LoopDecompressionDelay":
					case "FlushOutFactor":
					case "FlushVolume":
					case "FlushVolume2":
					case "LowDispersionMode":
					case "LowDispersionFlow":
					case "LowDispersionFactor":
					case "FirstTransportVial":
					case "LastTransportVial":
					case "TransportVialCapacity":
					case "TransportVialUsecount":
					case "TransLiquidHeight":
					case "TransVialPunctureDepth":
					case "PunctureDepth":
					case "RinseBetweenReinjections":
					case "AirPump":
					case "SyringeWashFactor":
					case "LoopOverfill":
					case "StopInject":
					case "Collect":
					case "Drain":
					case "MeanderingScheme":
					case "SamplesFractionsSplitPoint":
					case "TubePosition":
					case "TubePositionString":
					case "DrainCollectOnTubeChange":
					case "Capped":
					case "StartFractionCapped":
					case "ChangeTubeCapped":
					case "StartFractionUncapped":
					case "EndFraction":
					case "AirDry":
						// These properties were available in the v2 driver but are never written to. No replacement found, so these are removed.
						args.TargetSymbolPath = string.Empty;
						return;
					// Both valve commands map to the one SwitchValve symbol on the mapped target
					// device.
					case "InjectValveToInject":
						args.TargetSymbolPath = $"{args.MappedTargetDevicePath}.SwitchValve";
						return;
					case "InjectValveToLoad":
						args.TargetSymbolPath = $"{args.MappedTargetDevicePath}.SwitchValve";
						return;
					// Unlike most cases, this path is built from MainDevice rather than from the
					// mapped target path in args.
					case "SampleHeight":
						// Main symbol has been renamed NeedleHeight
						args.TargetSymbolPath = $"{this.MainDevice.Path}.NeedleHeight";
						return;
					case "InjectWash":
						args.TargetSymbolPath = $"{args.MappedTargetDevicePath}.InjectWashMode";
						return;
					case "WasteSpeed":
						args.TargetSymbolPath = $"{args.MappedTargetDevicePath}.DispenseSpeed";
						return;
					case "DispSpeed":
						// This property is now in the global SY command, i.e. it is no longer written to flow_prog so nothing to write back to the main device.
						args.TargetSymbolPath = string.Empty;
						return;
					case "AutoTrayShakeTimes":
						// Method symbol has been renamed AutoRackShakeCycles
						args.TargetSymbolPath = $"{args.MappedTargetDevicePath}.AutoRackShakeCycles";
						return;
					case "PumpDevice":
						// PumpDevice has been renamed to Pump so path is now essentially <path of the target main device>.Pump
						args.TargetSymbolPath = $"{args.MappedTargetDevicePath}.Pump";
						return;
					case "TrayIllumination":
						args.TargetSymbolPath = $"{this.MainDevice.Path}.Light";
						return;
					case "ClearDisplayError":
						args.TargetSymbolPath = $"{this.MainDevice.Path}.MuteAlarm";
						return;
					case "Reset":
					case "LeakSensorMode":
					case "SyncWithPump":
					case "TempCtrl":
					case "Temperature":
						// These properties were a part of the flow_prog command, it has been changed to a global command so the method property is now a direct child of the main device.
						args.TargetSymbolPath = this.MainDevice.Child(args.SourceSymbol.Name)?.Path ?? string.Empty;
						return;
					case "CmdString":
						// Example: a main device named X at path P gives P.X_Service.CmdString.
						args.TargetSymbolPath = $"{this.MainDevice.Path}.{this.MainDevice.Name}_Service.{args.SourceSymbol.Name}";
						return;
				}
			}
			else if (args.SourceSymbol.Parent.Type == SymbolType.Text && args.SourceSymbol.Parent.Name.Equals("Temperature", System.StringComparison.InvariantCulture))
			{
				// Looked up once before the switch; if the target has no Temperature child,
				// Nominal and Value are dropped as well.
				targetSymbol = this.MainDevice.Child("Temperature");

				switch (args.SourceSymbol.Name)
				{
					case "LowerLimit":
					case "UpperLimit":
						// These properties are now in a separate command.  I.e., they are no longer written to flow_prog so nothing to write back to the main device.
						args.TargetSymbolPath = string.Empty;
						return;
					case "Nominal":
						args.TargetSymbolPath = targetSymbol is object ? $"{targetSymbol.Path}.Nominal" : string.Empty;
						return;
					case "Value":
						args.TargetSymbolPath = targetSymbol is object ? $"{targetSymbol.Path}.Value" : string.Empty;
						return;
				}
			}
		}

		#endregion Internal Methods
	}

	#endregion Internal Classes
}
