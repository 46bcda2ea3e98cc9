/*
 * Checks a rule over two numeric settings and shows the same error on both when it fails. The
 * constructor subscribes to both values' validation events and both nodes' active-changed events,
 * and each event re-runs CheckConstraints. CheckConstraints clears both errors. It returns true if
 * either node is inactive, either value failed validation or either value is empty. Otherwise it
 * applies the rule to the two doubles. The static factories build rules with a margin.
 * SetExternallyControlled removes all four subscriptions so that PriorityConstraintChecker can
 * decide the order of checks.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    public class ValueConstraintChecker : IValueConstraintChecker
    {
        #region Fields

        private ISmartXValueNode m_Node1;
        private ISmartXValueNode m_Node2;
        /// <summary>
        /// Rejects every pair until SetConstraint is called, so two active, valid, non-empty values
        /// show the default message.
        /// </summary>
        private ValueConstraint m_Constraint = AlwaysFail();
        private string m_ErrorMessage = "Please specify a constraint";

        #endregion

        #region Constructors

        /// <exception cref="ArgumentNullException"><paramref name="node1"/> or <paramref name="node2"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="node1"/> or <paramref name="node2"/> is not a numerical setting.</exception>
        public ValueConstraintChecker(ISmartXValueNode node1, ISmartXValueNode node2)
        {
            if (node1 == null)
                throw new ArgumentNullException("node1");

            if (node2 == null)
                throw new ArgumentNullException("node2");

            // Value1 and Value2 use "as" casts that rely on these two type checks.
            if (!(node1.Value is INumericSymbolValue))
                throw new ArgumentException("Must be a numerical setting", "node1");

            if (!(node2.Value is INumericSymbolValue))
                throw new ArgumentException("Must be a numerical setting", "node2");

            m_Node1 = node1;
            m_Node2 = node2;

            Severity = ConstraintErrorSeverity.Error;

            // Severity is already set here because AttachNodes ends with a check that uses it.
            AttachNodes();
        }

        #endregion

        #region Methods

        private static ValueConstraint AlwaysFail()
        {
            return (val1, val2) => false;
        }

        public static ValueConstraint Val1GreaterThanVal2(double minDiff)
        {
            // With minDiff 2 and val2 10, val1 must be greater than 12.
            return (val1, val2) => val1 > val2 + minDiff;
        }

        public static ValueConstraint Val1GreaterEqualVal2(double minDiff)
        {
            // With minDiff 2 and val2 10, val1 must be at least 12.
            return (val1, val2) => val1 >= val2 + minDiff;
        }

        public static ValueConstraint Val1LowerThanVal2(double minDiff)
        {
            // With minDiff 2 and val2 10, val1 must be below 8; with minDiff 0 this is plain val1
            // < val2.
            return (val1, val2) => val1 < val2 - minDiff;
        }

        public static ValueConstraint Val1LowerEqualVal2(double minDiff)
        {
            // With minDiff 0, equal values pass; PriorityConstraintChecker uses this to allow the
            // nominal value to equal either limit.
            return (val1, val2) => val1 <= val2 - minDiff;
        }

        /// <exception cref="ArgumentNullException"><paramref name="constraint"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="errorMessage"/> is <c>null</c> or <see cref="String.Empty"/>.</exception>
        public void SetConstraint(ValueConstraint constraint, string errorMessage)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            if (String.IsNullOrEmpty(errorMessage))
                throw new ArgumentException("Must not be null or empty", "errorMessage");

            m_Constraint = constraint;
            m_ErrorMessage = errorMessage;

            // Re-evaluates at once with the new rule and message.
            CheckConstraints();
        }

        #region IValueConstraintChecker Members

        /// <summary>
        /// Gets or sets the severity <see cref="ConstraintErrorSeverity"/> of error.
        /// </summary>
        public ConstraintErrorSeverity Severity { get; set; }

        public ValueConstraint Constraint
        {
            get { return m_Constraint; }
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
        }

        public INumericSymbolValue Value1
        {
            get { return m_Node1.Value as INumericSymbolValue; }
        }

        public INumericSymbolValue Value2
        {
            get { return m_Node2.Value as INumericSymbolValue; }
        }

        public ISmartXValueNode Node1
        {
            get { return m_Node1; }
        }

        public ISmartXValueNode Node2
        {
            get { return m_Node2; }
        }

        /// <summary>
        /// Attaches appropriate nodes to monitor
        /// </summary>
        private void AttachNodes()
        {
            // If the same node is passed as both node1 and node2, every handler is subscribed
            // twice, so each event runs the check twice.
            Value1.OnValidation += Value_OnValidation;
            Value2.OnValidation += Value_OnValidation;
            Node1.ActiveChanged += Node_ActiveChanged;
            Node2.ActiveChanged += Node_ActiveChanged;
            CheckConstraints();
        }

        /// <summary>
        /// Clears appropriate nodes monitoring and error flags
        /// </summary>
        private void DetachNodes()
        {
            Value1.OnValidation -= Value_OnValidation;
            Value2.OnValidation -= Value_OnValidation;
            Node1.ActiveChanged -= Node_ActiveChanged;
            Node2.ActiveChanged -= Node_ActiveChanged;
            ResetConstraints();
        }

        private void Node_ActiveChanged(object sender, EventArgs e)
        {
            CheckConstraints();
        }

        private void Value_OnValidation(object sender, ValidationEventArgs e)
        {
            CheckConstraints();
        }

        /// <summary>
        /// Afterwards, only explicit CheckConstraints calls evaluate the rule, and both errors
        /// start cleared.
        /// </summary>
        public void SetExternallyControlled()
        {
            DetachNodes();
        }

        /// <summary>
        /// Yields node1 then node2. PriorityConstraintChecker uses these to decide which nodes to
        /// monitor.
        /// </summary>
        public IEnumerable<ISmartXValueNode> GetNodes()
        {
            yield return m_Node1;
            yield return m_Node2;
        }

        public bool CheckConstraints()
        {
            // Both errors are cleared before the early returns, so a skipped check leaves neither
            // value flagged.
            ResetConstraints();

            // One inactive node is enough to skip the rule.
            if (!Node1.Active || !Node2.Active)
                return true;

            if (Value1.ValidationState.Failed || Value2.ValidationState.Failed)
                return true;

            // The rule runs only when both values are present.
            if (!Value1.Value.HasValue || !Value2.Value.HasValue)
                return true;

            if (!m_Constraint(Value1.Value.Value, Value2.Value.Value))
            {
                // Both values are flagged with the same message and severity, since the rule
                // cannot tell which one is wrong.
                Value1.ConstraintError.SetError(m_ErrorMessage, Severity);
                Value2.ConstraintError.SetError(m_ErrorMessage, Severity);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes all errors indications for all nodes related to this instance
        /// </summary>
        private void ResetConstraints()
        {
            Value1.ConstraintError.ResetError();
            Value2.ConstraintError.ResetError();
        }
        #endregion

        #endregion
    }
}
