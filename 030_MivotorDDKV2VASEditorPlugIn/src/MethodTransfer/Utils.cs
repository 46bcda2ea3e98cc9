/*
 * Reports whether an instrument method uses a device property, by searching every time step of
 * every stage for a symbol step whose path matches the property's path.
 */
namespace Mivotor.DDK.V2.VAS.EditorPlugIn.MethodTransfer
{
	using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
	using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
	using System.Linq;

	#region Internal Classes

	internal class Utils
	{
		#region Internal Methods

		internal static bool HasMethodSteps(IDevice device, string propertyName, IEditMethod editMethod)
		{
			var symbol = device.Child(propertyName);

			// A device without this property returns false without scanning the method.
			if (symbol is object)
			{
				foreach (var stage in editMethod.Stages)
				{
					foreach (var timeStep in stage.TimeSteps)
					{
						if (timeStep.SymbolSteps.Any(s => s.Symbol.Path.Equals(symbol.Path, System.StringComparison.InvariantCulture)))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		#endregion Internal Methods
	}

	#endregion Internal Classes
}
