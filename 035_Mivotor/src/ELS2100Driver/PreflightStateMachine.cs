/*
 * Checks a program before it runs by turning its steps into named events, feeding them to a state
 * table loaded from an XML resource and running the action that the table returns. DecodeAndRun is
 * called once per step. It maps commands and assignments of known device properties to a
 * Preflight_Event, and RunEvent moves the state machine and dispatches the action. The action
 * methods record the nominal controller and parameter values as nullable fields, so null means
 * "not set yet", and they may force the next state themselves. An AcqOn ends the check either in
 * S_Finished or in S_Error. Audit warnings are raised only through the device's AuditMessage.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using Mivotor.StateMachines;

namespace Mivotor.ELS2100Driver
{
    /// <summary>
    /// Data for one state-machine event: Name must match an event in the state table, and only the
    /// fields that suit that event are filled by the factory methods.
    /// </summary>
    class Preflight_Event
    {
        string m_Name = "";

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Set to true only by the AcqOn action; DecodeAndRun copies it to the caller's bFinished.
        /// </summary>
        bool m_bFinished = false;

        public bool Finished
        {
            get { return m_bFinished; }
            set { m_bFinished = value; }
        }

        /// <summary>
        /// Starts at AuditOff; nothing in this code sets or reads it later.
        /// </summary>
        AuditLevel m_AuditLevel = AuditLevel.AuditOff;

        public AuditLevel AuditLevel
        {
            get { return m_AuditLevel; }
            set { m_AuditLevel = value; }
        }


        string m_sMessage = "";

        public string Message
        {
            get { return m_sMessage; }
            set { m_sMessage = value; }
        }

        string m_sControllerPropertyName = "";

        public string ControllerPropertyName
        {
            get { return m_sControllerPropertyName; }
            set { m_sControllerPropertyName = value; }
        }


        double m_ControllerPropertyValue = 0;

        public double ControllerPropertyValue
        {
            get { return m_ControllerPropertyValue; }
            set { m_ControllerPropertyValue = value; }
        }

        string m_sParameterPropertyName = "";

        public string ParameterPropertyName
        {
            get { return m_sParameterPropertyName; }
            set { m_sParameterPropertyName = value; }
        }


        double m_ParameterPropertyValue = 0;

        public double ParameterPropertyValue
        {
            get { return m_ParameterPropertyValue; }
            set { m_ParameterPropertyValue = value; }
        }
        

        public static Preflight_Event Create_E_AcqOn()
        {
            Preflight_Event Event = new Preflight_Event();
            Event.Name = "E_AcqOn";
            return Event;
        }

        public static Preflight_Event Create_E_Autozero()
        {
            Preflight_Event Event = new Preflight_Event();
            Event.Name = "E_Autozero";
            return Event;
        }

        public static Preflight_Event Create_E_RunMode()
        {
            Preflight_Event Event = new Preflight_Event();
            Event.Name = "E_RunMode";
            return Event;
        }

        public static Preflight_Event Create_E_StandbyMode()
        {
            Preflight_Event Event = new Preflight_Event();
            Event.Name = "E_StandbyMode";
            return Event;
        }

        /// <summary>
        /// The value is kept as a double so that integer temperatures and the flow can share one
        /// field; the action casts temperatures back to int.
        /// </summary>
        public static Preflight_Event Create_E_ControllerSetting(string sControllerPropertyName,
            double controllerPropertyValue)
        {
            Preflight_Event Event = new Preflight_Event();
            Event.Name = "E_ControllerSetting";
            Event.ControllerPropertyName = sControllerPropertyName;
            Event.ControllerPropertyValue = controllerPropertyValue;
            return Event;
        }

        public static Preflight_Event Create_E_ParameterSetting(string sParameterPropertyName,
            double parameterPropertyValue)
        {
            Preflight_Event Event = new Preflight_Event();
            Event.Name = "E_ParameterSetting";
            Event.ParameterPropertyName = sParameterPropertyName;
            Event.ParameterPropertyValue = parameterPropertyValue;
            return Event;
        }

    }


    class PreflightStateMachine
    {
        private XMLStateMachine m_FSM;
        ELS2100Device m_Device;

        /// <summary>
        /// Ensures the evaporator/nebulizer comparison is audited at most once per instance, even
        /// if several settings complete the controller values again.
        /// </summary>
        bool m_bControllerTemperaturesChecked = false;

        /// <summary>
        /// bRunMode chooses the start state: false waits for the detector to be switched to run
        /// mode, true goes straight to waiting for the controller settings.
        /// </summary>
        public PreflightStateMachine(ELS2100Device device, bool bRunMode)
        {
            m_Device = device;
            m_FSM = new XMLStateMachine();
            m_FSM.StateTable = "Mivotor.ELS2100Driver.PreflightStateMachine.xml";

            if (bRunMode == false)
            {
                m_FSM.CurrentState = "S_WaitRunMode";
            }
            else
            {
                m_FSM.CurrentState = "S_WaitControllerSatisfied";
            }
        }

        public void DecodeAndRun(IProgramStep Step, ref bool bFinished, bool bSemantic)
        {
            // Reset first, so a step that maps to no event, such as AcqOff or an unknown property,
            // reports not finished.
            bFinished = false;
            // Stored for the actions: when bSemantic is true, the warnings that need run mode are
            // suppressed.
            m_bSemantic = bSemantic;

            Preflight_Event Event = null;

            ICommandStep CommandStep = Step as ICommandStep;
            IPropertyAssignmentStep PropertyStep = Step as IPropertyAssignmentStep;

            // A step is either a command or an assignment; the two casts leave the other null, so
            // at most one branch runs.
            if (CommandStep != null)
            {
                switch (CommandStep.Command.Name)
                {
                    case "AcqOn":
                        Event = Preflight_Event.Create_E_AcqOn();
                        break;
                    case "AcqOff":
                        break;
                    case "Autozero":
                        Event = Preflight_Event.Create_E_Autozero();
                        break;
                }
            }

            if (PropertyStep != null)
            {
                string sErrorMessage = Properties.Resources.MSG_CanNotPerformReadyCheck;

                if (PropertyStep.Property == m_Device.NebulizerTemperatureNominal)
                {
                    IIntPropertyValue PropertyValue =
                        PropertyStep.Value as IIntPropertyValue;

                    // A missing or null value is recorded as 0, so the setting still counts as
                    // initialized.
                    if ((PropertyValue == null) || (PropertyValue.Value == null))
                        Event = Preflight_Event.Create_E_ControllerSetting(
                            "NebulizerTemperature.Nominal", 0);
                    else
                        Event = Preflight_Event.Create_E_ControllerSetting(
                            "NebulizerTemperature.Nominal", (int)PropertyValue.Value);
                }

                if (PropertyStep.Property == m_Device.EvaporatorTemperatureNominal)
                {
                    IIntPropertyValue PropertyValue =
                        PropertyStep.Value as IIntPropertyValue;

                    if ((PropertyValue == null) || (PropertyValue.Value == null))
                    {
                        // If no value is given, the evaporator defaults to one above the known
                        // nebulizer value, e.g. 60 gives 61, so the later check that evaporator is
                        // not below nebulizer passes; with no nebulizer value it uses 1.
                        if (m_NebulizerTemperatureNominal != null)
                            Event = Preflight_Event.Create_E_ControllerSetting(
                                "EvaporatorTemperature.Nominal",
                                m_NebulizerTemperatureNominal.Value + 1);
                        else
                            Event = Preflight_Event.Create_E_ControllerSetting(
                                "EvaporatorTemperature.Nominal", 1);
                    }
                    else
                    {
                        Event = Preflight_Event.Create_E_ControllerSetting(
                            "EvaporatorTemperature.Nominal", (int)PropertyValue.Value);
                    }
                }

                if (PropertyStep.Property == m_Device.CarrierFlowNominal)
                {
                    IDoublePropertyValue PropertyValue =
                        PropertyStep.Value as IDoublePropertyValue;

                    if ((PropertyValue == null) || (PropertyValue.Value == null))
                        Event = Preflight_Event.Create_E_ControllerSetting(
                            "CarrierFlow.Nominal", 0);
                    else
                        Event = Preflight_Event.Create_E_ControllerSetting(
                            "CarrierFlow.Nominal", (double)PropertyValue.Value);
                }

                if (PropertyStep.Property == m_Device.LightSourceIntensityProperty)
                {
                    IIntPropertyValue PropertyValue =
                        PropertyStep.Value as IIntPropertyValue;

                    // The light source defaults to 1 rather than 0, so a missing value does not
                    // trip the light-source-zero warning at AcqOn.
                    if ((PropertyValue == null) || (PropertyValue.Value == null))
                        Event = Preflight_Event.Create_E_ParameterSetting(
                            "LightSourceIntensityProperty", 1);
                    else
                        Event = Preflight_Event.Create_E_ParameterSetting(
                            "LightSourceIntensityProperty", (int)PropertyValue.Value);
                }
                if (PropertyStep.Property == m_Device.SmoothWidthProperty)
                {
                    IIntPropertyValue PropertyValue =
                        PropertyStep.Value as IIntPropertyValue;

                    if ((PropertyValue == null) || (PropertyValue.Value == null))
                        Event = Preflight_Event.Create_E_ParameterSetting(
                            "SmoothWidthProperty", 0);
                    else
                        Event = Preflight_Event.Create_E_ParameterSetting(
                            "SmoothWidthProperty", (int)PropertyValue.Value);
                }
                if (PropertyStep.Property == m_Device.PMTGainProperty)
                {
                    IDoublePropertyValue PropertyValue =
                        PropertyStep.Value as IDoublePropertyValue;

                    if ((PropertyValue == null) || (PropertyValue.Value == null))
                        Event = Preflight_Event.Create_E_ParameterSetting(
                            "PMTGainProperty", 0);
                    else
                        Event = Preflight_Event.Create_E_ParameterSetting(
                            "PMTGainProperty", (double)PropertyValue.Value);
                }

                // A null or 0 value means run mode; any other value means standby.
                if (PropertyStep.Property == m_Device.StandbyProperty)
                {
                    IIntPropertyValue PropertyValue =
                        PropertyStep.Value as IIntPropertyValue;

                    if ((PropertyValue == null) || (PropertyValue.Value == null))
                        Event = Preflight_Event.Create_E_RunMode();
                    else if ((int)PropertyValue.Value == 0)
                        Event = Preflight_Event.Create_E_RunMode();
                    else
                        Event = Preflight_Event.Create_E_StandbyMode();
                }
            }

            if (Event != null)
            {
                RunEvent(Event);
                // Finished becomes true only when the AcqOn action ran, whether it ended in
                // S_Finished or S_Error.
                bFinished = Event.Finished;
            }
        }

        private void RunEvent(Preflight_Event Event)
        {
            // RunEvent updates CurrentState and PreviouseState from the table, and Action is then
            // read for this transition, so the two calls must stay in this order.
            m_FSM.RunEvent(Event.Name);
            ExecuteAction(m_FSM.Action, Event);
        }

        private void ExecuteAction(string Action, Preflight_Event Event)
        {
            switch (Action)
            {
                case "A_RunMode":
                    A_RunMode(Event);
                    break;
                case "A_ParameterSetting":
                    A_ParameterSetting(Event);
                    break;
                case "A_ControllerSetting":
                    A_ControllerSetting(Event);
                    break;
                case "A_AcqOn":
                    A_AcqOn(Event);
                    break;
                case "A_IllegalCommand":
                    A_IllegalCommand(Event);
                    break;
                // An empty action name means the table accepts the event without any work.
                case "":
                    A_NothingToDo(Event);
                    break;
                default:
                    // An action name with no handler is only traced; the state already set by the
                    // table stays.
                    System.Diagnostics.Trace.WriteLine("Failed to execute event: " + Event.Name);
                    break;
            }
        }

        /// <summary>
        /// True only when all three controller values are non-null; this is the condition for
        /// leaving S_WaitControllerSatisfied.
        /// </summary>
        private bool AllControllerSettingsInitialized()
        {
            if (m_NebulizerTemperatureNominal == null)
                return false;
            if (m_EvaporatorTemperatureNominal == null)
                return false;
            if (m_CarrierFlowNominal == null)
                return false;

            return true;
        }

        /// <summary>
        /// True only when all three parameter values are non-null; checked only at AcqOn.
        /// </summary>
        private bool AllParameterSettingsInitialized()
        {
            if (m_LightSourceIntensity == null)
                return false;
            if (m_SmoothWidth == null)
                return false;
            if (m_PMTGain == null)
                return false;

            return true;
        }

        private void CheckTemperatures(Preflight_Event Event)
        {
            if (m_bControllerTemperaturesChecked)
                return;

            m_bControllerTemperaturesChecked = true;
            // Callers reach here only when all controller values are set, so neither nullable is
            // null; e.g. evaporator 50 below nebulizer 60 raises the message.
            if (m_EvaporatorTemperatureNominal < m_NebulizerTemperatureNominal)
            {
                AuditMessage(AuditLevel.AuditMessage, Properties.Resources.MSG_EvapTempLessThanNebTemp);
            }
           
        }

        private void AuditMessage(AuditLevel Level, string sMessage)
        {
            // Messages with level AuditOff or lower are dropped here and never reach the device.
            if (Level > AuditLevel.AuditOff)
                m_Device.AuditMessage(Level, sMessage);
        }

        bool m_bSemantic = false;

        int? m_NebulizerTemperatureNominal = null;
        int? m_EvaporatorTemperatureNominal = null;
        double? m_CarrierFlowNominal = null;
        int? m_LightSourceIntensity = null;
        int? m_SmoothWidth = null;
        double? m_PMTGain = null;

        private void A_NothingToDo(Preflight_Event Event)
        {
        }

        /// <summary>
        /// Warns only for controller settings and Autozero, and only when not in semantic mode;
        /// other events that reach this action are silently ignored.
        /// </summary>
        private void A_IllegalCommand(Preflight_Event Event)
        {
            string sName = Event.Name;

            if (sName == "E_ControllerSetting")
            {
                if (m_bSemantic == false)
                {
                    string sMessage = String.Format(
                        Properties.Resources.MSG_DetectorMustRunToSetControllerValue,
                        Event.ControllerPropertyName);
                    AuditMessage(AuditLevel.AuditWarningAudit, sMessage);
                }
            }
            if (sName == "E_Autozero")
            {
                if (m_bSemantic == false)
                    AuditMessage(AuditLevel.AuditWarningAudit,
                        Properties.Resources.MSG_DetectorMustRunToExecuteAutozero);
            }
        }

        /// <summary>
        /// The state is forced from the stored values rather than the table: with every controller
        /// value known it goes on to wait for AcqOn and checks the temperatures, otherwise it waits
        /// for the rest.
        /// </summary>
        private void A_RunMode(Preflight_Event Event)
        {
            if (AllControllerSettingsInitialized() == true)
            {
                m_FSM.CurrentState = "S_WaitAcqOn";
                CheckTemperatures(Event);
            }
            else
            {
                m_FSM.CurrentState = "S_WaitControllerSatisfied";
            }
        }

        /// <summary>
        /// Values are recorded without changing state; integer parameters are truncated by the
        /// cast, e.g. 2.9 becomes 2.
        /// </summary>
        private void A_ParameterSetting(Preflight_Event Event)
        {
            string sPropertyName = Event.ParameterPropertyName;

            if (sPropertyName == "LightSourceIntensityProperty")
            {
                m_LightSourceIntensity = (int)Event.ParameterPropertyValue;
            }
            if (sPropertyName == "SmoothWidthProperty")
            {
                m_SmoothWidth = (int)Event.ParameterPropertyValue;
            }
            if (sPropertyName == "PMTGainProperty")
            {
                m_PMTGain = Event.ParameterPropertyValue;
            }
        }

        private void A_ControllerSetting(Preflight_Event Event)
        {
            string sPropertyName = Event.ControllerPropertyName;

            // The value is stored before the state check below, so a setting made while waiting
            // for run mode still counts toward AllControllerSettingsInitialized later.
            switch (sPropertyName)
            {
                case "NebulizerTemperature.Nominal":
                    m_NebulizerTemperatureNominal =
                        (int)Event.ControllerPropertyValue;
                    break;
                case "EvaporatorTemperature.Nominal":
                    m_EvaporatorTemperatureNominal =
                        (int)Event.ControllerPropertyValue;
                    break;
                case "CarrierFlow.Nominal":
                    m_CarrierFlowNominal =
                        Event.ControllerPropertyValue;
                    break;
            }

            // CurrentState here is the state after the table's transition; outside semantic mode a
            // setting in S_WaitRunMode only gives a warning and the state is left unchanged.
            if ((m_bSemantic == false) && (m_FSM.CurrentState == "S_WaitRunMode"))
                A_IllegalCommand(Event);
            else
            {
                // In semantic mode, or once the detector is in run mode, the state is set from
                // whether all three controller values are known.
                if (AllControllerSettingsInitialized() == true)
                {
                    m_FSM.CurrentState = "S_WaitAcqOn";
                    CheckTemperatures(Event);
                }
                else
                {
                    m_FSM.CurrentState = "S_WaitControllerSatisfied";
                }
            }
        }

        /// <summary>
        /// Null counts as not greater than zero; the AcqOn branch below checks null separately so
        /// that an unset value gives the "not set" warning, not the zero warning.
        /// </summary>
        private bool LightSourceGreaterZero()
        {
            if (m_LightSourceIntensity != null)
            {
                if ((double)m_LightSourceIntensity > 0)
                    return true;
            }
            return false;
        }

        private void A_AcqOn(Preflight_Event Event)
        {
            // PreviouseState is the state before this AcqOn transition; if it was S_WaitRunMode,
            // the detector never reached run mode.
            bool bInRunMode = (m_FSM.PreviouseState != "S_WaitRunMode");
            // Set before the result is known, so the caller sees finished both on success and on
            // error.
            Event.Finished = true;

            // Success needs run mode, all six values set and a light source above 0; a light
            // source of 0 or lower leads to S_Error.
            if (bInRunMode && AllControllerSettingsInitialized() && AllParameterSettingsInitialized()
                && LightSourceGreaterZero())
            {
                m_FSM.CurrentState = "S_Finished";
            }
            else
            {
                // Every failing condition is audited on its own, so one AcqOn can produce several
                // warnings; the run-mode warning is left out in semantic mode.
                m_FSM.CurrentState = "S_Error";
                if ((bInRunMode == false) && (m_bSemantic == false))
                    AuditMessage(AuditLevel.AuditWarningAudit,
                        Properties.Resources.MSG_DetectorMustRunToAcquireData);
                if (AllControllerSettingsInitialized() == false)
                    AuditMessage(AuditLevel.AuditWarning,
                        Properties.Resources.MSG_NotAllControllerParametersAreSetBeforeAcqOn);
                if (AllParameterSettingsInitialized() == false)
                    AuditMessage(AuditLevel.AuditWarning,
                        Properties.Resources.MSG_NotAllStandardParametersAreSetBeforeAcqOn);
                if (m_LightSourceIntensity != null)
                    if (LightSourceGreaterZero() == false)
                        AuditMessage(AuditLevel.AuditWarning,
                            Properties.Resources.MSG_LightSourceZero);
            }
        }
    }
}
