using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
  /// <summary>
  /// A startup task which controls the exclusive access of a device. 
  /// </summary>
  public class SharedDeviceTask : ISmartXTask
  {
    /// <summary>
    /// Both commands must exist as children of the device symbol for this task to be built.
    /// </summary>
    private const string SymbolNameAcquireEA = "AcquireExclusiveAccess";
    private const string SymbolNameReleaseEA = "ReleaseExclusiveAccess";

    private Func<bool> m_IsEnabledFunc;
    private ISymbol m_DeviceSymbol;
    private ICommand m_AcquireEA;
    private ICommand m_ReleaseEA;
    private string m_AcquireEAStage;
    private string m_ReleaseEAStage;

    /// <summary>
    /// Private, so tasks are built through the factory methods. It throws if either command is
    /// missing; CanUseTask checks the same condition beforehand.
    /// </summary>
    private SharedDeviceTask(ISymbol deviceSymbol, Func<bool> isEnabledFunc, string acquireEAStage, string releaseEAStage)
    {
      if (deviceSymbol == null)
        throw new ArgumentNullException("deviceSymbol");
      if (isEnabledFunc == null)
        throw new ArgumentNullException("isEnabledFunc");

      m_DeviceSymbol = deviceSymbol;
      m_IsEnabledFunc = isEnabledFunc;
      m_AcquireEAStage = acquireEAStage;
      m_ReleaseEAStage = releaseEAStage;

      // Try to get the required symbols
      m_AcquireEA = m_DeviceSymbol.Child(SymbolNameAcquireEA) as ICommand;
      m_ReleaseEA = m_DeviceSymbol.Child(SymbolNameReleaseEA) as ICommand;

      if (m_AcquireEA == null || m_ReleaseEA == null)
        throw new ArgumentException("Doesn't provide appropriate commands", "deviceSymbol");
    }

    #region Task creator

    /// <summary>
    /// Creates the task for startup.
    /// </summary>
    /// <param name="deviceSymbol">The device symbol.</param>
    /// <param name="isEnabledFunc">The function which defines whether the task should be enabled or not.</param>
    /// <returns>The task which can be used for set startup.</returns>
    public static SharedDeviceTask CreateTaskForStartup(ISymbol deviceSymbol, Func<bool> isEnabledFunc)
    {
      // At startup, access is taken at Begin and released at End.
      return new SharedDeviceTask(deviceSymbol, isEnabledFunc, SmartStartupStage.Begin.ToString(), SmartStartupStage.End.ToString());
    }

    /// <summary>
    /// Creates the task for shutdown.
    /// </summary>
    /// <param name="deviceSymbol">The device symbol.</param>
    /// <param name="isEnabledFunc">The function which defines whether the task should be enabled or not.</param>
    /// <returns>The task which can be used for set shutdown.</returns>
    public static SharedDeviceTask CreateTaskForShutdown(ISymbol deviceSymbol, Func<bool> isEnabledFunc)
    {
      // At shutdown, access is taken at InitialSettings and released at End.
      return new SharedDeviceTask(deviceSymbol, isEnabledFunc, SmartShutdownStage.InitialSettings.ToString(), SmartShutdownStage.End.ToString());
    }

    #endregion
    /// <summary>
    /// Checks whether this class supports the given device
    /// </summary>
    /// <param name="deviceSymbol">The device</param>
    /// <returns>True, if the device provides the commands to acquire and release exclusive access</returns>
    public static bool CanUseTask(ISymbol deviceSymbol)
    {
      // Same lookup as the constructor, but deviceSymbol must not be null here.
      ICommand acquireEA = (deviceSymbol.Child(SymbolNameAcquireEA) as ICommand);
      ICommand releaseEA = (deviceSymbol.Child(SymbolNameReleaseEA) as ICommand);
      return (acquireEA != null && releaseEA != null);
    }

    #region ISmartXTask Members

    /// <summary>
    /// Defines used stages for this task.
    /// </summary>
    /// <param name="args">The stage arguments.</param>
    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      // Register the acquire and the release stage (fixed start time)
      args.RegisterStage(m_AcquireEAStage, MethodTime.Zero);
      // Both stages are registered at offset zero.
      args.RegisterStage(m_ReleaseEAStage, MethodTime.Zero);
    }

    /// <summary>
    /// Creates used steps in the given stage.
    /// </summary>
    /// <param name="args">The step arguments.</param>
    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      // This is called once per stage, and the stage name decides which command is added. If both
      // names were equal, both steps would land in one stage.
      if (args.Stage.Name == m_AcquireEAStage)
      {
        var timeStep = args.Stage.TimeSteps[0];
        var acqEATask = args.Method.CreateStep(m_AcquireEA);
        // Inserting at index 0 puts the acquire step ahead of any step already in that time step,
        // so access is taken before those steps run.
        timeStep.SymbolSteps.Insert(0, acqEATask);
      }

      if (args.Stage.Name == m_ReleaseEAStage)
      {
        // The release is added as a command step at time zero of the release stage.
        args.Method.AddCommandStep(args.Stage, MethodTime.Zero, m_ReleaseEA);
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance can create steps.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance can create steps; otherwise, <c>false</c>.
    /// </value>
    public bool CanCreateSteps { get { return m_IsEnabledFunc(); } }

    #endregion
  }
}
