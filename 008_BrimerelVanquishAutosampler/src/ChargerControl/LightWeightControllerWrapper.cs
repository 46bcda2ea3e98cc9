using System;

using Brimerel.Automation.Motion.Devices.LightweightControllerClient;
using Brimerel.Automation.Motion.Devices.ThermotorTransportLayer;
using Brimerel.Automation.Motion.Devices.Common;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
    /// <summary>
    /// This is a wrapper around the LightweightController class.
    /// The purpose of this wrapper is to allow for unit testing against the LightweightController class.
    /// All methods from the LightweightController class are re-implemented here so this class can
    /// act as a substitute for LightweightController on which methods can be mocked (i.e. overridden)
    /// in a test environment.
    /// This is really just a re-implementation of the LightWeightController class so all methods behave
    /// as they are in the superclass.
    /// </summary>
    //In virtual mode, we implement a simulated device (clearly the reason why over the wire
    //traffic with firmware is a 'Controller' side contract only...at last checkout)
    
    public class LightweightControllerWrapper :
                    LightweightController, ILightWeightController
    {
        #region Constructor

        /// <summary>
        /// No transport is passed to the base here.
        /// </summary>
        public LightweightControllerWrapper()
        {
        }

        /// <summary>
        /// The transport is handed to the base controller unchanged.
        /// </summary>
        public LightweightControllerWrapper(ITransportLayer messageTransport) :
           base(messageTransport)
        {
        }

        #endregion Constructor

        #region ILightWeightController

        // Disambiguate property to interface property.
        ulong ILightWeightController.Address
        {
            // Explicit interface members are reachable only through an ILightWeightController
            // reference. Calls made on the class type go straight to LightweightController and
            // bypass these forwards.
            get { return base.Address; }
            set { base.Address = value; }
        }

        // Disambiguate property to interface property.
        ITransportLayer ILightWeightController.MessageTransport
        {
            get { return base.MessageTransport; }
            set { base.MessageTransport = value; }
        }

        // Disambiguate method to interface method.
        void ILightWeightController.AxisNameGet(ushort axisNumber, out string name)
        {
            base.AxisNameGet(axisNumber, out name);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.BCRNextRead(out bool valid, out string result)
        {
            base.BCRNextRead(out valid, out result);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.BCRReset()
        {
            base.BCRReset();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.BCRStatus(out bool attached, out bool busy, out ushort readsAvailable)
        {
            base.BCRStatus(out attached, out busy, out readsAvailable);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.BCRTriggerRead()
        {
            base.BCRTriggerRead();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.BootLoader(UInt32 magic)
        {
            base.BootLoader(magic);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.CalibrateAxis(short axisNumber)
        {
            base.CalibrateAxis(axisNumber);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.ConfigDefault()
        {
            base.ConfigDefault();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.ConfigLoad()
        {
            base.ConfigLoad();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.ConfigSave()
        {
            base.ConfigSave();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Delay(short milliseconds)
        {
            base.Delay(milliseconds);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.ErrorClear()
        {
            base.ErrorClear();
        }

        // Disambiguate method to interface-method.
        void ILightWeightController.ErrorGet(out short code, out string context)
        {
            base.ErrorGet(out code, out context);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Get(string source)
        {
            base.Get(source);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Grip(bool close, bool highLift)
        {
            base.Grip(close, highLift);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Halt()
        {
            base.Halt();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Home()
        {
            base.Home();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.HomeAxis(short axisNumber)
        {
            base.HomeAxis(axisNumber);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Id(out string idString)
        {
            base.Id(out idString);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.InputsGet(out ushort inState)
        {
            base.InputsGet(out inState);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.InventoryNext(out string nestName, out bool objectPresent, out short formFactor, out string barcode)
        {
            base.InventoryNext(out nestName, out objectPresent, out formFactor, out barcode);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.InventoryRewind()
        {
            base.InventoryRewind();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.InventoryTrigger()
        {
            base.InventoryTrigger();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.KeyGetNext(out string name)
        {
            base.KeyGetNext(out name);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.KeyRewind()
        {
            base.KeyRewind();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LightingModeGet(out LightweightController.LightingMode mode)
        {
            // The base call takes ref, and C# requires an out parameter to be assigned before it
            // can be passed by ref. The default value is what the caller gets if the base leaves
            // mode untouched.
            mode = default(LightweightController.LightingMode);
            base.LightingModeGet(ref mode);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LightingModeSet(LightweightController.LightingMode mode)
        {
            base.LightingModeSet(mode);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocationDelete(string name)
        {
            base.LocationDelete(name);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocationDeleteAll()
        {
            base.LocationDeleteAll();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocationGet(string name, out LightweightController.LocationFlags flags, out float axis0, out float axis1, out float axis2, out float axis3)
        {
            // Same ref rule as above. If the base leaves them untouched, the caller gets flags
            // default and all axes 0.
            flags = default(LightweightController.LocationFlags);
            axis0 = axis1 = axis2 = axis3 = 0f;
            // Only name is passed by value; every result comes back through ref arguments.
            base.LocationGet(name, ref flags, ref axis0, ref axis1, ref axis2, ref axis3);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocationPut(string name, LightweightController.LocationFlags flags, float axis0, float axis1, float axis2, float axis3)
        {
            base.LocationPut(name, flags, axis0, axis1, axis2, axis3);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocationRename(string name, string newName)
        {
            base.LocationRename(name, newName);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocDBGetNext(out string name)
        {
            base.LocDBGetNext(out name);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocDBLoad()
        {
            base.LocDBLoad();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocDBReinterpolate()
        {
            base.LocDBReinterpolate();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocDBRewind()
        {
            base.LocDBRewind();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocDBSave()
        {
            base.LocDBSave();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LocDBStatus(out bool modified, out ushort nEntries, out ushort nFree)
        {
            base.LocDBStatus(out modified, out nEntries, out nFree);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LogErase()
        {
            base.LogErase();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LogMessageGet(out LightweightController.LogMessageType messageType, out uint timestamp, out bool multipart, out string result)
        {
            // Pre-assigned because the base takes ref rather than out.
            messageType = default(LightweightController.LogMessageType);
            timestamp = 0;
            multipart = false;
            // If the base leaves result untouched the caller gets null here, whereas the virtual
            // controller returns an empty string.
            result = null;
            base.LogMessageGet(ref messageType, ref timestamp, ref multipart, ref result);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LogMessageGetMore(out bool multipart, out string result)
        {
            base.LogMessageGetMore(out multipart, out result);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.LogSeek(LightweightController.LogPositionType whence)
        {
            base.LogSeek(whence);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.MLModuleState(out float boardTemperature, out float voltage, out float motorVoltage, out bool fuseOk, out bool hubAttached)
        {
            base.MLModuleState(out boardTemperature, out voltage, out motorVoltage, out fuseOk, out hubAttached);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.MLSetPowerRelay(bool on)
        {
            base.MLSetPowerRelay(on);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.MLStatus(out bool isEStopReady, out bool isMasterMotorPowerOn, out bool isLivemanInUse, out bool isMPRelayOn, out float motorVoltage)
        {
            base.MLStatus(out isEStopReady, out isMasterMotorPowerOn, out isLivemanInUse, out isMPRelayOn, out motorVoltage);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.MotorPower(bool on)
        {
            base.MotorPower(on);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.MoveAbsolute(float velocity, float acceleration, float axis0, float axis1, float axis2, float axis3)
        {
            base.MoveAbsolute(velocity, acceleration, axis0, axis1, axis2, axis3);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.MoveTo(float velocity, float acceleration, string destination)
        {
            base.MoveTo(velocity, acceleration, destination);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Options(out string list)
        {
            base.Options(out list);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.OutputsGet(out ushort outState)
        {
            base.OutputsGet(out outState);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.OutputsSet(ushort outMask, ushort outBits)
        {
            base.OutputsSet(outMask, outBits);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.PositionGet(bool commanded, out float j0, out float j1, out float j2, out float j3, out string locationName)
        {
            base.PositionGet(commanded, out j0, out j1, out j2, out j3, out locationName);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Protocol(out ushort protocol, out ushort minProtocol)
        {
            base.Protocol(out protocol, out minProtocol);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Put(string destination)
        {
            base.Put(destination);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Reset()
        {
            base.Reset();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Retract()
        {
            base.Retract();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.SerialNumberGet(out string serialNumber)
        {
            base.SerialNumberGet(out serialNumber);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.SerialNumberSet(string serialNumber)
        {
            base.SerialNumberSet(serialNumber);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.SetAxisPosition(short axisNumber, float position)
        {
            base.SetAxisPosition(axisNumber, position);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.SettingGet(string key, out float value)
        {
            base.SettingGet(key, out value);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.SettingInfo(string key, out bool isInt, out float minValue, out float maxValue)
        {
            base.SettingInfo(key, out isInt, out minValue, out maxValue);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.SettingSet(string key, float value)
        {
            base.SettingSet(key, value);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Status(out LightweightController.MoverStateSummary summary, out LightweightController.MoverStatusFlags statusFlags)
        {
            // Pre-assigned because the base Status takes ref. Default values reach the caller if
            // the base does not write them.
            summary = default(LightweightController.MoverStateSummary);
            statusFlags = default(LightweightController.MoverStatusFlags);
            base.Status(ref summary, ref statusFlags);
        }

        // Virtual needs method implementation
        void ILightWeightController.TCAllowableDeltaGet(out float allowableDelta)
        {
            // Forwards to the base just like the other members; the interface needs this member so
            // the virtual controller can serve it as well.
            base.TCAllowableDeltaGet(out allowableDelta);
        }

        // Virtual needs method implementation
        void ILightWeightController.TCAllowableDeltaSet(float allowableDelta)
        {
            base.TCAllowableDeltaSet(allowableDelta);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCEnable(bool enable)
        {
            base.TCEnable(enable);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCErrorClear()
        {
            base.TCErrorClear();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCLogErase()
        {
            base.TCLogErase();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCLogMessageGet(out LightweightController.LogMessageType messageType, out uint timestamp, out bool multipart, out string result)
        {
            // Pre-assigned because the base takes ref. result starts as null, unlike the empty
            // string from the virtual controller.
            messageType = default(LightweightController.LogMessageType);
            timestamp = 0;
            multipart = false;
            result = null;
            base.TCLogMessageGet(ref messageType, ref timestamp, ref multipart, ref result);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCLogMessageGetMore(out bool multipart, out string result)
        {
            base.TCLogMessageGetMore(out multipart, out result);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCLogSeek(LightweightController.LogPositionType whence)
        {
            base.TCLogSeek(whence);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCMinMaxReset()
        {
            base.TCMinMaxReset();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCSetpointGet(out float setpoint)
        {
            base.TCSetpointGet(out setpoint);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCSetpointSet(float setpoint)
        {
            base.TCSetpointSet(setpoint);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.TCStatus(out LightweightController.TCStatusFlags statusFlags, out LightweightController.TCErrorFlags errorFlags, out float temperature, out float humidity, out float minTemperature, out float maxTemperature)
        {
            // Pre-assigned because the base takes ref. All four readings start at 0, which is what
            // the caller gets for any reading the base does not write.
            statusFlags = default(LightweightController.TCStatusFlags);
            errorFlags = default(LightweightController.TCErrorFlags);
            temperature = humidity = minTemperature = maxTemperature = 0f;
            // The argument order matches the interface order: status, errors, temperature,
            // humidity, minimum, maximum.
            base.TCStatus(ref statusFlags, ref errorFlags, ref temperature, ref humidity, ref minTemperature, ref maxTemperature);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Transfer(string source, string destination)
        {
            base.Transfer(source, destination);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.UserDataGet(ushort n, out uint value)
        {
            base.UserDataGet(n, out value);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.UserDataInfo(out ushort nEntries)
        {
            base.UserDataInfo(out nEntries);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.UserDataLoad()
        {
            base.UserDataLoad();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.UserDataSave()
        {
            base.UserDataSave();
        }

        // Disambiguate method to interface method.
        void ILightWeightController.UserDataSet(ushort n, uint value)
        {
            base.UserDataSet(n, value);
        }

        // Disambiguate method to interface method.
        void ILightWeightController.Version(out ushort major, out ushort minor, out string buildDate)
        {
            // The build date text comes from the base and is not shaped here.
            base.Version(out major, out minor, out buildDate);
        }
        #endregion ILightWeightController
    }
}
