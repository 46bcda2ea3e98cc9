using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// Pairs a solvent struct symbol with its settings node. The node stays null when the
    /// single-argument constructor is used, until a caller assigns it.
    /// </summary>
    public class SolventDescription
    {
        public SolventDescription(IStruct symbol, ISmartXValueNode settingsNode)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            if (settingsNode == null)
                throw new ArgumentNullException("settingsNode");

            Symbol = symbol;
            SettingsNode = settingsNode;
        }

        /// <summary>
        /// Used by the factory methods below, which create symbols only. SettingsNode is assigned
        /// later by the owner.
        /// </summary>
        public SolventDescription(IStruct symbol)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");

            Symbol = symbol;
        }

        public IStruct Symbol { get; set; }

        public INumericProperty SolventProperty
        {
            get
            {
                // DefaultSetProperty is preferred over DefaultGetProperty. The result is null if
                // neither exists or the chosen one is not numeric.
                if (Symbol.DefaultSetProperty != null)
                    return Symbol.DefaultSetProperty as INumericProperty;
                if (Symbol.DefaultGetProperty != null)
                    return Symbol.DefaultGetProperty as INumericProperty;
                return null;
            }
        }

        public ISmartXValueNode SettingsNode { get; set; }

        #region helper methods

        /// <summary>
        /// Compares two SolventDescription instances.
        /// instances are compared by their name (symbol name):
        /// </summary>
        /// <param name="first">first SolventDescription</param>
        /// <param name="second">second SolventDescription</param>
        /// <returns>less than 0, 0 or greater than 0
        /// depending if the first name string (symbol name) is less than, 
        /// equal to or greater than the second the other one.
        /// Comparison is case sensitive (invariant culture)</returns>
        public static int Compare(SolventDescription first, SolventDescription second)
        {
            // Suitable as a Comparison<T> for List.Sort. Neither argument nor its Symbol may be
            // null.
            return StringComparer.InvariantCulture.Compare(first.Symbol.Name, second.Symbol.Name);
        }

        /// <summary>
        /// Creates solvent descriptions for each solvent property of a device
        /// and appends them to a list.
        /// Only symbol, but no nodes, will be created.
        /// </summary>
        /// <param name="device">device symbol owner of all solvent properties</param>
        /// <param name="writableSymbolsOnly">if false, read only symbols are also returned</param>
        public static IEnumerable<SolventDescription> CreateDescriptionsFromDevice(ISymbol device, bool writableSymbolsOnly)
        {
            // Because this is an iterator, the null check and the helper call run on first
            // enumeration, not at the call itself.
            if (device == null)
                throw new ArgumentNullException("device");

            foreach (IStruct solventSymbol in DeviceHelper.GenericPump.GetSolventSymbols(device, writableSymbolsOnly))
            {
                SolventDescription descriptions = new SolventDescription(solventSymbol);
                yield return descriptions;
            }
        }

        /// <summary>
        /// Creates the read only solvent description if the pump has a read only solvent available.
        /// </summary>
        public static SolventDescription CreateReadyOnlyDescriptionFromDevice(ISymbol device)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            // Returns the first read-only solvent among all solvents, or null when the pump has
            // none.
            foreach (IStruct solventSymbol in DeviceHelper.GenericPump.GetSolventSymbols(device, false))
            {
                if (DeviceHelper.GenericPump.IsReadOnly(solventSymbol))
                    return new SolventDescription(solventSymbol);
            }
            return null;
        }

        #endregion
    }
}
