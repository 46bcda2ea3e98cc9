/*
 * Gathers symbol values and constraints over them and reruns the checks whenever any registered
 * symbol raises OnValidation. Each run clears every symbol's constraint error, then evaluates
 * constraints in the order they were added and stops at the first failure. Only the symbols that
 * failing constraint used get its message. A constraint sees either all symbols or a subset chosen
 * by index into the order of AddSymbolValue calls. Clear and ClearSymbols unhook the validation
 * handlers.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
    public class SymbolValueConstraintChecker
    {
        private class ConstraintStorageItem
        {
            public SymbolValueConstraint Constraint { get; private set; }
            /// <summary>
            /// Indices into m_SymbolValues, in the order the constraint receives them; null means
            /// the constraint gets the full list.
            /// </summary>
            public IEnumerable<int> UsedValues { get; private set; }
            public object Hint { get; private set; }

            public ConstraintStorageItem(SymbolValueConstraint constraint, IEnumerable<int> usedValues, object hint)
            {
                Constraint = constraint;
                UsedValues = usedValues;
                Hint = hint;
            }
        }

        protected IList<ISymbolValue> m_SymbolValues;
        private List<ConstraintStorageItem> m_Constraints;

        public SymbolValueConstraintChecker()
        {
            m_SymbolValues = new List<ISymbolValue>();
            m_Constraints = new List<ConstraintStorageItem>();
            CheckOnAddConstraint = false;
        }

        /// <summary>
        /// When true, the one-argument AddConstraint runs a full Check that resets all errors,
        /// while the three-argument overload checks only the new item; the two-argument overload
        /// never checks.
        /// </summary>
        public bool CheckOnAddConstraint { get; set; }
        public int SymbolValueCount { get { return m_SymbolValues.Count; } }

        public void AddSymbolValue(ISymbolValue symbolValue)
        {
            if (symbolValue == null)
                throw new ArgumentNullException("symbolValue");

            m_SymbolValues.Add(symbolValue);
            // Because of this subscription, validating any single symbol rechecks every
            // constraint; ClearSymbols removes it again.
            symbolValue.OnValidation += SymbolValue_OnValidation;
        }
      
        public void AddConstraint(SymbolValueConstraint constraint)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            m_Constraints.Add(new ConstraintStorageItem(constraint, null, null));
            if (CheckOnAddConstraint)
            {
                Check();
            }
        }

        public void AddConstraint(SymbolValueConstraint constraint, IEnumerable<int> usedValues)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            m_Constraints.Add(new ConstraintStorageItem(constraint, usedValues, null));
        }

        public void AddConstraint(SymbolValueConstraint constraint, IEnumerable<int> usedValues, object hint)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            var constraintItem = new ConstraintStorageItem(constraint, usedValues, hint);
            m_Constraints.Add(constraintItem);
            if (CheckOnAddConstraint)
            {
                CheckConstraint(constraintItem);
            }
        }

        public virtual void Clear()
        {
            ClearSymbols();
            m_Constraints.Clear();
        }

        public void ClearSymbols()
        {
            foreach (var sym in m_SymbolValues)
            {
                if (sym != null)
                {
                    sym.OnValidation -= SymbolValue_OnValidation;
                }
            }
            m_SymbolValues.Clear();
        }

        public virtual bool Check()
        {
            foreach (var symbol in m_SymbolValues)
            {
                if (symbol != null)
                {
                    symbol.ConstraintError.ResetError();
                }
            }
            foreach (var constraintItem in m_Constraints)
            {
                if (!CheckConstraint(constraintItem))
                {
                    // Stopping here leaves later constraints unevaluated and their symbols with
                    // cleared errors, so at most one constraint's message shows at a time.
                    return false;
                }
            }
            return true;
        }

        protected void SymbolValue_OnValidation(object sender, ValidationEventArgs e)
        {
            Check();
        }

        private bool CheckConstraint(ConstraintStorageItem constraintItem)
        {
            bool arrangeOk = true;
            var symbolValuesArranged = m_SymbolValues;
            // Example: with symbols [A, B, C], UsedValues {2, 0} yields [C, A]; an index of 3 or
            // more marks the arrangement bad, and the constraint is skipped and counted as passed.
            if (constraintItem.UsedValues != null)
            {
                symbolValuesArranged = new List<ISymbolValue>();

                foreach (int index in constraintItem.UsedValues)
                {
                    if (index >= m_SymbolValues.Count)
                    {
                        arrangeOk = false;
                        break;
                    }

                    symbolValuesArranged.Add(m_SymbolValues[index]);
                }
            }

            foreach (var symbol in symbolValuesArranged)
            {
                // A null among the selected symbols also skips the constraint and counts it as
                // passed.
                if (symbol == null)
                {
                    // skip checking, used symbol missing
                    arrangeOk = false;
                    break;
                }
            }

            // The stored hint is passed unchanged to the predicate; on failure every symbol the
            // constraint saw receives its error message.
            if (arrangeOk && !constraintItem.Constraint.CheckConstraint(symbolValuesArranged, constraintItem.Hint))
            {
                foreach (var symbol in symbolValuesArranged)
                {
                    symbol.ConstraintError.SetError(constraintItem.Constraint.ErrorMessage);
                }
                return false;
            }
            return true;
        }     
    }
}
