/*
 * Publishes a pump leak diagnostic to the Chromeleon DDK as commands and properties, and drives it
 * over the instrument communication link. Init must run first. It creates every command, status
 * property, pressure and line-encoder signal property and generic scratch property, and builds the
 * converters that turn incoming signal packages into property values. Starting the test puts the
 * flow into diagnostic mode; the reply callback then marks the stage as started and switches on
 * nine acquisition channels. Stop and abort switch the channels off, clear the converters, settle
 * the stage and take the flow out of diagnostic mode. The m_bInDiagnosticRun flag is the shared
 * state that gates incoming data, the preflight warnings and whether the leave-diagnostic-mode
 * command is sent.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump.Modules
{
    /// <summary>
    /// Shares no state with other modules except through the flow handler passed to the
    /// constructor, the communication link and the DDK device given to Init.
    /// </summary>
    internal class Pump4000_ModuleHorizonLeakTest : IVanquish_Module
    {
        /// <summary>
        /// Init creates thirty each of the generic double, int and bool properties, and
        /// m_genericStringProps is also sized by this constant.
        /// </summary>
        private const int c_noOfGenericProperties = 30;
        /// <summary>
        /// Only this many generic string properties are created, named GenericString0 to
        /// GenericString5.
        /// </summary>
        private const int c_noOfGenericStringProperties = 6;

        /// <summary>
        /// These result codes bound the int type of the result property in Init (0 to 5). OK is
        /// written by the start callback, and Abort is written by SendAbortCommands.
        /// </summary>
        private const int c_testResultUnknown = 0;
        private const int c_testResultOK = 1;
        private const int c_testResultAbort = 5;

        /// <summary>
        /// OnStopTest treats Ready, Ends and Aborted as settled stages and only moves a stage that
        /// holds some other value, such as Starts.
        /// </summary>
        private const int c_testStageReady = 0;
        private const int c_testStageStarts = 1;
        private const int c_testStageEnds = 254;
        private const int c_testStageAborted = 255;

        /// <summary>
        /// This is the upper pressure limit in bar. Init divides it by the bar factor of the
        /// configured unit to get the range shown in that unit.
        /// </summary>
        private const double c_maxPressureBar = 1517;
        /// <summary>
        /// This is the scale factor handed to the four line-encoder converters.
        /// </summary>
        private const double c_lineEncoderTicksPerPulse = 20;

        /// <summary>
        /// Supplies the FlowIndex that builds the "FlowN.DiagnosticMode" command name and receives
        /// the ramp limits set when a test starts.
        /// </summary>
        private IVanquishPump_FlowHandlerModule m_FlowHandlerModule;

        protected IVanquish_CommunicationLink m_CommLink;
        protected IDevice m_DDKDevice;
        protected string m_internalFlowUnitName;

        private const string LeakTestName = "Leak";

        /// <summary>
        /// Holds the result of the latest start or abort; clients may also write it through
        /// m_prop_testResult_OnSetProperty.
        /// </summary>
        private IIntProperty m_prop_testResult;   //Trigger for push property
        private VanquishPump_Driver m_Driver;

        /// <summary>
        /// Set by the start command and the start callback, and cleared by OnStopTest, the stop
        /// callback and Connect. While it is false, OnDataPackageReceived drops all signal data and
        /// stop or abort send no mode command.
        /// </summary>
        private bool m_bInDiagnosticRun;
        internal bool InDiagnosticRun
        {
            get { return m_bInDiagnosticRun; }
        }

        private ICommand m_cmd_startTest;
        private ICommand m_cmd_abortTest;
        private ICommand m_cmd_stopTest;

        /// <summary>
        /// Follows the run: Ready at Init, Starts after a successful start reply, then Ends or
        /// Aborted from OnStopTest.
        /// </summary>
        private IIntProperty m_prop_testStage;          //Feedback signal

        internal Pump4000_ModuleHorizonLeakTest(IVanquishPump_FlowHandlerModule flowHandlerModule)
        {
            m_FlowHandlerModule = flowHandlerModule;
        }

        private IStringProperty m_prop_diagnosticsComment;
        /// <summary>
        /// Its value is chosen once in Init from the configured pressure unit text.
        /// </summary>
        private Vanquish_PropertyInt m_prop_PressUnit;

        private IDoubleProperty m_ColumnPress;
        private IDoubleProperty m_PressureLeftBlockLeftDrive;
        private IDoubleProperty m_PressureLeftBlockRightDrive;
        private IDoubleProperty m_PressureRightBlockLeftDrive;
        private IDoubleProperty m_PressureRightBlockRightDrive;

        private IDoubleProperty m_LineEncoderLeftBlockLeftDrive;
        private IDoubleProperty m_LineEncoderLeftBlockRightDrive;
        private IDoubleProperty m_LineEncoderRightBlockLeftDrive;
        private IDoubleProperty m_LineEncoderRightBlockRightDrive;


        /// <summary>
        /// Indexed 0 to 29, matching the two-digit suffix in each property name.
        /// </summary>
        private IDoubleProperty[] m_genericDoubleProps = new IDoubleProperty[c_noOfGenericProperties];
        private IIntProperty[] m_genericIntProps = new IIntProperty[c_noOfGenericProperties];
        /// <summary>
        /// These are boolean DDK properties, but they are held as IIntProperty and share the int
        /// set handler.
        /// </summary>
        private IIntProperty[] m_genericBoolProps = new IIntProperty[c_noOfGenericProperties];
        /// <summary>
        /// Only the first c_noOfGenericStringProperties slots are filled by Init; the later slots
        /// stay null and no loop reads them.
        /// </summary>
        private IStringProperty[] m_genericStringProps = new IStringProperty[c_noOfGenericProperties];

        #region Implementation of IVanquish_Module

        /// <summary>
        /// Builds everything this module publishes on the owner device. Every other member
        /// dereferences objects created here, so Init must run before Connect, Disconnect or any
        /// command. driverInfo is used as a VanquishPump_Driver for AddNamedValues, Cfg and
        /// DumpException.
        /// </summary>
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // local storage
            m_DDKDevice = owner;            // Device (IHplcPump) on which this module operates
            m_Driver = driverInfo as VanquishPump_Driver;       // driver object being used
            m_CommLink = commLink;

            var phunits = new CmHelpers.UnitConversion();

            // One 255-character string type serves the diagnostic comment.
            var propertyString255 = driverInfo.DDK.CreateString(255);

            //diagnostics commment
            m_prop_diagnosticsComment = m_DDKDevice.CreateProperty("DiagnosticComment"
                , Properties.Resources.HID_DiagnosticComment, propertyString255);
            m_prop_diagnosticsComment.Writeable = true;
            m_prop_diagnosticsComment.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;
            // The handler stores the new text, or an empty string when the new value is null or
            // empty.
            m_prop_diagnosticsComment.OnSetProperty += new SetPropertyEventHandler(m_diagnosticsComment_OnSetProperty);

            // Each of the three commands has a preflight handler that only audits warnings and a
            // run handler that does the work.
            m_cmd_startTest = m_DDKDevice.CreateCommand("Leak_StartTest",
                                                        String.Format(Properties.Resources.HID_HorizonLeakTest_StartTest, LeakTestName));
            m_cmd_startTest.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;
            m_cmd_startTest.OnCommand += new CommandEventHandler(m_cmd_startTest_OnCommand);
            m_cmd_startTest.OnPreflightCommand += new CommandEventHandler(m_cmd_startTest_OnPreflightCommand);

            m_cmd_stopTest = m_DDKDevice.CreateCommand("Leak_EndTest",
                                                       String.Format(Properties.Resources.HID_HorizonLeakTest_StopTest, LeakTestName));
            m_cmd_stopTest.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;
            m_cmd_stopTest.OnCommand += new CommandEventHandler(m_cmd_stopTest_OnCommand);
            m_cmd_stopTest.OnPreflightCommand += new CommandEventHandler(m_cmd_stopTest_OnPreflightCommand);

            m_cmd_abortTest = m_DDKDevice.CreateCommand("Leak_AbortTest",
                                                        String.Format(Properties.Resources.HID_HorizonLeakTest_AbortTest, LeakTestName));
            m_cmd_abortTest.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;
            m_cmd_abortTest.OnCommand += new CommandEventHandler(m_cmd_abortTest_OnCommand);
            m_cmd_abortTest.OnPreflightCommand += new CommandEventHandler(m_cmd_abortTest_OnPreflightCommand);

            //result
            var propertyInt = driverInfo.DDK.CreateInt(c_testResultUnknown, c_testResultAbort);
            // Names the values 0 to 5 after LeakTestResult, so clients see labels instead of bare
            // numbers.
            m_Driver.AddNamedValues(propertyInt, typeof(LeakTestResult));
            m_prop_testResult = m_DDKDevice.CreateProperty("Leak_TestResult",
                                                           String.Format(Properties.Resources.HID_HorizonLeakTest_TestResult, LeakTestName), propertyInt);
            m_prop_testResult.Writeable = true;
            m_prop_testResult.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;
            // The result starts as Unknown until a start reply or an abort sets it.
            m_prop_testResult.Update(c_testResultUnknown);
            m_prop_testResult.OnSetProperty += new SetPropertyEventHandler(m_prop_testResult_OnSetProperty);

            //status
            propertyInt = driverInfo.DDK.CreateInt(c_testStageReady, c_testStageAborted);
            m_Driver.AddNamedValues(propertyInt, typeof(LeakTest_Status));
            m_prop_testStage = m_DDKDevice.CreateProperty("Leak_TestStage",
                                                          String.Format(Properties.Resources.HID_Diagnostics_TestStatus, LeakTestName), propertyInt);
            m_prop_testStage.Writeable = true;
            m_prop_testStage.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;
            m_prop_testStage.OnSetProperty += new SetPropertyEventHandler(m_prop_testStage_OnSetProperty);
            // The stage starts at Ready, so a stop or abort issued before any start leaves it at
            // Ready in OnStopTest.
            m_prop_testStage.Update(c_testStageReady);

            #region Signal Preparation

            var pumpDriver = driverInfo as VanquishPump_Driver;
            // parPress is the configured pressure unit text; it selects the PressureUnit value,
            // the unit label of the pressure properties and the two conversion factors.
            string parPress = pumpDriver.Cfg.LimitParameter("Pump", "Pressure", "Unit", "bar");

            m_prop_PressUnit = new Vanquish_PropertyInt(driverInfo.DDK
                                                        , m_DDKDevice, "PressureUnit"
                                                        , Properties.Resources.HID_PumpPressureUnit
                                                        , AuditLevel.System | AuditLevel.Technician
                                                        , typeof(PressureUnitEnum));
            if (m_prop_PressUnit != null)
            {
                m_prop_PressUnit.InitSymbol(commLink, "", true);
                // Maps "bar" to BAR and "psi" to PSI. Any other text, such as "MPa", falls through
                // to MPA.
                if (parPress.CompareTo("bar") == 0)
                {
                    m_prop_PressUnit.Property.Update((int)PressureUnitEnum.UNIT_PRESSURE_BAR);
                }
                else if (parPress.CompareTo("psi") == 0)
                {
                    m_prop_PressUnit.Property.Update((int)PressureUnitEnum.UNIT_PRESSURE_PSI);
                }
                else
                {
                    m_prop_PressUnit.Property.Update((int)PressureUnitEnum.UNIT_PRESSURE_MPA);
                }
            }

            // Both factors come from converting the value 1 between the configured unit and a
            // fixed unit. mPa2Bar scales the five pressure converters, and unitToBar sets the
            // pressure range; with "bar" configured, unitToBar is 1.
            double mPa2Bar = phunits.PhysUnitConvert(phunits.PhysUnitFindLatin(parPress),
                                                     UnitConversion.PhysUnitEnum.PHUNIT_PRESSURE_MPA, 1);
            double unitToBar = phunits.PhysUnitConvert(phunits.PhysUnitFindLatin(parPress),
                                                       UnitConversion.PhysUnitEnum.PHUNIT_PRESSURE_BAR,
                                                       1);

            // The range runs from 0 to c_maxPressureBar / unitToBar with one decimal, so with
            // "bar" configured it is 0 to 1517. This one type object is shared by all five
            // pressure properties, so they share range and unit.
            var prTypeDouble = driverInfo.DDK.CreateDouble(0, c_maxPressureBar / unitToBar, 1);
            prTypeDouble.Unit = parPress;

            m_ColumnPress = m_DDKDevice.CreateProperty("ColumnPressure",
                                                       Properties.Resources.HID_LeakTest_Property, prTypeDouble);
            m_ColumnPress.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            m_PressureLeftBlockLeftDrive = m_DDKDevice.CreateProperty("PressureLeftBlockLeftDrive",
                                                       Properties.Resources.HID_LeakTest_Property, prTypeDouble);
            m_PressureLeftBlockLeftDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            m_PressureLeftBlockRightDrive = m_DDKDevice.CreateProperty("PressureLeftBlockRightDrive",
                                                       Properties.Resources.HID_LeakTest_Property, prTypeDouble);
            m_PressureLeftBlockRightDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            m_PressureRightBlockLeftDrive = m_DDKDevice.CreateProperty("PressureRightBlockLeftDrive",
                                                       Properties.Resources.HID_LeakTest_Property, prTypeDouble);
            m_PressureRightBlockLeftDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            m_PressureRightBlockRightDrive = m_DDKDevice.CreateProperty("PressureRightBlockRightDrive",
                                                       Properties.Resources.HID_LeakTest_Property, prTypeDouble);
            m_PressureRightBlockRightDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            // One type with a range of -20000 to 20000 and two decimals serves all four
            // line-encoder properties, labelled in encoder pulses.
            var prTypeDoubleEP = driverInfo.DDK.CreateDouble(-20000, 20000, 2);
            prTypeDoubleEP.Unit = phunits.PhysUnitName(UnitConversion.PhysUnitEnum.PHUNIT_ENCODER_PULSES);

            m_LineEncoderLeftBlockLeftDrive = m_DDKDevice.CreateProperty("LineEncLeftBlockLeftDrive",
                                                      Properties.Resources.HID_LeakTest_Property, prTypeDoubleEP);
            m_LineEncoderLeftBlockLeftDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            m_LineEncoderLeftBlockRightDrive = m_DDKDevice.CreateProperty("LineEncLeftBlockRightDrive",
                                                      Properties.Resources.HID_LeakTest_Property, prTypeDoubleEP);
            m_LineEncoderLeftBlockRightDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            m_LineEncoderRightBlockLeftDrive = m_DDKDevice.CreateProperty("LineEncRightBlockLeftDrive",
                                                      Properties.Resources.HID_LeakTest_Property, prTypeDoubleEP);
            m_LineEncoderRightBlockLeftDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            m_LineEncoderRightBlockRightDrive = m_DDKDevice.CreateProperty("LineEncRightBlockRightDrive",
                                                      Properties.Resources.HID_LeakTest_Property, prTypeDoubleEP);
            m_LineEncoderRightBlockRightDrive.AuditLevel = AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician;

            // One type per kind is shared by every generic property of that kind.
            var m_prTypeDoubleGeneric = driverInfo.DDK.CreateDouble(-1.7014117331926443e+38, 1.7014117331926443e+38, 6);
            var m_prTypeIntGeneric = driverInfo.DDK.CreateInt(int.MinValue + 11, int.MaxValue - 10);
            var m_prTypeStringGeneric = driverInfo.DDK.CreateString(300);

            // Names use two-digit indices, so index 7 gives GenericDouble07, GenericInt07 and
            // GenericBool07.
            for (int genericVarIdx = 0; genericVarIdx < c_noOfGenericProperties; genericVarIdx++)
            {
                string propName = String.Format("GenericDouble{0:d2}", genericVarIdx);
                m_genericDoubleProps[genericVarIdx] = m_DDKDevice.CreateProperty(propName,
                                                                                 Properties.Resources.HID_HorizonLeakTestGenericVariable, m_prTypeDoubleGeneric);
                // Every generic property gets the same handler per kind; the handler finds the
                // target through eventArgs.Property.
                m_genericDoubleProps[genericVarIdx].OnSetProperty += new SetPropertyEventHandler(this.VanquishPump_ModuleDiagnosticsHandler_OnSetPropertyDouble);

                propName = String.Format("GenericInt{0:d2}", genericVarIdx);
                m_genericIntProps[genericVarIdx] = m_DDKDevice.CreateProperty(propName,
                                                                              Properties.Resources.HID_HorizonLeakTestGenericVariable, m_prTypeIntGeneric);
                m_genericIntProps[genericVarIdx].OnSetProperty += new SetPropertyEventHandler(this.VanquishPump_ModuleDiagnosticsHandler_OnSetPropertyInt);

                propName = String.Format("GenericBool{0:d2}", genericVarIdx);
                m_genericBoolProps[genericVarIdx] = m_DDKDevice.CreateBooleanProperty(propName,
                                                                                      Properties.Resources.HID_HorizonLeakTestGenericVariable, "False", "True");
                m_genericBoolProps[genericVarIdx].OnSetProperty += new SetPropertyEventHandler(this.VanquishPump_ModuleDiagnosticsHandler_OnSetPropertyInt);
            }

            for (int genericVarIdx = 0; genericVarIdx < c_noOfGenericStringProperties; genericVarIdx++)
            {
                // No padding here, so the names run GenericString0 to GenericString5.
                string propName = String.Format("GenericString{0:d}", genericVarIdx);
                m_genericStringProps[genericVarIdx] = m_DDKDevice.CreateProperty(propName,
                                                                                 Properties.Resources.HID_HorizonLeakTestGenericVariable, m_prTypeStringGeneric);
                m_genericStringProps[genericVarIdx].OnSetProperty += new SetPropertyEventHandler(this.VanquishPump_ModuleDiagnosticsHandler_OnSetPropertyString);
            }

            // Each converter pairs a property with a scale factor and a signal header string. The
            // five pressure converters use mPa2Bar and the four encoder converters use 20.
            // OnDataPackageReceived offers every data package to all nine converters, and
            // OnStopTest clears them.
            m_converters = new SignalPropertyConverter[]
                               {
                                   new SignalPropertyConverter(m_ColumnPress, mPa2Bar, //Flow1.PressAcq
                                                               "@AD4"),
                                   new SignalPropertyConverter(m_PressureLeftBlockLeftDrive, mPa2Bar, //Flow1.Blk1.Drive1.PressAcq
                                                               "@AD0"),
                                   new SignalPropertyConverter(m_PressureLeftBlockRightDrive, mPa2Bar, //Flow1.Blk1.Drive2.PressAcq
                                                               "@AD1"),
                                   new SignalPropertyConverter(m_PressureRightBlockLeftDrive, mPa2Bar, //Flow1.Blk2.Drive1.PressAcq
                                                               "@AD2"),
                                   new SignalPropertyConverter(m_PressureRightBlockRightDrive, mPa2Bar, //Flow1.Blk2.Drive2.PressAcq
                                                               "@AD3"),

                                   new SignalPropertyConverter(m_LineEncoderLeftBlockLeftDrive,
                                                               c_lineEncoderTicksPerPulse, //Flow1.Blk1.Drive1.Linenc.AcqOn
                                                               "@D11"),
                                   new SignalPropertyConverter(m_LineEncoderLeftBlockRightDrive,
                                                               c_lineEncoderTicksPerPulse, //Flow1.Blk1.Drive2.Linenc.AcqOn
                                                               "@D21"),
                                   new SignalPropertyConverter(m_LineEncoderRightBlockLeftDrive,
                                                               c_lineEncoderTicksPerPulse, //Flow1.Blk2.Drive1.Linenc.AcqOn
                                                               "@E11"),
                                   new SignalPropertyConverter(m_LineEncoderRightBlockRightDrive,
                                                               c_lineEncoderTicksPerPulse, //Flow1.Blk2.Drive2.Linenc.AcqOn
                                                               "@E21")
                               };

            #endregion Signal Preparation
        }

        /// <summary>
        /// handles connection to module
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // Resets the run flag on every connect, so data packages are ignored and stop or abort
            // send no mode command until a new start.
            m_bInDiagnosticRun = false;
            return true;
        }


        public bool Disconnect()
        {
            // Relies on Init having filled the generic arrays; it blanks all generic values when
            // the link goes down.
            ClearGenericProperties();
            return true;
        }

        public bool ReadyForInject()
        {
            // This module never holds back an injection.
            return true;
        }

        public string ModuleName()
        {
            return "HorizonLeakTest";
        }

        /// <summary>
        /// Returns a reference to the DDK device on which this helper operates
        /// </summary>
        public IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
        }

        public void OnRevoked(IPort_User port)
        {
        }

        #endregion //Implementation of IVanquish_Module

        #region Implementation of IVanquish_Module_ParentChild

        public IEnumerable<IVanquish_Module> ChildModules
        {
            // Null means this module has no child modules.
            get { return null; }
        }
        #endregion

        #region Signal Activation

        /// <summary>
        /// Called by the start callback with success set to whether the device answered OK, and by
        /// the start command's catch block with false. With false it changes nothing.
        /// </summary>
        private void OnStartTest(RetentionTime startTime, bool success)
        {
            if (success == true)
            {
                m_prop_testStage.Update(c_testStageStarts);
                // The start command normally set this already; the success path sets it again.
                m_bInDiagnosticRun = true;

                // Each channel switch is a separate asynchronous send;
                // ActivateDiagnosticSignalChannelCB reports any that fail.
                ActivateDiagnosticSignalChannel(@"Flow1.PressAcq", true);
                ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv1.PressAcq", true);
                ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv2.PressAcq", true);
                ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv1.PressAcq", true);
                ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv2.PressAcq", true);

                ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv1.Linenc.AcqOn", true);
                ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv2.Linenc.AcqOn", true);
                ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv1.Linenc.AcqOn", true);
                ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv2.Linenc.AcqOn", true);
            }
        }

        private void OnStopTest(RetentionTime stopTime, bool abort, bool broadcast)
        {
            // The flag is cleared before the channels are switched off, so packages still arriving
            // are dropped by OnDataPackageReceived.
            m_bInDiagnosticRun = false;

            ActivateDiagnosticSignalChannel(@"Flow1.PressAcq", false);
            ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv1.PressAcq", false);
            ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv2.PressAcq", false);
            ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv1.PressAcq", false);
            ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv2.PressAcq", false);

            ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv1.Linenc.AcqOn", false);
            ActivateDiagnosticSignalChannel("Flow1.Blk1.Drv2.Linenc.AcqOn", false);
            ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv1.Linenc.AcqOn", false);
            ActivateDiagnosticSignalChannel("Flow1.Blk2.Drv2.Linenc.AcqOn", false);

            foreach (var converter in m_converters)
            {
                if (converter != null)
                {
                    converter.Clear();
                }
            }

            // Worked cases: stage 1 with abort becomes 255, and stage 1 without abort becomes 254.
            // Stages 0, 254 and 255 stay as they are, so a second stop, or an abort after a stop,
            // keeps the first final stage. A null stage value is left alone.
            if (m_prop_testStage.Value != null && m_prop_testStage.Value.Value != c_testStageAborted &&
                m_prop_testStage.Value.Value != c_testStageEnds && m_prop_testStage.Value.Value != c_testStageReady)
            {
                if (abort)
                {
                    m_prop_testStage.Update(c_testStageAborted);
                }
                else
                {
                    m_prop_testStage.Update(c_testStageEnds);
                }
            }
        }


        private void ActivateDiagnosticSignalChannel(string channelID, bool activate)
        {
            // The value 1 switches a channel on and 0 switches it off; the callback reads that
            // value back to tell which it was.
            VanquishCommPackage package = new VanquishCommPackage(channelID, activate ? 1 : 0, ActivateDiagnosticSignalChannelCB);
            m_CommLink.TaskSend(package);
        }

        internal void ActivateDiagnosticSignalChannelCB(VanquishCommPackage cmd)
        {
            // Recovers the direction from the sent value: a value starting with "1" means it was a
            // start.
            bool activate = cmd.Value.StartsWith("1");
            var levelStart = AuditLevel.Technician;
            var levelStop = AuditLevel.User;

            // A failed start is audited at Technician level, a failed stop at User level.
            var auditlevel = (activate) ? levelStart : levelStop;
            var shortMessage = ((activate) ?
                Properties.Resources.Error_DiagnosticRuns_ChannelStartFailed
                : Properties.Resources.Error_DiagnosticRuns_ChannelStopFailed);

            // OK and any other unlisted result fall to default and produce no message. A rejected
            // send also logs the device response at debug level, while an error or timeout logs
            // the result name instead.
            switch (cmd.Result)
            {
                default:
                    break;
                case ECommunicationResults.CommRejected:
                    m_DDKDevice.AuditMessage(auditlevel, shortMessage);
                    m_DDKDevice.AuditMessage(AuditLevel.Debug, cmd.Response);
                    break;
                case ECommunicationResults.CommError:
                case ECommunicationResults.CommTimeout:
                    m_DDKDevice.AuditMessage(auditlevel, shortMessage);
                    m_DDKDevice.AuditMessage(AuditLevel.Debug, cmd.Result.ToString());
                    break;
            }
        }

        internal void OnDataPackageReceived(string signalHeader, int lowFrame, int highFrame, int timeDiff, byte[] points)
        {
            // Outside a run, packages are discarded without being decoded.
            if (m_bInDiagnosticRun)
            {
                // The bytes are decoded once and the same int array is offered to every converter
                // together with the package's signal header.
                var pointsValue = VanquishUtilities.ConvertByteArrayToIntArray(points);

                foreach (var converter in m_converters)
                {
                    converter.Update(signalHeader, pointsValue);
                }
            }
        }

        #endregion Signal Activation

        #region Property & Method Handler

        private void m_diagnosticsComment_OnSetProperty(SetPropertyEventArgs args)
        {
            // Arguments of any other type are ignored.
            var stringProp = args as SetStringPropertyEventArgs;
            if (stringProp != null)
            {
                if (!String.IsNullOrEmpty(stringProp.NewValue))
                    m_prop_diagnosticsComment.Update(stringProp.NewValue);
                else
                    m_prop_diagnosticsComment.Update("");
            }
        }

        private void m_cmd_startTest_OnPreflightCommand(CommandEventArgs args)
        {
            // This only audits a warning; it does not stop the command.
            if (InDiagnosticRun == true)
            {
                m_DDKDevice.AuditMessage(AuditLevel.User,
                                         Properties.Resources.Error_Start_HorizonLeakTest_AlreadyRunning);
            }
        }

        private void m_cmd_startTest_OnCommand(CommandEventArgs args)
        {
            try
            {
                // An active run only produces a warning; the steps below run either way.
                if (InDiagnosticRun == true)
                {
                    m_DDKDevice.AuditMessage(AuditLevel.User,
                                             Properties.Resources.Error_Start_HorizonLeakTest_AlreadyRunning);
                }
                else
                {
                    m_bInDiagnosticRun = true;
                }

                // The retention time is kept so the asynchronous reply can pass it to OnStartTest.
                // Any stop or abort values left from an earlier run are cleared.
                m_startRetention = args.RetentionTime;
                m_startRunContext = args.RunContext;
                m_stopRunContext = null;
                m_stopRetention = null;
                m_abortRunContext = null;
                m_abortRetention = null;

                // With FlowIndex 1 this sends "Flow1.DiagnosticMode" with the value 1; the reply
                // goes to m_cmd_startTest_OnCommandCallback.
                m_CommLink.TaskSend(new VanquishCommPackage(string.Format("Flow{0:d1}.DiagnosticMode", m_FlowHandlerModule.FlowIndex), 1,
                                                  m_cmd_startTest_OnCommandCallback));

                m_FlowHandlerModule.OnSetMaximumFlowRampDown(0);
                m_FlowHandlerModule.OnSetMaximumFlowRampUp(0);

            }
            catch (Exception e)
            {
                // The nested try ensures that a failure while reporting the first exception is
                // only dumped and never escapes the command handler.
                try
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Technician, Properties.Resources.ErrorFatal_Start_HorizonLeakTest);
                    m_Driver.DumpException("Pump Horizon LeakTest", e);
                    // Passing false means the stage, the result and the channels keep their
                    // current values.
                    this.OnStartTest(args.RetentionTime, false);
                }
                catch (Exception ex)
                {
                    m_Driver.DumpException("Pump Horizon LeakTest", ex);
                }
            }
        }

        /// <summary>
        /// Set by the start command, read and then nulled by the start callback.
        /// </summary>
        private RetentionTime m_startRetention;


        private void m_cmd_startTest_OnCommandCallback(VanquishCommPackage package)
        {
            // Only an OK reply marks the result as OK; on failure the result keeps its previous
            // value.
            if (package.Result == ECommunicationResults.OK)
            {
                m_prop_testResult.Update(c_testResultOK);
            }
            else
            {
                if (package.Result == ECommunicationResults.CommRejected)
                {
                    // A rejected reply carries device text, which is parsed into messages before
                    // the generic error is audited.
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                }
                m_DDKDevice.AuditMessage(AuditLevel.Technician, Properties.Resources.Err_SetDiagnosticsMode);
            }

            // Runs after the result update on every reply, but only an OK reply sets the stage to
            // Starts and switches on the channels.
            OnStartTest(m_startRetention, package.Result == ECommunicationResults.OK);

            m_startRunContext = null;
            m_startRetention = null;
        }

        private void m_cmd_stopTest_OnPreflightCommand(CommandEventArgs args)
        {
            // Warns only in a manual ready check when no run is active, at Ready level so the
            // check reports it.
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual && !m_bInDiagnosticRun)
            {
                m_DDKDevice.AuditMessage(AuditLevel.Ready,
                                         String.Format(Properties.Resources.PF_Error_DiagnosticTest_NotRunning, LeakTestName));
            }
        }

        private void m_cmd_stopTest_OnCommand(CommandEventArgs args)
        {
            m_stopRunContext = args.RunContext;
            SendStopCommands(args.RetentionTime, false);
        }

        private void SendStopCommands(RetentionTime ret, bool broadcast)
        {
            m_stopRetention = ret;
            // Captured before OnStopTest because that call clears m_bInDiagnosticRun. Read
            // afterwards it would always be false, and the leave-diagnostic-mode command would
            // never be sent.
            bool wasInDiagnosticRun = m_bInDiagnosticRun;
            // Passing false for abort lets the stage move to Ends instead of Aborted.
            OnStopTest(m_stopRetention, false, broadcast);

            m_stopRunContext = null;
            m_stopRetention = null;

            if (wasInDiagnosticRun)
            {
                // The value 0 takes the flow out of diagnostic mode, for example
                // "Flow1.DiagnosticMode" set to 0.
                m_CommLink.TaskSend(new VanquishCommPackage(string.Format("Flow{0:d1}.DiagnosticMode", m_FlowHandlerModule.FlowIndex), 0,
                                                  m_cmd_stopTest_OnCommandCallback));
            }
            else
            {
                // When no run was active, the channels are still switched off and the converters
                // cleared, but only a not-running message is audited.
                m_DDKDevice.AuditMessage(AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician,
                                            String.Format(Properties.Resources.PF_Error_DiagnosticTest_NotRunning, LeakTestName));
            }
        }

        private void m_cmd_stopTest_OnCommandCallback(VanquishCommPackage package)
        {
            // Any non-OK result is audited as an error, and a rejected one also has its response
            // parsed into device messages.
            if (package.Result != ECommunicationResults.OK)
            {
                if (package.Result == ECommunicationResults.CommRejected)
                {
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                }
                m_DDKDevice.AuditMessage(AuditLevel.Technician, Properties.Resources.Err_UnsetDiagnosticsMode);
            }

            // The run flag is cleared whatever the reply was.
            m_bInDiagnosticRun = false;
            m_DDKDevice.AuditMessage(AuditLevel.Debug, "ending diagnostic run: Finished");
        }

        private void m_cmd_abortTest_OnPreflightCommand(CommandEventArgs args)
        {
            // Same rule as the stop preflight: warn only in a manual ready check when no run is
            // active.
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual && !m_bInDiagnosticRun)
            {
                m_DDKDevice.AuditMessage(AuditLevel.Ready,
                                         String.Format(Properties.Resources.PF_Error_DiagnosticTest_NotRunning, LeakTestName
                                         ));
            }
        }

        private void m_cmd_abortTest_OnCommand(CommandEventArgs args)
        {
            m_abortRunContext = args.RunContext;
            SendAbortCommands(args.RetentionTime, false);
        }

        /// <summary>
        /// Works like SendStopCommands, but passes abort as true, so a running stage becomes
        /// Aborted.
        /// </summary>
        private void SendAbortCommands(RetentionTime ret, bool broadcast)
        {
            m_abortRetention = ret;
            bool wasInDiagnosticRun = m_bInDiagnosticRun;
            OnStopTest(m_abortRetention, true, broadcast);

            m_abortRunContext = null;
            m_abortRetention = null;
            // The result becomes Abort even when no run was active.
            m_prop_testResult.Update(c_testResultAbort);

            if (wasInDiagnosticRun)
            {
                // The reply is handled by the stop callback, which clears the flag and logs the
                // end.
                m_CommLink.TaskSend(new VanquishCommPackage(string.Format("Flow{0:d1}.DiagnosticMode", m_FlowHandlerModule.FlowIndex), 0,
                                                  m_cmd_stopTest_OnCommandCallback));
            }
            else
            {
                m_DDKDevice.AuditMessage(AuditLevel.Debug | AuditLevel.User | AuditLevel.Technician,
                                            String.Format(Properties.Resources.PF_Error_DiagnosticTest_NotRunning, LeakTestName));
            }
        }

        private void m_cmd_abortTest_OnCommandCallback(VanquishCommPackage package)
        {
            m_bInDiagnosticRun = false;
            m_DDKDevice.AuditMessage(AuditLevel.Debug, "ending diagnostic run: Aborted");
        }

        /// <summary>
        /// Lets a client write the stage directly; null values are ignored. Setting it back to 0
        /// makes a later OnStopTest leave it unchanged.
        /// </summary>
        private void m_prop_testStage_OnSetProperty(SetPropertyEventArgs args)
        {
            var setProp = args as SetIntPropertyEventArgs;
            if (setProp != null)
            {
                if (setProp.NewValue != null)
                {
                    m_prop_testStage.Update(setProp.NewValue);
                }
            }
        }

        /// <summary>
        /// Lets a client write the result directly, for example back to 0 for Unknown; null values
        /// are ignored.
        /// </summary>
        private void m_prop_testResult_OnSetProperty(SetPropertyEventArgs args)
        {
            var setProp = args as SetIntPropertyEventArgs;
            if (setProp != null)
            {
                if (setProp.NewValue != null)
                {
                    m_prop_testResult.Update(setProp.NewValue);
                }
            }
        }

        /// <summary>
        /// These hold a time only while SendStopCommands or SendAbortCommands runs, and are null
        /// otherwise.
        /// </summary>
        private RetentionTime m_stopRetention;
        private RetentionTime m_abortRetention;

        /// <summary>
        /// Start, stop and abort commands each record their run context here. The start callback
        /// and both send methods null them again.
        /// </summary>
        private IRunContext m_startRunContext;
        private IRunContext m_stopRunContext;
        private IRunContext m_abortRunContext;

        /// <summary>
        /// Numeric and bool values become null, meaning no value, while strings are set to empty.
        /// </summary>
        private void ClearGenericProperties()
        {
            for (int genericVarIdx = 0; genericVarIdx < c_noOfGenericProperties; genericVarIdx++)
            {
                m_genericDoubleProps[genericVarIdx].Update(null);
                m_genericIntProps[genericVarIdx].Update(null);
                m_genericBoolProps[genericVarIdx].Update(null);
            }

            for (int genericVarIdx = 0; genericVarIdx < c_noOfGenericStringProperties; genericVarIdx++)
            {
                m_genericStringProps[genericVarIdx].Update("");
            }
        }

        /// <summary>
        /// Handles generic diagnostic double property set events. 
        /// </summary>
        /// <param name="eventArgs">A SetPropertyEventArgs event.</param>
        private void VanquishPump_ModuleDiagnosticsHandler_OnSetPropertyDouble(SetPropertyEventArgs eventArgs)
        {
            // If the event is not a double set, or the property is not a double property, nothing
            // is updated.
            var specialEventArgs = eventArgs as SetDoublePropertyEventArgs;
            var symbol = eventArgs.Property as IDoubleProperty;

            if ((specialEventArgs != null) && (symbol != null))
                symbol.Update(specialEventArgs.NewValue);
        }

        /// <summary>
        /// Handles generic diagnostic int property set events. 
        /// </summary>
        /// <param name="eventArgs">A SetPropertyEventArgs event.</param>
        private void VanquishPump_ModuleDiagnosticsHandler_OnSetPropertyInt(SetPropertyEventArgs eventArgs)
        {
            // The bool generics are IIntProperty too, so this one handler serves both the int and
            // the bool properties.
            var specialEventArgs = eventArgs as SetIntPropertyEventArgs;
            var symbol = eventArgs.Property as IIntProperty;

            if ((specialEventArgs != null) && (symbol != null))
                symbol.Update(specialEventArgs.NewValue);
        }

        /// <summary>
        /// Handles generic diagnostic string property set events. 
        /// </summary>
        /// <param name="eventArgs">A SetPropertyEventArgs event.</param>
        private void VanquishPump_ModuleDiagnosticsHandler_OnSetPropertyString(SetPropertyEventArgs eventArgs)
        {
            var specialEventArgs = eventArgs as SetStringPropertyEventArgs;
            var symbol = eventArgs.Property as IStringProperty;

            if ((specialEventArgs != null) && (symbol != null))
                symbol.Update(specialEventArgs.NewValue);
        }

        #endregion Property & Method Handler

        #region Signal Update Class

        /// <summary>
        /// Filled once in Init, in the same order as the channel switches: five pressure
        /// converters, then four encoder converters.
        /// </summary>
        private SignalPropertyConverter[] m_converters;

        #endregion Signal Update Class
    }
}
