/*
 * Switches a lamp off by writing 0 to its property at the start of the initial-settings stage,
 * which it registers with zero length. Built with a settings node, it runs only while that node is
 * both selected and active; built without one, it always runs.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
  internal class SwitchOffLampTask : ISmartXTask {
    private INumericProperty Property { get; set; }
    private ISmartXSettingsNode Node { get; set; }

    public SwitchOffLampTask(INumericProperty property, ISmartXSettingsNode node) {
      Property = property;
      Node = node;
    }

    public SwitchOffLampTask(INumericProperty property) {
      Property = property;
    }

    public void OnDefineStages(SmartXDefineStageArgs args) {
      args.RegisterStage(SmartShutdownStage.InitialSettings, MethodTime.Zero);
    }

    public void OnCreateSteps(SmartXCreateStepsArgs args) {
      var stage = args.Stage;
      args.Method.AddPropertyStep(stage, Property, 0);
    }

    public bool CanCreateSteps {
      get {
        if (Node == null) return true;
        return Node.Selected && Node.Active;
      }
    }
  }
}
