/*
 * Tells whether a method contains an acquisition-on step for any of the given channel symbols. It
 * scans every symbol step the method returns and matches on the step's symbol name and on that
 * symbol's parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public static class IBaseMethodExtensions
    {
        /// <summary>
        /// Is any of specified channels is used by its own AcqOn step or not.
        /// </summary>
        public static bool IsAnyChannelUsed(this IBaseMethod baseMethod, IEnumerable<ISymbol> channels)
        {
            if (baseMethod == null)
                throw new ArgumentNullException("baseMethod");

            if (channels == null)
                throw new ArgumentNullException("channels");

            // The match uses EqualsName, so any casing of "AcqOn" counts. Each step's symbol
            // parent is then looked up in channels with Enumerable.Contains. Any stops at the
            // first match, and an empty channels sequence yields false.
            return baseMethod.GetAllSymbolSteps().Any(step => step.Symbol.EqualsName("AcqOn") && channels.Contains(step.Symbol.Parent));
        }
    }
}
