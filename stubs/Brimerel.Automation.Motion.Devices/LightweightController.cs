// Stand-in for the rack charger vendor's lightweight motion controller: the commands the charger driver sends. This machine
// has no charger on a serial port: every command fails as a controller that does not answer (the driver's own
// LightWeightControllerVirtual serves when no charger port is configured).
using System;
using Brimerel.Automation.Motion.Devices.Common;

namespace Brimerel.Automation.Motion.Devices.LightweightControllerClient
{
    /// <summary>The controller reports an error of a command.</summary>
    public class LightweightControllerException : Exception
    {
        public LightweightControllerException(string message)
            : base(message)
        {
        }
    }

    public class LightweightController
    {
        public enum LightingMode
        {
            Vivid,
        }

        [Flags]
        public enum LocationFlags
        {
            None = 0,
        }

        public enum LogMessageType
        {
            INVALID,
            INFO,
        }

        public enum LogPositionType
        {
            ALL,
            PowerUp,
        }

        public enum ModuleErrorCodes
        {
            NoError,
            LIMSW_DECEL,
            LIMSW_IMDIATE,
            LIMSW_OPPOSITE,
            LIMSW_UNEXPECT,
        }

        public enum MoverStateSummary
        {
            LearnMode,
            MotorPowerOn,
        }

        [Flags]
        public enum MoverStatusFlags
        {
            None = 0,
            CarrMvElbowDetected = 0x1,
            ConnToTemperatureController = 0x2,
            FingerSensorBlocked = 0x4,
            IsAtSafePos = 0x8,
            IsAvailable = 0x10,
            IsHomed = 0x20,
            IsIdle = 0x40,
            IsInErrorState = 0x80,
            IsPlateInGripper = 0x100,
            IsServoOn = 0x200,
            KeySw = 0x400,
            LocEngaged = 0x800,
            MotorPowerOn = 0x1000,
            MoveComplete = 0x2000,
            PowerOnReset = 0x4000,
        }

        [Flags]
        public enum TCErrorFlags
        {
            None = 0,
            AMBIENTOVERTEMP = 0x1,
            AMBIENTUNDERTEMP = 0x2,
            CABINETOVERTEMP = 0x4,
            CABINETUNDERTEMP = 0x8,
            EXCESSIVEGRADIENT = 0x10,
            FANFAILURE = 0x20,
            HEATSINKOVERTEMP = 0x40,
            HEATSINKUNDERTEMP = 0x80,
            INTERNALERROR = 0x100,
            SENSORFAILURE = 0x200,
            SHUTDOWN = 0x400,
            TECCURRENTERROR = 0x800,
            VOLTAGEERROR = 0x1000,
        }

        [Flags]
        public enum TCStatusFlags
        {
            None = 0,
            ATSETPOINTTEMP = 0x1,
            COOLING = 0x2,
            DOORCLOSED = 0x4,
            DOORPRESENT = 0x8,
            Door = 0x10,
            ERROR = 0x20,
            HEATING = 0x40,
            OpEmpty = 0x80,
            PltrAboveRange = 0x100,
            PltrAtSetpoint = 0x200,
            PltrBelowrange = 0x400,
            PltrOn = 0x800,
            SETPOINTTEMPERATUREMODE = 0x1000,
            WaterEmpty = 0x2000,
        }

        public LightweightController()
        {
        }

        /// <summary>
        /// The transport is only stored: nothing in this stub opens it, writes to it or reads from
        /// it.
        /// </summary>
        public LightweightController(ITransportLayer messageTransport)
        {
            MessageTransport = messageTransport;
        }

        public ulong Address { get; set; }
        public ITransportLayer MessageTransport { get; set; }

        /// <summary>
        /// Each command method of this stub throws the exception built here at once, before using
        /// MessageTransport or Address, so no out or ref argument is ever set and no command
        /// reaches the charger, unlike the vendor's controller, which sends each command over its
        /// transport.
        /// </summary>
        private static TimeoutException NoAnswer(string command)
        {
            return new TimeoutException("The charger controller does not answer " + command + ".");
        }

        public void Id(out string idString)
        {
            throw NoAnswer("Id");
        }

        public void Version(out ushort major, out ushort minor, out string buildDate)
        {
            throw NoAnswer("Version");
        }

        public void SerialNumberGet(out string serialNumber)
        {
            throw NoAnswer("SerialNumberGet");
        }

        public void SerialNumberSet(string serialNumber)
        {
            throw NoAnswer("SerialNumberSet");
        }

        public void Protocol(out ushort protocol, out ushort minProtocol)
        {
            throw NoAnswer("Protocol");
        }

        public void InputsGet(out UInt16 inState)
        {
            throw NoAnswer("InputsGet");
        }

        public void OutputsGet(out UInt16 outState)
        {
            throw NoAnswer("OutputsGet");
        }

        public void OutputsSet(UInt16 outMask, UInt16 outBits)
        {
            throw NoAnswer("OutputsSet");
        }

        public void PositionGet(bool commanded, out float j0, out float j1, out float j2, out float j3, out string locationName)
        {
            throw NoAnswer("PositionGet");
        }

        public void Status(ref LightweightController.MoverStateSummary summary, ref LightweightController.MoverStatusFlags statusFlags)
        {
            throw NoAnswer("Status");
        }

        public void Get(string source)
        {
            throw NoAnswer("Get");
        }

        public void Put(string destination)
        {
            throw NoAnswer("Put");
        }

        public void Transfer(string source, string destination)
        {
            throw NoAnswer("Transfer");
        }

        public void InventoryNext(out string nestName, out bool objectPresent, out short formFactor, out string barcode)
        {
            throw NoAnswer("InventoryNext");
        }

        public void InventoryRewind()
        {
            throw NoAnswer("InventoryRewind");
        }

        public void InventoryTrigger()
        {
            throw NoAnswer("InventoryTrigger");
        }

        public void SetAxisPosition(short axisNumber, float position)
        {
            throw NoAnswer("SetAxisPosition");
        }

        public void Grip(bool close, bool highLift)
        {
            throw NoAnswer("Grip");
        }

        public void MoveTo(float velocity, float acceleration, string destination)
        {
            throw NoAnswer("MoveTo");
        }

        public void MoveAbsolute(float velocity, float acceleration, float axis0, float axis1, float axis2, float axis3)
        {
            throw NoAnswer("MoveAbsolute");
        }

        public void Retract()
        {
            throw NoAnswer("Retract");
        }

        public void Halt()
        {
            throw NoAnswer("Halt");
        }

        public void Home()
        {
            throw NoAnswer("Home");
        }

        public void HomeAxis(short axisNumber)
        {
            throw NoAnswer("HomeAxis");
        }

        public void CalibrateAxis(short axisNumber)
        {
            throw NoAnswer("CalibrateAxis");
        }

        public void AxisNameGet(UInt16 axisNumber, out string name)
        {
            throw NoAnswer("AxisNameGet");
        }

        public void ErrorGet(out short code, out string context)
        {
            throw NoAnswer("ErrorGet");
        }

        public void ErrorClear()
        {
            throw NoAnswer("ErrorClear");
        }

        public void BCRStatus(out bool attached, out bool busy, out UInt16 readsAvailable)
        {
            throw NoAnswer("BCRStatus");
        }

        public void BCRNextRead(out bool valid, out string result)
        {
            throw NoAnswer("BCRNextRead");
        }

        public void BCRTriggerRead()
        {
            throw NoAnswer("BCRTriggerRead");
        }

        public void BCRReset()
        {
            throw NoAnswer("BCRReset");
        }

        public void SettingGet(string key, out float value)
        {
            throw NoAnswer("SettingGet");
        }

        public void SettingInfo(string key, out bool isInt, out float minValue, out float maxValue)
        {
            throw NoAnswer("SettingInfo");
        }

        public void SettingSet(string key, float value)
        {
            throw NoAnswer("SettingSet");
        }

        public void KeyRewind()
        {
            throw NoAnswer("KeyRewind");
        }

        public void KeyGetNext(out string name)
        {
            throw NoAnswer("KeyGetNext");
        }

        public void LocDBStatus(out bool modified, out UInt16 nEntries, out UInt16 nFree)
        {
            throw NoAnswer("LocDBStatus");
        }

        public void LocDBLoad()
        {
            throw NoAnswer("LocDBLoad");
        }

        public void LocDBSave()
        {
            throw NoAnswer("LocDBSave");
        }

        public void LocDBReinterpolate()
        {
            throw NoAnswer("LocDBReinterpolate");
        }

        public void LocationPut(string name, LightweightController.LocationFlags flags, float axis0, float axis1, float axis2, float axis3)
        {
            throw NoAnswer("LocationPut");
        }

        public void LocationDelete(string name)
        {
            throw NoAnswer("LocationDelete");
        }

        public void LocationDeleteAll()
        {
            throw NoAnswer("LocationDeleteAll");
        }

        public void LocationGet(string name, ref LightweightController.LocationFlags flags, ref float axis0, ref float axis1, ref float axis2, ref float axis3)
        {
            throw NoAnswer("LocationGet");
        }

        public void LocationRename(string name, string newName)
        {
            throw NoAnswer("LocationRename");
        }

        public void LocDBRewind()
        {
            throw NoAnswer("LocDBRewind");
        }

        public void LocDBGetNext(out string name)
        {
            throw NoAnswer("LocDBGetNext");
        }

        public void UserDataInfo(out UInt16 nEntries)
        {
            throw NoAnswer("UserDataInfo");
        }

        public void UserDataGet(UInt16 n, out UInt32 value)
        {
            throw NoAnswer("UserDataGet");
        }

        public void UserDataSet(UInt16 n, UInt32 value)
        {
            throw NoAnswer("UserDataSet");
        }

        public void UserDataSave()
        {
            throw NoAnswer("UserDataSave");
        }

        public void UserDataLoad()
        {
            throw NoAnswer("UserDataLoad");
        }

        public void Delay(short milliseconds)
        {
            throw NoAnswer("Delay");
        }

        public void ConfigLoad()
        {
            throw NoAnswer("ConfigLoad");
        }

        public void ConfigSave()
        {
            throw NoAnswer("ConfigSave");
        }

        public void ConfigDefault()
        {
            throw NoAnswer("ConfigDefault");
        }

        public void LightingModeGet(ref LightweightController.LightingMode mode)
        {
            throw NoAnswer("LightingModeGet");
        }

        public void LightingModeSet(LightweightController.LightingMode mode)
        {
            throw NoAnswer("LightingModeSet");
        }

        public void LogErase()
        {
            throw NoAnswer("LogErase");
        }

        public void LogMessageGet(ref LightweightController.LogMessageType messageType, ref UInt32 timestamp, ref bool multipart, ref string result)
        {
            throw NoAnswer("LogMessageGet");
        }

        public void LogMessageGetMore(out bool multipart, out string result)
        {
            throw NoAnswer("LogMessageGetMore");
        }

        public void LogSeek(LightweightController.LogPositionType whence)
        {
            throw NoAnswer("LogSeek");
        }

        public void BootLoader(UInt32 magic)
        {
            throw NoAnswer("BootLoader");
        }

        public void MLStatus(out bool isEStopReady, out bool isMasterMotorPowerOn, out bool isLivemanInUse, out bool isMPRelayOn, out float motorVoltage)
        {
            throw NoAnswer("MLStatus");
        }

        public void MLModuleState(out float boardTemperature, out float voltage, out float motorVoltage, out bool fuseOk, out bool hubAttached)
        {
            throw NoAnswer("MLModuleState");
        }

        public void MLSetPowerRelay(bool on)
        {
            throw NoAnswer("MLSetPowerRelay");
        }

        public void MotorPower(bool on)
        {
            throw NoAnswer("MotorPower");
        }

        public void Options(out string list)
        {
            throw NoAnswer("Options");
        }

        public void Reset()
        {
            throw NoAnswer("Reset");
        }

        public void TCLogErase()
        {
            throw NoAnswer("TCLogErase");
        }

        public void TCLogMessageGetMore(out bool multipart, out string result)
        {
            throw NoAnswer("TCLogMessageGetMore");
        }

        public void TCLogMessageGet(ref LightweightController.LogMessageType messageType, ref uint timestamp, ref bool multipart, ref string result)
        {
            throw NoAnswer("TCLogMessageGet");
        }

        public void TCLogSeek(LightweightController.LogPositionType whence)
        {
            throw NoAnswer("TCLogSeek");
        }

        public void TCEnable(bool enable)
        {
            throw NoAnswer("TCEnable");
        }

        public void TCErrorClear()
        {
            throw NoAnswer("TCErrorClear");
        }

        public void TCStatus(ref LightweightController.TCStatusFlags statusFlags, ref LightweightController.TCErrorFlags errorFlags,
      ref float temperature, ref float humidity, ref float minTemperature, ref float maxTemperature)
        {
            throw NoAnswer("TCStatus");
        }

        public void TCSetpointSet(float setpoint)
        {
            throw NoAnswer("TCSetpointSet");
        }

        public void TCSetpointGet(out float setpoint)
        {
            throw NoAnswer("TCSetpointGet");
        }

        public void TCAllowableDeltaSet(float allowableDelta)
        {
            throw NoAnswer("TCAllowableDeltaSet");
        }

        public void TCAllowableDeltaGet(out float allowableDelta)
        {
            throw NoAnswer("TCAllowableDeltaGet");
        }

        public void TCMinMaxReset()
        {
            throw NoAnswer("TCMinMaxReset");
        }
    }
}
