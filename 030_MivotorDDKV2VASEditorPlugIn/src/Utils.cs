/*
 * Static helpers that read and change the method script by walking its stages, time steps and
 * symbol steps. They find every step bound to a symbol, test whether a device child has any step,
 * remove all steps of given symbols, and list a symbol's UDP_ command children. Removal only acts
 * while the edit method's device-view session is open.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VAS.EditorPlugIn;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.DDK.V2.VAS.EditorPlugIn
{
    class Utils
    {
        /// <summary>
        /// Null symbols and symbols without a name are skipped; each remaining one is removed by
        /// its path.
        /// </summary>
        internal static void ScriptRemoveSymbols(IEditMethod editMethod, IEnumerable<ISymbol> symbols)
        {
            foreach (var symbol in symbols)
            {
                if (symbol != null && !string.IsNullOrEmpty(symbol.Name))
                {
                    Utils.ScriptRemoveSymbols(editMethod, symbol.Path);
                }
            }
        }

        /// <summary>
        /// Despite its name, symbolName is resolved as a path, the same way ScriptGetAllSymbolSteps
        /// resolves it. Steps already flagged Removed are skipped.
        /// </summary>
        internal static void ScriptRemoveSymbols(IEditMethod editMethod, string symbolName)
        {
            if (editMethod != null && editMethod.IsDeviceViewSessionOpen)
            {
                foreach (var step in ScriptGetAllSymbolSteps(editMethod, symbolName))
                {
                    if (!step.Removed)
                    {
                        step.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the path through the symbol table and matches steps by reference to that
        /// symbol. Results come back in time-step order, and the list is empty when there is no
        /// match.
        /// </summary>
        internal static  List<ISymbolStep> ScriptGetAllSymbolSteps(IEditMethod editMethod, string symbolNamePath)
        {
            var symbol = editMethod.SymbolTable.Child(symbolNamePath);
            IEnumerable<ITimeStep> timeSteps = editMethod.Stages.GetAllTimeSteps();
            var symbolSteps = new List<ISymbolStep>();
            foreach (ITimeStep step in timeSteps)
            {
                foreach (var symbolStep in step.SymbolSteps)
                {
                    if (symbolStep.Symbol == symbol)
                    {
                        symbolSteps.Add(symbolStep);
                    }
                }
            }
            return symbolSteps;
        }

        /// <summary>
        /// Returns false when the device has no child of that name. Otherwise it stops at the first
        /// step whose symbol path equals the child's path under an invariant-culture comparison.
        /// </summary>
        internal static bool HasMethodSteps(ISymbol device, string propertyName, IEditMethod editMethod)
        {
            var symbol = device.Child(propertyName);
            if (symbol != null)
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

        internal static bool HasChildrenUDPCommands(ISymbol symbol)
        {
            return GetUdpCommands(symbol).Any();
        }

        /// <summary>
        /// Null symbols are ignored; the result is true as soon as one symbol has initial steps in
        /// the method.
        /// </summary>
        internal static bool HasAnyInitialStep(IEditMethod editMethod, IEnumerable<ISymbol> symbols)
        {
            return symbols.Where(symbol => symbol != null).
                           Any(symbol => editMethod.Queries.HasInitialSteps(symbol));
        }

        /// <summary>
        /// Keeps only command children whose names start with UDP_; the framing commands are
        /// included.
        /// </summary>
        internal static IEnumerable<ICommand> GetUdpCommands(ISymbol symbol)
        {
            return symbol.Children.OfType<ICommand>().
                                  Where(child => child.Name.StartsWith("UDP_"));
        }
    }
}
