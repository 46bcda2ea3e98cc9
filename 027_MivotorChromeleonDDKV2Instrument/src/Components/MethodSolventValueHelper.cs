/*
 * Reads a pump device's solvent percentages out of an instrument method, time step by time step,
 * and derives the solvents and pump heads in use. The values arrays passed to the incremental
 * readers carry state across time steps. A solvent with no step in the current time step keeps its
 * earlier value, so the array holds the running composition. In the symbol-based reader, a solvent
 * without a numeric default property receives the remainder to 100 %. Display names append the
 * name set through a solvent's Equate property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// Holds a reference to the values array rather than a copy, so filling that array later also
    /// changes what earlier instances show.
    /// </summary>
    internal struct TimestepSolventValues
    {
        public TimestepSolventValues(ITimeStep timeStep, double?[] values)
            : this()
        {
            TimeStep = timeStep;
            Values = values;
        }

        public double?[] Values { get; private set; }

        public ITimeStep TimeStep { get; private set; }
    }

    internal static class MethodSolventValueHelper
    {
        /// <summary>
        /// Compared with the model variant after rounding to the nearest integer.
        /// </summary>
        private const int ModelVariantHPG = 3;

        /// <summary>
        /// Determines the number of pump heads of a flow device
        /// </summary>
        /// <param name="flowDevice">Flow device</param>
        /// <returns>2 for a high pressure gradient pump with more than one solvent, otherwise 1</returns>
        /// <exception cref="ArgumentNullException">If flowDevice is null</exception>
        /// <exception cref="ArgumentException">If flowDevice is not a flow unit or has no model variant</exception>
        public static int GetPumpHeadCount(ISymbol flowDevice)
        {
            if (flowDevice == null)
            {
                throw new ArgumentNullException("flowDevice");
            }

            // A device counts as a flow unit only if it has a Flow child.
            if (flowDevice.Child("Flow") == null)
            {
                throw new ArgumentException("Not a flow unit", "flowDevice");
            }

            INumericProperty modelVariant = flowDevice.Child("ModelVariant") as INumericProperty;
            if (modelVariant == null)
            {
                // Falls back to the parent symbol's ModelVariant when the device itself has none.
                modelVariant = flowDevice.Parent.Child("ModelVariant") as INumericProperty;
                if (modelVariant == null)
                {
                    throw new ArgumentException("Cannot determine a model variant", "flowDevice");
                }
            }

            if (!modelVariant.Value.HasValue)
            {
                throw new ArgumentException("Cannot determine a model variant", "flowDevice");
            }

            // Rounding first means 2.6 counts as 3. A variant 3 device with only one solvent still
            // reports a single head.
            if ((int)Math.Round(modelVariant.Value.Value) == ModelVariantHPG &&
                Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper.GenericPump.GetSolventSymbols(flowDevice, false).Count() > 1)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Returns the index of the pump head that delivers the given solvent
        /// </summary>
        /// <param name="solvent">Solvent symbol</param>
        /// <exception cref="InvalidOperationException">If the solvent is unknown</exception>
        public static int PumpHeadOfSolvent(IStruct solvent)
        {
            // Names match exactly and case-sensitively here, unlike GetSolvent. %A and %C go to
            // head 0, %B and %D to head 1.
            switch (solvent.Name)
            {
                case "%A":
                case "%C":
                    return 0;
                case "%B":
                case "%D":
                    return 1;
                default:
                    throw new InvalidOperationException("Unknown solvent");
            }
        }

        private static IStruct GetSolvent(IList<IStruct> solventSymbols, string symbolName)
        {
            // Case-insensitive lookup, returning null when no solvent has that name.
            return solventSymbols.FirstOrDefault(symbol => symbol.Name.Equals(symbolName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Finds all solvents that are used with a value greater than zero in the method
        /// </summary>
        /// <param name="method">Method to be examined</param>
        /// <param name="solventSymbols">Solvents of the device</param>
        /// <returns>Used solvents</returns>
        public static ICollection<IStruct> GetUsedSolvents(IBaseMethod method, IList<IStruct> solventSymbols)
        {
            // One array is reused across all time steps, so a solvent counts as used if its
            // running value exceeds zero after any time step that set at least one value.
            double?[] values = new double?[solventSymbols.Count];
            HashSet<IStruct> usedSolvents = new HashSet<IStruct>();
            foreach (ITimeStep timeStep in method.GetAllTimeSteps())
            {
                if (GetIncrementalSolventValues(timeStep, values, solventSymbols))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        // A null entry compares false and is skipped.
                        if (values[i] > 0.0)
                        {
                            usedSolvents.Add(solventSymbols[i]);
                        }
                    }
                }
            }

            return usedSolvents;
        }

        /// <summary>
        /// Indexes follow enumeration order, which must match solventValues. Example: A is set to
        /// 30 in this step, B carries 20 from before, and C has no numeric default property; the
        /// sum is 50, so C gets 50. If several solvents lack the property, only the last is filled,
        /// and only when this step set something.
        /// </summary>
        private static bool GetIncrementalSolventValues(ITimeStep timeStep, double?[] solventValues, IEnumerable<IStruct> solventSymbols)
        {
            int index = 0;
            int remainderIndex = -1;
            double sum = 0.0;
            bool hasValues = false;
            foreach (IStruct solvent in solventSymbols)
            {
                INumericProperty property = solvent.DefaultSetProperty as INumericProperty;
                if (property == null)
                {
                    // This solvent receives the remainder to 100 %
                    remainderIndex = index;
                }
                else
                {
                    double? value = GetLastPropertyValue(timeStep, property);
                    if (value.HasValue)
                    {
                        hasValues = true;
                        solventValues[index] = value;
                    }

                    // Carried-over values are summed too, so the remainder reflects the whole
                    // running composition.
                    if (solventValues[index].HasValue)
                    {
                        sum += solventValues[index].Value;
                    }
                }

                index++;
            }

            if (hasValues && remainderIndex >= 0)
            {
                solventValues[remainderIndex] = 100.0 - sum;
            }

            return hasValues;
        }

        /// <summary>
        /// Uses the last step of each solvent in the time step and, unlike the symbol overload,
        /// assigns no remainder.
        /// </summary>
        public static bool GetIncrementalSolventValues(ITimeStep timeStep, double?[] solventValues, IEnumerable<SolventDescription> solvents)
        {
            return GetIncrementalSolventValues(timeStep, solventValues, solvents, GetLastPropertyValue);
        }

        /// <summary>
        /// getValueFunc chooses whether the first or last step is read. Solvents without a step
        /// keep their earlier entry.
        /// </summary>
        private static bool GetIncrementalSolventValues(ITimeStep timeStep, double?[] solventValues, IEnumerable<SolventDescription> solvents, GetValueFunc getValueFunc)
        {
            int index = 0;
            bool hasValues = false;
            foreach (SolventDescription solvent in solvents)
            {
                double? value = getValueFunc(timeStep, solvent.SolventProperty);
                if (value.HasValue)
                {
                    hasValues = true;
                    solventValues[index] = value;
                }

                index++;
            }

            return hasValues;
        }

        /// <summary>
        /// Enumerates the solvent values of all time steps of the method.
        /// For each time step the values of the first and of the last solvent steps are returned.
        /// </summary>
        /// <param name="method">Method to be examined</param>
        /// <param name="solvents">Solvents to be read</param>
        /// <exception cref="ArgumentNullException">If method or solvents are null</exception>
        public static IEnumerable<TimestepSolventValues> GetIncrementalSolventValues(IBaseMethod method, IEnumerable<SolventDescription> solvents)
        {
            if (method == null || solvents == null)
            {
                throw new ArgumentNullException();
            }

            // This single array is shared by every yielded item and rewritten as enumeration
            // proceeds, so each item must be used before the next one is requested.
            double?[] values = new double?[solvents.Count()];
            foreach (ITimeStep timeStep in method.GetAllTimeSteps())
            {
                // Because of yield, the null check above runs only when enumeration starts. Each
                // time step that sets a solvent yields the state after its first steps, then the
                // state after its last steps. Time steps without solvent steps yield nothing.
                if (GetIncrementalSolventValues(timeStep, values, solvents, GetFirstPropertyValue))
                {
                    yield return new TimestepSolventValues(timeStep, values);

                    // A time step with exactly one step per solvent yields two identical items.
                    if (GetIncrementalSolventValues(timeStep, values, solvents, GetLastPropertyValue))
                    {
                        yield return new TimestepSolventValues(timeStep, values);
                    }
                }
            }
        }

        private static double? GetLastPropertyValue(ITimeStep timeStep, INumericProperty property)
        {
            // A time step may hold several steps for the same property, and the last is taken.
            // Null means either no step or no constant double value.
            ISymbolStep lastStep = timeStep.SymbolSteps.LastOrDefault(step => step.Symbol == property);
            if (lastStep == null)
            {
                return null;
            }

            return (lastStep as IPropertyStep).ValueExpression.ValueAsConstantDouble;
        }

        private static double? GetFirstPropertyValue(ITimeStep timeStep, INumericProperty property)
        {
            // Same as GetLastPropertyValue but takes the earliest step.
            ISymbolStep firstStep = timeStep.SymbolSteps.FirstOrDefault(step => step.Symbol == property);
            if (firstStep == null)
            {
                return null;
            }

            return (firstStep as IPropertyStep).ValueExpression.ValueAsConstantDouble;
        }

        /// <summary>
        /// Returns the display name of a solvent, including its name if one is set
        /// </summary>
        /// <param name="smartX">Reference to the SmartX interface</param>
        /// <param name="solventStruct">Solvent symbol</param>
        public static string GetSolventDisplayName(ISmartX smartX, IStruct solventStruct)
        {
            string solventName = GetSolventName(smartX, solventStruct);
            // Example: symbol %A with Equate value "Water" gives "%A (Water)". An empty name, or
            // one equal to the symbol name under a case-sensitive comparison, gives just "%A".
            if (!String.IsNullOrEmpty(solventName) &&
                !solventStruct.Name.Equals(solventName, StringComparison.CurrentCulture))
            {
                return String.Format("{0} ({1})", solventStruct.Name, solventName);
            }

            return solventStruct.Name;
        }

        private static string GetSolventName(ISmartX smartX, IStruct solventStruct)
        {
            // The name is read from the plug-in's current base method as the last initial step
            // value of the Equate string property. It is null when the solvent has no such
            // property.
            IStringProperty equateProperty = solventStruct.Child("Equate") as IStringProperty;
            if (equateProperty != null)
            {
                return smartX.PlugIn.BaseMethod.GetLastInitialPropertyStepValue(equateProperty);
            }

            return null;
        }
    }
}
