// Stand-in for the host program's smart method under construction: the named stages a SmartX build made, and the steps the tasks write into them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Host.SmartX
{
    public class SmartMethod : IEditSmartXMethod, ISmartXStageCollection
    {
        private readonly List<Stage> m_Stages = new List<Stage>();

        public SmartMethod(SmartXMethodType kind, ISymbolTable symbolTable)
        {
            Kind = kind;
            SymbolTable = symbolTable;
        }

        public SmartXMethodType Kind { get; private set; }
        public ISymbolTable SymbolTable { get; private set; }
        public ISmartXStageCollection Stages { get { return this; } }
        public IList<Stage> StageList { get { return m_Stages; } }

        /// <summary>A stage, put after the others (the builder adds them in method order).</summary>
        public Stage AddStage(string name, MethodTime time)
        {
            var stage = new Stage(name, time);
            m_Stages.Add(stage);
            return stage;
        }

        public IStage GetStage(string stageName, bool createIfNotFound)
        {
            var stage = m_Stages.FirstOrDefault(s => s.Name == stageName);
            if (stage == null && createIfNotFound)
                stage = AddStage(stageName, m_Stages.Count == 0 ? MethodTime.Zero : m_Stages.Last().TimeSteps.Last().Time);
            return stage;
        }

        public IStage GetStage(string stageName)
        {
            return GetStage(stageName, false);
        }

        public bool RemoveStage(string stageName)
        {
            return m_Stages.RemoveAll(s => s.Name == stageName) > 0;
        }

        public IStage GetStartupStage(SmartStartupStage stage)
        {
            return GetStage(stage.ToString());
        }

        public IStage GetShutdownStage(SmartShutdownStage stage)
        {
            return GetStage(stage.ToString());
        }

        public ISymbolStep CreateStep(ISymbol symbol)
        {
            return new SymbolStep(symbol);
        }

        private SymbolStep Put(ITimeStep timeStep, ISymbol symbol, string text)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            var step = new SymbolStep(symbol) { Text = text };
            timeStep.SymbolSteps.Add(step);
            return step;
        }

        private ISymbol System(string name)
        {
            return SymbolTable.Child(name);
        }

        public void AddIfBlock(ITimeStep timeStep, string conditionExpression, IEnumerable<ISymbolStep> ifSteps, IEnumerable<ISymbolStep> elseSteps)
        {
            Put(timeStep, System("If"), conditionExpression);
            foreach (var step in ifSteps)
                timeStep.SymbolSteps.Add(step);
            if (elseSteps != null)
            {
                Put(timeStep, System("Else"), null);
                foreach (var step in elseSteps)
                    timeStep.SymbolSteps.Add(step);
            }
            Put(timeStep, System("EndIf"), null);
        }

        public void AddWhileBlock(ITimeStep timeStep, string conditionExpression, IEnumerable<ISymbolStep> steps)
        {
            Put(timeStep, System("While"), conditionExpression);
            foreach (var step in steps)
                timeStep.SymbolSteps.Add(step);
            Put(timeStep, System("EndWhile"), null);
        }

        private static ITimeStep At(IStage stage, MethodTime offset)
        {
            return stage.TimeSteps.GetOrCreateTimeStep(stage.Time + offset);
        }

        public IPropertyStep AddPropertyStep(IStage stage, INumericProperty property, double value)
        {
            return AddPropertyStep(stage.TimeSteps[0], property, value);
        }

        public IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, INumericProperty property, double value)
        {
            return AddPropertyStep(At(stage, offset), property, value);
        }

        public IPropertyStep AddPropertyStep(ITimeStep timeStep, INumericProperty property, double value)
        {
            var step = Put(timeStep, property, null);
            step.Value = value;
            return step;
        }

        public IPropertyStep AddPropertyStep(ITimeStep timeStep, IStringProperty property, string value)
        {
            return Put(timeStep, property, value);
        }

        public IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, IStringProperty property, string value)
        {
            return AddPropertyStep(At(stage, offset), property, value);
        }

        public ICommandStep AddCommandStep(IStage stage, MethodTime offset, ICommand command)
        {
            return AddCommandStep(At(stage, offset), command);
        }

        public ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command)
        {
            return Put(timeStep, command, null);
        }

        public ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command, string expression)
        {
            return Put(timeStep, command, expression);
        }

        /// <summary>ArgumentException when the symbol table has no such system command.</summary>
        public ICommandStep AddSystemCommandStep(ITimeStep timeStep, string commandName, string expression)
        {
            var command = System(commandName) as ICommand;
            if (command == null)
                throw new ArgumentException("No system command " + commandName + ".", "commandName");
            return Put(timeStep, command, expression);
        }

        public void AddComment(ITimeStep timeStep, string comment)
        {
            Put(timeStep, System("Comment"), comment);
        }

        /// <summary>The stages with their start times, and each step at its method time.</summary>
        public void Write(TextWriter writer)
        {
            foreach (var stage in m_Stages)
            {
                writer.WriteLine("  " + stage.Name + " (from " + stage.Time + ")");
                foreach (TimeStep time in stage.TimeSteps)
                    foreach (var step in time.SymbolSteps)
                        writer.WriteLine("    " + time.Time.ToString("0.000", CultureInfo.InvariantCulture).PadLeft(8) + "  " + step);
            }
        }
    }
}
