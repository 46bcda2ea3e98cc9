using System;

using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.LightweightControllerClient;

namespace Brimerel.Vanquish.Autosampler.ChargerControl
{
  /// <summary>
  /// Command set of the lightweight motion controller. Every method returns void; any data comes
  /// back only through out parameters.
  /// </summary>
  internal interface ILightWeightController
  {
    ulong Address { get; set; }
    ITransportLayer MessageTransport { get; set; }

    void Id(out string idString);

    // Parameter out major is a native type 'unsigned short'
    // Parameter out minor is a native type 'unsigned short'
    // Parameter out buildDate is a native type 'string'
    void Version(out ushort major, out ushort minor, out string buildDate);

    // Parameter out serialNumber is a native type 'string'
    void SerialNumberGet(out string serialNumber);

    // Parameter serialNumber is a native type 'string'
    void SerialNumberSet(string serialNumber);

    // Parameter out minProtocol is a native type 'unsigned short'
    void Protocol(out ushort protocol, out ushort minProtocol);

    // Parameter out inState is a native type 'unsigned short'
    void InputsGet(out UInt16 inState);

    // Parameter out outState is a native type 'unsigned short'
    void OutputsGet(out UInt16 outState);

    // Parameter outMask is a native type 'unsigned short'
    // Parameter outBits is a native type 'unsigned short'
    void OutputsSet(UInt16 outMask, UInt16 outBits);

    // Parameter out j0 is a native type 'float'
    // Parameter out j1 is a native type 'float'
    // Parameter out j2 is a native type 'float'
    // Parameter out j3 is a native type 'float'
    // Parameter out locationName is a native type 'string'
    void PositionGet(bool commanded, out float j0, out float j1, out float j2, out float j3, out string locationName);

    // Parameter out summary is a LightweightController.MoverStateSummary enum
    // Parameter out statusFlags is a LightweightController.MoverStatusFlags enum
    void Status(out LightweightController.MoverStateSummary summary, out LightweightController.MoverStatusFlags statusFlags);

    // Parameter source is a native type 'string'
    void Get(string source);

    // Parameter destination is a native type 'string'
    void Put(string destination);

    // Parameter source is a native type 'string'
    // Parameter destination is a native type 'string'
    void Transfer(string source, string destination);

    // Parameter nestName is a native type 'string'
    // Parameter out objectPresent is a native type 'bool'
    // Parameter out formFactor is a native type 'short'
    // Parameter out barcode is a native type 'string'
    void InventoryNext(out string nestName, out bool objectPresent, out short formFactor, out string barcode);

    void InventoryRewind();

    /// <summary>
    /// Starts an inventory scan. ChargerModuleErrorCodes lists InventoryNotDone (6068) for an
    /// InventoryNext issued before the scan has finished, and InventoryHasChanged (6069) for a scan
    /// that failed because something changed while it ran.
    /// </summary>
    void InventoryTrigger();

    // Parameter axisNumber is a native type 'short'
    // Parameter position is a native type 'float'
    void SetAxisPosition(short axisNumber, float position);

    void Grip(bool close, bool highLift);

    // Parameter destination is a native type 'string'
    // Parameter velocity is a native type 'float'
    // Parameter acceleration is a native type 'float'
    void MoveTo(float velocity, float acceleration, string destination);

    // Parameter axis0 is a native type 'float'
    // Parameter axis1 is a native type 'float'
    // Parameter axis2 is a native type 'float'
    // Parameter axis3 is a native type 'float'
    // Parameter velocity is a native type 'float'
    // Parameter acceleration is a native type 'float'
    void MoveAbsolute(float velocity, float acceleration, float axis0, float axis1, float axis2, float axis3);

    void Retract();

    /// <summary>
    /// ChargerModuleErrorCodes lists Halted (6039) for commands issued once the system is halted,
    /// for example after an aborted motion.
    /// </summary>
    void Halt();

    void Home();

    // Parameter axisNumber is a native type 'short'
    void HomeAxis(short axisNumber);

    // Parameter axisNumber is a native type 'short'
    void CalibrateAxis(short axisNumber);

    // Parameter axisNumber is a native type 'unsigned short'
    // Parameter name is a native type 'string'
    void AxisNameGet(UInt16 axisNumber, out string name);

    // Parameter out code is a native type 'short'
    // Parameter out context is a native type 'string'
    void ErrorGet(out short code, out string context);

    /// <summary>
    /// InErrorState (6049) is the code listed as one that can be cleared.
    /// </summary>
    void ErrorClear();

    // Parameter out attached is a native type 'bool'
    // Parameter out busy is a native type 'bool'
    // Parameter out readsAvailable is a native type 'unsigned short'
    void BCRStatus(out bool attached, out bool busy, out UInt16 readsAvailable);

    // Parameter out valid is a native type 'bool'
    // Parameter out result is a native type 'string'
    void BCRNextRead(out bool valid, out string result);

    void BCRTriggerRead();

    void BCRReset();

    // Parameter key is a native type 'string'
    void SettingGet(string key, out float value);

    // Parameter key is a native type 'string'
    // Parameter isInt is a native type 'bool'
    // Parameter minValue is a native type 'float'
    // Parameter maxValue is a native type 'float'
    void SettingInfo(string key, out bool isInt, out float minValue, out float maxValue);


    // Parameter key is a native type 'string'
    void SettingSet(string key, float value);

    /// <summary>
    /// KeyRewind/KeyGetNext form a cursor pair, as do LocDBRewind/LocDBGetNext and
    /// InventoryRewind/InventoryNext. Rewind first, then read the entries one at a time.
    /// </summary>
    void KeyRewind();

    // Parameter out name is a native type 'string'
    void KeyGetNext(out string name);

    /// <summary>
    /// When nFree is zero the location store has no reserved room left, the condition
    /// ChargerModuleErrorCodes names LocDBFull (6064).
    /// </summary>
    void LocDBStatus(out bool modified, out UInt16 nEntries, out UInt16 nFree);

    void LocDBLoad();

    void LocDBSave();

    void LocDBReinterpolate();

    /// <summary>
    /// Location names identify entries. LocationExists (6066) is listed for a duplicate name,
    /// including the target name of a rename, and LocationNotFound (6065) for a name that does not
    /// exist.
    /// </summary>
    void LocationPut(string name, LightweightController.LocationFlags flags, float axis0, float axis1, float axis2, float axis3);

    // Parameter name is a native type 'string'
    void LocationDelete(string name);

    void LocationDeleteAll();

    // Parameter name is a native type 'string'
    void LocationGet(string name, out LightweightController.LocationFlags flags, out float axis0, out float axis1, out float axis2, out float axis3);

    // Parameter name is a native type 'string'
    // Parameter newName is a native type 'string'
    void LocationRename(string name, string newName);

    void LocDBRewind();

    // Parameter out name is a native type 'string'
    void LocDBGetNext(out string name);

    // Parameter out nEntries is a native type 'unsigned short'
    void UserDataInfo(out UInt16 nEntries);

    // Parameter n is a native type 'unsigned short'
    // Parameter out value is a native type 'unsigned int'
    void UserDataGet(UInt16 n, out UInt32 value);

    // Parameter n is a native type 'unsigned short'
    // Parameter value is a native type 'unsigned int'
    void UserDataSet(UInt16 n, UInt32 value);

    void UserDataSave();

    void UserDataLoad();

    // Parameter milliseconds is a native type 'short'
    void Delay(short milliseconds);

    void ConfigLoad();

    void ConfigSave();

    void ConfigDefault();

    // Parameter mode is a LightweightController.LightingMode enum
    void LightingModeGet(out LightweightController.LightingMode mode);

    // Parameter mode is a LightweightController.LightingMode enum
    void LightingModeSet(LightweightController.LightingMode mode);

    /// <summary>
    /// Log reading: LogSeek positions the reader, LogMessageGet returns one entry, and multipart
    /// indicates that LogMessageGetMore holds more of that entry's text.
    /// </summary>
    void LogErase();

    // Parameter out messageType is a LightweightController.LogMessageType enum
    // Parameter out timestamp is a native type 'unsigned int'
    // Parameter out multipart is a native type 'bool'
    // Parameter out result is a native type 'string'
    void LogMessageGet(out LightweightController.LogMessageType messageType, out UInt32 timestamp, out bool multipart, out string result);

    // Parameter out multipart is a native type 'bool'
    // Parameter out result is a native type 'string'
    void LogMessageGetMore(out bool multipart, out string result);

    // Parameter whence is a LightweightController.LogPositionType enum
    void LogSeek(LightweightController.LogPositionType whence);

    // Parameter magic is a native type 'unsigned int'
    void BootLoader(UInt32 magic);

    void MLStatus(out bool isEStopReady, out bool isMasterMotorPowerOn, out bool isLivemanInUse, out bool isMPRelayOn, out float motorVoltage);
    void MLModuleState(out float boardTemperature, out float voltage, out float motorVoltage, out bool fuseOk, out bool hubAttached);
    void MLSetPowerRelay(bool on);
    void MotorPower(bool on);

    // Parameter out list is a native type 'string'
    void Options(out string list);

    /// <summary>
    /// Fatal (6126) is the code listed as needing a device reset, with the cause given in later
    /// status responses.
    /// </summary>
    void Reset();

    /// <summary>
    /// The TC log calls have the same signatures as LogErase, LogMessageGet, LogMessageGetMore and
    /// LogSeek, and read the log in the same order.
    /// </summary>
    void TCLogErase();

    void TCLogMessageGetMore(out bool multipart, out string result);

    void TCLogMessageGet(out LightweightController.LogMessageType messageType, out uint timestamp, out bool multipart, out string result);

    void TCLogSeek(LightweightController.LogPositionType whence);

    void TCEnable(bool enable);

    void TCErrorClear();

    void TCStatus(out LightweightController.TCStatusFlags statusFlags, out LightweightController.TCErrorFlags errorFlags,
      out float temperature, out float humidity, out float minTemperature, out float maxTemperature);

    void TCSetpointSet(float setpoint);

    void TCSetpointGet(out float setpoint);

    void TCAllowableDeltaSet(float allowableDelta);

    void TCAllowableDeltaGet(out float allowableDelta);

    /// <summary>
    /// Clears the extremes that TCStatus returns as minTemperature and maxTemperature.
    /// </summary>
    void TCMinMaxReset();
  }

}
