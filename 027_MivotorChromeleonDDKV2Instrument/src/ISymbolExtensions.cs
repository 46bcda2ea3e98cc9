/*
 * Compares a symbol's name to a given string with an invariant-culture, case-insensitive
 * comparison. Both arguments are checked first.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public static class ISymbolExtensions
    {
        public static bool EqualsName(this ISymbol symbol, string name)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");

            if (String.IsNullOrEmpty(name))
                throw new StringNullOrEmptyException("name");

            // With this comparison, "acqon" and "AcqOn" compare equal.
            return symbol.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
