/*
 * Adds acquisition-on and acquisition-off commands for one channel to the startup method. The
 * channel is either fixed at construction or read from a selector each time a command is looked
 * up, so a changed selection takes effect on the next lookup. Both stages are registered with zero
 * minimum duration. The start stage gets the AcqOn step in its first time step. The stop stage
 * gets AcqOff inside a conditional block on "System.MethodIsRunning".
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  /// <summary>
  /// Turns acquisition on at beginning of method and off at end.
  /// </summary>
  public class AcquisitionTask : ISmartXTask
  {
    #region private members

    /// <summary>
    /// Child symbol names looked up under the channel to find the two commands.
    /// </summary>
    private const string AcqOn = "AcqOn";
    private const string AcqOff = "AcqOff";

    /// <summary>
    /// Its CanCreateSteps is the first gate of this task's CanCreateSteps.
    /// </summary>
    private ISmartXSettingsNode m_Settings;
    /// <summary>
    /// Only one of the selector and the fixed channel is set, depending on which constructor ran.
    /// </summary>
    private SymbolSelector m_ChannelSelector;
    private ISymbol m_Channel;
    
    /// <summary>
    /// The fixed channel wins. Otherwise the selector's current selection is used, but only while
    /// it reports symbols available. Null otherwise, which both command getters pass on as null.
    /// </summary>
    ISymbol GetChannel()
    {
      if (m_Channel != null)
        return m_Channel;
      else if (m_ChannelSelector != null && m_ChannelSelector.AreSymbolsAvailable)
        return m_ChannelSelector.SelectedSymbol;
      return null;
    }

    /// <summary>
    /// Resolved on every call rather than cached, so it follows the selector. Null when there is no
    /// channel or the "AcqOn" child is not an ICommand.
    /// </summary>
    ICommand GetAcqOnCommand()
    {
      ISymbol channel = GetChannel();
      if (channel == null)
        return null;
      return channel.Child(AcqOn) as ICommand;
    }

    ICommand GetAcqOffCommand()
    {
      ISymbol channel = GetChannel();
      if (channel == null)
        return null;
      return channel.Child(AcqOff) as ICommand;
    }

    #endregion

    #region ISmartXTask implementation

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="deviceSettingsNode">New startup node.</param>
    /// <param name="channel">Channel symbol</param>
    public AcquisitionTask(ISmartXSettingsNode deviceSettingsNode, ISymbol channel)
    {
      if (deviceSettingsNode == null)
        throw new ArgumentNullException("deviceSettingsNode");
      if (channel == null)
        throw new ArgumentNullException("channel");

      m_Settings = deviceSettingsNode;
      m_Channel = channel;
    }

    /// <summary>
    /// Constructor for channel selection
    /// </summary>
    /// <param name="deviceSettingsNode">New startup node.</param>
    /// <param name="channelSelector">Selector for acquisition channel</param>
    public AcquisitionTask(ISmartXSettingsNode deviceSettingsNode, SymbolSelector channelSelector)
    {
      if (deviceSettingsNode == null)
        throw new ArgumentNullException("deviceSettingsNode");
      if (channelSelector == null)
        throw new ArgumentNullException("channelSelector");

      m_Settings = deviceSettingsNode;
      m_ChannelSelector = channelSelector;
    }

    /// <inheritdoc/>
    public void OnDefineStages(SmartXDefineStageArgs args)
    {
      // Both stages use MethodTime.Zero, so this task asks for no minimum stage length.
      args.RegisterStage(SmartStartupStage.StartAcquisition, MethodTime.Zero);
      args.RegisterStage(SmartStartupStage.StopAcquisition, MethodTime.Zero);
    }

    /// <inheritdoc/>
    public void OnCreateSteps(SmartXCreateStepsArgs args)
    {
      // Stages are matched by comparing the stage name with the enum's string form. A stage
      // matching neither name gets no steps from this task.
      if (args.Stage.Name == SmartStartupStage.StartAcquisition.ToString())
      {
        ISymbolStep step = args.Method.CreateStep(GetAcqOnCommand());
        args.Stage.TimeSteps[0].SymbolSteps.Add(step);
      }
      if (args.Stage.Name == SmartStartupStage.StopAcquisition.ToString())
      {
        // First() throws if the stop stage has no time steps.
        ITimeStep step = args.Stage.TimeSteps.First();
        ISymbolStep[] commands = new ISymbolStep[] {
          args.Method.CreateStep(GetAcqOffCommand()),
        };
        // A null else branch means nothing is added when the condition is false.
        args.Method.AddIfBlock(step, "System.MethodIsRunning", commands, null);
      }
    }

    /// <summary>
    /// <see cref="ISmartXTask"/>
    /// Returns true if SamplerSettingsNode.CanCreateSteps is true, if the selected channel is translated and if the AcqOn and the AcqOff command are available.
    /// </summary>
    public bool CanCreateSteps
    {
      get
      {
        // Short-circuits in order. A selector without available symbols yields a null channel and
        // so false.
        return m_Settings.CanCreateSteps && GetAcqOnCommand() != null && GetAcqOffCommand() != null;
      }
    }

    #endregion
  }
}
