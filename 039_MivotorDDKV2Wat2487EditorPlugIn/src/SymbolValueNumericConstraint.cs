/*
 * Constraint over numeric symbol values. It reads each symbol's nullable value into a list of
 * doubles and hands that list to a numeric condition; if any value is missing, the constraint
 * passes without evaluating. The base predicate is StaticCheckFunction, which forwards to the hint
 * when the hint is itself a numeric constraint and returns true for any other hint. The Binary
 * helpers are ready-made conditions that compare the first two values.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
    public class SymbolValueNumericConstraint : SymbolValueConstraint
    {
        private Func<IList<double>, object, bool> m_NumericCondition;

        public SymbolValueNumericConstraint(Func<IList<double>, object, bool> condition, string errorMessage) 
            : base(StaticCheckFunction, errorMessage)
        {
            m_NumericCondition = condition;
        }

        public override bool CheckConstraint(IList<ISymbolValue> funcParams, object hint)
        {
            bool doCheck = true;
            var values = new List<double>();
            foreach (ISymbolValue symbol in funcParams)
            {
                var rsym = symbol as INumericSymbolValue;
                // An empty value on any symbol makes the whole constraint pass, so incomplete
                // input is not flagged as a violation.
                if (rsym.Value == null || !rsym.Value.HasValue)
                {
                    doCheck = false;// skip the constraint, empty symbol
                    break;
                }
                values.Add(rsym.Value.Value);
            }
            return !doCheck || m_NumericCondition(values, hint);
        }

        internal static bool StaticCheckFunction(IList<ISymbolValue> funcParams, object hint)
        {
            return !(hint is SymbolValueNumericConstraint) || (hint as SymbolValueNumericConstraint).CheckConstraint(funcParams, hint);
        }

        /// <summary>
        /// These helpers read only indices 0 and 1, so they need at least two values. Example: with
        /// [2, 5], FirstLower is true and FirstNotLower is false; with [5, 5], FirstLowerEqual and
        /// FirstNotLower are true.
        /// </summary>
        public static bool BinaryFirstLower(IList<double> values, object hint)
        {
            return values[0] < values[1];
        }

        public static bool BinaryFirstLowerEqual(IList<double> values, object hint)
        {
            return values[0] <= values[1];
        }

        public static bool BinaryFirstNotLower(IList<double> values, object hint)
        {
            return values[0] >= values[1];
        }
    }
}
