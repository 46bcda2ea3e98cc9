/*
 * Maps steps of an instrument method written for one device tree onto the symbols of a target
 * device tree. Source-side helpers climb from any symbol to its top-level device and classify that
 * device's child devices by the symbols they expose: "ChargerStatus", "Inject", or "State" with or
 * without "On"/"Off" commands. Target-side helpers run the same tests over the children of the
 * MainDevice passed to the constructor. The two Translate methods walk every stage, time step and
 * symbol step of the edited method and queue translation actions on the transfer page rather than
 * changing the steps directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer {

	/// <summary>
	/// Base for method transfer logic; every target-side search starts from MainDevice, which is
	/// fixed at construction.
	/// </summary>
	public class MethodTransferBase {
		/// <summary>
		/// Target-side device whose children are classified and searched; its parent's children are
		/// scanned for pumps.
		/// </summary>
		protected readonly ISymbol MainDevice;

		internal MethodTransferBase(ISymbol mainDevice) {
			MainDevice = mainDevice;
		}

		/// <summary>
		/// Recurses upward while the parent is a struct or device, so it returns the highest symbol
		/// in that chain; the cast yields null if that symbol is not an IDevice.
		/// </summary>
		protected IDevice GetSourceMainDevice(ISymbol sourceDevice) {
			if (sourceDevice.Parent is IStruct ||
				sourceDevice.Parent is IDevice) {
				return GetSourceMainDevice(sourceDevice.Parent);
			} else {
				return sourceDevice as IDevice;
			}
		}

		/// <summary>
		/// Returns the first child device of the source main device that has a numeric
		/// "ChargerStatus" property, or null if none has one.
		/// </summary>
		protected IDevice GetSourceChargerDevice(ISymbol sourceDevice) {
			var mainDevice = GetSourceMainDevice(sourceDevice);
			foreach (var device in mainDevice.ChildrenOfType(SymbolType.Device)) {
				if (device.Children.Any(s => s is INumericProperty && s.Name.Equals("ChargerStatus", StringComparison.InvariantCulture))) {
					return device as IDevice;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search pattern as the charger lookup, but matches on an "Inject" command.
		/// </summary>
		protected IDevice GetSourceSamplingUnitDevice(ISymbol sourceDevice) {
			var mainDevice = GetSourceMainDevice(sourceDevice);
			foreach (var device in mainDevice.ChildrenOfType(SymbolType.Device)) {
				if (device.Children.Any(s => s is ICommand && s.Name.Equals("Inject", StringComparison.InvariantCulture))) {
					return device as IDevice;
				}
			}
			return null;
		}

		/// <summary>
		/// Position of sourceDevice among the main device's input-like children: those with a
		/// numeric "State" and neither an "On" nor an "Off" command. Example: child devices [relay,
		/// input A, input B] give input B index 1. Returns -1 when sourceDevice is not among them.
		/// </summary>
		protected int GetSourceInputDeviceIndex(IDevice sourceMainDevice, ISymbol sourceDevice) {
			var index = 0;
			foreach (var device in sourceMainDevice.ChildrenOfType(SymbolType.Device)) {
				if (device.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					// A device with only one of "On"/"Off" fails this test and also fails the
					// relay test below, so it is counted in neither sequence.
					if (!device.Children.Any(s => s is ICommand && (s.Name.Equals("On", StringComparison.InvariantCulture) || s.Name.Equals("Off", StringComparison.InvariantCulture)))) {
						if (device == sourceDevice) {
							return index;
						}
						index++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Counterpart of the input index: counts only devices with a numeric "State" and both "On"
		/// and "Off" commands, returning -1 if sourceDevice is not one of them.
		/// </summary>
		protected int GetSourceRelayDeviceIndex(IDevice sourceMainDevice, ISymbol sourceDevice) {
			var index = 0;
			foreach (var device in sourceMainDevice.ChildrenOfType(SymbolType.Device)) {
				if (device.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					if (device.Children.Any(s => s is ICommand && s.Name.Equals("On", StringComparison.InvariantCulture))) {
						if (device.Children.Any(s => s is ICommand && s.Name.Equals("Off", StringComparison.InvariantCulture))) {
							if (device == sourceDevice) {
								return index;
							}
							index++;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Re-enumerates the target children on every read.
		/// </summary>
		internal int TargetSamplerDeviceCount { get { return FindTargetSamplerDevices().Count(); } }

		/// <summary>
		/// Lazily yields each target child device that has an "Inject" command, in child order.
		/// </summary>
		protected IEnumerable<IDevice> FindTargetSamplerDevices() {
			foreach (var device in MainDevice.ChildrenOfType(SymbolType.Device)) {
				if (device.Children.Any(s => s is ICommand && s.Name.Equals("Inject", StringComparison.InvariantCulture))) {
					yield return device as IDevice;
				}
			}
		}

		protected IDevice FirstTargetSamplerDevice() {
			foreach (var device in MainDevice.ChildrenOfType(SymbolType.Device)) {
				if (device.Children.Any(s => s is ICommand && s.Name.Equals("Inject", StringComparison.InvariantCulture))) {
					return device as IDevice;
				}
			}
			return null;
		}

		protected IDevice FindTargetChargerDevice() {
			foreach (var device in MainDevice.ChildrenOfType(SymbolType.Device)) {
				if (device.Children.Any(s => s is INumericProperty && s.Name.Equals("ChargerStatus", StringComparison.InvariantCulture))) {
					return device as IDevice;
				}
			}
			return null;
		}

		/// <summary>
		/// Target-side match for the input test used by GetSourceInputDeviceIndex, so the n-th
		/// yielded device lines up with source input index n.
		/// </summary>
		protected IEnumerable<IDevice> FindTargetInputDevices() {
			foreach (var device in MainDevice.Children.OfType<IDevice>()) {
				if (device.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					if (!device.Children.Any(s => s is ICommand && (s.Name.Equals("On", StringComparison.InvariantCulture) || s.Name.Equals("Off", StringComparison.InvariantCulture)))) {
						yield return device;
					}
				}
			}
		}

		/// <summary>
		/// Target-side match for the relay test used by GetSourceRelayDeviceIndex.
		/// </summary>
		protected IEnumerable<IDevice> FindTargetRelayDevices() {
			foreach (var device in MainDevice.Children.OfType<IDevice>()) {
				if (device.Children.Any(s => s is INumericProperty && s.Name.Equals("State", StringComparison.InvariantCulture))) {
					if (device.Children.Any(s => s is ICommand && s.Name.Equals("On", StringComparison.InvariantCulture))) {
						if (device.Children.Any(s => s is ICommand && s.Name.Equals("Off", StringComparison.InvariantCulture))) {
							yield return device;
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first search: each device or struct child is checked by exact, case-sensitive name
		/// before its own subtree is searched, so the first match in child order wins. Other symbol
		/// types are neither matched nor descended into. Returns null when nothing matches.
		/// </summary>
		protected ISymbol FindTargetDeviceByName(string deviceName, ISymbol parentDevice) {
			foreach (var childDevice in parentDevice.Children) {
				if (childDevice.Type == SymbolType.Device || childDevice.Type == SymbolType.Struct) {
					if (childDevice.Name.Equals(deviceName, StringComparison.InvariantCulture)) {
						return childDevice;
					}
					var foundChildDevice = FindTargetDeviceByName(deviceName, childDevice);
					if (foundChildDevice != null) {
						return foundChildDevice;
					}
				}
			}
			return null;
		}

		internal IEnumerable<IDevice> GetTargetInstrumentPumpDevices() {
			// Scans the siblings of MainDevice under its parent, leaving out MainDevice itself.
			var instrumentDevices = MainDevice.Parent.Children.Where(m => m != MainDevice);
			foreach (var instrumentDevice in instrumentDevices) {
				if (instrumentDevice is IDevice) {
					// A pump is recognised by having both a "Flow" and a "Pressure" child.
					if (instrumentDevice.Child("Flow") != null && instrumentDevice.Child("Pressure") != null) {
						yield return instrumentDevice as IDevice;
					}
				}
				// Direct child devices are checked even when the sibling itself is not an IDevice;
				// deeper levels are not searched.
				var subDevices = instrumentDevice.Children.OfType<IDevice>();
				foreach (var subDevice in subDevices) {
					if (subDevice.Child("Flow") != null && subDevice.Child("Pressure") != null) {
						yield return subDevice;
					}
				}
			}
		}

		/// <summary>
		/// Queues value changes that move each source "InjectWash" step onto the "InjectWashMode"
		/// property of the first target sampler device.
		/// </summary>
		internal void TranslateSymbolValueInjectWash(
			Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer.IMethodTransferPage page,
			ISymbol sourceMainDevice,
			ISymbol targetMainDevice,
			IEditMethod editMethod) {
			var sourceInjectWashSymbol = sourceMainDevice.Child("InjectWash");
			var targetChargerDevice = FirstTargetSamplerDevice();
			foreach (var editStage in editMethod.Stages) {
				foreach (var editTimeStep in editStage.TimeSteps) {
					// Reset per time step, so the index counts matching steps within one time step
					// only.
					var sourceSymbolStepIndex = 0;
					foreach (var editSymbolStep in editTimeStep.SymbolSteps) {
						if (editSymbolStep.Symbol.Path == sourceInjectWashSymbol.Path) {
							int? stepValue = MethodTranslationHelper.ExtractInt32Value(editSymbolStep);
							if (stepValue != null) {
								double? targetStepValue = null;
								// Only values 0 to 3 are carried over unchanged (e.g. 2 becomes
								// 2.0); any other value leaves targetStepValue null and no action
								// is queued.
								switch (stepValue.Value) {
									case 0:
										targetStepValue = 0;
										break;
									case 1:
										targetStepValue = 1;
										break;
									case 2:
										targetStepValue = 2;
										break;
									case 3:
										targetStepValue = 3;
										break;
								}
								if (targetStepValue != null) {
									page.StoredActions.AddAction(new TranslationActionStepChangeValue(editSymbolStep, targetChargerDevice.Child("InjectWashMode") as INumericProperty, targetStepValue, sourceSymbolStepIndex));
								}
							}
							// Advances for every matching step, even when no action was queued, so
							// later steps keep their positions.
							sourceSymbolStepIndex++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns source "InjectValveToLoad" and "InjectValveToInject" command steps into
		/// "SwitchValve" commands on the first target sampler device, with a "Position" parameter
		/// of 1.0 or 2.0 respectively.
		/// </summary>
		internal void TranslateCommandParameterSwitchValve(
			Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer.IMethodTransferPage page,
			ISymbol sourceMainDevice,
			ISymbol targetMainDevice,
			IEditMethod editMethod) {
			var sourceInjectValveToLoadSymbol = sourceMainDevice.Child("InjectValveToLoad");
			var sourceInjectValveToInjectSymbol = sourceMainDevice.Child("InjectValveToInject");
			var targetChargerDevice = FirstTargetSamplerDevice();
			foreach (var editStage in editMethod.Stages) {
				foreach (var editTimeStep in editStage.TimeSteps) {
					// Both command kinds share this counter. Example: a time step holding a load
					// step and then an inject step produces actions with indices 0 and 1.
					var sourceSymbolStepIndex = 0;
					foreach (var editSymbolStep in editTimeStep.SymbolSteps) {
						if (editSymbolStep.Symbol.Path == sourceInjectValveToLoadSymbol.Path) {
							double targetValue = 1.0;
							page.StoredActions.AddAction(new TranslationActionStepChangeParameter(editSymbolStep, targetChargerDevice.Child("SwitchValve") as ICommand, "Position", targetValue, sourceSymbolStepIndex));
							sourceSymbolStepIndex++;
						}
						if (editSymbolStep.Symbol.Path == sourceInjectValveToInjectSymbol.Path) {
							double targetValue = 2.0;
							page.StoredActions.AddAction(new TranslationActionStepChangeParameter(editSymbolStep, targetChargerDevice.Child("SwitchValve") as ICommand, "Position", targetValue, sourceSymbolStepIndex));
							sourceSymbolStepIndex++;
						}
					}
				}
			}
		}
	}
}
