/*
 * Adds the device's Autozero command to a named stage and, when a ready property is given, a Wait
 * on that property right after it. The stage is registered with TaskMinDurationMinutes as its
 * minimum length, 0.5 minutes (30 s) unless changed before OnDefineStages runs. Whether steps can
 * be made depends on the enabler delegate and on the device having an Autozero command.
 */
using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  /// <summary>
  /// Conditional autozero task
  /// </summary>
  public class AutoZeroTask : ISmartXTask
  {
    #region attributes

    private ISymbol DeviceSymbol { get; set; }
    private Func<bool> Enabler { get; set; }
    private string StageName { get; set; }
    private ICommand AutozeroCommand { get; set; }
    private INumericProperty ReadyProperty { get; set; }

    #endregion

    #region methods

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="deviceSymbol">The device symbol</param>
    /// <param name="readyProperty">The symbol used for WAIT statement (optional)</param>
    /// <param name="enabler">function object indicating modifiable settings</param>
    /// <param name="stageName">the stage name</param>
    public AutoZeroTask(ISymbol deviceSymbol, INumericProperty readyProperty, Func<bool> enabler, string stageName)
    {
      if (deviceSymbol == null)
      {
        throw new ArgumentNullException("deviceSymbol");
      }
      if (enabler == null)
      {
        throw new ArgumentNullException("enabler");
      }

      DeviceSymbol = deviceSymbol;
      Enabler = enabler;
      StageName = stageName;
      // Resolved once here. If the device has no "Autozero" child, or it is not an ICommand, this
      // stays null and CanCreateSteps returns false.
      AutozeroCommand = DeviceSymbol.Child("Autozero") as ICommand;
      ReadyProperty = readyProperty;
      TaskMinDurationMinutes = 0.5d;
    }

    /// <summary>
    /// <see cref="ISmartXTask"/>
    /// </summary>
    public double TaskMinDurationMinutes { get; set; }

    /// <summary>
    /// <see cref="ISmartXTask"/>
    /// </summary>
    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      // Reads TaskMinDurationMinutes at call time. For example, 0.5 becomes a 30 second minimum
      // for the stage named at construction.
      args.RegisterStage(StageName, MethodTime.FromMinutes(TaskMinDurationMinutes));
    }

    /// <summary>
    /// <see cref="ISmartXTask"/>
    /// </summary>
    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      IStage stage = args.Stage;

      // A null stage ends the call without adding steps.
      if (stage == null)
      {
        return;
      }

      // Both steps go into the first time step, Autozero first, then Wait.
      ITimeStep timeStep = args.Stage.TimeSteps[0];

      ISymbolStep symbolStep = args.Method.CreateStep(AutozeroCommand);
      timeStep.SymbolSteps.Add(symbolStep);

      if (ReadyProperty != null && ReadyProperty != null)
      {
        // Wait is looked up at the root of the method's symbol table. If it is missing, only the
        // Autozero step is added.
        ICommand waitCommand = args.Method.SymbolTable.Child("Wait") as ICommand;

        if (waitCommand != null)
        {
          ICommandStep waitStep = args.Method.CreateStep(waitCommand) as ICommandStep;

          // The Wait parameter is the ready property's path parsed as an expression, so the wait
          // targets that property.
          waitStep.ParameterListExpression.Parse(ReadyProperty.Path, false);
          timeStep.SymbolSteps.Add(waitStep);
        }
      }
    }

    /// <summary>
    /// <see cref="ISmartXTask"/>
    /// </summary>
    public bool CanCreateSteps
    {
      get
      {
        // The enabler is invoked on every read, so the result follows the current settings.
        return Enabler.Invoke() && AutozeroCommand != null;
      }
    }

    #endregion
  }
}
