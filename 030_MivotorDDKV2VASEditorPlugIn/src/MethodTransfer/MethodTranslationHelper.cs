/*
 * Static helpers used by the transfer code to find the device directly below an instrument and to
 * read or write the numeric value of property steps. Each helper returns null or false when the
 * step is not a property step or does not hold a numeric value.
 */
using System;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer {
	class MethodTranslationHelper {
		/// <summary>
		/// Climbs parents until the next parent is missing or is an instrument, so the result is
		/// the topmost symbol below the instrument. A null input returns null.
		/// </summary>
		internal static ISymbol GetMainDevice(ISymbol child) {
			var mainDevice = child;
			while (mainDevice != null && mainDevice.Parent != null && mainDevice.Parent.Type != SymbolType.Instrument) {
				mainDevice = mainDevice.Parent;
			}
			return mainDevice;
		}

		internal static double? ExtractDoubleValue(IStep step) {
			var propertyStep = step as IPropertyStep;
			if (propertyStep != null) {
				var symbolValue = propertyStep.SymbolValue as INumericSymbolValue;
				if (symbolValue != null) {
					return symbolValue.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Nullable conversion: a null value stays null and others truncate toward zero (2.7
		/// becomes 2). Any exception thrown during the conversion also yields null.
		/// </summary>
		internal static int? ExtractInt32Value(IStep step) {
			var propertyStep = step as IPropertyStep;
			if (propertyStep != null) {
				var symbolValue = propertyStep.SymbolValue as INumericSymbolValue;
				if (symbolValue != null) {
					try {
						return (int?)symbolValue.Value;
					} catch (Exception) {
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the value was written; a null numericValue is written as well.
		/// </summary>
		internal static bool SetDoubleValue(IStep step, double? numericValue) {
			var propertyStep = step as IPropertyStep;
			if (propertyStep != null) {
				var symbolValue = propertyStep.SymbolValue as INumericSymbolValue;
				if (symbolValue != null) {
					symbolValue.Value = numericValue;
					return true;
				}
			}
			return false;
		}
	}
}
