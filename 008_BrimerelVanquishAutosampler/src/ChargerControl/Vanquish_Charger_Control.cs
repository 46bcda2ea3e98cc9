/*
 * Talks to the charger through a serial-port transport or, when no port name is given, an
 * in-process virtual controller, and keeps a cached view of its status. ChargerCommunicationImpl
 * opens and closes the link and reads the serial number and firmware version. It also runs
 * firmware downloads through an external maintenance tool and reports through the callbacks stored
 * by Attach, so Attach must come before Connect, Disconnect, TryConnect or PerformDownload.
 * ChargerStatus reads mover, temperature, error and position data from the controller exposed by
 * IChargerCommunication and turns the cached flags into readable states. Both classes take the
 * shared ControllerSyncObject lock around controller access, so a release cannot swap the
 * controller out while a status read is using it.
 */
using System;
using Brimerel.Automation.Motion.Devices.LightweightControllerClient;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Communication;
using System.IO.Ports;
using System.Threading;
using Brimerel.Automation.Motion.Devices.ThermotorTransportLayer;
using System.IO;
using Brimerel.Vanquish.Autosampler.Properties;
using System.Diagnostics;
using System.Reflection;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
    #region internal classes
    /// <summary>
    /// Holds what is known about one nest: its name, whether an object sits in it, the form factor
    /// read from the barcode, and a form factor that callers may replace later.
    /// </summary>
    internal class InventoryPosition
    {
        private string m_nestName;
        private bool m_bObjectPresent;
        private short m_formFactor;
        private short m_bcFormFactor;
        private string m_barcode;

        /// <summary>
        /// A default position has an empty name, so ValidPosition is false for it; the barcode
        /// stays null.
        /// </summary>
        internal InventoryPosition() { m_nestName = string.Empty; m_bObjectPresent = false; }
        internal InventoryPosition(string nestName, bool objectPresent, short bcFormFactor, string barcode)
        {
            m_nestName = nestName;
            m_barcode = barcode;
            m_bObjectPresent = objectPresent;
            // Both form factors start from the same barcode value; only FormFactor has a setter,
            // so BarcodeFormFactor keeps the value read at construction even after FormFactor is
            // changed.
            m_formFactor = bcFormFactor;
            m_bcFormFactor = bcFormFactor;
        }
        #region Properties
        /// <summary>
        /// A position is valid when it has a name and is either empty or carries a non-zero barcode
        /// form factor. Example: name "N1", occupied, form factor 0 gives false; the same nest
        /// unoccupied gives true whatever the form factor.
        /// </summary>
        internal bool ValidPosition { get { return !string.IsNullOrEmpty(m_nestName) && (!Occupied || m_bcFormFactor != 0); } }
        internal bool Occupied { get { return m_bObjectPresent; } }
        internal string Name { get { return m_nestName; } }
        internal short FormFactor { get { return m_formFactor; } set { m_formFactor = value; } }
        internal short BarcodeFormFactor { get { return m_bcFormFactor; } }
        internal string Barcode { get { return m_barcode; } }
        #endregion
    }
    /// <summary>
    /// Owns the charger link: the serial port name, the transport and the controller built on it,
    /// and the serial number and firmware version read at connect time.
    /// </summary>
    internal class ChargerCommunicationImpl : IChargerCommunication
    {
        /// <summary>
        /// Stays null when the constructor receives a null or empty name, which makes IsVirtual
        /// true and selects the virtual controller on every connect.
        /// </summary>
        private string m_comPortName;                           // internally used com port
        private IVanquish_DriverCallbacks m_drvCB;              // reference to drv callback routines
        
        /// <summary>
        /// Handed out through ControllerSyncObject so that ChargerStatus locks on the same object
        /// when it reads from the controller.
        /// </summary>
        private object m_controllerSyncObject = new object();   // synchronization object for multithreaded access to controller
        private ILightWeightController m_control;               // Charger control object
        private Transport m_comm;                               // Charger TCP-Communication

        private string m_serialNo;                              // charger serial number
        private string m_firmwareVersion;                       // current charger firmware version

        /// <summary>
        /// Set to Unknown by Attach, Detach, Disconnect and a failed Connect, to Idle after a
        /// successful Connect, and moved through DownloadInProgress, DisconnectCompleted and
        /// DownloadCompleted by PerformDownload.
        /// </summary>
        private EFirmwareDownloadStatus m_fwDownloadStatus;
        /// <summary>
        /// May remain null because its construction is wrapped in a catch that swallows any
        /// exception; Connect skips the firmware check in that case.
        /// </summary>
        private ChargerFirmwareVersionCheck m_chargerFWCheck;

        internal ChargerCommunicationImpl(string comPort)
        {
            if (!string.IsNullOrEmpty(comPort)) m_comPortName = comPort;

            try { m_chargerFWCheck = new ChargerFirmwareVersionCheck(); } catch { }
        }

        #region IChargerCommunication Members

        /// <summary>
        /// Stores the callbacks used for audit messages and diagnostic dumps; it does not open any
        /// connection.
        /// </summary>
        public void Attach(IVanquish_DriverCallbacks drv)
        {
            m_drvCB = drv;
            m_fwDownloadStatus = EFirmwareDownloadStatus.Unknown;
        }

        public void Detach()
        {
            string res;
            // The release result is ignored here; ReleaseConnection clears the transport,
            // controller, serial number and firmware version in every case, including failure.
            ReleaseConnection(out res);

            m_drvCB = null;
            m_fwDownloadStatus = EFirmwareDownloadStatus.Unknown;
        }

        /// <summary>
        /// On success it reports the connection, checks the firmware version when a checker exists,
        /// and marks downloads as Idle. On failure the reason from EstablishConnection is wrapped
        /// in an exception, so callers must catch it; the connection objects are already cleared at
        /// that point.
        /// </summary>
        public void Connect()
        {
            string result;

            if (EstablishConnection(out result))
            {
                // Connect completed successfully
                string message = string.Format(ChargerAuditMessages.Message_Charger_Connected_To, "VH-A90-A", m_comPortName, m_serialNo, m_firmwareVersion);
                m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Normal, message);

                if ((null != m_chargerFWCheck) && (null != m_drvCB))
                    m_chargerFWCheck.CheckFirmware(m_firmwareVersion, m_drvCB);

                m_fwDownloadStatus = EFirmwareDownloadStatus.Idle;
            }
            else
            {
                string message = string.Format(AuditMessages.Error_Connect_Charger, m_comPortName, result);
                m_fwDownloadStatus = EFirmwareDownloadStatus.Unknown;
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Unlike Connect, a failed release is only written to the audit log at error level and not
        /// thrown; the download status becomes Unknown either way.
        /// </summary>
        public void Disconnect()
        {
            string result;

            if (!ReleaseConnection(out result)) { string message = string.Format(AuditMessages.Error_Disconnect_Charger, m_comPortName, result); m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Error, message); }

            m_fwDownloadStatus = EFirmwareDownloadStatus.Unknown;
        }

        /// <summary>
        /// Probes the charger without keeping the link: the out result carries the message from
        /// EstablishConnection (success text or failure reason), and the release result is
        /// discarded. On failure nothing needs releasing, because EstablishConnection has already
        /// cleared its objects.
        /// </summary>
        public bool TryConnect(out string result)
        {
            bool bRes = false;

            if (EstablishConnection(out result))
            {
                // Test succeeded, release the connection
                try
                {
                    string res;
                    ReleaseConnection(out res);
                }
                catch { }
                // Indicate success
                bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// Runs a firmware update through the external ChargerMaintenance.exe next to this
        /// assembly. The link is released first because the tool is given the same port name;
        /// afterwards the link is re-established only if it was connected on entry. Progress
        /// messages, tool output and the exit-code result all go to the audit log, and the whole
        /// sequence blocks the calling thread.
        /// </summary>
        public void PerformDownload(string filename)
        {
            // Captured before the release so that the reconnect at the end restores the state the
            // caller had.
            bool bConnected = this.Connected;

            m_fwDownloadStatus = EFirmwareDownloadStatus.DownloadInProgress;
            string pmRes;

            if (bConnected)
            {
                // If the port cannot be freed, the download is abandoned with an abort-level
                // message and the status stays DownloadInProgress.
                if (!ReleaseConnection(out pmRes))
                {
                    m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Abort, pmRes);
                    return;
                }
            }

            m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Normal, ChargerAuditMessages.Message_FW_Initiate_FW_Download);
            // Fixed pauses of 1 s and then 5 s separate the audit messages before the tool is
            // started.
            Thread.Sleep(1000);

            m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Normal, ChargerAuditMessages.Message_FW_Download_Disconnect);
            Thread.Sleep(5000);

            m_fwDownloadStatus = EFirmwareDownloadStatus.DisconnectCompleted;

            string execPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Start firmware download   
            Process p = new Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            // The tool is looked up in the directory of the executing assembly, which is also its
            // working directory.
            p.StartInfo.WorkingDirectory = execPath;
            p.StartInfo.FileName = execPath + "\\ChargerMaintenance.exe";
            // Example: port "COM3" and file "fw.bin\r" give "-p COM3 upgrade "fw.bin"". A trailing
            // carriage return on the file name is removed, and the name is quoted.
            p.StartInfo.Arguments = "-p " + m_comPortName + " upgrade \"" + filename.TrimEnd('\r') + "\"";
            p.StartInfo.CreateNoWindow = true;
            // The handlers forward each non-empty line with line endings stripped, standard output
            // at normal level and error output at error level.
            p.OutputDataReceived += new DataReceivedEventHandler(p_OutputDataReceived);
            p.ErrorDataReceived += new DataReceivedEventHandler(p_ErrorDataReceived);

            m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Normal, ChargerAuditMessages.Message_FW_DownloadStarted);
            // When Start returns false, no exit code is read and the status stays
            // DisconnectCompleted; the reconnect and the final message below still run.
            if (p.Start())
            {
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                // Polls every 100 ms until the tool exits; the loop has no timeout.
                do
                {
                    Thread.Sleep(100);
                }
                while (!p.HasExited);
                // Exit codes 0 to 3 map to fixed messages; any other value is inserted into a
                // generic message, e.g. exit code 7 is reported through the unknown-code format.
                switch (p.ExitCode)
                {
                    case 0:
                        m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Normal, ChargerAuditMessages.Message_FW_DownloadSuccessful);
                        break;
                    case 1:
                        m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Error, ChargerAuditMessages.Error_FW_Code_1);
                        break;
                    case 2:
                        m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Error, ChargerAuditMessages.Error_FW_Code_2);
                        break;
                    case 3:
                        m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Error, ChargerAuditMessages.Error_FW_Code_3);
                        break;
                    default:                        
                        m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Error, string.Format(ChargerAuditMessages.Error_FW_Unknown_Code_F, p.ExitCode));
                        break;
                }
                // Set for every exit code, not only success; only the audit message above tells
                // success from failure.
                m_fwDownloadStatus = EFirmwareDownloadStatus.DownloadCompleted;
                // The method waits 30 s before reconnecting, and only after a successful update.
                if (p.ExitCode == 0)
                    Thread.Sleep(30000);
            }

            string res;

            // A reconnect failure is only logged at abort level; EstablishConnection has then left
            // the controller and transport null.
            if ((bConnected) && (!EstablishConnection(out res)))
                m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Abort, res);

            // This completion message is written whatever the outcome, including a failed start or
            // a failed reconnect.
            m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Normal, ChargerAuditMessages.Message_FW_Download_Completed);
        }

        /// <summary>
        /// Raised on a separate thread while the tool runs, so these audit calls can overlap with
        /// the polling loop in PerformDownload.
        /// </summary>
        void p_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e != null)
            {
                if (!string.IsNullOrEmpty(e.Data))
                {
                    m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Error, e.Data.TrimEnd('\n', '\r'));
                }
            }
        }

        void p_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e != null)
            {
                if (!string.IsNullOrEmpty(e.Data))
                {
                    m_drvCB.AuditMessage(global::Mivotor.Chromeleon.Symbols.AuditLevel.Normal, e.Data.TrimEnd('\n', '\r'));
                }
            }
        }

        /// <summary>
        /// Read-only view of the download state; see m_fwDownloadStatus for the methods that set
        /// it.
        /// </summary>
        public EFirmwareDownloadStatus EFirmwareDownloadStatus { get { return m_fwDownloadStatus; } }

        #endregion

        #region IChargerCommunication Properties

        /// <summary>
        /// A virtual controller passes the first test because the missing transport is accepted
        /// when the port name is empty, so a virtual link and a serial link both report
        /// PhysicalInstrument.
        /// </summary>
        public ConnectedWith ConnectedWithInstance
        {
            get
            {
                // Return - not connected - if there is neither a COM port nor a virtual controller object
                if ((null == m_comm) && (false == IsVirtual)) return ConnectedWith.NotConnected;
                // Return - not connected - if there is no controller object
                if (null == m_control) return ConnectedWith.NotConnected;
                // Else return - connected with physical instrument 
                return ConnectedWith.PhysicalInstrument;
            }
        }
        public ILightWeightController Controller { get { return m_control; } }
        public object ControllerSyncObject { get { return m_controllerSyncObject; } }
        /// <summary>
        /// Same test as ConnectedWithInstance in boolean form: a controller must exist, plus a
        /// transport unless the link is virtual.
        /// </summary>
        public bool Connected { get { return (null != m_control) && ((null != m_comm) || (IsVirtual)); } }
        #endregion

        #region internal properties
        /// <summary>
        /// True whenever no port name was given, so every connect creates a virtual controller
        /// instead of opening a port.
        /// </summary>
        private bool IsVirtual { get { return string.IsNullOrEmpty(m_comPortName); } }
        internal string SerialNumber { get { return m_serialNo; } }
        private string FirmwareVersion { get { return m_firmwareVersion; } }
        #endregion

        #region private methods
        /// <summary>
        /// Builds the transport and controller, then reads the serial number and firmware version
        /// through the controller. On failure it returns false with a message in result, after
        /// closing any transport it opened and nulling both objects under the lock. It writes its
        /// diagnostic dumps through m_drvCB, so Attach must have run first.
        /// </summary>
        private bool EstablishConnection(out string result)
        {
            result = Brimerel.Vanquish.Autosampler.Properties.Resources.Result_Success;

            try
            {
                // If there is a non-empty port-name...
                if (!string.IsNullOrEmpty(m_comPortName))
                {
                    // Check if port still in use
                    SerialPort portTest = new SerialPort(m_comPortName);
                    try
                    {
                        if (null != portTest)
                        {
                            // Opening and closing a test port first detects a port held by another
                            // process: that raises UnauthorizedAccessException, handled below
                            // before any transport is created.
                            portTest.Open();
                            if (portTest.IsOpen)
                            {
                                portTest.Close();
                                // give porttest some time to actually close down, otherwise following attempt to open port might fail
                                int iWait = 0;
                                // Waits in 100 ms steps while the port still reports open, giving
                                // up after 20 steps, i.e. after about 2 s at most.
                                do
                                {
                                    iWait++;
                                    Thread.Sleep(100);
                                }
                                while ((portTest.IsOpen) && (iWait < 20));
                            }
                        }
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        m_drvCB.DumpWithTime(e.Message);
                        m_drvCB.DumpWithTime(e.StackTrace);

                        // This early return leaves m_comm and m_control untouched, unlike the
                        // general catch below.
                        result = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_TryConnectCharger_COMPortUsed, m_comPortName);
                        return false;

                    }

                    // create new serial port communication
                    m_comm = new Transport(portTest);
                    // The same SerialPort object used for the test is handed to the transport and
                    // opened again here.
                    m_comm.Open();
                    lock (m_controllerSyncObject)
                    {
                        // create controller with new communication
                        m_control = new LightweightControllerWrapper(m_comm);
                        m_control.Address = 0x20;     //Charger has hard coded slave 20h otherwise communication with it is not possible
                    }
                }
                else
                {	// ...else create 'virtual' controller instance
                    lock (m_controllerSyncObject)
                    {
                        // The virtual controller needs no transport, so m_comm stays null and
                        // Connected relies on IsVirtual instead.
                        m_control = new LightWeightControllerVirtual();
                    }
                }

                m_serialNo = string.Empty;
                // These reads double as the connection test: if the controller does not answer,
                // the exception lands in the catch below, which reports a serial-number error.
                m_control.SerialNumberGet(out m_serialNo);
                m_control.Version(out ushort major, out ushort minor, out string build);
                // Example: major 2, minor 5 and build "17" give "2.5.17".
                m_firmwareVersion = string.Format("{0}.{1}.{2}", major, minor, build);

                // connect completed successfully
                result = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.SendReceive_FoundCharger, m_serialNo, m_comPortName);
                return true;
            }
            catch (Exception ex)
            {
                m_drvCB.DumpWithTime(ex.Message);
                m_drvCB.DumpWithTime(ex.StackTrace);
                // release serial port communication
                try
                {
                    // Closing the transport may itself fail; that failure is swallowed so the
                    // cleanup in finally still runs.
                    if (null != m_comm) m_comm.Close();
                }
                catch { }
                finally
                {
                    lock (m_controllerSyncObject)
                    {
                        m_comm = null;
                        m_control = null;
                    }
                }

                // Every exception other than a busy port ends with this one serial-number message
                // whatever the real cause; the details are only in the dumps above.
                result = string.Format(Brimerel.Vanquish.Autosampler.Properties.AuditMessages.Error_TryConnectCharger_ErrGetSerialNumber, m_comPortName);

                return false;
            }
        }

        /// <summary>
        /// Tears the link down in a fixed order: detach the controller from its transport, wait,
        /// close the port's base stream, wait, then close the transport. The finally block always
        /// leaves the object disconnected, with empty serial number and firmware version. The
        /// return value only says whether the steps ran without an exception, whose message then
        /// goes into result.
        /// </summary>
        private bool ReleaseConnection(out string result)
        {
            result = Brimerel.Vanquish.Autosampler.Properties.Resources.Result_Success;
            bool bRes = true;
            try
            {
                // No need to release when never initalized
                if ((null == m_control) && (null == m_comm)) return true;

                lock (m_controllerSyncObject)
                {
                    // The transport is detached from the controller before the controller
                    // reference is dropped, under the same lock that ChargerStatus takes for its
                    // reads.
                    m_control.MessageTransport = null;
                    m_control = null;
                }
                // Give controller some time to finalize internal work (e.g. save...), otherwise following serial port closing might result in a crash!
                Thread.Sleep(1000);

                if ((null != m_comm) && (null != m_comm.Port))
                {
                    /* 
                    * New BrimerelTransport DLL version require to close stream also explicitly...otherwise serial port is still blocked!
                    * Might lead to 2 errors:
                    * 
                    * - IOException:  The port is closed at ADSerialPort.AsyncRead(Byte[] buffer, Int32 offset, Int32 count) 
                    *    => Retry serial port close and wait 1s
                    * - It loses CPU only at the exit time. If you dont get this exception application should run normaly. 
                    *    => Nothing to do!
                    */
                    try
                    {
                        // Any exception from closing the base stream is swallowed so that the
                        // transport close below is still attempted.
                        Stream baseStream = m_comm.Port.BaseStream;
                        if (baseStream != null)
                            baseStream.Close();

                        baseStream = null;
                    }
                    catch { }

                    // Give peripheral device some time to finalize internal work (e.g. save...), otherwise following serial port closing might result in a crash!
                    Thread.Sleep(1000);

                    m_comm.Close();
                }
            }
            catch (Exception e) { result = e.Message; bRes = false; }
            finally
            {
                // Runs on both success and failure, so Connected is false afterwards and a later
                // EstablishConnection starts from null objects.
                lock (m_controllerSyncObject)
                {
                    m_comm = null;
                    m_control = null;
                }

                m_firmwareVersion = string.Empty;
                m_serialNo = string.Empty;
            }
            return bRes;
        }
        #endregion
    }

    /// <summary>
    /// Class contains the current prepcomp (Charger) status information.
    /// </summary>
    internal class ChargerStatus
    {
        /// <summary>The charger's error state: no error, or the error the controller reports.</summary>
        internal enum ChargerErrorState
        {
            NoError = 0,
            Error = 1,
        }

        /// <summary>
        /// Cached mover and temperature-control flags; the boolean properties below are computed
        /// from them, and only GetStatus fetches them again.
        /// </summary>
        private LightweightController.MoverStatusFlags m_statusFlags;
        private LightweightController.MoverStateSummary m_stateSummary;
        private LightweightController.TCStatusFlags m_tempStatusFlags;
        private LightweightController.TCErrorFlags m_tempErrorFlags;
        private String m_Location;
        private short m_errorCode;
        /// <summary>
        /// Null until the first successful temperature read and again after ResetValues; the
        /// getters also return null while disconnected.
        /// </summary>
        private Double? m_ActTemperature;
        private Double? m_MinTemperature;
        private Double? m_MaxTemperature;
        private Double? m_ActHumidity;
        private String m_errorContext;
        /// <summary>
        /// Drives IsConnected: Disconnected and IOError count as not connected, while
        /// LWControllerError and UnknownError still count as connected.
        /// </summary>
        private ChargerControlErrors m_controlStatus;
        /// <summary>
        /// Holds x, y, z and f from the last position read at indices 0 to 3; ResetValues does not
        /// clear it, so the last values survive a disconnect.
        /// </summary>
        private Double[] m_position = new Double[4];

        private IChargerCommunication m_chargerComm;
        private IVanquishSampler_DriverInfo m_driverInfo;

        /// <summary>
        /// m_chargerComm stays null until Connect supplies the communication object that every read
        /// goes through.
        /// </summary>
        internal ChargerStatus()
        {
            ResetValues();
        }
        internal void Init(IDriverInfo driverInfo)
        {
            // The as cast leaves m_driverInfo null when the driver info does not implement
            // IVanquishSampler_DriverInfo; GetStatus uses it to log flag changes.
            m_driverInfo = driverInfo as IVanquishSampler_DriverInfo;
        }

        /// <summary>
        /// Sets the state to Connected before the first read so that GetStatus treats the link as
        /// usable; this is the only call that sets Connected again after an IOError.
        /// </summary>
        internal void Connect(IChargerCommunication comm)
        {
            m_chargerComm = comm;
            m_controlStatus = ChargerControlErrors.Connected;
            UpdateStatus();
        }
        /// <summary>
        /// Cached values are cleared, but the positions are kept, and Position is not gated by
        /// IsConnected, so it still returns the last values.
        /// </summary>
        internal void Disconnect()
        {
            m_controlStatus = ChargerControlErrors.Disconnected;
            m_chargerComm = null;
            ResetValues();
        }
        /// <summary>
        /// Refreshes flags, temperatures and humidity only; Update also reads the position.
        /// </summary>
        internal void UpdateStatus()
        {
            GetStatus();
        }
        internal void Update()
        {
            GetStatus();
            // Passing false requests the non-nominal position from the controller.
            GetLocation(false);
        }
        /// <summary>
        /// Asks the controller to clear an error only when the cached mover flags show one, then
        /// reads the status and error code again and returns whether the error flag is gone. While
        /// disconnected MoverInErrorState is false, so the method returns true without contacting
        /// the controller.
        /// </summary>
        internal bool ClearError()
        {
            bool bCleared = false;

            if (MoverInErrorState)
            {
                try
                {
                    if (null != m_chargerComm)
                    {
                        lock (m_chargerComm.ControllerSyncObject)
                        {
                            if (null != m_chargerComm.Controller)
                                m_chargerComm.Controller.ErrorClear();
                        }
                    }
                }
                catch (Exception e)
                {
                    HandleExceptions(e);
                }

                // Re-reading is needed because the cached flags would otherwise still show the
                // error that was just cleared.
                UpdateStatus();
                UpdateErrorState();
                bCleared = !MoverInErrorState;
            }
            else
            {
                bCleared = true;
            }

            return bCleared;
        }
        internal void UpdateErrorState()
        {
            if ((null != m_chargerComm) && (IsConnected))
            {
                // The out parameters write the error code and context straight into the fields, so
                // the previous pair is saved and restored if the call throws.
                short prevErrorCode = m_errorCode;
                string prevErrorContext = m_errorContext;

                try
                {
                    lock (m_chargerComm.ControllerSyncObject)
                    {
                        if (null != m_chargerComm.Controller)
                            m_chargerComm.Controller.ErrorGet(out m_errorCode, out m_errorContext);
                    }
                }
                catch (Exception e)
                {
                    // restore old values
                    m_errorCode = prevErrorCode;
                    m_errorContext = prevErrorContext;
                    HandleExceptions(e);
                }
            }
        }

        /// <summary>
        /// Reads mover status and temperature-control status under the controller lock and logs a
        /// line whenever either flag set changes. If the controller is gone or the state is not
        /// connected, all cached values are reset instead. After an IOError IsConnected is false,
        /// so reads stop until Connect is called again.
        /// </summary>
        private void GetStatus()
        {
            try
            {
                lock (m_chargerComm.ControllerSyncObject)
                {
                    if ((null != m_chargerComm.Controller) && (IsConnected))
                    {
                        LightweightController.MoverStatusFlags prevMoverFlags = m_statusFlags;

                        m_chargerComm.Controller.Status(out m_stateSummary, out m_statusFlags);
                        // Example: flags with the value 18 are logged as 0x0012.
                        if (prevMoverFlags != m_statusFlags) { m_driverInfo.DumpWithSource("VCHStatus", "New Charger Status flag: 0x{0:x4}", (int)m_statusFlags); }
                        
                        LightweightController.TCStatusFlags prevTempFlags = m_tempStatusFlags;

                        float nominalTemperature, actualHumidity, minTemperature, maxTemperature; 
                        m_chargerComm.Controller.TCStatus(out m_tempStatusFlags, out m_tempErrorFlags, out nominalTemperature,
                                                out actualHumidity, out minTemperature, out maxTemperature);
                        // The float readings are widened to nullable doubles; the
                        // nominalTemperature output is what ActTemperature reports.
                        m_MinTemperature = (double?)minTemperature;
                        m_MaxTemperature = (double?)maxTemperature;
                        m_ActHumidity = (double?)actualHumidity;
                        m_ActTemperature = (double?)nominalTemperature;
                        if (prevTempFlags != m_tempStatusFlags) { m_driverInfo.DumpWithSource("VCHStatus", "New Charger Temp Status flag: 0x{0:x4}", (int)m_tempStatusFlags); }
                    }
                    else
                    {
                        // not connected so reset state flag variables
                        ResetValues();
                    }
                }
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }
        /// <summary>
        /// Unlike GetStatus, the exception handler sits inside the lock, and the cached values are
        /// not reset when the controller is missing.
        /// </summary>
        private void GetLocation(bool nominal)
        {
            lock (m_chargerComm.ControllerSyncObject)
            {
                if ((null != m_chargerComm.Controller) && (IsConnected))
                {
                    try
                    {
                        float x, y, z, f;
                        string jointName = String.Empty;
                        m_chargerComm.Controller.PositionGet(nominal, out x, out y, out z, out f, out jointName);
                        m_position[0] = x;
                        m_position[1] = y;
                        m_position[2] = z;
                        m_position[3] = f;
                        m_Location = jointName;
                    }
                    catch (Exception e)
                    {
                        HandleExceptions(e);
                    }
                }
            }
        }
        /// <summary>
        /// Clears flags, error data, location and readings; m_position and m_controlStatus are left
        /// as they are.
        /// </summary>
        private void ResetValues()
        {
            m_statusFlags = 0;
            m_stateSummary = 0;
            m_tempStatusFlags = 0;
            m_tempErrorFlags = 0;
            m_errorCode = 0;
            m_errorContext = String.Empty;
            m_Location = String.Empty;
            m_MinTemperature = null;
            m_MaxTemperature = null;
            m_ActHumidity = null;
            m_ActTemperature = null;
        }

        #region Properties
        /// <summary>
        /// Most other properties test this first, so their flag-based answers are false, null,
        /// zero, empty or Unknown while disconnected.
        /// </summary>
        internal bool IsConnected { get { return (m_controlStatus != ChargerControlErrors.Disconnected) && (m_controlStatus != ChargerControlErrors.IOError); } }
        internal ChargerControlErrors ControlStatus { get { return m_controlStatus; } }
        /// <summary>
        /// Each flag test masks the cached mover flags; a flag counts as set when the masked value
        /// is non-zero.
        /// </summary>
        internal bool IsPowered { get { return IsConnected && ((m_statusFlags & LightweightController.MoverStatusFlags.IsServoOn) > 0); } }
        internal bool AtSafePosition { get { return IsConnected && ((m_statusFlags & LightweightController.MoverStatusFlags.IsAtSafePos) > 0); } }
        internal bool IsHomed { get { return IsConnected && ((m_statusFlags & LightweightController.MoverStatusFlags.IsHomed) > 0); } }
        internal bool IsAvailable { get { return IsConnected && ((m_statusFlags & LightweightController.MoverStatusFlags.IsAvailable) > 0); } }
        internal bool Idle { get { return IsConnected && ((m_statusFlags & LightweightController.MoverStatusFlags.IsIdle) > 0); } }
        internal bool PlateInGripper { get { return IsConnected && ((m_statusFlags & LightweightController.MoverStatusFlags.IsPlateInGripper) > 0); } }
        internal bool MoverInErrorState { get { return IsConnected && ((m_statusFlags & LightweightController.MoverStatusFlags.IsInErrorState) > 0); } }
        internal short ErrorCode { get { return IsConnected ? m_errorCode : (short)0; } }
        internal String ErrorContext { get { return IsConnected ? m_errorContext : String.Empty; } }
        /// <summary>
        /// Indices 0 to 3 return x, y, z and f; any other index returns null.
        /// </summary>
        internal Double? Position(int axis) { return (axis >= 0) && (axis <= 3) ? (Double?)m_position[axis] : null; }
        /// <summary>
        /// Turns the joint name from the last position read into display text. Example: "X[7].safe"
        /// splits on the brackets into "X", "7" and ".safe"; 7 parses, so the result is "A07
        /// (Safe)", and without the .safe suffix it is "A07 " with a trailing space. A name
        /// starting with V becomes "Sampler (Safe)" or "Sampler ", and any other name is returned
        /// unchanged.
        /// </summary>
        internal String Location
        {
            get
            {
                if (!IsConnected) { return "Unknown"; }
                // An empty joint name, such as before any position read, is shown as Intermediate.
                if (String.IsNullOrEmpty(m_Location)) { return "Intermediate"; }

                char[] seps = { '[', ']' };
                bool bIsSafePosition = m_Location.EndsWith(".safe");
                String[] splitLocation = m_Location.Split(seps);
                int nestID;

                if ((null != splitLocation) && (splitLocation.Length > 1) && (Int32.TryParse(splitLocation[1], out nestID))) // it is a charger nest
                { return string.Format("A{0:d2} {1}", nestID, bIsSafePosition ? "(Safe)" : ""); }
                // it is the sampler itself... safe position to transfer charger
                if (m_Location.StartsWith("V")) { return string.Format("Sampler {0}", bIsSafePosition ? "(Safe)" : ""); }

                return m_Location;
            }
        }

        internal bool TempCtrl { get { return IsConnected && ((m_tempStatusFlags & LightweightController.TCStatusFlags.SETPOINTTEMPERATUREMODE) > 0); } }
        internal Boolean? IsAtSetpoint { get { return IsConnected && ((m_tempStatusFlags & LightweightController.TCStatusFlags.ATSETPOINTTEMP) > 0); } }
        internal Double? ActTemperature { get { return IsConnected ? m_ActTemperature : (Double?)null; } }
        internal Double? MinTemperature { get { return IsConnected ? m_MinTemperature : (Double?)null; } }
        internal Double? MaxTemperature { get { return IsConnected ? m_MaxTemperature : (Double?)null; } }
        internal Double? ActHumidity { get { return IsConnected ? m_ActHumidity : (Double?)null; } }
        /// <summary>
        /// Priority when several flags are set: Error, then AtSetpoint, then Cooling, then Heating;
        /// with none of them, or while disconnected, the result is Unknown.
        /// </summary>
        internal ChargerTempStatus TemperatureStatus
        {
            get
            {
                ChargerTempStatus ctrlTempStatus = ChargerTempStatus.Unknown;

                if (IsConnected)
                {
                    if ((m_tempStatusFlags & LightweightController.TCStatusFlags.ERROR) > 0) { ctrlTempStatus = ChargerTempStatus.Error; }
                    else if ((m_tempStatusFlags & LightweightController.TCStatusFlags.ATSETPOINTTEMP) > 0) { ctrlTempStatus = ChargerTempStatus.AtSetpoint; }
                    else if ((m_tempStatusFlags & LightweightController.TCStatusFlags.COOLING) > 0) { ctrlTempStatus = ChargerTempStatus.Cooling; }
                    else if ((m_tempStatusFlags & LightweightController.TCStatusFlags.HEATING) > 0) { ctrlTempStatus = ChargerTempStatus.Heating; }
                }

                return ctrlTempStatus;
            }
        }
        /// <summary>
        /// Open or Closed is only reported when the door-present flag is set; without it the status
        /// is Unknown.
        /// </summary>
        internal ChargerDoorStatus DoorStatus
        {
            get
            {
                if (IsConnected && ((m_tempStatusFlags & LightweightController.TCStatusFlags.DOORPRESENT) > 0))
                {
                    return ((m_tempStatusFlags & LightweightController.TCStatusFlags.DOORCLOSED) > 0) ? ChargerDoorStatus.Closed : ChargerDoorStatus.Open;
                }
                else
                {
                    return ChargerDoorStatus.Unknown;
                }
            }
        }

        /// <summary>
        /// Requires a connection, servo power, a door reported closed and the available flag; the
        /// temperature state is not considered. A charger without the door-present flag is never
        /// ready, because DoorStatus is then Unknown.
        /// </summary>
        internal bool IsReadyForOperation
        {
            get
            {
                // Returns true if Control.Status flags and TCControl flags indicate every thing is all right
                if (!IsConnected) return false;
                if (!IsPowered) return false;
                if (DoorStatus != ChargerDoorStatus.Closed) return false;
                if ((m_statusFlags & LightweightController.MoverStatusFlags.IsAvailable) == 0) return false;

                return true;
            }
        }

        internal String TemperatureErrorFlags
        {
            get
            {
                // Lists thirteen error bits, one per line; {0:d} prints the masked enum as a
                // number, so a clear bit shows 0 and a set bit shows that bit's own value. This
                // property is not gated by IsConnected, but ResetValues sets the flags to zero.
                string sFlags =
                string.Format("Shutdown: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.SHUTDOWN) +
                string.Format("VoltageError: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.VOLTAGEERROR) +
                string.Format("CabinetUnderTemp: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.CABINETUNDERTEMP) +
                string.Format("CabinetOverTemp: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.CABINETOVERTEMP) +
                string.Format("HeatsinkUnderTemp: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.HEATSINKUNDERTEMP) +
                string.Format("HeatsinkOverTemp: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.HEATSINKOVERTEMP) +
                string.Format("AmbientUnderTemp: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.AMBIENTUNDERTEMP) +
                string.Format("AmbientOverTemp: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.AMBIENTOVERTEMP) +
                string.Format("ExcessiveGradient: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.EXCESSIVEGRADIENT) +
                string.Format("SensorFailure: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.SENSORFAILURE) +
                string.Format("InternalError: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.INTERNALERROR) +
                string.Format("FanFailure: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.FANFAILURE) +
                string.Format("TECCurrentError: {0:d}\n", m_tempErrorFlags & LightweightController.TCErrorFlags.TECCURRENTERROR);

                return sFlags;
            }
        }

        #endregion

        #region Exception Handling
        /// <summary>
        /// Maps a failed controller call to m_controlStatus: controller exceptions to
        /// LWControllerError, IO and timeout exceptions to IOError, and anything else to
        /// UnknownError. Of these three, only IOError makes IsConnected false; the other two let
        /// reads continue.
        /// </summary>
        private void HandleExceptions(Exception ex)
        {
            if (ex is LightweightControllerException)
            {
                m_controlStatus = ChargerControlErrors.LWControllerError;
            }
            else
            {
                IOException ioex = ex as IOException;
                TimeoutException toex = ex as TimeoutException;
                if ((null != ioex) || (null != toex))
                {
                    m_controlStatus = ChargerControlErrors.IOError;
                }
                else
                {
                    m_controlStatus = ChargerControlErrors.UnknownError;
                }
            }
        }
        #endregion

    }
    #endregion
}
