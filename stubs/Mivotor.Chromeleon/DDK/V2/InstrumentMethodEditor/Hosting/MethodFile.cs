// Stand-in for the host program's stored instrument method (V2): its steps read from a small text file instead of the data store.
using System;
using System.Globalization;
using System.IO;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting
{
    /// <summary>
    /// One step a line: <c>STAGE MINUTES PATH [VALUE]</c>; STAGE is a SeparationMethodStage name, PATH the
    /// symbol's path in the symbol table, VALUE a property's value (a number or a named value) or a
    /// command's parameters. Blank lines and lines starting with # are skipped.
    /// </summary>
    public static class MethodFile
    {
        public static void Read(string fileName, Symbol symbolTable, EditMethod method)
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
                double time;
                Symbol symbol = words.Length < 3 ? null : symbolTable.Find(words[2]);
                if (symbol == null || !Enum.TryParse(words[0], out stage) || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                    throw new FormatException(fileName + "(" + lineNo + "): expected STAGE MINUTES PATH [VALUE] with a known stage and symbol");
                var step = new SymbolStep(symbol);
                if (words.Length > 3)
                    step.ValueExpression.Parse(words[3]);
                method.PutStep(step, stage, time);
            }
        }
    }
}
