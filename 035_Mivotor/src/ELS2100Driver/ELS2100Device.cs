/*
 * Connects an ELS2100 detector to the Chromeleon DDK. Create registers the device and its
 * preflight handler. Init then builds the properties, commands, temperature and flow structs, the
 * signal channel and the ELS_StateMachine, so Create must run before Init, and Init before any
 * connect, handler or Exit call. Each DDK handler turns a request into an ELS_Event from the state
 * machine and waits on WaitUntilExecuted. The public A_ methods take a finished ELS_Event: they
 * write readbacks and confirmed settings into the properties, or record an audit message when
 * execution failed. IsConnected is the shared flag that the connect methods test and that
 * A_Connect, A_Disconnect and A_CommError set.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using System.Threading;
using Mivotor.ELS2100Driver.Properties;

namespace Mivotor.ELS2100Driver
{
	internal class ELS2100Device
	{
		/// <summary>
		/// Stored in Create. Init uses it to build every data type, and A_Disconnect and
		/// A_CommError call Disconnect on it.
		/// </summary>
		private IDDK m_DDK = null;
		/// <summary>
		/// Created in Create. It owns every property, command and struct built in Init and receives
		/// all audit messages.
		/// </summary>
		private IDevice m_CmDevice = null;
		
		private ELSUVChannel m_UVChannel = null;
		private	ELS2100Driver m_Driver = null;
		/// <summary>
		/// Created as the last step of Init. Every handler and Exit dereference it, so none of them
		/// may run before Init.
		/// </summary>
		private ELS_StateMachine m_ELS_StateMachine;
		/// <summary>
		/// Read once from the driver in Init. It chooses the ModelVariant text and the evaporator
		/// nominal range.
		/// </summary>
		private bool m_bHasCooledEvaporator = false;

		private IStringProperty			m_FirmwareVersionProperty = null;
		private IStringProperty			m_ModelNoProperty = null;
		private IStringProperty			m_ModelVarProperty = null;
		
		private IIntProperty			m_ReadyProperty = null;
		private IIntProperty			m_AZ_DoneProperty = null;
		private IIntProperty			m_StandbyProperty = null;
		private IDoubleProperty			m_AnalogVoltageProperty = null;

		private IIntProperty			m_LightSourceIntensityProperty = null;		//	unit is % (from 1 .. 100)
		private IDoubleProperty			m_PMTGainProperty = null;					//	from 1 .. 10
		private IIntProperty			m_SmoothWidthProperty = null;				//	from 1 .. 50

		private ICommand				m_AutozeroCommand = null;
		private ICommand				m_ClearDisplayErrorCommand = null;

		private IStruct					m_EvaporatorTemperatureStruct = null;
		private IIntProperty			m_EvaporatorTemperatureNominal = null;
		private IDoubleProperty			m_EvaporatorTemperatureValue = null;

		private IStruct					m_NebulizerTemperatureStruct = null;
		private IIntProperty			m_NebulizerTemperatureNominal = null;
		private IDoubleProperty			m_NebulizerTemperatureValue = null;

		private IStruct					m_CarrierFlowStruct = null;
		private IDoubleProperty			m_CarrierFlowNominal = null;
		private IDoubleProperty			m_CarrierFlowValue = null;

		private bool					m_bConnected = false;		//	If the CM starts with an warm started ELS it is not connected.
																	//	We have to assume it is not - because it can be.
																	//	We know that the EC does connect at each starup. 
																	//	So it is always connected.
		private DemoModeType			m_DemoMode = DemoModeType.DemoModeOff;

		/// <summary>
		/// These getters return the property objects themselves, so callers read the current
		/// nominal and setting values through them.
		/// </summary>
		public IIntProperty StandbyProperty { get { return m_StandbyProperty; } }
		public IIntProperty	LightSourceIntensityProperty { get { return m_LightSourceIntensityProperty; } }
		public IDoubleProperty PMTGainProperty { get { return m_PMTGainProperty; } }
		public IIntProperty	SmoothWidthProperty { get { return m_SmoothWidthProperty; } }

		public IIntProperty EvaporatorTemperatureNominal { get { return m_EvaporatorTemperatureNominal; } }
		public IIntProperty NebulizerTemperatureNominal { get { return m_NebulizerTemperatureNominal; } }
		public IDoubleProperty CarrierFlowNominal { get { return m_CarrierFlowNominal; } }

		public bool IsConnected { get { return m_bConnected; } set { m_bConnected = value; } }
		public ELS2100Driver Driver { get { return m_Driver; } set { m_Driver = value; } }
		public DemoModeType DemoMode { get { return m_DemoMode; } set { m_DemoMode = value; } }

		/// <summary>
		/// Only stores the driver. Create and then Init must be called before the device is usable.
		/// </summary>
		public ELS2100Device(ELS2100Driver driver)
		{
			Driver = driver;
		}

		/// <summary>
		/// Create reads the demo mode from the driver once, creates the DDK device and subscribes
		/// On_PreflightEnd. Init depends on m_DDK and m_CmDevice being set here.
		/// </summary>
		internal void Create(IDDK ddk, string name)
		{
			Trace.WriteLine("ELS2100: Create()");

			m_DDK = ddk;
			DemoMode = Driver.DemoMode();

			m_CmDevice = m_DDK.CreateDevice(name, Resources.HID_DetectorDevice);
			m_CmDevice.OnPreflightEnd += On_PreflightEnd;
		}

		/// <summary>
		/// Every property gets an initial Update value here, which is shown until the device
		/// reports. A_Connect later overwrites the firmware version, the nominal values and the
		/// settings with the values carried by the connect event.
		/// </summary>
		internal void Init()
		{
			Trace.WriteLine("ELS2100: Init()");
			
			m_bHasCooledEvaporator = Driver.HasCooledEvaporator();

			//	Create FirmwareVersion	
			ITypeString _FirmwareVersion = m_DDK.CreateString(20);
			m_FirmwareVersionProperty = m_CmDevice.CreateProperty("FirmwareVersion", Resources.HID_Firmware_version, _FirmwareVersion);
			// The "?" stays until a successful A_Connect supplies Event.FirmwareVersion.
			m_FirmwareVersionProperty.Update("?");

			//	Create ModelNo
			ITypeString _ModelNo = m_DDK.CreateString(20);
			m_ModelNoProperty = m_CmDevice.CreateStandardProperty(StandardPropertyID.Elements_ModelNo, _ModelNo);		//	ID = 1
			m_ModelNoProperty.Update("ELS2100");

			//	Create ModelVariant
			ITypeString _ModelVar = m_DDK.CreateString(20);
			m_ModelVarProperty = m_CmDevice.CreateProperty("ModelVariant", Resources.HID_ModelVariant, _ModelVar);
			m_ModelVarProperty.Update(m_bHasCooledEvaporator ? "Ice" : "Standard");
			m_ModelVarProperty.AuditLevel = unchecked((AuditLevel)(-48));

			//	Create IsReady
			ITypeInt _Ready = m_DDK.CreateInt(0, 1);
			_Ready.AddNamedValue("NotReady", 0);
			_Ready.AddNamedValue("Ready", 1);
			m_ReadyProperty = m_CmDevice.CreateStandardProperty(StandardPropertyID.IntControl_Ready, _Ready);		//	ID = 4
			m_ReadyProperty.Update(0);

			//	Create AZ_Done Flag
			ITypeInt _AZ_Done = m_DDK.CreateInt(0, 1);
			_AZ_Done.AddNamedValue("Busy", 0);
			_AZ_Done.AddNamedValue("Done", 1);
			m_AZ_DoneProperty = m_CmDevice.CreateProperty("AZ_Done", Resources.HID_AZDone_Flag, _AZ_Done);
			// AZ_Done starts at 1. A successful A_Autozero sets it to 0, and A_UpdateAZDoneFlag is
			// the only method here that can set it back to 1.
			m_AZ_DoneProperty.Update(1);

			//	Create Standby
			ITypeInt _StandbyMode = m_DDK.CreateInt(0, 1);
			_StandbyMode.AddNamedValue("NoStandby", 0);
			_StandbyMode.AddNamedValue("Standby", 1);
			m_StandbyProperty = m_CmDevice.CreateProperty("Standby", Resources.HID_Standby, _StandbyMode);
			m_StandbyProperty.AuditLevel = unchecked((AuditLevel)(-32));
			// Standby starts at 1. A set request goes to On_Standby, and the property only changes
			// to the confirmed value in A_Standby or A_Connect.
			m_StandbyProperty.Update(1);
			m_StandbyProperty.OnSetProperty += On_Standby;

			//	Create AnalogVoltageOutput
			ITypeDouble _AnalogVoltage = m_DDK.CreateDouble(0.0, 1280, 3);
			_AnalogVoltage.Unit = Resources.UNIT_MilliVolt;
			m_AnalogVoltageProperty = m_CmDevice.CreateProperty("AnalogVoltage", Resources.HID_AnalogVoltageOutput, _AnalogVoltage);
			m_AnalogVoltageProperty.Update(1.234);

			//	Create LightSourceIntensity
			ITypeInt _LightIntensity = m_DDK.CreateInt(1, 100);
			_LightIntensity.Unit = "%";
			m_LightSourceIntensityProperty = m_CmDevice.CreateProperty("LightSourceIntensity", Resources.HID_LightIntensity, _LightIntensity);
			m_LightSourceIntensityProperty.Update(95);
			m_LightSourceIntensityProperty.OnSetProperty += On_LightSourceIntensity;

			//	Create PMTGain
			m_PMTGainProperty = m_CmDevice.CreateProperty("PMTGain", Resources.HID_GainFactor, m_DDK.CreateDouble(1.0, 10.0, 1));
			m_PMTGainProperty.Update(1.0);
			m_PMTGainProperty.OnSetProperty += On_PMTGain;

			//	Create SmoothWidth
			ITypeInt _SmoothWidth = m_DDK.CreateInt(1, 50);
			_SmoothWidth.Unit = "";
			m_SmoothWidthProperty = m_CmDevice.CreateProperty("SmoothWidth", Resources.HID_SmoothWidth, _SmoothWidth);
			m_SmoothWidthProperty.Update(1);
			m_SmoothWidthProperty.OnSetProperty += On_SmoothWidth;

			//	Create command Autozero
			m_AutozeroCommand = m_CmDevice.CreateCommand("Autozero", Resources.HID_Autozero);
			m_AutozeroCommand.ImmediateNotReady = true;
			m_AutozeroCommand.OnCommand += On_Autozero;

			//	Create ClearDisplayError
			m_ClearDisplayErrorCommand = m_CmDevice.CreateCommand("ClearDisplayError", Resources.HID_ClearDisplayError);
			m_ClearDisplayErrorCommand.OnCommand += On_ClearDisplayError;

			//	Create struct EvaporatorTemperature
			ITypeInt _EvaporatorTempNominal = null;	
			if (m_bHasCooledEvaporator == true)
			{	_EvaporatorTempNominal = m_DDK.CreateInt(10, 80); }
			else
			{	_EvaporatorTempNominal = m_DDK.CreateInt(25, 120); }

			_EvaporatorTempNominal.AddNamedValue("Off", 0);
			_EvaporatorTempNominal.Unit = "°C";
			
			// The readback range 0 to 120 is the same for both variants.
			ITypeDouble _EvaporatorTemperature = null;
			_EvaporatorTemperature = m_DDK.CreateDouble(0.0, 120, 1);
			_EvaporatorTemperature.Unit = "°C";	
			
			// The struct pairs the nominal property as its default set target with the readback as
			// its default get target. An assignment to the struct therefore reaches
			// On_EvaporatorTemperatureNominal, and a read returns the readback.
			m_EvaporatorTemperatureStruct = m_CmDevice.CreateStruct("EvaporatorTemperature", Resources.HID_EvaporatorStruct);
			m_EvaporatorTemperatureNominal = m_EvaporatorTemperatureStruct.CreateStandardProperty(StandardPropertyID.CurrentLimitValueRO, _EvaporatorTempNominal);	//  -> chromeleonconnection.dtd.xml
			m_EvaporatorTemperatureNominal.ImmediateNotReady = true;
			m_EvaporatorTemperatureValue = m_EvaporatorTemperatureStruct.CreateStandardProperty(StandardPropertyID.CurrentReadbackRO, _EvaporatorTemperature);		//  -> chromeleonconnection.dtd.xml
			m_EvaporatorTemperatureStruct.DefaultSetProperty = m_EvaporatorTemperatureNominal;
			m_EvaporatorTemperatureStruct.DefaultGetProperty = m_EvaporatorTemperatureValue;
			
			// The 28 and 26.0 are placeholders. A_Connect replaces the nominal value and
			// A_UpdateEvaporatorTemperature replaces the readback.
			m_EvaporatorTemperatureNominal.Update(28);
			m_EvaporatorTemperatureValue.Update(26.0);
			
			m_EvaporatorTemperatureNominal.OnSetProperty += On_EvaporatorTemperatureNominal;

			//	Create struct NebulizerTemperature
			ITypeInt _NebulizerTempNominal = m_DDK.CreateInt(25, 90);
			_NebulizerTempNominal.AddNamedValue("Off", 0);
			_NebulizerTempNominal.Unit = "°C";
			ITypeDouble _NebulizerTemperature = m_DDK.CreateDouble(0.0, 90, 1);
			_NebulizerTemperature.Unit = "°C";	
			m_NebulizerTemperatureStruct = m_CmDevice.CreateStruct("NebulizerTemperature", Resources.HID_NebulizerStruct);
			m_NebulizerTemperatureNominal = m_NebulizerTemperatureStruct.CreateStandardProperty(StandardPropertyID.CurrentLimitValueRO, _NebulizerTempNominal);		//  -> chromeleonconnection.dtd.xml
			m_NebulizerTemperatureNominal.ImmediateNotReady = true;
			m_NebulizerTemperatureValue = m_NebulizerTemperatureStruct.CreateStandardProperty(StandardPropertyID.CurrentReadbackRO, _NebulizerTemperature);		//  -> chromeleonconnection.dtd.xml
			m_NebulizerTemperatureStruct.DefaultSetProperty = m_NebulizerTemperatureNominal;
			m_NebulizerTemperatureStruct.DefaultGetProperty = m_NebulizerTemperatureValue;
			m_NebulizerTemperatureNominal.Update(28);
			m_NebulizerTemperatureValue.Update(26.0);
			m_NebulizerTemperatureNominal.OnSetProperty += On_NebulizerTemperatureNominal;

			//	Create struct CarrierFlow
			ITypeDouble _CarrierFlowNominal = m_DDK.CreateDouble(0.9, 3.25, 2);
			_CarrierFlowNominal.Unit = "slm";
			ITypeDouble _CarrierFlow = m_DDK.CreateDouble(0.9, 3.25, 2);
			_CarrierFlow.Unit = "slm";
			m_CarrierFlowStruct = m_CmDevice.CreateStruct("CarrierFlow", Resources.HID_CarrierFlow);
			m_CarrierFlowNominal = m_CarrierFlowStruct.CreateStandardProperty(StandardPropertyID.CurrentLimitValueRO, _CarrierFlowNominal);		//  -> chromeleonconnection.dtd.xml
			m_CarrierFlowNominal.ImmediateNotReady = true;
			m_CarrierFlowValue = m_CarrierFlowStruct.CreateStandardProperty(StandardPropertyID.CurrentReadbackRO, _CarrierFlow);					//  -> chromeleonconnection.dtd.xml
			m_CarrierFlowStruct.DefaultSetProperty = m_CarrierFlowNominal;
			m_CarrierFlowStruct.DefaultGetProperty = m_CarrierFlowValue;
			m_CarrierFlowNominal.Update(2.1);
			m_CarrierFlowNominal.OnSetProperty += On_CarrierFlowNominal;

			//	Create Channels
			m_UVChannel = new ELSUVChannel(this, m_DDK, m_CmDevice, Driver.ChannelName(1));
			if (m_UVChannel == null)
			{
				Trace.WriteLine("Could not create channel device for ELS.");
				throw new OutOfMemoryException(Resources.MSG_ChannelCouldNotBeCreated);
			}
			m_UVChannel.Create();
			m_UVChannel.ExcludeChannelFromSymbolTable(!m_Driver.IsChannelUsed(1));

			//	Create statemachine
			m_ELS_StateMachine = new ELS_StateMachine(this);
		}

		/// <summary>
		/// Exit first disconnects if still connected. It then sets ThreadBreak and polls every 10
		/// ms until the state machine thread reports it has stopped. There is no timeout, so Exit
		/// blocks for as long as that thread keeps running.
		/// </summary>
		internal void Exit()
		{
			Trace.WriteLine("ELS2100: Exit()");

			if(IsConnected)
			{
				Trace.WriteLine("Auto disconnecting ELS 2100 due to missing disconnect");
				OnDisconnect();
			}			


			//	terminate state machine
			m_ELS_StateMachine.ThreadBreak = true;
			while(m_ELS_StateMachine.ThreadIsRunning() == true)
				Thread.Sleep(10);
		}

		/// <summary>
		/// A repeated connect is ignored. Otherwise the connect event runs to completion, and
		/// success is judged only by IsConnected, which A_Connect sets from Event.Connected even
		/// when execution failed.
		/// </summary>
		internal void OnConnect()
		{
			Trace.WriteLine("ELS2100: Connect()");
			
			if (IsConnected == true)
			{
				Trace.WriteLine("The device is already connected!\nConnect() will be ignored!");
				return;
			}
				
			ELS_Event Event = m_ELS_StateMachine.On_Connect();
			m_ELS_StateMachine.WaitUntilExecuted(Event);
			
			// The message is chosen by the communication error. A port that could not be opened
			// and a failed initial string each have their own resource text; any other error
			// produces an exception with an empty message.
			if(IsConnected == false)
				throw new System.Exception((Event.CommunicationError == ComError.Err_ComPortCouldNotBeOpened) ? Resources.MSG_SerialCommunicationPortCouldNotBeOpened :
											(Event.CommunicationError == ComError.Err_InitialCommunicationStringFailed) ? Resources.MSG_InitialCommunicationCouldNotBeStarted : "");
		}

		/// <summary>
		/// This only does something while connected. A failed disconnect throws inside
		/// A_Disconnect, which runs while the event executes.
		/// </summary>
		internal void OnDisconnect()
		{
			Trace.WriteLine("ELS2100: Disconnect()");
			
			if (IsConnected == false)
			{
				Trace.WriteLine("The device is already disconnected!\nDisconnect() will be ignored!");
				return;
			}
			
			ELS_Event Event = m_ELS_StateMachine.On_Disconnect();
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// The connection is dropped only if it exists, and a fresh connect always follows.
		/// OnConnect can throw as described there.
		/// </summary>
		internal void OnReconnect()
		{
			Trace.WriteLine("ELS2100: Reconnect()");

			if (IsConnected == true)
				OnDisconnect();
			OnConnect();
		}

		/// <summary>
		/// The four RunContext flags select the case. When Ready and PreExec are both set without
		/// Semantic, the handler returns without checking. Ready alone runs Check in non-semantic
		/// mode, and Semantic alone runs Check in semantic mode. Every other combination falls
		/// through and does nothing.
		/// </summary>
		private void On_PreflightEnd(PreflightEventArgs e)
		{
			bool bSemanticCheck = e.RunContext.IsSemanticCheck;
			bool bReadyCheck = e.RunContext.IsReadyCheck;
			bool bPreExecCheck = e.RunContext.IsPreExecCheck;
			bool bManualFyn = e.RunContext.IsManual;

			Trace.WriteLine("Semantic=" + bSemanticCheck + " Ready=" + bReadyCheck + " PreExec=" + bPreExecCheck + " Manual=" + bManualFyn);

			if (bSemanticCheck == false && bReadyCheck == true && bPreExecCheck == true && bManualFyn == true)	// Manual Preflight  (during preflight, but not when clicking in EDIT view)
				return;
			if (bSemanticCheck == false && bReadyCheck == true && bPreExecCheck == true && bManualFyn == false)	// Manual Preflight  (during preflight upon clicking on pencil)
				return;
			if (bSemanticCheck == false && bReadyCheck == true && bPreExecCheck == false && bManualFyn == false)	// Non-Semantic Parameter Check (as needed by TrayExplore)
			{
				Check(e, false);
				return;	// for FailDescription
			}
			if (bSemanticCheck == true && bReadyCheck == false && bPreExecCheck == false && bManualFyn == false)
			{
				Check(e, true);
				return;	// for FailDescription
			}
		}

		/// <summary>
		/// The first pass counts and traces the steps and stops at the first command named "AcqOn".
		/// Without such a command nothing is checked. The second pass starts again at the first
		/// step, so steps before AcqOn are checked too.
		/// </summary>
		private void Check(PreflightEventArgs e, bool bSemantic)
		{
			bool bFound = false;	//  We need to check if the ELS must be in Standby mode
			int Count = 0;		//	line
			bool bRunMode = false;
			
			// Count is 1-based and is used only in the trace output.
			foreach (IProgramStep s in e.RunContext.ProgramSteps)		
			{
				Count++;
				IPropertyAssignmentStep PropertyAssignmentStep = s as IPropertyAssignmentStep;
				if (PropertyAssignmentStep != null)
					Trace.WriteLine("Line " + Count + "   Retention " + s.Retention.Minutes + "  Assignment " + PropertyAssignmentStep.Property.Name);
				ICommandStep CommandStep = s as ICommandStep;
				if (CommandStep != null)
				{
					Trace.WriteLine("Line " + Count + "   Retention " + s.Retention.Minutes + "  Command " + CommandStep.Command.Name);
					if (CommandStep.Command.Name == "AcqOn")
					{
						bFound = true;
						break;
					}
				}
			}

			if(!bFound)
				return;
			
			// Run mode depends only on the Standby precondition. A value of 0 gives true. A value
			// of 1, or no integer value at all, leaves it false.
			bRunMode = false;
			IIntPropertyValue StandbyPV = e.RunContext.Precondition(m_StandbyProperty.Owner as IDevice).PropertyValue(m_StandbyProperty) as IIntPropertyValue;
			if (StandbyPV != null)
			{	if (StandbyPV.Value == 0)
					bRunMode = true;
			}

			PreflightStateMachine PreflightSM = new PreflightStateMachine(this, bRunMode);
			// Checking stops at the first step for which DecodeAndRun sets bSomethingToDo. The
			// remaining steps are not decoded.
			foreach (IProgramStep s in e.RunContext.ProgramSteps)
			{
				bool bSomethingToDo = false;
				PreflightSM.DecodeAndRun(s, ref bSomethingToDo, bSemantic);
				if (bSomethingToDo == true)
					return;	// leave foreach loop when FailDescription is set (inside DecodeAndRun)
			} 

		}

		/// <summary>
		/// The result is reported as an audit message by A_ClearDisplayError, not here.
		/// </summary>
		private void On_ClearDisplayError(CommandEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_ClearDisplayError()");
			ELS_Event Event = m_ELS_StateMachine.On_ClearDisplayError();
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// Any nonzero value means standby; the type limits it to 0 or 1. The property is not
		/// updated here; A_Standby writes the confirmed state.
		/// </summary>
		private void On_Standby(SetPropertyEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_Standby()");

			int NewState = Int32FromIntEventArgs(e);
			ELS_Event Event = m_ELS_StateMachine.On_Standby(NewState == 0 ? false : true);
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// The setter handlers share one pattern: extract the new value, queue the matching event
		/// and wait. The property is updated only by the matching A_ method on success, so a failed
		/// set leaves the old value visible.
		/// </summary>
		private void On_LightSourceIntensity(SetPropertyEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_LightSourceIntensity()");

			int NewInt = Int32FromIntEventArgs(e);
			ELS_Event Event = m_ELS_StateMachine.On_LightSourceIntensity(NewInt);
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// The value is a double and passes unchanged to the state machine. A_PMTGain confirms it
		/// or audits the failure.
		/// </summary>
		private void On_PMTGain(SetPropertyEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_PMTGain()");

			double NewDouble = DoubleFromDoubleEventArgs(e);
			ELS_Event Event = m_ELS_StateMachine.On_PMTGain(NewDouble);
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		private void On_SmoothWidth(SetPropertyEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_SmoothWidth()");

			int NewInt = Int32FromIntEventArgs(e);
			ELS_Event Event = m_ELS_StateMachine.On_SmoothWidth(NewInt);
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// The value has already been limited by the variant-dependent range chosen in Init. 0
		/// reaches here as Off.
		/// </summary>
		private void On_EvaporatorTemperatureNominal(SetPropertyEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_EvaporatorTemperatureNominal()");

			int NewInt = Int32FromIntEventArgs(e);
			ELS_Event Event = m_ELS_StateMachine.On_EvaporatorTemperatureNominal(NewInt);
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		private void On_NebulizerTemperatureNominal(SetPropertyEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_NebulizerTemperatureNominal()");

			int NewInt = Int32FromIntEventArgs(e);
			ELS_Event Event = m_ELS_StateMachine.On_NebulizerTemperatureNominal(NewInt);
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// The flow value is in slm. A_CarrierFlowNominal writes it back only when execution
		/// succeeded.
		/// </summary>
		private void On_CarrierFlowNominal(SetPropertyEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_CarrierFlowNominal()");

			double NewDouble = DoubleFromDoubleEventArgs(e);
			ELS_Event Event = m_ELS_StateMachine.On_CarrierFlowNominal(NewDouble);
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// AZ_Done changes only in A_Autozero and A_UpdateAZDoneFlag, not here.
		/// </summary>
		private void On_Autozero(CommandEventArgs e)
		{
			Trace.WriteLine("ELS2100: On_Autozero()");

			ELS_Event Event = m_ELS_StateMachine.On_Autozero();
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}
		
		//	This function is called from EC to activate the pipeline.
		//	The pipeline runs until Acquisition_Off is called from EC (DataFinished).
		//	The pipeline does never call this function. Instead it calls directly Acquisition_On.
		public void On_AcquisitionOn()
		{
			// A failure is audited by A_AcquisitionOn. This method returns no result.
			Trace.WriteLine("ELS2100: On_AcquisitionOn()");

			ELS_Event Event = m_ELS_StateMachine.On_AcquisitionOn();
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		//	This function is called from EC to DeActivate the pipeline. WHen not activated, the ELS2100 did not process the pipeline
		//	So there mst be nothing will run when AcquisitionOff is called
		public void On_AcquisitionOff()
		{
			Trace.WriteLine("ELS2100: On_AcquisitionOff()");
			
			ELS_Event Event = m_ELS_StateMachine.On_AcquisitionOff();
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// Same blocking pattern. A_DataFinished audits only a failure.
		/// </summary>
		public void On_DataFinished()
		{
			Trace.WriteLine("ELS2100: On_DataFinished()");

			ELS_Event Event = m_ELS_StateMachine.On_DataFinished();
			m_ELS_StateMachine.WaitUntilExecuted(Event);
		}

		/// <summary>
		/// Ready, NotReady and ReadyTimeout events are dropped without a message. For the two
		/// CmdReady events the command name comes from the event. Otherwise the first two
		/// characters are stripped, so "E_Standby" becomes "Standby", and a name of two characters
		/// or fewer is used whole. The audit level is Warning when execution failed and Normal
		/// otherwise.
		/// </summary>
		public void A_NotSupported(ELS_Event Event, string CurrentState)
		{
			switch (Event.Name)
			{
			case "E_Ready":
			case "E_NotReady":
			case "E_ReadyTimeout":
				return;		//	ignore these
			}

			string Command;
			if (Event.Name == "E_CmdReadyOffending" || Event.Name == "E_CmdReadyTransparent")
				Command = Event.CommandName;
			else
				Command = (Event.Name.Length > 2) ? Event.Name.Substring(2) : Event.Name;
			string Msg = string.Format(Resources.MSG_CommandNotSupportedInMode, Command);

			if (!Event.ExecutionSuccess)
			{	m_CmDevice.AuditMessage(AuditLevel.Warning, Msg);}
			else
			{	m_CmDevice.AuditMessage(AuditLevel.Normal, Msg);}
		}

		/// <summary>
		/// Every call records a Normal audit message, whichever way the state went.
		/// </summary>
		public void A_UpdateReadyState(ELS_Event Event)
		{
			string	Msg;
			if (Event.IsReady == true)
			{
				Msg = Resources.MSG_SystemBecameReady;
				//	it is a byte signal. So we send always a change of value
				m_ReadyProperty.Update(0);
				m_ReadyProperty.Update(1);
			}
			else
			{
				Msg = Resources.MSG_SystemBecameNotReady;
				// No reset-first step is needed here: writing 0 when the value is already 0 just
				// keeps NotReady.
				m_ReadyProperty.Update(0);
			}
			m_CmDevice.AuditMessage(AuditLevel.Normal, Msg);
		}

		/// <summary>
		/// This and the next four methods only write readbacks. Each passes its value to Update
		/// without a range check.
		/// </summary>
		public void A_UpdateNebulizerTemperature(double ActualTemperature)
		{
			m_NebulizerTemperatureValue.Update(ActualTemperature);
		}

		public void A_UpdateEvaporatorTemperature(double ActualTemperature)
		{
			m_EvaporatorTemperatureValue.Update(ActualTemperature);
		}

		public void A_UpdateCarrierFlow(double ActualFlow)
		{
			m_CarrierFlowValue.Update(ActualFlow);
		}

		public void A_UpdateAnalogVoltage(double AnalogVoltage)
		{
			m_AnalogVoltageProperty.Update(AnalogVoltage);
		}

		public void A_UpdateAZDoneFlag(bool bAZDone)
		{
			m_AZ_DoneProperty.Update(bAZDone ? 1 : 0);
		}

		/// <summary>
		/// The channel receives each signal sample with its retention time.
		/// </summary>
		public void A_UpdateSignalValue(TimeSpan RetentionTime, double Value)
		{
			m_UVChannel.A_UpdateSignalValue(RetentionTime, Value);
		}

		public void A_AbortAcquisition()
		{
			m_UVChannel.A_AbortAcquisition();
		}

		/// <summary>
		/// The order matters: the Abort audit is written first, then any running acquisition is
		/// aborted, and only then is the connection marked down and the DDK disconnected. OnConnect
		/// treats the device as disconnected afterwards.
		/// </summary>
		public void A_CommError(bool bIsAcquiringData)
		{
			string	Msg = Resources.MSG_DeviceNotAvailableOrConnectionTooBad;
			m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);
			if (bIsAcquiringData)
				A_AbortAcquisition();
			IsConnected = false;
			m_DDK.Disconnect();		//	terminate C++ Dll ELSDriver
		}

		/// <summary>
		/// Unlike A_CommError, this leaves IsConnected and the DDK connection untouched. It only
		/// audits the error and aborts acquisition when asked.
		/// </summary>
		public void A_DeviceError(ELS_Event Event, bool bIsAcquiringData)
		{
			string	Msg = DecodeELSError(Event.ElsErrorCode);				//	The ELSError codes are given as is by the device
			m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);
			if (bIsAcquiringData)
				A_AbortAcquisition();
		}

		/// <summary>
		/// Err_NoError maps to an empty string. Each listed code formats its own resource with the
		/// code's integer value. Any unlisted code falls to the generic MSG_DeviceError with its
		/// integer value, so an unknown code still produces a message.
		/// </summary>
		private string DecodeELSError(ElsError ElsErrorCode)
		{
			switch (ElsErrorCode)
			{
			case ElsError.Err_NoError:											return "";
			case ElsError.Err_UnknownError:										return string.Format(Resources.ERR_ELS_UnknownError, (int)ElsErrorCode);
			case ElsError.Err_AirTempLessEqual10:								return string.Format(Resources.ERR_ELS_AirTempLessEqual10, (int)ElsErrorCode);
			case ElsError.Err_AirTempGreaterEqual40:							return string.Format(Resources.ERR_ELS_AirTempGreaterEqual40, (int)ElsErrorCode);
			case ElsError.Err_OnBoardVaporSensorFailed:							return string.Format(Resources.ERR_ELS_OnBoardVaporSensorFailed, (int)ElsErrorCode);
			case ElsError.Err_RearPanelVaporSensorFailed:						return string.Format(Resources.ERR_ELS_RearPanelVaporSensorFailed, (int)ElsErrorCode);
			case ElsError.Err_DifferentialVaporSensorReadingGreater300:			return string.Format(Resources.ERR_ELS_DifferentialVaporSensorReadingGreater300, (int)ElsErrorCode);
			case ElsError.Err_LeakSensorReadingGreater200:						return string.Format(Resources.ERR_ELS_LeakSensorReadingGreater200, (int)ElsErrorCode);
			case ElsError.Err_FanDriverICThermalShutdown:						return string.Format(Resources.ERR_ELS_FanDriverICThermalShutdown, (int)ElsErrorCode);
			case ElsError.Err_FanStopped:										return string.Format(Resources.ERR_ELS_FanStopped, (int)ElsErrorCode);
			case ElsError.Err_NebTempExceededThresholdWhenStable:				return string.Format(Resources.ERR_ELS_NebTempExceededThresholdWhenStable, (int)ElsErrorCode);
			case ElsError.Err_EvapTempExceededThresholdWhenStable:				return string.Format(Resources.ERR_ELS_EvapTempExceededThresholdWhenStable, (int)ElsErrorCode);
			case ElsError.Err_LightSourceError:									return string.Format(Resources.ERR_ELS_LightSourceError, (int)ElsErrorCode);
			case ElsError.Err_FlowRateExceededThresholdWhenStable:				return string.Format(Resources.ERR_ELS_FlowRateExceededThresholdWhenStable, (int)ElsErrorCode);
			case ElsError.Err_InvalidNebTempReading:							return string.Format(Resources.ERR_ELS_InvalidNebTempReading, (int)ElsErrorCode);
			case ElsError.Err_InvalidEvapTempReading:							return string.Format(Resources.ERR_ELS_InvalidEvapTempReading, (int)ElsErrorCode);
			case ElsError.Err_FanFailureOnCooledEvaporator:						return string.Format(Resources.ERR_ELS_FanFailureOnCooledEvaporator, (int)ElsErrorCode);
			case ElsError.Err_EvaporatorTubeCurrentOutsideOfNormalRange:		return string.Format(Resources.ERR_ELS_EvaporatorTubeCurrentOutsideOfNormalRange, (int)ElsErrorCode);
			default:															return string.Format(Resources.MSG_DeviceError, (int)ElsErrorCode);
			}
		}

		/// <summary>
		/// A failure is audited as Warning and a success as Normal. No property changes.
		/// </summary>
		public void A_ClearDisplayError(ELS_Event Event)
		{
			string	Msg;
			if (Event.ExecutionSuccess == false)
			{
				Msg = Resources.MSG_FailedToClearDisplayError;
				m_CmDevice.AuditMessage(AuditLevel.Warning, Msg);
			}
			else
			{	Msg = Resources.MSG_DisplayErrorCleared;
				m_CmDevice.AuditMessage(AuditLevel.Normal, Msg);}
		}

		/// <summary>
		/// IsConnected is assigned before the success check, so OnConnect can see the outcome even
		/// on failure. Only a successful connect copies the device's nominal values, settings and
		/// firmware version into the properties.
		/// </summary>
		public void A_Connect(ELS_Event Event)
		{
			IsConnected = Event.Connected;
			if (Event.ExecutionSuccess == false)
				return;		//  exception is thrown at caller site

			m_NebulizerTemperatureNominal.Update(Event.NebulizerTemperatureNominal);
			m_EvaporatorTemperatureNominal.Update(Event.EvaporatorTemperatureNominal);
			m_CarrierFlowNominal.Update(Event.CarrierFlowNominal);
			m_StandbyProperty.Update(Event.Standby ? 1 : 0);
			m_LightSourceIntensityProperty.Update(Event.LightSourceIntensity);
			m_PMTGainProperty.Update(Event.PMTGain);
			m_SmoothWidthProperty.Update(Event.SmoothWidth);
			m_FirmwareVersionProperty.Update(Event.FirmwareVersion);
		}

		/// <summary>
		/// IsConnected is assigned before the throw. A failed disconnect therefore skips both the
		/// Ready reset and the DDK Disconnect.
		/// </summary>
		public void A_Disconnect(ELS_Event Event)
		{
			IsConnected = Event.Connected;
			if (Event.ExecutionSuccess == false)
				throw new Exception(Resources.MSG_FailedToDisconnect);
			m_ReadyProperty.Update(0);
			m_DDK.Disconnect();		//	terminate C++ Dll ELSDriver
		}

		/// <summary>
		/// On failure the Abort message names the mode that was requested.
		/// </summary>
		public void A_Standby(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = Resources.MSG_FailedToSwitchStandbyModeTo + (Event.Standby ? Resources.MSG_Standby : Resources.MSG_NoStandby);
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
			{
				m_StandbyProperty.Update(Event.Standby ? 1 : 0);	//	These two must be here - neither A_Connect nor A_Disconnect can set the standby mode
				// Entering standby creates a successful NotReady event so that A_UpdateReadyState
				// writes Ready 0 and audits it. Leaving standby does not touch Ready here.
				if (Event.Standby)
				{
					Event = ELS_Event.Create_E_NotReady();
					Event.ExecutionSuccess = true;
					A_UpdateReadyState(Event);				//	and this one to set the ready flag
				}
			}
		}

		/// <summary>
		/// The setting acknowledgements share one pattern. On failure an Abort message is formatted
		/// with the requested value, and on success the property gets that value.
		/// </summary>
		public void A_PMTGain(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = string.Format(Resources.MSG_FailedToSetGainFactor, Event.PMTGain.ToString()); 
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
				m_PMTGainProperty.Update(Event.PMTGain);
		}

		public void A_LightSourceIntensity(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = string.Format(Resources.MSG_FailedToSetLightSourceIntensity, Event.LightSourceIntensity.ToString() + m_LightSourceIntensityProperty.DataType.Unit);
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
				m_LightSourceIntensityProperty.Update(Event.LightSourceIntensity);
		}

		public void A_SmoothWidth(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = string.Format(Resources.MSG_FailedToSetSmoothWidth, Event.SmoothWidth.ToString() + m_SmoothWidthProperty.DataType.Unit);
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
				m_SmoothWidthProperty.Update(Event.SmoothWidth);
		}

		/// <summary>
		/// The three acquisition acknowledgements stay silent on success and write an Abort message
		/// only on failure.
		/// </summary>
		public void A_AcquisitionOn(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = Resources.MSG_FailedToStartAcquisition;
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
		}

		public void A_AcquisitionOff(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = Resources.MSG_FailedToStopAcquisition;
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
		}

		public void A_DataFinished(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = Resources.MSG_FailedOperationOnDataFinishedEvent;
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
		}

		public void A_EvaporatorTemperatureNominal(ELS_Event Event)
		{
			// The unit "°C" comes from the nominal data type. A rejected 40 is reported as "40°C".
			if (Event.ExecutionSuccess == false)
			{	string	Msg = string.Format(Resources.MSG_FailedToSetEvaporatorTemperature, Event.EvaporatorTemperatureNominal.ToString() + m_EvaporatorTemperatureNominal.DataType.Unit);
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
				m_EvaporatorTemperatureNominal.Update(Event.EvaporatorTemperatureNominal);
		}

		public void A_NebulizerTemperatureNominal(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = string.Format(Resources.MSG_FailedToSetNebulizerTemperature, Event.NebulizerTemperatureNominal.ToString() + m_NebulizerTemperatureNominal.DataType.Unit);
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
				m_NebulizerTemperatureNominal.Update(Event.NebulizerTemperatureNominal);
		}

		public void A_CarrierFlowNominal(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = string.Format(Resources.MSG_FailedToSetCarrierFlow, Event.CarrierFlowNominal.ToString() + m_CarrierFlowNominal.DataType.Unit);
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
				m_CarrierFlowNominal.Update(Event.CarrierFlowNominal);
		}

		/// <summary>
		/// A successful autozero sets AZ_Done to 0. The reentrancy flag adds a Warning but does not
		/// change that update.
		/// </summary>
		public void A_Autozero(ELS_Event Event)
		{
			if (Event.ExecutionSuccess == false)
			{	string	Msg = Resources.MSG_FailedToAutozero;
				m_CmDevice.AuditMessage(AuditLevel.Abort, Msg);}
			else
			{	m_AZ_DoneProperty.Update(0);
				if (Event.AutozeroReentrancy)
					m_CmDevice.AuditMessage(AuditLevel.Warning, Resources.MSG_AutozeroReentrancy);	}
		}

		/// <summary>
		/// Both conversion helpers cast the event arguments and throw ArgumentException when the
		/// new value is undefined. They throw before any event is queued, so the state machine
		/// never sees an undefined value.
		/// </summary>
		private double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
		{
			SetDoublePropertyEventArgs SetDoubleEvent = e as SetDoublePropertyEventArgs;
			if (SetDoubleEvent.NewValue == null)
				throw new ArgumentException(Resources.MSG_InternalErrorExpressionUndefined);
			return SetDoubleEvent.NewValue.Value;
		}

		private int Int32FromIntEventArgs(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs SetIntEvent = e as SetIntPropertyEventArgs;
			if (SetIntEvent.NewValue == null)
				throw new ArgumentException(Resources.MSG_InternalErrorExpressionUndefined);
			return SetIntEvent.NewValue.Value;
		}

		/// <summary>
		/// Before Create has run there is no device, and the message is dropped without an error.
		/// </summary>
		public void AuditMessage(AuditLevel Level, string Message)
		{
			if (m_CmDevice == null)
				return;
			m_CmDevice.AuditMessage(Level, Message);
		}

	}
}
