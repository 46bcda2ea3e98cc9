/*
 * Checks one rule over a group of numeric values and shows the same error on every value in the
 * group when the rule fails. Each value's validation event re-runs Check. Check clears all errors
 * and returns early if any value failed validation or is empty. Otherwise it applies the rule and,
 * only when the rule passes, calls the next checker in the chain. Setting
 * PreviousConstraintChecker turns off this checker's own event hooks, so only the first checker in
 * a chain reacts to events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class MultiConstraintChecker : ICascadableConstraintChecker
    {
        #region Fields

        /// <summary>
        /// The sequence is enumerated again on every hook, unhook and check, so it must give the
        /// same values each time it is enumerated.
        /// </summary>
        private IEnumerable<INumericSymbolValue> m_Values;
        private MultiConstraint m_Constraint;
        private string m_ErrorMessage;
        private ICascadableConstraintChecker m_Next;
        private ICascadableConstraintChecker m_Previous;
        #endregion

        #region Constructors

        /// <exception cref="ArgumentNullException"><paramref name="values"/> is <c>null</c>.</exception>
        public MultiConstraintChecker(IEnumerable<INumericSymbolValue> values)
        {
            if (values == null)
                throw new ArgumentNullException("values");

            m_Values = values;

            // This runs Check before any hooks exist. With the always-failing rule, if every value
            // is valid and non-empty, each one gets the default message until SetConstraint is
            // called again.
            SetConstraint(AlwaysFail(), "Please specify a constraint");

            HookValueValidation();
        }

        #endregion

        #region Methods

        private static MultiConstraint AlwaysFail()
        {
            return values => false;
        }

        public static MultiConstraint SumIsLowerThanConstant(double constant)
        {
            // Passes when the sum is at most the constant. With constant 100, the values 40 and 60
            // pass, while 40 and 61 fail.
            return values => values.Sum() <= constant;
        }

        /// <exception cref="ArgumentNullException"><paramref name="constraint"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="errorMessage"/> is <c>null</c> or <see cref="String.Empty"/>.</exception>
        public void SetConstraint(MultiConstraint constraint, string errorMessage)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            if (String.IsNullOrEmpty(errorMessage))
                throw new ArgumentException("Must not be null or empty", "errorMessage");

            m_Constraint = constraint;
            m_ErrorMessage = errorMessage;

            Check();
        }

        public MultiConstraint Constraint
        {
            get { return m_Constraint; }
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
        }

        private void Value_OnValidation(object sender, ValidationEventArgs e)
        {
            Check();
        }

        /// <summary>
        /// Null values are skipped here, but Check returns before the rule runs if any value is
        /// empty, so the rule always sees every value.
        /// </summary>
        private IEnumerable<double> GetDoubleValues()
        {
            foreach (var value in m_Values)
            {
                if (value.Value != null)
                    yield return value.Value.Value;
            }
        }

        private void HookValueValidation()
        {
            foreach (var value in m_Values)
                value.OnValidation += Value_OnValidation;
        }

        private void UnhookValueValidation()
        {
            foreach (var value in m_Values)
                value.OnValidation -= Value_OnValidation;
        }

        #region ICascadableConstraintChecker Members

        public void Check()
        {
            foreach (var value in m_Values)
                value.ConstraintError.ResetError();
            
            // This early return happens after the reset, so the group shows no constraint error
            // and the next checker is not run.
            if (m_Values.Any(value => value.ValidationState.Failed || !value.Value.HasValue))
                return;
            
            if (!m_Constraint(GetDoubleValues()))
            {
                foreach (var value in m_Values)
                    value.ConstraintError.SetError(m_ErrorMessage);

                return;
            }

            // A failing rule ends the chain, so later checkers run only when every earlier checker
            // in the chain passed.
            if (m_Next != null)
                m_Next.Check();
        }

        public ICascadableConstraintChecker NextConstraintChecker
        {
            get { return m_Next; }
            set { m_Next = value; }
        }

        public ICascadableConstraintChecker PreviousConstraintChecker
        {
            get { return m_Previous; }
            set
            {
                // Going from null to a checker unhooks this instance, and going from a checker
                // back to null re-hooks it. Replacing one non-null checker with another leaves the
                // hooks as they are.
                if (!ReferenceEquals(m_Previous, value))
                {
                    if (m_Previous == null)
                        UnhookValueValidation(); //unhook if assigning

                    m_Previous = value;

                    if (m_Previous == null)
                        HookValueValidation();  //re-hook if removing
                }
            }
        }
        #endregion

        #endregion
    }
}
