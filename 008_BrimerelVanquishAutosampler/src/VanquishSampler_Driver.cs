/*
 * Connects a host data system's driver interface (DDK) to an autosampler over a real or virtual
 * communication link, plus an optional serial charger link. The host constructs the driver, calls
 * Init to build the log file, the charger link and the main device, and then calls Connect and
 * Disconnect; Connect waits up to ten seconds for the instrument's status package before the
 * module is started. Outgoing commands go through the TaskSend overloads into a shared queue that
 * ProcessSendQueue drains when the link triggers it. Incoming packages arrive in OnSendResponse,
 * which runs callbacks, records error and exception log entries and hands device status to the
 * main device. OnSendReceive answers XML requests for hardware browsing, COM ports, firmware lists
 * and downloads, and configuration queries; some of these run on thread-pool threads that close
 * and reopen the driver's own link, coordinated through m_downloadFirmware and
 * m_onSendReceiveUSBAddress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml;
using Brimerel.Vanquish.Autosampler.ChargerControl;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Utils;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using Brimerel.Vanquish.Autosampler.Properties;
using System.Text;

namespace Brimerel.Vanquish.Autosampler
{
  /// <summary>
  /// Chromeleon 7 driver.
  /// </summary>
  /// <remarks>
  /// This class implements the physical driver for an autosampler. 
  /// 
  /// Call order
  /// 
  /// new VanquishSampler_Driver()
  /// Init()
  /// Connect()
  /// .
  /// .
  /// .
  /// Disconnect()
  /// </remarks>
  public class VanquishSampler_Driver :
    Communication.IVanquish_DriverCallbacks,
    Brimerel.Vanquish.Utils.IVanquish_CommunicationLinkBL,
    IVanquishSampler_DriverInfo
  {
    #region [Private Members]

    /// <summary>
    /// Created in Init. AuditMessage, DDKMainDevice and the source lookups dereference it without a
    /// check, so they need Init to have run first.
    /// </summary>
    private VanquishSampler_MainDevice m_mainDevice;
    /// <summary>
    /// The active instrument link, built in MyUSBConnect and null while disconnected.
    /// DownloadFirmwareThread and PerformConfigurationBuildUp treat a non-null value as meaning the
    /// driver is connected.
    /// </summary>
    private IVanquish_Communication m_comm;
    /// <summary>
    /// Built in Init for the configured charger COM port. Exit detaches it and sets it to null, so
    /// later charger calls are skipped.
    /// </summary>
    private IChargerCommunication m_chargerComm;

    // flag to inform that the entire status package has been received
    private bool m_bHasReceivedFullStatusPackage = false;
    /// <summary>
    /// Limits audit reporting of logging failures in DumpException and DumpWithSource to the first
    /// failure; Connect sets it back to true.
    /// </summary>
    private bool m_bNoDumpExceptionYet = true;

    // flags to indicate whether the driver has forced a disconnect handling due to error
    private bool m_bForcedDisconnect = false;

    /// <summary>
    /// Replaced as a whole by the Configuration setter; every Cfg read goes through this field.
    /// </summary>
    private SamplerConfigurationParser m_configuration;

    /// <summary>
    /// Loaded from the assembly's DriverErrorCodes resources and exposed as both ErrorCodesManager
    /// and FirmwareErrorList.
    /// </summary>
    private ResourceManager m_ErrorCodesManager;
    /// <summary>
    /// MyUSBConnect creates a new queue for each connection and MyUSBDisconnect sets it to null.
    /// While it is null the TaskSend overloads drop commands. Every enqueue and dequeue locks its
    /// SyncRoot.
    /// </summary>
    private Queue m_SendQueue;

    private bool m_debugMode;
    private StreamWriter m_debugFile;
    /// <summary>
    /// Manual-reset event that MyUSBConnect waits on. OnSendResponse sets it when the status
    /// package is complete, and BuildActualConfigInfo sets it on "~StatusEnd" during a
    /// configuration query.
    /// </summary>
    private EventWaitHandle m_waitStatusPackageCompleteHandle;
    /// <summary>
    /// Checks the module's reported firmware against "VqSampler.hex". Its Version also supplies the
    /// firmware version of the virtual link.
    /// </summary>
    private FirmwareVersionCheck m_fwVersionChecker;
    /// <summary>
    /// True while either download thread runs. Connect and Disconnect throw while it is set, and
    /// IsFirmwareDownloadPossible then answers AlreadyRunning.
    /// </summary>
    private bool m_downloadFirmware;

    /// <summary>
    /// Serialises debug-file writes, because DumpWithSource is called from the host thread, link
    /// callbacks and thread-pool workers.
    /// </summary>
    private readonly object m_DumpFileLock = new object();

    private string m_DriverID;
    /// <summary>
    /// Not empty only while a GetConfig query is running. While set, USBAddress returns it,
    /// MyUSBConnect uses the real link even in demo mode and skips module startup, and
    /// OnSendResponse also feeds packages to BuildActualConfigInfo. The GetConfig handler in
    /// OnSendReceive polls until it is empty again.
    /// </summary>
    private string m_onSendReceiveUSBAddress;
    /// <summary>
    /// Set by BuildActualConfigInfo when "~StatusEnd" arrives, or copied from the live
    /// configuration. PerformConfigurationBuildUp polls it, and BuildActualConfigDocument uses it
    /// to decide between a full answer and an error.
    /// </summary>
    private bool m_bGotAllStatusInfoForCfg;
    /// <summary>
    /// Filled one status entry at a time by BuildActualConfigInfo during a query, or taken whole
    /// from the main device when the driver is already connected to the requested address.
    /// </summary>
    private SamplerActualCfgInfo m_SendReceiveCfgInfo;
    /// <summary>
    /// Lives from a BrowseForHardware "begin" request until the matching "end" request. Each "poll"
    /// request reads from it.
    /// </summary>
    private MEnumUsbUdpDevices m_enumerator;
    /// <summary>
    /// Cleared by Connect before the link opens. OnSendResponse sets it when exception-log status
    /// arrives during the status package, and Connect then posts a warning.
    /// </summary>
    private bool m_bGotExceptionLogEntry;

    #endregion

    #region [Construction/Destruction/Initialisation of driver]

    /// <summary>
    /// Four input ports. Slots for disabled inputs stay null.
    /// </summary>
    private IInputPort_Provider[] m_inputPortProvider;
    /// <summary>
    /// Cast on demand to IPortProvidingDriver and IPortUsingDriver. Each cast yields null if the
    /// base driver does not implement that interface.
    /// </summary>
    private IDriver m_theBaseDriver;
    
    /// <summary>
    /// 
    /// </summary>
    public VanquishSampler_Driver(IDriver baseDriver, string defaultCfgStr, string driverID)
    {
      // Logger and m_ddk are not set until Init, so DumpException writes nothing here. A failure
      // leaves the fields assigned after the failing step null.
      try
      {
        m_theBaseDriver = baseDriver;
        m_configuration = new SamplerConfigurationParser(defaultCfgStr);
        m_ErrorCodesManager = new ResourceManager("Brimerel.Vanquish.Autosampler.Properties.DriverErrorCodes", GetType().Assembly);
        m_onSendReceiveUSBAddress = string.Empty;
        m_fwVersionChecker = new FirmwareVersionCheck("VqSampler.hex");
      }
      catch (Exception exc)
      {
        DumpException("Driver", exc);
      }

      // Assigned outside the try so that the wait handle and the ID exist even when parsing the
      // default configuration fails.
      m_waitStatusPackageCompleteHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
      m_DriverID = driverID;
    }

    /// <summary>
    /// Perform initialization work
    /// </summary>
    public void Init(IDDK ddk)
    {
      // Set first because DumpWithSource and DumpException use m_ddk and Logger for any output
      // during the rest of Init.
      m_ddk = ddk;
      Logger = ddk.Logger;

      // create debug file output
      m_debugFile = null;
      // The log goes to CommonApplicationData\Mivotor\Chromeleon\Log, for example "VAS1" becomes
      // "...\Log\VAS1.log". When that folder path is empty, the bare file name is used.
      // File.AppendText adds to an existing log.
      m_debugMode = this.Cfg.IsDebugMode;
      // A log file is opened only when debug mode is on and a file name is configured. Otherwise
      // m_debugFile stays null and DumpWithSource writes only to Logger.
      if (m_debugMode && Cfg.DebugFileName != null)
      {
        try
        {
          string path = Cfg.DebugFileName + ".log";

          string logFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
          if (!string.IsNullOrEmpty(logFilePath))
          {
            logFilePath = Path.Combine(logFilePath, "Mivotor\\Chromeleon\\Log");
            path = Path.Combine(logFilePath, path);
          }
          // If opening the file throws, the catch below reports it to the DDK audit trail and
          // leaves m_debugFile null, so the driver keeps working without a file.
          m_debugFile = File.AppendText(path);
          if (m_debugFile != null)
          {
            m_debugFile.WriteLine("======================================================================");
            // The milliseconds are padded to three digits, so 7 ms is written as "007".
            m_debugFile.WriteLine("Driver created at " + DateTime.Now.ToString() + " " + DateTime.Now.Millisecond.ToString("D3"));
            m_debugFile.WriteLine("");
          }
        }
        catch (Exception e)
        {
          DDK.AuditMessage(AuditLevel.Fatal, @"Exception when creating dump output: " + e.Message);
          DDK.AuditMessage(AuditLevel.Fatal, e.StackTrace);
          m_debugFile = null;
        }
      }

      // create charger communication
      m_chargerComm = new ChargerCommunicationImpl(m_configuration.ChargerCOMPort);
      // Registers this driver with the charger link before any Connect call, on the COM port read
      // from the configuration at this moment.
      m_chargerComm.Attach(this);

      // create MainDevice and its subobjects
      m_mainDevice = new VanquishSampler_MainDevice(this);
      if (m_mainDevice != null)
      {
        m_mainDevice.Create(m_ddk, this.Cfg.GetDeviceName("MainDevice"));
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public void Exit()
    {
      // Logged before the debug file is closed further down, so the exit line still reaches the
      // file.
      DumpWithSource("Driver", "Exit()");
      
      if (Main != null)
      {
        // Ports are released first, while the main device and the links still exist.
        Main.ReleasePorts();
      }

      // unregister from Charger communication class as soon as possible
      if (m_chargerComm != null)
      {
        // The charger detaches before the log file closes, so charger callbacks during shutdown
        // still have a place to write.
        m_chargerComm.Detach();
        m_chargerComm = null;
      }

      if (m_debugFile != null)
      {
        m_debugFile.WriteLine("Driver stopped at " + DateTime.Now.ToString() + " " + DateTime.Now.Millisecond.ToString("D3"));
        m_debugFile.WriteLine("======================================================================");
        m_debugFile.Close();
      }
    }

    /// <summary>
    /// Connect to the hardware and wait until it is up and running
    /// </summary>
    public void Connect()
    {
      // Each Connect again allows one audit report of a logging failure.
      m_bNoDumpExceptionYet = true;

      // A download thread owns the link while it runs, so connecting is refused until its finally
      // block clears the flag.
      if (DownloadingFirmware)
      {
        throw new Exception(AuditMessages.Error_Connect_FW_Download);
      }

      // CON-5234: connect to charger configurably
      if (m_configuration.ChargerEnabled &&
        m_chargerComm != null)
      {
        // Any existing charger connection is closed first, so every Connect starts the charger
        // with a fresh connection. This happens only when the charger is enabled in the
        // configuration.
        if (m_chargerComm.ConnectedWithInstance != ConnectedWith.NotConnected)
        {
          m_chargerComm.Disconnect();
        }
        m_chargerComm.Connect();
      }

      try
      {
        // Cleared before the link opens, so the warning below reflects only the status package
        // from this connection.
        m_bGotExceptionLogEntry = false;

        // connect to USB
        this.MyUSBConnect(false, false);

        // warn user that an exception log entry exists
        if (m_bGotExceptionLogEntry)
        {
          // Posted only after MyUSBConnect has returned, which means the module connected and
          // started normally.
          m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Warn_ExceptionLogEntries);
        }
      }
      catch (Exception e)
      {
        // if connecting to instrument fails, make sure charger is disconnected
        if (m_chargerComm != null)
        {
          // The charger is closed so it does not stay connected without the instrument. The
          // original exception then reaches the host.
          m_chargerComm.Disconnect();
        }
        throw e;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public void Disconnect()
    {
      // Same guard as in Connect: a running download keeps the link.
      if (DownloadingFirmware)
      {
        throw new Exception(AuditMessages.Error_Connect_FW_Download);
      }

      // disconnect from USB
      try
      {
        // Failures are ignored so that the charger below is still disconnected.
        this.MyUSBDisconnect(false);
      }
      catch { }

      // disconnect from charger
      if (m_chargerComm != null)
      {
        m_chargerComm.Disconnect();
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public string Configuration
    {
      get
      {
        // Returns the XML of the current parser.
        return this.Cfg.XML;
      }

      set
      {
        // Only the parser is replaced. Objects built in Init from the earlier configuration, such
        // as the charger link on its COM port, keep their old values.
        m_configuration = new SamplerConfigurationParser(value);
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal SamplerConfigurationParser Cfg
    {
      get
      {
        return m_configuration;
      }
    }

    /// <summary>
    /// Create input ports
    /// </summary>
    public void InitPorts(IDDK ddk)
    {
      // Without a base driver no ports are created and GetInputPort returns null for every index.
      if (m_theBaseDriver != null)
      {
        m_inputPortProvider = new IInputPort_Provider[4];
        for (uint i = 0; i != m_inputPortProvider.Length; i++)
        {
          // Keys are one-based, so slot 0 reads "sampler_input_1" and slot 3 reads
          // "sampler_input_4".
          string sKey = "sampler_input_" + (i + 1).ToString();
          if (this.Cfg.InputEnabled(sKey))
          {
            // The port is registered on the base driver's port-providing interface under the name
            // set in the configuration.
            m_inputPortProvider[i] = ddk.CreateInputPort(PortProvidingDriverInterface, this.Cfg.InputName(sKey));
          }
        }
      }
    }

    /// <summary>
    /// We are about to be marked as 'not in use' so release any ports
    /// </summary>
    /// <param name="port"></param>
    public void OnRevoked(IPort_User port)
    {
      if (Main != null)
      {
        // Forwards to the main device, which owns the port users.
        Main.OnRevoked(port);
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="fwUpdate"></param>
    internal void MyUSBConnect(
      bool fwUpdate,
      bool testCfg)
    {
      // create send queue
      m_SendQueue = new Queue();
      // A fresh queue discards anything left from an earlier session. Resetting both flags lets
      // the status wait and TriggerForceDisconnect work again for this connection.
      m_bForcedDisconnect = false;
      m_bHasReceivedFullStatusPackage = false;

      DumpWithSource("Driver", "Connect()");

      // Any previous link is torn down first. Errors are ignored so a broken old link cannot block
      // a new one.
      if (m_comm != null)
      {
        try
        {
          m_comm.Disconnect();
          m_comm.Detach();
          m_comm = null;
        }
        catch { }
      }

      try
      {
        // The real link is used unless demo mode is on. A GetConfig query, marked by a non-empty
        // m_onSendReceiveUSBAddress, always uses the real link, even in demo mode.
        if (!m_configuration.IsDemoMode ||
          !string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
        {
          m_comm = new Vanquish_Comm_Real(this.Cfg.PumpViewID);
        }
        else
        {
          // virtual operation
          string version = "1.04";
          if (!string.IsNullOrEmpty(m_fwVersionChecker.Version))
          {
            version = m_fwVersionChecker.Version;
          }
          m_comm = new Sampler_Communication_Virtual(m_configuration, version);
        }

        // Attach comes before Connect so that no package bypasses OnSendResponse. Reset comes
        // before Connect so a Set left from an earlier session cannot end the wait early.
        m_comm.Attach(this);
        m_waitStatusPackageCompleteHandle.Reset();

        // connect impl
        m_comm.Connect();

        // wait until we get a complete device setup from HW
        if (!m_waitStatusPackageCompleteHandle.WaitOne(10000))
        {
          throw new Exception(AuditMessages.DidNotReceiveEntireDeviceStatus);
        }

        // check if connection is to the boot loader and no firmware update is intended
        if (m_comm.ConnectedWithInstance == ConnectedWith.BootLoader &&
          !fwUpdate)
        {
          throw new Exception(AuditMessages.Error_Connect_Bootloader);
        }

        if (m_comm.ConnectedWithInstance == ConnectedWith.NotConnected)
        {
          throw new Exception(AuditMessages.Error_Connect_Missing_Status_Package);
        }

        // Module startup runs only on a normal connect. It is skipped for a firmware update and
        // for a configuration query. Clock synchronisation comes last and only queues its commands
        // for ProcessSendQueue to send.
        if (!fwUpdate &&
          string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
        {
          // log a connected message
          string sMessage = string.Format(AuditMessages.ConnectedTo_F, m_configuration.DriverParameter("Subtype", "VAS"), m_configuration.USBAddress, Main.SerialNumberModule, Main.FirmwareVersionModule);
          m_mainDevice.DDKMainDevice.AuditMessage(AuditLevel.Information, sMessage);

          // check firmware versions
          m_fwVersionChecker.CheckFirmware(Main.FirmwareVersionModule, Main.DDKMainDevice);

          // Start module only processing
          Main.Connect();

          // synchronize clock
          SynchronizeClocks();
        }
      }
      catch (Exception e)
      {
        // On any failure the new link is closed and the exception goes back to the caller.
        // m_SendQueue stays allocated until the next MyUSBDisconnect or MyUSBConnect.
        DumpWithSource("Driver", "Exception during Connect");
        DumpException("Driver", e);

        try
        {
          if (m_comm != null)
          {
            m_comm.Disconnect();
            m_comm.Detach();
            m_comm = null;
          }
        }
        catch { }

        // rethrow the exception
        throw e;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal void MyUSBDisconnect(
      bool fwUpdate)
    {
      DumpWithSource("Driver", "Disconnect()");

      try
      {
        // Main.Disconnect is skipped for a firmware update, matching MyUSBConnect, which does not
        // start the module in that mode.
        if (!fwUpdate && Main != null)
        {
          Main.Disconnect();
        }

        // try to send remaining packages, but don't halt forever
        if (m_SendQueue != null)
        {
          // Waits at most 300 × 10 ms = 3 s for ProcessSendQueue to drain the queue. The queue is
          // then dropped, so later TaskSend calls are ignored.
          for (int i = 0; m_SendQueue.Count > 0 && i < 300; i++)
          {
            Thread.Sleep(10);
          }
          m_SendQueue = null;
        }

        // Any exception in this method is swallowed, so MyUSBDisconnect never throws to its
        // caller.
        m_comm.Disconnect();
        m_comm.Detach();
        m_comm = null;
      }
      catch { }
    }

    /// <summary>
    /// Synchronize clocks with HW
    /// </summary>
    private void SynchronizeClocks()
    {
      // synchronize clock
      if (Main != null)
      {
        // The Unix epoch. The clock command sends whole seconds counted from it in UTC.
        DateTime starttime = new DateTime(1970, 1, 1, 0, 0, 0);
        DateTime currenttimeUTC = DateTime.Now;
        // Local time minus UTC. For example, a zone one hour ahead of UTC gives 3600 s, and
        // "Clock.TimeZone=3600" is queued.
        TimeSpan utcOffsetVal = currenttimeUTC - currenttimeUTC.ToUniversalTime();
        TimeSpan val = currenttimeUTC.ToUniversalTime() - starttime;

        // Adds 0.5 before Convert.ToInt32, which itself rounds to the nearest integer. An offset
        // of 3600.0 s becomes 3600.
        int iOffset = Convert.ToInt32(utcOffsetVal.TotalSeconds + 0.5);

        // Both clock commands use OnSyncClockCallback, so a failure of either is audited and
        // neither is passed to the main device.
        TaskSend(new VanquishCommPackage(string.Format("Clock.TimeZone={0:d}", iOffset),
          new VanquishCommandCallback(OnSyncClockCallback)));

        int iSeconds = Convert.ToInt32(val.TotalSeconds + 0.5);

        TaskSend(new VanquishCommPackage(string.Format("Clock={0:d}", iSeconds),
          new VanquishCommandCallback(OnSyncClockCallback)));
      }
    }

    /// <summary>
    /// The callback after clock sync
    /// </summary>
    /// <param name="cmd"></param>
    internal void OnSyncClockCallback(VanquishCommPackage cmd)
    {
      // Any result other than Completed is recorded as an error. The clock is not retried.
      if (cmd.Result != ECommunicationResults.Completed)
      {
        Main.DDKMainDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_SyncClock);
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal void ProcessSendQueue()
    {
      // Stops when the queue is empty or gone, or when the link reports a firmware download in
      // progress. Commands queued during a download wait for a later trigger.
      while (m_SendQueue != null &&
        m_SendQueue.Count > 0 &&
        m_comm.EFirmwareDownloadStatus == EFirmwareDownloadStatus.None)
      {
        object cmd;
        // Only the dequeue holds the lock. Send runs outside it, so TaskSend callers are not
        // blocked by a slow link.
        lock (m_SendQueue.SyncRoot)
        {
          cmd = m_SendQueue.Dequeue();
        }

        // Items that are not VanquishCommPackage are dropped. Every TaskSend overload enqueues
        // only that type.
        VanquishCommPackage sendCmd = cmd as VanquishCommPackage;
        if (sendCmd != null && m_comm != null)
        {
          m_comm.Send(sendCmd);
        }
      }
    }

    /// <summary>
    /// check each channel if it is acquiring
    /// </summary>
    /// <returns></returns>
    internal bool isAcqRunning()
    {
      // Returns true as soon as any debug channel reports a running acquisition.
      // IsFirmwareDownloadPossible uses this to refuse a download.
      for (uint i = 0; i < Main.DebugChannels; i++)
      {
        if (Main.DebugChannel(i) != null &&
          Main.DebugChannel(i).isAcqRunning())
        {
          return true;
        }
      }

      return false;
    }


    #endregion

    #region [IVanquishSampler_DriverInfo : IVanquish_DriverCallbakcs, IVanquish_CommunicationLink, IDriverInfo]

    VanquishSampler_MainDevice IVanquishSampler_DriverInfo.Main
    {
      get
      {
        return m_mainDevice;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public IPortProvidingDriver PortProvidingDriverInterface
    {
      get
      {
        return m_theBaseDriver as IPortProvidingDriver;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public IPortUsingDriver PortUsingDriverInterface
    {
      get
      {
        return m_theBaseDriver as IPortUsingDriver;
      }
    }

    SamplerConfigurationParser IVanquishSampler_DriverInfo.Cfg
    {
      get
      {
        return m_configuration;
      }
    }

    /// <summary>
    /// An index of 1 maps to "Sampler1". Every other value, including 0 and negative numbers, maps
    /// to "Sampler2".
    /// </summary>
    public string SamplingAppendix(int idx)
    {
      if (idx == 1)
      {
        return "Sampler1";
      }
      return "Sampler2";
    }

    #endregion

    #region [IVanquish_CommunicationLink / IVanquish_CommunicationLinkirmware]

    /// <summary>
    /// Set by Init. It backs the DDK property, the audit reports for logging failures and the host
    /// disconnect in TriggerForceDisconnect.
    /// </summary>
    IDDK m_ddk;
    /// <summary>
    /// Chrom DDK provides general info on Driver, Device, API, ...
    /// </summary>
    public IDDK DDK
    {
      get
      {
        return m_ddk;
      }
    }

    /// <summary>
    /// Chrom DDK Support Master device
    /// </summary>
    public IDevice DDKMainDevice
    {
      get
      {
        return m_mainDevice.DDKMainDevice;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public string DriverID
    {
      get
      {
        return m_DriverID;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="line"></param>
    /// <param name="args"></param>
    public void DumpWithTime(string line, params object[] args)
    {
      // Communication-layer lines go to the same log as driver lines, tagged "COMM".
      DumpWithSource("COMM", line, args);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="ex"></param>
    public void DumpException(string source, Exception ex)
    {
      // Only Logger receives exceptions; the debug file does not. A failure while logging is
      // reported to the audit trail only once until the next Connect.
      try
      {
        if (Logger != null)
        {
          Logger.LogException(source, ex);
        }
      }
      catch (Exception e)
      {
        if (m_bNoDumpExceptionYet)
        {
          m_ddk.AuditMessage(AuditLevel.Fatal, @"Exception while writing dump output: " + e.Message);
          m_ddk.AuditMessage(AuditLevel.Fatal, e.StackTrace);
          m_bNoDumpExceptionYet = false;
        }
      }

    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="format"></param>
    /// <param name="args"></param>
    public void DumpWithSource(string source, string format, params object[] args)
    {
      try
      {
        // The text is formatted before anything is written. A format string with unmatched braces
        // throws, which is caught below like any other logging failure.
        string line = string.Format(format, args);
        if (Logger != null)
        {
          Logger.LogMessage(LogLevel.Debug, source, line);
        }

        StringBuilder output = new StringBuilder();
        // Stamped in round-trip "o" format with the local offset. A tab separates the stamp from
        // the text.
        DateTime loctime = new System.DateTime(DateTime.Now.Ticks, DateTimeKind.Local);
        output.Append(loctime.ToString("o", CultureInfo.InvariantCulture));
        output.Append("\t");
        output.Append(line);

        if (m_debugFile != null)
        {
          // Only the debug file copy carries the timestamp. Logger receives the bare line at Debug
          // level.
          lock (m_DumpFileLock)
          {
            m_debugFile.WriteLine(output.ToString());
          }
        }
      }
      catch (Exception e)
      {
        if (m_bNoDumpExceptionYet)
        {
          m_ddk.AuditMessage(AuditLevel.Fatal, @"Exception while writing dump output: " + e.Message);
          m_ddk.AuditMessage(AuditLevel.Fatal, e.StackTrace);
          m_bNoDumpExceptionYet = false;
        }
      }
    }

    /// <summary>
    /// Receive Ports
    /// </summary>
    public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
    {
      // Every request clears the query address, so a GetConfig query left over from an earlier
      // call no longer affects USBAddress.
      outputString = "";
      m_onSendReceiveUSBAddress = String.Empty;

      // Every branch adds its answer under a SendReceiveResponse root. Malformed input makes
      // LoadXml throw out of this method.
      XmlDocument xmlOut = new XmlDocument();
      xmlOut.LoadXml("<SendReceiveResponse></SendReceiveResponse>");

      XmlDocument xmlIn = new XmlDocument();
      xmlIn.LoadXml(inputString);

      // SEND: multicast start: request to enumerate
      if (xmlIn.SelectSingleNode("BrowseForHardware[@state=\"begin\"]") != null)
      {
        // sanity check: cleanup any previous query to reset it for a new one.
        if (m_enumerator != null)
        {
          m_enumerator.DevQueryClose();
          m_enumerator = null;
        }

        // create the multicast enumerator for usb-tcp devices of specific product type.
        m_enumerator = new MEnumUsbUdpDevices();
        MUsbTcpDeviceId filter = new MUsbTcpDeviceId();
        filter.SetProduct("VAS");
        m_enumerator.Attach(filter);

        // now start the query and enqueue the response
        m_enumerator.DevQueryStart();

        XmlElement xmlRoot = xmlOut.DocumentElement;
        XmlNode xmlHardware = xmlOut.CreateNode(XmlNodeType.Element, "HardwareList", "");
        xmlRoot.AppendChild(xmlHardware);
        outputString = xmlOut.OuterXml;
        return;
      }

      // SEND: multicast poll: request to report devices
      else if (xmlIn.SelectSingleNode("BrowseForHardware[@state=\"poll\"]") != null)
      {
        // prepare enumerator variables
        string ProductModule = "";
        string SerialNumberModule = "";
        string VersionModule = "";
        string UsbAddress = "";
        string ExtraInfo = "";

        // prepare output document
        XmlElement xmlRoot = xmlOut.DocumentElement;
        XmlNode xmlHardware = xmlOut.CreateNode(XmlNodeType.Element, "HardwareList", "");
        XmlNode xmlHardwareList = xmlRoot.AppendChild(xmlHardware);

        // fetch info from enumerator and add info to output document
        // result 0 = success ...
        if (m_enumerator != null)
        {
          int res = m_enumerator.DevQueryRead(ref ProductModule, ref SerialNumberModule, ref VersionModule, ref UsbAddress, ref ExtraInfo);
          if (res == 0 && !string.IsNullOrEmpty(UsbAddress))
          {
            xmlHardware = xmlOut.CreateNode(XmlNodeType.Element, "Hardware", "");
            XmlNode xmlCurrentHardware = xmlHardwareList.AppendChild(xmlHardware);

            xmlHardware = xmlOut.CreateNode(XmlNodeType.Element, "Address", "");
            xmlHardware = xmlCurrentHardware.AppendChild(xmlHardware);
            xmlHardware.InnerText = UsbAddress;

            xmlHardware = xmlOut.CreateNode(XmlNodeType.Element, "SerialNumber", "");
            xmlHardware = xmlCurrentHardware.AppendChild(xmlHardware);
            xmlHardware.InnerText = SerialNumberModule;
          }
        }

        // now respond with the document
        outputString = xmlOut.OuterXml;
        return;
      }

      // SEND: multicast end: request to cleanup
      else if (xmlIn.SelectSingleNode("BrowseForHardware[@state=\"end\"]") != null)
      {
        // destroy the multicast enumerator
        if (m_enumerator != null)
        {
          m_enumerator.DevQueryClose();
          m_enumerator = null;
        }

        // respond empty document signaling end of device list
        XmlElement xmlRoot = xmlOut.DocumentElement;
        XmlNode xmlHardware = xmlOut.CreateNode(XmlNodeType.Element, "HardwareList", "");
        xmlRoot.AppendChild(xmlHardware);
        outputString = xmlOut.OuterXml;
        return;
      }

      // SEND: CommDriver probes "COMPortList" for selection caption on "Pump 1..5"s menu
      if (xmlIn.SelectSingleNode("GetCOMPorts") != null)
      {
        var hklm = Microsoft.Win32.Registry.LocalMachine;
        var key = hklm.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");

        // HW configuration step: start
        string data = string.Empty;
        if (key != null)
        {
          foreach (string s in key.GetValueNames())
          {
            string port = key.GetValue(s).ToString();
            if (port != null &&
              port.Length > 0)
            {
              if (data.Length > 0)
              {
                data = data + ";";
              }
              data = data + port;
            }
          }
        }

        if (data.Length <= 0)
        {
          data = "@";
        }

        XmlElement xmlRoot = xmlOut.DocumentElement;
        XmlNode xmlNode = xmlOut.CreateNode(XmlNodeType.Element, "COMPortList", "");
        xmlNode.InnerText = data;

        xmlRoot.AppendChild(xmlNode);
      }

      // SEND: CommDriver probes "ValidComPort" to validate selection OK button on "Pump 1..5"s dialog
      XmlNode nCOMPort = xmlIn.SelectSingleNode("ValidComPort");
      if (nCOMPort != null)
      {
        var hklm = Microsoft.Win32.Registry.LocalMachine;
        var key = hklm.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");

        bool bError = true;
        string sResult = string.Empty;
        if (key != null)
        {
          foreach (string s in key.GetValueNames())
          {
            string port = key.GetValue(s).ToString();
            if (port != null && port.CompareTo(nCOMPort.InnerText) == 0)
            {
              bError = false;
              break;
            }
          }

          if (!bError)
          {
            // For the charger's own configured port, no second connection is opened; the serial
            // number comes from the existing charger object.
            if (m_chargerComm != null &&
              m_configuration.ChargerCOMPort.CompareTo(nCOMPort.InnerText) == 0)
            {
              ChargerCommunicationImpl ccImpl =
                m_chargerComm as ChargerCommunicationImpl;
              if (ccImpl != null)
              {
                sResult = string.Format(AuditMessages.SendReceive_FoundCharger,
                  ccImpl.SerialNumber,
                  m_configuration.ChargerCOMPort);
              }
              else
              {
                // no information if we are connected, just go on
                bError = true;
              }
            }
            else
            {
              // test for charger
              IChargerCommunication chargerComm = new ChargerCommunicationImpl(nCOMPort.InnerText);
              if (chargerComm != null)
              {
                chargerComm.Attach(this);

                string sTestResult;
                if (!chargerComm.TryConnect(out sTestResult))
                {
                  bError = true;
                }
                sResult = sTestResult;
                chargerComm.Detach();
                chargerComm = null;
              }
            }
          }
          else
          {
            sResult = string.Format(AuditMessages.Error_SendReceive_COMPortDoesNotExist,
              nCOMPort.InnerText);
          }
        }

        XmlElement xmlRoot = xmlOut.DocumentElement;
        {
          XmlNode xmlNode = xmlOut.CreateNode(XmlNodeType.Element, "Result", "");
          XmlNode xmlNode2 = xmlOut.CreateNode(XmlNodeType.Element, "Error", "");
          // Error is written with bool.ToString, as "True" or "False", and is appended before
          // Result.
          xmlNode2.InnerText = bError.ToString();
          xmlNode.InnerText = sResult;

          xmlRoot.AppendChild(xmlNode2);
          xmlRoot.AppendChild(xmlNode);
        }
      }

      // SEND: CommDriver probes "IsFirmwareDownloadPossible" to install Firmware Download
      if (xmlIn.SelectSingleNode("IsFirmwareDownloadPossible") != null)
      {
        XmlElement xmlRoot = xmlOut.DocumentElement;
        XmlNode xmlNode = xmlOut.CreateNode(XmlNodeType.Element, "IsFirmwareDownloadPossible", "");
        XmlNode xmlNode2 = xmlOut.CreateNode(XmlNodeType.Element, "Result", "");
        XmlNode xmlNode3 = xmlOut.CreateNode(XmlNodeType.Element, "FailReason", "");

        // firmware download already running-> No
        if (m_downloadFirmware)
        {
          xmlNode2.InnerText = false.ToString().ToLower(CultureInfo.InvariantCulture);
          xmlNode3.InnerText = Convert.ToString((int)EFailReason_IsFirmwareDownloadPossible.AlreadyRunning, CultureInfo.CurrentCulture);
        }
        // instrument busy -> No
        else if (isAcqRunning() || (Main != null && Main.IsSequenceRunning))
        {
          xmlNode2.InnerText = false.ToString().ToLower(CultureInfo.InvariantCulture);
          xmlNode3.InnerText = Convert.ToString((int)EFailReason_IsFirmwareDownloadPossible.InstrumentBusy, CultureInfo.CurrentCulture);
        }
        else
        {
          xmlNode2.InnerText = true.ToString().ToLower(CultureInfo.InvariantCulture);
          xmlNode3.InnerText = "";
        }

        xmlNode.AppendChild(xmlNode2);
        xmlNode.AppendChild(xmlNode3);
        xmlRoot.AppendChild(xmlNode);

        outputString = xmlOut.OuterXml;
        return;
      }

      // SEND: CommDriver probes "GetFirmwareList" to create FirmwareDownLoad GUI
      if (xmlIn.SelectSingleNode("GetFirmwareList") != null)
      {
        XmlElement xmlRoot = xmlOut.DocumentElement;
        XmlNode xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "FirmwareList", "");
        XmlNode xmlFirmwareListService = xmlRoot.AppendChild(xmlFirmwareList);

        // Mainboard firmware version
        String sDeviceVersion = "";
        if (Main != null)
        {
          sDeviceVersion = Main.FirmwareVersionModule;
        }
        else
        {
          sDeviceVersion = "Unknown";
        }

        xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Module", "");
        XmlNode xmlModule = xmlFirmwareListService.AppendChild(xmlFirmwareList);

        xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Version", "");
        XmlNode xmlVersion = xmlModule.AppendChild(xmlFirmwareList);

        xmlVersion.InnerText = sDeviceVersion;

        // available firmware
        string[] files = Directory.GetFiles(
          Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
          "*.hex");
        foreach (string filename in files)
        {
          // only show firmware with matching product name
          if (FirmwareProductTag(filename).CompareTo("VAS") == 0)
          {
            string sFWVersion = FirmwareVersionHexFile(filename);

            xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Firmware", "");
            XmlNode xmlFirmware = xmlFirmwareListService.AppendChild(xmlFirmwareList);

            xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Name", "");
            xmlFirmwareList = xmlFirmware.AppendChild(xmlFirmwareList);
            xmlFirmwareList.InnerText = Path.GetFileName(filename);

            xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Version", "");
            xmlFirmwareList = xmlFirmware.AppendChild(xmlFirmwareList);
            xmlFirmwareList.InnerText = sFWVersion;
          }
        }

        outputString = xmlOut.OuterXml;
        return;
      }


      // SEND: CommDriver issues command "DownloadFirmware" to perform a firmware download
      XmlNode nFirmwareDL = xmlIn.SelectSingleNode("DownloadFirmware");
      if (nFirmwareDL != null)
      {
        // The request has to contain Firmware/Name. The download runs on a thread-pool thread, and
        // Success is answered at once, so it confirms only that the download was queued.
        string filename = nFirmwareDL.SelectSingleNode("Firmware").SelectSingleNode("Name").InnerText;

        ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadFirmwareThread), filename);


        // response
        XmlNode xmlNode = xmlOut.CreateNode(XmlNodeType.Element, "Success", "");
        xmlOut.DocumentElement.AppendChild(xmlNode);
        outputString = xmlOut.OuterXml;
        return;
      }

      // driver support for charger firmware
      if (xmlIn.SelectSingleNode("ChargerGetFirmwareList") != null)
      {
        XmlElement xmlRoot = xmlOut.DocumentElement;
        XmlNode xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "FirmwareList", "");
        XmlNode xmlFirmwareListService = xmlRoot.AppendChild(xmlFirmwareList);

        // Mainboard firmware version
        String sDeviceVersion = "";
        if (Main != null &&
          Main.Charger != null)
        {
          sDeviceVersion = Main.Charger.FirmwareVersionModule;
        }
        else
        {
          sDeviceVersion = "Unknown";
        }

        xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Module", "");
        XmlNode xmlFirmwareListModule = xmlFirmwareListService.AppendChild(xmlFirmwareList);

        xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Version", "");
        XmlNode xmlVersion = xmlFirmwareListModule.AppendChild(xmlFirmwareList);

        xmlVersion.InnerText = sDeviceVersion;

        // available firmware
        string sDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        Process runCharger = new Process();
        runCharger.StartInfo.UseShellExecute = false;
        runCharger.StartInfo.RedirectStandardOutput = true;
        runCharger.StartInfo.RedirectStandardError = true;
        runCharger.StartInfo.WorkingDirectory = sDirectoryPath;
        runCharger.StartInfo.FileName = sDirectoryPath + "\\ChargerMaintenance.exe";
        runCharger.StartInfo.Arguments = "listVersions";
        runCharger.StartInfo.CreateNoWindow = true;
        string sOutput = string.Empty;
        if (runCharger.Start())
        {
          sOutput = runCharger.StandardOutput.ReadToEnd();
          runCharger.WaitForExit();
        }

        string[] lines = sOutput.Split('\n');
        foreach (string sFirmware in lines)
        {
          // Each non-empty output line becomes one Firmware entry, and its Name is the line
          // exactly as printed.
          if (!string.IsNullOrEmpty(sFirmware))
          {
            xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Firmware", "");
            XmlNode xmlFirmwareContainer = xmlFirmwareListService.AppendChild(xmlFirmwareList);

            xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Name", "");
            xmlVersion = xmlFirmwareContainer.AppendChild(xmlFirmwareList);
            xmlVersion.InnerText = sFirmware;

            xmlFirmwareList = xmlOut.CreateNode(XmlNodeType.Element, "Version", "");
            xmlVersion = xmlFirmwareContainer.AppendChild(xmlFirmwareList);

            // parse the version from the file name
            // return as "M.mm (YYYY-MM-DD)" format

            string sVersion = "Unknown";
            // A line with three dot-separated parts and a third part of at least eight characters
            // is reformatted. For example, "2.7.12345678" becomes "02.07 (1234-56-78)". Any other
            // line gets "Unknown", and a non-numeric first or second part throws out of this
            // method.
            string[] sTokens = sFirmware.Split('.');
            if (sTokens != null &&
              sTokens.Length == 3 &&
              !string.IsNullOrEmpty(sTokens[2]) &&
              sTokens[2].Length >= 8)
            {
              string sDate = sTokens[2].Insert(4, "-");
              sDate = sDate.Insert(7, "-");
              sDate = sDate.TrimEnd('\r');

              sVersion = string.Format("{0:d2}.{1:d2} ({2})",
                Convert.ToInt32(sTokens[0]),
                Convert.ToInt32(sTokens[1]),
                sDate);
            }
            xmlVersion.InnerText = sVersion;
          }
        }
      }

      // SEND: CommDriver issues command "ChargerDownloadFirmware" to perform a firmware download
      XmlNode chargerFirmwareDL = xmlIn.SelectSingleNode("ChargerDownloadFirmware");
      if (chargerFirmwareDL != null)
      {
        // Note: this only allows to pack a sequence of downloads with all different file names
        string filename = chargerFirmwareDL.SelectSingleNode("Firmware").SelectSingleNode("Name").InnerText;

        // Like the module download, this runs on a thread-pool thread, and Success only confirms
        // that it was queued.
        ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadChargerFirmwareThread), filename);

        // response
        XmlNode xmlNode = xmlOut.CreateNode(XmlNodeType.Element, "Success", "");
        xmlOut.DocumentElement.AppendChild(xmlNode);

        outputString = xmlOut.OuterXml;
        return;
      }

      // SEND: CommDriver probes "GetConfig" to query hw configuration
      XmlNode nGetConfig = xmlIn.SelectSingleNode("GetConfig");
      if (nGetConfig != null)
      {
        // The element name "USBAdress" must match what the caller sends. If it is absent or empty,
        // the configured address is used.
        XmlNode xmlNodeUSB = nGetConfig.SelectSingleNode("USBAdress");
        if (xmlNodeUSB != null &&
          !string.IsNullOrEmpty(xmlNodeUSB.InnerText))
        {
          m_onSendReceiveUSBAddress = xmlNodeUSB.InnerText;
        }
        else
        {
          m_onSendReceiveUSBAddress = m_configuration.USBAddress;
        }

        // A separate query runs when there is no link, no main device, or a different address than
        // the configured one. This thread then sleeps in 10 ms steps until the worker clears the
        // address, after it has written its GetConfig answer into xmlOut.
        if (m_comm == null ||
          Main == null ||
          string.Compare(m_onSendReceiveUSBAddress, m_configuration.USBAddress) != 0)
        {
          // with a separate thread perform the info request and wait for it to come back
          ThreadPool.QueueUserWorkItem(new WaitCallback(PerformConfigurationBuildUp), xmlOut);
          while (!string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
          {
            Thread.Sleep(10);
          }
        }
        else
        {
          // get the current device setup
          m_SendReceiveCfgInfo = m_mainDevice.SamplerActualConfig.ActualDeviceConfiguration;
          m_bGotAllStatusInfoForCfg = m_SendReceiveCfgInfo.ConfigurationIsKnown;

          BuildActualConfigDocument(xmlOut);
        }

        outputString = xmlOut.OuterXml;

        // Cleared so USBAddress falls back to the configured address once the answer has been
        // built.
        m_onSendReceiveUSBAddress = String.Empty;
        return;
      }

      // SEND: unhandled answer
      outputString = xmlOut.OuterXml;
    }

    #endregion

    #region [IVanquish_CommunicationLink / IVanquish_CommunicationLinkBL]

    /// <summary>
    /// 
    /// </summary>
    internal VanquishSampler_MainDevice Main
    {
      get
      {
        return m_mainDevice;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal IVanquish_Communication Comm
    {
      get
      {
        return m_comm;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal System.Resources.ResourceManager ErrorCodesManager
    {
      get
      {
        return m_ErrorCodesManager;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal IInputPort_Provider GetInputPort(uint idx)
    {
      // Returns null for an index of 4 or more, for a disabled input, or before InitPorts has run.
      if (m_inputPortProvider != null &&
        idx < m_inputPortProvider.Length)
      {
        return m_inputPortProvider[idx];
      }
      return null;
    }

    /// <summary>
    /// 
    /// </summary>
    internal IChargerCommunication ChargerCommunicationLink
    {
      get
      {
        return m_chargerComm;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public string USBAddress
    {
      get
      {
        // in Send receive use this value for all calls until driver restart
        if (string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
        {
          // For example, during a GetConfig query for another instrument, every call returns that
          // instrument's address until the query clears it.
          return m_configuration.USBAddress;
        }
        return m_onSendReceiveUSBAddress;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public string DeviceID
    {
      get
      {
        return m_configuration.DeviceID;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="level"></param>
    /// <param name="message"></param>
    public void AuditMessage(AuditLevel level,
      string message)
    {
      // log it to audit trail
      m_mainDevice.DDKMainDevice.AuditMessage(level, message);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="srec"></param>
    /// <param name="product"></param>
    /// <param name="version"></param>
    public void OpenHexFile(
      string filename,
      MScanSRecHexFile srec,
      out string product,
      out string version)
    {
      // Product and version start empty and stay empty when the file has no tags. If a tag appears
      // more than once, the last occurrence wins.
      srec.rewind(filename);

      product = "";
      version = "";

      if (srec.ScanFirstTag())
      {
        String aTag = "";
        String aValue = "";

        while (srec.ScanNextTag(ref aTag, ref aValue))
        {
          if (aTag == "Product")
          {
            product = aValue;
          }
          if (aTag == "Version")
          {
            version = aValue;
          }
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool ActivatePumpView
    {
      get
      {
        // Always false for this driver.
        return false;
      }
    }

    /// <summary>
    /// Handles responses and unsolicited messages from the instrument.
    /// </summary>
    /// <param name="cmd"></param>
    public void OnSendResponse(VanquishCommPackage cmd)
    {
      // configuration build up
      if (!string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
      {
        BuildActualConfigInfo(cmd);
      }

      // events after the line is closed
      if (m_mainDevice == null)
      {
        return;
      }

      if (cmd != null && cmd.IsUnsolicited && !cmd.IsBinary)
      {
        // check for new entries in error log
        if (m_bHasReceivedFullStatusPackage == false &&
          cmd.IsStatusFromProperty("ErrorLog"))
        {
          ParseErrorMessage.ParseAndWriteErrorLogEntry(this, cmd.Response);
        }
        // check for entries in exception register
        else if (m_bHasReceivedFullStatusPackage == false)
        {
          if (cmd.IsStatusFromProperty("ExceptionLog") ||
            cmd.IsStatusFromProperty("ExceptionLog.Register") ||
            cmd.IsStatusFromProperty("ExceptionLog.Stacks"))
          {
            ParseErrorMessage.ParseAndWriteExceptionLogEntry(this, cmd.Response);
            // Read by Connect after MyUSBConnect returns, to post a single warning.
            m_bGotExceptionLogEntry = true;
          }
        }
      }

      // deal with incoming status packages
      if (!cmd.IsBinary)
      {
        // A package with a callback, such as a clock sync reply, is handled only by that callback
        // and never reaches the main device.
        if (cmd.Callback != null)
        {
          cmd.Callback(cmd);
          return;
        }

        if (cmd.Response != null)
        {
          // only process notifies after entire status is complete
          if (m_bHasReceivedFullStatusPackage ||
            Comm == null ||
            Comm.ConnectedWithInstance == ConnectedWith.NotConnected)
          {
            if (cmd.Response.StartsWith("~Err=!") ||
              cmd.Response.StartsWith("~Error=!") ||
              cmd.Response.StartsWith("~Warning=!") ||
              cmd.Response.StartsWith("~Message=!"))
            {
              // Messages with these four prefixes are written to the log. An Abort-level message
              // also makes the main device stop acquisition for the reported source.
              ParseErrorMessage.ParseAndWriteMessage(this, cmd.Response);

              // forward abort error to Main for acquisition termination
              string Source = null;
              AuditLevel Level = default(AuditLevel);
              int intErr = 0;

              if (ParseErrorMessage.GetErrorMessageInfo(cmd.Response, out intErr, out Source, out Level))
              {
                if (Level == AuditLevel.Abort)
                {
                  Main.HandleAbortError(Source);
                }
              }

              // if its a message check for FOQ
              if (intErr == 5501)
              {
                EServiceMessageTarget sampler =
                  Main.GetMessageTargetFromSource(Source);
                if (sampler != EServiceMessageTarget.Main)
                {
                  Main.SamplerServiceDevice((int)sampler).ParseForFOQMessages(cmd.Response);
                }
                else
                {
                  Main.MainServiceDevice.ParseForFOQMessages(cmd.Response);
                }
              }
            }
            else
            {
              // While the link is in the boot loader, download progress is also written to the
              // audit trail.
              DistributeDeviceResponse(cmd);

              // test boot loader state for firmware download completion
              if (Comm.ConnectedWithInstance == ConnectedWith.BootLoader)
              {
                try
                {
                  if (cmd.Response.StartsWith("~Download.Status="))
                  {
                    // The prefix "~Download.Status=" is 17 characters long, so
                    // "~Download.Status=42" records 42. A value that cannot be parsed is ignored.
                    string sStatus = cmd.Response.Substring(17);
                    Main.DDKMainDevice.AuditMessage(AuditLevel.Information,
                      string.Format(AuditMessages.DownloadStatus_F,
                      Convert.ToInt32(sStatus)));
                  }
                }
                catch { }
              }
            }
          }
          else
          {
            // go straight to send receive when done with status package
            m_bHasReceivedFullStatusPackage = true;
            // This package is only taken as the end of the status package. Its content is not
            // passed to the main device.
            DumpWithSource("Driver", "Received EndOfStatus Package, connect completed");

            // set the event when the last status entry has arrived
            m_waitStatusPackageCompleteHandle.Set();
          }
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public void TriggerForceDisconnect()
    {
      // forward to Chrom
      if (!m_bForcedDisconnect)
      {
        // The flag allows only one forced disconnect per connection, until MyUSBConnect clears it.
        // Disconnect reaches Main.Disconnect again through MyUSBDisconnect, and a Disconnect that
        // throws during a download is ignored before the host is told to disconnect.
        m_bForcedDisconnect = true;
        try
        {
          if (Main != null)
          {
            Main.Disconnect();
          }
          Disconnect();
        }
        catch { }
        m_ddk.Disconnect();
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public void TriggerNoMoreData()
    {
      // Calls NoMoreData only on channels that are acquiring, so they can end their data streams.
      if (Main == null)
      {
        return;
      }

      // forward to Chrom
      for (uint i = 0; i < Main.DebugChannels; i++)
      {
        if (Main.DebugChannel(i) != null &&
          Main.DebugChannel(i).isAcqRunning())
        {
          Main.DebugChannel(i).Channel.NoMoreData();
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public void TriggerProcessSendQueue()
    {
      ProcessSendQueue();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="cmd"></param>
    public void PumpViewCommand(string cmd)
    {
      // Forwarded only while the link reports a Console connection; otherwise the command is
      // dropped.
      if (m_comm != null &&
        m_comm.ConnectedWithInstance == ConnectedWith.Console)
      {
        TaskSend(cmd);
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public ResourceManager FirmwareErrorList
    {
      get
      {
        return m_ErrorCodesManager;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public IDevice GetDeviceFromSource(string source)
    {
      return m_mainDevice.GetDeviceFromSource(source);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public string GetPrefixFromSource(string source)
    {
      return m_mainDevice.GetPrefixFromSource(source);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="id"></param>
    public void TaskSend(string id)
    {
      // Like every TaskSend overload, this drops the command when no queue exists, before
      // connecting or after disconnecting.
      if (m_SendQueue != null)
      {
        lock (m_SendQueue.SyncRoot)
        {
          m_SendQueue.Enqueue(new VanquishCommPackage(id));
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="id"></param>
    public void TaskSend(string id, int value)
    {
      if (m_SendQueue != null)
      {
        lock (m_SendQueue.SyncRoot)
        {
          m_SendQueue.Enqueue(new VanquishCommPackage(id, value));
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="id"></param>
    public void TaskSend(string id, string value)
    {
      if (m_SendQueue != null)
      {
        lock (m_SendQueue.SyncRoot)
        {
          m_SendQueue.Enqueue(new VanquishCommPackage(id, value));
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="id"></param>
    public void TaskSend(VanquishCommPackage cmd)
    {
      if (cmd != null &&
        m_SendQueue != null)
      {
        lock (m_SendQueue.SyncRoot)
        {
          m_SendQueue.Enqueue(cmd);
        }
      }
    }

    /// <summary>
    /// Chrom DDK Support Master device
    /// </summary>
    IDevice IVanquish_CommunicationLink.DDKMainDevice
    {
      get
      {
        return m_mainDevice.DDKMainDevice;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="id"></param>
    public void TaskSend(Queue<VanquishCommPackage> cmdList)
    {
      if (cmdList != null &&
        m_SendQueue != null)
      {
        // All commands are enqueued under one lock, so they stay together in the queue even when
        // other threads call TaskSend. Null entries are skipped.
        lock (m_SendQueue.SyncRoot)
        {
          foreach (VanquishCommPackage cmd in cmdList)
          {
            if (cmd != null)
            {
              m_SendQueue.Enqueue(cmd);
            }
          }
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="package"></param>
    internal void DistributeDeviceResponse(VanquishCommPackage package)
    {
      if (m_mainDevice != null)
      {
        m_mainDevice.DistributeDeviceResponse(package);
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="queue"></param>
    /// <param name="intProp"></param>
    /// <returns></returns>
    internal Vanquish_PropertyInt AttachVanquishProperty(
      Queue<IVanquish_Property> queue,
      IIntProperty intProp,
      string firmwareID)
    {
      // Index -1 is passed when the property has no firmware index.
      return this.AttachVanquishProperty(queue, intProp, firmwareID, -1);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="queue"></param>
    /// <param name="intProp"></param>
    /// <returns></returns>
    internal Vanquish_PropertyInt AttachVanquishProperty(
      Queue<IVanquish_Property> queue,
      IIntProperty intProp,
      string firmwareID,
      int firmwareIdx)
    {
      Vanquish_PropertyInt iProperty = new Vanquish_PropertyInt(intProp);
      if (iProperty != null)
      {
        // The symbol is marked read-only when the DDK property is not writeable. The wrapper is
        // then added to the caller's queue.
        iProperty.InitSymbol(this, firmwareID, firmwareIdx, !intProp.Writeable);
        queue.Enqueue(iProperty);
      }
      return iProperty;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="queue"></param>
    /// <param name="intProp"></param>
    /// <returns></returns>
    internal Vanquish_PropertyString AttachVanquishProperty(
      Queue<IVanquish_Property> queue,
      IStringProperty strProp,
      string firmwareID)
    {
      Vanquish_PropertyString iProperty = new Vanquish_PropertyString(strProp);
      if (iProperty != null)
      {
        iProperty.InitSymbol(this, firmwareID, !strProp.Writeable);
        queue.Enqueue(iProperty);
      }
      return iProperty;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="queue"></param>
    /// <param name="intProp"></param>
    /// <returns></returns>
    internal Vanquish_PropertyDouble AttachVanquishProperty(
      Queue<IVanquish_Property> queue,
      IDoubleProperty doubleProp,
      string firmwareID,
      double factor)
    {
      // Uses firmware index -1 and offset 0.
      return this.AttachVanquishProperty(queue, doubleProp, firmwareID, -1, 0, factor);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="queue"></param>
    /// <param name="intProp"></param>
    /// <returns></returns>
    internal Vanquish_PropertyDouble AttachVanquishProperty(
      Queue<IVanquish_Property> queue,
      IDoubleProperty doubleProp,
      string firmwareID,
      double offset,
      double factor)
    {
      return this.AttachVanquishProperty(queue, doubleProp, firmwareID, -1, offset, factor);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="queue"></param>
    /// <param name="intProp"></param>
    /// <returns></returns>
    internal Vanquish_PropertyDouble AttachVanquishProperty(
      Queue<IVanquish_Property> queue,
      IDoubleProperty doubleProp,
      string firmwareID,
      int firmwareIdx,
      double offset,
      double factor)
    {
      Vanquish_PropertyDouble dProperty = new Vanquish_PropertyDouble(doubleProp);
      if (dProperty != null)
      {
        // Offset and factor are handed to InitSymbol for converting between the DDK value and the
        // firmware value, together with the same read-only rule as the integer overload.
        dProperty.InitSymbol(this, firmwareID, firmwareIdx, !doubleProp.Writeable, offset, factor);
        queue.Enqueue(dProperty);
      }
      return dProperty;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="type"></param>
    /// <param name="enumType"></param>
    internal void AddNamedValues(ITypeInt type, Type enumType)
    {
      this.AddNamedValues(type, enumType, String.Empty);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="type"></param>
    /// <param name="enumType"></param>
    /// <param name="repPattern"></param>
    internal void AddNamedValues(ITypeInt type, Type enumType, String repPattern)
    {
      string[] names = null;
      Array values = null;
      if (enumType != null)
      {
        names = Enum.GetNames(enumType);
        values = Enum.GetValues(enumType);
      }

      if (names != null &&
        values != null &&
        type != null)
      {
        for (int i = 0; i < names.Length; i++)
        {
          String name = names[i];
          // Strips the prefix only where a name starts with it. For example, with "Mode_", the
          // names "Mode_Off" and "Mode_On" become "Off" and "On", while other names stay
          // unchanged.
          if (!String.IsNullOrEmpty(repPattern) &&
            name.StartsWith(repPattern))
          {
            name = name.Remove(0, repPattern.Length);
          }

          // Each value is unboxed to int, which requires an enum whose underlying type is int.
          type.AddNamedValue(name, (int)values.GetValue(i));
        }
      }
    }

    #endregion

    #region [Download Firmware]

    /// <summary>
    /// Flag to control Connect behaviour
    /// </summary>
    internal bool DownloadingFirmware
    {
      get
      {
        return m_downloadFirmware;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="stateInfo"></param>
    private void DownloadFirmwareThread(object stateInfo)
    {
      // shut down any device access during this period
      m_downloadFirmware = true;
      // Setting the flag first makes Connect and Disconnect refuse, and ProcessSendQueue stops
      // while the link reports the download. The one-second pause happens before the link is
      // touched.
      System.Threading.Thread.Sleep(1000);
      try
      {
        // a manual disconnect gets done while we are doing the download
        bool bWasConnected = m_comm != null;
        // Without an open link, the thread connects temporarily in firmware-update mode, which
        // accepts the boot loader and skips module startup, and then disconnects the same way
        // afterwards.
        if (!bWasConnected)
        {
          // temporarily connect
          this.MyUSBConnect(true, false);
        }

        m_comm.PerformDownload(stateInfo as string);

        if (!bWasConnected)
        {
          this.MyUSBDisconnect(true);
        }
        else
        {
          // On a link that was already open, the clocks are synchronised again after the download.
          SynchronizeClocks();
        }
      }
      catch (Exception e)
      {
        DumpWithSource("Driver", "Exception during download firmware");
        DumpException("Driver", e);
      }
      finally
      {
        // next time the user pushes Connect it should again work normal
        m_downloadFirmware = false;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="stateInfo"></param>
    private void DownloadChargerFirmwareThread(object stateInfo)
    {
      // shut down any device access during this period
      m_downloadFirmware = true;
      System.Threading.Thread.Sleep(1000);
      try
      {
        // The charger device is taken offline only while the instrument link is open, and is
        // reconnected after the blocking download returns.
        Boolean bAlreadyConnected = (m_comm != null);
        if (bAlreadyConnected)
        {
          // during download disconnect the charger
          m_mainDevice.Charger.Disconnect();
        }

        // perform the blocking call till the charger firmware download is done
        m_chargerComm.PerformDownload(stateInfo.ToString());

        if (bAlreadyConnected)
        {
          // go back by reconnecting the charger
          m_mainDevice.Charger.Connect();
        }
      }
      catch (Exception e)
      {
        DumpWithSource("Driver", "Exception during download charger firmware");
        DumpException("Driver", e);
      }
      finally
      {
        // next time the user pushes Connect it should again work normal
        m_downloadFirmware = false;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    internal String FirmwareVersionHexFile(String filename)
    {
      // The scanner is disposed when the method returns. Scan errors are not caught here.
      using (MScanSRecHexFile srec = new MScanSRecHexFile())
      {
        String aProduct = "";
        String aVersion = "";
        this.OpenHexFile(filename, srec, out aProduct, out aVersion);

        return aVersion;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    internal String FirmwareProductTag(String filename)
    {
      // Any scan error yields an empty tag, so the file cannot match a product filter.
      try
      {
        using (MScanSRecHexFile srec = new MScanSRecHexFile())
        {
          String aProduct = "";
          String aVersion = "";
          this.OpenHexFile(filename, srec, out aProduct, out aVersion);

          return aProduct;
        }
      }
      catch { }
      return String.Empty;
    }

    #endregion

    #region [Active Device configuration query]

    private void PerformConfigurationBuildUp(object stateInfo)
    {
      // Runs on a thread-pool thread while OnSendReceive waits for m_onSendReceiveUSBAddress to
      // become empty.
      Thread.Sleep(1000);
      bool sharedInstance = false;
      try
      {
        XmlDocument xmlOut = stateInfo as XmlDocument;
        sharedInstance = m_comm != null;
        if (sharedInstance)
        {
          // The driver's own link is closed for the query and reopened at the end.
          MyUSBDisconnect(false);
        }

        m_bGotAllStatusInfoForCfg = false;
        m_SendReceiveCfgInfo = new SamplerActualCfgInfo();

        // With the query address set, this uses the real link, skips module startup, and lets
        // BuildActualConfigInfo end the status wait on "~StatusEnd".
        MyUSBConnect(false, true);

        DateTime starttime = System.DateTime.Now;
        TimeSpan val = DateTime.Now - starttime;
        // Polls every 10 ms for up to 5000 ms. If "~StatusEnd" never arrives, the flag stays false
        // and the answer reports an error.
        while (!m_bGotAllStatusInfoForCfg && val.TotalMilliseconds < 5000)
        {
          val = DateTime.Now - starttime;
          System.Threading.Thread.Sleep(10);
        }

        BuildActualConfigDocument(xmlOut);

        MyUSBDisconnect(false);
        // The address is cleared only after the document is written, which releases the waiting
        // OnSendReceive call. It is also cleared before the reconnect below, so that connection
        // does the full module startup.
        m_onSendReceiveUSBAddress = String.Empty;

        if (sharedInstance)
        {
          MyUSBConnect(false, false);
        }
      }
      catch (Exception e)
      {
        DumpWithSource("Driver", "Exception during get configuration call");
        DumpException("Driver", e);

        // set to nonused again
        m_onSendReceiveUSBAddress = String.Empty;
        // On failure the answer reports an error, and the driver's own link is reopened if it had
        // been open.
        m_bGotAllStatusInfoForCfg = false;
        XmlDocument xmlOut = stateInfo as XmlDocument;
        if (xmlOut != null)
        {
          try
          {
            BuildActualConfigDocument(xmlOut);
          }
          catch { }
        }

        // reopen the driver's own connection that was closed for the query
        if (sharedInstance)
        {
          try
          {
            MyUSBConnect(false, false);
          }
          catch (Exception ex)
          {
            DumpException("Driver", ex);
          }
        }
      }
    }

    private void BuildActualConfigDocument(XmlDocument outDoc)
    {
      // SEND: report current device configuration if known
      XmlNode xmlNodeOut = outDoc.CreateNode(XmlNodeType.Element, "GetConfig", "");
      XmlNode xmlError = outDoc.CreateNode(XmlNodeType.Element, "Error", "");

      // When the configuration is known, Error is "false" and four elements follow. Otherwise
      // Error is "true" alone. Unlike Error, the feature values use bool.ToString, as "True" or
      // "False".
      if (m_bGotAllStatusInfoForCfg)
      {
        xmlError.InnerText = false.ToString().ToLower(CultureInfo.InvariantCulture);

        XmlNode xmlOutpart = outDoc.CreateNode(XmlNodeType.Element, "TemperatureControl", "");
        // A feature value that is missing defaults to "False" for cooling and barcode, and to
        // "True" for HPG sync.
        xmlOutpart.InnerText = (m_SendReceiveCfgInfo.HasCooling != null ? m_SendReceiveCfgInfo.HasCooling.Value.ToString() : "False");
        xmlNodeOut.AppendChild(xmlOutpart);

        xmlOutpart = outDoc.CreateNode(XmlNodeType.Element, "BarcodeReaderInstalled", "");
        xmlOutpart.InnerText = (m_SendReceiveCfgInfo.HasBarcode != null ? m_SendReceiveCfgInfo.HasBarcode.Value.ToString() : "False");
        xmlNodeOut.AppendChild(xmlOutpart);


        xmlOutpart = outDoc.CreateNode(XmlNodeType.Element, "HPGSyncSupported", "");
        xmlOutpart.InnerText = (m_SendReceiveCfgInfo.HasHPGSync != null ? m_SendReceiveCfgInfo.HasHPGSync.Value.ToString() : "True");
        xmlNodeOut.AppendChild(xmlOutpart);

        xmlOutpart = outDoc.CreateNode(XmlNodeType.Element, "ModelID", "");
        xmlOutpart.InnerText = m_SendReceiveCfgInfo.ModelID.ToString();
        xmlNodeOut.AppendChild(xmlOutpart);
      }
      else
      {
        xmlError.InnerText = true.ToString().ToLower(CultureInfo.InvariantCulture);
      }
      xmlNodeOut.AppendChild(xmlError);
      // The GetConfig element is appended under the caller's SendReceiveResponse root.
      outDoc.DocumentElement.AppendChild(xmlNodeOut);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="cmd"></param>
    private void BuildActualConfigInfo(VanquishCommPackage cmd)
    {
      // Collects only non-binary unsolicited packages, and only until "~StatusEnd" sets the flag,
      // so later packages cannot change the collected configuration.
      if (!m_bGotAllStatusInfoForCfg &&
        !cmd.IsBinary &&
        cmd.IsUnsolicited)
      {
        // while build up is in progress all unsolicited commands are walked through
        if (cmd.Response.StartsWith("~StatusEnd"))
        {
          m_bGotAllStatusInfoForCfg = true;

          // allow thread to go on
          this.m_waitStatusPackageCompleteHandle.Set();
        }
        else
        {
          // update what we can from config
          m_SendReceiveCfgInfo.UpdateConfig(cmd);
        }
      }
    }

    #endregion

    #region [Private helpers]

    /// <summary>
    /// 
    /// </summary>
    private ILogger Logger { get; set; }

    #endregion
  }
}
