/*
 * Startup task that turns on oven temperature control and writes the temperature setpoint and
 * limit values. When temperature control is enabled, it also waits for the device to report ready
 * before the flow ramp. OnDefineStages registers the stages at time zero, and OnCreateSteps fills
 * whichever stage it is called for, matching the stage by name.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  public class OvenTemperatureControlTask : ISmartXTask
  {
    private readonly TemperatureControlSettings m_Settings;
    private readonly ISymbol m_DeviceSymbol;


    public OvenTemperatureControlTask(TemperatureControlSettings settings, ISymbol deviceSymbol)
    {
      if (settings == null) { throw new ArgumentNullException("settings"); }

      this.m_Settings = settings;
      this.m_DeviceSymbol = deviceSymbol;
    }

    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      // SetTemperature is always registered, but PrepareFlowRamp is registered only when
      // temperature control can create steps, so the Ready wait is skipped otherwise.
      args.RegisterStage(SmartStartupStage.SetTemperature, MethodTime.Zero);

      if (m_Settings.TempCtrl.CanCreateSteps)
      {
        args.RegisterStage(SmartStartupStage.PrepareFlowRamp, MethodTime.Zero);
      }
    }

    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      if (args.Stage.Name == SmartStartupStage.PrepareFlowRamp.ToString())
      {
        var readyValue = string.Format("{0}.{1}", m_DeviceSymbol.Path, "Ready");
        // Adds a Wait system command on the device path plus ".Ready", placed at the stage's first
        // time step.
        args.Method.AddSystemCommandStep(args.Stage.TimeSteps[0], "Wait", readyValue);
      }
      else if (args.Stage.Name == SmartStartupStage.SetTemperature.ToString())
      {
        var timeStep = args.Stage.TimeSteps[0];

        if (m_Settings.TempCtrl.CanCreateSteps && m_Settings.TempCtrlProperty != null)
        {
          // set TempCtrl to 1 to start oven temperature control
          var regularOvenTempCtrlStep = args.Method.CreateStep(m_Settings.TempCtrlProperty) as IPropertyStep;
          (regularOvenTempCtrlStep.SymbolValue as INumericSymbolValue).Value = 1;
          // The TempCtrl step is added before the value steps, so within that time step control is
          // switched on ahead of the setpoint and limits.
          timeStep.SymbolSteps.Add(regularOvenTempCtrlStep);
        }

        // create the setting steps (temperature setpoint + temperature limits)
        foreach (ISmartXPropertyNode childNode in m_Settings.GetAllValueNodes())
        {
          if (childNode.CanCreateSteps)
          {
            var ovenProperty = args.Method.CreateStep(childNode.Property) as IPropertyStep;
            (ovenProperty.SymbolValue as INumericSymbolValue).Value = childNode.ValueAsDouble;
            timeStep.SymbolSteps.Add(ovenProperty);
          }
        }
      }
    }

    public bool CanCreateSteps
    {
      get
      {
        // True if either temperature control or at least one value node can create steps;
        // OnCreateSteps still checks each one separately.
        return (m_Settings.TempCtrl.CanCreateSteps || m_Settings.GetAllValueNodes().Any(node => node.CanCreateSteps));
      }
    }
  }
}
