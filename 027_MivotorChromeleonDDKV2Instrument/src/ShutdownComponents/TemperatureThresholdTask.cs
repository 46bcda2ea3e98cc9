/*
 * Adds a wait to the start of a zero-length finish stage that holds until a temperature property
 * is at or below the configured value.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
    internal class TemperatureThresholdTask : ISmartXTask {
        private ISmartXPropertyNode m_SettingsNode;

        public TemperatureThresholdTask(ISmartXPropertyNode settingsNode) {
            m_SettingsNode = settingsNode;
        }

        public void OnDefineStages(SmartXDefineStageArgs args) {
            args.RegisterStage(SmartShutdownStage.WaitFinish, MethodTime.Zero);
        }

        public void OnCreateSteps(SmartXCreateStepsArgs args) {
            var stage = args.Stage;

            // The Wait command is looked up by name at the root of the method's symbol table.
            var waitCommand = (args.Method.SymbolTable as ISymbol).Child("Wait") as ICommand;
            var waitStep = args.Method.CreateStep(waitCommand) as ICommandStep;
            // The threshold is formatted through the property's own numeric type; for example, a
            // property with path P and a value of 40 gives the expression "P <= 40".
            var value = (m_SettingsNode.Property.ValueType as ITypeNumeric).ToString(m_SettingsNode.ValueAsDouble, new FormatInfo(true));
            var expression = string.Format("{0} <= {1}", (m_SettingsNode.Property as ISymbol).Path, value);
            waitStep.ParameterListExpression.Parse(expression, false);
            stage.TimeSteps[0].SymbolSteps.Add(waitStep);
        }

        public bool CanCreateSteps {
            get {
                return m_SettingsNode.CanCreateSteps;
            }
        }
    }
}
