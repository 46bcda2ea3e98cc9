// Stand-in for the maker's shared V2 editor helpers (Mivotor.DDK.V2.Helpers), which no part holds: finding steps in a time step, the run stage.
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Helpers
{
    public static class DDKHelper
    {
        /// <summary>The first step of the symbol at that full path in the time step, or null (also for no time step).</summary>
        public static ISymbolStep FindStepInStage(string symbolPath, ITimeStep timeStep)
        {
            return timeStep == null ? null : timeStep.SymbolSteps.FirstOrDefault(s => s.Symbol.Path == symbolPath);
        }

        /// <summary>The first step of the command of that name whose first parameter is the symbol path, or null.</summary>
        public static ISymbolStep FindStepInStage(string commandName, ITimeStep timeStep, string symbolPath)
        {
            return timeStep == null ? null : timeStep.SymbolSteps.OfType<ICommandStep>().FirstOrDefault(s => s.Symbol.Name == commandName
                && s.Parameters[0].ValueExpression.ValueAsConstantString == symbolPath);
        }

        /// <summary>The time step at the start of the run (the time program's first), made when the method has none.</summary>
        public static ITimeStep PrepareRunStage(IEditMethod editMethod)
        {
            return editMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.TimeProgram, true);
        }
    }
}
