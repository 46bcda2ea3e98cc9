/*
 * Writes 1 to a shutter property at the start of the initial-settings stage, which it registers
 * with zero length. With a settings node the step is created only while that node is selected and
 * active; without one it is always created.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents {
  internal class UseShutterTask : ISmartXTask {
    private INumericProperty Property { get; set; }
    private ISmartXSettingsNode Node { get; set; }

    public UseShutterTask(INumericProperty property, ISmartXSettingsNode node) {
      Property = property;
      Node = node;
    }

    public UseShutterTask(INumericProperty property) {
      Property = property;
    }

    public void OnDefineStages(SmartXDefineStageArgs args) {
      args.RegisterStage(SmartShutdownStage.InitialSettings, MethodTime.Zero);
    }

    public void OnCreateSteps(SmartXCreateStepsArgs args) {
      var stage = args.Stage;
      args.Method.AddPropertyStep(stage, Property, 1);
    }

    public bool CanCreateSteps {
      get {
        if (Node == null) return true;
        return Node.Selected && Node.Active;
      }
    }
  }
}
