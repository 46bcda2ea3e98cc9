// Stand-in for the host program's edited method (V2): where it is stored and the value a property keeps over a time span.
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
