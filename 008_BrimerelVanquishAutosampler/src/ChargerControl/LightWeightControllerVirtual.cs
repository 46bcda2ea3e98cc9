/*
 * Simulates the controller interface in memory, so the charger logic can run without hardware.
 * Motion commands only load a tick countdown, and each Status call uses up one tick; when the
 * countdown hits zero, a pending grip toggle flips the held-rack state. Inventory and location
 * queries walk fixed arrays through cursors that must be rewound first, and each array ends in an
 * entry with an empty name that marks its end. Every TCStatus call advances a noisy temperature
 * and humidity model by one step, so readings change with how often they are polled.
 */
using System;

using Brimerel.Automation.Motion.Devices.ThermotorTransportLayer;
using Brimerel.Automation.Motion.Devices.LightweightControllerClient;
using Brimerel.Automation.Motion.Devices.Common;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
    /// <summary>
    /// This class is the method stub for a LightWeightController virtual class.
    /// </summary>
    class LightWeightControllerVirtual : ILightWeightController
    {
        private const ushort MajorVersionNumber = 1;
        private const ushort MinorVersionNumber = 0;
        private const string FwBuildDay = "(virtual)";

        /// <summary>
        /// This is a read cursor into m_InvPositions. InventoryRewind resets it to 0, and
        /// InventoryNext reads at it and then advances it, but never past the last index.
        /// </summary>
        private int m_invIndex = 0; //Needed for the inventory-functionality, tied to the inventory positions below
        /// <summary>
        /// The final entry has an empty name and acts as the end marker. Because the cursor stops
        /// on it, a caller that keeps reading past the real nests gets this empty entry again and
        /// again.
        /// </summary>
        private InventoryPosition[] m_InvPositions = new InventoryPosition[] { //Definitions of virtual sample hotel
            new InventoryPosition("A[1]",true,(short)102, "My MT384 Rack 01"),
            new InventoryPosition("A[2]",true,(short)102, "My MT384 02"),
            new InventoryPosition("A[3]",true,(short)102, "My MT384 03"),
            new InventoryPosition("A[4]",true,(short)0, "My Unknown Rack"),
            new InventoryPosition("A[5]",true,(short)2, ""),
            new InventoryPosition("A[6]",true,(short)2, ""),
            new InventoryPosition("A[7]",true,(short)6, ""),
            new InventoryPosition("A[8]",true,(short)6, ""),
            new InventoryPosition("A[9]",false,(short)0, ""), new InventoryPosition("",false,(short)0, "")
		};

        //Argh, so much is style-dependent now, even I only use a single, static location.           
        int m_locIndex = 0;
        /// <summary>
        /// A plain record for one simulated location: a name, raw flag bits that LocationGet casts
        /// to LocationFlags, and four axis values.
        /// </summary>
        internal class ChargerLocSimDB
        {
            internal ChargerLocSimDB(string name, int flags, float pos0, float pos1, float pos2, float pos3)
            {
                m_name = name;
                m_flags = flags;
                m_pos0 = pos0;
                m_pos1 = pos1;
                m_pos2 = pos2;
                m_pos3 = pos3;
            }
            internal string m_name;
            internal int m_flags;
            internal float m_pos0, m_pos1, m_pos2, m_pos3;
        };

        //Sim locations from style "container FetchAndPlace, safety capable"
        ChargerLocSimDB[] m_chargerLocationDB = new ChargerLocSimDB[]
        {
            //==> In the face of LocDB driven style, I only support a single location.
            //    We deduce coordinates from axis1 measurement and the MT384 rack constants
            new ChargerLocSimDB("A[1]", 0x9, 0.1f, 10.89f, 30.21f, 0),
            new ChargerLocSimDB("A[1].safe", 0x23, 0.1f, 10.89f, -2f, 0f),
            new ChargerLocSimDB("A.id", 0x3, -15.0f, 0f, -2f, 0f),
            new ChargerLocSimDB("A.top", 0x1, 0.2f, 472.9f, 30.0f, 0f),
            new ChargerLocSimDB("A.top.safe", 0x23, 0.2f, 472.9f, -2f, 0),
            //==> There will be another postion ("V"/"V.safe"), because the system integrator misuses LocDB for a darkroom explicitly.
            new ChargerLocSimDB("V", 0x41, 90.868f, 229.5f, 75.9f, 0), //75.9f is fixed for now, minimal clearance
            new ChargerLocSimDB("V.safe", 0x63, 90.868f, 229.5f, -2f, 0),
            new ChargerLocSimDB( "homeSafe", 0x3, 90.0f, 250f, -2f, 0 ),
            new ChargerLocSimDB( "safe", 0x3, 90.0f, 250f, -2f, 0 ),
            new ChargerLocSimDB("", 0, 0, 0, 0, 0)
        };
           
        /// <summary>
        /// Counts the Status calls left before the move is reported as finished. Get and Put load
        /// 25, MoveTo and Retract load 15, and Transfer loads 60.
        /// </summary>
        private int m_InMoveDelay = 0;        //0=stationary, more=in a move

        //Back to actual class variables
        private bool m_bEnable = false;                             //Tempchanger status
        /// <summary>
        /// Status adds the MotorPowerOn status flag only while this is true. Halt and
        /// MotorPower(false) clear it, and MotorPower(true) sets it again.
        /// </summary>
        private bool m_bIsPowered = true;                           //Initially switched on, took status from real board
        private string m_locationName = string.Empty;
        /// <summary>
        /// m_grappedRack is the simulated holding state. m_toggleRack asks Status to invert that
        /// state on the tick that ends the current move.
        /// </summary>
        private bool m_grappedRack = false, m_toggleRack = false;

        /// <summary>
        /// PositionGet returns these values and m_locationName as they are. Nothing in this class
        /// assigns them, so callers get 0 for each axis and an empty location name.
        /// </summary>
        private float m_j0, m_j1, m_j2, m_j3;                       //Current joint positions, arbitrary simulated values

        /// <summary>
        /// The seed is the current second, so there can be only 60 different noise sequences, and
        /// two instances created within the same second produce identical readings.
        /// </summary>
        private System.Random m_rand = new System.Random(DateTime.Now.Second);
        //Tempchanger simulation - begin
        private double m_nominal = 25.0;
        /// <summary>
        /// This is the simulated temperature. TCStatus pulls it toward m_nominal while the
        /// controller is enabled, and toward 25 while it is disabled.
        /// </summary>
        private double m_actual = 25.0;
        private double m_minTemp = 25.0;
        private double m_maxTemp = 25.0;
        private double m_humidity = 50.0;
        /// <summary>
        /// The half-width of the at-setpoint band. With the default of 2 and a setpoint of 25, any
        /// value from 23 up to but not including 27 counts as at setpoint.
        /// </summary>
        private double m_deltaThreshold = 2.0;
        //Tempchanger simulation - end

        //Userdata
        private UInt32[] m_userData = new UInt32[32];

        //Lighting mode
        LightweightController.LightingMode m_lightMode = LightweightController.LightingMode.Vivid;

        #region Constructor
        internal LightWeightControllerVirtual()
        {
        }
        #endregion Constructor

        #region ILightWeightController Members

        public ulong Address
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// The getter throws, but the setter accepts a transport and ignores it. Code that only
        /// assigns a transport therefore works against this class.
        /// </summary>
        public ITransportLayer MessageTransport
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
            }
        }

        public void AxisNameGet(ushort axisNumber, out string name)
        {
            throw new System.NotImplementedException();
        }

        public void BCRNextRead(out bool valid, out string result)
        {
            throw new System.NotImplementedException();
        }

        public void BCRReset()
        {
            throw new System.NotImplementedException();
        }

        public void BCRStatus(out bool attached, out bool busy, out ushort readsAvailable)
        {
            throw new System.NotImplementedException();
        }

        public void BCRTriggerRead()
        {
            throw new System.NotImplementedException();
        }

        public void BootLoader(uint magic)
        {
            throw new System.NotImplementedException();
        }

        public void CalibrateAxis(short axisNumber)
        {
            throw new System.NotImplementedException();
        }

        public void ConfigDefault()
        {
            throw new System.NotImplementedException();
        }

        public void ConfigLoad()
        {
            throw new System.NotImplementedException();
        }

        public void ConfigSave()
        {
            throw new System.NotImplementedException();
        }

        public void Delay(short milliseconds)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Clears a pending toggle and marks the rack as not held. A move that is already counting
        /// down goes on running, but it will no longer flip the grip state when it ends.
        /// </summary>
        public void ErrorClear() {
            m_toggleRack = false;
            m_grappedRack = false;
        }

        /// <summary>
        /// Reports error code 0 with an empty context, whatever happened before.
        /// </summary>
        public void ErrorGet(out short code, out string context)
        {
            code = 0;
            context = "";
        }

        /// <summary>
        /// The source is ignored. After 25 more Status calls the held-rack state inverts, so a Get
        /// made while no rack is held ends with a rack held.
        /// </summary>
        public void Get(string source)
        {
            m_toggleRack = true;
            m_InMoveDelay = 25; //about 3.8 sec   (fastest move...with coarse ticks)
        }

        public void Grip(bool close, bool highLift)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Only clears the power state. m_InMoveDelay keeps counting down, so Status still reports
        /// motion for the remaining ticks, but without the MotorPowerOn status flag.
        /// </summary>
        public void Halt()
        {
            //This should halt the charger arm as long as it's still moving.
            // More what we currently need: we must be sure that the m_InMoveDelay is overruled to 'inactive' in the Status(), when powering off

            m_bIsPowered = false;
        }

        public void Home()
        {
        }

        public void HomeAxis(short axisNumber)
        {
        }

        public void Id(out string idString)
        {
            idString = "demo";
        }

        public void InputsGet(out ushort inState)
        {
            inState = 0; // Lock? Durr open?
        }

        /// <summary>
        /// Returns the entry under the cursor, then advances it. After InventoryRewind, calls 1 to
        /// 9 return A[1] to A[9], and call 10 returns the empty-name entry. The cursor then stays
        /// at index 9, so call 11 and every later call return that same empty entry.
        /// </summary>
        public void InventoryNext(out string nestName, out bool objectPresent, out short formFactor, out string barcode)
        {
            nestName = m_InvPositions[m_invIndex].Name;
            objectPresent = m_InvPositions[m_invIndex].Occupied;
            formFactor = m_InvPositions[m_invIndex].FormFactor;
            barcode = m_InvPositions[m_invIndex].Barcode;

            if (m_invIndex < m_InvPositions.Length - 1) m_invIndex++;
        }

        public void InventoryRewind()
        {
            m_invIndex = 0;
        }

        public void InventoryTrigger()
        {

        }

        public void KeyGetNext(out string name)
        {
            throw new System.NotImplementedException();
        }

        public void KeyRewind()
        {
        }

        public void LightingModeGet(out LightweightController.LightingMode mode)
        {
            mode = m_lightMode;
        }

        public void LightingModeSet(LightweightController.LightingMode mode)
        {
            m_lightMode = mode;
        }

        public void LocationDelete(string name)
        {
        }

        public void LocationDeleteAll()
        {
        }

        /// <summary>
        /// Scans the table in order until it reaches the empty-name entry. A match is a
        /// culture-sensitive CompareTo result of 0, and the first match wins. For example, "V.safe"
        /// yields flags 0x63 with axes 90.868, 229.5, -2 and 0. An unknown name, or null, finds no
        /// match and leaves flags at None and every axis at 0.
        /// </summary>
        public void LocationGet(string name, out LightweightController.LocationFlags flags, out float axis0, out float axis1, out float axis2, out float axis3)
        {
            flags = LightweightController.LocationFlags.None;       //6 (Autosampler ressort not visible) would be unknown type
            axis0 = 0;
            axis1 = 0;
            axis2 = 0;
            axis3 = 0;
            int i = 0;
            // The loop has no length check and relies on the empty-name entry to stop it. Removing
            // that last entry would let the index run past the end of the array.
            while (m_chargerLocationDB[i].m_name != "")
            {
                if (m_chargerLocationDB[i].m_name.CompareTo(name) == 0)
                {
                    flags = (LightweightController.LocationFlags) m_chargerLocationDB[i].m_flags;
                    axis0 = m_chargerLocationDB[i].m_pos0;
                    axis1 = m_chargerLocationDB[i].m_pos1;
                    axis2 = m_chargerLocationDB[i].m_pos2;
                    axis3 = m_chargerLocationDB[i].m_pos3;
                    break;
                }
                i++;
            }
        }

        public void LocationPut(string name, LightweightController.LocationFlags flags, float axis0, float axis1, float axis2, float axis3)
        {
            throw new System.NotImplementedException();
        }

        public void LocationRename(string name, string newName)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Uses the same cursor pattern as InventoryNext. After LocDBRewind, ten calls return the
        /// nine location names and then an empty string, and every call after that returns the
        /// empty string as well.
        /// </summary>
        public void LocDBGetNext(out string name)
        {
            name = m_chargerLocationDB[m_locIndex].m_name;
            if (m_locIndex < (m_chargerLocationDB.Length - 1)) m_locIndex++;          // Stay on the terminating empty name at the end of the array
        }

        public void LocDBLoad()
        {
            throw new System.NotImplementedException();
        }

        public void LocDBReinterpolate()
        {
            throw new System.NotImplementedException();
        }

        public void LocDBRewind()
        {
            m_locIndex = 0;
        }

        public void LocDBSave()
        {
            throw new System.NotImplementedException();
        }

        public void LocDBStatus(out bool modified, out ushort nEntries, out ushort nFree)
        {
            throw new System.NotImplementedException();
        }

        public void LogErase()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The log is empty: the first read answers INVALID, the end of the log, with no continuation parts.
        /// </summary>
        public void LogMessageGet(out LightweightController.LogMessageType messageType, out uint timestamp, out bool multipart, out string result)
        {
            messageType = LightweightController.LogMessageType.INVALID;
            timestamp = 0;
            multipart = false;
            result = string.Empty;
        }

        public void LogMessageGetMore(out bool multipart, out string result)
        {
            throw new System.NotImplementedException();
        }

        public void LogSeek(LightweightController.LogPositionType whence)
        {
        }

        public void MLModuleState(out float boardTemperature, out float voltage, out float motorVoltage, out bool fuseOk, out bool hubAttached)
        {
            throw new System.NotImplementedException();
        }

        public void MLSetPowerRelay(bool on)
        {
            throw new System.NotImplementedException();
        }

        public void MLStatus(out bool isEStopReady, out bool isMasterMotorPowerOn, out bool isLivemanInUse, out bool isMPRelayOn, out float motorVoltage)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// This is the only method that sets the power state back to on after Halt.
        /// </summary>
        public void MotorPower(bool on)
        {
            m_bIsPowered = on;
        }

        public void MoveAbsolute(float velocity, float acceleration, float axis0, float axis1, float axis2, float axis3)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Velocity, acceleration and destination are ignored. The method only loads 15 ticks and
        /// never sets m_toggleRack, so the grip state is unchanged when the move ends.
        /// </summary>
        public void MoveTo(float velocity, float acceleration, string destination)
        {
            m_InMoveDelay = 15; //about 2.2 sec, (close distance over simulated latency of comm stack)             
        }

        public void Options(out string list)
        {
            throw new System.NotImplementedException();
        }

        public void OutputsGet(out ushort outState)
        {
            throw new System.NotImplementedException();
        }

        public void OutputsSet(ushort outMask, ushort outBits)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The commanded flag makes no difference; the same stored values are returned either way.
        /// </summary>
        public void PositionGet(bool commanded, out float j0, out float j1, out float j2, out float j3, out string locationName)
        {
            j0 = m_j0;
            j1 = m_j1;
            j2 = m_j2;
            j3 = m_j3;

            locationName = m_locationName;
        }

        public void Protocol(out ushort protocol, out ushort minProtocol)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Behaves like Get: the destination is ignored, 25 ticks are loaded, and the grip state
        /// flips at the end. A Put made while a rack is held therefore ends with no rack held.
        /// </summary>
        public void Put(string destination)
        {
            m_InMoveDelay = 25; //about 3.8 sec   (fastest move...with coarse ticks)
            m_toggleRack = true;
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Loads 15 ticks without a grip toggle, so it is reported as motion only.
        /// </summary>
        public void Retract()
        {
            m_InMoveDelay = 15;
        }

        public void SerialNumberGet(out string serialNumber)
        {
            serialNumber = "123456V";
        }

        public void SerialNumberSet(string serialNumber)
        {
            throw new System.NotImplementedException();
        }

        public void SetAxisPosition(short axisNumber, float position)
        {
            throw new System.NotImplementedException();
        }

        public void SettingGet(string key, out float value)
        {
            throw new System.NotImplementedException();
        }

        public void SettingInfo(string key, out bool isInt, out float minValue, out float maxValue)
        {
            throw new System.NotImplementedException();
        }

        public void SettingSet(string key, float value)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Each call uses up one tick of m_InMoveDelay. For example, after Get with no rack held,
        /// calls 1 to 25 take the moving branch; on call 25 the countdown reaches 0, the grip flips
        /// to held, and the elbow and finger flags appear in that same reply. Call 26 takes the
        /// idle branch, which reports LearnMode and never adds the grip flags, even though a rack
        /// is now held.
        /// </summary>
        public void Status(out LightweightController.MoverStateSummary summary, out LightweightController.MoverStatusFlags statusFlags)
        {
            //By default, we return a battery-powered charger in learn mode.
            //	This underpins an shallow state-machine to cope for calls of type PositionGet, without further pipe-sitting
            //13.6.2017 but,...in case of halting during moveTo, there's also a thing like a power-on-delay, which needs to be bypassed.

            summary = LightweightController.MoverStateSummary.LearnMode;
            if (m_InMoveDelay > 0)
            {
                //We are - though in a shallow sense - in motion...
                statusFlags = LightweightController.MoverStatusFlags.MoveComplete;  // dito
                summary = LightweightController.MoverStateSummary.MotorPowerOn;     // =moving...TruthSimple (see definition of summary as flag combination mask)
                m_InMoveDelay--;
                // The toggle is cleared as it is used, so a single move flips the grip state at
                // most once.
                if (m_InMoveDelay == 0 && m_toggleRack)
                {
                    m_toggleRack = false;
                    m_grappedRack = !m_grappedRack;
                }

                // The grip flags appear only while a move is running. A caller that has to see the
                // held rack must poll during the move.
                if (m_grappedRack)
                {
                    //Upper arm and finger
                    statusFlags |= LightweightController.MoverStatusFlags.CarrMvElbowDetected | LightweightController.MoverStatusFlags.FingerSensorBlocked;
                }
            }
            else
            {
                summary = LightweightController.MoverStateSummary.LearnMode;
                // The idle branch replaces the flags outright instead of adding to them. The two
                // lines that follow then add the flags shared by both branches.
                statusFlags = LightweightController.MoverStatusFlags.KeySw | LightweightController.MoverStatusFlags.PowerOnReset | LightweightController.MoverStatusFlags.LocEngaged;
            }
            statusFlags |= LightweightController.MoverStatusFlags.ConnToTemperatureController; //For now, hardwired 'on'
            // This checks the power state (m_bIsPowered), not the summary. After Halt, a move that
            // is still counting down reports MotorPowerOn as its summary while this status flag
            // stays clear.
            if (m_bIsPowered) statusFlags |= LightweightController.MoverStatusFlags.MotorPowerOn;
        }

        public void TCAllowableDeltaGet(out float allowableDelta)
        {
            allowableDelta = (float) m_deltaThreshold;
        }

        public void TCAllowableDeltaSet(float allowableDelta)
        {
            m_deltaThreshold = allowableDelta;
        }

        public void TCEnable(bool enable)
        {
            m_bEnable = enable;
        }

        public void TCErrorClear()
        {
        }

        public void TCLogErase()
        {
        }

        public void TCLogMessageGet(out LightweightController.LogMessageType messageType, out uint timestamp, out bool multipart, out string result)
        {
            messageType = LightweightController.LogMessageType.INFO;
            timestamp = 0;
            multipart = false;
            result = string.Empty;
        }

        public void TCLogMessageGetMore(out bool multipart, out string result)
        {
            multipart = false;
            result = string.Empty;
        }

        public void TCLogSeek(LightweightController.LogPositionType whence)
        {
        }

        /// <summary>
        /// Collapses both extremes onto the current reading. Later TCStatus calls widen them again
        /// as the value drifts.
        /// </summary>
        public void TCMinMaxReset()
        {
            m_minTemp = m_actual;
            m_maxTemp = m_actual;
        }

        public void TCSetpointGet(out float setpoint)
        {
            setpoint = (float) m_nominal;
        }

        public void TCSetpointSet(float setpoint)
        {
            m_nominal = setpoint;
        }

        /// <summary>
        /// The flags describe the temperature before this call's simulation step, and the
        /// temperature outputs describe the value after it. For example, starting at 25 with
        /// setpoint 35 and the controller enabled, the gap of 10 is at least 2, so PltrBelowrange
        /// is reported. The temperature then moves by 10/20 plus noise to about 25.5, within 0.025.
        /// </summary>
        public void TCStatus(out LightweightController.TCStatusFlags statusFlags, out LightweightController.TCErrorFlags errorFlags, out float temperature, out float humidity, out float minTemperature, out float maxTemperature)
        {
            double value = m_rand.NextDouble();
            double randomNoise = m_rand.NextDouble();

            //Humidity drifts like the ASCII code in the LCM does.
            if (m_humidity > 80)
                m_humidity -= randomNoise * 0.1;
            else if (m_humidity < 20)
                m_humidity += randomNoise * 0.1;
            else
                m_humidity += (randomNoise - 0.5) * 0.05;

            // While disabled, the same one-twentieth-per-call relaxation pulls the temperature
            // toward 25 instead of toward the setpoint, and the flags report PltrAtSetpoint
            // whatever the temperature is.
            if (m_bEnable)
            {
                statusFlags = LightweightController.TCStatusFlags.PltrOn;

                if (System.Math.Abs(m_actual - m_nominal) < m_deltaThreshold)
                    statusFlags |= LightweightController.TCStatusFlags.PltrAtSetpoint;
                else if (m_actual < m_nominal)
                    statusFlags |= LightweightController.TCStatusFlags.PltrBelowrange;
                else
                    statusFlags |= LightweightController.TCStatusFlags.PltrAboveRange;

                //Simulates slow convergence to set-point
                m_actual -= ((m_actual - m_nominal) / 20.0) + ((value - 0.5) * 0.05);
            }
            else
            {
                //Charger off, set status to clean state.
                statusFlags = LightweightController.TCStatusFlags.PltrAtSetpoint;
                m_actual -= ((m_actual - 25) / 20.0) + ((value - 0.5) * 0.05); //Tuned experimentally..heat kept in charger,..for few minutes at least, in Vivid mode, ambient is more like a dropping effect with a half-life of ~2-5 min.
            }

            statusFlags |= LightweightController.TCStatusFlags.OpEmpty | LightweightController.TCStatusFlags.WaterEmpty | LightweightController.TCStatusFlags.Door; //Always OK in virtual mode

            // The extremes are updated after the step, so the values reported for this call are
            // already included in them.
            if (m_maxTemp < m_actual)
                m_maxTemp = m_actual;
            if (m_minTemp > m_actual)
                m_minTemp = m_actual;

            //Passthrough accumulators
            errorFlags = LightweightController.TCErrorFlags.None;
            temperature = (float)m_actual;
            humidity = (float)m_humidity;
            minTemperature = (float)m_minTemp;
            maxTemperature = (float)m_maxTemp;
        }

        /// <summary>
        /// Forces the state to held and requests a toggle. During the 60 ticks the grip flags are
        /// reported, and on the last tick the state flips to not held, so every Transfer ends with
        /// the rack released.
        /// </summary>
        public void Transfer(string source, string destination)
        {
            m_grappedRack = true; //Transfer can only invoked if we have a rack, right away, else we 'vision' our locations.
            m_toggleRack = true;
            m_InMoveDelay = 60; //about 9 sec, (path: cant to tray then heater)
        }

        /// <summary>
        /// Valid indexes are 0 to 31, and 32 or more throws. The values live only in this instance,
        /// because UserDataLoad and UserDataSave do nothing.
        /// </summary>
        public void UserDataGet(ushort n, out uint value)
        {
            if (n < m_userData.Length)
                value = m_userData[n];
            else
                throw new System.IndexOutOfRangeException("m_userData just has 32 entries");
        }

        public void UserDataInfo(out ushort nEntries)
        {
            nEntries = (ushort)m_userData.Length;
        }

        public void UserDataLoad()
        {
        }

        public void UserDataSave()
        {
        }

        public void UserDataSet(ushort n, uint value)
        {
            if (n < m_userData.Length)
                m_userData[n] = value;
            else
                throw new System.IndexOutOfRangeException("m_userData just has 32 entries");
        }

        /// <summary>
        /// Returns fixed values: 1, 0 and the marker text "(virtual)".
        /// </summary>
        public void Version(out ushort major, out ushort minor, out string buildDate)
        {
            major = MajorVersionNumber;
            minor = MinorVersionNumber;
            buildDate = FwBuildDay;
        }

        #endregion ILightWeightController Members
    }
}
