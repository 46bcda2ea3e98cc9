/*
 * Carries solvent names into the Begin stage. Each solvent symbol of the pump device may have an
 * Equate string property. For each such property, the task finds the last constant string assigned
 * to it in the base method's first SmartStartup time step. If one is found, the task adds the same
 * assignment at time zero. Whether the task runs is decided by the supplied delegate on each
 * query.
 */
using System;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Sets the solvent names in the first stage of the method
    /// </summary>

    public class SolventNamesTask : ISmartXTask
    {
        /// <summary>
        /// All three arguments are required and are kept for later calls.
        /// </summary>
        public SolventNamesTask(ISmartStartup smartX, ISymbol deviceSymbol, Func<bool> isEnabledFunc)
        {
            if (smartX == null) throw new ArgumentNullException("smartX");
            if (deviceSymbol == null) throw new ArgumentNullException("deviceSymbol");
            if (isEnabledFunc == null) throw new ArgumentNullException("isEnabledFunc");

            m_SmartX = smartX;
            m_DeviceSymbol = deviceSymbol;
            m_IsEnabledFunc = isEnabledFunc;
        }

        public void OnDefineStages(SmartXDefineStageArgs args)
        {
            args.RegisterStage(SmartStartupStage.Begin, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args)
        {
            var baseMethod = m_SmartX.PlugIn.BaseMethod;
            foreach (var solventSymbol in DeviceHelper.GenericPump.GetSolventSymbols(m_DeviceSymbol, false))
            {
                var equateProperty = solventSymbol.Child("Equate") as IStringProperty;
                // Solvents without an Equate string property are skipped.
                if (equateProperty != null)
                {
                    var value = GetLastInitialStringAssignment(baseMethod, equateProperty);
                    if (value != null)
                        args.Method.AddPropertyStep(args.Stage, MethodTime.Zero, equateProperty, value);
                }
            }
        }

        public bool CanCreateSteps
        {
            get { return m_IsEnabledFunc(); }
        }

        /// <summary>
        /// Returns null when the SmartStartup stage, its first time step, or any constant-string
        /// assignment to the property is missing. When the property is assigned several times, the
        /// last assignment wins.
        /// </summary>
        private string GetLastInitialStringAssignment(IBaseMethod baseMethod, IStringProperty property)
        {
            var stage = baseMethod.Stages.GetStage(SeparationMethodStage.SmartStartup);
            if (stage == null)
                return null;

            var initialTimeStep = stage.TimeSteps.FirstOrDefault();
            if (initialTimeStep == null)
                return null;

            var lastStep = initialTimeStep.SymbolSteps.OfType<IPropertyStep>()
                .Where(step => step.Symbol == property && step.ValueExpression.ValueAsConstantString != null)
                .LastOrDefault();

            if (lastStep == null)
                return null;

            return lastStep.ValueExpression.ValueAsConstantString;
        }

        private ISmartStartup m_SmartX;
        private ISymbol m_DeviceSymbol;
        private Func<bool> m_IsEnabledFunc;
    }
}
