/*
 * Runs one evaporative light-scattering detector, either through an ELSCommunication link to real
 * hardware or, in demo-read mode, by simulating the signal from a recorded demo file or a
 * generated chromatogram. The host calls the A_ methods to connect, set parameters and start or
 * stop acquisition. It calls UpdateFlagsAndProperties periodically to refresh temperatures, flow
 * and status, and ProcessSignalValue to push samples to the device through A_UpdateSignalValue. In
 * demo-write mode, real samples are also saved as "milliseconds value" lines, the same format that
 * demo-read mode replays. Several getters clear their flag on read, so each change is reported
 * once. A_AcquisitionOn must run before samples are processed, because it sets the time base and
 * the sample index.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Mivotor.ChromatogramGenerator;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.ELS2100Driver
{
    
    /// <summary>
    /// Caches the detector state in fields so the host can read it without a round trip. Every A_
    /// action and the polling methods branch on DemoMode: demo-read only changes these fields and
    /// the simulation objects, while the other modes go through Communication.
    /// </summary>
    class ELS2100Detector
    {
        /// <summary>
        /// Receives audit messages. It is null when the three-argument constructor is used, and
        /// then AuditMessage silently drops them.
        /// </summary>
        ELS2100Device m_Device;

        // Standby mode
        bool            m_bStandbyMode = true;
        /// <summary>
        /// The constructor sets this true for hardware and write mode, so the first poll reports a
        /// standby change, and clears it for demo-read.
        /// </summary>
        bool            m_bStandbyModeChanged = true;
        public bool     IsStandbyMode { get { return m_bStandbyMode; } set { m_bStandbyMode = value; } }
        public bool     StandbyModeChanged { get { return m_bStandbyModeChanged; } set { m_bStandbyModeChanged = value; } }

        // Performance and error flags
        bool            m_bIsReady;
        /// <summary>
        /// Holds the autozero state as reported by the hardware; demo-read mode does not use it.
        /// </summary>
        bool            m_bAutozeroActive;
        /// <summary>
        /// The last autozero state seen by UpdateAutozeroFlag, kept so it can detect rising and
        /// falling edges.
        /// </summary>
        bool            m_bLastAutozeroActiveState;
        /// <summary>
        /// Set on each autozero edge and consumed by the AutozeroStateChanged getter.
        /// </summary>
        bool            m_bAutozeroStateChanged;

        public bool     IsReady { get { return m_bIsReady; } set { m_bIsReady = value; } }

        /// <summary>
        /// The getter clears the flag, so it returns true only once per edge; later reads return
        /// false until another edge occurs.
        /// </summary>
        public bool     AutozeroStateChanged { get { bool bResult = m_bAutozeroStateChanged; m_bAutozeroStateChanged = false; return bResult; } set { m_bAutozeroStateChanged = value; } }
        public bool     AutozeroActive
        {
            get
            {
                // In demo-read mode the state depends only on time. For example, an autozero
                // started at 12.000 s stays active until 14.000 s.
                if (DemoMode == DemoModeType.DemoModeRead)
                    return DateTime.Now < m_AutozeroElapsedTime;
                return m_bAutozeroActive;
            }
            private set
            {
                // In demo-read mode any assignment, even false, restarts the 2-second window; the
                // value itself is ignored.
                if (DemoMode == DemoModeType.DemoModeRead)
                    m_AutozeroElapsedTime = DateTime.Now + m_AutozeroSimulationDuration;
                else
                    m_bAutozeroActive = value;
            }
        }
        readonly TimeSpan m_AutozeroSimulationDuration = new TimeSpan(0, 0, 0, 2, 0);  // Autozero takes 2 seconds in simulation mode
        /// <summary>
        /// The constructor sets this to the current time, so demo autozero starts out inactive.
        /// </summary>
        DateTime        m_AutozeroElapsedTime;

        bool            m_bCooledEvaporator;

        public bool     IsCooledEvaporator { get { return m_bCooledEvaporator; } }

        bool            m_bIsAcquiringData;

        public bool     IsAcquiringData { get { return m_bIsAcquiringData; } set { m_bIsAcquiringData = value; } }

        // Parameters
        int             m_NebulizerTemperatureNominal;
        double          m_NebulizerTemperatureActual;
        /// <summary>
        /// Used as the initial demo nominal, as the target when entering standby, and as the
        /// nominal when a temperature of 0 is requested.
        /// </summary>
        readonly double m_NebulizerTemperatureStandby = 28.0;
        public double   NebulizerTemperatureActual { get { return m_NebulizerTemperatureActual; } set { m_NebulizerTemperatureActual = value; } }
        /// <summary>
        /// The ramps make demo values approach their nominal slowly. They are created only in the
        /// demo-read branch of the constructor and stay null in the other modes.
        /// </summary>
        RampGenerator   m_NebulizerTemperatureRamp;

        int             m_EvaporatorTemperatureNominal;
        double          m_EvaporatorTemperatureActual;
        readonly double m_EvaporatorTemperatureStandby = 28.0;
        public double   EvaporatorTemperatureActual { get { return m_EvaporatorTemperatureActual; } set { m_EvaporatorTemperatureActual = value; } }
        RampGenerator   m_EvaporatorTemperatureRamp;

        double          m_CarrierFlowNominal;
        double          m_CarrierFlowActual;
        /// <summary>
        /// Not assigned in this class, so it stays 0.0; demo standby therefore ramps the flow
        /// toward zero.
        /// </summary>
        double          m_CarrierFlowStandby;
        public double   CarrierFlowActual { get { return m_CarrierFlowActual; } set { m_CarrierFlowActual = value; } }
        RampGenerator   m_CarrierFlowRamp;

        double          m_AnalogVoltageActual;
        public double   AnalogVoltageActual { get { return m_AnalogVoltageActual; } set { m_AnalogVoltageActual = value; } }

        /// <summary>
        /// These defaults drive the demo simulation until the A_ setters change them; on hardware,
        /// A_Connect overwrites them with values read from the device.
        /// </summary>
        string          m_FirmwareVersion = "?";
        double          m_PMTGain = 1.0;
        int             m_LightSourceIntensity = 100;
        int             m_SmoothWidth = 1;

        // Simulation data
        private const int m_NumberElements = 8;
        /// <summary>
        /// Passed by ref to GetBufferedData, so one call can return at most eight samples. Its size
        /// also sets the threshold for the wrap-around heuristic in ProcessELSSignalValue.
        /// </summary>
        int[]           m_SampleArray = new int[m_NumberElements];
        DateTime        m_AcquisitionOnTime;
        /// <summary>
        /// Counts received hardware samples starting at 1; each index stands for 100 ms of
        /// retention time.
        /// </summary>
        int             m_NextSampleIndex;
        /// <summary>
        /// Counts how often the device sample counter is assumed to have restarted; each restart
        /// adds 65535 to the expected index.
        /// </summary>
        int             m_WrapAroundCounter;

        private bool    m_bUseChromatogramGenerator = false; // shows whether the generated chromatogram shall be used instead of a demo file.
        public bool     UseChromatogramGenerator { get { return m_bUseChromatogramGenerator; } }
        /// <summary>
        /// The next 100 ms slot at which ProcessSignalValue emits a demo value. A_AcquisitionOn
        /// resets it to zero.
        /// </summary>
        TimeSpan        m_NextRetentionTime;
        Chromatogram    m_Chromatogram;

        /// <summary>
        /// State of the running average that simulates smooth width. SimulateAutozero resets it to
        /// the default offset.
        /// </summary>
        private double  m_AveragedSampleValue = 10.0;                  // Used for performing the smoothwidth calculation on demo data
        /// <summary>
        /// Added to the averaged demo signal. SimulateAutozero recomputes it, and the constructor
        /// zeroes it when a replay file is in use.
        /// </summary>
        private double  m_CurrentDetectorOffset = 10.0;                // Initalizing offset with default value

        /// <summary>
        /// Baseline in analog units (0 to 1280) that is added to standby noise and used to reset
        /// the average.
        /// </summary>
        private const double m_DefaultDetectorOffset = 10.0;    // Used for counting the imaginary analog bits
        /// <summary>
        /// The range given here is overwritten before every use in GetSimulationSignalValue.
        /// </summary>
        readonly Noise  m_Noise = new Noise(0.5);

        // Communication
        ELSCommunication m_Communication;
        /// <summary>
        /// UpdateFlagsAndProperties resets this counter at its start. ProcessELSSignalValue only
        /// increments it, so its failures add to those of the latest poll; a count of two or more
        /// marks the connection as broken.
        /// </summary>
        int             m_CommErrorCount;
        ComError        m_CommError;
        bool            m_ConnectionIsBroken;
        ElsError        m_DeviceErrorCode;
        bool            m_bDeviceErrorCodeAcknowledged;

        internal ELSCommunication Communication { get { return m_Communication; } set { m_Communication = value; } }
        /// <summary>
        /// Both getters clear on read, so a broken connection or a device error code is handed out
        /// once.
        /// </summary>
        public bool     ConnectionIsBroken { get { bool bResult = m_ConnectionIsBroken; m_ConnectionIsBroken = false; return bResult; } set { m_ConnectionIsBroken = value; } }
        public ElsError DeviceErrorCode { get { ElsError Result = m_DeviceErrorCode; m_DeviceErrorCode = ElsError.Err_NoError; return Result; } set { m_DeviceErrorCode = value; } }
        /// <summary>
        /// Cleared when the device leaves standby, so the same device error can be reported again.
        /// </summary>
        public bool     DeviceErrorCodeAcknowledged { get { return m_bDeviceErrorCodeAcknowledged; } set { m_bDeviceErrorCodeAcknowledged = value; } }

        /// <summary>
        /// Passes a null device, so audit messages from this instance are dropped.
        /// </summary>
        public ELS2100Detector(DemoModeType mode, string port, string demoModeFileName)
            : this(mode, port, demoModeFileName, null)
        {
        }

        /// <summary>
        /// Chooses the signal source for demo-read mode: the generator is used when the name equals
        /// the internal resource string, when no file matches, or when the file cannot be opened.
        /// The other modes create a communication object that stays unconnected until A_Connect.
        /// </summary>
        public ELS2100Detector(DemoModeType mode, string port, string demoModeFileName, ELS2100Device device)
        {
            m_Device = device;
            DemoMode = mode;

            // demo files are located beside the driver
            string sDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Demo file names are resolved against the folder that contains the running assembly.
            DemoModeFileName = sDirectory + "\\" + demoModeFileName;

            if (DemoMode == DemoModeType.DemoModeRead)
            {
                if (demoModeFileName != Properties.Resources.string_internal)
                {
                    // The raw name is used as a search pattern, so an empty result means no
                    // matching file beside the driver.
                    string[] sFiles = Directory.GetFiles(sDirectory, demoModeFileName);
                    if (sFiles == null || sFiles.Length == 0)
                        m_bUseChromatogramGenerator = true;
                    else if (!OpenReadDemoFile())
                        m_bUseChromatogramGenerator = true;
                }
                else
                {
                    m_bUseChromatogramGenerator = true;
                }

                StandbyModeChanged = false;
                // Demo starts with nominal and actual values equal (28 °C each, flow 1.5), so the
                // ramps begin inside their targets.
                m_NebulizerTemperatureNominal = (int)(m_NebulizerTemperatureActual = m_NebulizerTemperatureStandby);
                m_EvaporatorTemperatureNominal = (int)(m_EvaporatorTemperatureActual = m_EvaporatorTemperatureStandby);
                m_CarrierFlowNominal = m_CarrierFlowActual = 1.5;
                m_NebulizerTemperatureRamp = new RampGenerator(m_NebulizerTemperatureNominal, 1.0, m_NebulizerTemperatureNominal, 3.0);
                m_EvaporatorTemperatureRamp = new RampGenerator(m_EvaporatorTemperatureNominal, 1.0, m_EvaporatorTemperatureNominal, 3.0);
                m_CarrierFlowRamp = new RampGenerator(m_CarrierFlowNominal);
                m_Chromatogram = Chromatogram.CreateDemoChromatogram1();

                // A replayed file is not shifted by the default offset of 10, unlike generated
                // values.
                if (!m_bUseChromatogramGenerator)
                    m_CurrentDetectorOffset = 0.0;
            }
            else
            {
                StandbyModeChanged = true;
                // If the demo file cannot be opened for writing, only a warning is logged; the
                // hardware connection still goes ahead.
                if (DemoMode == DemoModeType.DemoModeWrite && !OpenWriteDemoFile())
                {
                    string sMessage = string.Format(Properties.Resources.DF_could_not_be_opened_for_writing, DemoModeFileName);
                    AuditMessage(AuditLevel.Warning, sMessage);
                }
                Communication = new ELSCommunication(port);
                m_CommError = ComError.Err_NoError;
            }

            // Makes the time-based demo autozero read inactive and clears the edge-tracking state
            // in every mode.
            m_AutozeroElapsedTime = DateTime.Now;
            m_bAutozeroActive = m_bLastAutozeroActiveState = false;
        }

        /// <summary>
        /// Forwards to the owning device; does nothing when there is no device.
        /// </summary>
        public void AuditMessage(AuditLevel level, string msg)
        {
            if (m_Device == null)
                return;
            m_Device.AuditMessage(level, msg);
        }

        /// <summary>
        /// Only demo-read mode derives readiness here; for hardware, UpdateFlagsAndProperties takes
        /// it from GetStatus.
        /// </summary>
        private void UpdateReadyFlag()
        {
            if (DemoMode != DemoModeType.DemoModeRead)
                return;

            // Ready only when all three ramps are inside their target windows, standby is off and
            // no autozero is running.
            IsReady = m_NebulizerTemperatureRamp.IsInTargetWindow() &&
                      m_EvaporatorTemperatureRamp.IsInTargetWindow() &&
                      m_CarrierFlowRamp.IsInTargetWindow() &&
                      !m_bStandbyMode &&
                      !AutozeroActive;
        }

        /// <summary>
        /// Detects autozero edges. A rising edge only raises the change flag. A falling edge first
        /// rebaselines the demo signal, then raises the flag. For example, A_Autozero in demo mode
        /// opens a 2 s window; the next poll reports the start, and the first poll after 2 s
        /// rebaselines and reports the end.
        /// </summary>
        private void UpdateAutozeroFlag()
        {
            if (AutozeroActive)
            {
                if (!m_bLastAutozeroActiveState)
                {
                    AutozeroStateChanged = true;
                    m_bLastAutozeroActiveState = true;
                }
            }
            else if (m_bLastAutozeroActiveState)
            {
                // Runs on the falling edge so the new offset is measured after the autozero period
                // has passed.
                SimulateAutozero();
                AutozeroStateChanged = true;
                m_bLastAutozeroActiveState = false;
            }
        }

        // Autozero is performed by reading out the current detector offset
        private void SimulateAutozero()
        {
            // Draws one value from the same source that ProcessSignalValue uses, so on a replay
            // file it also uses up part of the stream.
            if (DemoMode != DemoModeType.DemoModeRead)
                return;

            if (IsStandbyMode)
                return;

            TimeSpan RetentionTime;
            bool bValid;
            var value = GetSimulationSignalValue(out RetentionTime, out bValid);
            // Converts from the 24-bit scale back to analog units, because the offset is kept in
            // those units.
            value = value / (0xFFFFFF / 1280.0);
            // Moves the baseline back to the default. Example with offset 10 and smooth width 1: a
            // signal of 25 returns 35; the new offset is -(35 - 10) + 10 = -15, so the next sample
            // of 25 gives 25 - 15 = 10.
            m_CurrentDetectorOffset = -(value - m_CurrentDetectorOffset) + m_DefaultDetectorOffset;
            // Restarts the running average at the baseline so earlier samples do not pull the new
            // zero away.
            m_AveragedSampleValue = m_DefaultDetectorOffset;
        }

        // Demo mode
        DemoModeType    m_DemoMode;
        string          m_DemoModeFileName;
        StreamWriter    m_StreamWriter;
        StreamReader    m_StreamReader;

        DemoModeType DemoMode
        {
            get
            {
                return m_DemoMode;
            }
            set
            {
                m_DemoMode = value;
            }
        }

        string DemoModeFileName
        {
            get
            {
                return m_DemoModeFileName;
            }
            set
            {
                m_DemoModeFileName = value;
            }
        }

        // open demo file for writing...
        bool OpenWriteDemoFile()
        {
            if (DemoMode != DemoModeType.DemoModeWrite)
                return false;

            // close existing file
            if (m_StreamWriter != null)
            {
                m_StreamWriter.Close();
                m_StreamWriter = null;
            }

            // open new file
            try
            {
                m_StreamWriter = new StreamWriter(DemoModeFileName, false);
            }
            catch (Exception)
            {
                m_StreamWriter = null;
                return false;
            }

            return true;
        }

        // write a single demo line
        void WriteDemoFile(TimeSpan RetentionTime, double Value)
        {
            if (DemoMode != DemoModeType.DemoModeWrite)
                return;
            if (m_StreamWriter == null)
                return;
            Value = Value / (0xFFFFFF / 1280.0);
            string sLine = RetentionTime.TotalMilliseconds.ToString() + " " + Value.ToString();
            try
            {
                m_StreamWriter.WriteLine(sLine);
            }
            catch (Exception)
            {
                // After a write failure the file is closed and recording stops for the rest of the
                // acquisition, because later calls find no writer.
                m_StreamWriter.Close();
                m_StreamWriter = null;
            }
        }

        // close demo file for writing...
        void CloseWriteDemoFile()
        {
            if (DemoMode != DemoModeType.DemoModeWrite)
                return;
            if (m_StreamWriter == null)
                return;
            m_StreamWriter.Close();
            m_StreamWriter = null;
        }


        // open demo file for reading...
        bool OpenReadDemoFile()
        {
            if (DemoMode != DemoModeType.DemoModeRead)
                return false;
            if (UseChromatogramGenerator)
                return true;

            // close existing file
            if (m_StreamReader != null)
            {
                m_StreamReader.Close();
                m_StreamReader = null;
            }

            // open new file
            try
            {
                m_StreamReader = new StreamReader(DemoModeFileName);
            }
            catch (Exception)
            {
                m_StreamReader = null;
                return false;
            }

            return true;
        }

        // close demo file for reading...
        void CloseReadDemoFile()
        {
            if (DemoMode != DemoModeType.DemoModeRead)
                return;
            if (UseChromatogramGenerator)
                return;
            if (m_StreamReader == null)
                return;
            m_StreamReader.Close();
            m_StreamReader = null;
        }

        // read a single demo line
        double ReadDemoFile(out TimeSpan RetentionTime, out bool bValid)
        {
            bValid = true;
            // By default this is the timestamp of the last value handed out, relative to the
            // acquisition start.
            RetentionTime = m_LastDemoFileRetentionTime - m_AcquisitionOnTime;

            if (DemoMode != DemoModeType.DemoModeRead)
            {
                bValid = false;
                return 0.0;
            }

            if (m_StreamReader == null)
            {
                // Once the file has ended or closed, the last value is repeated at the current
                // time.
                RetentionTime = (DateTime.Now - m_AcquisitionOnTime);   // return current time to keep alignment
                return m_LastDemoFileValue;
            }

            try
            {
                // read a new line from the file but only if it's lifetime is over
                var time = DateTime.Now;
                // New lines are read only after 40 ms have passed since the last line's timestamp,
                // which is finer than the 100 ms demo output rate.
                if (m_LastDemoFileRetentionTime + new TimeSpan(0, 0, 0, 0, 40) <= time)
                {
                    // Emulated sampling rate is 100ms here, so read more often
                    string sLine;
                    TimeSpan tmpRetentionTime;
                    double tmpValue;
                    do
                    {
                        sLine = m_StreamReader.ReadLine();
                        if (sLine == null)
                        {
                            // Close the file. We will emit the most recent read time and value.
                            CloseReadDemoFile();
                            // At end of file the reader is closed, so all later calls take the
                            // null-reader branch above.
                            return m_LastDemoFileValue;
                        }

                        DecodeDemoFileLine(sLine, out tmpRetentionTime, out tmpValue);
                    } while (m_AcquisitionOnTime + tmpRetentionTime < time);

                    // Stored as an absolute time so the 40 ms check above can compare it with
                    // DateTime.Now.
                    m_LastDemoFileRetentionTime = m_AcquisitionOnTime + tmpRetentionTime;
                    RetentionTime = tmpRetentionTime;

                    var msTime = RetentionTime.TotalMilliseconds;
                    Trace.WriteLine(msTime.ToString() + " " + tmpValue.ToString());

                    m_LastDemoFileValue = msTime = tmpValue;
                }

                return m_LastDemoFileValue;
            }
            catch (Exception)
            {
                // Any read or parse exception closes the file and returns 0.0 for this call.
                CloseReadDemoFile();
                return 0.0;
            }
        }

        // convert a string of style "123 1234.2" into time and a value
        void DecodeDemoFileLine(string sLine, out TimeSpan CurrentRetentionTime, out double CurrentValue)
        {
            try
            {
                string[] sValues = sLine.Split(' ');
                int iTime = int.Parse(sValues[0]);
                CurrentValue = double.Parse(sValues[1]);

                // convert millisecond time to timespan...
                CurrentRetentionTime = new TimeSpan(0, 0, 0, 0, iTime);
            }
            catch (Exception)
            {
                // A bad line yields zeros, closes the file, warns the user and switches this
                // instance to the chromatogram generator for later values.
                CurrentRetentionTime = new TimeSpan(0);
                CurrentValue = 0;
                CloseReadDemoFile();
                AuditMessage(AuditLevel.Warning, Properties.Resources.DF_Korrupt);
                m_bUseChromatogramGenerator = true;
            }
        }

        /// <summary>
        /// Starts at the baseline so a replay has a sensible value before its first line is read;
        /// A_AcquisitionOn resets it again.
        /// </summary>
        double          m_LastDemoFileValue = m_DefaultDetectorOffset;    // Used for counting the imaginary analog bits
        DateTime        m_LastDemoFileRetentionTime;

        // call this function periodically to update the cached flags and
        // reading device parameters (temperature etc.)
        public void UpdateFlagsAndProperties()
        {
            // Demo mode only advances the ramps. Temperatures are truncated to whole degrees, and
            // the ready and autozero flags are then recomputed from the new values.
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                // just emulate slow temperature and flow changes...
                NebulizerTemperatureActual = (int) m_NebulizerTemperatureRamp.GetCurrentValue();
                EvaporatorTemperatureActual = (int) m_EvaporatorTemperatureRamp.GetCurrentValue();
                CarrierFlowActual = m_CarrierFlowRamp.GetCurrentValue();
                UpdateReadyFlag();
                UpdateAutozeroFlag();
            }
            else
            {
                // Each of the following reads is tried even when an earlier one fails. m_CommError
                // keeps the error from the last failed call.
                m_CommErrorCount = 0;
                ELSCommunication pComm = Communication;

                if (!pComm.GetActualNebulizerTemperature(ref m_CommError, ref m_NebulizerTemperatureActual))
                {
                    m_CommErrorCount++;
                    AuditMessage(AuditLevel.Emergency, "Communication error #" + m_CommErrorCount + " in " + "GetActualNebulizerTemperature" + ": " + m_CommError + " " + 
                                 pComm.DebugMessage);
                }

                if (!pComm.GetActualEvaporatorTemperature(ref m_CommError, ref m_EvaporatorTemperatureActual))
                {
                    m_CommErrorCount++;
                    AuditMessage(AuditLevel.Emergency, "Communication error #" + m_CommErrorCount + " in " + "GetActualEvaporatorTemperature" + ": " + m_CommError + " " + 
                                 pComm.DebugMessage);
                }

                if (!pComm.GetActualFlowRate(ref m_CommError, ref m_CarrierFlowActual))
                {
                    m_CommErrorCount++;
                    AuditMessage(AuditLevel.Emergency, "Communication error #" + m_CommErrorCount + " in " + "GetActualFlowRate" + ": " + m_CommError + " " + 
                                 pComm.DebugMessage);
                }

                if (!pComm.GetAnalogVoltage(ref m_CommError, ref m_AnalogVoltageActual))
                {
                    m_CommErrorCount++;
                    AuditMessage(AuditLevel.Emergency, "Communication error #" + m_CommErrorCount + " in " + "GetAnalogVoltage" + ": " + m_CommError + " " + 
                                 pComm.DebugMessage);
                }

                // get general device status
                bool bStandby = true, bDeviceError = false, bReady = false, bAutozero = false, bCooling = false;
                ElsError ErrorCode = ElsError.Err_NoError;
                if (pComm.GetStatus(ref m_CommError, ref bStandby, ref bDeviceError, ref bReady, ref bAutozero, ref bCooling, ref ErrorCode))
                {
                    // The device counts as not ready while autozero is running, even if it reports
                    // ready.
                    IsReady = (bReady && !bAutozero ? true : false);
                    // Rewritten on every successful poll, so a standby change can be seen only
                    // until the next poll.
                    StandbyModeChanged = !(IsStandbyMode == bStandby); // Standby changed?
                    IsStandbyMode = bStandby;
                    // Storing the hardware state here lets UpdateAutozeroFlag detect edges the
                    // same way as in demo mode.
                    AutozeroActive = bAutozero;
                    UpdateAutozeroFlag();

                    // get detailed device status...
                    if (bDeviceError)
                    {
                        var code = ElsError.Err_NoError;
                        if (!pComm.GetErrorCode(ref m_CommError, ref code))
                        {
                            m_CommErrorCount++;
                            AuditMessage(AuditLevel.Emergency,
                                "Communication error #" + m_CommErrorCount + " in " + "GetErrorCode" + ": " + m_CommError + " " +
                                pComm.DebugMessage);
                            DeviceErrorCode = ElsError.Err_UnknownError;
                        }
                        else
                            DeviceErrorCode = code;
                    }
                }
                else
                {
                    m_CommErrorCount++;
                    AuditMessage(AuditLevel.Emergency, "Communication error #" + m_CommErrorCount + " in " + "GetStatus" + ": " + m_CommError + " " + 
                                 pComm.DebugMessage);
                }

                // Two or more failed calls in one poll mark the connection as broken. A timeout
                // error is kept as the reason; any other error is replaced by the too-many-errors
                // code.
                if (m_CommErrorCount >= 2)
                {
                    if (m_CommError != ComError.Err_TimeoutWhileWaitingForCommandResponse)
                        m_CommError = ComError.Err_TooManySubsequentCommunicationErrors;
                    ConnectionIsBroken = true;
                }
            }
        }

        /// <summary>
        /// Does nothing unless acquisition is on. In demo-read mode at most one value is sent per
        /// call, so when the simulated time jumps several 100 ms slots ahead, the output catches up
        /// over later calls.
        /// </summary>
        public void ProcessSignalValue(ELS2100Device Device)
        {
            if (!IsAcquiringData)
                return;

            if (DemoMode == DemoModeType.DemoModeRead)
            {
                TimeSpan RetentionTime;
                bool bValid;
                var value = GetSimulationSignalValue(out RetentionTime, out bValid);
                if (!bValid)
                    return;
                // Clamps to the 24-bit range 0 to 0xFFFFFF that the device signal uses.
                if (value < 0.0)
                    value = 0.0;
                if (value > 0xFFFFFF)
                        value = 0xFFFFFF;

                if (m_NextRetentionTime <= RetentionTime)
                {
                    // update signal at 10 Hz
                    var dt = new TimeSpan(0, 0, 0, 0, 100);
                    // Once the slot is past 100 ms, its value is stamped one step earlier; for
                    // example, slot 300 ms is sent at 200 ms.
                    if (m_NextRetentionTime > dt)
                    {
                        Device.A_UpdateSignalValue(m_NextRetentionTime - dt, value);
                    }
                    else
                    {
                        Device.A_UpdateSignalValue(m_NextRetentionTime, value);
                    }
                    m_NextRetentionTime += dt;
                }
            }
            else
            {
                ProcessELSSignalValue(Device);
            }
        }

        // Smooth width simulation was added here
        private double GetSimulationSignalValue(out TimeSpan RetentionTime, out bool bValid)
        {
            double value = 0.0;
            if (IsAcquiringData && !IsStandbyMode)
            {
                if (m_bUseChromatogramGenerator)
                {
                    value = m_Chromatogram.GetValue(out RetentionTime, out bValid);
                }
                else
                {
                    value = ReadDemoFile(out RetentionTime, out bValid);
                }

                value *= m_LightSourceIntensity / 100.0;    // contribution of light source Intensity
                value *= m_PMTGain;    // contribution of gain

                // Smooth width simulation
                m_AveragedSampleValue = (m_AveragedSampleValue * (m_SmoothWidth - 1) + value) / m_SmoothWidth;
                value = m_AveragedSampleValue + m_CurrentDetectorOffset;
            }
            else
            {
                // return noise only in standby mode...
                RetentionTime = (DateTime.Now - m_AcquisitionOnTime);   // return current time to keep alignment
                bValid = true;
                
                // Noise range is 0.01 in standby and 0.05 when not acquiring outside standby.
                if (IsStandbyMode)
                    m_Noise.Range = 0.01;
                else
                   m_Noise.Range = 0.05;

                value = m_Noise.GetNoise();
                value *= m_PMTGain;    // contribution of gain

                // Smooth width simulation also in standby mode
                m_AveragedSampleValue = (m_AveragedSampleValue * (m_SmoothWidth - 1) + value) / m_SmoothWidth;
                value = m_AveragedSampleValue + m_DefaultDetectorOffset;
            }

            // The shown analog voltage is clamped to 0 to 1280 and is updated only for valid
            // values.
            if (bValid)
            {
                if (value < 0.0)
                    AnalogVoltageActual = 0.0;
                else if (value > 1280.0)
                    AnalogVoltageActual = 1280.0;
                else
                    AnalogVoltageActual = value;
            }

            // Scales analog units to 24 bits, so 1280 maps to 0xFFFFFF.
            value *= 0xFFFFFF / 1280.0; // value scaling (internally, the ELS-2000 works at 24 bit)

            return value;
        }

        /// <summary>
        /// Drains up to eight buffered samples and assigns each to the next 100 ms slot, so the
        /// first sample lands at 100 ms. It then compares the local index with the device's running
        /// counter to detect lost samples or a counter restart.
        /// </summary>
        private void ProcessELSSignalValue(ELS2100Device Device)
        {
            // get all available data samples...
            int iSamplesInThisGroup = 0, iSampleCountAtBufferEnd = 0;

            if (!Communication.GetBufferedData(ref m_CommError, ref iSamplesInThisGroup, ref iSampleCountAtBufferEnd, ref m_SampleArray))
            {
                AuditMessage(AuditLevel.Emergency, "GetBufferedData returned ComError: " + m_CommError + " " + Communication.DebugMessage);
                // A failure here adds to the poll's error count and can mark the connection as
                // broken, using the same rules as UpdateFlagsAndProperties.
                if (++m_CommErrorCount >= 2)
                {
                    if (m_CommError != ComError.Err_TimeoutWhileWaitingForCommandResponse)
                        m_CommError = ComError.Err_TooManySubsequentCommunicationErrors;
                    ConnectionIsBroken = true;
                }
                return;
            }
            if (iSamplesInThisGroup == 0)
                return;

            for (int i = 0; i < iSamplesInThisGroup; ++i)
            {
                // each sample index stands for 100 ms of retention time
                var RetentionTime = new TimeSpan(0, 0, 0, 0, (m_NextSampleIndex * 100));

                int value = m_SampleArray[i];
                Device.A_UpdateSignalValue(RetentionTime, value);

                // if someone records demo data, we also have to update a file...
                WriteDemoFile(RetentionTime, value);

                ++m_NextSampleIndex;
            }

            // The next local index should be one past the device's counter, plus 65535 for each
            // counter restart.
            int ExpectedSampleIndex = iSampleCountAtBufferEnd + 1 + 65535 * m_WrapAroundCounter;

            // if the wrap around index doesn't fit, determine full expected sample count and update the counter
            // Note: The comparison heuristically checks whether the device's sample count is small and then assumes a wrap around.
            //       The heuristics is needed to deal with missing buffer values.
            if (m_NextSampleIndex != ExpectedSampleIndex && iSampleCountAtBufferEnd <= m_NumberElements)
            {
                ++m_WrapAroundCounter;
                ExpectedSampleIndex = iSampleCountAtBufferEnd + 1 + 65535 * m_WrapAroundCounter;
            }

            // if we notice that we've not been able to aquire all signal values, tell the user...
            if (m_NextSampleIndex != ExpectedSampleIndex)
            {
               AuditMessage(AuditLevel.Emergency,
                    "Resync sample index: Expected " + (m_NextSampleIndex - 1 - 65535 * m_WrapAroundCounter) + ", " +
                    "Got " + iSampleCountAtBufferEnd + ", " +
                    "SamplesInTgm " + iSamplesInThisGroup + ", " +
                    "WrapAround " + m_WrapAroundCounter);

                if (ExpectedSampleIndex - m_NextSampleIndex >= 5) // Warn only for serious data loss
                    AuditMessage(AuditLevel.Warning, string.Format(Properties.Resources.WRN_DataPointsLost, (ExpectedSampleIndex - m_NextSampleIndex)));

                m_NextSampleIndex = ExpectedSampleIndex;
            }
        }

        /// <summary>
        /// Aborts any running acquisition and drops the hardware connection; demo-read mode only
        /// reports success.
        /// </summary>
        public bool A_CommError()
        {
            if (DemoMode == DemoModeType.DemoModeRead)
                return true;

            if (IsAcquiringData)
                A_AbortAcquisition();
            // send communication error to device...
            if (!Communication.Disconnect())
                return false;
            return true;
        }

        /// <summary>
        /// Stops a running acquisition but leaves the connection open.
        /// </summary>
        public bool A_DeviceError()
        {
            if (DemoMode == DemoModeType.DemoModeRead)
                return true;

            if (IsAcquiringData)
                A_AbortAcquisition();

            return true;
        }

        /// <summary>
        /// On hardware the port must open and the keypad must lock, or the connection fails with
        /// the matching error in Event. The results of the later reads are not checked, so a failed
        /// read leaves the previous or default value, which is then reported.
        /// </summary>
        public bool A_Connect(ELS_Event Event)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                Event.FirmwareVersion = m_FirmwareVersion = "Demo";
            }
            else
            {
                if (!Communication.Connect())
                {
                    m_CommError = ComError.Err_ComPortCouldNotBeOpened;
                    AuditMessage(AuditLevel.Emergency, "Connect failed " + m_CommError + Communication.DebugMessage);
                    Event.CommunicationError = ComError.Err_ComPortCouldNotBeOpened;
                    return false;
                }
                if (!Communication.LockKeypad(ref m_CommError, true))
                {
                    AuditMessage(AuditLevel.Emergency, "Initial communication failed " + m_CommError + Communication.DebugMessage);
                    Communication.Disconnect();
                    Event.CommunicationError = ComError.Err_InitialCommunicationStringFailed;
                    return false;
                }
                if (!Communication.GetFirmwareVersion(ref m_CommError, ref m_FirmwareVersion))
                    Event.FirmwareVersion = "?";
                else
                    Event.FirmwareVersion = m_FirmwareVersion;
                // Selects the method named in the ELS-Init file before reading programmed values,
                // so the nominals reported come from that method.
                Communication.SetActiveMethod(ref m_CommError, Communication.DefaultMethodIdentifier);	// set active method to the one defined in the ELS-Init file
                Communication.GetNebulizerProgrammedTemperature(ref m_CommError, ref m_NebulizerTemperatureNominal);
                Communication.GetEvaporatorProgrammedTemperature(ref m_CommError, ref m_EvaporatorTemperatureNominal);
                Communication.GetProgrammedFlowRate(ref m_CommError, ref m_CarrierFlowNominal);
                Communication.GetPMTGain(ref m_CommError, ref m_PMTGain);
                Communication.GetSmoothWidth(ref m_CommError, ref m_SmoothWidth);
                Communication.GetLightSourceIntensity(ref m_CommError, ref m_LightSourceIntensity);
            }

            Event.NebulizerTemperatureNominal = m_NebulizerTemperatureNominal;
            Event.EvaporatorTemperatureNominal = m_EvaporatorTemperatureNominal;
            Event.CarrierFlowNominal = m_CarrierFlowNominal;
            Event.PMTGain = m_PMTGain;
            Event.SmoothWidth = m_SmoothWidth;
            Event.LightSourceIntensity = m_LightSourceIntensity;

            return true;
        }

        /// <summary>
        /// Demo-read only closes its file. Write mode closes the recording and then continues with
        /// the hardware disconnect. A failure to unlock the keypad is only logged and does not stop
        /// the disconnect.
        /// </summary>
        public bool A_Disconnect()
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                // close demo file file...
                CloseReadDemoFile();
                return true;
            }
            else if (DemoMode == DemoModeType.DemoModeWrite)
            {
                // close demo file file...
                CloseWriteDemoFile();
            }

            if (!Communication.LockKeypad(ref m_CommError, false))
                AuditMessage(AuditLevel.Emergency, "Error " + m_CommError + " during disconnect" + Communication.DebugMessage);

            if (!Communication.Disconnect())
            {
                AuditMessage(AuditLevel.Emergency, "Disconnect failed" + Communication.DebugMessage);
                return false;
            }
            return true;
        }

        public bool A_ClearDisplayError()
        {
            if (DemoMode == DemoModeType.DemoModeRead)
                return true;

            // On hardware this sends the clear command; demo-read mode has nothing to clear.
            if (!Communication.ClearError(ref m_CommError))	// clear error&key-lock
                return false;

            return true;
        }

        /// <summary>
        /// In demo mode, entering standby ramps everything toward the standby values. Leaving
        /// standby ramps toward the nominal only for ramps made active by a nonzero setpoint;
        /// others stay at 28. On hardware the command is skipped when the mode is already correct,
        /// and the cached mode changes only after the device accepts the command.
        /// </summary>
        public bool A_Standby(bool bSwitchToStandby)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                // emulate temperature and flow ramps...
                if (bSwitchToStandby == true)
                {
                    // fade down...
                    m_bStandbyMode = bSwitchToStandby;
                    m_NebulizerTemperatureRamp.SetNominalValue(m_NebulizerTemperatureStandby);
                    m_EvaporatorTemperatureRamp.SetNominalValue(m_EvaporatorTemperatureStandby);
                    m_CarrierFlowRamp.SetNominalValue(m_CarrierFlowStandby);
                }
                else
                {
                    // fade up...
                    m_bStandbyMode = bSwitchToStandby;
                    if (m_NebulizerTemperatureRamp.IsActive)
                        m_NebulizerTemperatureRamp.SetNominalValue(m_NebulizerTemperatureNominal);
                    else
                        m_NebulizerTemperatureRamp.SetNominalValue(m_NebulizerTemperatureStandby);

                    if (m_EvaporatorTemperatureRamp.IsActive)
                        m_EvaporatorTemperatureRamp.SetNominalValue(m_EvaporatorTemperatureNominal);
                    else
                        m_EvaporatorTemperatureRamp.SetNominalValue(m_EvaporatorTemperatureStandby);
                    m_CarrierFlowRamp.SetNominalValue(m_CarrierFlowNominal);
                    // Recomputed at once so the ready flag reflects whether the ramps are already
                    // inside their targets.
                    UpdateReadyFlag();
                }
                return true;
            }
            else
            {
                if (IsStandbyMode == bSwitchToStandby)
                    return true;

                if (!Communication.SetOperationalMode(ref m_CommError, bSwitchToStandby))
                    return false;
                IsStandbyMode = bSwitchToStandby;

                if (!IsStandbyMode)
                {
                    // When the system comes out of standby mode, the section SERVICE CALL is displayed.
                    // This causes the ELS200 to send the error beep to chromeleon even though the error has already been acknowldedged in chromeleon.
                    // Thus the following variable is reset to false so that error "Error_BOBtemp" is sent to the driver again if it occurs.
                    DeviceErrorCodeAcknowledged = false;
                }
            }
            return true;
        }


        /// <summary>
        /// In demo mode the gain is stored and the signal is rebaselined at once, so a gain change
        /// does not shift the displayed baseline. On hardware the new gain is only sent to the
        /// device.
        /// </summary>
        public bool A_PMTGain(double NewGain)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                m_PMTGain = NewGain;
                SimulateAutozero();
                return true;
            }
            else
            {
                if (!Communication.SetPMTGain(ref m_CommError, NewGain))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// In demo mode the percentage scales every simulated value; 100 leaves values unchanged.
        /// </summary>
        public bool A_LightSourceIntensity(int NewLightSourceIntensity)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                m_LightSourceIntensity = NewLightSourceIntensity;
                return true;
            }
            else
            {
                if (!Communication.SetLightSourceIntensity(ref m_CommError, NewLightSourceIntensity))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// In demo mode this sets the running-average width used in GetSimulationSignalValue.
        /// </summary>
        public bool A_SmoothWidth(int NewSmoothWidth)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                m_SmoothWidth = NewSmoothWidth;
                return true;
            }
            else
            {
                if (!Communication.SetSmoothWidth(ref m_CommError, NewSmoothWidth))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the shared time base for the demo reader and the simulated retention times. The
        /// acquiring flag is set before the steps that can fail. Demo mode restarts the
        /// chromatogram and reopens the replay file; hardware mode empties the device buffer,
        /// starts a new recording in write mode and resets the sample and restart counters.
        /// </summary>
        public bool A_AcquisitionOn()
        {
            IsAcquiringData = true;
            m_LastDemoFileRetentionTime = m_AcquisitionOnTime = DateTime.Now;
            m_LastDemoFileValue = m_DefaultDetectorOffset;
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                m_Chromatogram.Start();
                if (!OpenReadDemoFile())
                {
                    return false;
                }
                m_NextRetentionTime = new TimeSpan(0);
            }
            else
            {
                if (!Communication.ResetBuffer(ref m_CommError))
                    return false;

                if (DemoMode == DemoModeType.DemoModeWrite)
                {
                    if (!OpenWriteDemoFile())
                        return false;
                }

                m_NextSampleIndex = 1;
                m_WrapAroundCounter = 0;
            }

            return true;
        }

        /// <summary>
        /// Acquisition keeps running until A_DataFinished or A_AbortAcquisition clears the flag.
        /// </summary>
        public bool A_AcquisitionOff()
        {
            return true;
        }

        /// <summary>
        /// Each close call returns early when its mode or file does not apply, so calling both is
        /// harmless.
        /// </summary>
        public bool A_DataFinished()
        {
            IsAcquiringData = false;
            // close demo file file...
            CloseWriteDemoFile();
            CloseReadDemoFile();
            return true;
        }

        public bool A_AbortAcquisition()
        {
            IsAcquiringData = false;
            // close demo file file...
            CloseWriteDemoFile();
            CloseReadDemoFile();
            return true;
        }

        /// <summary>
        /// In demo mode a setpoint of 0 deactivates the ramp and parks it at the 28 °C standby
        /// value; any other value activates it. On hardware the value is only sent to the device.
        /// </summary>
        public bool A_NebulizerTemperatureNominal(int NewNebulizerTemperatureNominal)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                if (NewNebulizerTemperatureNominal == 0)
                {
                    m_NebulizerTemperatureRamp.IsActive = false;
                    m_NebulizerTemperatureNominal = (int)m_NebulizerTemperatureStandby;
                }
                else
                {
                    m_NebulizerTemperatureRamp.IsActive = true;
                    m_NebulizerTemperatureNominal = NewNebulizerTemperatureNominal;
                }
                m_NebulizerTemperatureRamp.SetNominalValue(m_NebulizerTemperatureNominal);
                return true;
            }
            else
            {
                if (!Communication.SetNebulizerTemperature(ref m_CommError, NewNebulizerTemperatureNominal))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same rules as the nebulizer: 0 parks the evaporator ramp at standby, any other value
        /// activates it.
        /// </summary>
        public bool A_EvaporatorTemperatureNominal(int NewEvaporatorTemperatureNominal)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                if (NewEvaporatorTemperatureNominal == 0)
                {
                    m_EvaporatorTemperatureRamp.IsActive = false;
                    m_EvaporatorTemperatureNominal = (int)m_EvaporatorTemperatureStandby;
                }
                else
                {
                    m_EvaporatorTemperatureRamp.IsActive = true;
                    m_EvaporatorTemperatureNominal = NewEvaporatorTemperatureNominal;
                }
                m_EvaporatorTemperatureRamp.SetNominalValue(m_EvaporatorTemperatureNominal);
                return true;
            }
            else
            {
                if (!Communication.SetEvaporatorTemperature(ref m_CommError, NewEvaporatorTemperatureNominal))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// In demo mode this also becomes the target that A_Standby restores when leaving standby.
        /// </summary>
        public bool A_CarrierFlowNominal(double NewCarrierFlow)
        {
            if (DemoMode == DemoModeType.DemoModeRead)
            {
                m_CarrierFlowNominal = NewCarrierFlow;
                m_CarrierFlowRamp.SetNominalValue(NewCarrierFlow);
                return true;
            }
            else
            {
                if (!Communication.SetGasFlowRate(ref m_CommError, NewCarrierFlow))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// When an autozero is already running, nothing is started and only the reentrancy flag in
        /// Event is set. Demo mode starts the 2-second window, and the edge is then detected by the
        /// next poll. On hardware the command is sent and the rising edge is flagged immediately.
        /// </summary>
        public bool A_Autozero(ELS_Event Event)
        {
            Event.AutozeroReentrancy = false;

            if (AutozeroActive)
            {
                Event.AutozeroReentrancy = true;
                return true;
            }

            if (DemoMode == DemoModeType.DemoModeRead)
            {
                AutozeroActive = true;
                return true;
            }
            else
            {
                if (!Communication.Autozero(ref m_CommError))
                    return false;
                AutozeroActive = true;
                UpdateAutozeroFlag();
            }

            return true;
        }

    }
}
