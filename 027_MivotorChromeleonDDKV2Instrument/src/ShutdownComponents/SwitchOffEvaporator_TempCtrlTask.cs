/*
 * Shutdown task that registers a ten-minute FinalFlow stage and adds one step setting its numeric
 * property to 0 at the ten-minute mark of the stage it is called for. Without a settings node it
 * always allows step creation; with one, only when that node is both selected and active.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
  internal class SwitchOffEvaporator_TempCtrlTask : ISmartXTask
  {
    private INumericProperty Property { get; set; }
    private ISmartXSettingsNode Node { get; set; }

    public SwitchOffEvaporator_TempCtrlTask(INumericProperty property, ISmartXSettingsNode node)
    {
      Property = property;
      Node = node;
    }

    public SwitchOffEvaporator_TempCtrlTask(INumericProperty property)
    {
      Property = property;
    }


    #region ISmartXTask Members

    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      args.RegisterStage(SmartShutdownStage.FinalFlow, MethodTime.FromMinutes(10));
    }

    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      var st = args.Stage;
      args.Method.AddPropertyStep(st, MethodTime.FromMinutes(10), Property, 0);
    }

    public bool CanCreateSteps
    {
      get
      {
        if (Node == null)
        {
          return true;
        }

        return (Node.Selected && Node.Active);
      }
    }

    #endregion
  }
}
