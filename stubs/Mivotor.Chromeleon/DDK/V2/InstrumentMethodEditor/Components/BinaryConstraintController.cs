// Stand-in for the host kit's controller of rules between two property values of a page (V2 editor components).
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    public class BinaryConstraintController
    {
        /// <summary>The first value lower than the second.</summary>
        public static bool LowerThanConstraint(double first, double second)
        {
            return first < second;
        }

        private readonly PropertyStepTextController m_First;
        private readonly PropertyStepTextController m_Second;

        /// <summary>
        /// Whenever either value is written, the rules are checked in order on the pair (when both are
        /// set): the first that fails puts its message on both values; when all hold, both are cleared.
        /// </summary>
        public BinaryConstraintController(IEditorComponent component, ISymbol symbol, PropertyStepTextController first, PropertyStepTextController second)
        {
            m_First = first;
            m_Second = second;
            Constraints = new List<BinaryConstraint>();
            first.SymbolValue.OnValidation += (s, e) => Check();
            second.SymbolValue.OnValidation += (s, e) => Check();
        }

        public IList<BinaryConstraint> Constraints { get; private set; }

        private void Check()
        {
            double? first = m_First.ValueAsDouble, second = m_Second.ValueAsDouble;
            var failed = first.HasValue && second.HasValue ? Constraints.FirstOrDefault(c => !c.Check(first.Value, second.Value)) : null;
            foreach (var value in new[] { (SymbolValue)m_First.SymbolValue, (SymbolValue)m_Second.SymbolValue })
            {
                if (failed == null)
                    value.ConstraintError.ResetError();
                else
                    value.ConstraintError.SetError(failed.Message);
            }
        }
    }
}
