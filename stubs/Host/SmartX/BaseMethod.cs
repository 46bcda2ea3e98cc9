// Stand-in for the host program's base method of SmartX: the instrument method the smart methods start from, read from a small text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Host.SmartX
{
    /// <summary>
    /// One step a line: <c>STAGE MINUTES PATH [VALUE]</c>, STAGE a SeparationMethodStage
    /// (DeviceCommands, TimeProgram, SmartStartup), PATH a symbol of the table; a property takes a value
    /// (a string property the rest of the line). Blank lines and lines starting with # are skipped.
    /// The steps at the first time of DeviceCommands are the method's initial steps.
    /// </summary>
    public class BaseMethod : IBaseMethod, IStageCollection
    {
        private readonly Dictionary<SeparationMethodStage, Stage> m_Stages = new Dictionary<SeparationMethodStage, Stage>();

        public BaseMethod(SymbolTable symbolTable)
        {
            SymbolTable = symbolTable;
            foreach (SeparationMethodStage kind in Enum.GetValues(typeof(SeparationMethodStage)))
                m_Stages[kind] = new Stage(kind.ToString(), Mivotor.Chromeleon.DDK.V2.Symbols.MethodTime.Zero);
        }

        public ISymbolTable SymbolTable { get; private set; }
        public IStageCollection Stages { get { return this; } }

        public IStage GetStage(SeparationMethodStage stage)
        {
            return m_Stages[stage];
        }

        /// <summary>Reads the steps of a method file (see the class); FormatException names the line.</summary>
        public void Read(string fileName)
        {
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] words = line.Split(new[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
                SeparationMethodStage stage;
                double minutes;
                ISymbol symbol = words.Length >= 3 ? SymbolTable.Child(words[2]) : null;
                if (symbol == null || !Enum.TryParse(words[0], out stage) || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
                    throw new FormatException(fileName + "(" + lineNo + "): expected STAGE MINUTES PATH [VALUE] with a stage, a number and a symbol");
                var step = new SymbolStep(symbol);
                if (words.Length == 4)
                    step.ValueExpression.Parse(words[3]);
                m_Stages[stage].GetTimeStep(minutes, true).SymbolSteps.Add(step);
            }
        }

        public IEnumerable<ITimeStep> GetAllTimeSteps()
        {
            return m_Stages.Values.SelectMany(s => s.TimeSteps);
        }

        public IEnumerable<ISymbolStep> GetAllSymbolSteps()
        {
            return GetAllTimeSteps().SelectMany(t => t.SymbolSteps);
        }

        /// <summary>The value of the property's last step with a constant value, or null.</summary>
        public double? GetLastValidPropertyValue(INumericProperty property)
        {
            return GetAllSymbolSteps().OfType<SymbolStep>().LastOrDefault(s => s.Symbol == property && s.Value.HasValue)?.Value;
        }

        public double? GetLastInitialPropertyStepValue(INumericProperty property)
        {
            return InitialSteps().LastOrDefault(s => s.Symbol == property && s.Value.HasValue)?.Value;
        }

        public string GetLastInitialPropertyStepValue(IStringProperty property)
        {
            return InitialSteps().LastOrDefault(s => s.Symbol == property && s.Text != null)?.Text;
        }

        private IEnumerable<SymbolStep> InitialSteps()
        {
            var first = m_Stages[SeparationMethodStage.DeviceCommands].TimeSteps.FirstOrDefault();
            return first == null ? Enumerable.Empty<SymbolStep>() : first.SymbolSteps.OfType<SymbolStep>();
        }
    }
}
