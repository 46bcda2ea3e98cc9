// Stand-in for the host program's edited method (V2): where it is stored, where the run stops and the value a property keeps over a time span.
using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    public partial class EditMethod
    {
        /// <summary>The sequence the method belongs to, as the host's item cache serves it; null for a method of its own.</summary>
        public Uri ParentLocation { get; set; }

        /// <summary>Where a stage's first time step stands: the run's stop after the timed steps, else 0.</summary>
        private double FirstTime(SeparationMethodStage stage)
        {
            var program = Stage(SeparationMethodStage.TimeProgram).TimeSteps;
            return stage == SeparationMethodStage.StopRun && program.Count > 0 ? ((TimeStep)program[program.Count - 1]).Time : 0;
        }

        public double? GetConstantValue(INumericProperty property, MethodTime start, MethodTime stop)
        {
            // The steps in method order, each at its method time (the settings before the run at the initial time).
            var steps = m_Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.SymbolSteps.OfType<SymbolStep>())
                .Where(s => s.Symbol == property && s.Value.HasValue).Select(s => new { Time = s.TimeStep.Time, s.Value }).ToList();
            var atStart = steps.LastOrDefault(s => s.Time <= start);
            if (atStart == null)
                return null;
            return steps.Any(s => s.Time > start && s.Time <= stop && s.Value != atStart.Value) ? null : atStart.Value;
        }
    }
}
