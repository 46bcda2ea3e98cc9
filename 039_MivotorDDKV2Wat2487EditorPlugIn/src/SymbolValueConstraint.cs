/*
 * Pairs a predicate over a list of symbol values and a hint object with the message to report when
 * that predicate returns false.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.Wat2487.EditorPlugIn
{
    public class SymbolValueConstraint
    {
        private Func<IList<ISymbolValue>, object, bool> m_Condition;
        private string m_ErrorMessage;

        public SymbolValueConstraint(Func<IList<ISymbolValue>, object, bool> condition, string errorMessage)
        {
            if (condition == null)
                throw new ArgumentNullException("condition");

            m_Condition = condition;
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
            // Null or empty messages are rejected, so a failing constraint always has text to set;
            // the constructor goes through this setter too.
            set { if (String.IsNullOrEmpty(value)) throw new ArgumentNullException("value"); m_ErrorMessage = value; }
        }

        public virtual bool CheckConstraint(IList<ISymbolValue> funcParams, object hint)
        {
            return m_Condition(funcParams, hint);
        }
    }
}
