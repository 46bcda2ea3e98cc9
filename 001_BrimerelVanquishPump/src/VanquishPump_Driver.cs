using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Resources;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Pump.Properties;
using Brimerel.Vanquish.Pump.Helper_Classes;

namespace Brimerel.Vanquish.Pump
{
    public sealed class VanquishPump_Driver : IVanquish_DriverCallbacks, IVanquishPump_DriverInfo, IDriverInfo
    {
        #region Private fields
        /// <summary>
        /// Reset by MyConnect. While it is false, text responses are held back from the main
        /// device.
        /// </summary>
        bool m_bHasDeterminedConnectedInstance;     // set in OnSendResponse once we receive the first unsolicited message but no end of status package 
        bool m_bGotExceptionLogEntry;               // During connect we need to know if stil libaration errors appeared, so we collect this flag here.

        VanquishPump_ConfigurationParser m_configuration;  // XML configuration settings

        IDriver                 m_theBaseDriver;
        ResourceManager         m_ErrorCodesManager;    // the manager responsible for the correct error texts
        IDDK                    m_ddk;                  // the DDK (Chromeleon interface) instance we're tied to. used for queries.
        VanquishPump_MainDevice m_mainDevice;           // our main device. See below.
        PumpModelVariantEnums   m_pumpType;             // the kind of pump we're dealing with (HPG, DGP, LPG, ...)

        //  the driver ID has legacy meaning.
        //  Referring to the "DriverID" config setting of the device config.
        //
        string m_driverID;

        IVanquish_Communication m_comm;                     // the communication object. not necessarily a true serial comm object; but maybe a virtual device, too.
        bool m_bForcedDisconnect;

        MEnumUsbUdpDevices m_enumerator;        // used to scan available iLink devices.

        //
        // Debug mode handles
        //
        bool m_debugMode;                        // try to dump everything to disk?
        StreamWriter m_debugFile;                // where do we write raw communication to?
        readonly object m_DumpFileLock = new object();

        ILogger m_logger;                        //  our official logger.

        //
        // Property Observer
        //

        PropertyObserver m_PropertyObserverInstance;

        //
        // Connect/Disconnect support
        //
        EventWaitHandle m_waitStatusPackageCompleteHandle;

        bool m_bNoDumpExceptionYet = true;

        //
        // Helper class implementations (bit of circular support coding)
        //
        VanquishPump_PumpStrokePortHandler[] m_pumpStrokePortProvider;

        //
        // Input-Port-Provider
        //
        IInputPort_Provider[] m_inputPortProvider;
        #endregion

        //
        // configuration management on re-connect
        //
        class VanquishPumpCfgInfo
        {
            internal VPUMP_ModelIDs ModelID;

            internal int? maxPress1;
            internal int? maxPress2;

            internal VanquishPumpCfgInfo()
            {
                ModelID = VPUMP_ModelIDs.Unspecified;
                maxPress1 = null;
                maxPress2 = null;
            }
        };


        //
        // Firmware loading
        //
        FirmwareVersionCheck m_fwVersionChecker;
        bool m_downloadFirmware = false;

        //
        // during build-up configuration, while identifying available pump
        // controller we must overrule the default USB address. We use this field
        // for overruling (must be distinctive, for clean configuration parsing).
        //
        string m_onSendReceiveUSBAddress = string.Empty;

        //
        // Building up a pump configuration:
        //
        // we basically need a short the connection, listen to the status listing,
        // to read out some corresponding values (model id, upper limit pressure).
        //
        bool m_bGotAllStatusInfoForCfg = false;
        VanquishPumpCfgInfo m_latestCfgInfo;

        public VanquishPump_Driver(IDriver baseDriver,
                                   string defaultCfgStr,
                                   PumpModelVariantEnums pumpType,
                                   string driverID)
        {
            try
            {
                m_theBaseDriver = baseDriver;
                // init settings with default parameters (xml format?!)
                m_configuration = new VanquishPump_ConfigurationParser(defaultCfgStr);
                m_pumpType = pumpType;

                // One slot per flow unit. Without a base driver the array stays null and InitPorts
                // creates no stroke ports.
                if (baseDriver != null)
                    m_pumpStrokePortProvider = new VanquishPump_PumpStrokePortHandler[2];
                else
                    m_pumpStrokePortProvider = null;
            }
            catch (Exception ex)
            {
                // there isn't really anything I can do here, hm?
                // just dump the exception.
                DumpException("Driver Constructor", ex);
            }

            // load the resource for the resolution of the error codes. there's no way this could fail.
            m_ErrorCodesManager = new ResourceManager("Brimerel.Vanquish.Pump.Properties.DriverErrorCodes", GetType().Assembly);

            // init controller.
            m_waitStatusPackageCompleteHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

            m_downloadFirmware = false;

            // setting this value here avoids troubles on discovery/reconfigure that might have been leftover
            m_onSendReceiveUSBAddress = string.Empty;

            // new objects for checking the firmware
            string defaultFwName = "VqPump.hex";
            // Its version also becomes the firmware version of the simulated pump in MyConnect, or
            // "1.00" when empty.
            m_fwVersionChecker = new FirmwareVersionCheck(defaultFwName);

            m_driverID = driverID;
        }
     
        // - - - -


        /// <summary>
        /// calllback from the DDK
        /// </summary>
        public void Init(Mivotor.Chromeleon.DDK.IDDK ddk)
        {
            m_ddk = ddk;
            m_logger = ddk.Logger;

            m_debugFile = null;
            m_debugMode = Cfg.IsDebugMode;

            if (m_debugMode && Cfg.DebugFileName != null)
            {
                try
                {
                    string nameOfFile = Cfg.DebugFileName + ".log";

                    //
                    // although I personally don't care where these logs go, there's a functional precondition here:
                    // the Chromeleon log file feature only triggers the file manipulation thing like rotation, cleanliness if they are correctly structured, aka at the 
                    // "Mivotor\Chromeleon\Log" place under the common application directory. all other drivers use this path.
                    // 
                    // replacing the Common Local Application Data (global to all users) by the Common Apdata Data folder (fluidics driver only?)
                    // will result in multiple loggers all using the same target directory.
                    //
                    string commonAPDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    if (!string.IsNullOrEmpty(commonAPDataFolder))
                    {
                        commonAPDataFolder = System.IO.Path.Combine(commonAPDataFolder, "Mivotor\\Chromeleon\\Log");

                        nameOfFile = System.IO.Path.Combine(commonAPDataFolder, nameOfFile);
                    }
                    // AppendText adds to an existing file, so dumps from several sessions
                    // accumulate between the banner lines. If CommonApplicationData is empty, the
                    // bare file name is resolved against the working directory.
                    m_debugFile = File.AppendText(nameOfFile);


                    if (m_debugFile != null)
                    {
                        m_debugFile.WriteLine("======================================================================");
                        m_debugFile.WriteLine("Driver created at " + DateTime.Now.ToString() + " " + DateTime.Now.Millisecond.ToString("D3"));
                        m_debugFile.WriteLine("");
                    }
                }
                catch (System.Exception ex)
                {
                    // Such fundamental events during startup of the driver should always 
                    // be written to the audit trail.
                    DDK.AuditMessage(AuditLevel.Error, "Exception when creating dump output: " + ex.Message);
                    DDK.AuditMessage(AuditLevel.Error, ex.StackTrace);

                    m_debugFile = null;
                }
            }

            // property observer
            // as per established policies, the property observer is a per-device dll.
            m_PropertyObserverInstance = new PropertyObserver(ddk);

            // always create a new main device
            m_mainDevice = new VanquishPump_MainDevice(this);
            Main.Create(ddk, Cfg.GetDeviceName("MainDevice"));
        }  // Init()

        public void Exit()
        {
            DumpWithSource("Driver", "Exit()");

            if (m_debugFile != null)
            {
                m_debugFile.WriteLine("Driver stopped at " + DateTime.Now.ToString() + " " + DateTime.Now.Millisecond.ToString());
                m_debugFile.WriteLine("======================================================================");
                m_debugFile.Close();
            }
        }

        /// <summary>
        /// Connect and Disconnect both refuse while a firmware download runs.
        /// </summary>
        public void Connect()
        {
            // always reset the dump exception flag for a new connect
            m_bNoDumpExceptionYet = true;

            // connect requested, try to connect to the device
            if (DownloadingFirmware == true)
                throw new Exception(Resources.Err_Connect_FW_Download);

            // Reset so the warning after MyConnect reflects only exception log entries seen during
            // this connect.
            m_bGotExceptionLogEntry = false;
            MyConnect(false, false);    //This is a Chromeleon driver call. No matter which kind of firmware connection
                                        //we are talking with (normal device or flash loader), we want to remain
                                        //disconnected in case of a failure.

            // got exception messages in the processed log while connecting?
            if (m_bGotExceptionLogEntry == true)
                Main.DDKMainDevice.AuditMessage(AuditLevel.Audit, Resources.Warn_ExceptionLogEntries);
        }
        public void Disconnect()
        {
            //Do not process a disconnect while a firmware download is running!
            if (DownloadingFirmware == true)
                throw new Exception(Resources.Err_Connect_FW_Download);

            MyDisconnect(false);
        }



        #region Properties
        // - - -

        /// <summary>
        /// current configuration
        /// </summary>
        public string Configuration
        {
            get
            {
                return Cfg.XML;
            }

            set
            {
                m_configuration = new VanquishPump_ConfigurationParser(value);
            }
        }

        internal VanquishPump_ConfigurationParser Cfg {
            get {
                return m_configuration;
            }
        }


        // - - -

        internal bool DownloadingFirmware
        {
            get
            {
                return m_downloadFirmware;
            }
        }

        /// <summary>
        /// Copy from connect thread.
        /// </summary>
        /// <param name="fwUpdate"></param>
        /// <param name="testCfg"></param>
        internal void MyConnect(bool fwUpdate, bool testCfg)
        {
            m_bForcedDisconnect = false;
            m_bHasDeterminedConnectedInstance = false;

            //dump entering connect
            DumpWithSource("Driver", "Connect()");

            // Any previous communication is closed first. Failures while closing are only logged
            // and do not stop the new connect.
            if (m_comm != null)
            {
                try
                {
                    m_comm.Disconnect();
                    m_comm.Detach();
                    m_comm = null;
                }
                catch (Exception ex)
                {
                    DumpException("Driver", ex);
                }
            }

            //Start connect
            try
            {
                //check what kind of comm we will need
                if ((Cfg.IsDemoMode == true) && string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
                {
                    //create virtual comm
                    m_comm = new VanquishPump_Communication_Virtual(Cfg, m_pumpType, string.IsNullOrEmpty(m_fwVersionChecker.Version) ? "1.00" : m_fwVersionChecker.Version);
                }
                else
                {
                    //create real comm
                    m_comm = new Vanquish_Comm_Real(20486);
                }

                //attach the callbacks
                m_comm.Attach(this);

                //Connect
                m_waitStatusPackageCompleteHandle.Reset();
                // The handle is reset before Connect so that only a status package from this
                // connect releases the wait. WaitOne returns true when signalled, so false below
                // means 10 s passed.
                m_comm.Connect();

                //Check if there was a status package in the next 10 seconds
                bool timeout = m_waitStatusPackageCompleteHandle.WaitOne(10000, false);
                if (timeout == false)
                {
                    //no status package reveived => driver must be disconnected
                    throw new Exception(Resources.DidNotReceiveEntireDeviceStatus);
                }

                // Device transmitted a status package while connecting -> Everything is ok so far

                if ((m_comm.ConnectedWithInstance == ConnectedWith.Flasher) && (fwUpdate == false))
                {
                    //not in FormUpdateMode but connected with Flash Loader => driver must be disconnected
                    throw new Exception(Resources.error_connect_bootloader);
                }

                // A NoInstance result after a completed status wait is always treated as an error.
                // A Flasher instance is accepted only when fwUpdate is true.
                if (m_comm.ConnectedWithInstance == ConnectedWith.NoInstance)
                {
                    //This should not happen (neither pump nor bootloader in connect mode)
                    throw new Exception(Resources.error_connect_missing_status_package);
                }

                // Device is connected and controler active
                // We need to synchronize the clocks of the device.
                if ((fwUpdate == false) && string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
                {
                    // Reached only for a normal connect, never for a firmware update or a
                    // configuration probe.
                    if (Cfg.IsDemoMode == false)
                    {
                        string strMessage = String.Format(Resources.ConnectedTo_F, Main.PumpTypeModule, Cfg.USBAddress, Main.SerialNumberModule, Main.FirmwareVersionModule);
                        MainDDKDevice.AuditMessage(AuditLevel.Information, strMessage);
                    }
                    else
                    {
                        string strMessage = String.Format(Resources.ConnectedTo_F, Main.PumpTypeModule, Resources.Simulation, Main.SerialNumberModule, Main.FirmwareVersionModule);
                        MainDDKDevice.AuditMessage(AuditLevel.Information, strMessage);
                    }

                    //Chk if the configured model id fits the known model id
                    if ((Main.PumpModelID != VPUMP_ModelIDs.Unspecified) && (m_configuration.PumpModelID != Main.PumpModelID))
                    {
                        // A device reporting Unspecified passes. Any other mismatch with the
                        // configured model aborts the connect, and the catch below tears down the
                        // communication.
                        string strMessage = String.Format(Resources.WrongModelID, m_configuration.PumpModelID.ToString(), Main.PumpModelID.ToString());
                        throw new Exception(strMessage);
                    }

                    // We need to check for needed update of firmware
                    m_fwVersionChecker.CheckFirmware(Main.FirmwareVersionModule, Main.DDKMainDevice);

                    //Should we expect a second one, we are done....
                    Main.Connect();

                    // Synchronize the clocks...
                    SynchronizeClocks();
                }
            } // end of try
            catch (Exception ex)
            {
                DumpWithSource("Driver", "Exception during Connect:");
                DumpException("Driver", ex);

                // some error occured, the driver thinks it is not connected, so we have to reset the 
                // object in the case of a failure that does not throw an exception?
                try
                {
                    // After any failure the communication is torn down, so Comm == null means
                    // disconnected. DownloadFirmwareThread and PerformConfigurationBuildUp test
                    // exactly that. The exception is then rethrown to the caller.
                    if (m_comm != null)
                    {
                        m_comm.Disconnect();
                        m_comm.Detach();
                        m_comm = null;
                    }
                }
                catch (Exception exInner)
                {
                    DumpException("Driver", exInner);
                }

                //Throw the exception to the outer world
                throw;
            }
        } // end of connect

        /// <summary>
        /// Copy from disconnect thread (sometimes we don't want to jump into the disconnect thread if we are already there)
        /// </summary>
        /// <param name="fwUpdate"></param>
        internal void MyDisconnect(bool fwUpdate)
        {
            DumpWithSource("Driver", "Disconnect()");

            try
            {
                // device disconnect
                if (fwUpdate == false && Main != null)
                    Main.Disconnect();

                // communication disconnect
                m_comm.Disconnect();
                m_comm.Detach();
                m_comm = null;

            } // end of try

            catch (Exception ex)
            {
                DumpException("Driver", ex);
            }

            // device disconnect aka m_comm = null does not trigger an event by itself
        } // end of disconnect

        private void SynchronizeClocks()
        {
            // send time information to pump
            if (Main != null)
            {
                // The time zone offset is sent first, then the seconds since the Unix epoch in
                // UTC. For example, at UTC+02:00 the offset is 7200 s and the first command is
                // "Clock.TimeZone=7200". Both results go to OnSyncClockCallback, which only audits
                // a warning on failure.
                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0);

                // get current local time
                DateTime currentLocalTime = DateTime.Now;

                // calculate time zone
                TimeSpan timeZone = currentLocalTime - currentLocalTime.ToUniversalTime();

                // get current universal time
                TimeSpan timeUTC = currentLocalTime.ToUniversalTime() - start;

                double localDifferenceMinute = timeZone.TotalSeconds;
                int localDiffSec = Convert.ToInt32(localDifferenceMinute + 0.5);
                Main.TaskSend(new VanquishCommPackage(string.Format("Clock.TimeZone={0:d}", localDiffSec), new VanquishCommandCallback(OnSyncClockCallback)));

                double d = timeUTC.TotalSeconds;
                int sec = Convert.ToInt32(d + 0.5);
                Main.TaskSend(new VanquishCommPackage(string.Format("Clock={0:d}", sec), new VanquishCommandCallback(OnSyncClockCallback)));
            }
        }

        // - - -

        internal bool isAcqRunning()
        {
            bool isRunning = false;

            // Ordinary and debug channels both count; one running channel is enough.
            for (uint i = 0; i < Main.Channels; ++i)
            {
                if (Main.Channel(i) != null && Main.Channel(i).isAcqRunning())
                {
                    isRunning = true;
                    break;
                }
            }
            for (uint i = 0; i < Main.DebugChannels; ++i)
            {
                if (Main.DebugChannel(i) != null && Main.DebugChannel(i).isAcqRunning())
                {
                    isRunning = true;
                    break;
                }
            }

            return isRunning;
        }

        // - - - 

        //Internal access to types
        internal bool IsHorizonPump
        {
            get
            {
                return ((m_configuration != null) && (m_configuration.PumpLine == VPUMP_Line.Horizon));
            }
        }
        internal bool IsFlexPump
        {
            get
            {
                return ((m_configuration != null) && (m_configuration.PumpLine == VPUMP_Line.Flex));
            }
        }
        internal bool IsCorePump
        {
            get
            {
                return ((m_configuration != null) && (m_configuration.PumpLine == VPUMP_Line.Core));
            }
        }

        internal PumpHeadTypeEnums HeadType
        {
            get
            {
                // This is the one and only Primary Dual Pump - It cannot be connected to UHPLC
                return PumpHeadTypeEnums.Analytical;
            }
        }

        internal int NumberOfPumpBlocks
        {
            get
            {
                // Only LPG and Isocratic have one block; every other model counts two, HPG
                // included. NumberOfFlowUnits, by contrast, is two only for DGP.
                switch (m_pumpType)
                {
                    case PumpModelVariantEnums.LPG:
                    case PumpModelVariantEnums.Isocratic: return 1;
                    default: return 2;
                }
            }
        }

        #endregion // properties

        internal string ExtractSequenceNameFromSampleMoniker(string moniker)
        {
            char[] delimiters = new char[] { '/' };

            try
            {
                // The following format is assumed to be used:
                // "\\ProcessingMethod\\Xcalibur\\Sequence\\Regression.sld"
                string[] entryList = moniker.Split(delimiters);
                // For example, "Data/MySeq.SEQ/Inj1" yields "MySeq.SEQ" and then "MySeq". Without
                // any '/', the whole moniker is used. The ".SEQ" match is case-sensitive.
                string sequenceName = entryList.Length > 1 ? entryList[entryList.Length - 2] : entryList[0];

                return sequenceName.Contains(".SEQ") ? System.IO.Path.GetFileNameWithoutExtension(sequenceName) : sequenceName;
            }
            catch (ArgumentException)
            {
                DumpWithSource("Driver", "Error while trying to retrieve sequence name from moniker {0}", moniker);

                return string.Empty;
            }
        } // ExtractSequenceNameFromSampleMoniker()


        #region public properties
        /// <summary>
        /// called by the device
        /// </summary>
        internal IDDK DDK
        {
            get
            {
                return m_ddk;
            }
        }

        /// <summary>
        /// our main device
        /// </summary>
        internal VanquishPump_MainDevice Main
        {
            get
            {
                return m_mainDevice;
            }
        }

        /// <summary>
        /// communication
        /// </summary>
        internal IVanquish_Communication Comm
        {
            get
            {
                return m_comm;
            }
        }

        /// <summary>
        /// virtual communication, if it exists. NULL if real.
        /// </summary>
        internal VanquishPump_Communication_Virtual VirtualComm
        {
            get
            {
                // Null outside demo mode. It is also null during a demo-mode probe, because that
                // probe uses the real communication.
                if (Cfg.IsDemoMode)
                    return m_comm as VanquishPump_Communication_Virtual;

                return null;
            }
        }

        /// <summary>
        /// as-is accessor for the resource manager
        /// </summary>
        internal ResourceManager ErrorCodesManager
        {
            get
            {
                return m_ErrorCodesManager;
            }
        }

        // - -  -- - - - - -  - -  - - - - - - - -  -  -- - - - 

        internal IInputPort_Provider GetInputPort(uint idx)
        {
            if ((m_inputPortProvider != null) && (idx < m_inputPortProvider.Length))
                return m_inputPortProvider[idx];

            return null;
        }


        internal VanquishPump_PumpStrokePortHandler PumpStrokePortHandler(int idx)
        {
            if ((m_pumpStrokePortProvider != null) && (idx >= 0) && (m_pumpStrokePortProvider.Length > idx))
                return m_pumpStrokePortProvider[idx];

            return null;
        }


        #endregion // public properties

        public PropertyObserver PropertyObserverInstance
        {
            get
            {
                return m_PropertyObserverInstance;
            }
        }

        /// <summary>
        /// Called by the device to obtain number of solvents for a specific midi trace number.
        /// </summary>
        public int NofSolvents(string flowUnitInternalName)
        {
            if (!string.IsNullOrEmpty(flowUnitInternalName))
                return ((m_configuration == null) ? 0 : m_configuration.NumberOfSolvents(flowUnitInternalName));
            else
                return 0;
        }

        /// <summary>
        /// Dispatches SendReceive requests by root element: BrowseForHardware (begin, poll, end),
        /// GetConfig, GetFirmwareList, IsFirmwareDownloadPossible and DownloadFirmware. Any other
        /// request throws NotSupportedException. Every reply is wrapped in a SendReceiveResponse
        /// root, and the probe address is cleared on entry so each request starts outside probe
        /// mode.
        /// </summary>
        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            //Here we always reset the USB address overruling - will be set in "BrowseForHardware[@state=\"poll\"]"
            m_onSendReceiveUSBAddress = string.Empty;

            //create output
            XmlDocument xmlOutput = new XmlDocument();
            xmlOutput.LoadXml("<SendReceiveResponse></SendReceiveResponse>");
            XmlNode nodeOutputRoot = xmlOutput.DocumentElement;

            XmlDocument xmlInput = new XmlDocument();
            xmlInput.LoadXml(inputString);

            //Map commad
            XmlNode cmdNode = xmlInput.SelectSingleNode("BrowseForHardware[@state=\"begin\"]");
            // "begin" closes any enumeration still open and starts a new one limited to product
            // "VPUMP". The reply is an empty HardwareList.
            if (cmdNode != null)
            {
                //BrowseForHardware[@state="begin"]
                if (m_enumerator != null)
                {
                    m_enumerator.DevQueryClose();
                    m_enumerator = null;
                }

                m_enumerator = new MEnumUsbUdpDevices();

                // Build a device list from enumeration
                MUsbTcpDeviceId id = new MUsbTcpDeviceId();
                id.SetProduct("VPUMP");

                m_enumerator.Attach(id);
                m_enumerator.DevQueryStart();

                XmlNode hardwareListNode = xmlOutput.CreateNode(XmlNodeType.Element, "HardwareList", "");
                nodeOutputRoot.AppendChild(hardwareListNode);

                outputString = xmlOutput.OuterXml;
                return;
            }

            cmdNode = xmlInput.SelectSingleNode("BrowseForHardware[@state=\"poll\"]");
            if (cmdNode != null)
            {
                //BrowseForHardware[@state="poll"]
                string text = "";
                string serial = "";

                string domain = "";
                string url = "";
                string guid = "";

                XmlNode hardwareListNode = xmlOutput.CreateNode(XmlNodeType.Element, "HardwareList", "");
                XmlNode hardwareNode = nodeOutputRoot.AppendChild(hardwareListNode);

                if (m_enumerator != null)
                {
                    // Each poll reads at most one device. An entry is added only for return code 0
                    // with a non-empty URL; otherwise, or without a prior "begin", the
                    // HardwareList stays empty.
                    int retValue = m_enumerator.DevQueryRead(ref text, ref serial, ref domain, ref url, ref guid);
                    if ((retValue == 0) && (string.IsNullOrEmpty(url) == false))
                    {
                        hardwareListNode = xmlOutput.CreateNode(XmlNodeType.Element, "Hardware", "");
                        // hardwareNode is the HardwareList element; hardwareListNode is only
                        // reused as a holder for each new child.
                        XmlNode hardwareDataNode = hardwareNode.AppendChild(hardwareListNode);

                        hardwareListNode = xmlOutput.CreateNode(XmlNodeType.Element, "Address", "");
                        XmlNode addressNode = hardwareDataNode.AppendChild(hardwareListNode);
                        addressNode.InnerText = url;

                        hardwareListNode = xmlOutput.CreateNode(XmlNodeType.Element, "SerialNumber", "");
                        addressNode = hardwareDataNode.AppendChild(hardwareListNode);
                        addressNode.InnerText = serial;
                    }
                }

                outputString = xmlOutput.OuterXml;
                return;
            }

            cmdNode = xmlInput.SelectSingleNode("BrowseForHardware[@state=\"end\"]");
            if (cmdNode != null)
            {
                //BrowseForHardware[@state="end"]
                if (m_enumerator != null)
                {
                    m_enumerator.DevQueryClose();
                    m_enumerator = null;
                }

                XmlNode hardwareListNode = xmlOutput.CreateNode(XmlNodeType.Element, "HardwareList", "");
                nodeOutputRoot.AppendChild(hardwareListNode);

                outputString = xmlOutput.OuterXml;
                return;
            }

            cmdNode = xmlInput.SelectSingleNode("GetConfig");
            if (cmdNode != null)
            {
                //GetConfig
                //get USB Address (Could be from discovery channel)
                XmlNode urlAddressNode = cmdNode.SelectSingleNode("USBAdress");
                // The element name "USBAdress" must match the request as sent. An absent or empty
                // element falls back to Cfg.USBAddress.
                if (urlAddressNode != null)
                {
                    if (string.IsNullOrEmpty(urlAddressNode.InnerText) == false)
                    {
                        //store String
                        m_onSendReceiveUSBAddress = urlAddressNode.InnerText;
                    }
                }
                if (string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
                    m_onSendReceiveUSBAddress = Cfg.USBAddress;

                // Probe on a worker when nothing is connected, or when the requested address
                // differs from the configured one. Otherwise answer from the values the connected
                // device already reports.
                if ((m_comm == null) || (m_mainDevice == null) || (string.Compare(m_onSendReceiveUSBAddress, Cfg.USBAddress) != 0))
                {
                    // not open or different, do it in thread ...
                    if (string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
                    {
                        // no address to probe
                        m_bGotAllStatusInfoForCfg = false;
                        BuildActConfigurationDocument(xmlOutput);
                    }
                    else
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PerformConfigurationBuildUp), xmlOutput);
                    // wait for it to complete
                    while (string.IsNullOrEmpty(m_onSendReceiveUSBAddress) == false)
                    {
                        // The worker clears m_onSendReceiveUSBAddress on both its success and its
                        // error path. This loop polls every 10 ms until that happens and has no
                        // timeout of its own. The worker itself spends up to 1 s sleeping, 10 s
                        // waiting for connect and 5 s waiting for status.
                        System.Threading.Thread.Sleep(10);
                    }
                }
                else
                {
                    //reload data from device
                    m_latestCfgInfo = new VanquishPumpCfgInfo();
                    m_latestCfgInfo.ModelID = Main.PumpModelID;

                    Pump4000_ModuleServiceFlowDevice devSvcModule = Main.ServiceModuleFlowUnit(0);
                    if (devSvcModule != null)
                    {
                        m_latestCfgInfo.maxPress1 = devSvcModule.MaxPressure;
                    }
                    devSvcModule = Main.ServiceModuleFlowUnit(1);
                    if (devSvcModule != null)
                    {
                        m_latestCfgInfo.maxPress2 = devSvcModule.MaxPressure;
                    }
                    // The values come from the live device, so the flag is set to make
                    // BuildActConfigurationDocument report Error=false.
                    m_bGotAllStatusInfoForCfg = true;

                    //Build XML output
                    BuildActConfigurationDocument(xmlOutput);
                }


                outputString = xmlOutput.OuterXml;
                m_onSendReceiveUSBAddress = string.Empty;
                return;
            }

            cmdNode = xmlInput.SelectSingleNode("GetFirmwareList");
            if (cmdNode != null)
            {
                // GetFirmwareList
                //Output
                XmlNode firmList = xmlOutput.CreateNode(XmlNodeType.Element, "FirmwareList", "");
                XmlNode firmListRoot = nodeOutputRoot.AppendChild(firmList);

                //Current Version
                string cfw = "";
                if (Main != null)
                    cfw = Main.FirmwareVersionModule;
                else
                    cfw = "Unknown";

                firmList = xmlOutput.CreateNode(XmlNodeType.Element, "Module", "");
                XmlNode module = firmListRoot.AppendChild(firmList);

                firmList = xmlOutput.CreateNode(XmlNodeType.Element, "Version", "");
                XmlNode version = module.AppendChild(firmList);
                version.InnerText = cfw;

                //Available versions
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Lists only .hex files next to this assembly whose Product tag equals "VPUMP".
                string[] files = Directory.GetFiles(folder, "*.hex");

                foreach (string file in files)
                {
                    string product = FirmwareProductTag(file);
                    if (product.CompareTo("VPUMP") == 0)
                    {
                        string fwv = FirmwareVersionHexFile(file);

                        firmList = xmlOutput.CreateNode(XmlNodeType.Element, "Firmware", "");
                        module = firmListRoot.AppendChild(firmList);

                        firmList = xmlOutput.CreateNode(XmlNodeType.Element, "Name", "");
                        XmlNode name = module.AppendChild(firmList);
                        name.InnerText = Path.GetFileName(file);

                        firmList = xmlOutput.CreateNode(XmlNodeType.Element, "Version", "");
                        version = module.AppendChild(firmList);
                        version.InnerText = fwv;
                    }
                }

                //Save xml
                outputString = xmlOutput.OuterXml;
                return;
            }

            cmdNode = xmlInput.SelectSingleNode("IsFirmwareDownloadPossible");
            if (cmdNode != null)
            {
                //IsFirmwareDownloadPossible
                XmlNode firmList = xmlOutput.CreateNode(XmlNodeType.Element, "IsFirmwareDownloadPossible", "");

                XmlNode node = xmlOutput.CreateNode(XmlNodeType.Element, "Result", "");
                XmlNode node2 = xmlOutput.CreateNode(XmlNodeType.Element, "FailReason", "");
                // Running acquisition or sequence is checked first, so it is reported even while a
                // download runs. FailReason carries the integer value of
                // DriverFWUpdateFailureReasons and is empty when Result is true.
                if ((Main != null) && (isAcqRunning() || Main.IsSequenceRunning))
                {
                    //Cannot download while acquistion or sequence is running
                    node.InnerText = "false";
                    node2.InnerText = Convert.ToString((int)DriverFWUpdateFailureReasons.AcqOrSequenceRunning);
                }
                else if (m_downloadFirmware == true)
                {
                    node.InnerText = "false";
                    node2.InnerText = Convert.ToString((int)DriverFWUpdateFailureReasons.DownloadRunning);
                }
                else
                {
                    node.InnerText = "true";
                    node2.InnerText = "";
                }

                firmList.AppendChild(node);
                firmList.AppendChild(node2);

                nodeOutputRoot.AppendChild(firmList);
                outputString = xmlOutput.OuterXml;
                return;
            }

            cmdNode = xmlInput.SelectSingleNode("DownloadFirmware");
            if (cmdNode != null)
            {
                //DownloadFirmware

                //Get FilePath
                XmlNode firmList = cmdNode.SelectSingleNode("Firmware");
                // The Firmware/Name text is passed unchanged to Comm.PerformDownload. The Success
                // reply only confirms the start; the outcome is only logged.
                XmlNode module = firmList.SelectSingleNode("Name");

                string fileName = module.InnerText;

                //Start Download (in thread)
                ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadFirmwareThread), fileName);

                //Save outXML
                XmlNode node = xmlOutput.CreateNode(XmlNodeType.Element, "Success", "");
                nodeOutputRoot.AppendChild(node);

                outputString = xmlOutput.OuterXml;
                return;
            }
            throw new NotSupportedException("The method or operation is not yet supported.");
        }

        /// <summary>
        /// m_downloadFirmware is set first, so Connect and Disconnect throw and
        /// IsFirmwareDownloadPossible reports DownloadRunning. The finally block clears it on every
        /// path.
        /// </summary>
        void DownloadFirmwareThread(object stateInfo)
        {
            m_downloadFirmware = true;

            Thread.Sleep(1000);

            try
            {
                // is driver not connected with device?
                bool wasNotConnected = Comm == null;

                // ensure driver is connected with device
                if (wasNotConnected)
                {
                    // fwUpdate true lets MyConnect accept a bootloader (Flasher) instance and
                    // skips the normal connect steps.
                    MyConnect(true, false);
                }

                // perform the download
                Comm.PerformDownload(stateInfo as string);

                // did driver be connected with device just for this download?
                if (wasNotConnected)
                {
                    // fwUpdate true skips Main.Disconnect, so only the communication is closed.
                    MyDisconnect(true);
                }
                else
                {
                    // On a connection that stays open, the clocks are sent again after the
                    // download.
                    SynchronizeClocks();
                }

            }
            catch (Exception ex)
            {
                DumpWithSource("Driver", "Exception during download firmware");
                DumpException("Driver", ex);
            }
            finally
            {
                m_downloadFirmware = false;
            }
        }

        internal string FirmwareVersionHexFile(string filename)
        {
            using (MScanSRecHexFile srec = new MScanSRecHexFile())
            {
                string product = string.Empty;
                string version = string.Empty;

                OpenHexFile(filename, srec, out product, out version);

                return version;
            }
        }

        internal string FirmwareProductTag(string filename)
        {
            // Read errors are logged and return an empty product tag, which the firmware list
            // treats as a non-matching file.
            try
            {
                using (MScanSRecHexFile srec = new MScanSRecHexFile())
                {
                    string product = string.Empty;
                    string version = string.Empty;

                    OpenHexFile(filename, srec, out product, out version);

                return product;
            }
            }
            catch (System.Exception x)
            {
                DumpWithSource("Driver", "Error retrieving product tag from file {0}", (filename));
                DumpException("Driver", x);
            }
            return string.Empty;
        }

        public void AuditMessage(AuditLevel level, string message)
        {
            m_mainDevice.DDKMainDevice.AuditMessage(level, message);
        }

        #region IVanquish_DriverCallbacks implementation
        /// <summary>
        /// for opening communication, USBAddress. Needed when configuring driver to check hardware.
        /// </summary>
        string IVanquish_DriverCallbacks.USBAddress
        {
            get
            {
                // During a configuration probe, the probe address overrides the configured one.
                if (string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
                    return Cfg.USBAddress;

                return m_onSendReceiveUSBAddress;
            }
        }

        /// <summary>
        /// for opening the view automatically on connect
        /// </summary>
        bool IVanquish_DriverCallbacks.ActivatePumpView
        {
            get
            {
                return (m_configuration == null) ? (false) : (m_configuration.ActivatePumpView);
            }
        }

        /// <summary>
        /// for identifying the device connected
        /// </summary>
        string IVanquish_DriverCallbacks.DeviceID
        {
            get
            {
                return (m_configuration == null) ? "" : m_configuration.DeviceID;
            }
        }

        /// <summary>
        /// recevied response after sending a command
        /// </summary>
        /// <param name="cmd">command package containing sent ascii command and response</param>
        public void OnSendResponse(VanquishCommPackage cmd)
        {
            // Called for every response. In probe mode BuildUpConfiguration sees the package
            // before the main device check, so values are collected even when no main device
            // exists.
            DateTime startHandleTime = DateTime.Now;

            // If m_onSendReceiveUSBAddress is set, we want the pump configuration
            if (string.IsNullOrEmpty(m_onSendReceiveUSBAddress) == false)
            {
                BuildUpConfiguration(cmd);
            }

            // no main device yet?
            if (m_mainDevice == null)
                return;


            if ((cmd != null) && cmd.IsUnsolicited)
            {
                // Binary packages are acquisition data and go straight to the main device.
                if (cmd.IsBinary)
                {
                    // handle responses from acquisition back to device
                    m_mainDevice.DistributeDataPackage(cmd);
                }
                else if ((m_bHasDeterminedConnectedInstance == false) && cmd.IsStatusFromProperty("ErrorLog"))
                {
                    // we have to check for exception messages in the libaration log here already. 
                    // adding those to the fw widget afterwards may crash the driver.
                    // "if we have bHasDeterminedConnectedInstance == false and already receive unsolicited messages, 
                    // we are connected to a pump (controller) and any Exception messages show library failures

                    ParseErrorMessage.ParseAndWriteErrorLogEntry(Main, cmd.Response);
                }
                else if (m_bHasDeterminedConnectedInstance == false)
                {
                    // same here.
                    if ((cmd.IsStatusFromProperty("ExceptionLog") == true) ||
                        (cmd.IsStatusFromProperty("ExceptionLog.Register") == true) ||
                        (cmd.IsStatusFromProperty("ExceptionLog.Stacks") == true))
                    {
                        // remember that we had exceptions
                        m_bGotExceptionLogEntry = true;
                        ParseErrorMessage.ParseAndWriteExceptionLogEntry(Main, cmd.Response);
                    }
                }
            }

            // All other acquisition data is processed in main device
            if (cmd.IsBinary == false)
            {
                if (cmd.Callback != null)
                    cmd.Callback(cmd);
                else
                {
                    if (cmd.Response != null)
                    {
                        // Normal processing is held back only while the instance is still
                        // undetermined and Comm names one.
                        if (m_bHasDeterminedConnectedInstance || (Comm == null) ||
                            (Comm.ConnectedWithInstance == ConnectedWith.NoInstance))
                        {
                            // Responses with these prefixes are error, warning or message reports.
                            // They go to ParseAndWriteMessage instead of the main device.
                            if (cmd.Response.StartsWith("~Err=!") || cmd.Response.StartsWith("~Error=!") ||
                                cmd.Response.StartsWith("~Warning=!") || cmd.Response.StartsWith("~Message=!"))
                            {
                                ParseErrorMessage.ParseAndWriteMessage(Main, cmd.Response);
                            }
                            else
                            {
                                Main.DistributeDeviceResponse(cmd);

                                // notify helper classes for stroke/port associations
                                if (m_pumpStrokePortProvider != null)
                                {
                                    if (m_pumpStrokePortProvider[0] != null)
                                        m_pumpStrokePortProvider[0].OnStatusChange(cmd);
                                    if (m_pumpStrokePortProvider[1] != null)
                                        m_pumpStrokePortProvider[1].OnStatusChange(cmd);
                                }

                                if (Comm.ConnectedWithInstance == ConnectedWith.Flasher)
                                {
                                    // Device is not an Pump Core device, it is the bootloader
                                    // Check for status message from bootloader
                                    // These only occur during firmware download.
                                    try
                                    {
                                        // 17 is the length of "~Download.Status=", so
                                        // "~Download.Status=42" audits 42. A non-numeric rest
                                        // throws FormatException, which is caught below.
                                        if (cmd.Response.StartsWith("~Download.Status="))
                                        {
                                            // Get the status string
                                            string downloadState = cmd.Response.Substring(17);

                                            // Send audit...
                                            MainDDKDevice.AuditMessage(AuditLevel.Information, string.Format(Resources.DownloadStatus_F, Convert.ToInt32(downloadState)));
                                        }
                                    }
                                    catch (System.Exception exf)
                                    {
                                        DumpWithSource("Driver", "Problem reporting firmware download status");
                                        DumpException("Driver", exf);
                                    } // end of cacth block
                                }
                            } // End of else block
                        }
                        else
                        {
                            // Reached by the first text response without a callback that arrives
                            // after Comm reports a Controller or Flasher instance. It marks the
                            // instance as determined and releases the WaitOne in MyConnect. Until
                            // then such responses are not passed to the main device; only ErrorLog
                            // and ExceptionLog statuses are parsed, above.
                            m_bHasDeterminedConnectedInstance = true;
                            DumpWithSource("Driver", "Received EndOfStatus Package, connect completed");
                            m_waitStatusPackageCompleteHandle.Set();
                        } // end of else block
                    }
                }
            }

            // take a look at the return handling during the processing.
            TimeSpan timeForHandling = DateTime.Now - startHandleTime;

            // Handling that takes longer than 500 ms is audited as an error together with the
            // measured time.
            if (timeForHandling.TotalMilliseconds > 500)
                AuditMessage(AuditLevel.Error, string.Format(Resources.LongResponseHandling_F, timeForHandling.TotalMilliseconds));
        }

        /// <summary>
        /// communication aborted - usb disconnect
        /// </summary>
        public void TriggerForceDisconnect()
        {
            // The flag makes repeated aborts act only once; MyConnect resets it.
            if (m_bForcedDisconnect == false)
            {
                m_bForcedDisconnect = true;
                try
                {
                    // Deactivate the device (if needed also disconnect driver from pump)
                    if (Main != null)
                        Main.Disconnect();
                }
                catch (System.Exception ex)
                {
                    DumpWithSource("Driver", "Problem forcing driver disconnect");
                    DumpException("Driver", ex);
                } // end of cacth block

                // notify chromeleon that communication broke down - no action here.
                m_ddk.Disconnect();
            }
        }

        /// <summary>
        /// signals acquisition that no more incoming data will occur.
        /// </summary>
        public void TriggerNoMoreData()
        {
            if (Main == null)
                return;

            // Do error handling for all running channels
            for (uint i = 0; i < Main.Channels; i++)
            {
                if (Main.Channel(i) != null && Main.Channel(i).isAcqRunning())
                {
                    Main.Channel(i).Channel.NoMoreData();
                }

            }
            for (uint i = 0; i < Main.DebugChannels; i++)
            {
                if (Main.DebugChannel(i) != null && Main.DebugChannel(i).isAcqRunning())
                {
                    Main.DebugChannel(i).Channel.NoMoreData();
                }
            }
        }

        /// <summary>
        /// driver is free again to send commands. Start sending stuff.
        /// </summary>
        public void TriggerProcessSendQueue()
        {
            // if the main device exists we post the thing right away.
            if(m_mainDevice != null)
                m_mainDevice.ProcessSendQueue();
        }

        /// <summary>
        /// dumping with time information since this is time critical
        /// </summary>
        public void DumpWithTime(string line, params object[] args)
        {
            DumpWithSource("COMM", line, args);
        }

        public void DumpException(string source, Exception ex)
        {
            if (Debugger.IsAttached)
                return;

            if (m_logger != null)
                m_logger.LogException(source, ex);
        }


        /// <summary>
        /// dumping with additional source information
        /// </summary>
        public void DumpWithSource(string source, string format, params object[] args)
        {
            try
            {
                // Nothing is logged while a debugger is attached, or before Init sets m_logger.
                // The file write is serialized by m_DumpFileLock because callers include
                // thread-pool workers.
                if (Debugger.IsAttached || (m_logger == null))
                    return;

                // prepare stuff
                string message = String.Format(format, args);

                // dump to logger
                m_logger.LogMessage(LogLevel.Trace, source, message);

                // early out if we don't have a file.
                if (m_debugFile == null)
                    return;

                // get the local time
                StringBuilder sb = new StringBuilder();
                DateTime dateTimeLocal = new DateTime(DateTime.Now.Ticks, DateTimeKind.Local);
                sb.Append(dateTimeLocal.ToString("o"));
                sb.Append("\t");
                sb.Append(message);

                if (m_debugFile != null)
                {
                    lock (m_DumpFileLock)
                    { 
                        m_debugFile.WriteLine(sb.ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Only the first dump failure after each Connect is audited, so a failing dump
                // file adds one pair of audit entries per connect.
                if (m_bNoDumpExceptionYet)
                {
                    // Such fundamental events during startup of the driver should always 
                    // be written to the audit trail.
                    m_ddk.AuditMessage(AuditLevel.Error, "Exception while writing dump output: " + ex.Message);
                    m_ddk.AuditMessage(AuditLevel.Error, ex.StackTrace);

                    m_bNoDumpExceptionYet = false;
                }
            }
        }


        /// <summary>
        /// sends a request to the device, as would be triggered by the device pump view.
        /// </summary>
        public void PumpViewCommand(string cmd)
        {
            // Pump view commands are sent only to the pump controller, never to the bootloader or
            // with no connection.
            if ((Main != null) && (m_comm != null) && (m_comm.ConnectedWithInstance == ConnectedWith.Controller))
                Main.TaskSend(cmd);
        }

        #endregion

        //Get firmware version from hex file
        [CLSCompliant(false)]
        public void OpenHexFile(String filename, MScanSRecHexFile srec, out String product, out String version)
        {
            srec.rewind(filename);

            product = "";
            version = "";

            // Tags are read in file order, so a later Product or Version tag overwrites an earlier
            // one. Missing tags leave empty strings.
            if (srec.ScanFirstTag())
            {
                string tagname = "";
                string tagvalue = "";

                while (srec.ScanNextTag(ref tagname, ref tagvalue))
                {
                    if (tagname == "Product") product = tagvalue;
                    if (tagname == "Version") version = tagvalue;
                }
            }
        }

        #region IVanquishPump_DriverInfo implementation
        /// <summary>
        /// The global Chromeleon 'DDK'
        /// </summary>
        IDDK IDriverInfo.DDK
        {
            get
            {
                return m_ddk;
            }
        }
        /// <summary>
        /// The first device that we created
        /// </summary>
        IDevice IDriverInfo.DDKMainDevice
        {
            get
            {
                return MainDDKDevice;
            }
        }
        /// <summary>
        /// The current pump configuration
        /// </summary>
        VanquishPump_ConfigurationParser IVanquishPump_DriverInfo.Cfg
        {
            get
            {
                return m_configuration;
            }
        }

        /// <summary>
        /// the user configured name
        /// </summary>
        string IDriverInfo.DriverID
        {
            get
            {
                return m_driverID;
            }
        }

        /// <summary>
        ///  the device returned by the callbacks
        /// </summary>
        public IDevice MainDDKDevice
        {
            get
            {
                if (m_mainDevice == null)
                    return null;

                return m_mainDevice.DDKMainDevice;
            }
        }



        /// <summary>
        ///  the "send response" of the Chromeleon main device
        /// </summary>
        public IVanquish_CommunicationLink SendHandler
        {
            get
            {
                // no  segfaults, please.
                if (m_mainDevice == null)
                    return null;

                return m_mainDevice;
            }
        }

        public PumpModelVariantEnums PumpType
        {
            get
            {
                return m_pumpType;
            }
        }

        /// <summary>
        /// does the pump model have two flow units? (dual)
        /// </summary>
        public bool HasTwoFlowUnits
        {
            get
            {
                return (m_pumpType == PumpModelVariantEnums.DGP);
            }
        }

        /// <summary>
        /// depending on the model, either one or two
        /// </summary>
        public int NumberOfFlowUnits
        {
            get
            {
                return HasTwoFlowUnits ? 2 : 1;
            }
        }

        /// <summary>
        /// May be null if this is some helper driver
        /// </summary>
        public IPortProvidingDriver PortProvidingDriverInterface
        {
           get { return m_theBaseDriver as IPortProvidingDriver; }
        }

        /// <summary>
        /// may be null if this is a helper driver
        /// </summary>
        public IPortUsingDriver PortUsingDriverInterface
        {
            get { return m_theBaseDriver as IPortUsingDriver; }
        }

        /// <summary>
        /// our main device
        /// </summary>
        VanquishPump_MainDevice IVanquishPump_DriverInfo.Main
        {
            get
            {
                return m_mainDevice;
            }
        }

        /// <summary>
        /// Get block index appenidx - for the 1/2 blk, 1&2 details. (0&1)
        /// </summary>
        /// <param name="blkIdx">0,1</param>
        /// <returns>"" or "LeftBlock" or "RightBlock"</returns>
        public string BlockAppendix(int blkIdx)
        {
            // LPG and Isocratic always give "RightBlock", whatever the index. Other models map 0
            // to "", 1 to "LeftBlock" and 2 to "RightBlock"; any other index throws
            // IndexOutOfRangeException.
            if ((m_pumpType == PumpModelVariantEnums.LPG) || (m_pumpType == PumpModelVariantEnums.Isocratic))
            {
                return "RightBlock";
            }

            string[] multi = { "", "LeftBlock", "RightBlock" };
            return multi[blkIdx];
        }

        #endregion // IVanquishPump_DriverInfo implementation

        #region helper methods - sync and type stuff

        internal void OnSyncClockCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result != ECommunicationResults.Success)
            {
                // time synchronization failed...
                MainDDKDevice.AuditMessage(AuditLevel.Warning, Resources.ErrorSyncClock);
            }
        }

        /// <summary>
        /// add named values to a chromeleon type - simple enum overload
        /// </summary>
        internal void AddNamedValues(ITypeInt type, Type enumType)
        {
            AddNamedValues(type, enumType, string.Empty);
        }

        /// <summary>
        /// add named values to a chromeleon type
        /// </summary>
        /// <param name="type">The chromeleon type to register named values with</param>
        /// <param name="enumType">where the named values are picked from</param>
        /// <param name="repPattern">pattern which should be removed from the enum value before it is published to chromeleon</param>
        internal void AddNamedValues(ITypeInt type, Type enumType, string repPattern)
        {
            // retrieve the modes as before...
            string[] names = null;
            Array values = null;
            if (enumType != null)
            {
                names = Enum.GetNames(enumType);
                values = Enum.GetValues(enumType);
            }

            if ((names != null) && (values != null) && (type != null))
            {
                for (int i = 0; i < names.Length; i++)
                {
                    // retrieve the name of the mode
                    string name = names[i];
                    // is the repPattern set?
                    if (!string.IsNullOrEmpty(repPattern))
                    {
                        // The prefix is removed only at the start, so repPattern "Mode_" turns
                        // "Mode_Auto" into "Auto". Values are unboxed to int, so the enum's
                        // underlying type must be int.
                        if (name.StartsWith(repPattern))
                        {
                            name = name.Remove(0, repPattern.Length);
                        }
                    }

                    // add the name + value to the named values of the type...
                    type.AddNamedValue(name, (int)values.GetValue(i));
                }
            }
        }
        #endregion


        /// <summary>
        ///  called by the Chromeleon device constructor. 
        /// </summary>
        /// <param name="ddk">The Chromeleon device</param>
        public void InitPorts(IDDK ddk)
        {
            if (m_theBaseDriver != null && m_pumpStrokePortProvider != null)
            {
                // we want to use the provider object for consitency, rather
                // than the event implementation. is that possible?

                if ((m_pumpType != PumpModelVariantEnums.HPG) || Cfg.IsDebugMode)
                {
                    // Pump Stroke Port
                    VanquishPump_PumpStrokePortHandler pmFlow1 = new VanquishPump_PumpStrokePortHandler(PortProvidingDriverInterface, 1); // Flow1
                    pmFlow1.InitPortHandler(this, ddk);
                    m_pumpStrokePortProvider[0] = pmFlow1;

                    if (HasTwoFlowUnits) // DGP
                    {
                        VanquishPump_PumpStrokePortHandler pmFlow2 = new VanquishPump_PumpStrokePortHandler(PortProvidingDriverInterface, 2); // Flow2
                        pmFlow2.InitPortHandler(this, ddk);
                        m_pumpStrokePortProvider[1] = pmFlow2;
                    }
                }
            }

            // Dynamic Pump View Inputs
            if (m_theBaseDriver != null)
            {
                // Four optional inputs, "pump_input_1" to "pump_input_4". Disabled ones stay null,
                // and GetInputPort returns them as null.
                m_inputPortProvider = new IInputPort_Provider[4];
                for (uint loop = 0; loop != m_inputPortProvider.Length; ++loop)
                {
                    string suffix = "pump_input_" + (loop + 1).ToString();
                    if (Cfg.InputEnabled(suffix) == true)
                        m_inputPortProvider[loop] = ddk.CreateInputPort(PortProvidingDriverInterface, Cfg.InputName(suffix));
                }
            }
        }  // InitPorts()


        public void OnRevoked(IPort_User port)
        {
            if (Main != null)
                Main.OnRevoked(port);
        }


        /// <summary>
        /// Runs on a thread-pool worker for GetConfig. It connects to the probe address, collects
        /// status until "~StatusEnd" and fills stateInfo, the XmlDocument that OnSendReceive
        /// returns once the probe address is cleared.
        /// </summary>
        private void PerformConfigurationBuildUp(object stateInfo)
        {
            Thread.Sleep(1000);
            bool wasConnected = false;

            try
            {
                XmlDocument xOut = stateInfo as XmlDocument;

                // is driver connected with device?
                wasConnected = Comm != null;

                // The probe opens its own connection, so an existing one is dropped; wasConnected
                // records that it must be restored at the end.
                if (wasConnected)
                {
                    MyDisconnect(false);
                }

                // Reset before connecting so BuildUpConfiguration collects fresh values. A new
                // m_latestCfgInfo starts as Unspecified with null pressures.
                m_bGotAllStatusInfoForCfg = false;
                m_latestCfgInfo = new VanquishPumpCfgInfo();

                // Because m_onSendReceiveUSBAddress is set, MyConnect uses the real communication
                // even in demo mode. It also skips the audit, the model and firmware checks,
                // Main.Connect and the clock sync.
                MyConnect(false, true);

                //wait for all status to reach the device
                DateTime startTime = DateTime.Now;
                // Polls every 10 ms for at most 5 s. If "~StatusEnd" never arrives, the flag stays
                // false and the document reports Error=true.
                TimeSpan time = DateTime.Now - startTime;
                
                //waiting for 5000
                while ((m_bGotAllStatusInfoForCfg == false) && (time.TotalMilliseconds < 5000))
                {
                    time = DateTime.Now - startTime;
                    Thread.Sleep(10);
                }

                //In order to avoid DDK throwing an exception, we need to build up a complete XML output document
                BuildActConfigurationDocument(xOut);

                MyDisconnect(false);
                // Clearing the probe address releases OnSendReceive from its wait loop, so xOut
                // must already be complete at this point. It must also come before the reconnect
                // below. While the field is non-empty, the USBAddress callback returns it and
                // MyConnect treats the connect as a probe. Clearing it later would send the
                // restored connection to the probed address instead of Cfg.USBAddress.
                m_onSendReceiveUSBAddress = string.Empty;

                // restore old connection
                if (wasConnected)
                {
                    // The address is already empty here, so this reconnect goes to the configured
                    // address.
                    MyConnect(false, false);
                }
            }
            catch (Exception ex)
            {
                DumpWithSource("Driver", "Exception during get configuration call");
                DumpException("Driver", ex);
                m_bGotAllStatusInfoForCfg = false;
                try
                {
                    //In order to avoid DDK throwing an exception, we need to build up a complete XML output document
                    XmlDocument xOut = stateInfo as XmlDocument;
                    if (xOut != null)
                        BuildActConfigurationDocument(xOut);

                    // As on the success path, the probe address is cleared before the reconnect,
                    // so that it goes to Cfg.USBAddress.
                    m_onSendReceiveUSBAddress = string.Empty;

                    // restore old connection
                    if (wasConnected)
                        MyConnect(false, false);
                }
                catch (Exception ex2)
                {
                    DumpWithSource("Driver", "Exception during get configuration call");
                    DumpException("Driver", ex2);
                }
                // The error path also clears the address so OnSendReceive stops waiting, after the
                // document is built (with the flag false it reports Error=true), so the reply is whole.
                m_onSendReceiveUSBAddress = string.Empty;
            }
        }

        /// <summary>
        /// build an xml node to send back the configuration panel. at this point
        /// we should have all data
        /// </summary>
        /// <param name="outDoc"></param>
        private void BuildActConfigurationDocument(XmlDocument outDoc)
        {
            //Output construction
            XmlNode outNode = outDoc.CreateNode(XmlNodeType.Element, "GetConfig", "");

            //>Error Node
            XmlNode errOut = outDoc.CreateNode(XmlNodeType.Element, "Error", "");
            // Only ModelID and IsUpgrade are written; the maximum pressures collected in
            // m_latestCfgInfo are not part of the output. IsUpgrade is always "true" on success,
            // and ModelID is the integer value of the enum.
            if (m_bGotAllStatusInfoForCfg == true)
            {
                errOut.InnerText = "false";

                //ModelID
                XmlNode cfgNode = outDoc.CreateNode(XmlNodeType.Element, "ModelID", "");
                cfgNode.InnerText = Convert.ToInt32(m_latestCfgInfo.ModelID).ToString();

                //IsUpgrade
                XmlNode isUpgradeNode = outDoc.CreateNode(XmlNodeType.Element, "IsUpgrade", "");
                isUpgradeNode.InnerText = "true";
                outNode.AppendChild(isUpgradeNode);

                //Add it
                outNode.AppendChild(cfgNode);
            }
            else
            {
                errOut.InnerText = "true";
            }

            // The Error node is always appended, so every reply carries a GetConfig element with
            // Error set to true or false.
            outNode.AppendChild(errOut);

            XmlNode outRootNode = outDoc.DocumentElement;
            outRootNode.AppendChild(outNode);
        }

        /// <summary>
        /// collects data for more res configuration
        /// </summary>
        /// <param name="cmd"></param>
        private void BuildUpConfiguration(VanquishCommPackage cmd)
        {
            // only if we haven't read complete config
            // make sure we listen only to commands which are processed by this method
            if (m_bGotAllStatusInfoForCfg == false && !cmd.IsBinary && cmd.IsUnsolicited)
            {
                // In probe mode this marker ends collection and also sets the handle MyConnect
                // waits on, so a probe connect completes on it as well.
                if (cmd.Response.StartsWith("~StatusEnd"))
                {
                    //Finished receiving data
                    m_bGotAllStatusInfoForCfg = true;
                    m_waitStatusPackageCompleteHandle.Set();

                    return;
                }
                if (cmd.IsStatusFromProperty("ModelID"))
                {
                    int? modelID = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                    // Missing or unparsable values, and numbers the enum does not define, all map
                    // to Unspecified instead of an out-of-range cast.
                    m_latestCfgInfo.ModelID = (modelID == null || Enum.IsDefined(typeof(VPUMP_ModelIDs), modelID.Value) == false) ? VPUMP_ModelIDs.Unspecified : (VPUMP_ModelIDs)modelID.Value;
                }
                if (cmd.IsStatusFromProperty("Flow1.Pressure.UpperLimit.Max"))
                {
                    m_latestCfgInfo.maxPress1 = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                }
                if (cmd.IsStatusFromProperty("Flow2.Pressure.UpperLimit.Max"))
                {
                    m_latestCfgInfo.maxPress2 = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                }
            }
        }
    }
}
