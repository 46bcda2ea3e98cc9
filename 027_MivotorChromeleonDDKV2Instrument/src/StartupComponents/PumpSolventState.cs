/*
 * Tracks a pump's solvent composition as one nullable percentage per solvent symbol and writes
 * that composition into a SmartX method as property steps. Each public Write method except
 * WriteCurrentSolventComposition builds a fresh value array in the same order as the solvent list.
 * It fills the array from settings or from an even split, then hands it to
 * ApplySolventComposition. That method sets the first read-only solvent to the remainder up to
 * 100, decides from the step type whether to write, and replaces the stored array. The stored
 * array is state shared across calls, so each write compares against whatever composition the
 * previous call on this instance left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    public class PumpSolventState
    {
        /// <summary>
        /// Throws on a null list. The list is kept by reference, and its count fixes the length of
        /// every value array built from it.
        /// </summary>
        public PumpSolventState(IList<IStruct> solvents)
        {
            if (solvents == null) throw new ArgumentNullException("solvents");

            m_Solvents = solvents;
            // Every solvent starts with a null value, so nothing counts as used until a
            // composition has been applied.
            m_SolventValues = CreateSolventValues();
        }

        /// <summary>
        /// Only solvents with a value above zero contribute, and each head is added once in order
        /// of first use. For example, values 40, 60 and 0 on heads 1, 1 and 2 give [1].
        /// </summary>
        public IList<int> GetUsedPumpHeads()
        {
            var result = new List<int>();
            foreach (var solventValue in m_SolventValues)
            {
                if (!solventValue.Value.HasValue)
                    continue;

                if (solventValue.Value.Value > 0)
                {
                    var pumpHead = MethodSolventValueHelper.PumpHeadOfSolvent(solventValue.Symbol);
                    if (!result.Contains(pumpHead))
                        result.Add(pumpHead);
                }
            }
            return result;
        }

        public IEnumerable<IStruct> GetUsedSolvents()
        {
            // The Value of each entry is read only when the result is enumerated, not when this
            // method is called.
            return m_SolventValues.Where(solventValue => solventValue.Value.HasValue && solventValue.Value.Value > 0)
                .Select(solventValue => solventValue.Symbol);
        }

        public void WriteFlushSystemComposition(FlushSystemSettings settings, IEditSmartXMethod method, ITimeStep timeStep)
        {
            var newValues = CreateSolventValues();

            foreach (var solventDesc in settings.SolventDescriptions)
            {
                // Settings entries are matched to values by reference identity of the symbol.
                // Solvents that no settings entry names keep a null value before the fixup.
                var solventValue = GetSolventValue(solventDesc.Symbol, newValues);
                if (solventValue.Symbol != null && !solventValue.IsReadOnly)
                    solventValue.Value = solventDesc.SettingsNode.ValueAsDouble.Value;
            }

            // Flush compositions are always applied as a Vertex, so the new values are written
            // even when nothing changed.
            ApplySolventComposition(method, timeStep, newValues, StepType.Vertex);
        }

        public void WriteApplicationSolventComposition(ApplicationSolventSettings settings, IEditSmartXMethod method,
            ITimeStep timeStep, StepType stepType)
        {
            var newValues = CreateSolventValues();

            foreach (var solventDesc in settings.SolventDescriptions)
            {
                var solventValue = GetSolventValue(solventDesc.Symbol, newValues);
                if (solventValue.Symbol != null && !solventValue.IsReadOnly)
                    solventValue.Value = solventDesc.SettingsNode.ValueAsDouble.Value;
            }

            ApplySolventComposition(method, timeStep, newValues, stepType);
        }

        public void WritePumpPurgeSolventComposition(IEditSmartXMethod method, ITimeStep timeStep, IEnumerable<IStruct> solvents)
        {
            var usedSolvents = new List<IStruct>(solvents);
            // The split is even across the listed solvents. Three solvents give 33.33 each, and an
            // empty list gives 0.
            var percentage = (usedSolvents.Count > 0) ? 100.0 / usedSolvents.Count : 0.0;
            var newValues = CreateSolventValues();

            foreach (var solventValue in newValues)
            {
                // Read-only solvents are set to 0 here, but FixupReadOnlyValue later replaces that
                // with the remainder. For editable A and B in the list plus read-only C, the
                // result is A=50, B=50, C=0.
                if (!solventValue.IsReadOnly && usedSolvents.Contains(solventValue.Symbol))
                    solventValue.Value = percentage;
                else
                    solventValue.Value = 0.0;
            }

            // A purge step is written only when the composition differs from the stored one.
            ApplySolventComposition(method, timeStep, newValues, StepType.OptionalStep);
        }

        public void WriteCurrentSolventComposition(IEditSmartXMethod method, ITimeStep timeStep)
        {
            // Writes one property step per editable solvent that has a value. The read-only
            // solvent is never written; its share is implied by the others.
            foreach (var solventValue in m_SolventValues)
            {
                if (!solventValue.IsValid || solventValue.IsReadOnly)
                    continue;

                if (solventValue.Value.HasValue)
                    method.AddPropertyStep(timeStep, solventValue.ValueProperty, solventValue.Value.Value);
            }
        }

        private SolventValue[] CreateSolventValues()
        {
            // Index order matches m_Solvents, which lets AnyValueChanged compare two arrays
            // position by position.
            var result = new SolventValue[m_Solvents.Count];
            for (int i = 0; i < m_Solvents.Count; i++)
            {
                result[i] = new SolventValue(m_Solvents[i]);
            }
            return result;
        }

        private void ApplySolventComposition(IEditSmartXMethod method, ITimeStep timeStep, SolventValue[] newValues, StepType stepType)
        {
            // The remainder must be computed before the comparison so the read-only entry takes
            // part in change detection.
            FixupReadOnlyValue(newValues);

            // Step: writes the old composition, swaps in the new one, then writes the new one,
            // giving two sets of steps in one time step. OptionalStep does the same only if a
            // value changed, and otherwise writes nothing. Vertex writes only the new composition.
            var anyChanged = AnyValueChanged(m_SolventValues, newValues);
            var writeValues = (stepType == StepType.Step) || (stepType == StepType.OptionalStep && anyChanged);
            if (writeValues)
                WriteCurrentSolventComposition(method, timeStep);

            m_SolventValues = newValues;

            if (writeValues || stepType == StepType.Vertex)
                WriteCurrentSolventComposition(method, timeStep);
        }

        /// <summary>
        /// Compares by index and assumes both lists have the same length. A null against 0 counts
        /// as a change.
        /// </summary>
        private static bool AnyValueChanged(IList<SolventValue> a, IList<SolventValue> b)
        {
            for (int i = 0; i < a.Count; ++i)
            {
                if (a[i].Value != b[i].Value)
                    return true;
            }
            return false;
        }

        private static void FixupReadOnlyValue(IList<SolventValue> values)
        {
            // Only the first read-only solvent receives the remainder, and null values count as 0.
            // Editable values of 30 and 45 give 25, and a sum of 120 gives -20.
            var solventDesc = values.FirstOrDefault(desc => desc.IsValid && desc.IsReadOnly);
            if (solventDesc != null && solventDesc.IsValid)
            {
                var sum = values.Where(desc => desc.IsValid && !desc.IsReadOnly).Sum(value => value.Value ?? 0.0);
                solventDesc.Value = 100 - sum;
            }
        }

        private static SolventValue GetSolventValue(IStruct symbol, IList<SolventValue> values)
        {
            // Returns null when no entry holds that exact symbol reference.
            return values.FirstOrDefault(sv => object.ReferenceEquals(sv.Symbol, symbol));
        }

        /// <summary>
        /// After Reset, every stored value is null, so the next OptionalStep treats any applied
        /// value as a change.
        /// </summary>
        internal void Reset()
        {
            foreach (var solventValue in m_SolventValues)
            {
                solventValue.Value = null;
            }
        }

        /// <summary>
        /// Controls how ApplySolventComposition writes: Vertex writes only the new values, Step
        /// writes the previous and then the new values, and OptionalStep behaves like Step only
        /// when something changed.
        /// </summary>
        public enum StepType
        {
            Vertex,
            Step,
            OptionalStep
        }

        /// <summary>
        /// Pairs a solvent symbol with its settable numeric property and a percentage. The entry is
        /// read-only when the symbol's DefaultSetProperty is not an INumericProperty.
        /// </summary>
        private class SolventValue
        {
            public SolventValue(IStruct symbol)
            {
                this.Symbol = symbol;
                this.ValueProperty = Symbol.DefaultSetProperty as INumericProperty;
            }

            public bool IsValid
            {
                get { return this.Symbol != null; }
            }

            public IStruct Symbol { get; private set; }

            public INumericProperty ValueProperty { get; private set; }

            public double? Value { get; set; }

            public bool IsReadOnly
            {
                get { return this.ValueProperty == null; }
            }

            public override string ToString()
            {
                if (this.IsValid)
                    return string.Format("{0}: {1}", this.Symbol.ToString(), this.Value.ToString());
                return base.ToString();
            }
        }

        /// <summary>
        /// Replaced as a whole by ApplySolventComposition and compared against the next
        /// composition.
        /// </summary>
        private SolventValue[] m_SolventValues;
        private IList<IStruct> m_Solvents;
    }
}
