/*
 * Maps the devices and symbols of a method written for an older Vanquish driver onto the devices
 * under the new main device during method transfer. GetTranslateTarget tries a fixed sequence of
 * rules on the source device. Most rules return as soon as they find a target, setting a full
 * match level and a default target path. Helpers from the base class find the source and target
 * main, sampler, charger, relay and input devices. TranslateSymbol empties the target path for
 * some temperature and SyncWithPump symbols that the new main device lacks, and leaves all other
 * symbols as the caller gave them.
 */
using System;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer
{
	/// <summary>
	/// Transfer method information obtained form an old vanquish plug-in to the new vanquish plug-in.
	/// </summary>
	internal class VanquishMethodTransfer : MethodTransferBase
	{
		internal VanquishMethodTransfer(ISymbol mainDevice) : base(mainDevice)
		{
		}

		/// <summary>
		/// Tries to find the most likely equal module in the new vanquish device list.
		/// </summary>
		internal void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
		{
			// A source device with a DriverID child maps straight to the new main device.
			if (((IDevice)queryArgs.SourceDevice).Children.Any(symbol => symbol.Name.Equals("DriverID", StringComparison.InvariantCulture)))
			{
				queryArgs.MatchLevel = ModuleMatchLevel.Full;
				queryArgs.DefaultTargetDevicePath = MainDevice.Path;
				return;
			}

			var sourceMainDevice = GetSourceMainDevice(queryArgs.SourceDevice);
			// For example, with source main device 'Old' and source device 'Old_Valve', the suffix
			// is '_Valve', so the target looked up is MainDevice.Name plus '_Valve'. The equality
			// test leaves out the main device itself, whose suffix would be empty.
			if (!queryArgs.SourceDevice.Name.Equals(sourceMainDevice.Name, StringComparison.InvariantCulture) && queryArgs.SourceDevice.Name.StartsWith(sourceMainDevice.Name, StringComparison.InvariantCulture))
			{
				string matchPart = queryArgs.SourceDevice.Name.Substring(sourceMainDevice.Name.Length);
				ISymbol testTargetDevice = FindTargetDeviceByName(MainDevice.Name + matchPart, MainDevice);
				if (testTargetDevice != null)
				{
					queryArgs.MatchLevel = ModuleMatchLevel.Full;
					queryArgs.DefaultTargetDevicePath = testTargetDevice.Path;
					return;
				}
			}


			// Sampler mapping only applies when the target has a sampler. The old sampler maps to
			// it directly, and the old sampler's name-prefixed devices map by the same suffix rule
			// as above.
			ISymbol samplerDevice = FirstTargetSamplerDevice();
			if (samplerDevice != null)
			{
				// Find corressponding old sampler device
				IDevice oldSamplerDevice = FindSourceSamplerDevice(sourceMainDevice);
				if (oldSamplerDevice != null)
				{
					if (oldSamplerDevice.Path.Equals(queryArgs.SourceDevice.Path, StringComparison.InvariantCulture))
					{
						queryArgs.MatchLevel = ModuleMatchLevel.Full;
						queryArgs.DefaultTargetDevicePath = samplerDevice.Path;
						return;
					}
					else if (queryArgs.SourceDevice.Name.StartsWith(oldSamplerDevice.Name, StringComparison.InvariantCulture))
					{
						string matchPart = queryArgs.SourceDevice.Name.Substring(oldSamplerDevice.Name.Length);
						ISymbol testTargetDevice = FindTargetDeviceByName(samplerDevice.Name + matchPart, MainDevice);
						if (testTargetDevice != null)
						{
							queryArgs.MatchLevel = ModuleMatchLevel.Full;
							queryArgs.DefaultTargetDevicePath = testTargetDevice.Path;
							return;
						}
					}
				}
			}

			// Any source device with a numeric ChargerStatus child counts as a charger. The method
			// returns here even when the target has no charger, so no later rule is tried.
			if (queryArgs.SourceDevice.Children.Any(symbol => symbol is INumericProperty && symbol.Name.Equals("ChargerStatus", StringComparison.InvariantCulture)))
			{
				IDevice chargerDevice = FindTargetChargerDevice();
				if (chargerDevice != null)
				{
					queryArgs.MatchLevel = ModuleMatchLevel.Full;
					queryArgs.DefaultTargetDevicePath = chargerDevice.Path;
				}
				return;
			}

			// Relay devices map by position, so the source relay at index 1 gets the second target
			// relay path. All target relays are added as choices. If there are fewer than index
			// plus one, the default is left empty but the match still counts as full. With no
			// target relays, neither the default nor the match level is set.
			int index = GetSourceRelayDeviceIndex(sourceMainDevice, queryArgs.SourceDevice);
			if (index >= 0)
			{
				foreach (IDevice targetRelayDevice in FindTargetRelayDevices())
				{
					queryArgs.MatchingTargetDevicePaths.Add(targetRelayDevice.Path);
				}
				if (queryArgs.MatchingTargetDevicePaths.Count > index)
				{
					queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[index];
					queryArgs.MatchLevel = ModuleMatchLevel.Full;
				}
				else if (queryArgs.MatchingTargetDevicePaths.Count > 0)
				{
					queryArgs.DefaultTargetDevicePath = string.Empty;
					queryArgs.MatchLevel = ModuleMatchLevel.Full;
				}
				return;
			}

			// Input devices use the same rule by position, but the block does not return, so the
			// same-name check below still runs and can replace the default.
			index = GetSourceInputDeviceIndex(sourceMainDevice, queryArgs.SourceDevice);
			if (index >= 0)
			{
				foreach (IDevice targetInputDevice in FindTargetInputDevices())
				{
					queryArgs.MatchingTargetDevicePaths.Add(targetInputDevice.Path);
				}
				if (queryArgs.MatchingTargetDevicePaths.Count > index)
				{
					queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[index];
					queryArgs.MatchLevel = ModuleMatchLevel.Full;
				}
				else if (queryArgs.MatchingTargetDevicePaths.Count > 0)
				{
					queryArgs.DefaultTargetDevicePath = string.Empty;
					queryArgs.MatchLevel = ModuleMatchLevel.Full;
				}
			}

			// For vanquish (new) RCs the device name is always == Vanquish, in the old MDA
			// sequences of creation have defined set of unique names, also for old MDA 
			// hybrid(Flex + Core) the Flex devices have name suffix Flex
			if ((int)queryArgs.SourceDevice.AuditLevel <= -64)
			{
				// As a last step, for source devices whose audit level as an integer is at most
				// -64, the code looks under the new main device for a device with exactly the
				// source device's name.
				ISymbol equalDevice = FindTargetDeviceByName(queryArgs.SourceDevice.Name, MainDevice);
				if (equalDevice != null)
				{
					queryArgs.MatchLevel = ModuleMatchLevel.Full;
					queryArgs.DefaultTargetDevicePath = equalDevice.Path;
				}
			}
		}


		/// <summary>
		/// Searches for the sampler device that has a command called "Inject"
		/// </summary>
		/// <returns>Sampler device that can inject or null</returns>
		protected IDevice FindSourceSamplerDevice(IDevice sourceMainDevice)
		{
			// Returns the first direct device child of the source main device that has an Inject
			// command, or null when no child has one.
			foreach (ISymbol potentialSamplerDevice in (sourceMainDevice as ISymbol).ChildrenOfType(SymbolType.Device))
			{
				if (potentialSamplerDevice.Children.Any(s => s is ICommand && s.Name.Equals("Inject", StringComparison.InvariantCulture)))
				{
					return potentialSamplerDevice as IDevice;
				}
			}
			return null;
		}

		internal void TranslateSymbol(TranslateSymbolEventArgs args)
		{
			var devicePath = GetSourceMainDevice(args.SourceSymbol);
			var pumpDevice = GetSourceChargerDevice(args.SourceSymbol);
			var samplerDevice = GetSourceSamplingUnitDevice(args.SourceSymbol);

			// ignore useless sticky symbols when translate from 'vanquish_pump' within 'SamplingUnit' 
			if (args.SourceSymbol.Parent.Type == SymbolType.Device && args.SourceSymbol.Parent == devicePath)
			{
				// Only these four direct children of the source main device are dropped, and only
				// when the new main device has no child with the same name. Every other direct
				// child of the main device keeps the caller's target path.
				switch (args.SourceSymbol.Name)
				{
					case "TemperaturePWM":
					case "Temperature_Ambient":
					case "TempCtrl":
					case "Temperature":
						if (MainDevice.Child(args.SourceSymbol.Name) == null)
						{
							args.TargetSymbolPath = string.Empty;
						}
						break;
				}
				return;
			}

			if (args.SourceSymbol.Parent.Type == SymbolType.ParameterGroup &&
				args.SourceSymbol.Parent.Parent == devicePath &&
				args.SourceSymbol.Parent.Name.Equals("Temperature", StringComparison.InvariantCulture))
			{
				// The Nominal and Value members of the Temperature group are dropped when the new
				// main device has no Temperature child. This block does not return, so the charger
				// and sampler checks below still run.
				var targetTempParGr = MainDevice.Child("Temperature");
				switch (args.SourceSymbol.Name)
				{
					case "Nominal":
					case "Value":
						if (targetTempParGr == null)
						{
							args.TargetSymbolPath = string.Empty;
						}
						break;
				}
			}

			// Symbols of the source charger device, and of its parameter groups, keep the target
			// path the caller supplied.
			if (args.SourceSymbol.Parent.Type == SymbolType.Device && args.SourceSymbol.Parent == pumpDevice)
			{
				return;
			}

			if (args.SourceSymbol.Parent.Type == SymbolType.ParameterGroup && args.SourceSymbol.Parent.Parent == pumpDevice)
			{
				return;
			}

			if (args.SourceSymbol.Parent.Type == SymbolType.Device && args.SourceSymbol.Parent == samplerDevice)
			{
				switch (args.SourceSymbol.Name)
				{
					// SyncWithPump on the source sampling unit is dropped only when the new main
					// device has no symbol of that name.
					case "SyncWithPump":
						{
							if (MainDevice.Child(args.SourceSymbol.Name) == null) // suppress SyncWithPump command
							{
								args.TargetSymbolPath = string.Empty;
							}
						}
						break;
				}
				return;
			}

		}
	}
}
