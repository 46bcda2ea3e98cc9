/*
 * Simulates the device end of the driver's communication link without hardware, answering commands
 * from a table of named parameters that hold comma-separated string values. Connect starts a
 * send-pump thread and a response thread, then enqueues every connect-time parameter, the error
 * log lines and a closing "~StatusEnd". Send answers each command by enqueuing responses. Long
 * operations (inject, piston dock, idle volume, init) get a busy reply at once and an OK later,
 * when the response thread sees enough time has passed. All replies pass through the locked
 * m_responseQueue to the attached driver callbacks, so Attach has to come before Connect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Timers;

using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler
{
	//This class is used when there is no USB Communication
	internal class Sampler_Communication_Virtual : Brimerel.Vanquish.Communication.IVanquish_Communication
	{
		#region Class to store Virtual USB Data

		/// <summary>
		/// One simulated parameter: m_intUSBId is matched against incoming command IDs, and
		/// m_currValues holds one string per comma-separated field of its value.
		/// </summary>
		internal class VASDemoParameter
		{
			/// <summary>
			/// Single-value shorthand: the parameter is sent at Connect, gets no separate OK
			/// answer, and its value is not quoted.
			/// </summary>
			internal VASDemoParameter(String usbID, String defValue) : this(usbID, defValue, true, false){}

			internal VASDemoParameter(String usbID, String defValue, bool sendConnect, bool sepOKAnswer) : this(usbID, defValue, sendConnect, sepOKAnswer, false) { }

			/// <summary>
			/// Wraps the default in a one-element array, so single-value set commands and
			/// InternalUpdate can write index 0.
			/// </summary>
			internal VASDemoParameter(String usbID, String defValue, bool sendConnect, bool sepOKAnswer, bool sendAsString)
			{
				m_intUSBId = usbID;
				m_currValues = new String[1];
				m_currValues[0] = defValue;
				m_sendAtConnect = sendConnect;
				m_genSepOKAnswer = sepOKAnswer;
				m_sendAsString = sendAsString;
			}

			/// <summary>
			/// Array shorthand with the same defaults: sent at Connect, no separate OK, unquoted
			/// values.
			/// </summary>
			internal VASDemoParameter(String usbID, String[] defValues) : this(usbID, defValues, true, false){}

			internal VASDemoParameter(String usbID, String[] defValues, bool sendConnect, bool sepOKAnswer) : this(usbID, defValues, sendConnect, sepOKAnswer, false) { }

			/// <summary>
			/// Stores the passed array reference itself, so later writes into m_currValues change
			/// that same array object.
			/// </summary>
			internal VASDemoParameter(String usbID, String[] defValues, bool sendConnect, bool sepOKAnswer, bool sendAsString) 
			{
				m_intUSBId = usbID;
				m_currValues = defValues;
				m_sendAtConnect = sendConnect;
				m_genSepOKAnswer = sepOKAnswer;
				m_sendAsString = sendAsString;
			}

			/// <summary>
			/// Compared with CompareTo == 0 against cmd.ID in Send and against the requested ID in
			/// the lookup helpers.
			/// </summary>
			internal String m_intUSBId;
			internal String[] m_currValues;
			/// <summary>
			/// When true, Connect emits "~ID=values" for this parameter during the initial status
			/// burst.
			/// </summary>
			internal bool m_sendAtConnect;
			/// <summary>
			/// When true, a set command is answered with "ID=OK" plus an unsolicited "~ID=..."
			/// update rather than with an echo.
			/// </summary>
			internal bool m_genSepOKAnswer;
			/// <summary>
			/// When true, every value is wrapped in double quotes when sent, e.g. an empty value
			/// goes out as "".
			/// </summary>
			internal bool m_sendAsString;
		};

		/// <summary>
		/// A seven-field time record whose fields 0 and 3 can be restamped by a named reset
		/// command. Entries built with an empty reset command keep fixed behaviour and are only
		/// read and written like any other parameter.
		/// </summary>
		internal class VASDemoWellnessTimeParameter : VASDemoParameter
		{
			private readonly string m_resetCmd;
			internal VASDemoWellnessTimeParameter(String usbID, String resetCmd, String[] defValues) : base(usbID, defValues)
			{
				m_resetCmd = resetCmd;

				// The guard protects the writes to indexes 0 and 3. Every array passed in this
				// file has seven entries, so the writes happen for every instance, including those
				// given explicit timestamps in the table.
				if (m_currValues != null && m_currValues.Length > 4)      //TimeStamp, Interval, ?, Last Done, nXtraXtime, ?, ?
				{
					// Example: if SecondsSinceTimeReference is S, fields 0 and 3 both become the
					// string of S - 864000, replacing whatever the table supplied at those
					// positions.
					m_currValues[0] = (VanquishUtilities.SecondsSinceTimeReference - (864000)).ToString();      // WL wellness time was passed
					m_currValues[3] = (VanquishUtilities.SecondsSinceTimeReference - (864000)).ToString();      // WL wellness device head was changed
				}
			}

			/// <summary>
			/// Returns true only when the reset command is non-empty, equals changeCmd and the
			/// record has more than four fields. Fields 0 and 3 are then set to the current
			/// SecondsSinceTimeReference, and Send follows up with an unsolicited update of the
			/// whole record.
			/// </summary>
			internal bool TriggerChange(String changeCmd)
			{
				if (!string.IsNullOrEmpty(m_resetCmd) && (m_resetCmd.CompareTo(changeCmd) == 0) &&
					m_currValues != null && m_currValues.Length > 4)      //TimeStamp, Interval, ?, Last Done, nXtraXtime, ?, ?
				{
					m_currValues[0] = (VanquishUtilities.SecondsSinceTimeReference).ToString();      // WL wellness time was passed
					m_currValues[3] = (VanquishUtilities.SecondsSinceTimeReference).ToString();      // WL wellness device head was changed
					return true;
				}

				return false;
			}
		};

		#endregion

		#region 
		/// <summary>
		/// The working parameter list, filled in the constructor. Send and SendParameterUpdate stop
		/// at the first entry with a matching ID, InternalUpdate writes every match, and any entry
		/// can be modified in place by set commands.
		/// </summary>
		private readonly ArrayList m_parameters; //Stores the simulation parameters
		/// <summary>
		/// Defaults used for every configuration. As instance field initialisers they give each
		/// simulator its own objects, and the time-based entries are computed when the instance is
		/// constructed.
		/// </summary>
		private readonly VASDemoParameter[]        m_commonParameters            =
		{                                                                                                                                                                   
			new VASDemoParameter("FPGAVersion",                                 "08.02"),
			new VASDemoParameter("LedBar.Status",                               "2"),
			new VASDemoParameter("LedBar.Status.Test",                          "-1"),
			new VASDemoParameter("LedBar.ForceColor",                           "0"),
			new VASDemoParameter("DoorFreq",                                    "20"),
			new VASDemoParameter("Alarm",                                       "0"),
			new VASDemoParameter("Buzzer.Volume",                               "0"),
			new VASDemoParameter("Service.Code",                                "0"),
			new VASDemoParameter("Service.Challenge",                           "0"),
			new VASDemoParameter("CpuBoardRevision",                            "2"),
			new VASDemoParameter("FWVersion",                                   "01.06.00"),
			new VASDemoParameter("HardwareRevision",                            "0"),
			new VASDemoParameter("ModuleRevision",                              "1"),
			new VASDemoParameter("BoardID",                                     "1"),
			new VASDemoParameter("Model",                                       ""),
			new VASDemoParameter("Serial",                                      "1234567"),
			new VASDemoParameter("Standby",                                     "0"),
			new VASDemoParameter("Timer.System",                                new String[] { "0:04:00", "0:00:00" }),
			new VASDemoParameter("Timer.Standby",                               "0:00:00"),
			new VASDemoParameter("Clock.TimeZone",                              "0"),
			new VASDemoParameter("BackupManagerCryptoVersion",                  "1"),
			new VASDemoParameter("BackupMemIsReplacementPart",                  "0"),
			new VASDemoParameter("FpLibVersion",                                "SIM:12345678"),
			new VASDemoWellnessTimeParameter("Qualification", "QualificationDone", new[] { "0", "0", "", "0", "-1", "0", "0" }),                        //Without Qual Expiration check
			new VASDemoWellnessTimeParameter("Service", "ServiceDone", new[] { "0", "0", "", "0", "-1", "0", "0" }),                                    //No Service Due to date
			new VASDemoParameter("Qualification.FirstUse",                      "-1"),                                                             //No restriction on first time above freq until qual is done
			new VASDemoParameter("Qualification.Interval",                      "-1"),                                                             //No qualification frequeny expiration
			new VASDemoParameter("Qualification.GracePeriod",                   "-1"),                                                             //No grace period for expiration of qualification
			new VASDemoParameter("Qualification.WarningPeriod",                 "-1"),                                                             //No warning of qual time expiration
			new VASDemoParameter("Service.Interval",                            "-1"),                                                              //No Service planned due to date
			new VASDemoParameter("Service.WarningPeriod",                       "-1"),

			new VASDemoParameter("LifeTick",                            "2970"),

			new VASDemoParameter("BootCounter",                         "55"),

			new VASDemoParameter("VialOffset",                          "0"),

			new VASDemoWellnessTimeParameter("Sampler.MDHeadChange", "", new[] { "1439222849", "7200", "", "1439222849", "-1", "0", "0" }),
			            
			new VASDemoWellnessTimeParameter("HeatingWorkLoadWellness", "", new[]{ "0", "0", "", "0", "-1", "0", "0" }),
			new VASDemoWellnessTimeParameter("CoolingWorkLoadWellness", "", new[]{ "0", "0", "", "0", "-1", "0", "0" }),
			new VASDemoParameter("HeatingWorkLoad",                     "9876"),
			new VASDemoParameter("CoolingWorkLoad",                     "5432"),
			new VASDemoParameter("AmbientTemp",                         "3466"),
			new VASDemoParameter("Keys",                        "0"),
			new VASDemoParameter("BottomLight",                        "0"),
			new VASDemoParameter("Leak",                            "0"),
			new VASDemoParameter("LeakSensor.Mode",                            "1"),
			new VASDemoParameter("LeakSensor.Timing",                            new String[] {"180","10","600"}),
			new VASDemoParameter("LeakSensor.Configuration",                           new String[] {"120","80","0","15"}),
			new VASDemoParameter("LeakSensor.CalibOffset",                      "-120"),
			new VASDemoParameter("DrainPumpPause",                        "0"),
			new VASDemoParameter("PunctureOffset",                          "0"),

			new VASDemoParameter("DrainPump.Hours",                             "68"),
			new VASDemoParameter("DrainPump.TubeHours",                         "68"),
			new VASDemoParameter("DrainPump.TubeLimits",                        new String[] {((VanquishUtilities.SecondsSinceTimeReference)-(21600000)).ToString(), "0", "", "0", "-1", "0", "0"} ),

			new VASDemoParameter("CabinLight",                                  "1"),
			new VASDemoParameter("MainboardTemp",                               "40"),
			new VASDemoParameter("MainboardHum",                                "11"),
			new VASDemoParameter("DoorStatus",                                  "0"),  
			new VASDemoParameter("Sampler.Relay1",                              "0"),
			new VASDemoParameter("Sampler.Relay2",                              "0"),

			new VASDemoParameter("Sampler.DigIn1",                              "0"),
			new VASDemoParameter("Sampler.DigIn2",                              "0"),

			new VASDemoParameter("RedTray",                                                  "101"),
			new VASDemoParameter("GreenTray",                                                "101"),
			new VASDemoParameter("BlueTray",                                                 "102"),
			new VASDemoParameter("YellowTray",                                               "2"),

			new VASDemoParameter("BCR.TypeRed",                                              "101"),
			new VASDemoParameter("BCR.TypeGreen",                                            "101"),
			new VASDemoParameter("BCR.TypeBlue",                                             "102"),
			new VASDemoParameter("BCR.TypeYellow",                                           "999"),
			new VASDemoParameter("BCR.TextRed",                                              "RedGuid1234"),
			new VASDemoParameter("BCR.TextGreen",                                            "GreenGuid1234"),
			new VASDemoParameter("BCR.TextBlue",                                             "BlueGuid1234"),
			new VASDemoParameter("BCR.TextYellow",                                           "YellowGuid1234"),
			new VASDemoParameter("Cabin.TempCtrl",                                           "0"),
			new VASDemoParameter("Cabin.TempNominal",                                        "25000"),
			new VASDemoParameter("Cabin.RegulationMode",                                     "3"),
			new VASDemoParameter("Cabin.KP",                                                 "75"),
			new VASDemoParameter("Cabin.KI",                                                 "3"),
			new VASDemoParameter("Cabin.ErrP",                                               "0"),
			new VASDemoParameter("Cabin.ErrI",                                               "0"),
			new VASDemoParameter("Cabin.TempPwm",                                            "0"),
			new VASDemoParameter("Cabin.FanPwm",                                             "0"),
			new VASDemoParameter("Cabin.DrainPump",                                          "0"),
			new VASDemoParameter("Cabin.UpperFanRpm",                                        "0"),
			new VASDemoParameter("Cabin.LowerFanRpm",                                        "0"),
			new VASDemoParameter("Cabin.TempAir",                                            "25000"),
			new VASDemoParameter("Cabin.TempLeftSink",                                       "26000"),
			new VASDemoParameter("Cabin.TempRightSink",                                      "26500"),
			new VASDemoParameter("Cabin.TempAmbientSink",                                    "25500"),
			new VASDemoParameter("Cabin.TempAmbientAir",                                     "23611"),
			new VASDemoParameter("Cabin.CabinFanRpm",                                        "0"),
			new VASDemoParameter("TableTargetPosition",                                      "0"),
			new VASDemoParameter("TableTravelPosition",                                      "0"),
			new VASDemoParameter("TableOffset",                                              "-63800"),
			new VASDemoParameter("TrayDriveMovements",                                       "975"),
			new VASDemoParameter("BCR.ScanCounter",                                          "1001"),
			new VASDemoParameter("TableLock",                                                "0"),

			new VASDemoParameter("SampleHeight",                                             "2000"),
			new VASDemoParameter("PunctureDepth",                                            "6000"),
			
			new VASDemoParameter("VerboseMsg",                                               "0"),
			new VASDemoParameter("DoorPwm",                                                  "0"),
			new VASDemoParameter("DoorActive",                                               "1"), 
			new VASDemoParameter("TrayParking",                                              "1"), 
			new VASDemoParameter("TrayParkAngle",                                            "78"), 
			new VASDemoParameter("InjectFanOff",                                             "1"),
			new VASDemoParameter("BottomSensor",                                             "0"),
			new VASDemoParameter("BottomSignal",                                             "0"),
			new VASDemoParameter("LoopCoverPresent",                                         "1"),
			new VASDemoParameter("LoopCoverFramePresent",                                    "1"),

			new VASDemoParameter("BCR.SoftwareRev",                                          "\"4674\""),

			new VASDemoParameter("Shared.LockedBy",                                          "",     true,   false, true),

			new VASDemoParameter("Driver.Status",                                            "0"),

			new VASDemoParameter("Sampler.Config",                                           "16129"),
			new VASDemoParameter("Sampler.CabinTempVersion",                                 "3"),
			new VASDemoParameter("Sampler.TableVersion",                                     "2"),
			new VASDemoParameter("Sampler.MeteringDev1Version",                              "2"),
			new VASDemoParameter("Sampler.MeteringHead1Version",                             "2"),
			new VASDemoParameter("Sampler.MeteringHeadType",                                 "0"),
			new VASDemoParameter("Sampler.Arm1Version",                                      "2"),
			new VASDemoParameter("Sampler.Valve1Version",                                    "2"),
			new VASDemoParameter("Sampler.BcrVersion",                                       "1"),
			new VASDemoParameter("Sampler.PusherActive",                                     "1"),
			new VASDemoParameter("Sampler.PusherRange",                                      "2000"),
			new VASDemoParameter("Sampler.PusherCheckEnable",                                "2000"),
			new VASDemoParameter("Sampler.Status",                                           "16"),
			new VASDemoParameter("Sampler.Volume",                                           "10000"),
			new VASDemoParameter("Sampler.Position",                                         "66824"),
			new VASDemoParameter("Sampler.NeedleDepthInSeat",                                "25000"),
			new VASDemoParameter("Sampler.PreCompressMode",                                  "1"),
			new VASDemoParameter("Sampler.Compressibility",                                  "470"),
			new VASDemoParameter("Sampler.Pressure",                                         "0"),
			new VASDemoParameter("Sampler.CompressVol",                                      "14000"),
			new VASDemoParameter("Sampler.DecompressVol",                                    "12000"),
			new VASDemoParameter("Sampler.ResidualVol",                                      "25000"),
			new VASDemoParameter("Sampler.MeteringPos",                                      "25000"),
			new VASDemoParameter("Sampler.CompressPos",                                      "25000"),
			new VASDemoParameter("Sampler.DrawDelay",                                        "500"),
			new VASDemoParameter("Sampler.CompressDelay",                                    "300"),                                              
			new VASDemoParameter("Sampler.DecompressDelay",                                  "0"),
			new VASDemoParameter("Sampler.LoopVol",                                          "50000"),
			new VASDemoParameter("Sampler.NominalLoopVol",                                   "25000"),
			new VASDemoParameter("Sampler.IdleVol",                                          "25000"),
			new VASDemoParameter("Sampler.InjectShakeAmpl",                                  "30"),
			new VASDemoParameter("Sampler.InjectShakeSpeed",                                 "800"),
			new VASDemoParameter("Sampler.InjectShakeCycles",                                "0"),
			new VASDemoParameter("Sampler.DrawSpeed",                                        "5000"),
			new VASDemoParameter("Sampler.DispenseSpeed",                                    "5000"),
			new VASDemoParameter("Sampler.CompressSpeed",                                    "10000"),                                            
			new VASDemoParameter("Sampler.BacklashCompensation",                             "123"),
			new VASDemoParameter("Sampler.InjectRelayTime",                                  "5"),
			new VASDemoParameter("Sampler.FinalInjValveSwitch",                              "1"),
			new VASDemoParameter("Sampler.SampleAirgap1",                                    "0"),
			new VASDemoParameter("Sampler.SampleAirgap2",                                    "0"),
			new VASDemoParameter("Sampler.InjectWash",                                       "0"),
			new VASDemoParameter("Sampler.InjectWashTime",                                   "2000"),
			new VASDemoParameter("Sampler.InjectWashDepth",                                  "39000"),
			new VASDemoParameter("Sampler.InjectWashUp",                                     "0"),
			new VASDemoParameter("Sampler.InjectWashUpSpeed",                                "5"),
			new VASDemoParameter("Sampler.InjectWashAirgap",                                 "100"),
			new VASDemoParameter("Sampler.WashPump",                                         "0"),
			new VASDemoParameter("Sampler.WashPumpSpeed",                                    "30"),
			new VASDemoParameter("Sampler.WashPortPurgeSpeed",                               "30"),
			new VASDemoParameter("Sampler.WashPumpHours",                                    "12"),                                  // 0x0c          P0072//Sampler.WashPumpHours [h] RW -> 12
			new VASDemoParameter("Sampler.NeedleSeatCounter",                                "468"),
			new VASDemoParameter("Sampler.NeedleSeatLimits",                                 new String[] {((VanquishUtilities.SecondsSinceTimeReference)-(21600000)).ToString(), "0", "", "0", "-1", "0", "0"} ),                 //Qual due date
			new VASDemoParameter("Sampler.NeedleMovements",                                  "462"),
			new VASDemoParameter("Sampler.NeedleLimits",                                     new String[] {((VanquishUtilities.SecondsSinceTimeReference)-(21600000)).ToString(), "0", "", "0", "-1", "0", "0"} ),                 //Qual due date
			new VASDemoParameter("Sampler.HorizontalDriveMovements",                         "510"),
			new VASDemoParameter("Sampler.NeedleDriveMovements",                             "512"),
			new VASDemoParameter("Sampler.MeteringDriveMovements",                           "489"),
			new VASDemoParameter("Sampler.TotalInjections",                                  "500"),

			new VASDemoParameter("Sampler.FractionCollector",                                "0"),
			new VASDemoParameter("Sampler.CollectCapped",                                    "0"),

			new VASDemoParameter("Sampler.NeedleObstructions",                               "2"),
			new VASDemoParameter("Sampler.InjectOptimization",                               "2"),
			
			new VASDemoParameter("Sampler.HorizOffset",                                      "0"),

			new VASDemoParameter("Sampler.TimebaseId",                                       "0"),

			new VASDemoParameter("Sampler.LinkID.Tx.InjSync",                                "0"),

			new VASDemoParameter("Sampler.LockedBy",                                         "",     true,   false, true),

			new VASDemoParameter("Valve1.Position",                                          "2"),
			new VASDemoParameter("Valve1.TravelTime",                                        "95"),
			new VASDemoParameter("Valve1.Precision",                                         "-5"),
			new VASDemoParameter("Valve1.BrakeInteg",                                        "382"),
			new VASDemoParameter("Valve1.BrakeDur",                                          "27"),
			new VASDemoParameter("Valve1.BypassPos",                                         "2028"),
			new VASDemoParameter("Valve1.PurgePos",                                          "2483"),
			new VASDemoParameter("Valve1.InjPos",                                            "1342"),
			new VASDemoParameter("Valve1.CompPos",                                           "1801"),
			new VASDemoParameter("Valve1.Switches",                                          "543"),
			new VASDemoParameter("Valve1.Type",                                              "53"),
			new VASDemoParameter("Valve1.VendorType",                                        "890242048"),
			new VASDemoParameter("Valve1.Serial",                                            "890242048"),
			new VASDemoParameter("Valve1.PhPos",                                             "1050"),
			new VASDemoParameter("Valve1.Errors",                                            "0"),
			new VASDemoParameter("Valve1.Design",                                            "0"),
		};

		/// <summary>
		/// Appended after the common entries only when more than one injection unit is configured.
		/// These entries add the second-unit IDs plus the per-unit SampleHeight values that
		/// CheckForSampleHeightProperty keeps in step.
		/// </summary>
		private readonly VASDemoParameter[]        m_dualVASAdditionalParameters =
		{
			new VASDemoParameter("Sampler2.Config", "16129"),
			new VASDemoParameter("Sampler2.CabinTempVersion", "3"),
			new VASDemoParameter("Sampler2.TableVersion", "2"),
			new VASDemoParameter("Sampler2.MeteringDev1Version", "2"),
			new VASDemoParameter("Sampler2.MeteringHead1Version",                            "2"),
			new VASDemoParameter("Sampler2.MeteringHeadType",                                "0"),
			new VASDemoParameter("Sampler2.Arm1Version", "2"),
			new VASDemoParameter("Sampler2.Valve1Version", "2"),
			new VASDemoParameter("Sampler2.BcrVersion", "1"),
			new VASDemoParameter("Sampler2.PusherActive", "1"),
			new VASDemoParameter("Sampler2.PusherRange", "2000"),
			new VASDemoParameter("Sampler2.PusherCheckEnable", "2000"),
			new VASDemoParameter("Sampler2.Status", "16"),
			new VASDemoParameter("Sampler2.Volume", "10000"),
			new VASDemoParameter("Sampler2.Position", "66824"),
			new VASDemoParameter("Sampler2.NeedleDepthInSeat", "25000"),
			new VASDemoParameter("Sampler2.PreCompressMode", "1"),
			new VASDemoParameter("Sampler2.Compressibility", "470"),
			new VASDemoParameter("Sampler2.Pressure", "0"),
			new VASDemoParameter("Sampler2.CompressVol", "14000"),
			new VASDemoParameter("Sampler2.DecompressVol", "12000"),
			new VASDemoParameter("Sampler2.ResidualVol", "25000"),
			new VASDemoParameter("Sampler2.MeteringPos", "25000"),
			new VASDemoParameter("Sampler2.CompressPos", "25000"),
			new VASDemoParameter("Sampler2.DrawDelay", "500"),
			new VASDemoParameter("Sampler2.CompressDelay", "300"),                                              
			new VASDemoParameter("Sampler2.DecompressDelay",                                 "0"),
			new VASDemoParameter("Sampler2.LoopVol",                                         "50000"),
			new VASDemoParameter("Sampler2.NominalLoopVol",                                  "25000"),
			new VASDemoParameter("Sampler2.IdleVol",                                         "25000"),
			new VASDemoParameter("Sampler2.InjectShakeAmpl",                                 "30"),
			new VASDemoParameter("Sampler2.InjectShakeSpeed",                                "800"),
			new VASDemoParameter("Sampler2.InjectShakeCycles",                               "0"),
			new VASDemoParameter("Sampler2.DrawSpeed",                                       "5000"),
			new VASDemoParameter("Sampler2.DispenseSpeed",                                   "5000"),
			new VASDemoParameter("Sampler2.CompressSpeed",                                   "10000"),                                            
			new VASDemoParameter("Sampler2.BacklashCompensation",                            "123"),
			new VASDemoParameter("Sampler2.InjectRelayTime",                                 "5"),
			new VASDemoParameter("Sampler2.FinalInjValveSwitch",                             "1"),
			new VASDemoParameter("Sampler2.SampleAirgap1",                                   "0"),
			new VASDemoParameter("Sampler2.SampleAirgap2",                                   "0"),
			new VASDemoParameter("Sampler2.InjectWash",                                      "0"),
			new VASDemoParameter("Sampler2.InjectWashTime",                                  "2000"),
			new VASDemoParameter("Sampler2.InjectWashDepth",                                 "39000"),
			new VASDemoParameter("Sampler2.InjectWashUp",                                    "0"),
			new VASDemoParameter("Sampler2.InjectWashAirgap",                                "100"),
			new VASDemoParameter("Sampler2.WashPump",                                        "0"),
			new VASDemoParameter("Sampler2.WashPumpSpeed",                                   "30"),
			new VASDemoParameter("Sampler2.WashPumpHours",                                   "12"),                                  // 0x0c          P0072//Sampler2.WashPumpHours [h] RW -> 12
			new VASDemoParameter("Sampler2.NeedleSeatCounter",                               "468"),
			new VASDemoParameter("Sampler2.NeedleSeatLimits",                                new String[] {((VanquishUtilities.SecondsSinceTimeReference)-(21600000)).ToString(), "0", "", "0", "-1", "0", "0"} ),                 //Qual due date
			new VASDemoParameter("Sampler2.NeedleMovements",                                 "462"),
			new VASDemoParameter("Sampler2.NeedleLimits",                                    new String[] {((VanquishUtilities.SecondsSinceTimeReference)-(21600000)).ToString(), "0", "", "0", "-1", "0", "0"} ),                 //Qual due date
			new VASDemoParameter("Sampler2.HorizontalDriveMovements",                        "510"),
			new VASDemoParameter("Sampler2.NeedleDriveMovements",                            "512"),
			new VASDemoParameter("Sampler2.MeteringDriveMovements",                          "489"),
			new VASDemoParameter("Sampler2.TotalInjections",                                 "500"),

			new VASDemoParameter("Sampler2.FractionCollector",                               "0"),
			new VASDemoParameter("Sampler2.CollectCapped",                                   "0"),
			new VASDemoParameter("Sampler2.NeedleObstructions",                              "2"),
			new VASDemoParameter("Sampler2.InjectOptimization",                              "2"),
			
			new VASDemoParameter("Sampler2.HorizOffset",                                     "0"),

			new VASDemoParameter("Sampler2.TimebaseId",                                      "0"),

			new VASDemoParameter("Sampler2.LinkID.Tx.InjSync",                               "0"),

			new VASDemoParameter("Sampler2.VialOffset",                                      "0"),

			new VASDemoParameter("Sampler2.RelayChannel",                                    "1"),

			new VASDemoParameter("Sampler.SampleHeight",                                     "2000"),
			new VASDemoParameter("Sampler2.SampleHeight",                                    "2000"),

			new VASDemoParameter("Enable2NeedleHeights",                                     "0"),

			new VASDemoParameter("Sampler2.LockedBy",                                        "",     true,   false, true),

			new VASDemoWellnessTimeParameter("Sampler2.MDHeadChange", "", new[] { "1439222849", "7200", "", "1439222849", "-1", "0", "0" }),

			new VASDemoParameter("Valve2.Position",                                          "2"),
			new VASDemoParameter("Valve2.TravelTime",                                        "95"),
			new VASDemoParameter("Valve2.Precision",                                         "-5"),
			new VASDemoParameter("Valve2.BrakeInteg",                                        "382"),
			new VASDemoParameter("Valve2.BrakeDur",                                          "27"),
			new VASDemoParameter("Valve2.BypassPos",                                         "2028"),
			new VASDemoParameter("Valve2.PurgePos",                                          "2483"),
			new VASDemoParameter("Valve2.InjPos",                                            "1342"),
			new VASDemoParameter("Valve2.CompPos",                                           "1801"),
			new VASDemoParameter("Valve2.Switches",                                          "543"),
			new VASDemoParameter("Valve2.Type",                                              "53"),
			new VASDemoParameter("Valve2.VendorType",                                        "890242048"),
			new VASDemoParameter("Valve2.Serial",                                            "890242048"),
			new VASDemoParameter("Valve2.PhPos",                                             "1050"),
			new VASDemoParameter("Valve2.Errors",                                            "0"),
			new VASDemoParameter("Valve2.Design",                                            "0"),

			new VASDemoParameter("LedBar2.Status",                                           "2"),
		};

		/// <summary>
		/// Sent verbatim at Connect after the parameter burst and before "~StatusEnd".
		/// </summary>
		private readonly String[]                  m_errorlogentries             =
		{
			"~ErrorLog=1,0,1,0,0,0,0,Horizontal,0,5012,\"Selftest failed. Code 5012.\""
		};

		/// <summary>
		/// Set only when the configured Subtype names a defined model enum member; otherwise it
		/// keeps the enum's default value. It feeds IsCore and the default idle volume calculation.
		/// </summary>
		private readonly VAS_ModelIDs   m_cfgModelID;
		#endregion
		#region Private Member
		/// <summary>
		/// Set by Attach and cleared by Detach. Both threads call through it, and their loops catch
		/// and trace exceptions, so calls fail and are only traced while it is unset.
		/// </summary>
		IVanquish_DriverCallbacks           m_driver;
		/// <summary>
		/// Producers are Send, the temperature timer and the response thread's own pending checks;
		/// the response thread is the only consumer. Every access locks the queue object itself.
		/// </summary>
		readonly Queue<VanquishCommPackage>  m_responseQueue;

		/// <summary>
		/// Becomes true only when the response thread dequeues a package containing "~StatusEnd".
		/// It drives the two status properties and whether the temperature timer re-arms.
		/// </summary>
		bool m_connected;
		/// <summary>
		/// Set by each thread body on entry and cleared on exit; Disconnect polls both flags to
		/// wait for the threads to end.
		/// </summary>
		bool m_sendThreadRunning;
		bool m_responseThreadRunning;
		/// <summary>
		/// Set by Disconnect to make both thread loops exit, then reset so a later Connect can
		/// start new threads.
		/// </summary>
		bool m_stopCommunicationThreads;

		readonly SamplerConfigurationParser m_cfg;
		/// <summary>
		/// Supplies the small random noise added to each simulated temperature step.
		/// </summary>
		readonly Random m_random;
        /// <summary>
        /// Per injection unit, where index 0 is "Sampler" and index 1 is "Sampler2": when the
        /// unit's injection started, the inject command still awaiting its OK, and its current
        /// phase.
        /// </summary>
        readonly DateTime[] m_samplingStartTimes;
        readonly VanquishCommPackage[] m_pendingInjectCommands;
        /// <summary>
        /// Status values published as an injection advances, indexed by phase. Phase 0 means idle
        /// or waiting and 5 is the last index, so index 0 is not reached through
        /// UpdateSamplingPhase.
        /// </summary>
        readonly int[] m_phases;
        readonly int[] m_currentPhase;
        /// <summary>
        /// Guards the inject arrays, which Send and the response thread both read and write.
        /// </summary>
        readonly object m_syncWithInjectTimer;

        /// <summary>
        /// Holds at most one outstanding UndockPiston command and its start time; a later one
        /// replaces the slot.
        /// </summary>
        DateTime m_lastDockCmdStartTime;
        VanquishCommPackage m_pendingDockCommand;

        /// <summary>
        /// One pending SetIdleVolume command per syringe, timed in UTC. Both start times begin at
        /// construction time while their slots stay null.
        /// </summary>
        readonly DateTime[] m_lastSetIdleVolCmdStartTime;
        readonly VanquishCommPackage[] m_pendingSetIdleVolCommand;

		/// <summary>
		/// One-second timer with AutoReset off; its handler decides whether to re-arm.
		/// </summary>
		readonly System.Timers.Timer m_temperatureTimer;
		bool m_bTempCtrl;
		/// <summary>
		/// Temperatures are kept in degrees as doubles, while the parameters carry thousandths,
		/// e.g. 25.0 here corresponds to "25000".
		/// </summary>
		double m_tempNominal = 0;
		double m_tempAir;
		double m_tempLeftSink;
		double m_tempRightSink;
		double m_tempAmbientSink;

        /// <summary>
        /// Pending Sampler.Init and Sampler2.Init commands and their UTC start times; a null
        /// command means no self test is running for that unit.
        /// </summary>
        DateTime m_selfTest1CmdStartTime;
        DateTime m_selfTest2CmdStartTime;
        VanquishCommPackage m_selfTest1Command;
        VanquishCommPackage m_selfTest2Command;

        /// <summary>
        /// Lock bit masks keyed by ID prefix including its trailing dot, e.g. "Sampler." for
        /// "Sampler.Lock"; bare "Lock" and "Unlock" use the empty key.
        /// </summary>
        readonly Dictionary<string, int> m_LockStates;

		#endregion
		#region Public Methods 

		/// <summary>
		/// Uses "1.20" as the reported firmware version.
		/// </summary>
		public Sampler_Communication_Virtual(SamplerConfigurationParser cfg) : this(cfg, "1.20")
		{
		}

		/// <summary>
		/// Field setup comes first because every InternalUpdate call below searches m_parameters,
		/// which must already hold the common and, if configured, dual-unit entries. Later updates
		/// override earlier ones, so the model-specific values win over the table defaults.
		/// </summary>
		public Sampler_Communication_Virtual(SamplerConfigurationParser cfg, string fwVersion)
		{
			DateTime now = DateTime.Now;
			// Seeds the random generator from the current millisecond, so noise sequences differ
			// between runs.
			m_random = new Random(now.Millisecond);
			m_samplingStartTimes = new DateTime[2];
			m_pendingInjectCommands = new VanquishCommPackage[2];
			// Phase numbers index this array, so phase 1 publishes 32 and phase 5 publishes 96.
			m_phases = new[] { 16, 32, 51, 67, 80, 96 };
			m_currentPhase = new int[2];
			m_syncWithInjectTimer = new object();
			// Initial start times only matter once a command occupies a slot; until then the
			// pending check skips that index.
			m_lastSetIdleVolCmdStartTime = new[] { DateTime.UtcNow, DateTime.UtcNow };
			m_pendingSetIdleVolCommand = new VanquishCommPackage[2];
			m_LockStates = new Dictionary<string,int>();

			// The handler runs on a thread-pool thread, separate from both simulation threads.
			m_temperatureTimer = new System.Timers.Timer(1000D);
			m_temperatureTimer.Elapsed += m_temperatureTimer_Elapsed;
			m_temperatureTimer.AutoReset = false;


			m_responseQueue            = new Queue<VanquishCommPackage>(32);
			m_connected          = false;

			m_cfg = cfg;
			m_parameters = new ArrayList();
			// Common entries go first, so ID lookups that stop at the first match find them before
			// any dual-unit entry.
			m_parameters.AddRange(m_commonParameters);
			if(m_cfg.NumberOfInjectionUnits > 1)
				m_parameters.AddRange(m_dualVASAdditionalParameters);

			// With a charger, racks are marked as having no tray type, tray or barcode text,
			// starting from Yellow. Example: CarouselRacksForCharger = 2 clears Yellow and Blue,
			// while Green and Red keep their table values of "101".
			if (m_cfg.ChargerEnabled)
			{
				// By default, set the configured Yellow rack pos. to 'installed - no BCR'
				// Other positions then can be set by tests.

				int totalNumberOfRacks = m_cfg.IntDeviceParameter("Charger", "CarouselRacksForCharger", 1);
				InternalUpdate("BCR.TypeYellow", "0");
				InternalUpdate("YellowTray", "0");
				InternalUpdate("BCR.TextYellow", "");
				if (totalNumberOfRacks > 1)
				{
					InternalUpdate("BCR.TypeBlue", "0");
					InternalUpdate("BlueTray", "0");
					InternalUpdate("BCR.TextBlue", "");
				}
				if (totalNumberOfRacks > 2)
				{
				InternalUpdate("BCR.TypeGreen", "0");
				InternalUpdate("GreenTray", "0");
				InternalUpdate("BCR.TextGreen", "");
				}
				if (totalNumberOfRacks > 3)
				{
					InternalUpdate("BCR.TypeRed", "0");
					InternalUpdate("RedTray", "0");
					InternalUpdate("BCR.TextRed", "");
				}
			}


			// First set default values
			// These may be overwritten at Connect 
			InternalUpdate("FWVersion", fwVersion);

			// Falls back to "VH-A10-A" both when the parameter is missing and when it is
			// configured as an empty string.
			string model =    m_cfg.DriverParameter("Subtype", "VH-A10-A");
			if (string.IsNullOrEmpty(model))
				model = "VH-A10-A";

			InternalUpdate("Model",   model);

			// Hyphens become underscores to match the enum member names, e.g. "VH-A10-A" becomes
			// "VH_A10_A".
			model = model.Replace('-','_');

			// Enum.IsDefined matches names case-sensitively, so any other spelling leaves
			// m_cfgModelID at its default and skips the model-specific updates.
			if (!string.IsNullOrEmpty(model) && Enum.IsDefined(typeof(VAS_ModelIDs), model))
			{

				m_cfgModelID = (VAS_ModelIDs)Enum.Parse(typeof(VAS_ModelIDs), model);

				// Models not listed here keep the table's "16129" configuration and metering head
				// type "0".
				switch (m_cfgModelID)
				{
					case VAS_ModelIDs.VH_A10_A:
					case VAS_ModelIDs.VH_A10_M_U:
					case VAS_ModelIDs.VH_C10_A:
					case VAS_ModelIDs.VH_A20_A:
					case VAS_ModelIDs.VH_C20_A:
						InternalUpdate("Sampler.Config", "16131");			//5D
					    InternalUpdate("Sampler.MeteringHeadType", "1");
						break;
					case VAS_ModelIDs.VH_A10_M:
						InternalUpdate("Sampler.Config", "16130");        //5C
					    InternalUpdate("Sampler.MeteringHeadType", "1");
						break;
				}
				
			}

			// Has to follow the model parsing because IsCore reads m_cfgModelID: the two listed
			// core models get "1", all others "3".
			InternalUpdate("Valve1.Design", IsCore ? "1" : "3");

		}

		/// <summary>
		/// Must be called before Connect, because both simulation threads call the driver stored
		/// here.
		/// </summary>
		public void Attach(Brimerel.Vanquish.Communication.IVanquish_DriverCallbacks drv)
		{
			m_driver = drv;
		}

		public void Detach()
		{
			// Stops the threads and clears the queue before the driver reference is dropped, so no
			// thread is left calling into a null driver.
			Disconnect();            // Just in case
			m_driver = null;
		}

		public void Connect()
		{
			// Stays false until the response thread dequeues the "~StatusEnd" enqueued at the end
			// of this method; the queue is FIFO, so that happens after every connect-time message
			// has been delivered.
			m_connected = false;
			m_stopCommunicationThreads = false;

			// This background thread repeatedly calls the driver's TriggerProcessSendQueue every
			// 10 ms, which is how the driver's queued commands get processed.
			Thread sendThread = new Thread(SendThread) {Name = "Simulate sending commands", IsBackground = true};
		    sendThread.Start();

			// This background thread hands queued responses to the driver every 100 ms and
			// completes timed pending commands.
			Thread responseThread = new Thread(ResponseThread) {Name = "Simulate responses", IsBackground = true};
		    responseThread.Start();

			// The first tick comes one second later; from then on the handler re-arms only while
			// m_connected is true.
			m_temperatureTimer.Enabled = true;

			//Now, send the Status Responses!
			foreach(VASDemoParameter param in m_parameters)
			{
				// InitTemperatureUnit runs on every connect-time parameter but only reacts to the
				// nominal temperature and the control switch.
				if(param.m_sendAtConnect)
				{
					//Init temperature unit variables from the parameters
					InitTemperatureUnit(param);

					// Builds the comma-joined value list, e.g. LeakSensor.Timing gives
					// "~LeakSensor.Timing=180,10,600", and a quoted parameter gives
					// "~Shared.LockedBy=\"\"". Unlike SendUnsolicited(param), no newline is
					// appended.
					StringBuilder sendString = new StringBuilder();
					for(int idx = 0; idx < param.m_currValues.Length; ++idx)
					{
					    if (param.m_sendAsString)
					    {
					        sendString.Append("\"" + param.m_currValues[idx] + "\"");
					    }
					    else
					    {
					        sendString.Append(param.m_currValues[idx]);
					    }
					    if (idx != param.m_currValues.Length - 1) sendString.Append(',');
					}
					String unsolicResponse = String.Format("~{0}={1}", param.m_intUSBId, sendString);
					SendUnsolicited(unsolicResponse);
				}
			}

			// The error log lines follow the parameters so they reach the driver before the status
			// end marker.
			foreach(String err in m_errorlogentries)
				SendUnsolicited(err);

			//Send a StatusEnd indication to communication to ensure m_connected = true;
			SendUnsolicited("~StatusEnd\n");
		}

		/// <summary>
		/// Stops the timer first so it adds no temperature messages while the queue is being
		/// emptied.
		/// </summary>
		public void Disconnect()
		{
			m_temperatureTimer.Enabled = false;

			//Stop the Threads!
			m_stopCommunicationThreads = true;
			while(m_responseThreadRunning || m_sendThreadRunning)System.Threading.Thread.Sleep(100);
			//Reset the flag!
			m_stopCommunicationThreads = false;

			// Anything still queued is discarded, so no response from this session reaches the
			// driver after a reconnect.
			lock(m_responseQueue)
			{
				while(m_responseQueue.Count > 0)
				{
					VanquishCommPackage cmd = m_responseQueue.Dequeue();
				}
			}
			m_connected = false;
		}

		/// <summary>
		/// Handles one command in two stages. First the parameter table answers a query or applies
		/// a set for the first entry whose ID matches. Then every special handler is evaluated, and
		/// each may add busy, OK or unsolicited messages. An empty OK is sent only when neither
		/// stage recognised the command.
		/// </summary>
		public void Send(Brimerel.Vanquish.Utils.VanquishCommPackage cmd)
		{
			Driver.DumpWithTime("S: <{0}>", cmd.SendString);

			// Search in the list of registered Virtual USB Commands and answer if one matches!
			bool parameterHandled = false;
			foreach(VASDemoParameter param in m_parameters)
			{
				// A matching reset command restamps the wellness record and publishes it. The loop
				// goes on afterwards, because reset command names differ from parameter IDs.
				VASDemoWellnessTimeParameter timeParam = param as VASDemoWellnessTimeParameter;
				if (timeParam != null && timeParam.TriggerChange(cmd.ID))
				{
					parameterHandled = true;
					SendUnsolicited(param);
				}
				// Called once per table entry with the same command; repeated calls assign the
				// same values, so the result matches a single call.
				CheckTemperatureUpdates(cmd);

				if(!String.IsNullOrEmpty( cmd.ID ) && (cmd.ID.CompareTo(param.m_intUSBId) == 0))
				{
					parameterHandled = true;

					// A command without "=" is a query and is answered with its full current value
					// list.
					if(!cmd.SendString.Contains("="))
					{
						//Simple Status-Request ( Send Back Complete Response !)

						SendResponse(cmd, CollectResponse(cmd, param));
					}
					else
					{
						//Set Status ( send back Info / confirmation )
						if (param.m_genSepOKAnswer)
							SendResponse(cmd, cmd.ID + "=OK");

						// Single-value set: the value is stored, then either echoed back or
						// acknowledged with "ID=OK" plus an unsolicited "~ID=value".
						if (param.m_currValues.Length == 1)
						{
					        param.m_currValues[0] = cmd.Value;
					        if (!param.m_genSepOKAnswer)
					        {
					            SendResponse(cmd, cmd.SendString);
					        }
					        else
					        {
					            SendUnsolicited(string.Format("~{0}={1}", cmd.ID, cmd.Value));
					        }
						}
						else
						{
							// Multi-value set: fields are taken positionally after the first "=",
							// and empty fields keep the stored value. Example: Timer.System holds
							// "0:04:00","0:00:00", and "Timer.System=,0:01:00" keeps the first and
							// stores "0:01:00", so the reply carries "=0:04:00,0:01:00".
							String sendString = "=";

							//If command contains value(set[]), update internal status
                            if (!string.IsNullOrEmpty(cmd.SendString) && cmd.SendString.Contains("="))
							{
								int idx1  = 1 + cmd.SendString.IndexOf('=');

								string[] strVals = cmd.SendString.Substring(idx1).Split(',');

								for(int i=0; i < strVals.Length;++i)
								{
                                    if (!string.IsNullOrEmpty(strVals[i]))
										param.m_currValues[i] = strVals[i];

									sendString += param.m_currValues[i];
									if(i<strVals.Length-1) sendString += ",";
								}
							}
							if (!param.m_genSepOKAnswer)
							{ 
								// The echo of a multi-value set carries the command's index string
								// before the "~ID=values" text.
								SendResponse(cmd, cmd.CommandIndexStr + "~" + cmd.ID + sendString);
							}
							else 
							{
							SendUnsolicited(param);
							}
						}
					}
					// Only the first table entry with this ID is used.
					break;
				}
			}

			// Using |= instead of || means every handler runs even after an earlier one returned
			// true. A command such as Sampler.LoopVol can therefore get both the table echo and
			// the handler's extra messages.
			bool knownMsg = false;
			knownMsg |= CheckForUdpCommands(cmd);
			knownMsg |= CheckForInjectionCommands(cmd);
			knownMsg |= CheckForDockCommands(cmd);
			knownMsg |= CheckForSampleHeightProperty(cmd);
			knownMsg |= CheckForPurgeSolventCommand(cmd);
			knownMsg |= CheckForLoopWashCommand(cmd);
			knownMsg |= CheckForLoopVolAssignment(cmd);
            knownMsg |= CheckForSetIdleVolCommands(cmd);
            knownMsg |= CheckForSelfTestCommands(cmd);
            knownMsg |= CheckInterlinkInfoCommand(cmd);
            knownMsg |= CheckForLockingCommands(cmd);

            // Unrecognised commands are still acknowledged, so the driver gets a reply to every
            // command.
            if (!(parameterHandled || knownMsg))
				//Send an empty OK-ACK .. Without any Writeback means ok
				SendOk(cmd);
		}

		/// <summary>
		/// Firmware download is not simulated; the call has no effect.
		/// </summary>
		public void PerformDownload(String filename)
		{
			//Dummy
		}

		/// <summary>
		/// Reports NOT_CONNECTED until "~StatusEnd" has been delivered, and BOOTLOADER_ACTIVE
		/// afterwards.
		/// </summary>
		public Brimerel.Vanquish.Communication.EFirmwareDownloadStatus EFirmwareDownloadStatus
		{
			get
			{
				if(!m_connected)
					return Brimerel.Vanquish.Communication.EFirmwareDownloadStatus.NOT_CONNECTED;
                return Brimerel.Vanquish.Communication.EFirmwareDownloadStatus.BOOTLOADER_ACTIVE;
			}
		}

		/// <summary>
		/// Reports BOOTMASTER until "~StatusEnd" has been delivered, and FIRMWARE afterwards.
		/// </summary>
		public Brimerel.Vanquish.Communication.ConnectedWith ConnectedWithInstance
		{
			get
			{
				if(!m_connected)
					return Brimerel.Vanquish.Communication.ConnectedWith.BOOTMASTER;
                return Brimerel.Vanquish.Communication.ConnectedWith.FIRMWARE;
			}
		}
		#endregion
		#region Private / Internal Methods

		/// <summary>
		/// Writes only index 0 of every entry with this ID and enqueues nothing, so it suits
		/// defaults set before Connect. An unknown, null or empty ID changes nothing.
		/// </summary>
		private void InternalUpdate(String paramID, String value)
		{
			foreach(VASDemoParameter param in m_parameters)
			{
				if(!String.IsNullOrEmpty( paramID ) && (paramID.CompareTo(param.m_intUSBId) == 0))
				{
					param.m_currValues[0] = value;
				}
			}
		}

		/// <summary>
		/// Returns "unknown" whatever file is named.
		/// </summary>
		public String FirmwareVersionHexFile(String filename)
		{

			return "unknown";
		}

		/// <summary>
		/// Builds a query answer by appending "=" and the comma-joined values to the sent text,
		/// e.g. the query "LeakSensor.Timing" gives "LeakSensor.Timing=180,10,600". The final
		/// Remove drops the trailing comma left by the loop.
		/// </summary>
		private String CollectResponse(Brimerel.Vanquish.Utils.VanquishCommPackage cmd, VASDemoParameter param)
		{
			StringBuilder response = new StringBuilder(cmd.SendString + "=");
			foreach(string val in param.m_currValues)
			{
				if (param.m_sendAsString)
				{
				    response.Append( "\"" + val + "\"" ) ;
				}
				else
				{
				    response.Append( val ) ;
				}
				response.Append(",");
			}
			response.Remove(response.Length - 1, 1);
			//Now Complete response to buffer

			return response.ToString();
		}

        /// <summary>
        /// The same joining without any prefix; used for unsolicited "~ID=values" messages. The
        /// final Remove strips the trailing comma after the last value.
        /// </summary>
        private String CollectResponse(VASDemoParameter param)
		{
			StringBuilder response = new StringBuilder();
			foreach(string val in param.m_currValues)
			{
				if (param.m_sendAsString)
				{
				    response.Append( "\"" + val + "\""  ) ;
				}
				else
				{
				    response.Append(val);
				}
				response.Append(",");
			}
			response.Remove(response.Length - 1, 1);

			return response.ToString();
		}

		/// <summary>
		/// The response is attached to the command's own package, so the driver receives back the
		/// same object it sent, now carrying the reply.
		/// </summary>
		private void SendResponse(VanquishCommPackage cmd, String response)
		{
			cmd.Response = response;
			lock(m_responseQueue)
			{
				m_responseQueue.Enqueue(cmd);
			}
		}
        /// <summary>
        /// Replies with the exact text that was sent.
        /// </summary>
        private void SendEcho(VanquishCommPackage cmd)
        {
            SendResponse(cmd, cmd.SendString);
        }

        /// <summary>
        /// The busy reply goes out on a second package built from cmd, so cmd's Response stays
        /// unset while the handlers keep cmd in a pending slot for the later OK.
        /// </summary>
        private void SendBusy(VanquishCommPackage cmd)
		{
			// copying the default behaviour of the VAS, the Busy response does not contain
			// the command index number
			VanquishCommPackage busyCommand = new VanquishCommPackage(cmd);

			String response;
			// Example: "Sampler.Inject=5" gives "Sampler.Inject=.\n", and "Sampler.Init" gives
			// "Sampler.Init=.\n". A leading "=" at position 0 takes the else branch.
			if(busyCommand.SendString.IndexOf('=') > 0)
			{
				response = busyCommand.SendString.Substring(0, busyCommand.SendString.IndexOf('=') + 1);
				response += ".\n";
			}
			else
			{
				response = busyCommand.SendString;
				response += "=.\n";
			}

			SendResponse(busyCommand, response);
		}

		/// <summary>
		/// Example: "Sampler.Lock=4" gives "Sampler.Lock=OK\n", and "Interlink" gives
		/// "Interlink=OK\n". The reply replaces the text after the first "=".
		/// </summary>
		private void SendOk(VanquishCommPackage cmd)
		{
			String response;
			if(cmd.SendString.IndexOf('=') > 0)
			{
				response = cmd.SendString.Substring(0, cmd.SendString.IndexOf('=') + 1);
				response += "OK\n";
			}
			else
			{
				response = cmd.SendString;
				response += "=OK\n";
			}

			SendResponse(cmd, response);
		}

		/// <summary>
		/// Builds a package with no originating command. Text starting with '@' is stored as raw
		/// DataPackage characters instead of as Response. The first character is read, so an empty
		/// string cannot be passed.
		/// </summary>
		private void SendUnsolicited(String response)
		{
			VanquishCommPackage resp = new VanquishCommPackage();
			if(response[0] != '@')
			{
				resp.Response = response;
			}
			else
			{
				resp.DataPackage = response.ToCharArray();
			}
			lock(m_responseQueue)
			{
				m_responseQueue.Enqueue(resp);
			}
		}

		/// <summary>
		/// Publishes the parameter's current values as "~ID=values\n".
		/// </summary>
		private void SendUnsolicited(VASDemoParameter param)
		{
			String response = String.Format("~{0}={1}\n", param.m_intUSBId, CollectResponse(param));
			SendUnsolicited(response);
		}         


		/// <summary>
		/// Sets index 0 of the first entry with this ID and publishes the whole entry. An ID
		/// missing from the table, such as the per-unit SampleHeight IDs in a single-unit setup,
		/// publishes nothing.
		/// </summary>
		private void SendParameterUpdate(String usbID, String newVal)
		{
			foreach(VASDemoParameter param in m_parameters)
			{
				if(param.m_intUSBId.CompareTo(usbID) == 0)
				{
					param.m_currValues[0] = newVal;
					SendUnsolicited(param);
					break;
				}
			}
		}

		/// <summary>
		/// Returns the first entry with a matching ID, or null when there is none or the list is
		/// empty.
		/// </summary>
		private VASDemoParameter FindDemoParameter(string usbID)
		{
			if (m_parameters != null && m_parameters.Count > 0)
			{
				foreach (VASDemoParameter param in m_parameters)
				{
					if (param.m_intUSBId.CompareTo(usbID) == 0)
					{
						return param;
					}
				}
				return null; // parameter not found
			}
			return null;
		}

		/// <summary>
		/// Exceptions from the driver are traced and the loop continues, so one failing pass does
		/// not stop the pump.
		/// </summary>
		private void SendThread()
		{
			m_sendThreadRunning = true;
			while(m_sendThreadRunning && !m_stopCommunicationThreads)
			{
				try
				{
					m_driver.TriggerProcessSendQueue();
				}
				catch(Exception e)
				{
					Trace.TraceInformation("Exception while performing Demo Send: {0}", e);
				}
				System.Threading.Thread.Sleep(10);
			}
			m_sendThreadRunning = false;
		}

		/// <summary>
		/// The flag is set inside the thread, so Disconnect sees it only once the thread has
		/// actually started.
		/// </summary>
		private void ResponseThread()
		{
			m_responseThreadRunning = true;
			while(m_responseThreadRunning && !m_stopCommunicationThreads)
			{
				HandleResponses();
				System.Threading.Thread.Sleep(100);
			}
			m_responseThreadRunning = false;
		}


		/// <summary>
		/// The lock is taken for each count and each dequeue and released while the driver callback
		/// runs, so Send and the timer can keep enqueuing. The count is re-read after each item, so
		/// messages added mid-drain go out in the same pass. Replies from the pending checks that
		/// follow are delivered on the next 100 ms cycle. Any exception ends the cycle, is traced,
		/// and leaves the remaining items for the next cycle.
		/// </summary>
		private void HandleResponses()
		{
			try
			{
				int remainingItems;
				lock(m_responseQueue)
				{
					remainingItems = m_responseQueue.Count;
				}
				while(remainingItems > 0)
				{
					VanquishCommPackage resp;
					lock(m_responseQueue)
					{
						resp = m_responseQueue.Dequeue();
					}
					if(resp != null)
					{
						// Seeing the status end marker completes the connect handshake, which lets
						// the timer keep running and switches the status properties.
						if(resp.Response.Contains("~StatusEnd"))
						{
							// connection established, now we can send unsolicited responses
							m_connected = true;
						}

						Driver.DumpWithTime("R: <{0}>", resp.Response);

						m_driver.OnSendResponse(resp);
					}
					lock(m_responseQueue)
					{
						remainingItems = m_responseQueue.Count;
					}
				}

				// Check if an outstanding inject response must be send to the driver.
				CheckForPendingInjectResponse();

				// Check if an outstanding dock command response must be send to the driver.
				CheckForPendingDockResponse();
                CheckForPendingSetIdleVolResponse();
                CheckForPendingSelfTestResponse();
			}
			catch(Exception e)
			{
				Trace.TraceInformation("Exception while performing Simulation Mode response: {0}", e);
			}
		}

		#endregion

        /// <summary>
        /// Exposes the attached callbacks for the dump calls in Send and HandleResponses.
        /// </summary>
        internal IVanquish_DriverCallbacks Driver
        {
            get { return m_driver; }
        }

		/// <summary>
		/// True only for the two core model IDs; it selects Valve1.Design in the constructor.
		/// </summary>
		private bool IsCore
		{
			get { return m_cfgModelID == VAS_ModelIDs.VH_A10_M_U || m_cfgModelID == VAS_ModelIDs.VH_A10_M; }
		}
        /// <summary>
        /// Any ID starting with "Sampler.Udp" is handled here. UdpExecute answers busy, blocks the
        /// calling thread for ten seconds and then answers OK; the other Udp commands answer OK
        /// after 2 ms.
        /// </summary>
        private bool CheckForUdpCommands(VanquishCommPackage cmd)
        {
            if (!cmd.ID.StartsWith("Sampler.Udp"))
                return false;

            if (cmd.ID == "Sampler.UdpExecute")
            {
                SendBusy(cmd);
                System.Threading.Thread.Sleep(10000);
                SendOk(cmd);
            }
            else // Sampler.UdpSend / Sampler.UdpReceive  (nothing to do)
            {
                System.Threading.Thread.Sleep(2);
                SendOk(cmd);
            }

            return true;
        }

        // Look for the inject commands from VH_Driver and emulate it.
        // For a correct emulation, we need to distinguish between single 
        // and dual inject systems. 
        private bool CheckForInjectionCommands(VanquishCommPackage cmd)
        {
            // A unit starts at once if the other unit is idle or has reached phase 4; otherwise it
            // publishes the waiting status 65536 * 3 and keeps phase 0. UpdateSamplingPhase then
            // starts it once the other unit reaches phase 4, which happens about 15 seconds into
            // the other unit's injection.
            if (cmd.ID.CompareTo("Sampler.Inject") == 0)
            {
                lock (m_syncWithInjectTimer)
                {
                    // If the sampler 2 is not pending or has already set busy for injection, 
                    // we are setting BUSY now..!            
                    if ((null == m_pendingInjectCommands[1]) || !(m_currentPhase[1] < 4))
                    {
                        m_samplingStartTimes[0] = DateTime.Now;
                        m_currentPhase[0] = 1;
                        UpdateSamplerStatus(1, 32);
                    }
                    else
                    {
                        UpdateSamplerStatus(1, 65536 * 3);
                    }
                    // The busy reply goes out right away in either case; the stored command
                    // receives its OK when the injection completes.
                    SendBusy(cmd);
                    m_pendingInjectCommands[0] = cmd;
                }
                return true;
            }

            if (cmd.ID.CompareTo("Sampler2.Inject") == 0)
            {
                lock (m_syncWithInjectTimer)
                {
                    // If the sampler 1 is not pending or has already set busy for injection, 
                    // we are setting BUSY now..!
                    if ((null == m_pendingInjectCommands[0]) || !(m_currentPhase[0] < 4))
                    {
                        m_samplingStartTimes[1] = DateTime.Now;
                        m_currentPhase[1] = 1;
                        UpdateSamplerStatus(2, 32);
                    }
                    else
                    {
                        UpdateSamplerStatus(2, 65536 * 3);
                    }
                    SendBusy(cmd);
                    m_pendingInjectCommands[1] = cmd;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only numeric values are handled. The loop volume and the configured model give the
        /// default idle volume, and the command is echoed and followed by
        /// "~Sampler.DefaultIdleVol=n" or the Sampler2 form. A non-numeric value returns false and
        /// leaves the answer to the table or the OK fallback.
        /// </summary>
        private bool CheckForLoopVolAssignment(VanquishCommPackage cmd)
        {
            int loopVol;
			if (cmd.ID.CompareTo("Sampler.LoopVol") == 0)
			{
				if (int.TryParse(cmd.Value, out loopVol))
				{
                    var idleVol = DefaultIdleVolumeCalculation.CalculateDefaultIdleVolumeInNanoLiter(loopVol, m_cfgModelID);
				    SendEcho(cmd);
				    SendUnsolicited(String.Format("~Sampler.DefaultIdleVol={0}\n",  idleVol));
				    return true;
				}
			}
			else if (cmd.ID.CompareTo("Sampler2.LoopVol") == 0)
			{
				if (int.TryParse(cmd.Value, out loopVol))
				{
                    var idleVol = DefaultIdleVolumeCalculation.CalculateDefaultIdleVolumeInNanoLiter(loopVol, m_cfgModelID);
				    SendEcho(cmd);
					SendUnsolicited(String.Format("~Sampler2.DefaultIdleVol={0}\n", idleVol));
				    return true;
				}
			}
			return false;
        }


        /// <summary>
        /// Runs on the response thread under the inject lock. A unit that did not complete in this
        /// pass advances its phase or starts if it was waiting. The second unit is checked only in
        /// a dual configuration.
        /// </summary>
        private void CheckForPendingInjectResponse()
        {
            lock (m_syncWithInjectTimer)
            {
                if (!CheckForPendingInjectResponse(0))
                    UpdateSamplingPhase(0);
                if (m_cfg.NumberOfInjectionUnits > 1)
                    if (!CheckForPendingInjectResponse(1))
                        UpdateSamplingPhase(1);
            }
        }

        /// <summary>
        /// Completes an injection once the unit is in phase 5 and more than 25 seconds have passed
        /// since it started. It sends OK on the stored command, publishes status 16, and clears the
        /// slot and the phase.
        /// </summary>
        private bool CheckForPendingInjectResponse(int injectionUnitIdx)
        {
            TimeSpan sinceStart = DateTime.Now - m_samplingStartTimes[injectionUnitIdx];
            if ((null != m_pendingInjectCommands[injectionUnitIdx]) &&
                (5 == m_currentPhase[injectionUnitIdx]) &&
                (25 < sinceStart.TotalSeconds))
            {
                // send back OK command, reset pending inject queue
                SendOk(m_pendingInjectCommands[injectionUnitIdx]);
                UpdateSamplerStatus(injectionUnitIdx + 1, 16);
                m_pendingInjectCommands[injectionUnitIdx] = null;
                m_currentPhase[injectionUnitIdx] = 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Advances an active unit by elapsed time, or starts a waiting one. A unit with no pending
        /// command is left alone.
        /// </summary>
        private void UpdateSamplingPhase(int injectionUnitIdx)
        {
            int otherInjUnitIdx;
            TimeSpan sinceStart;

            if (null == m_pendingInjectCommands[injectionUnitIdx])
                return;

            otherInjUnitIdx = (injectionUnitIdx == 1 ? 0 : 1);

            if (m_currentPhase[injectionUnitIdx] > 0)
            {
                sinceStart = DateTime.Now - m_samplingStartTimes[injectionUnitIdx];
                // Example: 12.6 s rounds to 13 with Convert.ToInt32, 13 / 5 = 2, plus 1 gives
                // phase 3, which publishes 67. From about 19.5 s the result is capped at phase 5
                // (96). Phases only rise, so a late tick can skip a status.
                int nextPhase = (Convert.ToInt32(sinceStart.TotalSeconds) / 5) + 1;
                if (nextPhase >= m_phases.Length)
                    nextPhase = m_phases.Length - 1;
                if (nextPhase > m_currentPhase[injectionUnitIdx])
                {
                    UpdateSamplerStatus(injectionUnitIdx + 1, m_phases[nextPhase]);
                    m_currentPhase[injectionUnitIdx] = nextPhase;
                }
            }
            else if ((null == m_pendingInjectCommands[otherInjUnitIdx]) ||
                     !(m_currentPhase[otherInjUnitIdx] < 4))
            {
                // in case the other syringe is not pending or has 
                // already set BUSY for injection we are setting BUSY now
                m_samplingStartTimes[injectionUnitIdx] = DateTime.Now;
                m_currentPhase[injectionUnitIdx] = 1;
                UpdateSamplerStatus(injectionUnitIdx + 1, 32);
            }
        }

        /// <summary>
        /// Unit 2 publishes "~Sampler2.Status=n"; any other number publishes "~Sampler.Status=n".
        /// Only a message is enqueued, without a trailing newline.
        /// </summary>
        private void UpdateSamplerStatus(int injectionUnitNumber, int newStatus)
        {
            String response = String.Format("~Sampler{0}.Status={1:d}", (injectionUnitNumber == 2 ? "2" : ""),
                                            newStatus);
            SendUnsolicited(response);
        }

        // no check if the property value is valid or changed - just set it
        private bool CheckForSampleHeightProperty(VanquishCommPackage cmd)
        {
            if (cmd.ID.StartsWith("SampleHeight"))
            {
                if (m_cfg.NumberOfInjectionUnits > 1)
                {
                    SendParameterUpdate("Sampler.SampleHeight", cmd.Value);
                    SendParameterUpdate("Sampler2.SampleHeight", cmd.Value);
                }
                SendParameterUpdate("SampleHeight", cmd.Value);
                return true;
            }
            return false;
        }


        /// <summary>
        /// The Contains match handles every UndockPiston command, whatever the value. It answers
        /// busy at once, publishes status 176 and stores the command for completion.
        /// </summary>
        private bool CheckForDockCommands(VanquishCommPackage cmd)
        {
            if (cmd.ID.Contains("Sampler.UndockPiston"))
            {
                m_lastDockCmdStartTime = DateTime.Now;
                m_pendingDockCommand = cmd;
                SendBusy(cmd);
                SendParameterUpdate("Sampler.Status", "176");
                return true;
            }
            return false;
        }

        /// <summary>
        /// After more than five seconds the stored command gets its OK. Status returns to 16 only
        /// when the sent text contains "Sampler.UndockPiston=0"; otherwise 176 stays published.
        /// </summary>
        private void CheckForPendingDockResponse()
        {
            TimeSpan sinceStart = DateTime.Now - m_lastDockCmdStartTime;
            if ((null != m_pendingDockCommand) &&
                (5 < sinceStart.TotalSeconds))
            {
                // send back OK command, reset pending query
                SendOk(m_pendingDockCommand);
                if (m_pendingDockCommand.SendString.Contains("Sampler.UndockPiston=0"))
                    SendParameterUpdate("Sampler.Status", "16");
                m_pendingDockCommand = null;
            }
        }

        /// <summary>
        /// When the ID contains "Interlink.Info=1", a fixed message is published before the OK.
        /// </summary>
        private bool CheckInterlinkInfoCommand(VanquishCommPackage cmd)
        {
            if (cmd.ID.Contains("Interlink.Info=1"))
            {
                SendUnsolicited("~Message=!generic,0,996,\" VAS-1234567; Node id: *; Features: 0xE \"");
                SendOk(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the syringe by whether the ID contains "Sampler.": "Sampler.SetIdleVolume" uses
        /// slot 0, while "Sampler2.SetIdleVolume" contains no "Sampler." and uses slot 1.
        /// </summary>
        private bool CheckForSetIdleVolCommands(VanquishCommPackage cmd)
        {
            if (cmd.ID.Contains("SetIdleVolume"))
            {
                int syringeIdx = (cmd.ID.Contains("Sampler.") ? 0 : 1);
                m_lastSetIdleVolCmdStartTime[syringeIdx] = DateTime.UtcNow;
                m_pendingSetIdleVolCommand[syringeIdx] = cmd;
                SendBusy(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A slot completes after more than three seconds. It sends OK, then "~Sampler.IdleVol=v"
        /// or "~Sampler2.IdleVol=v" using the command's own value, then empties the slot.
        /// </summary>
        private void CheckForPendingSetIdleVolResponse()
        {
            for (var k = 0; k <= 1; k++)
            {
                TimeSpan sinceStart = DateTime.UtcNow - m_lastSetIdleVolCmdStartTime[k];
                if ((null != m_pendingSetIdleVolCommand[k]) && (3 < sinceStart.TotalSeconds))
                {
                    // send back OK command, unsolicited response for idle vol, reset pending query
                    SendOk(m_pendingSetIdleVolCommand[k]);
                    var prefix = k == 0 ? "" : "2";
                    SendUnsolicited(String.Format("~Sampler{0}.IdleVol={1}\n", prefix, m_pendingSetIdleVolCommand[k].Value));
                    m_pendingSetIdleVolCommand[k] = null;
                }
            }
        }

		#region Temperatur Simulation
		/// <summary>
		/// Each tick moves four temperatures one step, stores them in thousandths in the table and
		/// publishes them. The timer re-arms only while connected, which stops the ticks after
		/// Disconnect.
		/// </summary>
		private void m_temperatureTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			m_tempAir  = CalcNewTempValue(m_tempAir);
			int tempVal = Convert.ToInt32(m_tempAir * 1000);
			InternalUpdate("Cabin.TempAir", Convert.ToString(tempVal));
			SendUnsolicited(String.Format("~Cabin.TempAir={0:d}\n", tempVal));

			m_tempLeftSink = CalcNewTempValue(m_tempLeftSink);
			tempVal = Convert.ToInt32(m_tempLeftSink * 1000);
			InternalUpdate("Cabin.TempLeftSink", Convert.ToString(tempVal));
			SendUnsolicited(String.Format("~Cabin.TempLeftSink={0:d}\n", tempVal));

			m_tempRightSink = CalcNewTempValue(m_tempRightSink);
			tempVal = Convert.ToInt32(m_tempRightSink * 1000);
			InternalUpdate("Cabin.TempRightSink", Convert.ToString(tempVal));
			SendUnsolicited(String.Format("~Cabin.TempRightSink={0:d}\n", tempVal));

			m_tempAmbientSink = CalcNewTempValue(m_tempAmbientSink);
			tempVal = Convert.ToInt32(m_tempAmbientSink * 1000);
			InternalUpdate("Cabin.TempAmbientSink", Convert.ToString(tempVal));
			SendUnsolicited(String.Format("~Cabin.TempAmbientSink={0:d}\n", tempVal));
            m_temperatureTimer.Enabled = m_connected;
		}

		/// <summary>
		/// Moves 10% of the way toward the target and adds noise in the range -0.05 to +0.05. With
		/// control off the target is 25. Example: old 25.0 with nominal 30 gives 25.5 plus noise.
		/// </summary>
		private double CalcNewTempValue(double oldVal)
		{
			double nominalVal = m_bTempCtrl ? m_tempNominal : 25;
			return oldVal - (oldVal - nominalVal)*0.1 + (m_random.NextDouble()-0.5)*0.1;
		}

		/// <summary>
		/// Reads the connect-time values: "25000" for the nominal temperature gives 25.0, and a
		/// control value whose first character is '1' turns control on.
		/// </summary>
		private void InitTemperatureUnit(VASDemoParameter param)
		{
			if (param.m_intUSBId.Contains("Cabin.TempNominal"))
			{
				m_tempNominal = Convert.ToDouble(param.m_currValues[0])/1000;
			}
            else if (param.m_intUSBId.Contains("Cabin.TempCtrl"))
			{
				m_bTempCtrl = param.m_currValues[0][0] == '1';
			}
		}

		/// <summary>
		/// Keeps the simulation's target in step with set commands. Non-integer values are ignored,
		/// the nominal value is converted from thousandths, and any positive control value turns
		/// control on.
		/// </summary>
		private void CheckTemperatureUpdates(VanquishCommPackage cmd)
		{
			if (cmd.ID.Contains("Cabin.TempNominal"))
			{
				int val;
				if(int.TryParse(cmd.Value, out val))
				{
					m_tempNominal = Convert.ToDouble(val)/1000.0;
				}
			}
            else if (cmd.ID.Contains("Cabin.TempCtrl"))
            {
                int val;
                if (int.TryParse(cmd.Value, out val))
                {
                    m_bTempCtrl =  (val > 0);
                }
            }
		}
		#endregion
        #region PurgeSolvent Simulation
        /// <summary>
        /// Only the "Sampler.PurgeSolvent=" set form is handled. It answers busy, blocks the
        /// calling thread for ten seconds and then answers OK.
        /// </summary>
        private bool CheckForPurgeSolventCommand(VanquishCommPackage cmd)
        {
            if (cmd.ID.Contains("PurgeSolvent") && cmd.SendString.Contains("Sampler.PurgeSolvent="))
            {
                SendBusy(cmd);
                Thread.Sleep(10000);
                SendOk(cmd);
                return true;
            }
            return false;
        }
        #endregion
        #region LoopWash Simulation
        /// <summary>
        /// Same pattern for "Sampler.LoopWash=": busy, a ten-second block on the calling thread,
        /// then OK.
        /// </summary>
        private bool CheckForLoopWashCommand(VanquishCommPackage cmd)
        {
            if (cmd.ID.Contains("LoopWash") && cmd.SendString.Contains("Sampler.LoopWash="))
            {
                SendBusy(cmd);
                Thread.Sleep(10000);
                SendOk(cmd);
                return true;
            }
            return false;
        }
        #endregion
        #region SelfTest Simulation

        /// <summary>
        /// Sampler.Init answers busy and publishes status 1 for unit 1. Sampler2.Init publishes 1
        /// only if no unit 1 self test is pending; otherwise it publishes the waiting status 65536
        /// * 3.
        /// </summary>
        private bool CheckForSelfTestCommands(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("Sampler.Init"))
            {
                m_selfTest1CmdStartTime = DateTime.UtcNow;
                m_selfTest1Command = cmd;
                SendBusy(cmd);
                UpdateSamplerStatus(1, 1);
                return true;
            }

            if (cmd.ID.Equals("Sampler2.Init"))
            {
                m_selfTest2CmdStartTime = DateTime.UtcNow;
                m_selfTest2Command = cmd;
                SendBusy(cmd);
                UpdateSamplerStatus(2, m_selfTest1Command == null ? 1 : 65536*3);
                return true;
            }


            return false;
        }

        /// <summary>
        /// Unit 1 finishes after more than five seconds and unit 2 after more than ten, each
        /// counted from its own start. Finishing unit 1 switches a waiting unit 2 to status 1.
        /// </summary>
        private void CheckForPendingSelfTestResponse()
        {
            if (m_selfTest1Command != null)
            {
                TimeSpan sinceStart = DateTime.UtcNow - m_selfTest1CmdStartTime;
                if (5 < sinceStart.TotalSeconds )
                {
                    // send back OK command, reset pending query
                    UpdateSamplerStatus(1, 16);
                    SendOk(m_selfTest1Command);
                    m_selfTest1Command = null;
                    if (m_selfTest2Command != null)
                        UpdateSamplerStatus(2,1);                // Set busy for 'next' syringe if pending
                }
            }

            if (m_selfTest2Command != null)
            {
                TimeSpan sinceStart = DateTime.UtcNow - m_selfTest2CmdStartTime;
                if (10 < sinceStart.TotalSeconds)
                {
                    // send back OK command, reset pending query
                    UpdateSamplerStatus(2, 16);
                    SendOk(m_selfTest2Command);
                    m_selfTest2Command = null;
                }
            }
        }
        #endregion
        #region Lock Simulation

        /// <summary>
        /// Lock and Unlock commands, bare or with a prefix, update a per-prefix bit mask, and the
        /// matching "LockedBy" entry is rewritten and published. A non-numeric value returns false
        /// and falls through to the OK fallback. A bare Lock has no "LockedBy" entry in the table,
        /// so it only gets the OK.
        /// </summary>
        private bool CheckForLockingCommands(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("Lock") || cmd.ID.EndsWith(".Lock") ||
                cmd.ID.Equals("Unlock") || cmd.ID.EndsWith(".Unlock"))
            {
                string actID = cmd.ID;
                string prefixID = string.Empty;
                // Splits after the last dot, so "Sampler2.Lock" gives prefix "Sampler2." and
                // action "Lock"; with no dot the prefix stays empty.
                int pos = cmd.ID.LastIndexOf('.') + 1;
                if (pos > 0)
                {
                    actID = cmd.ID.Substring(pos);
                    prefixID = cmd.ID.Substring(0, pos);
                }

                int lkMask;
                if (!int.TryParse(cmd.Value, out lkMask))
                    return false;
                if (actID == "Lock")
                {
                    // Lock sets bits and Unlock clears them. An Unlock for an unseen prefix
                    // records a mask of 0.
                    if (m_LockStates.ContainsKey(prefixID))
                        m_LockStates[prefixID] |= lkMask;
                    else
                        m_LockStates.Add(prefixID, lkMask);
                }
                if (actID == "Unlock")
                {
                    if (m_LockStates.ContainsKey(prefixID))
                        m_LockStates[prefixID] &= ~lkMask;
                    else
                        m_LockStates.Add(prefixID, 0);
                }

                VASDemoParameter param = FindDemoParameter(prefixID + "LockedBy");
                if (param != null)
                {
                    int lkLoc = m_LockStates.ContainsKey(prefixID) ? m_LockStates[prefixID] : 0;
                    List<string> clList = new List<string>();
                    // Lists each set bit among the 16 low bits as "USB-k". Example: a mask of 5
                    // gives "USB-1","USB-4", published quoted as
                    // ~Sampler.LockedBy="USB-1","USB-4". An empty mask gives one empty value.
                    for (var k = 1; k <= 32768; k <<= 1)
                        if ((lkLoc & k) != 0)
                            clList.Add(String.Format("USB-{0}", k));

                    if (clList.Count == 0)
                        clList.Add(string.Empty);

                    param.m_currValues = clList.ToArray();
                    SendUnsolicited(param);
                }
                SendOk(cmd);
                return true;
            }
            return false;
        }
        #endregion
	}
}
