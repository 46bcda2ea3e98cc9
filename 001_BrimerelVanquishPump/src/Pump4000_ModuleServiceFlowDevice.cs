/*
 * Creates a separate DDK service device under a pump device and publishes service commands and
 * properties on it: self test, pressure zeroing, purge valve state, maximum pressure limit,
 * proportioning valve counter reset, modal command abort and HPG sync ID. Init must run before
 * Connect or any handler, because it builds the device, the symbols and the queue of parameter
 * properties that OnStatusChange later refreshes from each incoming status package. Commands go
 * out through the communication link with a callback, and the callbacks write audit messages and
 * update shared flags such as the self test state, which ReadyForInject and the preflight end
 * check read. The valve counter reset is synchronous: it sends one request per valve and polls
 * until the callback clears a pending flag or ten seconds pass.
 */
using System;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Mivotor.Pump4000Utils;

namespace Brimerel.Vanquish.Pump
{
  // Handles the commands and states of the Chromeleon service device
  internal class Pump4000_ModuleServiceFlowDevice : IVanquish_Module
  {
    /// <summary>
    /// Set in Init by casting the generic driver info, and the DDK property returns null while this
    /// is null.
    /// </summary>
    IVanquishPump_DriverInfo               m_DriverInfo;
    IVanquish_CommunicationLink            m_CommLink;
    IDevice                                m_DDKServiceDevice;
    /// <summary>
    /// Properties that mirror device parameters. OnStatusChange passes every status package to each
    /// of them. It is created in Init, so it is null before Init.
    /// </summary>
    Queue<IVanquish_Property>              m_ParameterQueue;

    /// <summary>
    /// Prefix for the device parameter names sent over the link. For example, with "Pump" the self
    /// test request becomes "Pump.Selftest=" and valve A's counter becomes "Pump.CounterValveA".
    /// </summary>
    string                                 m_internalName;
    /// <summary>
    /// True from sending the self test until a final response arrives. While it is set, the self
    /// test preflight reports an error during a ready check. Connect resets it.
    /// </summary>
    bool                                   m_bSelftestRunning;
    /// <summary>
    /// Decides in Init whether the proportioning valve reset command is created. Only
    /// HighPressureValve qualifies, and only on pumps that are neither HPG nor isocratic.
    /// </summary>
    EFlowHandlerType                       m_flowUnitType;

    #region Symbols - Commands
    ICommand                               m_cmd_Selftest;
    /// <summary>
    /// Boolean symbol where 1 means passed ("Yes") and 0 means not passed. ReadyForInject and
    /// OnPreflightEnd block on 0.
    /// </summary>
    IIntProperty                           m_prop_SelfTestPassed;

    ICommand                               m_cmd_SetPressureZero;
    /// <summary>
    /// MaxPressure returns null until this property and its symbol exist.
    /// </summary>
    Vanquish_PropertyInt                   m_prop_MaxPressure;

    /// <summary>
    /// Created only for Horizon pumps. Otherwise it stays null and is never queued.
    /// </summary>
    Vanquish_PropertyInt                   m_prop_PurgeValve;

    // Command to reset all internal proportioning valve cycles
    ICommand                               m_cmd_ResetMixingValveCounter;

    /// <summary>
    /// Only an OnCommand handler is attached, so no preflight check guards this command.
    /// </summary>
    ICommand                               m_cmd_AbortModalCommand;

    // ILINK
    IIntProperty m_prop_HPG_Sync_ID;
    #endregion IPC-Commands

    #region Variables to write resistance
    /// <summary>
    /// Guards OnWriteResistance so that a second request is refused until the response to the first
    /// one arrives.
    /// </summary>
    bool m_bWritingResistance = false;
    #endregion

    #region Variables for reset of proportioning valves
    /// <summary>
    /// Set for the whole run of the reset command handler, so a preflight of another reset during
    /// that time reports an error.
    /// </summary>
    bool                                   m_bResetPending = false;
    /// <summary>
    /// Set before each valve request and cleared by ResetValveCounterCallback. ResetValveCounter
    /// polls this flag to wait for the answer.
    /// </summary>
    bool                                   m_bResetCallbackPending = false;
    /// <summary>
    /// Set by a timeout or a failed callback. It stops the loop over the remaining valves and
    /// suppresses the finished message and the event.
    /// </summary>
    bool                                   m_bResetErrorOccured = false;
    /// <summary>
    /// Raised once after valves A to D have all been reset without a timeout or failed result.
    /// </summary>
    internal event ResetProportioningValves OnResetProportioningValves;
    #endregion Variables for reset of proportioning valves

    /// <summary>
    /// Reads through the driver info, so it returns null before Init or when the driver info was
    /// not an IVanquishPump_DriverInfo.
    /// </summary>
    IDDK DDK
    {
      get
      {
        if(m_DriverInfo == null)
          return null;
        return m_DriverInfo.DDK;
      }
    }

    //============================================================================
    internal Pump4000_ModuleServiceFlowDevice(string internalName, EFlowHandlerType flowUnitType)
    {
      // Stores only the name and the flow unit type. All symbols are created later in Init.
      m_internalName  = internalName;
      m_flowUnitType  = flowUnitType;
    }

    //============================================================================
    internal int? MaxPressure
    {
      get
      {
        // Returns null when the property or its symbol is missing. Otherwise it returns the
        // symbol's current value, which may itself be null.
        if(m_prop_MaxPressure     != null &&
           m_prop_MaxPressure.Property != null)
        {
          return m_prop_MaxPressure.Property.Value;
        }
        return null;
      }
    }

    //============================================================================
    public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
    {
      m_DriverInfo         = driverInfo as IVanquishPump_DriverInfo;
      m_CommLink           = commLink;

      // Used only to get the unit name for bar for the max pressure property.
      UnitConversion unitConv = new UnitConversion();

      // Create a separate device for the service commands
      m_DDKServiceDevice   = DDK.CreateDeviceOnInstrument(owner.Name + "_Service", Pump.Properties.Resources.HID_MainServiceDevice, owner.InstrumentMap);
      m_DDKServiceDevice.SetOwner(owner);
      m_DDKServiceDevice.AuditLevel = AuditLevel.Service;

      // Must exist before the purge valve and max pressure properties are enqueued below.
      m_ParameterQueue     = new Queue<IVanquish_Property>();

      m_cmd_Selftest       = m_DDKServiceDevice.CreateCommand("SelfTest", Pump.Properties.Resources.HID_SelfTest);
      m_cmd_Selftest.AuditLevel = AuditLevel.Service;
      // The preflight handler rejects a new self test during a ready check while one is already
      // running.
      m_cmd_Selftest.OnPreflightCommand += new CommandEventHandler(m_cmd_Selftest_OnPreflightCommand);
      m_cmd_Selftest.OnCommand          += new CommandEventHandler(m_cmd_Selftest_OnCommand);

      // Initialised to 1, so the pump counts as passed until a self test, pressure zero or
      // Operational status reports otherwise.
      m_prop_SelfTestPassed  = m_DDKServiceDevice.CreateBooleanProperty("SelfTestPassed",Pump.Properties.Resources.HID_SelfTestPassed, "No", "Yes");
      m_prop_SelfTestPassed.AuditLevel = AuditLevel.Service;
      m_prop_SelfTestPassed.Update(1);

      m_cmd_SetPressureZero = m_DDKServiceDevice.CreateCommand("SetPressureZero", Pump.Properties.Resources.HID_SetPressureZero);
      m_cmd_SetPressureZero.AuditLevel = AuditLevel.Service;
      m_cmd_SetPressureZero.OnPreflightCommand += new CommandEventHandler(m_cmd_SetPressureZero_OnPreflightCommand);
      m_cmd_SetPressureZero.OnCommand          += new CommandEventHandler(m_cmd_SetPressureZero_OnCommand);

      // Create only if the pump is a Vanquish horizon pump!
      if(m_DriverInfo.Main.Driver.IsHorizonPump == true)
      {
        // DDKDevice returns m_DDKServiceDevice, so this property also lives on the service device.
        // Its values come from PurgeValveStateEN.
        m_prop_PurgeValve  = new Vanquish_PropertyInt(DDK, DDKDevice,"PurgeValve", "", AuditLevel.Service, typeof(PurgeValveStateEN));
        if(m_prop_PurgeValve != null)
        {
          m_prop_PurgeValve.InitSymbol(commLink, m_internalName + ".PurgeValve", false);
          m_ParameterQueue.Enqueue(m_prop_PurgeValve);
        }
      }

      // Create Property for max pressure with the min and max limits.
      m_prop_MaxPressure = new Vanquish_PropertyInt(DDK, m_DDKServiceDevice, 
                                                    "MaxPressureUpperLimit", Pump.Properties.Resources.HID_MaxPressureUpperLimit, 
                                                    AuditLevel.Service, 
                                                    0, 1000000, unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.BAR));
      // Range 0 to 1000000 with the bar unit name. Enqueuing it lets status packages keep its
      // value current.
      if(m_prop_MaxPressure != null)
      {
        m_prop_MaxPressure.InitSymbol(commLink, m_internalName + ".Pressure.UpperLimit.Max", true);
        m_ParameterQueue.Enqueue(m_prop_MaxPressure);
      }

      // Only for Flow modules! (not for MonolithModules)
      if((m_DriverInfo.PumpType != PumpModelVariantEnums.HPG) && 
         (m_DriverInfo.PumpType != PumpModelVariantEnums.Isocratic) &&
         (m_flowUnitType == EFlowHandlerType.HighPressureValve))
      {
        // Reset the internal counter for the proportioning valve cycles!
        m_cmd_ResetMixingValveCounter = m_DDKServiceDevice.CreateCommand("ResetProportioningValveCounters", Pump.Properties.Resources.HID_ResetPropValveCycles);
        // Created only for pumps that are neither HPG nor isocratic and whose flow unit is a high
        // pressure valve. Otherwise the field stays null and no command exists.
        if(m_cmd_ResetMixingValveCounter != null)
        {
          m_cmd_ResetMixingValveCounter.OnPreflightCommand += new CommandEventHandler(m_cmd_ResetMixingValveCounter_OnPreflightCommand);
          m_cmd_ResetMixingValveCounter.OnCommand          += new CommandEventHandler(m_cmd_ResetMixingValveCounter_OnCommand);
        }
      }

      // Command to AbortModalCommand
      m_cmd_AbortModalCommand = m_DDKServiceDevice.CreateCommand("AbortModalCommand", Pump.Properties.Resources.HID_Debug_Device);
      if(m_cmd_AbortModalCommand != null)
      {
        m_cmd_AbortModalCommand.OnCommand += new CommandEventHandler(m_cmd_AbortModalCommand_OnCommand);
      }

      // ILink
      if(m_DriverInfo.Main.Driver.PumpType == PumpModelVariantEnums.HPG)
      {
        // The range 0 to 65535 matches the configuration check below, and 0 is shown as
        // NotSupported.
        ITypeInt priValueType = DDK.CreateInt(0, 65535);
        priValueType.AddNamedValue("NotSupported", 0);

        m_prop_HPG_Sync_ID = m_DDKServiceDevice.CreateProperty("HPGSyncID", "", priValueType) as IIntProperty;
        m_prop_HPG_Sync_ID.AuditLevel = AuditLevel.Service;
        // Read-only for users, because the value comes only from the configuration or the fallback
        // of 0.
        m_prop_HPG_Sync_ID.Writeable = false;

        if (m_DriverInfo.Main.Driver.IsHorizonPump)
        {
          // Reads the device parameter HPGSyncID of section "Pump" from the configuration, with
          // "0" as the default.
          string strHPGSyncID = ((ConfigurationParser)m_DriverInfo.Cfg).DeviceParameter("Pump", "HPGSyncID", "0");
          // Unparsable or out-of-range text falls back to 0 (NotSupported). For example, "70000"
          // or "-1" gives 0, while "12" gives 12.
          if (int.TryParse(strHPGSyncID, out int intHPGSyncID) && (intHPGSyncID >= 0) && (intHPGSyncID <= 65535))
          {
            m_prop_HPG_Sync_ID.Update(intHPGSyncID);
          }
          else
          {
            m_prop_HPG_Sync_ID.Update(0);
          }
        }
        else
        {
          // Always NotSupported if ILINK is not supported by the SW
          m_prop_HPG_Sync_ID.Update(0);
        }

        // No error checking because these symbols are not usually needed
      }

      // Attached last, once the self test symbol exists that OnPreflightEnd reads.
      m_DDKServiceDevice.OnPreflightEnd += new PreflightEventHandler(OnPreflightEnd);
    } 

    //============================================================================
    public bool Connect()
    {
      // Clears both busy flags on every connect, so a request whose answer was lost on an earlier
      // connection does not block new ones.
      m_bSelftestRunning   = false;
      m_bWritingResistance = false;

      // Set the HPG sync ID
      if (m_prop_HPG_Sync_ID != null && m_prop_HPG_Sync_ID.Value != null && m_prop_HPG_Sync_ID.Value > 0 &&
          (m_DriverInfo.Main.FirmwareMajorVersion >= 2 ||
           (m_DriverInfo.Main.FirmwareMajorVersion == 1 && m_DriverInfo.Main.FirmwareMinorVersion >= 60)))
      {
        // Sent only for an ID above 0 with firmware 1.60 or later. For example, 1.59 skips it,
        // while 1.60 and 2.0 send it. The ID is written to "<name>.LinkID.StrokeSync".
        VanquishCommPackage package = new VanquishCommPackage( m_internalName + ".LinkID.StrokeSync", 
          m_prop_HPG_Sync_ID.Value.Value, new VanquishCommandCallback(OnHPGSyncCmdIDCallback));
        m_CommLink.TaskSend(package);
      }

      // Returns true whether or not the ID was sent. A rejected ID shows up only as a warning from
      // the callback.
      return true;
    }

    //============================================================================
    public bool Disconnect()
    {
      // Nothing is held per connection, so disconnecting always succeeds.
      return true;
    }

    //============================================================================
    public bool ReadyForInject()
    {
      // Injection is not allowed when selftest did not pass!
      if(m_prop_SelfTestPassed != null)
      {
        // A value of 0 blocks injection and any other value allows it. A symbol without a value
        // lets injection go ahead.
        if (m_prop_SelfTestPassed.Value.HasValue)
          return m_prop_SelfTestPassed.Value.Value != 0;
      }
      return true;
    }


    #region IModule Members
    //============================================================================
    public string ModuleName()
    {
      // Returns an empty name.
      return "";
    }
    //============================================================================
    public IDevice DDKDevice
    {
      get
      {
        // Exposes the service device, not the owner pump device.
        return m_DDKServiceDevice;
      }
    }

    //============================================================================
    public void OnStatusChange(VanquishCommPackage package)
    {
      // Every queued property sees every package, and each property decides from the package
      // itself whether to update.
      foreach( IVanquish_Property prop in m_ParameterQueue )
      {
        if (prop != null)
        {
          prop.UpdateParameter(package);
        }
      }

      // The Operational status value is copied into SelfTestPassed. A response without an integer
      // leaves the current value unchanged.
      if(package.IsStatusFromProperty(m_internalName + ".Operational"))
      {
        // Selftest status changed
        int? selftestPassed = VanquishUtilities.GetIntParameterFromResponse(package.Response);
        if(selftestPassed != null)
        {
          m_prop_SelfTestPassed.Update(selftestPassed);
        }
      }
    }

    //============================================================================
    public void OnRevoked(Mivotor.Chromeleon.DDK.IPort_User port)
    {
    }

    public IEnumerable<IVanquish_Module> ChildModules
    {
      get
      {
        // Returns null, because the service module has no child modules.
        return null;
      }
    }
    #endregion IModule Members

    #region Preflight events
    //============================================================================
    void OnPreflightEnd(PreflightEventArgs args)
    {
      // Adds an error only when the self test value is 0 and the run is both a ready check and a
      // sample. A missing value or a reference run passes.
      if(m_prop_SelfTestPassed != null)
      {
        if (m_prop_SelfTestPassed.Value.HasValue)
        {
        // Self Test is required
        if (m_prop_SelfTestPassed.Value.Value == 0 &&            // Not passed successfully
          args.RunContext.IsReadyCheck == true &&              // Ready check
          args.RunContext.IsSample == true)                    // Sample (not reference)
      {
        m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.PF_Err_Selftest_Failed);
      }
    }
      }
    }
    #endregion Preflight events

    #region Selftest
    //============================================================================
    void m_cmd_Selftest_OnPreflightCommand(CommandEventArgs args)
    {
      // Only ready checks fail here. Other preflight contexts let a second self test through while
      // one is running.
      if(m_bSelftestRunning == true &&    // Selftest is running
         args.RunContext.IsReadyCheck == true)           // Ready check
      {
        m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.PF_Err_SelftestRunning);
      }
    }

    //============================================================================
    void m_cmd_Selftest_OnCommand(CommandEventArgs args)
    {
      // The flag is set before sending, so a ready check right after the command already sees the
      // test as running.
      m_bSelftestRunning = true;
      m_CommLink.TaskSend(new VanquishCommPackage(m_internalName + ".Selftest=",
        new VanquishCommandCallback(OnSelfTestResponse)));
    }

    //============================================================================
    public void OnSelfTestResponse(VanquishCommPackage package)
    {
      // ExecutionStarted sets passed to 0 and keeps the running flag while the test runs. Success
      // restores 1. A failure or any unexpected result leaves 0 and ends the running state.
      switch(package.Result)
      {
        case ECommunicationResults.ExecutionStarted:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Pump.Properties.Resources.InitSelfTest);
          m_prop_SelfTestPassed.Update(0);
          break;
        case ECommunicationResults.Success:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Pump.Properties.Resources.SelfTestPassed);
          m_prop_SelfTestPassed.Update(1);
          m_bSelftestRunning = false;
          break;
        case ECommunicationResults.ExecutionFailed:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.SelfTestError);
          // Turns the error contained in the response into messages through the communication
          // link.
          ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
          m_prop_SelfTestPassed.Update(0); // Injection is not allowed when selfttest failed!
          m_bSelftestRunning = false;
          break;
        default:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.SelfTestError);
          m_prop_SelfTestPassed.Update(0);
          m_bSelftestRunning = false;
          break;
      }
    }
    #endregion Selftest

    #region SetPressureZero
    //============================================================================
    void m_cmd_SetPressureZero_OnPreflightCommand(CommandEventArgs args)
    {
    }

    //============================================================================
    void m_cmd_SetPressureZero_OnCommand(CommandEventArgs args)
    {
      m_CommLink.TaskSend(new VanquishCommPackage(m_internalName + ".SetPressureZero=",
        new VanquishCommandCallback(OnSetPressureZeroResponse)));
    }

    //============================================================================
    public void OnSetPressureZeroResponse(VanquishCommPackage package)
    {
      // A failed pressure zero also sets SelfTestPassed to 0, which blocks injection until a self
      // test succeeds or an Operational status reports otherwise.
      switch(package.Result)
      {
        case ECommunicationResults.ExecutionStarted:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Pump.Properties.Resources.InitSetPressureZero);
          break;
        case ECommunicationResults.Success:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Pump.Properties.Resources.SetPressureZeroPassed);
          break;
        case ECommunicationResults.ExecutionFailed:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.SetPressureZeroError);
          ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
          m_prop_SelfTestPassed.Update(0);// Injection is not allowed when selfttest failed!
          break;
        default:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.SetPressureZeroError);
          m_prop_SelfTestPassed.Update(0);
          break;
      }
    }
    #endregion SetPressureZero

    #region WriteResistance
    //============================================================================
    void OnWriteResistance(CommandEventArgs args)
    {
      // A second call while a write is in progress only logs an error. The request name
      // "Flm.WriteFlowSelector" is fixed and is not prefixed with the internal name.
      if(m_bWritingResistance == false)
      {
        m_bWritingResistance = true;
        m_CommLink.TaskSend(new VanquishCommPackage("Flm.WriteFlowSelector",
          new VanquishCommandCallback(OnWriteResistanceResponse)));
      }
      else
      {
        m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.Err_WriteResistanceInProgress);
      }
    }

    //============================================================================
    public void OnWriteResistanceResponse(VanquishCommPackage package)
    {
      // Every result except ExecutionStarted clears the busy flag, so success, failure and unknown
      // results all allow a new write.
      switch(package.Result)
      {
        case ECommunicationResults.ExecutionStarted:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Pump.Properties.Resources.WriteResistanceStarted);
          break;
        case ECommunicationResults.Success:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Pump.Properties.Resources.WriteResistanceDone);
          m_bWritingResistance = false;
          break;
        case ECommunicationResults.ExecutionFailed:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.WriteResistanceError);
          ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
          m_bWritingResistance = false;
          break;
        default:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.WriteResistanceError);
          m_bWritingResistance = false;
          break;
      }
    }
    #endregion WriteResistance

    #region AbortModalCommand
    //============================================================================
    void m_cmd_AbortModalCommand_OnCommand(CommandEventArgs args)
    {
      m_CommLink.TaskSend(new VanquishCommPackage(m_internalName + ".AbortModalCommand",
        new VanquishCommandCallback(OnAbortModalCommandResponse)));
    }

    //============================================================================
    public void OnAbortModalCommandResponse(VanquishCommPackage package)
    {
      // Only failures and unknown results are reported. Started and success stay silent.
      switch(package.Result)
      {
        case ECommunicationResults.ExecutionFailed:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.AbortModalCommandError);
          ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
          break;
        case ECommunicationResults.Success:
        case ECommunicationResults.ExecutionStarted:
          // nothing to do
          break;
        default:
          m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.AbortModalCommandError);
          break;
      }
    }
    #endregion AbortModalCommand

    #region ResetxxValveCounter
    //============================================================================
    void m_cmd_ResetMixingValveCounter_OnPreflightCommand(CommandEventArgs args)
    {
      // Reports an error while a reset is in progress. The flag stays set for the whole
      // synchronous command handler.
      if(m_bResetPending == true)
      {
        m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Pump.Properties.Resources.Pf_Err_ResetPropValvesPending);
      }
    }

    //============================================================================
    void m_cmd_ResetMixingValveCounter_OnCommand(CommandEventArgs args)
    {
      // All three flags start cleared, so a state left behind by an earlier run cannot end this
      // one early.
      m_bResetPending      = true;
      m_bResetErrorOccured = false;
      m_bResetCallbackPending = false;
      try
      {
        // Resets valves A to D in order and stops at the first error. For example, a timeout on B
        // skips C and D. Each valve can block for up to ten seconds, so about forty seconds in the
        // worst case.
        for (char valve = 'A'; valve <= 'D'; valve++)
        {
          if (m_bResetErrorOccured)
            break;
          ResetValveCounter(valve);
        }
      }
      catch (Exception e)
      {
        // An exception is dumped but does not set the error flag by itself. The finished message
        // and the event still follow unless a valve had already failed.
        m_DriverInfo.DumpException(m_DDKServiceDevice.Name, e);
      }

      if(m_bResetErrorOccured == false)
      {
        m_DDKServiceDevice.AuditMessage(AuditLevel.Info, Pump.Properties.Resources.ResetPropValveFinished);
        if(OnResetProportioningValves != null)
        {
          OnResetProportioningValves();
        }
      }

      // Flags are cleared whatever the outcome, so a later reset can pass preflight.
      m_bResetPending      = false;
      m_bResetErrorOccured = false;
      m_bResetCallbackPending = false;
    }

    //============================================================================
    private void ResetValveCounter(char valve)
    {
      // For example, internal name "Pump" and valve 'B' give "Pump.CounterValveB", which is then
      // set to 0.
      string strIndex = string.Format("{0}.CounterValve{1}", m_internalName, valve.ToString());

      // Set before sending, so a callback that arrives quickly is not overwritten afterwards.
      m_bResetCallbackPending = true;

      DateTime startTime = DateTime.Now;
      TimeSpan currentSpan = new TimeSpan(0);

      m_CommLink.TaskSend(new VanquishCommPackage(strIndex, 0, new VanquishCommandCallback(ResetValveCounterCallback)));
      // Checks every 100 ms and ends when the callback clears the flag or when at least ten
      // seconds have passed since sending.
      while (m_bResetCallbackPending && currentSpan.TotalSeconds < 10)
      {
        currentSpan = DateTime.Now - startTime;
        System.Threading.Thread.Sleep(100);
      }
      // A flag that is still set means no callback arrived within the time limit.
      if (m_bResetCallbackPending)
      {
        // Timeout has occured!
        m_DDKServiceDevice.AuditMessage(AuditLevel.Warning, Pump.Properties.Resources.ErrorResetProportioningValve);
        m_bResetErrorOccured = true;
      }
    }

    //============================================================================
    void ResetValveCounterCallback(VanquishCommPackage cmd)
    {
      try
      {
        // Any result other than Success counts as a failure. Only ExecutionFailed has its error
        // text parsed before the warning.
        if(cmd.Result != ECommunicationResults.Success)
        {
          if (cmd.Result == ECommunicationResults.ExecutionFailed)
            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);

            m_DDKServiceDevice.AuditMessage(AuditLevel.Warning, Pump.Properties.Resources.ErrorResetProportioningValve);
          m_bResetErrorOccured = true;
        }
      }
      catch (Exception e)
      {
        m_DriverInfo.DumpException(m_DDKServiceDevice.Name, e);
      }
      // Cleared even after an exception, so the polling loop in ResetValveCounter ends without
      // waiting for the timeout.
      m_bResetCallbackPending = false;
    }
    #endregion ResetValveCounter

    #region ForceMax Pressure limit
    /// <summary>
    /// Hands a set-parameter response to the max pressure property's callback. Does nothing when
    /// the property was not created.
    /// </summary>
    internal void ForcePressureUpperLimitMax(VanquishCommPackage cmd)
    {
      if (m_prop_MaxPressure != null)
      {
        m_prop_MaxPressure.OnSetIntParameterCallback(cmd);
      }
    }
    #endregion ForceMax Pressure limit

    #region ILINK
    private void OnHPGSyncCmdIDCallback(VanquishCommPackage cmd)
    {
      // A successful answer needs no action. Any other result writes a warning.
      if (cmd.Result != ECommunicationResults.Success)
      {
        if (cmd.Result == ECommunicationResults.ExecutionFailed)
        {
          ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
        }


        // The warning goes to the device registered for source "Flow1", not to the service device,
        // and is skipped if no such device is found.
        IDevice pumpHeadDevice = m_CommLink.GetDeviceFromSource("Flow1");
        if (pumpHeadDevice != null)
        {
          pumpHeadDevice.AuditMessage(AuditLevel.Warning, Pump.Properties.Resources.Error_SetHPGSyncID);
        }
      }
    }
    #endregion ILINK
  }
}
