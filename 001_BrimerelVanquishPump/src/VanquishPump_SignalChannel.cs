using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Utils;


namespace Brimerel.Vanquish.Pump
{
  /// <summary>
  /// This class encapsulates a device driver for a data channel.
  /// </summary>
  internal class VanquishPump_SignalChannel : IVanquish_Module
  {
    // the channel DDK Symbol
    private IChannel m_chl;

    // driver info
    private IVanquishPump_DriverInfo m_DriverInfo;

    // communication link
    private Brimerel.Vanquish.Utils.IVanquish_CommunicationLink m_CommLink;

    // the firmware module to which we are connected
    private string m_AttachedModuleName;

    // Name of this channel in firmware - see HPGAVanquishPump.cfg
    private string m_InternalChannelName;

    // Internal name of the flow unit whose limit parameters define the pressure unit
    private string m_CfgFlowUnitInternalName;

    /// command sent to firmware to start data acquisition; may depend on version of firmware and instrument configuration.
    private string m_channelAcqCommand;

    private string m_channelIDStr;

    private double m_stdFactor;
    private double m_signalFactor;

    /// Channel Name
    private string m_ChannelName;

    /// Physical Quantity of Channel
    private VPUMP_ChannelTypes m_ChannelType;

    // the signal type and unit for this channel -- all values get automatically converted coming into Chromeleon
    private ITypeDouble m_signalType;

    // previous Data Value for Filtering
    private Int64? m_previousValue;

    private int m_noOfPoints;

    private double? m_expectedDataTime;

    // time of the latest transfer of a method to the run
    private DateTime m_latestBaseTimeReset;

    // if true then a message concerning a spurious data package received while acquisition is off shall be sent as audit message.
    private bool m_bIssueSpuriousDataPackageMessage;
    private bool m_bInDiagnosticRun;

    // queue for parameter
    private Queue<IVanquish_Property> m_parameterQueue;

    // parameter
    private Vanquish_PropertyInt m_paramPressureFactor;
    private Vanquish_PropertyInt m_paramPressureOffset;

    private IIntProperty m_switchFilter;
    private IDoubleProperty m_filterFactor;

    public VanquishPump_SignalChannel(string internalChannelName, string flowUnitInternalName)
    {
      m_InternalChannelName = internalChannelName;
      m_CfgFlowUnitInternalName = flowUnitInternalName;

      m_parameterQueue = new Queue<IVanquish_Property>();
    }

    //---------------------------------------------------------------------

    public void Init(Brimerel.Vanquish.Utils.IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
    {
      // Precondition: driver must implement IVanquishPump_DriverInfo. Otherwise m_DriverInfo is
      // null and the next line throws.
      m_DriverInfo = driver as IVanquishPump_DriverInfo;
      m_CommLink = commLink;

      m_ChannelName = m_DriverInfo.Cfg.ChannelName(m_InternalChannelName);

      m_AttachedModuleName = m_DriverInfo.Cfg.ChannelAttachedFlowInternalName(m_InternalChannelName);
      m_channelIDStr = m_DriverInfo.Cfg.ChannelAttachedChannelID(m_InternalChannelName);
      m_ChannelType = m_DriverInfo.Cfg.ChannelType(m_InternalChannelName);
      m_channelAcqCommand = m_DriverInfo.Cfg.ChannelAcqCommand(m_InternalChannelName);

      CmHelpers.UnitConversion physUnitConv = new CmHelpers.UnitConversion();

      string hintDisplayName;
      // Signal (pressure) range may vary by installation, as Engine supplies units as part of scan around current (possibly high) pressure.
      // We define here, as recommended by AIS, a wide enough range for the readback to work. This will only affect channel appearance in System Viewer.
      if (m_ChannelType == VPUMP_ChannelTypes.Pressure_COL)
      {
        m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 5, minimum: -10000.0, maximum: 10000.0);
        // The unit comes from the flow unit's pressure limit parameter and defaults to "bar".
        m_signalType.Unit = m_DriverInfo.Cfg.LimitParameter(m_CfgFlowUnitInternalName, "Pressure", "Unit", "bar");
        hintDisplayName = Properties.Resources.hidPressureChannel;
      }
      else
        if (m_ChannelType == VPUMP_ChannelTypes.MotorPosition)
        {
          m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 5, minimum: -400.0, maximum: 400.0);
          m_signalType.Unit = physUnitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Mass);
          hintDisplayName = Properties.Resources.hidMotorPositionChannel;
        }
        else
          if (m_ChannelType == VPUMP_ChannelTypes.MotorCurrent)
          {
            m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 5, minimum: -200.0, maximum: 200.0);
            m_signalType.Unit = physUnitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.ElectricCurrent);
            hintDisplayName = Properties.Resources.hidMotorCurrentChannel;
          }
          else if (m_ChannelType == VPUMP_ChannelTypes.Firmware_Revision)
          {
            m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 2, minimum: -2000.0, maximum: 2000.0);
            m_signalType.Unit = physUnitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.AmountPerVolume);
            hintDisplayName = Properties.Resources.hidVanquishPosition;
          }
          else if (m_ChannelType == VPUMP_ChannelTypes.SupplyPressure)
          {
            m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 3, minimum: 0.0, maximum: 1000.0);
            m_signalType.Unit = physUnitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Pressure);
            hintDisplayName = Properties.Resources.hidVanquishDegasserPress;
          }
          else if (m_ChannelType == VPUMP_ChannelTypes.SupplyCurrent)
          {
            m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 3, minimum: 0.0, maximum: 20000.0);
            m_signalType.Unit = physUnitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.ActivityConcentration);
            hintDisplayName = Properties.Resources.hidVanquishSupplyCurrent;
          }
          else if (m_ChannelType == VPUMP_ChannelTypes.SupplyVoltage)
          {
            m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 3, minimum: -2000.0, maximum: 30000.0);
            m_signalType.Unit = physUnitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Length);
            hintDisplayName = Properties.Resources.hidVanquishSupplyVoltage;
          }
          else
          {
            m_signalType = m_DriverInfo.DDK.CreateDouble(digits: 5, minimum: -10000.0, maximum: 10000.0);
            m_signalType.Unit = "";
            hintDisplayName = Properties.Resources.hidPressureChannel;
          }

      // The unit is looked up from its Latin name. It is used only by the pressure branch below.
      CmHelpers.UnitConversion.PhysUnitEnum unit = physUnitConv.PhysUnitFindLatin(m_signalType.Unit);
      if (m_ChannelType == VPUMP_ChannelTypes.Pressure_COL && physUnitConv.PhysUnitIsConvertible(CmHelpers.UnitConversion.PhysUnitEnum.Pressure, unit))
      {
        // This is one configured pressure unit expressed in the standard pressure unit. A unit
        // that cannot be converted falls through to 1.0.
        m_stdFactor = physUnitConv.PhysUnitConvert(unit, CmHelpers.UnitConversion.PhysUnitEnum.Pressure, 1.0);
      }
      else
        if (m_ChannelType == VPUMP_ChannelTypes.Firmware_Revision)
        {
          m_stdFactor = 20.0;
        }
        else
        if (m_ChannelType == VPUMP_ChannelTypes.MotorPosition)
        {
          m_stdFactor = 91.02222222222223;
        }
        else
          if (m_ChannelType == VPUMP_ChannelTypes.SupplyCurrent
          || m_ChannelType == VPUMP_ChannelTypes.SupplyVoltage
          || m_ChannelType == VPUMP_ChannelTypes.SupplyPressure)
          {
            m_stdFactor = 1000.0;
          }
          else
          {
            m_stdFactor = 1.0;
          }

      //Factor = FWFactor / stdFactor
      m_signalFactor = m_DriverInfo.Cfg.ChannelFactor(m_InternalChannelName) / m_stdFactor;

      // now create channel in under provided owner symbol
      m_chl = m_DriverInfo.DDK.CreateChannelOnInstrument(m_ChannelName, hintDisplayName, m_signalType, owner.InstrumentMap);
      m_chl.PhysicalQuantity = m_ChannelType.ToString();
      m_chl.SetOwner(owner);

      m_chl.NeedsIntegration = false;

      // Hidden channels audit at Debug level only.
      if (m_DriverInfo.Cfg.ChannelIsHidden(m_InternalChannelName))
        m_chl.AuditLevel = AuditLevel.Debug;
      else
        m_chl.AuditLevel = AuditLevel.Firmware | AuditLevel.Info | AuditLevel.Debug;

      // Internal names longer than 16 characters do not fit this type.
      ITypeString internalNameType = m_DriverInfo.DDK.CreateString(maximumLength: 16);
      IStringProperty internalName = m_chl.CreateProperty("InternalName", String.Empty, internalNameType);
      internalName.AuditLevel = AuditLevel.Debug;
      internalName.Update(m_InternalChannelName);

      if (m_ChannelType == VPUMP_ChannelTypes.Pressure_COL)
      {
        // define threshold for pressure. Calculator only gets activated beyond that threshold and for non-zero eluent B values.
        double thresholdPressure = physUnitConv.PhysUnitConvertDiff(CmHelpers.UnitConversion.PhysUnitEnum.PressureDifference, physUnitConv.PhysUnitFindLatin(m_signalType.Unit), 10.0);
        // Ripple is evaluated only above 10 pressure-difference units, converted into the
        // channel's own unit.
        m_chl.CreatePumpRippleCalculator(thresholdPressure, eluentB: 1.0, x: 0.4, y: 5.0, decimalPlaces: 2);

        m_chl.CreatePressureChannelLinearityCalculator(eluentB: 0.0, pressureDeviation: 1.0, reverseDigits: 4, maxFlowLimit: 0.0, flow: 20.0, decimalPlaces: 2, noiseMultiplier: 1.0, maxIterations: 1);
      }

      // Set some properties

      m_chl.StepProperty.AuditLevel = AuditLevel.Info | AuditLevel.Debug;
      m_chl.MaxAutoStepProperty.AuditLevel = AuditLevel.Info | AuditLevel.Debug;
      // Factor and divisor are kept at 1 and are read-only. On_AcquisitionOn rewrites them before
      // each start.
      m_chl.TimeStepFactorProperty.DataType.Minimum = 1;
      m_chl.TimeStepFactorProperty.DataType.Maximum = 100;
      m_chl.TimeStepFactorProperty.Writeable = false;
      m_chl.TimeStepDivisorProperty.DataType.Minimum = 1;
      m_chl.TimeStepDivisorProperty.DataType.Maximum = 100;
      m_chl.TimeStepDivisorProperty.Writeable = false;

      // handler that gets called once per channel and for each downloaded method
      m_chl.OnTransferPreflightToRun += On_PreflightToRun;  // Preflight Handler required for correct averaging

      // now add our commands
      m_chl.AcquisitionOnCommand.OnCommand += On_AcquisitionOn;
      m_chl.AcquisitionOnCommand.OnPreflightCommand += OnPreflight_AcquisitionOn;
      m_chl.AcquisitionOffCommand.OnCommand += On_AcquisitionOff;
      m_chl.AcquisitionOffCommand.OnPreflightCommand += OnPreflight_AcquisitionOff;
      m_chl.OnDataFinished += On_DataFinished;

      m_chl.OnBroadcast += new BroadcastEventHandler(m_chl_OnBroadcast);

      #region some audit settings

      // Calibration factor for this channel
      m_chl.SignalFactorProperty.AuditLevel = AuditLevel.Debug;
      ITypeDouble signalFactorType = m_chl.SignalFactorProperty.ValueType as ITypeDouble;
      if (signalFactorType != null)
      {
        signalFactorType.Minimum = 0.001;
        signalFactorType.Maximum = 100000.0;
        signalFactorType.Digits = 3;
      }

      m_chl.TimeStepFactorProperty.AuditLevel = AuditLevel.Debug;
      m_chl.TimeStepDivisorProperty.AuditLevel = AuditLevel.Debug;
      m_chl.AcquisitionStateProperty.AuditLevel = AuditLevel.Debug;

      #endregion some audit settings

      // Set default values
      m_chl.StepProperty.Update(0.01);
      m_chl.AverageProperty.Update(0);

      // only do for pressure, can only create when a module is attached
      if (m_ChannelType == VPUMP_ChannelTypes.Pressure_COL && !String.IsNullOrEmpty(m_AttachedModuleName))
      {
        // Offset and factor exist only for a column pressure channel with an attached module. They
        // are queued so that OnStatusChange refreshes them from incoming status packages.
        m_paramPressureOffset = new Vanquish_PropertyInt(m_DriverInfo.DDK, this.DDKDevice, "PressureOffset", Properties.Resources.HID_PressOffset,
          AuditLevel.Debug, -1000000, 1000000);
        if (m_paramPressureOffset != null)
        {
          // Firmware path is "<module>.Pressure.Offset".
          m_paramPressureOffset.InitSymbol(m_CommLink, m_AttachedModuleName + ".Pressure.Offset", false);
          m_parameterQueue.Enqueue(m_paramPressureOffset);
        }

        m_paramPressureFactor = new Vanquish_PropertyInt(m_DriverInfo.DDK, this.DDKDevice, "PressureFactor", Properties.Resources.HID_PressFactor,
          AuditLevel.Debug, 1, 1000000);
        if (m_paramPressureFactor != null)
        {
          m_paramPressureFactor.InitSymbol(m_CommLink, m_AttachedModuleName + ".Pressure.Factor", false);
          m_parameterQueue.Enqueue(m_paramPressureFactor);
        }
      }

      // implement smoothing filter
      // use already existing parameters independent on AcquisitionState - they can be changed any time

      m_switchFilter = this.DDKDevice.CreateBooleanProperty("UseFilter", Properties.Resources.HID_SwitchFilter, "Off", "On");
      m_switchFilter.AuditLevel = AuditLevel.Debug;
      m_switchFilter.Writeable = true;
      m_switchFilter.OnSetProperty += new SetPropertyEventHandler(m_switchFilter_OnSetProperty);
      // The filter starts switched on, using the configured factor.
      m_switchFilter.Update(1);

      // The filter factor ranges from 0.0 to 1.0 with 3 digits.
      m_filterFactor = this.DDKDevice.CreateProperty("FilterFactor", Properties.Resources.HID_FilterFactor, m_DriverInfo.DDK.CreateDouble(0.0, 1.0, 3));
      m_filterFactor.AuditLevel = AuditLevel.Debug;
      m_filterFactor.Writeable = true;
      m_filterFactor.OnSetProperty += new SetPropertyEventHandler(m_filterFactor_OnSetProperty);
      m_filterFactor.Update(m_DriverInfo.Cfg.ChannelAttachedFilterFactor(m_InternalChannelName));
    }

    //---------------------------------------------------------------------

    /// <summary>
    /// Method for class IVanquish_Module
    /// </summary>
    /// <returns></returns>
    public bool Connect()
    {
      // This pushes the computed factor on every connect. The acquisition state is reset so that
      // stray packages are dropped until acquisition is turned on.
      m_chl.SignalFactorProperty.Update(m_signalFactor);
      m_chl.AcquisitionStateProperty.Update(0);
      // Step update is buggy
      if (m_chl.StepProperty.Value == null)
        m_chl.StepProperty.Update(0.01);
      m_bIssueSpuriousDataPackageMessage = true;
      m_bInDiagnosticRun = false;
      return true;
    }

    /// <summary>
    /// Method for class IVanquish_Module
    /// </summary>
    /// <returns></returns>
    public bool Disconnect()
    {
      return true;
    }

    /// <summary>
    /// Method for class IVanquish_Module
    /// </summary>
    /// <returns></returns>
    public bool ReadyForInject()
    {
      return true;
    }

    /// <summary>
    /// Method for class IVanquish_Module
    /// </summary>
    /// <returns></returns>
    public string ModuleName()
    {
      // For example, channel name "P" of type Pressure_COL gives "Channel__P__Pressure_COL".
      return "Channel__" + m_ChannelName + "__" + m_ChannelType.ToString();
    }

    public IDevice DDKDevice
    {
      get { return m_chl; }
    }

    public void OnStatusChange(VanquishCommPackage package)
    {
      // Null entries are skipped. The queue is filled only in Init.
      foreach (IVanquish_Property p in m_parameterQueue)
      {
        if (p != null)
          p.UpdateParameter(package);
      }
    }

    public void OnRevoked(Mivotor.Chromeleon.DDK.IPort_User port)
    {
      // used to close files if they are opened; nothing to do here
    }

    /// <summary>
    /// This returns null rather than an empty sequence, so callers must handle null.
    /// </summary>
    public IEnumerable<IVanquish_Module> ChildModules
    {
      get { return null; }
    }

    //---------------------------------------------------------------------

    #region "Event Handlers"

    private static int Int32FromDoubleEventArgs(SetPropertyEventArgs e, int decimals)
    {
      SetDoublePropertyEventArgs doubleArgs = e as SetDoublePropertyEventArgs;

      if (!doubleArgs.NewValue.HasValue)
        throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);

      double newValueScaled = doubleArgs.NewValue.Value;
      // Rounds to the given number of decimals, then scales to an integer. For example, 2.5 with 0
      // decimals gives 3 and -2.5 gives -3. An undefined value throws ArgumentException.
      return ((int)(Math.Round(newValueScaled, decimals, MidpointRounding.AwayFromZero) * Math.Pow(10.0, decimals)));
    }

    private void On_AcquisitionOn(CommandEventArgs e)
    {
      // is called before the method is started, i.e. always during acquisition stop sequence as well

      // DDK requires Chromeleon timestep * acquisition timestep = ticks since method start. We hardcode acquisition timestep to 1, thus
      m_chl.TimeStepFactorProperty.Update(1);
      // With factor and divisor both fixed at 1, the Chromeleon time step alone defines the tick
      // spacing.
      m_chl.TimeStepDivisorProperty.Update(1);

      RunContextInfo runCntxt = new RunContextInfo(e.RunContext);

      // if we start in the middle of a run we have to provide the start time
      String sAcqCommand = System.String.Empty;
      int? acqOn;
      acqOn = null;
      // An offset is sent only when acquisition starts after the run has begun, i.e. the retention
      // time is not the initial one.
      if (e.RetentionTime != null && !e.RetentionTime.Initial)
      {
        if (runCntxt.PGMStartTime != null)
        {
          TimeSpan sinceBaseTimeReset = DateTime.Now - m_latestBaseTimeReset;
          // run typically already started when BaseTimeReset is called
          try
          {
            // Start offset: milliseconds since the latest preflight-to-run, plus PGMStartTime
            // times 10. For example, 2500 ms and PGMStartTime 3 give 2530. If the conversion
            // overflows Int32, the exception is dumped and the command is sent without an offset.
            acqOn = Convert.ToInt32(sinceBaseTimeReset.TotalMilliseconds) + ((int)runCntxt.PGMStartTime) * 10;
          }
          catch (Exception ex)
          {
            m_DriverInfo.DumpException(m_chl.Name, ex);
          }
        }
      }
      if (acqOn != null)
      {
        // Gives "<module>.<acqCommand>=1,<offset>". Without an offset it is
        // "<module>.<acqCommand>=1".
        sAcqCommand = String.Format("{0}.{1}=1,{2:d}", m_AttachedModuleName, m_channelAcqCommand, acqOn);
      }
      else
      {
        sAcqCommand = String.Format("{0}.{1}=1", m_AttachedModuleName, m_channelAcqCommand);
      }
      m_CommLink.TaskSend(new VanquishCommPackage(sAcqCommand, On_AcquisitionOnCallback));

      // Reset filter buffer

      m_previousValue = null;

      // reset the data point counter
      m_noOfPoints = 0;
      // Clearing the expected time means the first package of an acquisition is never reported as
      // lost.
      m_expectedDataTime = null;

      // This silences the spurious-package message. Only Connect re-enables it, so it is issued at
      // most once per connection and never after the first acquisition start.
      m_bIssueSpuriousDataPackageMessage = false;
    }

    private void On_AcquisitionOff(CommandEventArgs e)
    {
    }

    private void On_DataFinished(DataFinishedEventArgs e)
    {
      // send the command to stop sending
      String sAcqCommand = String.Format("{0}.{1}=0", m_AttachedModuleName, m_channelAcqCommand);
      // Acquisition is stopped in firmware only here, when the data is finished. On_AcquisitionOff
      // sends nothing.
      m_CommLink.TaskSend(new VanquishCommPackage(sAcqCommand, On_DataFinishedCallback));
      m_noOfPoints = 0;
    }


    internal void OnDataPackageReceived(int lowFrame, int highFrame, int timeDiff, byte[] points)
    {
      // Packages that arrive while the acquisition state is undefined or 0 are dropped without
      // being shown. Connect sets the state to 0, so nothing is shown before acquisition is turned
      // on.
      if (m_chl == null || m_chl.AcquisitionStateProperty == null || m_chl.AcquisitionStateProperty.Value == null || m_chl.AcquisitionStateProperty.Value == 0)
      {
        // argh, received some data packages when stop acquisition is in progress
        if( m_bIssueSpuriousDataPackageMessage /* issue error message only once */
         && !m_bInDiagnosticRun                /* don't disturb Leak Test with error message */
         && !HorizonLeakTestRunning            /* dito.  */)
        {
          m_chl.AuditMessage(AuditLevel.Error, Properties.Resources.Error_SpuriousDataPackage);
          m_bIssueSpuriousDataPackageMessage=false;
        }
        return;
      }

      DateTime callBeginTime = DateTime.Now;

      int[] data = VanquishUtilities.ConvertByteArrayToIntArray(points);

      if (data != null && data.Length > 0)
      {
        // Package time in seconds: lowFrame is the upper 16-bit word and highFrame the lower word
        // of a millisecond count. For example, lowFrame 1 and highFrame 500 give 65536 + 500 =
        // 66036 ms, or 66.036 s.
        double packageTime = (double)(((double)65536) * ((double)lowFrame) + ((double)highFrame)) / 1000.0;
        // collect number of data points
        m_noOfPoints += data.Length;

        m_DriverInfo.DumpWithSource(m_ChannelName, "DataPackageT: {0:f3}s, NP: {1:d}, TP: {2:d}", packageTime, data.Length, m_noOfPoints);
        if (m_expectedDataTime != null)
        {
          // A gap of 20 ms (two sample steps) or more is only written to the dump as a loss. The
          // data is still passed on unchanged.
          if (Math.Abs(((double)m_expectedDataTime - packageTime)) >= 0.020)
          {
            m_DriverInfo.DumpWithSource(m_ChannelName, "DataPackageLoss: Ex {0:f3}s, Real {1:f3}s", (double)m_expectedDataTime, packageTime);
          }

        }
        // The next package should start one 10 ms step per received point later. For example, 50
        // points at 66.036 s predict 66.536 s.
        m_expectedDataTime = packageTime + Convert.ToDouble(data.Length) * 0.010 /*step size*/;

        if (m_switchFilter.Value == 1)
        {
          // filter on
          Int64 filterFactor = m_filterFactor.Value == null ? 22 : (int)(m_filterFactor.Value.Value * 100);
          Int64 temp;

          if (m_previousValue != null)
          {
            // The first point of a package is smoothed against the last point of the previous
            // package. When there is no previous value (after acquisition on), it is taken raw.
            temp = filterFactor * Convert.ToInt64(data[0]) + (100 - filterFactor) * m_previousValue.Value;
            if ((temp % 100) >= 50)
              data[0] = Convert.ToInt32((temp / 100) + 1);
            else
              data[0] = Convert.ToInt32((temp / 100));
          }

          for (int i = 1; i < data.Length; i++)
          {
            // This is a recursive smoothing filter: data[i - 1] has already been filtered, so the
            // loop must run forward in place. Each point is (f * x + (100 - f) * previous) / 100,
            // rounded half up. For example, f 22, x 1000 and previous 900 give 22000 + 70200 =
            // 92200, which becomes 922. For a negative sum the remainder is negative, so the
            // result is truncated toward zero.
            temp = filterFactor * Convert.ToInt64(data[i]) + (100 - filterFactor) * Convert.ToInt64(data[i - 1]);
            if ((temp % 100) >= 50)
              data[i] = Convert.ToInt32((temp / 100) + 1);
            else
              data[i] = Convert.ToInt32((temp / 100));
          }
        }

        DateTime updateBeginTime = DateTime.Now;
        m_chl.UpdateData(0, data);
        TimeSpan updateTime = DateTime.Now - updateBeginTime;
        TimeSpan callTime = DateTime.Now - callBeginTime;

        // Only one timing message is written per call; slow UpdateData takes precedence.
        if (updateTime.TotalMilliseconds > 500.0)
        {
          DDKDevice.AuditMessage(AuditLevel.Debug, "UpdateData takes longer than" + updateTime.TotalMilliseconds.ToString() + " ms.");
        }
        else if (callTime.TotalMilliseconds > 500.0)
        {
          // calling this method takes longer than it should 
          DDKDevice.AuditMessage(AuditLevel.Debug, "OnDataPackageReceived takes longer than" + callTime.TotalMilliseconds.ToString() + " ms.");
        }
        // This keeps the last value sent (filtered if the filter is on) to seed the next package.
        m_previousValue = Convert.ToInt64(data[data.Length - 1]);
      }
    }


    private void On_PreflightToRun(Mivotor.Chromeleon.Symbols.PreflightEventArgs e)
    {
      // This is the reference point for the start offset computed in On_AcquisitionOn.
      m_latestBaseTimeReset = DateTime.Now;

      // only process if AcquisitionOn command is part of method
      bool isAcqOnPartOfMethod = false;

      // prepare args
      foreach (IProgramStep step in e.RunContext.ProgramSteps)
      {
        ICommandStep commandStep = step as ICommandStep;
        if (commandStep != null && commandStep.Command == m_chl.AcquisitionOnCommand)
        {
          isAcqOnPartOfMethod = true;
          break;
        }
      }

      // Audit log is for information that method does not use averaging.
      // If audit event occurs we change method averaging to "no average", because this is what Chromeleon and the user expected when downloading the method
      // inside Chromeleon we must not set the value directly. It would tell only about the method which is not actually downloaded to HW!
      // Instead we set the default value on the device, which will trigger the update on method download
      if (isAcqOnPartOfMethod && m_chl.AverageProperty.Value == 0)
      {
        // Updating the device default (not the method value) makes the correction take effect on
        // method download. This happens only when the method contains AcquisitionOn and the
        // average is 0.
        this.m_chl.AverageProperty.Update(1);

        // Log value to audit the correction, as it is no longer in Preflight.
        // This way it also logs nicely if updated value and method editor value coincide (i.e. always)
        m_chl.AverageProperty.LogValue();
      }
    }

    private void OnPreflight_AcquisitionOn(CommandEventArgs e)
    {
      // nothing to do on client side
    }

    private void OnPreflight_AcquisitionOff(CommandEventArgs e)
    {
      // nothing to do on client side
    }

    public void On_AcquisitionOnCallback(VanquishCommPackage cmd)
    {
      HandleAcqCommandErrors(cmd, Properties.Resources.Start);
    }

    public void On_DataFinishedCallback(VanquishCommPackage cmd)
    {
      HandleAcqCommandErrors(cmd, Properties.Resources.Stop);
    }

    private void m_switchFilter_OnSetProperty(SetPropertyEventArgs args)
    {
      SetIntPropertyEventArgs argsInt = args as SetIntPropertyEventArgs;
      if (argsInt != null)
      {
        if (argsInt.NewValue != null)
        {
          m_switchFilter.Update(argsInt.NewValue);
        }
      }
    }

    private void m_filterFactor_OnSetProperty(SetPropertyEventArgs args)
    {
      SetDoublePropertyEventArgs argsInt = args as SetDoublePropertyEventArgs;
      if (argsInt != null)
      {
        if (argsInt.NewValue != null)
        {
          m_filterFactor.Update(argsInt.NewValue);
        }
      }
    }

    private void m_chl_OnBroadcast(BroadcastEventArgs args)
    {
      switch (args.Broadcast)
      {
        case Broadcast.StartVerification:
          {
            // While verification runs, spurious-package messages are suppressed.
            this.m_bInDiagnosticRun = true;
            break;
          }
        case Broadcast.FinishedCancelVerification:
          {
            this.m_bInDiagnosticRun = false;
            break;
          }
        case Broadcast.FinishedSuccessVerification:
          {
            this.m_bInDiagnosticRun = false;
            break;
          }
        default:
          {
            break;
          }
      }
    }
    #endregion  // Event Handlers


    #region "Auxillary Methods"

    internal bool isAcqRunning()
    {
      // Precondition: the acquisition state must have a value, which Connect sets. Otherwise
      // reading Value throws InvalidOperationException.
      return (m_chl.AcquisitionStateProperty.Value.Value != 0);
    }

    private void HandleAcqCommandErrors(VanquishCommPackage cmd, string what)
    {
      switch (cmd.Result)
      {
        case ECommunicationResults.FirmwareError:
          string sErrorMessage;
          string sErrorModule;
          AuditLevel auditLevel;
          // Splits the firmware response into module, message and level using the link's error
          // list. Only the message is used below.
          ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out sErrorModule, out sErrorMessage, out auditLevel);

          DDKDevice.AuditMessage(AuditLevel.Error, String.Format(Properties.Resources.ErrAcquisitionCommandSegment_F, what, sErrorMessage));
          DDKDevice.AuditMessage(AuditLevel.Firmware | AuditLevel.Info | AuditLevel.Debug, String.Format("Command was {0}", cmd.SendString));
          break;
        // These two results add no audit message from this handler.
        case ECommunicationResults.ProtocolTimeout:
        case ECommunicationResults.ResponseFormat:
          break;
        default:
          DDKDevice.AuditMessage(AuditLevel.Error, String.Format(Properties.Resources.ErrAcquisitionCommandSegment_F, what, Properties.Resources.UnknownError));
          DDKDevice.AuditMessage(AuditLevel.Firmware | AuditLevel.Info | AuditLevel.Debug, String.Format("Command was {0}", cmd.SendString));
          break;
      }
    }

    #endregion  // "Auxillary Methods"

    internal IChannel Channel
    {
      get { return m_chl; }
    }

    internal string ChannelID
    {
      get
      {
        // Returns null when no channel ID is configured. Otherwise the ID is prefixed with "@".
        if (String.IsNullOrEmpty(m_channelIDStr))
          return null;
        else
          return "@" + m_channelIDStr;
      }
    }

    internal bool HorizonLeakTestRunning
    {
      get
      {
        // Returns false when no leak test module exists.
        return m_DriverInfo.Main.HorizonLeakTestModule != null
            && m_DriverInfo.Main.HorizonLeakTestModule.InDiagnosticRun;
      }
    }
  }
}
