/*
 * Simulates a pump's text parameter protocol in memory, so the driver can run against it without
 * hardware. The constructor builds one flat parameter list: a base table chosen by model ID, a
 * model-specific table, then limit and firmware overrides. Connect starts a thread that polls the
 * driver's send queue, a thread that delivers responses, and a one-second pressure timer. It then
 * replays every connect-time parameter and ends with a ~StatusEnd line. Send answers each command
 * by matching its ID against the list, and special IDs drive purge, lock, tightness and reset
 * simulations. Every reply passes through one locked queue that the response thread hands to the
 * driver.
 */
using System;
using System.Timers;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Utils;
using CmHelpers;
  
namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// Demo Communication class for more accurate calibration behaviour.
    /// </summary>
    internal class VanquishPump_Communication_Virtual : IVanquish_Communication
    {
        //common parameters resp. FC series
        private Pump4000DemoParameter[] m_commonParametersFCSeries = {new Pump4000DemoWellnessTimeParameter("Qualification", "QualificationDone", new string[7] { "0", "0", "", "0", "-1", "0", "0" }),
                                            new Pump4000DemoWellnessTimeParameter("Service", "ServiceDone", new string[7] { "0", "0", "", "0", "-1", "0", "0" }),
                                            new Pump4000DemoParameter("ee1Writes", "0"),
                                            new Pump4000DemoParameter("ee2Writes", "0"),
                                            new Pump4000DemoParameter("ee3Writes", "0"),
                                            new Pump4000DemoParameter("ee4Writes", "0"),
                                            new Pump4000DemoParameter("eeBlk1Writes", "0"),
                                            new Pump4000DemoParameter("eeBlk2Writes", "0"),
                                            new Pump4000DemoParameter("Relay1.State", "0"),
                                            new Pump4000DemoParameter("Relay2.State", "0"),
                                            new Pump4000DemoParameter("Relay3.State", "0"),
                                            new Pump4000DemoParameter("Relay4.State", "0"), 
                                            new Pump4000DemoParameter("~FanSpeedTarget", "80"),
                                            new Pump4000DemoParameter("Fan1Pwm", "50"),
                                            new Pump4000DemoParameter("Fan2Pwm", "50"),
                                            new Pump4000DemoParameter("RearSealLeakCurrent", "0"),
                                            new Pump4000DemoParameter("RearSealLeakCounter", "0"),
                                            new Pump4000DemoParameter("RearSealWashPump", "0"),
                                            new Pump4000DemoParameter("RearSealWashStatus", "1"),
                                            new Pump4000DemoParameter("RearSealWashMonitoring", "1"),
                                            new Pump4000DemoParameter("Degasser.Vacuum", "0"),
                                            new Pump4000DemoParameter("Degasser.Type", "0"),
                                            new Pump4000DemoParameter("LedBar.Status", "2"),
                                            new Pump4000DemoParameter("LedBar.Status.Test", "-1"),
                                            new Pump4000DemoParameter("Degasser", "1"),
                                            new Pump4000DemoParameter("Door", "0"),
                                            new Pump4000DemoParameter("Degasser.Pwm", "63"),
                                            new Pump4000DemoParameter("Keys", "0"),
                                            new Pump4000DemoParameter("Err", ""),
                                            new Pump4000DemoParameter("OleCalibrationAdapter","-1"),
                                            new Pump4000DemoParameter("Prop.PressureUnit","0"),
                                            new Pump4000DemoParameter("MotorType","0"),
                                            new Pump4000DemoParameter("Debug","0"),
                                            new Pump4000DemoParameter("Buzzer.Volume","0"),
                                            new Pump4000DemoParameter("CpuBoardRevision","2"),
                                            new Pump4000DemoParameter("HardwareRevision","0"),
                                            new Pump4000DemoParameter("FpLibVersion","SIM:12345678"),
                                            new Pump4000DemoParameter("BoardID","0"),
                                            new Pump4000DemoParameter("Serial","1234567",true, false, true),
                                            new Pump4000DemoParameter("Service.Code","0"),
                                            new Pump4000DemoParameter("Service.Challenge","0"),
                                            new Pump4000DemoParameter("Alarm","0"),
                                            new Pump4000DemoParameter("Timer.System",new string[2]{"159:43:00","0:22:00"}),
                                            new Pump4000DemoParameter("Timer.Standby","0:00:00"),
                                            new Pump4000DemoParameter("Clock.TimeZone","7200"),
                                            new Pump4000DemoParameter("Leak","0"),
                                            new Pump4000DemoParameter("LeakSensor.Mode","1"),
                                            new Pump4000DemoParameter("LeakSensor.Timing", new string[3]{"180","10","600"}),
                                            new Pump4000DemoParameter("LeakSensor.Configuration",new string[4]{"120","80","0","15"}),
                                            new Pump4000DemoParameter("LeakSensor.CalibOffset","-120"),
                                            new Pump4000DemoParameter("Input2.State", "0"),
                                            new Pump4000DemoParameter("Input1.State", "0"),
                                            new Pump4000DemoParameter("Input4.State", "0"),
                                            new Pump4000DemoParameter("Input3.State", "0"),
                                            new Pump4000DemoParameter("Shared.LockedBy","",true,false,true),
                                            new Pump4000DemoParameter("Flow1.LockedBy","",true,false,true),
                                            new Pump4000DemoParameter("Flow1.Value","0"),
                                            new Pump4000DemoParameter("Flow1.Nominal","500000"),
                                            new Pump4000DemoParameter("Flow1.Pressure.UpperLimit","62053"),
                                            new Pump4000DemoParameter("Flow1.Pressure.LowerLimit","0"),
                                            new Pump4000DemoParameter("Flow1.Pressure.UpperLimit.Max", "160000"),
                                            new Pump4000DemoParameter("Flow1.PurgeFlow","5000000"),
                                            new Pump4000DemoParameter("Flow1.PurgeTime","300000"),
                                            new Pump4000DemoParameter("Flow1.PurgeViaSamplerAvailability", new string[2]{"0", "1"}),
                                            new Pump4000DemoParameter("Flow1.PurgeViaSamplerEnabled", new string[1]{"1"}),
                                            new Pump4000DemoParameter("Flow1.MaximumFlowRampUp","0"),
                                            new Pump4000DemoParameter("Flow1.MaximumFlowRampDown","0"),
                                            new Pump4000DemoParameter("Flow1.ParkRatio","65536"),
                                            new Pump4000DemoParameter("Flow1.Name","Pump", true, false,true),
                                            new Pump4000DemoParameter("Flow1.TotalVolume","711"),
                                            new Pump4000DemoParameter("Flow1.Operational","1"),
                                            new Pump4000DemoParameter("Flow1.GradBCD", new string[5] { "0", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.InlineFilter", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionA","611"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionA", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionB","28"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionB", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionC","72"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionC", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionD","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionD", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionE","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionE", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionF","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionF", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.WasteVolume", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.CounterValveA","994"),
                                            new Pump4000DemoParameter("Flow1.CounterValveB","484"),
                                            new Pump4000DemoParameter("Flow1.CounterValveC","80"),
                                            new Pump4000DemoParameter("Flow1.CounterValveD","2"),
                                            new Pump4000DemoParameter("Flow1.CounterValveE","685"),
                                            new Pump4000DemoParameter("Flow1.CounterValveF","0"),
                                            new Pump4000DemoParameter("Flow1.PurgeValve","0"),
                                            new Pump4000DemoParameter("Flow1.Pressure","23"),
                                            new Pump4000DemoParameter("Flow1.Pressure.Dac","114"),
                                            new Pump4000DemoParameter("Flow1.Pressure.Factor","233400"),
                                            new Pump4000DemoParameter("Flow1.Pressure.Offset","160007"),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Comment", new string[1] {"comment"}),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Status",new string[10] { "1", SecondsSinceEpoch(), VanquishUtilities.GetUTCOffsetInSeconds().ToString(), "admin", "1000", "500", "120", "3", "65", "140"}),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Availability", new string[2]{ "1", "0x0000"}),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.ExecutionStatus","*"),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Parameters", new string[6]{ "10000", "50000", "30", "1", "40000", "10000"}),
                                            new Pump4000DemoWellnessTimeParameter("Flow1.CamTrackLubrication","Purge", new string[7] { "0", "0", "\"\"", "0", "0", "7776000", "12960000"}),
                                            new Pump4000DemoParameter("Blk1.CompressionMode","3"),
                                            new Pump4000DemoParameter("Blk1.MaxBrakingDistance","-1"),
                                            new Pump4000DemoParameter("Blk1.Compression","192"),
                                            new Pump4000DemoParameter("Blk1.WorkLoad","6326"),
                                            new Pump4000DemoParameter("Blk1.AdjComprStart","450"),
                                            new Pump4000DemoParameter("Blk1.FlowCalibration","0"),
                                            new Pump4000DemoParameter("Blk1.CamRevolutions","8827"),
                                            new Pump4000DemoParameter("Blk1.ChangePistonStatus","0"),
                                            new Pump4000DemoParameter("Blk1.SealsWorkLoad",new string[7] { "1426182394", "3600", "\"DemoUser\"", "5799", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Blk1.PistonWorkLoad",new string[7] { "1426182386", "3600", "\"DemoUser\"", "5799", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Blk1.PistonStrokes",new string[7] { "1426182386", "3600", "\"DemoUser\"", "4036", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Blk1.SupportRings",new string[7] { "0", "0", "\"DemoUser\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Blk1.CheckValvesService",new string[7] { "1426180459", "3600", "\"DemoUser\"", "1426180459", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Blk1.PumpBlockWorkLoad", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Blk1.PumpBlockCamRevolutions", new string[7] { "0", "0", "\"\"", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Blk1.XValue","-1100"),
                                            new Pump4000DemoParameter("Blk1.DelayValveA","6000"),
                                            new Pump4000DemoParameter("Blk1.DelayValveB","6000"),
                                            new Pump4000DemoParameter("Blk1.DelayValveC","6000"),
                                            new Pump4000DemoParameter("Blk1.DelayValveD","6000"),
                                            new Pump4000DemoParameter("Blk1.DynCompTCMag","0"),
                                            new Pump4000DemoParameter("Blk1.CamTrackMaintenance","5"),
                                            new Pump4000DemoParameter("Blk1.lpgInfo",new string[6]{"0","0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.kInfo",new string[6]{"0","0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.Compressibility","0"),
                                            new Pump4000DemoParameter("Blk1.vs_scaled","323925999"),
                                            new Pump4000DemoParameter("Blk1.stroketime_rt","0"),
                                            new Pump4000DemoParameter("Blk1.CamRect0",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect1",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect2",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect3",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect4",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect5",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect6",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect7",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect8",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect9",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect10",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.CamRect11",new string[5]{"0","0","0","0","0"}),
                                            new Pump4000DemoParameter("Blk1.Pressure","0"),
                                            new Pump4000DemoParameter("Blk1.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Degasser.Pressure","95912"),
                                            new Pump4000DemoParameter("Degasser.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow1.Mode", new string[2]{"1","0"},true, true),
                                            new Pump4000DemoParameter("FWVersion","01.30.00",true,false,true),
                                            new Pump4000DemoParameter("Driver.Status","0")};

        //additional common parameters for DGP
        private Pump4000DemoParameter[] m_commonDGPParametersFCSeries = {  new Pump4000DemoParameter("ModuleRevision","1"),
                                            new Pump4000DemoParameter("Flow2.LockedBy","",true,false,true),
                                            new Pump4000DemoParameter("Flow2.Value","0"),
                                            new Pump4000DemoParameter("Flow2.Nominal","100000"),
                                            new Pump4000DemoParameter("Flow2.Pressure.UpperLimit","160000"),
                                            new Pump4000DemoParameter("Flow2.Pressure.LowerLimit","0"),
                                            new Pump4000DemoParameter("Flow2.PurgeFlow","3000000"),
                                            new Pump4000DemoParameter("Flow2.PurgeTime","300000"),
                                            new Pump4000DemoParameter("Flow2.PurgeViaSamplerAvailability", new string[2]{"0", "1"}),
                                            new Pump4000DemoParameter("Flow2.PurgeViaSamplerEnabled", new string[1]{"1"}),
                                            new Pump4000DemoParameter("Flow2.MaximumFlowRampUp","0"),
                                            new Pump4000DemoParameter("Flow2.MaximumFlowRampDown","0"),
                                            new Pump4000DemoParameter("Flow2.ParkRatio","65536"),
                                            new Pump4000DemoParameter("Flow2.Name","Pump",true,false,true),
                                            new Pump4000DemoParameter("Flow2.Operational","1"),
                                            new Pump4000DemoParameter("Flow2.TotalVolume","0"),
                                            new Pump4000DemoParameter("Flow2.Pressure.UpperLimit.Max", "160000"),
                                            new Pump4000DemoParameter("Flow2.GradBCD", new string[5] { "1000000", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.MixerFrit", new string[7] { "0", "0", "", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.TotalConsumptionA","0"),
                                            new Pump4000DemoParameter("Flow2.ConsumptionA", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.TotalConsumptionB","0"),
                                            new Pump4000DemoParameter("Flow2.ConsumptionB", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.TotalConsumptionC","0"),
                                            new Pump4000DemoParameter("Flow2.ConsumptionC", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.TotalConsumptionD","0"),
                                            new Pump4000DemoParameter("Flow2.ConsumptionD", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.TotalConsumptionE","0"),
                                            new Pump4000DemoParameter("Flow2.ConsumptionE", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.TotalConsumptionF","0"),
                                            new Pump4000DemoParameter("Flow2.ConsumptionF", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.WasteVolume", new string[7] { "0", "0", "", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow2.CounterValveA","453"),
                                            new Pump4000DemoParameter("Flow2.CounterValveB","365"),
                                            new Pump4000DemoParameter("Flow2.CounterValveC","31"),
                                            new Pump4000DemoParameter("Flow2.CounterValveD","3"),
                                            new Pump4000DemoParameter("Flow2.CounterValveE","0"),
                                            new Pump4000DemoParameter("Flow2.CounterValveF","0"),
                                            new Pump4000DemoParameter("Flow2.PurgeValve","0"),
                                            new Pump4000DemoParameter("Flow2.Pressure.Dac","166"),
                                            new Pump4000DemoParameter("Flow2.Diagnostics.Tightness.Comment", new string[1] {"comment"}),
                                            new Pump4000DemoParameter("Flow2.Diagnostics.Tightness.Status",new string[10] { "1", SecondsSinceEpoch(), VanquishUtilities.GetUTCOffsetInSeconds().ToString(), "admin", "1000", "500", "120", "3", "65", "140"}),
                                            new Pump4000DemoParameter("Flow2.Diagnostics.Tightness.Availability",new string[2]{ "1", "0x0000"}),
                                            new Pump4000DemoParameter("Flow2.Diagnostics.ExecutionStatus","*"),
                                            new Pump4000DemoParameter("Flow2.Diagnostics.Tightness.Parameters", new string[6]{ "20000", "60000", "60", "1", "45000", "20000"}),
                                            new Pump4000DemoParameter("Flow2.Pressure","68403"),
                                            new Pump4000DemoParameter("Flow2.Pressure.Factor","358547"),
                                            new Pump4000DemoParameter("Flow2.Pressure.Offset","159548"),
                                            new Pump4000DemoParameter("Flow2.Blk1.LastValve","1"),
                                            new Pump4000DemoParameter("Flow2.Blk1.FlowCalibration","-804"),
                                            new Pump4000DemoParameter("Flow2.Blk1.WorkLoad","0"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv1.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv1.Pressure","0"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv1.Pressure.Calib", new string[4]{"-204780", "-202410", "66928", "-55"}),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv1.pK","21763"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv1.maxEncoderDiff","1139"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv1.diffComp","10160"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv2.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv2.Pressure","0"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv2.Pressure.Calib", new string[4]{"-224272", "-222260", "66006", "-166"}),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv2.pK","21516"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv2.maxEncoderDiff","827"),
                                            new Pump4000DemoParameter("Flow2.Blk1.Drv2.diffComp","10471"),
                                            new Pump4000DemoParameter("Flow2.Blk2.LastValve","1"),
                                            new Pump4000DemoParameter("Flow2.Blk2.FlowCalibration","1494"),
                                            new Pump4000DemoParameter("Flow2.Blk2.WorkLoad","0"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv1.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv1.Pressure","0"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv1.Pressure.Calib", new string[4]{"-87529", "-86914", "62405", "-153"}),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv1.pK","23062"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv1.maxEncoderDiff","1023"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv1.diffComp","11154"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv2.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv2.Pressure","0"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv2.Pressure.Calib", new string[4]{"-1295", "969", "61601", "-414"}),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv2.pK","21826"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv2.maxEncoderDiff","1037"),
                                            new Pump4000DemoParameter("Flow2.Blk2.Drv2.diffComp","11187"),
                                            new Pump4000DemoParameter("Flow2.Mode", new string[2]{"1", "0"},true,true),
                                            new Pump4000DemoParameter("LedBar2.Status", "2") 
        };

        /// <summary>
        /// Base table used only when the model ID is VHPGB; every other model ID gets the FC-series
        /// table above. This table has no Flow1.LockedBy or Shared.LockedBy entries, so a lock
        /// command on those prefixes updates only the lock dictionary and publishes no LockedBy
        /// value. It also has no Blk1.CamRevolutions entry, so the timer never reports cam
        /// revolutions for this base. Field initializers run per instance, so each object gets its
        /// own parameter objects and can change their values freely.
        /// </summary>
        private Pump4000DemoParameter[] m_commonParametersHSeries = {new Pump4000DemoWellnessTimeParameter("Qualification", "QualificationDone", new string[7] { "0", "0", "", "0", "-1", "0", "0" }),
                                            new Pump4000DemoWellnessTimeParameter("Service", "ServiceDone", new string[7] { "0", "0", "", "0", "-1", "0", "0" }),
                                            new Pump4000DemoParameter("RearSealWashPumpTime","0"),
                                            new Pump4000DemoParameter("RearSealWashTubeHours",new string[7] { "0", "0", "", "0", "-1", "0", "0" }),
                                            new Pump4000DemoParameter("Input1.State", "0"),
                                            new Pump4000DemoParameter("Input2.State", "0"),
                                            new Pump4000DemoParameter("Input3.State", "0"),
                                            new Pump4000DemoParameter("Input4.State", "0"),
                                            new Pump4000DemoParameter("Relay1.State", "0"),
                                            new Pump4000DemoParameter("Relay2.State", "0"),
                                            new Pump4000DemoParameter("Relay3.State", "0"),
                                            new Pump4000DemoParameter("Relay4.State", "0"), 
                                            new Pump4000DemoParameter("FanSpeedTarget", "80"),
                                            new Pump4000DemoParameter("Fan1Pwm", "50"),
                                            new Pump4000DemoParameter("Fan2Pwm", "50"),
                                            new Pump4000DemoParameter("RearSealLeakCurrent","336"),
                                            new Pump4000DemoParameter("RearSealLeakCounter","119793"),
                                            new Pump4000DemoParameter("RearSealWashPump", "0"),
                                            new Pump4000DemoParameter("RearSealWashStatus", "1"),
                                            new Pump4000DemoParameter("RearSealWashMonitoring", "1"),
                                            new Pump4000DemoParameter("Degasser.Vacuum", "0"),
                                            new Pump4000DemoParameter("LedBar.Status", "2"),
                                            new Pump4000DemoParameter("LedBar.ForceColor", "0"),
                                            new Pump4000DemoParameter("LedBar.Status.Test", "-1"),
                                            new Pump4000DemoParameter("Degasser", "1"),
                                            new Pump4000DemoParameter("Door", "0"),
                                            new Pump4000DemoParameter("ADCDemoMode","0"),
                                            new Pump4000DemoParameter("Prop.PressureUnit","0"),
                                            new Pump4000DemoParameter("MotorType","1"),
                                            new Pump4000DemoParameter("Debug","0"),
                                            new Pump4000DemoParameter("Buzzer.Volume","0"),
                                            new Pump4000DemoParameter("CpuBoardRevision","2"),
                                            new Pump4000DemoParameter("HardwareRevision","0"),
                                            new Pump4000DemoParameter("FpLibVersion","SIM:12345678"),
                                            new Pump4000DemoParameter("BoardID","*",true,false,true),
                                            new Pump4000DemoParameter("Serial","1234567",true,false,true),
                                            new Pump4000DemoParameter("Service.Code","2"),
                                            new Pump4000DemoParameter("Service.Challenge","26827929"),
                                            new Pump4000DemoParameter("Alarm","0"),
                                            new Pump4000DemoParameter("Timer.System",new string[2]{"0:04:00","0:00:00"}),
                                            new Pump4000DemoParameter("Clock.TimeZone","7200"),
                                            new Pump4000DemoParameter("Flow1.Value","0"),
                                            new Pump4000DemoParameter("Flow1.Nominal","100000"),
                                            new Pump4000DemoParameter("Flow1.Pressure.UpperLimit","160000"),
                                            new Pump4000DemoParameter("Flow1.Pressure.LowerLimit","0"),
                                            new Pump4000DemoParameter("Flow1.PurgeFlow","3000000"),
                                            new Pump4000DemoParameter("Flow1.PurgeTime","300000"),
                                            new Pump4000DemoParameter("Flow1.MaximumFlowRampUp","0"),
                                            new Pump4000DemoParameter("Flow1.MaximumFlowRampDown","0"),
                                            new Pump4000DemoParameter("Flow1.ParkRatio","65536"),
                                            new Pump4000DemoParameter("Flow1.Name","Pump",true,false,true),
                                            new Pump4000DemoParameter("Flow1.Operational","1"),
                                            new Pump4000DemoParameter("Flow1.TotalVolume","0"),
                                            new Pump4000DemoParameter("Flow1.Pressure.UpperLimit.Max", "160000"),
                                            new Pump4000DemoParameter("Flow1.GradBCD", new string[5] { "1000000", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.MixerFrit", new string[7] { "0", "0", "", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionA","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionA", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionB","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionB", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionC","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionC", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionD","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionD", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionE","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionE", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.TotalConsumptionF","0"),
                                            new Pump4000DemoParameter("Flow1.ConsumptionF", new string[7] { "1407768128", "7200", "MrSmith", "2000", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.WasteVolume", new string[7] { "0", "0", "", "0", "0", "0", "0"}),
                                            new Pump4000DemoParameter("Flow1.CounterValveA","453"),
                                            new Pump4000DemoParameter("Flow1.CounterValveB","365"),
                                            new Pump4000DemoParameter("Flow1.CounterValveC","31"),
                                            new Pump4000DemoParameter("Flow1.CounterValveD","3"),
                                            new Pump4000DemoParameter("Flow1.CounterValveE","0"),
                                            new Pump4000DemoParameter("Flow1.CounterValveF","0"),
                                            new Pump4000DemoParameter("Flow1.PurgeValve","0"),
                                            new Pump4000DemoParameter("Flow1.Pressure.Dac","166"),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Comment", new string[1] {"comment"}),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Status",new string[10] { "1", SecondsSinceEpoch(), VanquishUtilities.GetUTCOffsetInSeconds().ToString(), "admin", "1000", "500", "120", "3", "65", "140"}),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.ExecutionStatus","*"),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Availability",new string[2]{ "0", "0x4000"}),
                                            new Pump4000DemoParameter("Flow1.Diagnostics.Tightness.Parameters", new string[6]{ "10000", "50000", "30", "1", "40000", "10000"}),
                                            new Pump4000DemoParameter("Flow1.Pressure","68403"),
                                            new Pump4000DemoParameter("Flow1.Pressure.Factor","358547"),
                                            new Pump4000DemoParameter("Flow1.Pressure.Offset","159548"),
                                            new Pump4000DemoParameter("Flow1.Blk1.LastValve","1"),
                                            new Pump4000DemoParameter("Flow1.Blk1.FlowCalibration","-804"),
                                            new Pump4000DemoParameter("Flow1.Blk1.WorkLoad","0"),
                                            new Pump4000DemoParameter("Flow1.Blk1.ChangePistonStatus","0"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv1.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv1.Pressure","0"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv1.Pressure.Calib", new string[4]{"-204780", "-202410", "66928", "-55"}),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv1.pK","21763"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv1.maxEncoderDiff","1139"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv1.diffComp","10160"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv2.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv2.Pressure","0"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv2.Pressure.Calib", new string[4]{"-224272", "-222260", "66006", "-166"}),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv2.pK","21516"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv2.maxEncoderDiff","827"),
                                            new Pump4000DemoParameter("Flow1.Blk1.Drv2.diffComp","10471"),
                                            new Pump4000DemoParameter("Flow1.Blk2.LastValve","1"),
                                            new Pump4000DemoParameter("Flow1.Blk2.FlowCalibration","1494"),
                                            new Pump4000DemoParameter("Flow1.Blk2.WorkLoad","0"),
                                            new Pump4000DemoParameter("Flow1.Blk2.ChangePistonStatus","0"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv1.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv1.Pressure","0"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv1.Pressure.Calib", new string[4]{"-87529", "-86914", "62405", "-153"}),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv1.pK","23062"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv1.maxEncoderDiff","1023"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv1.diffComp","11154"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv2.Pressure.Dac","255"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv2.Pressure","0"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv2.Pressure.Calib", new string[4]{"-1295", "969", "61601", "-414"}),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv2.pK","21826"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv2.maxEncoderDiff","1037"),
                                            new Pump4000DemoParameter("Flow1.Blk2.Drv2.diffComp","11187"),
                                            new Pump4000DemoParameter("Flow1.SmartStrokeOutsideQueueRun","0"),       
                                            new Pump4000DemoParameter("Flow1.SmartStroke","0"),
                                            new Pump4000DemoParameter("Flow1.Mode", new string[2] { "1", "0" }, true, true),
                                            new Pump4000DemoParameter("Flow1.LinkID.StrokeSync", "0"),
                                            new Pump4000DemoParameter("FWVersion","01.60.00",true,false,true)};

        //additional parameters resp. HSeries for HPG
        private Pump4000DemoParameter[] m_additionalParametersVHHPG = {new Pump4000DemoParameter("ModelID","102"),
                                                new Pump4000DemoParameter("ModelID2","102"), 
                                                new Pump4000DemoParameter("Model","VH-P10-A"), 
                                                new Pump4000DemoParameter("Flow1.SolventSelector", new string[2]{"0","1"},true,true),
                                                new Pump4000DemoParameter("ModuleRevision","1"),
                                                new Pump4000DemoParameter("Flow1.MixerType","6")};
        //additional parameters for VF-P10
        private Pump4000DemoParameter[] m_additionalParametersVFHPG= {    new Pump4000DemoParameter("ModelID","108"),
                                                new Pump4000DemoParameter("ModelID2","108"),
                                                new Pump4000DemoParameter("Model","VF-P10-A"),
                                                new Pump4000DemoParameter("Flow1.SolventSelector", new string[2]{"0","1"},true,true),
                                                new Pump4000DemoParameter("ModuleRevision","1"),
                                                new Pump4000DemoParameter("Flow1.MixerType","2")};
        //additional parameters for VCP10
        private Pump4000DemoParameter[] m_additionalParametersVCP10A= {    new Pump4000DemoParameter("ModelID","112"),
                                                new Pump4000DemoParameter("ModelID2","112"),
                                                new Pump4000DemoParameter("Model","VC-P10-A"),
                                                new Pump4000DemoParameter("Flow1.SolventSelector", new string[2]{"0","1"},true,true),
                                                new Pump4000DemoParameter("ModuleRevision","1"),
                                                new Pump4000DemoParameter("Flow1.MixerType","2")};
        //additional parameters for VF-P20 (LPG)
        private Pump4000DemoParameter[] m_additionalParametersVFLPG= {new Pump4000DemoParameter("ModelID","103"),new Pump4000DemoParameter("ModelID2","103"), new Pump4000DemoParameter("Model","VF-P20-A"), 
                                                new Pump4000DemoParameter("ModuleRevision","1"),
                                                new Pump4000DemoParameter("Flow1.MixerType","3")};

        //additional parameters for VF-P32 (DGP)
        private Pump4000DemoParameter[] m_additionalParametersVFDGP= {  new Pump4000DemoParameter("ModelID","107"),new Pump4000DemoParameter("ModelID2","107"), new Pump4000DemoParameter("Model","VF-P32-A"), 
                                                new Pump4000DemoParameter("Flow1.MixerType","3"),
                                                new Pump4000DemoParameter("Flow2.MixerType","3")};
        //additional parameters for CP20
        private Pump4000DemoParameter[] m_additionalParametersVCP20A= {new Pump4000DemoParameter("ModelID","113"),new Pump4000DemoParameter("ModelID2","113"), new Pump4000DemoParameter("Model","VC-P20-A"), 
                                                new Pump4000DemoParameter("ModuleRevision","1"),
                                                new Pump4000DemoParameter("Flow1.MixerType","3")};
        //additional parameters for CP21
        private Pump4000DemoParameter[] m_additionalParametersVCP21A= {new Pump4000DemoParameter("ModelID","114"),new Pump4000DemoParameter("ModelID2","114"), new Pump4000DemoParameter("Model","VC-P21-A"), 
                                                new Pump4000DemoParameter("ModuleRevision","1"),
                                                new Pump4000DemoParameter("Flow1.MixerType","3")};
        //additional parameters for CP32
        private Pump4000DemoParameter[] m_additionalParametersVCP32A= {  new Pump4000DemoParameter("ModelID","115"),new Pump4000DemoParameter("ModelID2","115"), new Pump4000DemoParameter("Model","VC-P32-A"), 
                                                new Pump4000DemoParameter("Flow1.MixerType","3"),
                                                new Pump4000DemoParameter("Flow2.MixerType","3")};
        //additional parameters for CP33
        private Pump4000DemoParameter[] m_additionalParametersVCP33A= {  new Pump4000DemoParameter("ModelID","116"),new Pump4000DemoParameter("ModelID2","116"), new Pump4000DemoParameter("Model","VC-P33-A"), 
                                                new Pump4000DemoParameter("Flow1.MixerType","3"),
                                                new Pump4000DemoParameter("Flow2.MixerType","3")};
        //additional parameters for CP40
        private Pump4000DemoParameter[] m_additionalParametersVCP40A= {  new Pump4000DemoParameter("ModelID","117"),new Pump4000DemoParameter("ModelID2","117"), new Pump4000DemoParameter("Model","VC-P40-A"), 
                                                new Pump4000DemoParameter("Flow1.MixerType","3"),
                                                new Pump4000DemoParameter("Flow2.MixerType","3")};


        #region Simulation data
        /// <summary>
        /// One-shot timer with a 1000 ms interval. AutoReset is off and the elapsed handler
        /// re-enables the timer as its last step, so the next tick is scheduled only after the
        /// current handler returns. The real period is therefore one second plus the handler's own
        /// run time.
        /// </summary>
        private System.Timers.Timer m_pressUpdateTimer;
        /// <summary>
        /// One generator per channel node found in the configuration for this pump type, in node
        /// order. Entries stay null for nodes that are null, have no name, or are disabled. The
        /// whole array stays null when no channel nodes are found, and Send checks for that before
        /// forwarding acquisition commands.
        /// </summary>
        private PressureSignalGenerator[] m_sigGenerator;
        /// <summary>
        /// Lock shared by the timer handler, which writes m_currentPressure, and GetPressure, which
        /// reads it. The signal generators read m_currentPressure directly without taking this
        /// lock.
        /// </summary>
        private readonly object m_pressReadSyncObject = new object();
        #endregion

        #region Communication Variables
        /// <summary>
        /// Callback target used for logging, for triggering send-queue processing and for
        /// delivering responses. It is set by Attach and cleared by Detach. Both worker threads,
        /// the timer's exception path and the generators dereference it, so it must be attached
        /// before Connect.
        /// </summary>
        private IVanquish_DriverCallbacks m_driver;
        /// <summary>
        /// The single outbox for every reply, solicited or not. Send, the timer handler, tightness
        /// threads and signal generators all write to it, and only the response thread reads it
        /// during normal operation. All access goes through SyncResponseQueueWrite and
        /// SyncResponseQueueRead, which lock on the queue object itself.
        /// </summary>
        private Queue<VanquishCommPackage> m_responseQueue;		//queue for responses
        /// <summary>
        /// Becomes true only when the response thread delivers the ~StatusEnd line that Connect
        /// queues last. It gates the firmware-download and connected-with properties, and Connect
        /// and Disconnect both reset it to false.
        /// </summary>
        private bool m_connected;
        /// <summary>
        /// Set by SendThread when it starts and cleared when it leaves its loop. Disconnect polls
        /// it together with m_responseThreadRunning to know that both loops have ended.
        /// </summary>
        private bool m_sendThreadRunning;
        /// <summary>
        /// Same role for ResponseThread: true from the start of the loop until the loop exits.
        /// </summary>
        private bool m_responseThreadRunning;
        /// <summary>
        /// Stop request checked by both worker loops on every pass. Disconnect sets it, waits for
        /// both running flags to clear, then resets it so that threads started later do not exit at
        /// once.
        /// </summary>
        private bool m_stopCommunicationThreads;
        /// <summary>
        /// Configuration source for limits, units, channel nodes and channel attributes. The
        /// constructor and ReadPressureSignalsFromCfg read it.
        /// </summary>
        private VanquishPump_ConfigurationParser m_cfg;

        #endregion Communication Variables
        #region Members
        /// <summary>
        /// Taken from the configuration in the constructor. It selects the base table, the
        /// model-specific table and the limit defaults.
        /// </summary>
        VPUMP_ModelIDs m_modelID;
        /// <summary>
        /// Decides two things: whether the limit sections are named Pump1/Pump2 or just Pump, and
        /// how signal-generator channels map to pressure slots. Its enum name is also the key for
        /// looking up channel nodes.
        /// </summary>
        PumpModelVariantEnums m_pumpType;
        /// <summary>
        /// Flat list of every simulated parameter. Lookups scan it linearly by exact ID.
        /// FindDemoParameter returns the first match, while InternalUpdate changes every entry with
        /// that ID. The Send loop stops at the first exact match.
        /// </summary>
        ArrayList m_parameters;
        /// <summary>
        /// Two-element arrays indexed by flow number minus one. Nominal and actual flow come from
        /// FlowUpdatedEventHandler. The pressure is recomputed by the timer from the actual flow
        /// and is shared with the generators.
        /// </summary>
        double[] m_currentNomFlow, m_currentActFlow, m_currentPressure;
        /// <summary>
        /// Per-slot limits read from the configuration in the constructor; slot 1 is filled only
        /// for two-flow models. m_pressFactor holds the result of converting 1.0 in the configured
        /// pressure unit, and scales the pressure before it is sent and the upper limit before it
        /// is compared.
        /// </summary>
        double[] m_minPress, m_maxPress, m_maxFlow, m_pressFactor;
        /// <summary>
        /// Timer ticks left until cam revolutions are next sent. It starts at 5, so the first
        /// report comes on the fifth tick, and it is then reset to 10.
        /// </summary>
        int m_callsTillNextSendCamRevolution = 5;
        /// <summary>
        /// Filled only from a Clock.TimeZone command whose ID itself contains '='. Until then it is
        /// null, which String.Format writes as an empty field in the tightness status lines.
        /// </summary>
        string m_UTCOffsetInSeconds;
        /// <summary>
        /// Per-flow purge flag set by OnStartStopPurge. While it is set, the timer forces the
        /// slot's pressure to zero, and the response thread reports the purge flow and checks the
        /// purge time.
        /// </summary>
        private bool[] m_pendingPurge = new bool[2];
        /// <summary>
        /// Mode value to restore when a pending purge runs out. It defaults to 1 for both flows and
        /// is overwritten each time a purge starts from a non-purge mode.
        /// </summary>
        private int[] m_modeBeforePurge = new int[] { 1, 1 };
        /// <summary>
        /// Local time at which each flow's pending purge started; OnUpdatePurgeProperty compares it
        /// with PurgeTime.
        /// </summary>
        private System.DateTime[] m_startPurgeTime = new System.DateTime[2];
        #endregion Members
        #region Constructor
        /// <summary>Constructor.</summary>
        public VanquishPump_Communication_Virtual(VanquishPump_ConfigurationParser cfg, PumpModelVariantEnums pumpType)
            : this(cfg, pumpType, "1.10")
        {
        }
        /// <summary>
        /// Builds the simulated device. The order is fixed: base table, conversion factors,
        /// model-specific limits and tables, firmware version, then signal generators.
        /// InternalUpdate only changes entries that are already in m_parameters, so each limit
        /// override must come after the AddRange that brings in its entry.
        /// </summary>
        public VanquishPump_Communication_Virtual(VanquishPump_ConfigurationParser cfg, PumpModelVariantEnums pumpType, string firmwareVersion)
        {
            m_pumpType = pumpType;

            // The Elapsed handler runs on a thread-pool thread. The timer stays stopped until
            // Connect enables it.
            m_pressUpdateTimer = new System.Timers.Timer(1000);
            m_pressUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_pressUpdateTimer_Elapsed);
            // One-shot mode: the handler's last line re-arms the timer, which avoids overlapping
            // ticks.
            m_pressUpdateTimer.AutoReset = false;

            // Capacity 32 is only a starting size; the queue grows as replies pile up.
            m_responseQueue = new Queue<VanquishCommPackage>(32);
            m_connected = false;

            m_cfg = cfg;
            // The cast below is never read again; the enum value itself drives the switch.
            m_modelID = m_cfg.PumpModelID;
            int modelID = (int)m_modelID;

            // Non-generic list, so every lookup casts entries back to Pump4000DemoParameter in its
            // foreach.
            m_parameters = new ArrayList();
            // Only VHPGB takes the H-series table. Every other ID, including IDs handled by the
            // default case, gets the FC-series table.
            if (m_modelID == VPUMP_ModelIDs.VHPGB)
            {
                m_parameters.AddRange(m_commonParametersHSeries);
            }
            else
            {
                m_parameters.AddRange(m_commonParametersFCSeries);
            }

            m_currentNomFlow = new double[2];
            m_currentActFlow = new double[2];
            m_currentPressure = new double[2];
            m_minPress = new double[2];
            m_maxPress = new double[2];
            m_maxFlow = new double[2];
            m_pressFactor = new double[2];
            // Computes a factor for both slots, even on single-flow models, so that index 1 is
            // always valid in the timer.
            for (int i = 0; i < 2; i++)
            {
                String limitPumpNr;
                // For DGP the sections are Pump1 and Pump2; for example i = 1 gives Pump2. Every
                // other pump type reads section Pump for both slots.
                if (pumpType == PumpModelVariantEnums.DGP) // DualGradient
                {
                    limitPumpNr = string.Format("Pump{0:d}", i + 1);
                }
                else
                {
                    limitPumpNr = "Pump";// SGP|FLGP|FFHPG|FSHPG|CHPG
                }
                // Falls back to bar when the configuration gives no pressure unit.
                string pressUnit = m_cfg.LimitParameter(limitPumpNr, "Pressure", "Unit", "bar");
                CmHelpers.UnitConversion conv = new CmHelpers.UnitConversion();
                // If the unit name does not map to a convertible pressure unit, the factor stays
                // 1.0 and pressures are sent unscaled.
                if (conv.PhysUnitIsConvertible(UnitConversion.PhysUnitEnum.UNIT_Pressure, conv.PhysUnitFindLatin(pressUnit)))
                {
                    m_pressFactor[i] = conv.PhysUnitConvert(conv.PhysUnitFindLatin(pressUnit), UnitConversion.PhysUnitEnum.UNIT_Pressure, 1.0);
                }
                else
                {
                    // A factor of 1.0 means limits and sent pressures use the same numbers as the
                    // configured limits.
                    m_pressFactor[i] = 1.0;
                }
            }
            // Each case sets limit defaults for slot 0, and also slot 1 on two-flow models, then
            // appends the model table and overrides the upper pressure limit and its maximum. The
            // default case leaves m_maxFlow at zero. For such a model the timer keeps the pressure
            // at zero and sends none.
            switch (m_modelID)
            {
                case VPUMP_ModelIDs.VHPGB:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Maximum", 1500.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump", "Flow", "Maximum", 10.0);
                    // The model table adds ModelID, Model and mixer-type entries after the base
                    // table, so the base entries come first in the list.
                    m_parameters.AddRange(m_additionalParametersVHHPG);
                    // InternalUpdate writes only index 0 and sends nothing; no connection exists
                    // yet, so the new value reaches the driver through the connect-time replay.
                    InternalUpdate("Flow1.Pressure.UpperLimit", "150000");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "160000");
                    break;
                case VPUMP_ModelIDs.VFHPGB:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Maximum", 1034.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump", "Flow", "Maximum", 8.0);
                    m_parameters.AddRange(m_additionalParametersVFHPG);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "103400");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "103421");
                    break;
                case VPUMP_ModelIDs.VFLPGA:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Maximum", 1034.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump", "Flow", "Maximum", 8.0);
                    m_parameters.AddRange(m_additionalParametersVFLPG);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "103400");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "103421");
                    break;
                case VPUMP_ModelIDs.VFDGPA:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump1", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump1", "Pressure", "Maximum", 1034.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump1", "Flow", "Maximum", 8.0);
                    m_minPress[1] = m_cfg.DoubleLimitParameter("Pump2", "Pressure", "Minimum", 0.0);
                    m_maxPress[1] = m_cfg.DoubleLimitParameter("Pump2", "Pressure", "Maximum", 1034.0);
                    m_maxFlow[1] = m_cfg.DoubleLimitParameter("Pump2", "Flow", "Maximum", 8.0);
                    // Two-flow models also get the Flow2 parameter set before their own table, so
                    // the Flow2 overrides below find their entries.
                    m_parameters.AddRange(m_commonDGPParametersFCSeries);
                    m_parameters.AddRange(m_additionalParametersVFDGP);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "103400");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "103421");
                    InternalUpdate("Flow2.Pressure.UpperLimit", "103400");
                    InternalUpdate("Flow2.Pressure.UpperLimit.Max", "103421");
                    break;
                case VPUMP_ModelIDs.VCP40A:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Maximum", 700.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump", "Flow", "Maximum", 10.0);
                    m_parameters.AddRange(m_additionalParametersVCP40A);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "70000");
                    break;
                case VPUMP_ModelIDs.VCP33A:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump1", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump1", "Pressure", "Maximum", 700.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump1", "Flow", "Maximum", 10.0);
                    m_minPress[1] = m_cfg.DoubleLimitParameter("Pump2", "Pressure", "Minimum", 0.0);
                    m_maxPress[1] = m_cfg.DoubleLimitParameter("Pump2", "Pressure", "Maximum", 700.0);
                    m_maxFlow[1] = m_cfg.DoubleLimitParameter("Pump2", "Flow", "Maximum", 10.0);
                    m_parameters.AddRange(m_commonDGPParametersFCSeries);
                    m_parameters.AddRange(m_additionalParametersVCP33A);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "70000");
                    InternalUpdate("Flow2.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow2.Pressure.UpperLimit.Max", "70000");
                    break;
                case VPUMP_ModelIDs.VCP32A:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump1", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump1", "Pressure", "Maximum", 700.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump1", "Flow", "Maximum", 10.0);
                    m_minPress[1] = m_cfg.DoubleLimitParameter("Pump2", "Pressure", "Minimum", 0.0);
                    m_maxPress[1] = m_cfg.DoubleLimitParameter("Pump2", "Pressure", "Maximum", 700.0);
                    m_maxFlow[1] = m_cfg.DoubleLimitParameter("Pump2", "Flow", "Maximum", 10.0);
                    m_parameters.AddRange(m_commonDGPParametersFCSeries);
                    m_parameters.AddRange(m_additionalParametersVCP32A);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "70000");
                    InternalUpdate("Flow2.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow2.Pressure.UpperLimit.Max", "70000");
                    break;
                case VPUMP_ModelIDs.VCP21A:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Maximum", 700.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump", "Flow", "Maximum", 10.0);
                    m_parameters.AddRange(m_additionalParametersVCP21A);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "70000");
                    break;
                case VPUMP_ModelIDs.VCP20A:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Maximum", 700.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump", "Flow", "Maximum", 10.0);
                    m_parameters.AddRange(m_additionalParametersVCP20A);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "70000");
                    break;
                case VPUMP_ModelIDs.VCP10A:
                    m_minPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Minimum", 0.0);
                    m_maxPress[0] = m_cfg.DoubleLimitParameter("Pump", "Pressure", "Maximum", 700.0);
                    m_maxFlow[0] = m_cfg.DoubleLimitParameter("Pump", "Flow", "Maximum", 10.0);
                    m_parameters.AddRange(m_additionalParametersVCP10A);
                    InternalUpdate("Flow1.Pressure.UpperLimit", "70000");
                    InternalUpdate("Flow1.Pressure.UpperLimit.Max", "70000");
                    break;
                default:
                    break;
            }

            // Runs after all tables are added, so it replaces the FWVersion default of whichever
            // base table was used. The shorter constructor passes "1.10".
            InternalUpdate("FWVersion", firmwareVersion);

            // Must run last: it needs m_pumpType and m_cfg, and passes this object to each
            // generator so they can read pressure and queue data.
            ReadPressureSignalsFromCfg();
        }
        #endregion
        #region IVanquish_Communication Members
        /// <summary>Attaches a driver callbacks object.</summary>
        public void Attach(IVanquish_DriverCallbacks drv)
        {
            // Only stores the reference. Connect and Send need it, so Attach must come first.
            m_driver = drv;
        }
        /// <summary>Detaches a driver callbacks object. All methods on it should fail after this call.</summary>
        public void Detach()
        {
            // Stops the timer and both threads before clearing the driver, so no loop is still
            // running when the reference becomes null.
            Disconnect();
            m_driver = null;
        }
        /// <summary>Start processing communication.</summary>
        public void Connect()
        {
            // Reset so the status reads as not connected until the response thread sees ~StatusEnd
            // again.
            m_connected = false;

            // Cleared before the threads start, otherwise they would exit on their first check.
            m_stopCommunicationThreads = false;

            //Thread send thread
            Thread sendThread = new Thread(new ThreadStart(SendThread));
            sendThread.Name = "Simulate sending commands";
            sendThread.IsBackground = true;
            // Background threads do not keep the process alive at exit.
            sendThread.Start();

            //Thread response thread
            Thread responseThread = new Thread(new ThreadStart(ResponseThread));
            responseThread.Name = "Simulate responses";
            responseThread.IsBackground = true;
            responseThread.Start();

            // Starts the pressure simulation; each tick re-arms the timer for the next one.
            m_pressUpdateTimer.Enabled = true;

            // Replays every parameter marked m_sendAtConnect as '~ID=v1,v2,...'. For example,
            // LeakSensor.Timing becomes '~LeakSensor.Timing=180,10,600'. These lines are queued
            // before ~StatusEnd, so the driver has the full state when the connection is reported.
            foreach (Pump4000DemoParameter demoParam in m_parameters)
            {
                if (demoParam.m_sendAtConnect)
                {
                    StringBuilder result = new StringBuilder();

                    //now collect parameters
                    for (int j = 0; j < demoParam.m_currValues.Length; j++)
                    {
                        // Values of entries flagged m_sendAsString are wrapped in double quotes;
                        // for example Serial is sent as '~Serial="1234567"'.
                        if (demoParam.m_sendAsString)
                        {
                            result.Append("\"" + demoParam.m_currValues[j] + "\"");
                        }
                        else
                        {
                            result.Append(demoParam.m_currValues[j]);
                        }
                        // A comma goes between values but not after the last one; a single value
                        // gets no comma at all.
                        if (j != demoParam.m_currValues.Length - 1)
                        {
                            result.Append(',');
                        }
                    }

                    // Unlike SendUnsolicited(Pump4000DemoParameter), these connect-time lines
                    // carry no trailing newline.
                    string response = string.Format("~{0}={1}", demoParam.m_intUSBId, result.ToString());
                    SendUnsolicited(response);
                }
            }

            // The fixed error-log lines follow the parameters and come before ~StatusEnd.
            foreach (String errLogEntry in m_errorlogentries)
            {
                SendUnsolicited(errLogEntry);
            }

            // ~StatusEnd should be last command to be sent!!!
			SendUnsolicited("~StatusEnd\n");
        }
        
        /// <summary>
        /// Error-log lines queued verbatim, in array order, during every Connect.
        /// </summary>
        String[] m_errorlogentries = new String[]{"~ErrorLog=1,0,1,0,0,0,0,Flow2,0,4113,\"Selftest failed because pressure is out of range. Code 4113.\""};

        /// <summary>Stop processing communication.</summary>
        public void Disconnect()
        {
            // Disabled first, so no new pressure tick starts while the threads wind down.
            m_pressUpdateTimer.Enabled = false;
            m_stopCommunicationThreads = true;

            // Polls every 100 ms until both loops have cleared their running flags. If Connect
            // never ran, both flags are false and this returns at once. The send loop sleeps 10 ms
            // per pass, and the response loop about 100 ms plus its delivery work.
            while (m_responseThreadRunning ||
                   m_sendThreadRunning)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Cleared so that threads started by a later Connect keep running; Connect clears it
            // too.
            m_stopCommunicationThreads = false;

            VanquishCommPackage vcmd;
            while (SyncResponseQueueRead(out vcmd)) ;
            m_connected = false;
        }
        /// <summary>Returns the firmware download status.</summary>
        public EFirmwareDownloadStatus EFirmwareDownloadStatus
        {
            get
            {
                // Download support is reported only while connected; PerformDownload does nothing
                // in any case.
                if (m_connected)
                {
                    return EFirmwareDownloadStatus.Supported;
                }
                return EFirmwareDownloadStatus.Unsupported;
            }
        }
        /// <summary>Indicates if communication is connected</summary>
        public ConnectedWith ConnectedWithInstance
        {
            get
            {
                if (m_connected)
                {
                    return ConnectedWith.demoInstance;
                }
                return ConnectedWith.none;
            }
        }
        #endregion

        /// <summary>
        /// This method may update the internal (pressure related) parameter list.
        /// It updates all matching items from the Array
        /// <see cref="VanquishPump_Communication_Virtual.m_parameters"/>.
        /// </summary>
        /// <param name="paramID">The ID of the parameter, this is the string that appears
        /// before the = sign when sending parameters to the MCU</param>
        /// <param name="value">The new value of the first entry.</param>
        private void InternalUpdate(string paramID, string value)
        {
            // Sets index 0 of every entry whose ID equals paramID and sends nothing. A null or
            // empty ID matches nothing. The constructor uses it before any connection exists.
            foreach (Pump4000DemoParameter item in m_parameters)
            {
                // Ordinal CompareTo is not used here; CompareTo is culture-sensitive, and equality
                // only holds for equal strings in practice.
                if (!string.IsNullOrEmpty(paramID) && paramID.CompareTo(item.m_intUSBId) == 0)
                {
                    item.m_currValues[0] = value;
                }
            }
        }

        /// <summary>
        /// Like the two-argument form, but writes a chosen index. The index is checked against each
        /// matching entry, so an index that is negative or too large is ignored without error. When
        /// send is true, each updated entry is queued as a '~ID=...' line.
        /// </summary>
        private void InternalUpdate(string paramID, string value, int index, bool send)
        {
            foreach (Pump4000DemoParameter item in m_parameters)
            {
                if (!string.IsNullOrEmpty(paramID) && paramID.CompareTo(item.m_intUSBId) == 0)
                {
                    // Entries with fewer values than index + 1 are skipped, not resized.
                    if (index >= 0 && item.m_currValues.Length > index)
                    {
                        item.m_currValues[index] = value;
                        if (send)
                        {
                            // Broadcasts the whole value list of the entry, not just the changed
                            // value.
                            SendUnsolicited(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand used by the reset handlers to write one value and broadcast the entry at once.
        /// </summary>
        private void InternalUpdateAndSend(string paramID, string value, int index)
        {
            InternalUpdate(paramID, value, index, true);
        }

        #region communication implementation
        #region Receive/Send/Methods
        /// <summary>
        /// Simulates the device's handling of one command. A first pass over the list refreshes
        /// wellness timestamps and answers a read or write of an entry with the exact ID. Then
        /// acquisition, time zone, lock, sampler, tightness, interlink and abort commands are
        /// handled; most of these return early. Unprocessed commands are checked for consumption
        /// and waste resets, and anything still unmatched gets a plain OK.
        /// </summary>
        public void Send(VanquishCommPackage cmd)
        {
            // Every command is logged before processing, so the log shows it even if handling
            // throws.
            m_driver.DumpWithTime("S: <{0}>", cmd.SendString);
            bool processed = false;

            //send responses
            foreach (Pump4000DemoParameter demoParam in m_parameters)
            {
                Pump4000DemoWellnessTimeParameter timeParam = demoParam as Pump4000DemoWellnessTimeParameter;
                // A wellness entry whose reset command equals cmd.ID gets fresh timestamps and is
                // broadcast. The loop continues, so an exact-ID match later in the same pass can
                // also answer.
                if (timeParam != null && timeParam.TriggerChange(cmd.ID))
                {
                    processed = true;
                    SendUnsolicited(demoParam);
                }
                // Only an exact ID match counts here. IDs carrying '=' or extra text are left to
                // the prefix checks further down.
                if (!string.IsNullOrEmpty(cmd.ID) && cmd.ID.CompareTo(demoParam.m_intUSBId) == 0)
                {
                    processed = true;
                    // A send string without '=' is a query. The reply is the send string, '=' and
                    // all current values; for example 'Flow1.Pressure' gives 'Flow1.Pressure=23'
                    // with the FC-series table.
                    if (!cmd.SendString.Contains("="))
                    {
                        //send entire channel
                        SendResponse(cmd, CollectResponse(cmd, demoParam));
                        // The scan stops at the first exact match, so later entries are not
                        // checked for wellness reset commands.
                        break;
                    }
                    else
                    {
                        //now send this parameter
                        if (demoParam.m_genSepOKAnswer)
                        {
                            //send "ID=OK"
                            SendResponse(cmd, cmd.ID + "=OK");
                        }

                        // Single-value entries and the two Mode entries take the integers that the
                        // parser returns at positions 0 and 1. A missing or non-integer value is
                        // stored as "0", so even text entries such as Flow1.Name end up "0" when
                        // written.
                        if (demoParam.m_currValues.Length == 1 || cmd.ID.CompareTo("Flow1.Mode") == 0 ||
                                                                  cmd.ID.CompareTo("Flow2.Mode") == 0)
                        {
                            int? value = VanquishUtilities.GetIntParameterFromResponse(cmd.SendString, 0);
                            int? value2 = VanquishUtilities.GetIntParameterFromResponse(cmd.SendString, 1);
                            // Handle different values for Vanquish commands "Purge" and "PurgeSample"
                            if (cmd.ID.CompareTo("Flow1.Mode") == 0)
                            {
                                // Purge bookkeeping runs before the new mode is stored, because
                                // OnStartStopPurge compares the new value with the stored old
                                // mode.
                                if (value.HasValue)
                                {
                                    OnStartStopPurge(1, value.Value);
                                }
                            }
                            else if (cmd.ID.CompareTo("Flow2.Mode") == 0)
                            {
                                if (value.HasValue)
                                {
                                    OnStartStopPurge(2, value.Value);
                                }
                            }
                            // The second integer is stored only when the entry has a second slot,
                            // which for this branch means the Mode entries.
                            demoParam.m_currValues[0] = value.HasValue ? value.ToString() : "0";
                            if (demoParam.m_currValues.Length > 1)
                            {
                                demoParam.m_currValues[1] = value2.HasValue ? value2.ToString() : "0";
                            }
                            // Entries without m_genSepOKAnswer echo the send string as the reply.
                            // Entries created with it set have already received 'ID=OK' above.
                            // They now also get an unsolicited '~ID=value' line built from the
                            // command's Value.
                            if (!demoParam.m_genSepOKAnswer)
                            {
                                SendResponse(cmd, cmd.SendString);
                            }
                            else
                            {
                                // Special handling for Flow(x).Mode response format
                                SendUnsolicited(string.Format("~{0}={1}", cmd.ID, cmd.Value));
                            }
                        }
                        else
                        {
                            //have multiple values
                            string sendVal = "=";
                            // Multi-value write. The text after the first '=' is split at commas,
                            // and each non-empty part replaces the value at the same position;
                            // empty parts keep the stored value. For example, stored '0','1'
                            // written with 'X=,5' becomes '0','5'. The reply lists one value per
                            // part sent.
                            if (!string.IsNullOrEmpty(cmd.SendString) && cmd.SendString.Contains("="))
                            {
                                int startPos = 1 + cmd.SendString.IndexOf('=');
                                // Parts map to positions in order, so the number of parts decides
                                // how many stored values are touched.
                                string[] parts = cmd.SendString.Substring(startPos).Split(',');
                                for (int i = 0; i < parts.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(parts[i]))
                                    {
                                        // Values are stored as raw text, without any quoting or
                                        // integer parsing.
                                        demoParam.m_currValues[i] = parts[i];
                                    }
                                    sendVal = sendVal + demoParam.m_currValues[i];
                                    // The comma is added between echoed values only, matching the
                                    // part count.
                                    if (i < parts.Length - 1)
                                    {
                                        sendVal = sendVal + ",";
                                    }
                                }
                            }
                            if (!demoParam.m_genSepOKAnswer)
                            {
                                // The reply is prefixed with the command index string and '~',
                                // followed by the ID and the values.
                                SendResponse(cmd, cmd.CommandIndexStr + "~" + cmd.ID + sendVal);
                            }
                            else
                            {
                                SendUnsolicited(demoParam);
                            }
                        }
                        // The written entry ends the scan, as in the read case.
                        break;
                    }
                }
            }

            //check for command for start/stop aquisition
            if (cmd.SendString.Contains(@"PressAcq") || 
                cmd.SendString.Contains(@"PressWPAcq") ||
                cmd.SendString.Contains(@"PressEPAcq"))
            {
                // Acquisition commands are matched by substring of the send string and forwarded
                // to every generator. Each generator checks whether the command names its own
                // channel.
                if (m_sigGenerator != null)
                {
                    for (int i = 0; i < m_sigGenerator.Length; i++)
                    {
                        if (m_sigGenerator != null && m_sigGenerator[i] != null)
                        {
                            // Null slots are channels that were disabled or unnamed at
                            // construction.
                            m_sigGenerator[i].GotAcqCommand(cmd.SendString);
                        }
                    }
                }
            }

            // From here on at most one branch applies, and all but the abort branch return. Those
            // commands therefore skip the reset checks and the fallback OK at the end, and get
            // only the replies their own handlers produce.
            if (cmd.ID.StartsWith("Clock.TimeZone"))
            {
                // Only an ID that itself contains one '=' yields an offset; for example
                // 'Clock.TimeZone=3600' stores "3600".
                String[] parts = cmd.ID.Split('=');
                if (parts.Length == 2)
                {
                    // The stored text is passed into later tightness status lines as is.
                    m_UTCOffsetInSeconds = parts[1];
                }
                // Returns with no reply of its own; any reply came from the exact-ID match in the
                // first pass.
                return;
            }
            else if (cmd.ID.Equals("Lock") || cmd.ID.EndsWith(".Lock") ||
                cmd.ID.Equals("Unlock") || cmd.ID.EndsWith(".Unlock"))
            {
                // Lock and Unlock IDs, with or without a prefix, update the bitmask and the
                // matching LockedBy entry, and always end with OK.
                HandleLockingCommands(cmd);
                return;
            }
            else if (cmd.ID.StartsWith("Flow1.PurgeViaSamplerAvailability") ||
                cmd.ID.StartsWith("Flow2.PurgeViaSamplerAvailability"))
            {
                // swap parameters values
                Pump4000DemoParameter demoParam = FindDemoParameter(cmd.ID);
                // The generic write above has already stored the first value. The second is now
                // set to its complement: "0" gives "1", and anything else gives "0". The pair is
                // then broadcast.
                if (demoParam != null)
                {
                    if (demoParam.m_currValues[0] == "0")
                    {
                        demoParam.m_currValues[1] = "1";
                    }
                    else
                    {
                        demoParam.m_currValues[1] = "0";
                    }

                    SendUnsolicited(demoParam);
                }
                return;
            }  
            else if (cmd.ID.StartsWith("Flow1.Diagnostics.Tightness.OverrideFailure") ||
                cmd.ID.StartsWith("Flow2.Diagnostics.Tightness.OverrideFailure"))
            {
                // Checked before the generic Tightness branch below, which would otherwise take
                // this ID by its prefix.
                Diagnostics_Basic_Tightness_OverrideFailure(cmd);
                return;
            }
            else if (cmd.ID.StartsWith("Interlink.Info=1"))
            {
                // Answers an interlink information request with a fixed message line followed by
                // OK.
                SendUnsolicited("~Message=!generic,0,996,\" VPUMP-1234567; Node id: *; Features: 0xE \"");
                SendOk(cmd);
                return;
            }
            else if (cmd.ID.StartsWith("Flow1.Interlink.ConfigurationCheck") ||
                cmd.ID.StartsWith("Flow2.Interlink.ConfigurationCheck"))
            {
                // Configuration checks always succeed with OK.
                SendOk(cmd);
                return;
            }
            else if(cmd.ID.StartsWith("Flow1.Diagnostics.Tightness.Availability") ||
                cmd.ID.StartsWith("Flow2.Diagnostics.Tightness.Availability"))
            {
                Pump4000DemoParameter demoParam = FindDemoParameter(cmd.ID);
                // The second value follows the first: "1" maps to "0x0000", and any other value to
                // "0x4000". The entry is then broadcast. Like the override branch, this must come
                // before the generic Tightness prefix check.
                demoParam.m_currValues[1] = (demoParam.m_currValues[0] == "1") ? "0x0000" : "0x4000";
                SendUnsolicited(demoParam);
                return;
            }
            else if (cmd.ID.StartsWith("Flow1.Diagnostics.Tightness") || 
                cmd.ID.StartsWith("Flow2.Diagnostics.Tightness"))
            {
                // Any other Tightness ID, such as a start command or a .Parameters request, goes
                // to Diagnostics_Basic_Tightness.
                Diagnostics_Basic_Tightness(cmd);
                return;
            }
            else if (cmd.ID.StartsWith("Flow1.Diagnostics.Abort") ||
                cmd.ID.StartsWith("Flow2.Diagnostics.Abort"))
            {
                // Abort sends a busy reply and clears the running flag that the simulation thread
                // polls. It then blocks until that thread ends, which can take up to about one
                // second because the thread sleeps one second per step. Finally it sends OK.
                SendBusy(cmd);
                int flowIndex = FlowIndex(cmd.ID);
                m_diagnosticsRunning[flowIndex] = false;
                // With no thread ever started for this flow the slot is null and Join is skipped.
                // There is no return after this branch, so execution continues to the checks
                // below.
                m_simulationThread[flowIndex]?.Join();
                SendOk(cmd);
            }

            // following parameters will only be set if they had not been processed before
            if (!processed)
            {
                // Reset commands are matched by substring for flows 1 and 2 and suffixes A to F;
                // for example 'Flow2.ConsumptionCReset'. Each match echoes the command and folds
                // the given amount into the consumption entry.
                for (int flowNum = 1; flowNum <= 2; flowNum++)
                {
                    for (char suffix = 'A'; suffix <= 'F'; suffix++)
                    {
                        // Builds the twelve candidate reset names in turn: Flow1.ConsumptionAReset
                        // up to Flow2.ConsumptionFReset.
                        string totalVolResetString = string.Format("Flow{0:d}.Consumption{1}Reset", flowNum, suffix);
                        if (cmd.SendString.Contains(totalVolResetString))
                        {
                            // The echo is queued before any values change, so the driver sees it
                            // before the broadcast entry.
                            SendEcho(cmd);
                            processed = true;

                            // Reset TotalConsumption with consumption
                            string newName = VanquishUtilities.GetStringParameterFromResponse(cmd.SendString, 0);

                            // The second parameter is the amount. When it is missing, only the
                            // echo is sent and nothing is stored.
                            int? consumption = VanquishUtilities.GetIntParameterFromResponse(cmd.SendString, 1);
                            if (consumption != null)
                            {
                                // Looks up the running total for the same flow and suffix; that
                                // total entry itself is never changed here.
                                Pump4000DemoParameter totalConsumptionItem = FindDemoParameter(
                                    string.Format("Flow{0:d}.TotalConsumption{1}", flowNum, suffix));
                                int totalConsumptionVal;
                                // Adds the stored total when it exists and parses as an integer.
                                // For example, a reset of 100 on Flow1, suffix A, with the
                                // FC-series total of 611 stores 711.
                                if (totalConsumptionItem != null &&                            
                                    int.TryParse(totalConsumptionItem.m_currValues[0], out totalConsumptionVal))
                                {
                                    consumption += totalConsumptionVal;
                                }
                                string consumptionStr = string.Format("Flow{0:d}.Consumption{1}", flowNum, suffix);
                                // The name is stored in quotes; an empty or missing name becomes
                                // two quote characters.
                                string nameToSet = String.IsNullOrEmpty(newName) ? "\"\"" : "\"" + newName + "\"";

                                // due to Vanquish embedded driver behavior, we only set the value that is relevant here
                                // if the other parameters are also updated, we set the complete result string
                                InternalUpdate(consumptionStr, nameToSet, 2, false); //       Name
                                // The name at index 2 is written silently first. Then the amount
                                // at index 3 is written and the entry is broadcast once, so the
                                // single line carries both changes.
                                InternalUpdateAndSend(consumptionStr, consumption.ToString(), 3);  // total volume
                            }
                        }
                    }
                    // Same pattern for waste volume, except that the base added is the flow's
                    // TotalVolume entry.
                    string wasteResetString = string.Format("Flow{0:d}.WasteVolumeReset", flowNum);
                    if (cmd.SendString.Contains(wasteResetString))
                    {
                        SendEcho(cmd);
                        processed = true;

                        // Reset TotalConsumption with consumption
                        string newName = VanquishUtilities.GetStringParameterFromResponse(cmd.SendString, 0);
                        // Without an amount, the waste entry stays as it was after the echo.
                        int? consumption = VanquishUtilities.GetIntParameterFromResponse(cmd.SendString, 1);
                        if (consumption != null)
                        {
                            // For example, a Flow1 reset of 50 with the FC-series TotalVolume of
                            // 711 stores 761 in WasteVolume.
                            Pump4000DemoParameter wasteVolumeItem = FindDemoParameter(string.Format("Flow{0:d}.TotalVolume", flowNum));
                            int totalConsumptionVal;
                            if (wasteVolumeItem != null &&
                                int.TryParse(wasteVolumeItem.m_currValues[0], out totalConsumptionVal))
                            {
                                consumption += totalConsumptionVal;
                            }
                            string wasteValStr = string.Format("Flow{0:d}.WasteVolume", flowNum);
                            // Same quoting rule as for the consumption name.
                            string nameToSet = String.IsNullOrEmpty(newName) ? "\"\"" : "\"" + newName + "\"";

                            // due to Vanquish embedded driver behavior, we only set the value that is relevant here
                            // if the other parameters are also updated, we set the complete result string
                            InternalUpdate(wasteValStr, nameToSet, 2, false); //       Name
                            // Name first without sending, then amount with a single broadcast, as
                            // above.
                            InternalUpdateAndSend(wasteValStr, consumption.ToString(), 3);  // total volume
                        }
                    }
                }
            }
            // Anything that matched nothing gets 'prefix=OK'. When the send string has no '=', the
            // prefix is empty and the reply is just 'OK'.
            if (!processed)
            {
                SendOk(cmd);
            }
        }

        /// <summary>
        /// One tightness simulation thread per flow, indexed 0 for Flow1 and 1 for Flow2. Abort
        /// joins the thread in its slot.
        /// </summary>
        private Thread[] m_simulationThread = new Thread[2];
        /// <summary>
        /// Marks a running tightness test per flow. It is also the abort signal: the thread checks
        /// it before every step and stops when it reads false.
        /// </summary>
        private bool[] m_diagnosticsRunning = new bool[2];
        /// <summary>
        /// Starts a tightness run on its own thread unless one is already running for that flow. A
        /// running flow gets the command up to '=' plus '!Error'. A .Parameters ID is not started;
        /// its package is queued again with its current Response text.
        /// </summary>
        internal void Diagnostics_Basic_Tightness(VanquishCommPackage cmd)
        {
            int flowIndex = FlowIndex(cmd.ID);
            // Checked before the running flag, so parameter requests are answered even while a
            // test runs.
            if (cmd.ID.EndsWith(".Parameters"))
            {
                SendResponse(cmd, cmd.Response);
                return;
            }

            // A duplicate start is rejected with an error reply and the running thread is left
            // alone.
            if (m_diagnosticsRunning[flowIndex])
            {
                // Keeps everything up to and including the first '='; with no '=' the prefix is
                // empty and the reply is just '!Error' plus a newline.
                string sendStr = cmd.SendString.Substring(0, cmd.SendString.IndexOf('=') + 1);
                sendStr += "!Error\n";
                SendResponse(cmd, sendStr);
                return;
            }
            // The flag is set before the thread starts, so a second start arriving right away is
            // rejected.
            m_diagnosticsRunning[flowIndex] = true;
            // A foreground thread by default; unlike the communication threads it keeps the
            // process alive until its run, about eleven seconds, ends.
            m_simulationThread[flowIndex] = new Thread(
                delegate() { Simulate_Diagnostics_Basic_Tightness(cmd); }
            );
            m_simulationThread[flowIndex].Start();
        }
        /// <summary>
        /// Simulated run on its own thread. It sends a busy reply and a start status, then eleven
        /// progress steps one second apart, then comment, result, final status, idle execution
        /// status and OK. If the flag is cleared between steps it reports an abort instead. If the
        /// ID cannot be split, it replies with an invalid-parameters error.
        /// </summary>
        internal void Simulate_Diagnostics_Basic_Tightness(VanquishCommPackage cmd)
        {
            int flowIndex = FlowIndex(cmd.ID);

            // The busy reply goes on a copy of the package, so the final reply set on cmd later
            // does not replace it.
            SendBusy(cmd);

            string prefix, comment, remainingPars;
            // For example, 'Flow1.Diagnostics.Tightness=my test,a,b' splits into prefix 'Flow1',
            // comment 'my test' and remaining 'a,b'.
            if (SplitDiagnosticCommand(cmd.ID, out prefix, out comment, out remainingPars))
            {
                // The stored Parameters values of the same flow are appended to every status line
                // of this run.
                Pump4000DemoParameter param = FindDemoParameter(String.Format("Flow{0}.Diagnostics.Tightness.Parameters", flowIndex + 1));

                // The start status uses '*' as its result code. Its fields are: code, current
                // seconds, stored UTC offset, the caller's remaining parameters, then the stored
                // parameters.
                SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Status={1},{2},{3},{4},{5}", 
                    prefix, "*", SecondsSinceEpoch(), m_UTCOffsetInSeconds, remainingPars, string.Join(",", param.m_currValues)));

                int finalResultCode;
                // i runs from 0 to 10. The progress line's second field goes 0, 10, …, 100 and its
                // third 0, 5000, …, 50000, with about eleven seconds in total.
                for (int i = 0; i <= 10; i++)
                {
                    // Checked before each step, so an abort is noticed within about one second.
                    if (!m_diagnosticsRunning[flowIndex])
                    {
                        SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Comment={1}", prefix, comment));

                        // Aborted runs publish an empty result with seven blank fields and a final
                        // status code of 0.
                        SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Result= , , , , , , ", prefix));

                        finalResultCode = 0;
                        SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Status={1},{2},{3},{4},{5}",
                            prefix, finalResultCode, SecondsSinceEpoch(), m_UTCOffsetInSeconds, remainingPars, string.Join(",", param.m_currValues)));

                        SendUnsolicited(String.Format("~{0}.Diagnostics.ExecutionStatus=*", prefix));
                        string sendStr = cmd.SendString.Substring(0, cmd.SendString.IndexOf('=') + 1);
                        sendStr += "!diagnostics,0,16,\"Aborted. Code 16.\"";
                        // The abort reply is the command up to '=' followed by a fixed diagnostics
                        // error text.
                        SendResponse(cmd, sendStr);

                        // Cleared here as well, so a new start is accepted even if Abort had not
                        // cleared it.
                        m_diagnosticsRunning[flowIndex] = false;
                        return;
                    }
                    else
                    {
                        // Progress goes out as unsolicited lines, so the driver sees them while
                        // the command itself is still unanswered.
                        SendUnsolicited(string.Format("~{0}.Diagnostics.ExecutionStatus= {1}, {2}, 5000", prefix, i * 10, i * 5000));
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                // Completed runs use final code 1 and publish a fixed set of seven result numbers.
                finalResultCode = 1;
                SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Comment={1}", prefix, comment));

                // Result values are constants, independent of the stored parameters or the
                // caller's input.
                SendUnsolicited(String.Format(
                    "~{0}.Diagnostics.Tightness.Result={1},{2},{3},{4},{5},{6},{7}", prefix,
                        4444, 3333, 1111, 1234, 1234, 1111, 1112));

                SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Status={1},{2},{3},{4},{5}", 
                    prefix, finalResultCode, SecondsSinceEpoch(), m_UTCOffsetInSeconds, remainingPars, string.Join(",", param.m_currValues)));

                SendUnsolicited(String.Format("~{0}.Diagnostics.ExecutionStatus=*", prefix));
                // OK comes last, after all status lines, so the driver sees the final status
                // before the command completes.
                SendOk(cmd);

                m_diagnosticsRunning[flowIndex] = false;
                return;
            }

            // Used only when the ID could not be split. The reply is the command up to '=' plus a
            // fixed invalid-parameters error text.
            string sendStr2 = cmd.SendString.Substring(0, cmd.SendString.IndexOf('=') + 1);
            sendStr2 += "!diagnostics,0,16,\"Invalid Parameters. Code 13.\"";
            SendResponse(cmd, sendStr2);

            // Clears the flag so that the flow accepts a new start.
            m_diagnosticsRunning[flowIndex] = false;
        }

        /// <summary>
        /// Records a manual override of a failed test. Unless a run is in progress, which gets
        /// '!Error', it broadcasts the comment and a status with code 2, two empty fields and the
        /// remaining parameters, then sends OK. An ID that cannot be split gets no reply at all.
        /// </summary>
        internal void Diagnostics_Basic_Tightness_OverrideFailure(VanquishCommPackage cmd)
        {
            string prefix, comment, remainingPars;
            if (SplitDiagnosticCommand(cmd.ID, out prefix, out comment, out remainingPars))
            {
                int flowIndex = FlowIndex(cmd.ID);
                
                // Refuses to override while the same flow is still running a test.
                if (m_diagnosticsRunning[flowIndex])
                {
                    string sendStr2 = cmd.SendString.Substring(0, cmd.SendString.IndexOf('=') + 1);
                    sendStr2 += "!Error\n";
                    SendResponse(cmd, sendStr2);
                    return;
                }

                // Status code 2 sets this apart from the codes a simulated run produces, 0 when
                // aborted and 1 when completed.
                int statusCode = 2;
                SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Comment={1}", prefix, comment));
                // For example, 'Flow2.Diagnostics.Tightness.OverrideFailure=c,x' sends
                // '~Flow2.Diagnostics.Tightness.Status=2,,,x'. Unlike the run status lines, no
                // timestamp, offset or stored parameters are included.
                SendUnsolicited(String.Format("~{0}.Diagnostics.Tightness.Status={1},,,{2}", prefix, statusCode, remainingPars));

                // OK follows the two broadcast lines.
                SendOk(cmd);
            }
        }


        /// <summary>
        /// Maps the text before the first '.' to 0 for Flow1 and 1 for Flow2.
        /// </summary>
        private static int FlowIndex(string command)
        {
            string prefix, comment, remainingPars;
            if (SplitDiagnosticCommand(command, out prefix, out comment, out remainingPars))
            {
                if (prefix == "Flow1")
                {
                    return 0;
                }
                if (prefix == "Flow2")
                {
                    return 1;
                }
            }
            // Any other prefix, or an ID without '.', throws ArgumentOutOfRangeException, which
            // propagates to the caller of Send or out of the thread.
            throw new ArgumentOutOfRangeException("command");
        }

        /// <summary>
        /// Prefix is everything before the first '.'. The comment is the text after the first '='
        /// up to the first comma, and the remaining parameters are everything after that comma.
        /// With no '=', the whole command is treated as the text after it. With no comma, both
        /// comment and remaining are empty.
        /// </summary>
        private static bool SplitDiagnosticCommand(string command, out string prefix, out string comment, out string remainingParameters)
        {
            prefix = comment = remainingParameters = String.Empty;

            // Splits at every '.', but only the first piece is kept as the prefix.
            string[] parts = command.Split('.');
            if (parts.Length == 1)
            {
                return false;
            }

            // For example, 'Flow2.Diagnostics.Tightness=c' gives prefix 'Flow2'.
            prefix = parts[0];

            if (command.Length <= command.IndexOf('='))
            {
                return false;
            }

            // IndexOf returns -1 when there is no '=', so Substring(0) keeps the whole command.
            string suffix = command.Substring(command.IndexOf('=') + 1);
            if (suffix.Length <= suffix.IndexOf(','))
            {
                return false;
            }

            // Only the first comma separates; later commas stay inside the remaining parameters,
            // e.g. 'c,a,b' gives comment 'c' and remaining 'a,b'.
            int commaPos = suffix.IndexOf(',');
            if (commaPos >= 0)
            {
                comment = suffix.Substring(0, commaPos);
                remainingParameters = suffix.Substring(commaPos + 1);
            }
            else
            {
                comment = String.Empty;
                remainingParameters = String.Empty;
            }
            return true;
        }

        /// <summary>
        /// Current seconds since the time reference used by the utilities, as text. It is also
        /// called from the field initializers, so those status timestamps are fixed at construction
        /// time.
        /// </summary>
        private static string SecondsSinceEpoch()
        {
            return VanquishUtilities.SecondsSinceTimeReference.ToString();
        }

        /// <summary>
        /// Accepts and ignores a download request.
        /// </summary>
        public void PerformDownload(string filename) { }
        /// <summary>
        /// Query reply: the send string, '=', then every value separated by commas, and quoted when
        /// m_sendAsString is set. For example, LeakSensor.Timing gives
        /// 'LeakSensor.Timing=180,10,600'.
        /// </summary>
        private string CollectResponse(VanquishCommPackage cmd, Pump4000DemoParameter param)
        {
            StringBuilder sb = new StringBuilder(cmd.SendString + "=");
            foreach (string val in param.m_currValues)
            {
                if (param.m_sendAsString)
                {
                    sb.Append("\"" + val + "\",");
                }
                else
                {
                    sb.Append(val + ",");
                }
            }
            // Removes the comma appended after the last value. With no values at all it would
            // remove the '=' instead.
            sb.Remove(sb.Length - 1, 1);    //remove last comma
            return sb.ToString();
        }

        /// <summary>
        /// Same value list without the ID, used for unsolicited '~ID=...' lines. It needs at least
        /// one value, because the trailing-comma removal has nothing to remove on an empty list.
        /// </summary>
        private string CollectResponse(Pump4000DemoParameter param)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string val in param.m_currValues)
            {
                if (param.m_sendAsString)
                {
                    sb.Append("\"" + val + "\",");
                }
                else
                {
                    sb.Append(val + ",");
                }
            }
            sb.Remove(sb.Length - 1, 1);    //remove last comma
            return sb.ToString();
        }

        /// <summary>
        /// Adding packages to the receive queue.
        /// </summary>
        /// <param name="cmd">a command package</param>
        /// <param name="response">the response string</param>
        private void SendResponse(VanquishCommPackage cmd, string response)
        {
            // The reply text is stored on the command package itself, and that same package is
            // queued for the driver.
            cmd.Response = response;
            SyncResponseQueueWrite(cmd);
        }

        //Sync the response queue within a mutex
        private void SyncResponseQueueWrite(VanquishCommPackage cmd)
        {
            // Locks on the queue object itself, the same lock SyncResponseQueueRead uses. Any
            // exception from Enqueue is swallowed.
            System.Threading.Monitor.Enter(m_responseQueue);
            try
            {
                m_responseQueue.Enqueue(cmd);
            }
            catch { }
            finally
            {
                System.Threading.Monitor.Exit(m_responseQueue);
            }
        }
        /// <summary>
        /// Returns true with the dequeued package when one was waiting, and false with null
        /// otherwise. The count is read while the lock is held, so the result always matches the
        /// dequeue.
        /// </summary>
        private bool SyncResponseQueueRead(out VanquishCommPackage cmd)
        {
            System.Threading.Monitor.Enter(m_responseQueue);
            cmd = null;
            // Counted after the lock is taken, so no writer can add between the count and the
            // dequeue.
            bool returnValue = m_responseQueue.Count > 0;
            try
            {
                if (m_responseQueue.Count > 0)
                {
                    cmd = m_responseQueue.Dequeue();
                }
            }
            catch { }
            finally
            {
                System.Threading.Monitor.Exit(m_responseQueue);
            }

            return returnValue;
        }

        /// <summary>
        /// Echo reply: the response text is the command's own send string.
        /// </summary>
        private void SendEcho(VanquishCommPackage cmd)
        {
            SendResponse(cmd, cmd.SendString);
        }

        /// <summary>
        /// Busy reply queued on a new package built from cmd, so a later reply set on cmd itself
        /// stays separate.
        /// </summary>
        private void SendBusy(VanquishCommPackage cmd)
        {
            // Return no response, device is busy
            VanquishCommPackage newCmd = new VanquishCommPackage(cmd);
            // For example, 'Flow1.Diagnostics.Tightness=c' gives 'Flow1.Diagnostics.Tightness=.'
            // followed by a newline. With no '=' the reply is just '.' and a newline.
            string sendStr = newCmd.SendString.Substring(0, newCmd.SendString.IndexOf('=') + 1);
            sendStr += ".\n"; // [cmd]=.<0x0D 0x0A>
            SendResponse(newCmd, sendStr);
        }

        /// <summary>
        /// OK reply, built the same way: everything up to and including the first '=', then 'OK'
        /// and a newline.
        /// </summary>
        private void SendOk(VanquishCommPackage cmd)
        {
            // A send string without '=' gives a prefix of length 0, so the reply is 'OK' alone.
            string sendStr = cmd.SendString.Substring(0, cmd.SendString.IndexOf('=') + 1);
            sendStr += "OK\n";
            SendResponse(cmd, sendStr);
        }

        /// <summary>
        /// Wraps an unsolicited line in a fresh package. The string must be non-empty, because its
        /// first character is read.
        /// </summary>
        private void SendUnsolicited(string response)
        {
            VanquishCommPackage cmd = new VanquishCommPackage();
            // Lines starting with '@' go out as raw characters in DataPackage, which is how the
            // generators' binary pressure batches are sent; all other lines go in Response.
            if (response[0] != '@')
            {
                cmd.Response = response;
            }
            else
            {
                cmd.DataPackage = response.ToCharArray();
            }
            SyncResponseQueueWrite(cmd);
        }
        /// <summary>
        /// Formats the entry as '~ID=values' with a trailing newline and queues it.
        /// </summary>
        private void SendUnsolicited(Pump4000DemoParameter param)
        {
            string response = string.Format("~{0}={1}\n", param.m_intUSBId, CollectResponse(param));
            SendUnsolicited(response);
        }

        /// <summary>
        /// find parameter by it's USB ID
        /// </summary>
        /// <param name="usbID">the USB id</param>
        /// <returns>the found parameter item</returns>
        private Pump4000DemoParameter FindDemoParameter(string usbID)
        {
            // Returns the first entry whose ID equals usbID, or null when there is none or the
            // list is empty.
            if (m_parameters != null && m_parameters.Count > 0)
            {
                foreach (Pump4000DemoParameter item in m_parameters)
                {
                    if (item.m_intUSBId.CompareTo(usbID) == 0)
                    {
                        return item;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Every 10 ms asks the driver to process its send queue. Exceptions are logged and the
        /// loop goes on.
        /// </summary>
        private void SendThread()
        {
            m_sendThreadRunning = true;

            // Exits when the stop flag is set; the running flag is cleared after the loop, so
            // Disconnect can tell that it has ended.
            while (m_sendThreadRunning &&
                   !m_stopCommunicationThreads)
            {
                try
                {
                    // The sleep is inside the try, so a throwing trigger is retried right away
                    // without the 10 ms pause.
                    m_driver.TriggerProcessSendQueue();
                    System.Threading.Thread.Sleep(10);
                }
                catch (Exception ex)
                {
                    m_driver.DumpWithTime("Exception while performing Demo Send: {0}", ex.ToString());
                }
            }
            m_sendThreadRunning = false;
        }

        /// <summary>
        /// Roughly every 100 ms, delivers all queued replies to the driver in order, then advances
        /// the purge simulation. Exceptions are logged and the loop goes on.
        /// </summary>
        private void ResponseThread()
        {
            m_responseThreadRunning = true;

            while (m_responseThreadRunning &&
                   !m_stopCommunicationThreads)
            {
                try
                {
                    VanquishCommPackage cmd = null;
                    while (SyncResponseQueueRead(out cmd))
                    {
                        // Delivery of ~StatusEnd marks the connection as established. Connect
                        // queues it last, so all connect-time lines have been delivered by then.
                        if (cmd.Response.Contains(@"~StatusEnd"))
                        {
                            m_connected = true;
                        }
                        else if (cmd.Response.Contains(@"Flow1.Mode") || cmd.Response.Contains(@"Flow2.Mode"))
                        {
                            // filter "solicited" status responses
                            if (cmd.Response.Contains(","))
                            {
                                // Mode lines are cut at the first comma, so only the first value
                                // reaches the driver; for example '~Flow1.Mode=1,0' becomes
                                // '~Flow1.Mode=1'.
                                cmd.Response = cmd.Response.Substring(0, cmd.Response.IndexOf(','));
                            }
                        }

                        // Each reply is logged and then handed to the driver, in the order it was
                        // queued.
                        m_driver.DumpWithTime("R: <{0}>", cmd.Response);
                        m_driver.OnSendResponse(cmd);
                    }

                    // Purge progress is checked once per pass, after the queue has been drained.
                    OnUpdatePurgeProperty();

                    //after sending the status end response we wait for new commands
                    System.Threading.Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    m_driver.DumpWithTime("Exception while performing Simulation Mode response: {0}", ex.ToString());
                }
            }
            m_responseThreadRunning = false;
        }
        #endregion Receive/Send/Methods
        #endregion communication implementation
        #region Demo Methods
        /// <summary>
        /// Reads the last computed pressure for a slot under the same lock the timer uses. Any
        /// index outside the array yields 0.0, because an out-of-range read is caught.
        /// </summary>
        protected double GetPressure(int pressIdx)
        {
            System.Threading.Monitor.Enter(m_pressReadSyncObject);
            double pressVal = 0.0;
            try
            {
                // Negative indexes skip the read and keep the 0.0 default.
                if (pressIdx >= 0 && pressIdx <= m_currentPressure.Length)
                {
                    pressVal = m_currentPressure[pressIdx];
                }
            }
            catch
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(m_pressReadSyncObject);
            }

            return pressVal;
        }

        /// <summary>
        /// Per-flow entry points for flow-update events; the number passed on is 1-based.
        /// </summary>
        internal void FlowUpdatedEventHandler1(object sender, FlowUpdatedEventArgs args)
        {
            FlowUpdatedEventHandler(1, sender, args);
        }
        internal void FlowUpdatedEventHandler2(object sender, FlowUpdatedEventArgs args)
        {
            FlowUpdatedEventHandler(2, sender, args);
        }
        /// <summary>
        /// Stores nominal and actual flow for the slot. The actual flow drives the simulated
        /// pressure on the next timer tick.
        /// </summary>
        internal void FlowUpdatedEventHandler(int flowIdx, object sender, FlowUpdatedEventArgs args)
        {
            m_currentNomFlow[flowIdx - 1] = args.FlowNominal;
            m_currentActFlow[flowIdx - 1] = args.FlowActual;
        }
        /// <summary>
        /// Updates the simulated pressure from the actual flow relative to the maximum flow,
        /// adds some noise, checks the upper pressure limit and periodically sends the cam revolutions.
        /// </summary>
        private void m_pressUpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Holds the pressure lock for the whole tick, so GetPressure never sees a slot while
            // it is half updated.
            System.Threading.Monitor.Enter(m_pressReadSyncObject);
            try
            {

                // Both slots are handled on every tick. A slot whose maximum flow is zero or less
                // stays at zero and sends no pressure line.
                for (int i = 0; i < 2; i++)
                {
                    //update pressure
                    if (m_maxFlow[i] > 0.0)
                    {
                        if (!m_pendingPurge[i])
                        {
                            // note: Don't send 100% for pressure, pressure always shows far below limit params
                            double ratio = 0.2;
                            // Smoothing: 20% of the old value, plus 75% of the maximum pressure
                            // times the flow ratio, plus noise of up to ±1.5 times the ratio. For
                            // example, with old 0, flow 4 of a maximum 8 and maximum pressure
                            // 1034: 0.75 × 0.5 × 1034 ≈ 387.8. Repeated ticks settle near 0.75 /
                            // 0.8 ≈ 94% of maximum pressure times the ratio.
                            m_currentPressure[i] = m_currentPressure[i] * ratio +
                                (0.95 - ratio) * (m_currentActFlow[i] / m_maxFlow[i]) * m_maxPress[i] +
                                3.0 * (m_currentActFlow[i] / m_maxFlow[i]) * (m_random.NextDouble() - 0.5);
                        }
                        else
                        {
                            // A pending purge reports zero pressure for that slot.
                            m_currentPressure[i] = 0.0;
                        }
                        // Sent as an integer after scaling by the unit factor; for example, 387.8
                        // with a factor of 1.0 is sent as 387.
                        SendUnsolicited(string.Format("~Flow{0:d}.Pressure={1:d}", i + 1, (int)(m_currentPressure[i] * m_pressFactor[i])));
                    }
                    else
                    {
                        m_currentPressure[i] = 0.0;
                    }

                    //check for pressure limit(s)
                    VanquishPump_Communication_Virtual.Pump4000DemoParameter lowerLimPressureItem = FindDemoParameter(string.Format("Flow{0:d}.Pressure.UpperLimit", i + 1));
                    // The variable name says lower, but it holds the Flow{n}.Pressure.UpperLimit
                    // entry. On single-flow models there is no Flow2 entry, so slot 1 is skipped
                    // here.
                    if (lowerLimPressureItem != null)
                    {
                        // The limit is stored in sent units, so it is divided by the factor before
                        // the compare. A non-numeric limit throws; the catch below logs it, and
                        // the rest of this tick, including cam revolutions, is skipped.
                        double pressureLimit = Convert.ToDouble(lowerLimPressureItem.m_currValues[0]);
                        if (m_currentPressure[i] > (pressureLimit / (double)m_pressFactor[i]))
                        {
                            //upper limit broken, stop pump!
                            VanquishPump_Communication_Virtual.Pump4000DemoParameter demoParam = FindDemoParameter(string.Format("Flow{0:d}.Mode", i + 1));
                            if (demoParam != null)
                            {
                                // On a breach, the stored mode becomes mode % 2 (for example 3
                                // gives 1, and 2 gives 0). The check runs on every tick, so the
                                // error is repeated while the pressure stays above the limit.
                                int mode = Convert.ToInt32(demoParam.m_currValues[0]);
                                demoParam.m_currValues[0] = Convert.ToString(mode % 2);
                                // The error line is queued before the new mode line, so the driver
                                // gets them in that order.
                                SendUnsolicited(string.Format("~Err=!Flow{0:d},3,4098,\"Upper pressure limit exceeded.\"", i + 1));
                                SendUnsolicited(string.Format("~Flow{0:d}.Mode={1:d}", i + 1, mode % 2));
                            }
                        }
                    }
                }

                //send cam revolutions
                m_callsTillNextSendCamRevolution--;
                // With a start value of 5, the first report comes on the fifth tick and then every
                // tenth tick, about every ten seconds.
                if (m_callsTillNextSendCamRevolution <= 0)
                {
                    //send revolutions
                    Pump4000DemoParameter camRev1Item = FindDemoParameter("Blk1.CamRevolutions");
                    // Each entry is sent only if the list holds it. Of the tables in this class,
                    // only the FC-series one holds Blk1.CamRevolutions, and none holds
                    // Blk2.CamRevolutions.
                    Pump4000DemoParameter camRev2Item = FindDemoParameter("Blk2.CamRevolutions");
                    if (camRev1Item != null)
                    {
                        SendUnsolicited(camRev1Item);
                    }
                    if (camRev2Item != null)
                    {
                        SendUnsolicited(camRev2Item);
                    }
                    // The counter is reset only after a report, so the interval is counted in
                    // ticks, not wall time.
                    m_callsTillNextSendCamRevolution = 10; // 10sec
                }
            }
            catch (Exception ex)
            {
                m_driver.DumpWithTime("Exception in simulation communication: {0}", ex.ToString());
            }
            finally
            {
                System.Threading.Monitor.Exit(m_pressReadSyncObject);
            }

            // Re-arms the one-shot timer after every tick, including ticks that threw.
            m_pressUpdateTimer.Enabled = true;
        }

        /// <summary>
        /// Creates a pressure signal generator for each enabled channel of the configuration.
        /// </summary>
        private void ReadPressureSignalsFromCfg()
        {
            // Channel nodes are looked up by the pump type's enum name.
            System.Xml.XmlNodeList channelNodes = m_cfg.GetChannelNodeList(m_pumpType.ToString());
            if (channelNodes != null && channelNodes.Count > 0)
            {
                // The array has one slot per node, including nodes that end up without a
                // generator.
                m_sigGenerator = new PressureSignalGenerator[channelNodes.Count];
                for (int idx = 0; idx != m_sigGenerator.Length; idx++)
                {
                    System.Xml.XmlNode node = channelNodes[idx];
                    if (node != null)
                    {
                        // The channel name is the key for every other configuration lookup; a node
                        // without a name gets no generator.
                        System.Xml.XmlAttribute channelNameAttr = (System.Xml.XmlAttribute)node.Attributes.GetNamedItem("name");
                        if (channelNameAttr != null && !String.IsNullOrEmpty(channelNameAttr.Value))
                        {
                            string channelName = channelNameAttr.Value;
                            // HPG maps every channel to pressure slot 0. Other types alternate
                            // slots by node position, for example nodes 0, 1, 2 map to slots 0, 1,
                            // 0.
                            uint pressIdx = (uint)idx;
                            // Adaptation for multiple pumps
                            PumpModelVariantEnums pType = m_pumpType;
                            if (pType == PumpModelVariantEnums.HPG)
                            {
                                pressIdx = 0;
                            }
                            else
                            {
                                pressIdx = (uint)(idx % 2);
                            }

                            // A disabled channel leaves a null slot, which Send skips when
                            // forwarding acquisition commands.
                            bool isEnabled = m_cfg.ChannelEnabled(channelName);
                            if (isEnabled)
                            {
                                m_sigGenerator[idx] = new PressureSignalGenerator(this,
                                    pressIdx,
                                    m_cfg.ChannelAttachedFlowInternalName(channelName),
                                    m_cfg.ChannelAcqCommand(channelName),
                                    m_cfg.ChannelAttachedChannelID(channelName));
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Wrapper for pumps with two purge parameters.
        /// 
        /// Note that maybe the Vanquish embedded drives set the mode value and later sets the Mode value back again.
        /// </summary>
        private void OnStartStopPurge(int flowIdx, int value)
        {
            // Entering PURGE or PURGESAMPLE from any other stored mode starts a pending purge and
            // records the old mode and the start time. Sending a purge mode again while one is
            // stored changes nothing. Any other mode cancels the pending purge without restoring a
            // mode.
            VanquishPump_Communication_Virtual.Pump4000DemoParameter modeDemoParam = FindDemoParameter(string.Format("Flow{0:d}.Mode", flowIdx));
            if (modeDemoParam != null)
            {
                // Get old value
                if (value == (int)PumpVanquishMode.PURGE || value == (int)PumpVanquishMode.PURGESAMPLE)
                {
                    // Reads the mode that is still stored; Send writes the new value only after
                    // this call returns.
                    int oldValue = Convert.ToInt32(modeDemoParam.m_currValues[0]);
                    if (oldValue != (int)PumpVanquishMode.PURGE && oldValue != (int)PumpVanquishMode.PURGESAMPLE)
                    {
                        m_pendingPurge[flowIdx - 1] = true;
                        m_modeBeforePurge[flowIdx - 1] = oldValue;
                        m_startPurgeTime[flowIdx - 1] = System.DateTime.Now;
                    }
                }
                else
                {
                    // A non-purge mode clears the flag even if no purge was pending.
                    m_pendingPurge[flowIdx - 1] = false;
                }
            }
        }

        /// <summary>
        /// While a flow's purge is pending, reports its PurgeFlow value as the flow's Value on
        /// every pass. Once PurgeTime milliseconds have passed, it ends the purge, restores the
        /// recorded mode and broadcasts it. For example, a PurgeTime of 300000 ends the purge five
        /// minutes after it started.
        /// </summary>
        private void OnUpdatePurgeProperty()
        {
            for (int i = 0; i < 2; i++)
            {
                if (m_pendingPurge[i])
                {
                    VanquishPump_Communication_Virtual.Pump4000DemoParameter purgeDemoParam = FindDemoParameter(string.Format("Flow{0:d}.PurgeFlow", i + 1));
                    if (purgeDemoParam != null)
                    {
                        // Repeats every response-thread pass, about every 100 ms, for as long as
                        // the purge lasts.
                        SendUnsolicited(string.Format(string.Format("~Flow{0:d}.Value={1}", i+1, purgeDemoParam.m_currValues[0])));
                    }
                    VanquishPump_Communication_Virtual.Pump4000DemoParameter purgeTimeDemoParam = FindDemoParameter(string.Format("Flow{0:d}.PurgeTime", i + 1));
                    if (purgeTimeDemoParam != null)
                    {
                        // Elapsed time is measured from the local start time recorded in
                        // OnStartStopPurge.
                        if ((System.DateTime.Now - m_startPurgeTime[i]).TotalMilliseconds >
                            Convert.ToDouble(purgeTimeDemoParam.m_currValues[0]))
                        {
                            m_pendingPurge[i] = false;
                            // update mode command
                            VanquishPump_Communication_Virtual.Pump4000DemoParameter modeDemoParam = FindDemoParameter(string.Format("Flow{0:d}.Mode", i + 1));
                            // Only the first Mode value is restored; the second stays as it is.
                            modeDemoParam.m_currValues[0] = (m_modeBeforePurge[i]).ToString();
                            SendUnsolicited(string.Format(string.Format("~Flow{0:d}.Mode={1:d}", i+1, m_modeBeforePurge[i])));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a bitmask per command prefix: Lock ORs the value in, Unlock clears those bits, and
        /// the set bits are published as that prefix's LockedBy list. For example, 'Flow1.Lock=5'
        /// then 'Flow1.Unlock=1' leaves 4, published as '"USB-4"'.
        /// </summary>
        private void HandleLockingCommands(VanquishCommPackage cmd)
        {
            // parse command and lock value
            string match = cmd.ID;
            string prefix = string.Empty;

            // pos is one past the last '.', so the prefix keeps its trailing dot, for example
            // 'Flow1.'. With no '.', pos is 0: the whole ID is the match and the prefix is empty.
            int pos = cmd.ID.LastIndexOf('.') + 1;
            if (pos > 0)
            {
                match = cmd.ID.Substring(pos);
                prefix = cmd.ID.Substring(0, pos);
            }

            int set;
            // A value that does not parse as an integer ends the call with no reply and no state
            // change.
            if (!int.TryParse(cmd.Value, out set))
            {
                return;
            }

            // Update current lock state
            if (match == "Lock")
            {
                if (m_LockStates.ContainsKey(prefix))
                {
                    // OR keeps bits set by earlier Lock commands, so several lock holders can
                    // stack.
                    m_LockStates[prefix] = m_LockStates[prefix] | set;
                }
                else
                {
                    m_LockStates.Add(prefix, set);
                }
            }

            if (match == "Unlock")
            {
                if (m_LockStates.ContainsKey(prefix))
                {
                    // AND with the complement clears exactly the bits given, for example 5 & ~1 =
                    // 4.
                    m_LockStates[prefix] = m_LockStates[prefix] & ~set;
                }
                else
                {
                    // Unlock on a prefix that was never locked starts it at 0.
                    m_LockStates.Add(prefix, 0);
                }
            }

            // Current lock state
            Pump4000DemoParameter demoParam = FindDemoParameter(prefix + "LockedBy");

            if (demoParam != null)
            {
                // A prefix missing from the dictionary counts as 0.
                int lockState = m_LockStates.ContainsKey(prefix)
                    ? m_LockStates[prefix]
                    : 0;

                List<string> lockDevices = new List<string>();

                // Tests bits 1 through 0x8000, sixteen in all; higher bits are never published.
                for (int val = 1; val <= 0x8000; val = val << 1)
                {
                    if ((lockState & val) != 0)
                    {
                        lockDevices.Add(string.Format("USB-{0}", val));
                    }
                }

                // With no bits set, the list holds one empty string. That keeps the value array
                // non-empty for CollectResponse and is sent as '""'.
                if (lockDevices.Count == 0)
                {
                    lockDevices.Add(string.Empty);
                }

                // Replaces the whole value array, so its length follows the number of set bits.
                demoParam.m_currValues = lockDevices.ToArray();

                SendUnsolicited(demoParam);
            }

            // OK is sent even when the prefix has no LockedBy entry to publish.
            SendOk(cmd);
        }

        /// <summary>
        /// Lets the nested signal generator log through the same driver.
        /// </summary>
        internal IVanquish_DriverCallbacks Driver
        {
            get
            {
                return m_driver;
            }
        }
        #endregion Demo Methods
        #region Demo Classes
        /// <summary>
        /// One simulated parameter: its protocol ID, its current values as strings, and three flags
        /// for connect-time replay, reply style and quoting. Send, the handlers and the timer read
        /// and change these fields directly.
        /// </summary>
        internal class Pump4000DemoParameter
        {
            internal string m_intUSBId;
            internal string[] m_currValues;
            internal bool m_sendAtConnect;		// send parameter after entering status should be true for all parameters!
            internal bool m_genSepOKAnswer;	// send parameter as [cmd]=[value] and not [cmd]=OK
            /// <summary>
            /// When set, every value is wrapped in double quotes in query replies, broadcasts and
            /// connect-time lines.
            /// </summary>
            internal bool m_sendAsString;
            /// <summary>
            /// Defaults for a single value: replayed at connect, normal reply, unquoted.
            /// </summary>
            internal Pump4000DemoParameter(string usbID, string defValue)
                : this(usbID, defValue, true, false)
            {
            }
            internal Pump4000DemoParameter(string usbID, string defValue, bool sendConnect, bool sepOKAnswer)
                : this(usbID, defValue, sendConnect, sepOKAnswer, false)
            {
            }
            internal Pump4000DemoParameter(string usbID, string defValue, bool sendConnect, bool sepOKAnswer, bool sendAsString)
            {
                m_intUSBId = usbID;
                // A single value is always held in a one-element array, so the code can treat
                // every entry as a list.
                m_currValues = new string[1];
                m_currValues[0] = defValue;
                m_sendAtConnect = sendConnect;
                m_genSepOKAnswer = sepOKAnswer;
                m_sendAsString = sendAsString;
            }

            internal Pump4000DemoParameter(string usbID, string[] defValues)
                : this(usbID, defValues, true, false)
            {
            }
            internal Pump4000DemoParameter(string usbID, string[] defValues, bool sendConnect, bool sepOKAnswer)
                : this(usbID, defValues, sendConnect, sepOKAnswer, false)
            {
            }
            internal Pump4000DemoParameter(string usbID, string[] defValues, bool sendConnect, bool sepOKAnswer, bool sendAsString)
            {
                m_intUSBId = usbID;
                // Keeps the given array itself, so later writes through m_currValues change that
                // same array.
                m_currValues = defValues;
                m_sendAtConnect = sendConnect;
                m_genSepOKAnswer = sepOKAnswer;
                m_sendAsString = sendAsString;
            }
        }

        /// <summary>
        /// Parameter with a reset command. At construction and on each reset, values 0 and 3 are
        /// stamped with the current seconds; at construction ten days (864000 seconds) are
        /// subtracted first.
        /// </summary>
        internal class Pump4000DemoWellnessTimeParameter : Pump4000DemoParameter
        {
            private string m_resetCmd;

            internal Pump4000DemoWellnessTimeParameter(string usbID, string resetCmd, string[] defValues)
                : base(usbID, defValues)
            {
                m_resetCmd = resetCmd;
                // Needs at least five values, since indexes 0 and 3 are written; shorter arrays
                // keep their defaults.
                if (m_currValues != null && m_currValues.Length > 4)
                {
                    m_currValues[0] = (VanquishUtilities.SecondsSinceTimeReference - 3600 * 24 * 10).ToString();    // last qualification/service 10 days ago
                    m_currValues[3] = (VanquishUtilities.SecondsSinceTimeReference - 3600 * 24 * 10).ToString();    // last reset 10 days ago
                }
            }

            /// <summary>
            /// Returns true after stamping both times with the current seconds when changeCmd
            /// equals the reset command exactly, for example 'QualificationDone' for the
            /// Qualification entry. Send then broadcasts the entry.
            /// </summary>
            internal bool TriggerChange(string changeCmd)
            {
                if (!string.IsNullOrEmpty(m_resetCmd) && m_resetCmd.CompareTo(changeCmd) == 0 &&
                    m_currValues != null && m_currValues.Length > 4)
                {
                    m_currValues[0] = VanquishUtilities.SecondsSinceTimeReference.ToString();    // last qualification/service now
                    m_currValues[3] = VanquishUtilities.SecondsSinceTimeReference.ToString();    // last reset now
                    return true;
                }
                return false;
            }
        }
        #endregion Demo Classes
        #region Nested Classes
        /// <summary>
        /// Streams simulated pressure samples for one channel. An acquisition command naming the
        /// channel starts a 50 ms one-shot timer, and each tick sends the samples that have come
        /// due since the start as one binary line.
        /// </summary>
        internal class PressureSignalGenerator
        {
            // Constructor called from ReadPressureSignalsFromCfg
            internal PressureSignalGenerator(VanquishPump_Communication_Virtual device,
                uint pressIdx, string channelName, string channelCommand, string channelID)
            {
                m_demoDevice = device;
                // The match key is 'flowName.command=', so only commands that contain this exact
                // text reach the start/stop logic.
                m_pressChannelName = string.Format("{0}.{1}=", channelName, channelCommand);
                m_pressChannelID = channelID;
                m_pressureIndex = pressIdx;
                // The 50 ms one-shot timer is re-armed by OnSendData while acquiring.
                m_acqTimer = new System.Timers.Timer(50);
                m_acqTimer.Elapsed += OnSendData;
                m_acqTimer.AutoReset = false;
                m_acquiring = false;
                m_nDataSend = 0;
            }

            /// <summary>
            /// The character right after the first '=' decides: '1' starts a stream, resetting the
            /// start time and sample count, and '0' stops it. Anything else is ignored.
            /// </summary>
            internal void GotAcqCommand(string command)
            {
                if (command.Contains(m_pressChannelName))
                {
                    int index = command.IndexOf('=');
                    if (index > 0)
                    {
                        // A repeated start restarts the count from zero and moves the time origin
                        // to now.
                        if (command[index + 1] == '1')
                        {
                            //start sending dummy pressure values
                            m_acquiring = true;
                            m_acqStartTime = System.DateTime.Now;
                            m_nDataSend = 0;
                            m_acqTimer.Enabled = true;
                        }
                        else if (command[index + 1] == '0')
                        {
                            m_acquiring = false;
                        }
                    }
                }
            }

            /// <summary>
            /// Due samples are elapsed seconds × 100 minus the samples already sent. A batch is
            /// sent only when more than 10 are due; for example, 120 ms after start 12 are due and
            /// sent, and the next batch waits until more than 10 new ones build up.
            /// </summary>
            private void OnSendData(object sender, System.Timers.ElapsedEventArgs e)
            {
                try
                {
                    // Ticks after a stop do nothing here, and the re-arm check below lets the
                    // timer lapse.
                    if (m_acquiring)
                    {
                        System.DateTime currentTime = System.DateTime.Now;
                        System.TimeSpan elapsedTimeSpan = currentTime - m_acqStartTime;

                        //Determine how many data points to send:
                        //1. Calculating number of measurements (100/sec)
                        int newDataPoints = Convert.ToInt32(elapsedTimeSpan.TotalSeconds * 100) - m_nDataSend;

                        //2. Pack and send off command in batches
                        if (newDataPoints > 10)
                        {
                            //2.1 Header string
                            int tstartSec = m_nDataSend * 10 / 65536;
                            // Start field: m_nDataSend × 10 split into quotient and remainder by
                            // 65536; for example 12 samples sent gives 120, so 0 and 120.
                            int tstartFract = m_nDataSend * 10 % 65536;

                            // 2.1 Pressure values in Base64
                            int sampIntervall100ms = 10;
                            // Four bytes per sample.
                            byte[] dataBytes = new byte[newDataPoints * 4];

                            // One value per batch: the slot's current pressure times 100, rounded,
                            // plus a random offset from -5 to 4, repeated for every sample in the
                            // batch.
                            int fakeData = (int)(m_demoDevice.m_currentPressure[m_pressureIndex] * 100 + 0.5) + m_randGen.Next(10) - 5;
                            for (int i = 0; i < newDataPoints; i++)
                            {
                                // Big-endian order: the most significant byte comes first.
                                dataBytes[4 * i + 0] = (byte)((fakeData & 0xFF000000) >> 24);
                                dataBytes[4 * i + 1] = (byte)((fakeData & 0x00FF0000) >> 16);
                                dataBytes[4 * i + 2] = (byte)((fakeData & 0x0000FF00) >> 8);
                                dataBytes[4 * i + 3] = (byte)(fakeData & 0x000000FF);
                            }
                            // Line layout: '@', the channel ID, three four-digit lowercase hex
                            // fields (start quotient, start remainder and the interval 10), then
                            // the samples in Base64. The leading '@' makes SendUnsolicited deliver
                            // it as DataPackage.
                            string sendString = string.Format("@{0}{1:x4}{2:x4}{3:x4}{4}",
                                m_pressChannelID, tstartSec, tstartFract, sampIntervall100ms,
                                Convert.ToBase64String(dataBytes, 0, dataBytes.Length));

                            // Persuade the vanquish embedded driver to accept a package of binary data:
                            m_demoDevice.SendUnsolicited(sendString);

                            // Counts what was sent, so the next batch starts where this one ended.
                            m_nDataSend += newDataPoints;
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_demoDevice.Driver.DumpWithTime("Exception while sending demo pressure data: {0}", ex.ToString());
                }
                // Re-arms only while acquiring, so after a stop the timer lapses after its current
                // tick.
                if (m_acquiring)
                {
                    m_acqTimer.Enabled = true;
                }
            }

            /// <summary>
            /// Match text 'flowName.command=' built in the constructor.
            /// </summary>
            private string m_pressChannelName;
            /// <summary>
            /// Channel ID written right after '@' in every batch line.
            /// </summary>
            private string m_pressChannelID;
            /// <summary>
            /// Pressure slot read for sample values; HPG channels all use slot 0.
            /// </summary>
            private uint m_pressureIndex;
            private VanquishPump_Communication_Virtual m_demoDevice;
            /// <summary>
            /// Seeded from the current millisecond, so generators created in the same millisecond
            /// produce the same offsets.
            /// </summary>
            private Random m_randGen = new Random(DateTime.Now.Millisecond);

            private System.Timers.Timer m_acqTimer;
            private bool m_acquiring;
            private System.DateTime m_acqStartTime;
            /// <summary>
            /// Samples sent since the last start; used both for the due count and for the start
            /// field of the header.
            /// </summary>
            private int m_nDataSend;
        }

        #endregion Nested Classes
        #region Member
        /// <summary>
        /// Lock bitmask per command prefix, with the trailing dot; for example 'Flow1.' or
        /// 'Shared.'. Entries are added on first use and never removed.
        /// </summary>
        private Dictionary<String, Int32> m_LockStates = new Dictionary<string, int>();

        /// <summary>
        /// Noise source for the timer's pressure calculation, seeded from the current millisecond.
        /// </summary>
        private Random m_random = new Random(DateTime.Now.Millisecond);
        #endregion Member
    }
}
