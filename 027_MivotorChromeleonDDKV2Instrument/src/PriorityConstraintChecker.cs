/*
 * Runs a list of value checkers in the order they were added and shows only the first rule that
 * fails. Add subscribes once to each distinct node used by a checker and then makes the checker
 * externally controlled, so the checker stops reacting to events itself. On any validation or
 * active change of a monitored node, every monitored node's constraint error is cleared and the
 * checkers run in order until one returns false.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    #region PriorityConstraintChecker class

    public class PriorityConstraintChecker
    {
        #region Fields

        /// <summary>
        /// The order of this list is the priority order: earlier checkers win.
        /// </summary>
        private List<IValueConstraintChecker> m_ConstraintCheckList = new List<IValueConstraintChecker>();
        /// <summary>
        /// A node shared by several checkers is subscribed to only once, so each event runs the
        /// sequence once.
        /// </summary>
        private HashSet<ISmartXValueNode> m_NodesToMonitor = new HashSet<ISmartXValueNode>();

        #endregion

        #region Constructors

        public PriorityConstraintChecker()
        {
        }

        #endregion

        #region Methods

        /// <returns>A <see cref="PriorityConstraintChecker"/> containing 3 SmartX constraints for minimum, maximum and nominal limits values.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="lowerLimit"/> or <paramref name="upperLimit"/> or <paramref name="nominalLimit"/> is <c>null</c>.</exception>
        public static PriorityConstraintChecker CreateMinimumMaximumNominalConstraint(ISmartXValueNode lowerLimit, ISmartXValueNode upperLimit, ISmartXValueNode nominalLimit)
        {
            // The factory sets three rules in this order: lower < upper, lower ≤ nominal, and
            // nominal ≤ upper. With lower 1, upper 5 and nominal 5, all three pass. With lower 5
            // and upper 5, the first rule fails and only LimitsOutOfRange is shown. A null node
            // makes the ValueConstraintChecker constructor throw. Each Add clears its checker's
            // errors, so the returned instance shows no errors until a node raises an event.
            var constraintChecker = new PriorityConstraintChecker();

            var valLowerLimitUpperLimit = new ValueConstraintChecker(lowerLimit, upperLimit);
            valLowerLimitUpperLimit.SetConstraint(ValueConstraintChecker.Val1LowerThanVal2(0), Resources.LimitsOutOfRange);

            var valLowerLimitNominalLimit = new ValueConstraintChecker(lowerLimit, nominalLimit);
            valLowerLimitNominalLimit.SetConstraint(ValueConstraintChecker.Val1LowerEqualVal2(0), Resources.NominalValueOutOfLimits);

            var valNominalLimitUpperLimit = new ValueConstraintChecker(nominalLimit, upperLimit);
            valNominalLimitUpperLimit.SetConstraint(ValueConstraintChecker.Val1LowerEqualVal2(0), Resources.NominalValueOutOfLimits);

            constraintChecker.Add(valLowerLimitUpperLimit);
            constraintChecker.Add(valLowerLimitNominalLimit);
            constraintChecker.Add(valNominalLimitUpperLimit);

            return constraintChecker;
        }

        public void Add(IValueConstraintChecker checker)
        {
            if (checker == null)
                throw new ArgumentNullException("checker");

            foreach (var node in checker.GetNodes())
            {
                if (!m_NodesToMonitor.Contains(node))
                {
                    m_NodesToMonitor.Add(node);
                    node.ActiveChanged += Node_ActiveChanged;

                    var numValue = node.Value as INumericSymbolValue;

                    // A node without a numeric value is only watched for active changes.
                    if(numValue != null)
                        numValue.OnValidation += Value_OnValidation;
                }
            }

            // Detaching here also clears the checker's errors, so the checker's own earlier checks
            // leave nothing behind.
            checker.SetExternallyControlled();
            m_ConstraintCheckList.Add(checker);
        }

        public void AddRange(IEnumerable<ValueConstraintChecker> checkerList)
        {
            if (checkerList == null)
                throw new ArgumentNullException("checkerList");

            foreach (var checker in checkerList)
                Add(checker);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// The cast to ISupportConstraintError throws InvalidCastException if a monitored node's
        /// value lacks that interface. The loop returns at the first failure, so later rules are
        /// not evaluated and keep the errors cleared above.
        /// </summary>
        private void Value_OnValidation(object sender, ValidationEventArgs e)
        {
            /* Reset earlier errors for all controls
             * for the errors are displayed one rule is after another in order to be controlled. */
            foreach (var node in m_NodesToMonitor)
            {
                ((ISupportConstraintError)node.Value).ConstraintError.ResetError();
            }

            foreach (var checker in m_ConstraintCheckList)
            {
                if (!checker.CheckConstraints())
                    return;
            }
        }

        /// <summary>
        /// Uses the same reset-then-ordered-check sequence as the validation handler, so activating
        /// or deactivating a node re-evaluates all rules.
        /// </summary>
        private void Node_ActiveChanged(object sender, EventArgs e)
        {
            /* Reset earlier errors for all controls
             * for the errors are displayed one rule is after another in order to be controlled. */
            foreach (var node in m_NodesToMonitor)
            {
                ((ISupportConstraintError)node.Value).ConstraintError.ResetError();
            }

            foreach (var checker in m_ConstraintCheckList)
            {
                if (!checker.CheckConstraints())
                    return;
            }

        }

        #endregion
    }
    #endregion
}
