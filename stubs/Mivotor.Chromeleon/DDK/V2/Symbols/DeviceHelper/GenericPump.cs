// Stand-in for the host kit's helpers on pump symbols (V2 symbol table): the flow property and the solvent channels of a pump.
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper
{
    public static class GenericPump
    {
        /// <summary>The pump's Flow property; for a Flow structure the property it sets (e.g. Flow.Nominal). Null when none.</summary>
        public static INumericProperty GetFlowSymbol(ISymbol pump)
        {
            var flow = pump.Child("Flow");
            return flow as INumericProperty ?? (flow as IStruct)?.DefaultSetProperty as INumericProperty;
        }

        /// <summary>The solvent channels of the pump: its structures with a solvent name (Equate); writable ones only on request.</summary>
        public static IEnumerable<IStruct> GetSolventSymbols(ISymbol pump, bool writableSymbolsOnly)
        {
            return pump.Children.OfType<IStruct>().Where(s => s.Child("Equate") != null && !(writableSymbolsOnly && IsReadOnly(s)));
        }

        /// <summary>A solvent channel that nothing sets (no DefaultSetProperty) is read-only.</summary>
        /// <summary>True for a device that delivers a flow: it has a Flow property.</summary>
        public static bool IsFlowDevice(ISymbol symbol)
        {
            return GetFlowSymbol(symbol) != null;
        }

        public static bool IsReadOnly(IStruct solvent)
        {
            return solvent.DefaultSetProperty == null;
        }
    }
}
