/*
 * Creates a child DDK device named after its owner with the suffix "_Wellness" and fills it with
 * usage counters, a drain pump tube wear limit, qualification and service intervals, an exception
 * log clear command and a self-test command. Init must run before any other member, because it
 * creates the device, the sub-structs listed as child modules and the properties that
 * OnStatusChange later updates from matching status packages. The self-test sends an init request
 * to each injection unit and records each unit's result in a two-slot status array. While a test
 * is pending, ReadyForInject reports not ready and NotReadyCause returns "Selftest".
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Properties;
using AuditMessages = Brimerel.Vanquish.Autosampler.Properties.AuditMessages;
using WearPartID = Brimerel.Vanquish.Autosampler.Properties.Resources;
using CmHelpers;


namespace Brimerel.Vanquish.Autosampler.Modules
{
	/// <summary>
	/// Implements IVanquish_Module for the wellness part of the sampler; its DDKDevice is a
	/// separate device owned by the device passed to Init.
	/// </summary>
	class Vanquish_ModuleMainDeviceWellness : IVanquish_Module
	{
		#region Symbol Basenames 
			/// <summary>
			/// Public symbol names; TrayDriveMovements, HeatingWorkLoad and CoolingWorkLoad also
			/// serve as their internal firmware symbol names, while the others map to different
			/// internal names given in Init.
			/// </summary>
			const string _SYM_OperatingHours = "OperatingHours";
			const string _SYM_PowerOnTime = "PowerOnTime";
			const string _SYM_DrainPumpHours = "DrainPumpHours";

			const string _SYM_DrainPumpTubeHours = "DrainPumpTubeHours";
			const string _SYM_DrainPumpTubeChanged = "DrainPumpTubeChanged";
			const string _SYM_DrainPumpTubeChangeDate = "DrainPumpTubeChangeDate";

			const string _SYM_TrayDriveMovements = "TrayDriveMovements";
            const string _SYM_BCR_ScanCounter = "BCR_ScanCounter";
			const string _SYM_HeatingWorkLoad = "HeatingWorkLoad";
			const string _SYM_CoolingWorkLoad = "CoolingWorkLoad";

		#endregion

		/// <summary>
		/// IsSelftestCompleted compares these values numerically: any value above Running (1)
		/// counts as finished, so Failed, Success and NotPresent must stay above Running and Idle
		/// below it.
		/// </summary>
		enum SelftestStatusEN
		{
			  Running = 1
			, Idle = 0
			, Failed = 3
			, Success = 4
            , NotPresent = 5	// should be the last 
		};

		private IVanquishSampler_DriverInfo m_DriverInfo = null;
		private IDevice m_DDKDevice;
		private IDevice m_DDKMainDevice;
		private IVanquish_CommunicationLink m_CommLink;
		/// <summary>
		/// Used only as a list to iterate in OnStatusChange; nothing is dequeued.
		/// </summary>
		private Queue<IVanquish_Property> m_PropertyQueue;

		/// <summary>
		/// Holds the qualification, service and drain pump tube structs so the owner can reach them
		/// through ChildModules.
		/// </summary>
		private List<IVanquish_Module> m_subModules;

		#region Variables
		/// <summary>
		/// True from the SelfTest command until both status slots have finished; gates
		/// ReadyForInject and NotReadyCause.
		/// </summary>
		private bool m_bSelftestRunning;
		/// <summary>
		/// Two slots: index 0 for the first injection unit, index 1 for the second, which is
		/// NotPresent when only one unit is configured.
		/// </summary>
		private SelftestStatusEN[] m_SelftestStatus;
		#endregion


		#region Software Only Components
			VanquishModule_IntervalStruct m_serviceStruct;
			VanquishModule_IntervalStruct m_qualificationStruct;
		#endregion

		#region Symbols

        private ICommand m_cmd_ExceptionLogClear;

		// ---------- tot time measurements ---------
		private Vanquish_PropertyDouble m_prop_OperatingHours;
		private Vanquish_PropertyDouble m_prop_PowerOnTime;
		private Vanquish_PropertyDouble m_prop_DrainPumpHours;
		
		// ---------- drain pump tube life ---------
		private VanquishModule_LimitStruct m_limitDrainPumpTube;

		private Vanquish_PropertyInt m_prop_TrayDriveMovements;
		private Vanquish_PropertyInt m_prop_BCR_ScanCounter;
		private Vanquish_PropertyInt m_prop_HeatingWorkLoad;
		private Vanquish_PropertyInt m_prop_CoolingWorkLoad;

		// ---------- selftest ---------
        private ICommand m_cmd_Selftest;
		private IIntProperty m_prop_SelfTestPassed;
		#endregion

		/// <summary>
		/// Creates the collections up front so ChildModules returns an empty, non-null sequence
		/// even before Init.
		/// </summary>
		public Vanquish_ModuleMainDeviceWellness()
		{
			m_PropertyQueue = new Queue<IVanquish_Property>();
			m_subModules = new List<IVanquish_Module>();
		}
		


		public IEnumerable<IVanquish_Module> ChildModules
		{
			get { return m_subModules; }
		}

		/// <summary>
		/// Clears the running flag, so a self-test left pending before reconnecting no longer
		/// blocks ReadyForInject.
		/// </summary>
		public bool Connect()
		{
			m_bSelftestRunning = false;
			return true;
		}
		public IDevice DDKDevice
		{
			get
			{
				return m_DDKDevice;
			}
		}

		public bool Disconnect()
		{
			return true;
		}


		public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
		{
			m_DriverInfo = driver as IVanquishSampler_DriverInfo;
			m_CommLink = commLink;

            m_DDKMainDevice = owner;
			// The child device takes the owner's name plus "_Wellness" and is attached to the
			// owner with SetOwner.
			m_DDKDevice = driver.DDK.CreateDevice( owner.Name + "_Wellness", WearPartID.HID_MainWellnessDevice);
			m_DDKDevice.AuditLevel = AuditLevel.AuditControl;
			m_DDKDevice.SetOwner(owner);

			// One day-based type, 0 to 3650 with no decimals, is shared by the qualification and
			// service intervals.
			ITypeDouble typeDouble = driver.DDK.CreateDouble(0.0, 3650.0, 0);
			typeDouble.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PU_day);
			PerformanceIntervalConfig config_Qualification = new PerformanceIntervalConfig();
            config_Qualification.serviceIdentifier = WearPartID.WearPart_Qualification;
            // 24 * 3600 equals 86400, the number of seconds in one day, the unit given to
            // typeDouble.
            config_Qualification.factor = 24.0 * 3600.0;
            config_Qualification.resetCmdHelp = WearPartID.HID_cmd_QualificationDone; 
			config_Qualification.resetCmdInternalName = "QualificationDone";
            config_Qualification.resetCmdName = "QualificationDone";
            config_Qualification.structHelp = WearPartID.HID_Qualification;
            config_Qualification.structInternalName = "Qualification";
            config_Qualification.structName = "Qualification";
			config_Qualification.canUpdateLimits = true;
			m_qualificationStruct = new VanquishModule_IntervalStruct(config_Qualification, AuditLevel.AuditControl, typeDouble);
			if (m_qualificationStruct != null)
			{
				// Only the qualification interval gets grace and operator settings; these flags
				// are set before Init is called on the struct.
				m_qualificationStruct.HasGrace = true;
				m_qualificationStruct.HasOperator = true;
				m_qualificationStruct.IsQualification = true;
				m_qualificationStruct.Init(m_DriverInfo, commLink, m_DDKDevice);
				m_subModules.Add(m_qualificationStruct);
			}

			PerformanceIntervalConfig config_Service = new PerformanceIntervalConfig();
			config_Service.serviceIdentifier = WearPartID.WearPart_Service;
			config_Service.factor = 24.0 * 3600.0;
			config_Service.resetCmdHelp = WearPartID.HID_cmd_ServiceDone; 
			config_Service.resetCmdInternalName = "ServiceDone";
			config_Service.resetCmdName = "ServiceDone";
			config_Service.structHelp = WearPartID.HID_Service;
			config_Service.structInternalName = "Service";
			config_Service.structName = "Service";
			config_Service.canUpdateLimits = true;
			m_serviceStruct = new VanquishModule_IntervalStruct(config_Service, AuditLevel.AuditControl, typeDouble);
			if(m_serviceStruct != null)
			{
				// Marked as a service interval before Init, like the qualification flags above.
				m_serviceStruct.IsService = true;
				m_serviceStruct.Init(m_DriverInfo, commLink, m_DDKDevice);
				m_subModules.Add(m_serviceStruct);
			}

			m_cmd_ExceptionLogClear = m_DDKDevice.CreateCommand("ExceptionLogClear", WearPartID.HID_ExceptionLogClear);
			if (m_cmd_ExceptionLogClear != null)
			{
				m_cmd_ExceptionLogClear.AuditLevel = AuditLevel.AuditControl;
				m_cmd_ExceptionLogClear.OnCommand += new CommandEventHandler(m_cmd_ExceptionLogClear_OnCommand);
			}

			// Range 0 to 1,000,000 hours with one decimal; shown as days and hours.
			m_prop_OperatingHours = new Vanquish_PropertyDouble(m_DriverInfo.DDK, m_DDKDevice, _SYM_OperatingHours, WearPartID.HID_OperatingHours, AuditLevel.AuditControl,0,1000000,1,UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PU_hour));
			if(m_prop_OperatingHours != null)
			{
				m_prop_OperatingHours.InitSymbol(commLink, "<T>Timer.System", 0, true, 0.0, 3600.0);
				m_PropertyQueue.Enqueue(m_prop_OperatingHours);
				m_prop_OperatingHours.Property.AddIntervalFormatAttribute(CmHelpers.EIntervalFormat.Days_Hours);
			}
			// Reads the same timer symbol as operating hours but with index 1 instead of 0, two
			// decimals and a minutes-seconds display.
			m_prop_PowerOnTime = new Vanquish_PropertyDouble(m_DriverInfo.DDK, m_DDKDevice, _SYM_PowerOnTime, WearPartID.HID_PowerOnTime, AuditLevel.AuditControl,0,1000000,2,UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PU_hour));
			if(m_prop_PowerOnTime != null)
			{
				m_prop_PowerOnTime.InitSymbol(commLink, "<T>Timer.System", 1, true, 0.0, 3600.0);
				m_PropertyQueue.Enqueue(m_prop_PowerOnTime);
				m_prop_PowerOnTime.Property.AddIntervalFormatAttribute(CmHelpers.EIntervalFormat.MinutesSec);
			}
			m_prop_DrainPumpHours = new Vanquish_PropertyDouble(m_DriverInfo.DDK, m_DDKDevice, _SYM_DrainPumpHours, WearPartID.HID_DrainPumpHours, AuditLevel.AuditControl, 0, 1000000, 1, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PU_hour));
			if(m_prop_DrainPumpHours != null)
			{
				// Uses the InitSymbol overload without an index and reads the firmware symbol
				// "DrainPump.Hours".
				m_prop_DrainPumpHours.InitSymbol(commLink, "DrainPump.Hours", true, 0.0, 60.0);
				m_PropertyQueue.Enqueue(m_prop_DrainPumpHours);
			}

			#region Wearpart Drain pump tube
			// Builds the drain pump tube wear part limit, whose internal names differ from the
			// public ones, such as "DrainPump.TubeLimits" against DrainPumpTubeHours.
			PerformanceCounterConfig config_DrainPumpTube = new PerformanceCounterConfig();
			config_DrainPumpTube.wearPart			= WearPartID.WearPart_DrainPumpTube;
			config_DrainPumpTube.checkedPropertyInternalName = "DrainPump.TubeHours";
			config_DrainPumpTube.factor				= 60.0;	// minutes to hours
			config_DrainPumpTube.lastDateHelp			= WearPartID.HID_LastChange;
			config_DrainPumpTube.lastDateName			= _SYM_DrainPumpTubeChangeDate;
			config_DrainPumpTube.resetCmdHelp			= WearPartID.HID_cmd_DrainPumpTubeChanged;
			config_DrainPumpTube.resetCmdInternalName	= "DrainPump.TubeChanged";
			config_DrainPumpTube.resetCmdName				= _SYM_DrainPumpTubeChanged;
			config_DrainPumpTube.structHelp				= WearPartID.HID_DrainPumpTubeHours;
			config_DrainPumpTube.structInternalName		= "DrainPump.TubeLimits";
			config_DrainPumpTube.structName				= _SYM_DrainPumpTubeHours;
			config_DrainPumpTube.type					= PredPerfCounterType.Hours;
            // Limit values range from 0 to 1,000,000 hours with no decimals.
            ITypeDouble typeDrainPumpTubeLimit = m_DriverInfo.DDK.CreateDouble(0,1000000, 0);
			typeDrainPumpTubeLimit.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PU_hour);
			m_limitDrainPumpTube = new VanquishModule_LimitStruct(config_DrainPumpTube, AuditLevel.AuditControl, typeDrainPumpTubeLimit);
			if(m_limitDrainPumpTube != null)
			{
				m_limitDrainPumpTube.Init(m_DriverInfo, commLink, m_DDKDevice);
				m_subModules.Add(m_limitDrainPumpTube);
			}
			#endregion
			
			m_prop_TrayDriveMovements = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKDevice, _SYM_TrayDriveMovements, WearPartID.HID_TrayDriveMovements, AuditLevel.AuditControl,0,1000000);
			if(m_prop_TrayDriveMovements != null)
			{
	            m_prop_TrayDriveMovements.InitSymbol(commLink, _SYM_TrayDriveMovements, true);
	            m_PropertyQueue.Enqueue(m_prop_TrayDriveMovements);
			}

			m_prop_BCR_ScanCounter = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKDevice, _SYM_BCR_ScanCounter, WearPartID.HID_BCR_ScanCounter, AuditLevel.AuditControl,0,1000000);
			if(m_prop_BCR_ScanCounter != null)
			{
	            m_prop_BCR_ScanCounter.InitSymbol(commLink, "BCR.ScanCounter", true);
	            m_PropertyQueue.Enqueue(m_prop_BCR_ScanCounter);
			}
			
			// The workload counters allow up to 1,000,000,000, a wider range than the 1,000,000 of
			// the movement and scan counters, and are shown in percent.
			m_prop_HeatingWorkLoad = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKDevice, _SYM_HeatingWorkLoad, WearPartID.HID_HeatingWorkLoad, AuditLevel.AuditControl,0,1000000000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PU_percent));
			if(m_prop_HeatingWorkLoad != null)
			{
	            m_prop_HeatingWorkLoad.InitSymbol(commLink, _SYM_HeatingWorkLoad, true);
	            m_PropertyQueue.Enqueue(m_prop_HeatingWorkLoad);
			}

			m_prop_CoolingWorkLoad = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKDevice, _SYM_CoolingWorkLoad, WearPartID.HID_HeatingWorkLoad, AuditLevel.AuditControl,0,1000000000, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PU_percent));
			if(m_prop_CoolingWorkLoad != null)
			{
	            m_prop_CoolingWorkLoad.InitSymbol(commLink, _SYM_CoolingWorkLoad, true);
	            m_PropertyQueue.Enqueue(m_prop_CoolingWorkLoad);
			}

			m_cmd_Selftest = m_DDKDevice.CreateCommand("SelfTest", WearPartID.HID_SelfTest);
			m_cmd_Selftest.AuditLevel = AuditLevel.AuditControl;
			m_cmd_Selftest.OnPreflightCommand += new CommandEventHandler(m_cmd_Selftest_OnPreflightCommand);
			m_cmd_Selftest.OnCommand += new CommandEventHandler(m_cmd_Selftest_OnCommand);

			// Boolean property where 0 displays "No" and 1 displays "Yes"; it starts at 1 and is
			// set to 0 when a self-test begins.
			m_prop_SelfTestPassed = m_DDKDevice.CreateBooleanProperty("SelfTestPassed", WearPartID.HID_SelfTestPassed, "No", "Yes");
			m_prop_SelfTestPassed.AuditLevel = AuditLevel.AuditControl;
            m_prop_SelfTestPassed.Update(1);

			m_SelftestStatus = new SelftestStatusEN[2];
			m_SelftestStatus[0] = SelftestStatusEN.Idle;
			// With one injection unit, slot 1 starts as NotPresent, which already counts as
			// finished, so completion depends on slot 0 alone.
			m_SelftestStatus[1] = (m_DriverInfo.Cfg.NumberOfInjectionUnits > 1) ? SelftestStatusEN.Idle : SelftestStatusEN.NotPresent;
		}

		public string ModuleName()
		{
			return m_DDKDevice.Name;
		}

		public void OnRevoked(Mivotor.Chromeleon.DDK.IPort_User port)
		{
		}

		/// <summary>
		/// Every queued property whose internal symbol matches the package is updated; properties
		/// that do not match are left unchanged.
		/// </summary>
		public void OnStatusChange(VanquishCommPackage package)
		{
			foreach (IVanquish_Property prop in m_PropertyQueue)
			{
				if (package.IsStatusFromProperty(prop.InternalSymbolName))
				{
					prop.UpdateParameter(package);
				}
			}
		}

		/// <summary>
		/// Returns false only while a self-test is pending; NotReadyCause reports the same
		/// condition as text.
		/// </summary>
		public bool ReadyForInject()
		{
			if (m_bSelftestRunning) 
			{
				return false;
			} 
			else 
			{
				return true;
			}
		}

		internal string NotReadyCause
		{
			get
			{
				if (m_bSelftestRunning) 
				{
					return "Selftest";
				} 
				else 
				{
					return string.Empty;
				}
			}
		}

		#region Command handlers
		/// <summary>
		/// Sends "ExceptionLog.Clear" asynchronously; the outcome is reported only in the callback
		/// below.
		/// </summary>
		void m_cmd_ExceptionLogClear_OnCommand(CommandEventArgs args)
		{
            var cmd = new VanquishCommPackage("ExceptionLog.Clear", m_cmd_ExceptionLogClear_OnCommandCallback);
			m_CommLink.TaskSend(cmd);
		}
		/// <summary>
		/// OK writes an informational audit entry; FirmwareError parses the response into text and
		/// an audit level used for the error entry. Any other result writes nothing, and any
		/// exception thrown in the handler is swallowed.
		/// </summary>
		public void m_cmd_ExceptionLogClear_OnCommandCallback(VanquishCommPackage cmd)
		{
			try
			{
				switch (cmd.Result)
				{
					case ECommunicationResults.OK:	
						m_DDKDevice.AuditMessage(AuditLevel.AuditInformational, AuditMessages.Message_ExceptionLogCleared);	
						break;
					case ECommunicationResults.FirmwareError:	
						AuditLevel error;
						string result;
						string firmwareCmd;
						ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out result, out firmwareCmd, out error);
						m_DDKDevice.AuditMessage(error, String.Format(AuditMessages.Error_ExceptionLogClearedFailed, result));	
						break;
				}
			}
			catch {}
		}

		/// <summary>
		/// Writes an error audit entry only when a self-test is already pending and the run context
		/// is a ready check.
		/// </summary>
		void m_cmd_Selftest_OnPreflightCommand(CommandEventArgs args)
		{
			if(m_bSelftestRunning && args.RunContext.IsReadyCheck)
			{
				m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_SelftestRunning);
			}
		}

		/// <summary>
		/// The flag, status and property are set before the requests are sent, so readiness
		/// reflects the test at once. A second unit is tested only when more than one injection
		/// unit is configured.
		/// </summary>
		void m_cmd_Selftest_OnCommand(CommandEventArgs args)
		{
			m_bSelftestRunning = true;
			m_SelftestStatus[0] = SelftestStatusEN.Running;
            m_prop_SelfTestPassed.Update(0);

			m_DDKDevice.AuditMessage(AuditLevel.AuditInformational, AuditMessages.Message_Selftest_Started);
			m_CommLink.TaskSend(new VanquishCommPackage("Sampler.Init", OnSelftestResponseUnit1));

			if (m_DriverInfo.Cfg.NumberOfInjectionUnits > 1) 
			{
				m_SelftestStatus[1] = SelftestStatusEN.Running;
				m_CommLink.TaskSend(new VanquishCommPackage("Sampler2.Init", OnSelftestResponseUnit2));
			}
		}

		public void OnSelftestResponseUnit1(VanquishCommPackage package)
		{
			OnSelftestResponse(0, package);
		}

		public void OnSelftestResponseUnit2(VanquishCommPackage package)
		{
			OnSelftestResponse(1, package);
		}
		/// <summary>
		/// OK marks the slot Success; FirmwareError writes the parsed firmware message and marks it
		/// Failed; ErrorInternal marks it Failed without an audit entry; any other result logs an
		/// unknown failure. Example with two units: unit 1 OK gives [Success, Running], not
		/// finished; unit 2 firmware error then gives [Success, Failed], finished and failed, so
		/// SelfTestPassed becomes 0.
		/// </summary>
		public void OnSelftestResponse(int idx, VanquishCommPackage package) 
		{
			switch (package.Result)
			{
				case ECommunicationResults.OK:		
					m_SelftestStatus[idx] = SelftestStatusEN.Success;		
					break;
				case ECommunicationResults.FirmwareError:	
					ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);	
					m_SelftestStatus[idx] = SelftestStatusEN.Failed;		
					break;
				case ECommunicationResults.ErrorInternal:		
					m_SelftestStatus[idx] = SelftestStatusEN.Failed;		
					break;
				default:
					m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_Selftest_Failed_Unknown);
					m_SelftestStatus[idx] = SelftestStatusEN.Failed;		
					break;
			}

			if (IsSelftestCompleted)
			{
				m_bSelftestRunning	   = false;
				// Passes only when slot 0 succeeded and slot 1 either succeeded or is NotPresent,
				// so a single-unit sampler passes on slot 0 alone.
				if ((m_SelftestStatus[0] == SelftestStatusEN.Success) && 
					((m_SelftestStatus[1] == SelftestStatusEN.Success) ||
					 (m_SelftestStatus[1] == SelftestStatusEN.NotPresent) ))
				{
					m_DDKDevice.AuditMessage(AuditLevel.AuditInformational, AuditMessages.Message_Selftest_Passed);
                    m_prop_SelfTestPassed.Update(1);
				} 
				else 
				{
					m_DDKDevice.AuditMessage(AuditLevel.Error, AuditMessages.Error_Selftest_Failed);
                    m_prop_SelfTestPassed.Update(0);
				}

				// Resets the slots to their Init states, keeping NotPresent, so they sit at Idle
				// between runs.
				m_SelftestStatus[0] = SelftestStatusEN.Idle;
				m_SelftestStatus[1] = (m_SelftestStatus[1] == SelftestStatusEN.NotPresent) ? SelftestStatusEN.NotPresent : SelftestStatusEN.Idle;
			}
		}

		bool IsSelftestCompleted 
		{
			get 
			{
				// Relies on the enum's numeric order: Idle (0) and Running (1) count as
				// unfinished, and every higher value counts as finished.
				return (m_SelftestStatus[0] > SelftestStatusEN.Running) && (m_SelftestStatus[1] > SelftestStatusEN.Running);
			}
		}
		#endregion
	}
}
