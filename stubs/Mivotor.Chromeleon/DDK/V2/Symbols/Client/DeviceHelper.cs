// Stand-in for the host kit's device helpers as a type (V2 symbol table): DeviceHelper.GenericPump, as files that don't import the DeviceHelper namespace write it.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.Client
{
    public static class DeviceHelper
    {
        public static class GenericPump
        {
            public static INumericProperty GetFlowSymbol(ISymbol pump) { return Symbols.DeviceHelper.GenericPump.GetFlowSymbol(pump); }
            public static IEnumerable<IStruct> GetSolventSymbols(ISymbol pump, bool writableSymbolsOnly) { return Symbols.DeviceHelper.GenericPump.GetSolventSymbols(pump, writableSymbolsOnly); }
            public static bool IsReadOnly(IStruct solvent) { return Symbols.DeviceHelper.GenericPump.IsReadOnly(solvent); }
            public static bool IsFlowDevice(ISymbol symbol) { return Symbols.DeviceHelper.GenericPump.IsFlowDevice(symbol); }
        }
    }
}
