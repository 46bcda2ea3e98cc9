/*
 * Checks one numeric setting against a single-value rule and shows a constraint error on that
 * setting when the rule fails. The constructor subscribes to the setting's validation and
 * active-changed events, and each event re-runs CheckConstraints. CheckConstraints first clears
 * the error, then flags it only if the node is active, its value passed validation, has a value,
 * and the rule rejects it. SetConstraint replaces the rule and message and checks again at once.
 * SetExternallyControlled removes both subscriptions, so the checker only runs when an owner such
 * as PriorityConstraintChecker calls CheckConstraints.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class ConstantValueConstraintChecker : IValueConstraintChecker
    {
        #region Fields

        private ISmartXValueNode m_Node;
        /// <summary>
        /// The default rule rejects every value, so until SetConstraint is called, an active, valid
        /// node that has a value is flagged with the default message below.
        /// </summary>
        private ConstantValueConstraint m_Constraint = AlwaysFail();
        private string m_ErrorMessage = "Please specify a constraint";

        #endregion

        #region Constructors

        /// <exception cref="ArgumentNullException"><paramref name="node"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="node"/> is not a numerical setting.</exception>
        public ConstantValueConstraintChecker(ISmartXValueNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            // The Value property reads the node's value with an "as" cast to INumericSymbolValue,
            // so this check guarantees that cast never yields null.
            if (!(node.Value is INumericSymbolValue))
                throw new ArgumentException("Must be a numerical setting", "node");

            m_Node = node;

            // Severity is set before AttachNodes, because AttachNodes runs the first check and
            // that check passes Severity to SetError.
            Severity = ConstraintErrorSeverity.Error;

            // Subscribes to both events and runs a first check against the always-failing default
            // rule.
            AttachNodes();
        }

        #endregion

        #region Methods

        private static ConstantValueConstraint AlwaysFail()
        {
            return val => false;
        }

        /// <summary>
        /// The comparison is strict: with constant 0, a value of 0 fails and 0.1 passes.
        /// </summary>
        public static ConstantValueConstraint ValGreaterThan(double constant)
        {
            return val => val > constant;
        }

        /// <exception cref="ArgumentNullException"><paramref name="constraint"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="errorMessage"/> is <c>null</c> or <see cref="String.Empty"/>.</exception>
        public void SetConstraint(ConstantValueConstraint constraint, string errorMessage)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            if (String.IsNullOrEmpty(errorMessage))
                throw new ArgumentException("Must not be null or empty", "errorMessage");

            m_Constraint = constraint;
            m_ErrorMessage = errorMessage;

            // Re-evaluates at once, so an error left by the previous rule or the default rule is
            // replaced immediately.
            CheckConstraints();
        }

        #region IValueConstraintChecker Members

        /// <summary>
        /// Gets or sets the severity <see cref="ConstraintErrorSeverity"/> of error.
        /// </summary>
        public ConstraintErrorSeverity Severity { get; set; }

        public ConstantValueConstraint Constraint
        {
            get { return m_Constraint; }
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
        }

        public INumericSymbolValue Value
        {
            get { return m_Node.Value as INumericSymbolValue; }
        }

        public ISmartXValueNode Node
        {
            get { return m_Node; }
        }

        /// <summary>
        /// Attaches appropriate nodes to monitor
        /// </summary>
        private void AttachNodes()
        {
            Value.OnValidation += Value_OnValidation;
            Node.ActiveChanged += Node_ActiveChanged;
            CheckConstraints();
        }

        /// <summary>
        /// Clears appropriate nodes monitoring and error flags
        /// </summary>
        private void DetachNodes()
        {
            Value.OnValidation -= Value_OnValidation;
            Node.ActiveChanged -= Node_ActiveChanged;
            ResetConstraints();
        }

        private void Node_ActiveChanged(object sender, System.EventArgs e)
        {
            CheckConstraints();
        }

        private void Value_OnValidation(object sender, ValidationEventArgs e)
        {
            CheckConstraints();
        }

        /// <summary>
        /// After this call, events no longer trigger checks and the error is cleared; results
        /// change only when CheckConstraints is called explicitly.
        /// </summary>
        public void SetExternallyControlled()
        {
            DetachNodes();
        }

        public IEnumerable<ISmartXValueNode> GetNodes()
        {
            yield return m_Node;
        }

        public bool CheckConstraints()
        {
            // The error is cleared before the early returns, so an error from an earlier check
            // never survives a skipped check.
            ResetConstraints();

            if (!Node.Active)
                return true;

            // When validation already failed, no constraint error is added, so only the validation
            // error is shown.
            if (Value.ValidationState.Failed)
                return true;

            if (!Value.Value.HasValue)
                return true;

            // The rule sees the raw double only after the node is known to be active, valid and
            // non-empty.
            if (!m_Constraint(Value.Value.Value))
            {
                Value.ConstraintError.SetError(m_ErrorMessage, Severity);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes all errors indications for all nodes related to this instance
        /// </summary>
        private void ResetConstraints()
        {
            Value.ConstraintError.ResetError();
        }
        #endregion

        #endregion
    }
}
