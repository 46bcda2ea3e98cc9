using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using System;
using System.Collections.Generic;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
  /// <summary>
  /// Startup task that adds an If block to the LampCheck stage, posting a message when a lamp's
  /// relative intensity falls below its limit.
  /// </summary>
  class LampCheckTask : ISmartXTask
  {
    private const double LampCheckDurationMinutes = 0.5;
    /// <summary>
    /// The check runs this far into the LampCheck stage, so it must stay below
    /// LampCheckDurationMinutes.
    /// </summary>
    private const double LampCheckDelayMinutes = 0.1;

    private ISymbol DeviceSymbol { get; set; }
    private Func<bool> Enabler { get; set; }
    private IStruct LampIntensity { get; set; }
    private ISmartXValueNode MinIntensityNode { get; set; }
    private string LampName { get; set; }

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="deviceSymbol">The symbol of the device the task is for.</param>
    /// <param name="enabler">Provides the opportunity to disable the task if "deviceEnabled" is set to false.</param>
    public LampCheckTask(ISymbol deviceSymbol, Func<bool> enabler, IStruct lampIntensity, ISmartXValueNode minIntensityNode, string lampName)
    {
      DeviceSymbol = deviceSymbol;
      Enabler = enabler;
      LampIntensity = lampIntensity;
      MinIntensityNode = minIntensityNode;
      LampName = lampName;
    }

    /// <summary>
    /// Indicates whether execution of the task requires this method creation.
    /// </summary>
    public bool CanCreateSteps { get { return Enabler(); } }

    /// <summary>
    /// The task can create steps 
    /// </summary>
    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      // if the lamp intensity is below the threshold set a message
      var stage = args.Stage;
      // A stage starting at 2.0 min gives a check step at 2.1 min. GetOrCreateTimeStep reuses a
      // step already at that time.
      var time = stage.Time + MethodTime.FromMinutes(LampCheckDelayMinutes);
      var step = stage.TimeSteps.GetOrCreateTimeStep(time);

      // If intensity less than minmum intensity
      var intensity = LampIntensity.Child("Value") as INumericProperty;
      string limitExpression;

      // When the minimum-intensity node creates steps, its value is written as a literal in the
      // property's own numeric format; otherwise the device's Limit child is compared instead.
      if (MinIntensityNode.CanCreateSteps)
        limitExpression = ((ITypeNumeric)intensity.ValueType).ToString(MinIntensityNode.ValueAsDouble, new FormatInfo(true));
      else
        limitExpression = LampIntensity.Child("Limit").Path;

      // Produces text such as "<intensity path> < 30" for the If condition.
      var condition = string.Format("{0} < {1}", intensity.Path, limitExpression);

      // The null leaves the block without an else branch.
      args.Method.AddIfBlock(step, condition, GetIfSteps(args), null);
    }
    private IEnumerable<ISymbolStep> GetIfSteps(SmartXCreateStepsArgs args)
    {
      var symbol = args.Method.SymbolTable.Child("Message");

      // The step is built lazily, only when AddIfBlock enumerates the sequence.
      var step = args.Method.CreateStep(symbol) as ICommandStep;
      var message = string.Format(Properties.Resources.StartupMessageLampIntensityTooLow, LampName);

      // Parameter type is string, no need to quote explicitly
      step.Parameters[0].ValueExpression.Parse(message, ExpressionParseOptions.SkipTaskInvoke);

      yield return step;
    }
    /// <summary>
    /// The task defines a new stage if necessary
    /// </summary>
    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      // Reserves 0.5 min for the stage that the check step and the lamp tasks are placed in.
      args.RegisterStage(SmartStartupStage.LampCheck, MethodTime.FromMinutes(LampCheckDurationMinutes));
    }
  }
}
