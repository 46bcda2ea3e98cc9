/*
 * Serves as the root object of a pump driver instance. Create builds the main DDK device, then
 * builds the submodules in a fixed order and registers each in one list: flow handlers, eluent and
 * waste consumption, service and wellness devices, signal and debug channels, relays, inputs and
 * fluidic information. Connect, Disconnect and OnRevoked walk that list. DistributeDeviceResponse
 * and DistributeDataPackage route incoming instrument messages to the modules, properties, door,
 * alarm and keypad handlers. Outgoing commands from every module go through TaskSend into one
 * queue that ProcessSendQueue drains under the queue's lock, and that queue exists only between
 * Connect and Disconnect. The Ready property combines the connection state with the lock state
 * reported by the locking manager.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Pump.Helper_Classes;
using Brimerel.Vanquish.Pump.Modules;
using Brimerel.Vanquish.Utils;
using Mivotor.Pump4000Utils;
using Brimerel.Vanquish.Utils.Modules;

namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// Implements IVanquish_CommunicationLink, so modules initialised with this object can enqueue
    /// commands, resolve their DDK device from a source name and reach the firmware error resources
    /// through it.
    /// </summary>
    internal class VanquishPump_MainDevice : IVanquish_CommunicationLink
    {
        #region Properties
        internal Mivotor.Chromeleon.DDK.IDDK DDK
        {
            get { return m_DDK; }
        }
        internal VanquishPump_Driver Driver
        {
            get { return m_Driver; }
        }

        /// <summary>
        /// Returns e_notDefined until CreateServiceLevelItems has built the service main-device
        /// module, because the model ID is read from that module.
        /// </summary>
        internal VPUMP_ModelIDs PumpModelID
        {
            get
            {
                if (m_serviceModuleMainDevice != null)
                {
                    return m_serviceModuleMainDevice.PumpModelID;
                }
                return VPUMP_ModelIDs.e_notDefined;
            }
        }

        /// <summary>
        /// Counts array slots, not created channels. CreateChannelItems packs enabled channels at
        /// the front and leaves any remaining slots null, so a caller walking 0 to Channels-1 must
        /// expect null from Channel. Returns 0 before Create has run.
        /// </summary>
        internal Int32 Channels
        {
            get
            {
                if (m_pumpChannels == null)
                {
                    return 0;
                }
                else
                {
                    return m_pumpChannels.Length;
                }
            }
        }

        /// <summary>
        /// Same slot count as Channels, for the debug channel array, which is filled in the same
        /// packed way.
        /// </summary>
        internal Int32 DebugChannels
        {
            get
            {
                if (m_debugChl == null)
                {
                    return 0;
                }
                else
                {
                    return m_debugChl.Length;
                }
            }
        }

        /// <summary>
        /// An index past the end gives null instead of throwing, and so does a slot left empty by
        /// packing. Calling this before CreateChannelItems throws NullReferenceException, because
        /// the array does not exist yet.
        /// </summary>
        internal VanquishPump_SignalChannel Channel(UInt32 index)
        {
            if (index >= 0 && index < m_pumpChannels.Length)
            {
                return m_pumpChannels[index];
            }
            else
            {
                return null;
            }
        }

        internal VanquishPump_ChannelDebug DebugChannel(UInt32 index)
        {
            if (index >= 0 && index < m_debugChl.Length)
            {
                return m_debugChl[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Holds one entry per pump block, as created by CreateServiceLevelItems. Returns null both
        /// before creation and for an out-of-range index.
        /// </summary>
        internal IVanquish_Module ServiceModulePumpBlock(UInt32 index)
        {
            if ((m_debugModulesPumpBlock != null) && (m_debugModulesPumpBlock.Length > index))
            {
                return m_debugModulesPumpBlock[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Indexed by 0-based flow unit. A slot is null when that flow unit has no flow handler.
        /// </summary>
        internal Pump4000_ModuleServiceFlowDevice ServiceModuleFlowUnit(UInt32 index)
        {
            if ((m_serviceModuleFlowDevice != null) && (m_serviceModuleFlowDevice.Length > index))
            {
                return m_serviceModuleFlowDevice[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Indexes the four relay slots directly. A relay whose config section is disabled yields
        /// null, and an index of 4 or more throws IndexOutOfRangeException.
        /// </summary>
        internal VanquishModule_Relay Relay(UInt32 index)
        {
            return m_rel[index];
        }

        /// <summary>
        /// Same slot rules as Relay: four slots, null when the input is disabled, and
        /// IndexOutOfRangeException from index 4 upward.
        /// </summary>
        internal VanquishModule_Input Input(UInt32 index)
        {
            return m_inp[index];
        }

        internal Pump4000_ModuleRearSeal RearSealModule
        {
            get { return m_backSealModule; }
        }

        internal Pump4000_ModuleHorizonLeakTest HorizonLeakTestModule
        {
            get { return m_horizonLeakTestModule; }
        }
        #endregion

        private const string _SYM_PROP_FIRMWARE = "FirmwareVersion";
        private const string _SYM_PROP_MODULE_HARDWARE_REVISION = "ModuleHardwareRevision";
        private const string _SYM_PROP_HEAD_TYPE = "HeadType";
        private const string _SYM_ALARM = "Alarm";
        private const string _SYM_MUTE_ALARM = "MuteAlarm";
        private const string _SYM_SET_FACTORY_DEFAULTS = "SetFactoryDefaults";
        private const int StatusUpdateInterval = 200;
        private Mivotor.Chromeleon.DDK.IDDK m_DDK;
        private Mivotor.Chromeleon.Symbols.IDevice m_DDKMainDevice;
        private VanquishPump_Driver m_Driver;
        /// <summary>
        /// Last alarm value the instrument reported. It is null until the first Alarm status after
        /// connect and is set back to null on Disconnect, so CheckAlarmState audits a mute only
        /// after it has actually seen the alarm at 1.
        /// </summary>
        private int? m_latestAlarmState = null;
        private LockingManager m_LockingManager;
        /// <summary>
        /// True only when every instrument bit in the main device's instrument map is remote-user
        /// locked; see AnyLockedByPropertyChanged. UpdateReadyProperties reads it only while
        /// connected.
        /// </summary>
        private bool m_OverallLockedState;
        /// <summary>
        /// Has two slots once CreateFlowHandlerItems has run: index 0 for flow unit 1, and index 1
        /// for flow unit 2 or null when the driver has a single flow unit. Most later creation
        /// steps index slot 0 without a null check.
        /// </summary>
        private IVanquishPump_FlowHandlerModule[] m_FlowHandlerModule;
        /// <summary>
        /// Indexed as [flow unit 0 or 1, solvent channel 0 to 5]. Cells for channels a flow unit
        /// does not have stay null.
        /// </summary>
        private IEluentConsumptionModule[,] m_eluentConsumption;
        private Pump4000_ModuleWasteConsumption[] m_wasteConsumption;
        private Pump4000_ModuleRearSeal m_backSealModule;
        /// <summary>
        /// Packed array: enabled pressure and motor channels fill it from index 0, and unused tail
        /// slots stay null.
        /// </summary>
        private VanquishPump_SignalChannel[] m_pumpChannels;
        private VanquishPump_ChannelDebug[] m_debugChl;
        private VanquishModule_Relay[] m_rel;
        private VanquishModule_Input[] m_inp;
        private Pump4000_ModuleDegasser m_degasserModule;
        private Pump4000_ModuleFluidicInformation[] m_FluidicInfoModule;
        private Pump4000_ModuleHorizonLeakTest m_horizonLeakTestModule;
        private IVanquish_Module[] m_debugModulesPumpBlock;
        private Pump4000_ModuleServiceFlowDevice[] m_serviceModuleFlowDevice;
        private Pump4000_ModuleServiceMainDevice m_serviceModuleMainDevice;
        private IVanquish_Module[] m_wellnessModulesPumpBlock;
        private Pump4000_ModuleWellnessFlowDevice[] m_wellnessModulesFlowUnit;
        private Pump4000_ModuleWellnessMainDevice m_wellnessModuleMainDevice;
        /// <summary>
        /// Every module registered here receives Connect, Disconnect, OnRevoked and each status
        /// response, in insertion order.
        /// </summary>
        private System.Collections.Generic.List<IVanquish_Module> m_Modules;
        /// <summary>
        /// Non-generic queue of VanquishCommPackage objects, guarded by its SyncRoot. It is null
        /// before Connect and after Disconnect, which makes every TaskSend overload drop its
        /// command.
        /// </summary>
        private System.Collections.Queue m_SendQueue;
        /// <summary>
        /// DistributeDeviceResponse scans this list in order, and the first property whose
        /// UpdateParameter accepts a response ends the scan.
        /// </summary>
        private System.Collections.Generic.List<IVanquish_Property> m_Properties;
        private IStringProperty m_prop_modelNo;
        private IIntProperty m_prop_modelVariant;
        private IIntProperty m_prop_HeadType;
        private Vanquish_PropertyString m_prop_ModuleHardwareRevision;
        private Vanquish_PropertyInt m_prop_CpuBoardRevision;
        private Vanquish_PropertyString m_prop_FpLibVersion;
        private Vanquish_PropertyString m_firmwareVersion;
        private Vanquish_PropertyString m_serialNumber;
        private Vanquish_PropertyInt m_prop_Hardware_Revision;
        private IIntProperty m_prop_ready;
        private IStringProperty m_prop_notReadyCauses;
        private Vanquish_PropertyInt m_prop_Alarm;
        private ICommand m_cmd_MuteAlarm;
        private ICommand m_cmd_SetFactoryDefaults;
        private IIntProperty m_prop_DoorLeft;
        private IIntProperty m_prop_DoorRight;
        private Vanquish_PropertyInt m_prop_LEDBar_Status;
        private KeyMonitor m_keyMonitor;

        public VanquishPump_MainDevice(VanquishPump_Driver driver)
        {
            m_Driver = driver;
        }
        /// <summary>
        /// Must run before Connect. The order of the Create calls matters. CreateFlowHandlerItems
        /// fills m_FlowHandlerModule, which the service, channel, wellness and fluidic steps index.
        /// CreateServiceLevelItems must come before CreatePredictivePerformanceItems, because the
        /// wellness flow modules subscribe to the service flow devices. CreateControlItems creates
        /// the Ready properties that any lock change updates.
        /// </summary>
        public void Create(Mivotor.Chromeleon.DDK.IDDK ddk, string deviceName)
        {
            m_Properties = new System.Collections.Generic.List<IVanquish_Property>();
            m_DDK = ddk;

            // Looks up a description keyed by the driver type's enum name, for example
            // HID_Device_PumpModule_VanquishCapillary. When that resource is missing or empty, the
            // generic pump module description is used instead.
            string DeviceName_Text = "HID_Device_PumpModule_" + m_Driver.Cfg.PumpDriverType.ToString();
            string cmDevice_Text = string.Empty;
            var rm = new System.Resources.ResourceManager("Brimerel.Vanquish.Pump.Properties.Resources", GetType().Assembly);
            if (rm != null)
            {
                cmDevice_Text = rm.GetString(DeviceName_Text);
            }
            if (string.IsNullOrEmpty(cmDevice_Text))
            {
                cmDevice_Text = Brimerel.Vanquish.Pump.Properties.Resources.HID_Device_PumpModule_Device;
            }
            m_DDKMainDevice = DDK.CreateDevice(deviceName, cmDevice_Text);

            // These subscriptions are what bring broadcasts and the single-run and batch preflight
            // phases to the handlers further down.
            m_DDKMainDevice.OnBroadcast += new BroadcastEventHandler(OnBroadcast);
            m_DDKMainDevice.OnBatchPreflightBegin += OnBatchPreflightBegin;
            m_DDKMainDevice.OnBatchPreflightEnd += OnBatchPreflightEnd;
            m_DDKMainDevice.OnPreflightBegin += OnPreflightBegin;
            m_DDKMainDevice.OnPreflightEnd += OnPreflightEnd;

            Mivotor.Chromeleon.Symbols.ITypeString type_modelNo = m_DDK.CreateString(11);
            m_prop_modelNo = m_DDKMainDevice.CreateStandardProperty(Mivotor.Chromeleon.Symbols.StandardPropertyID.Model, type_modelNo);
            // The model text comes from the MainDevice/Subtype configuration entry, and the third
            // argument is used when that entry is absent.
            string pumpModel = ((ConfigurationParser)m_Driver.Cfg).DeviceParameter("MainDevice", "Subtype", "VH-P10-A"); // "VH-P10-A";
            m_prop_modelNo.Update(pumpModel);

            Mivotor.Chromeleon.Symbols.ITypeInt type_modelVariant = m_DDK.CreateInt(0, 5);
            AddEnumerationsToSymbolType(type_modelVariant, typeof(PumpModelVariantEnums));
            m_prop_modelVariant = m_DDKMainDevice.CreateProperty("ModelVariant", Brimerel.Vanquish.Pump.Properties.Resources.HID_ModelVariant, type_modelVariant);
            m_prop_modelVariant.Update((int)m_Driver.PumpType);

            // The allowed range runs from 0 to the enum member count minus one, so the head type
            // values must be consecutive from 0. AddEnumerationsToSymbolType then attaches a name
            // to each value.
            Mivotor.Chromeleon.Symbols.ITypeInt type_HeadType = m_DDK.CreateInt(0, System.Enum.GetValues(typeof(PumpHeadTypeEnums)).Length - 1);
            AddEnumerationsToSymbolType(type_HeadType, typeof(PumpHeadTypeEnums));
            m_prop_HeadType = m_DDKMainDevice.CreateProperty(_SYM_PROP_HEAD_TYPE, Brimerel.Vanquish.Pump.Properties.Resources.HID_HeadType, type_HeadType);
            m_prop_HeadType.AuditLevel = AuditLevel.UserOperation;
            m_prop_HeadType.Update((int)m_Driver.HeadType);

            m_Modules = new System.Collections.Generic.List<IVanquish_Module>();
            m_LockingManager = new LockingManager();
            m_OverallLockedState = false;

            // The shared locking support is registered first, so it connects and sees status
            // before any other module. Its LockedBy changes, like those of each flow handler's own
            // locking support, recompute m_OverallLockedState.
            VanquishModule_LockingSupport sharedLockingSupport = new VanquishModule_LockingSupport("Shared", ((ConfigurationParser)m_Driver.Cfg).IsDemoMode);
            sharedLockingSupport.Init(m_Driver, this, m_DDKMainDevice);
            m_Modules.Add(sharedLockingSupport);
            sharedLockingSupport.ConnectToLockManager(m_LockingManager);
            sharedLockingSupport.LockedByPropertyChanged += AnyLockedByPropertyChanged;

            CreateControlItems();
            CreateFlowHandlerItems();
            CreateInfoItems();
            CreateServiceLevelItems();
            CreateChannelItems();
            CreatePredictivePerformanceItems();
            CreateRelayItems();
            CreateInputItems();
            CreateFluidicInfoModules();

        }

        /// <summary>
        /// The queue is created first so modules can enqueue commands from their own Connect. If a
        /// remote user holds the lock, the exception leaves every module unconnected and Connected
        /// false, although the new queue stays in place.
        /// </summary>
        public void Connect()
        {
            m_SendQueue = new System.Collections.Queue();

            // If locked, throw an exception (will be caught and issue an audit message)
            if (m_LockingManager.GetLockState() == LockState.RemoteUserLocked)
            {
                throw new System.Exception(Brimerel.Vanquish.Pump.Properties.Resources.Error_ModuleIsLocked);
            }

            foreach (IVanquish_Module Module in m_Modules)
            {
                if (Module != null)
                {
                    Module.Connect();
                }
            }

            // Debug channels are not in m_Modules, so they are connected here. The loop stops at
            // the first null because the enabled channels are packed at the front.
            foreach (VanquishPump_ChannelDebug cH in m_debugChl)
            {
                if (cH == null)
                {
                    break;
                }
                cH.Connect();
            }

            if (m_FlowHandlerModule != null)
            {
                // Sends only for firmware 2.x and later, or 1.59 and later. For example, "1.56.0"
                // gives major 1 and minor 56 and skips the step, while "1.59.2" or "2.0" sends.
                // While the version is still unknown both parts are null, and nothing is sent.
                if ((FirmwareMajorVersion != null) && (FirmwareMinorVersion != null) && (FirmwareMajorVersion >= 2 || FirmwareMajorVersion == 1 && FirmwareMinorVersion >= 59))
                {
                    // 8009977 Regression: Peak duplication on Base Vanquish systems (FR13.3 Pump M3.09.12 FWVersion 1.56.0)
                    // The solution to the problem was to block injections until all devices attached to a flow unit are in Ready state. (this was caused by the elution of a new gradien profile)
                    // In some cases at the transition of "Ready" state to "Not Ready" state after injection, an audit message "Ready signals not synchronous" can occur.
                    foreach (IVanquishPump_FlowHandlerModule fhm in m_FlowHandlerModule)
                    {
                        if (fhm != null)
                        {
                            // Builds a command such as Flow1.LinkID.Rx.EnableFlow from the 1-based
                            // flow index and sends the flow unit's instrument map as its value. A
                            // failure shows up only in OnSetInstrumentIDCallback.
                            string strCommand = $"Flow{ fhm.FlowIndex:d}.LinkID.Rx.EnableFlow";
                            VanquishCommPackage cmd = new VanquishCommPackage(strCommand, Convert.ToInt32(fhm.DDKDevice.InstrumentMap), OnSetInstrumentIDCallback);
                            TaskSend(cmd);
                        }
                    }
                }
            }

            // Connected is set only after every module has connected without throwing. The Ready
            // properties are then recomputed from it and the lock state.
            Connected = true;
            UpdateReadyProperties();
        }

        /// <summary>
        /// Marks the device not ready before draining, so Ready already shows the disconnect while
        /// queued commands are still going out.
        /// </summary>
        public void Disconnect()
        {
            Connected = false;
            UpdateReadyProperties();

            // Clearing the stored alarm stops the first Alarm status after a reconnect from being
            // compared against a value from the earlier session.
            m_latestAlarmState = null;

            // 8004976 Vanquish RS-232 tank flow: On scaled tank flow of 1-2%, the accuracy of the flow seem to be too low, and cannot even reach 0.005 mL/min.
            // The solution was to give the driver time to emit the last commands, because during the destruction of the driver, the queue flushed and the commands was lost. Now
            // the driver emits the queue until it is empty, but waits at most 3 seconds for the rest of the commands to be sent.
            if (m_SendQueue != null)
            {
                // Polls in 10 ms steps up to 300 times, about 3 seconds. This loop removes nothing
                // itself, because only ProcessSendQueue dequeues. Setting the queue to null
                // afterwards turns later TaskSend calls into no-ops.
                for (int seconds = 0; ((m_SendQueue.Count > 0) && (seconds < 300)); seconds++)
                {
                    System.Threading.Thread.Sleep(10);
                }
                m_SendQueue = null;
            }

            // Debug channels are disconnected before the modules, the reverse of the order Connect
            // uses.
            foreach (VanquishPump_ChannelDebug cH in m_debugChl)
            {
                if (cH == null)
                {
                    break;
                }
                cH.Disconnect();
            }

            foreach (IVanquish_Module Module in m_Modules)
            {
                if (Module != null)
                {
                    Module.Disconnect();
                }
            }

            // The LED bar property is null for the capillary driver type, which never creates it.
            if (m_prop_LEDBar_Status != null)
            {
                m_prop_LEDBar_Status.Property.Update((int)LEDBarStatus.Disabled);
            }
        }

        /// <summary>
        /// Forwards the revoked port to every registered module, skipping null entries; debug
        /// channels are not told.
        /// </summary>
        public void OnRevoked(Mivotor.Chromeleon.DDK.IPort_User port)
        {
            foreach (IVanquish_Module module in m_Modules)
            {
                if (module != null)
                {
                    module.OnRevoked(port);
                }
            }
        }

        /// <summary>
        /// Any non-success result raises the emergency-shutdown audit error. For InvalidCommand,
        /// the device's error response is parsed and written out first.
        /// </summary>
        private void OnSetInstrumentIDCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result != ECommunicationResults.Success)
            {
                if (cmd.Result == ECommunicationResults.InvalidCommand)
                {
                    ParseErrorMessage.ParseAndWriteMessage(this, cmd.Response);
                }
                m_DDKMainDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Pump.Properties.Resources.Error_CantConfigureEmergencyShutdown);
            }
        }

        /// <summary>
        /// The rear-seal module is always created, and the degasser module only when
        /// DegasserIsPresent allows it. The Ready properties are created here, so
        /// UpdateReadyProperties must not run before this method.
        /// </summary>
        internal void CreateControlItems()
        {
            m_backSealModule = new Pump4000_ModuleRearSeal(m_Driver.IsFlexPump, "RearSeal");
            if (m_backSealModule != null)
            {
                m_backSealModule.Init(m_Driver, this, DDKMainDevice);
                m_Modules.Add(m_backSealModule);
            }

            if (DegasserIsPresent())
            {
                m_degasserModule = new Pump4000_ModuleDegasser("Degasser");
                if (m_degasserModule != null)
                {
                    m_degasserModule.Init(m_Driver, this, DDKMainDevice);
                    m_Modules.Add(m_degasserModule);
                }
            }

            // Create Ready property
            CreateReadyProperties();

            // The alarm property is bound to the instrument's Alarm symbol. A matching status
            // response updates it through m_Properties, and OnAlarmOffCommandCallback clears it.
            m_prop_Alarm = new Vanquish_PropertyInt(m_Driver.DDK, DDKMainDevice, _SYM_ALARM, Brimerel.Vanquish.Pump.Properties.Resources.HID_Alarm, AuditLevel.LowLevelEventAndIO | AuditLevel.AuditOff, typeof(BoolEnums));
            if (m_prop_Alarm != null)
            {
                m_prop_Alarm.InitSymbol(this, _SYM_ALARM, true);
                m_Properties.Add(m_prop_Alarm);
            }

            // MuteAlarm and SetFactoryDefaults only enqueue a command. Their callbacks audit
            // failures, and only a successful mute updates a property.
            m_cmd_MuteAlarm = DDKMainDevice.CreateCommand(_SYM_MUTE_ALARM, Brimerel.Vanquish.Pump.Properties.Resources.HID_MuteAlarm);
            if (m_cmd_MuteAlarm != null)
            {
                m_cmd_MuteAlarm.AuditLevel = AuditLevel.LowLevelEventAndIO | AuditLevel.AuditOff;
                m_cmd_MuteAlarm.OnCommand += new CommandEventHandler(OnMuteAlarm);
            }

            m_cmd_SetFactoryDefaults = DDKMainDevice.CreateCommand(_SYM_SET_FACTORY_DEFAULTS, Brimerel.Vanquish.Pump.Properties.Resources.HID_SetFactoryDefaults);
            if (m_cmd_SetFactoryDefaults != null)
            {
                m_cmd_SetFactoryDefaults.AuditLevel = AuditLevel.UserOperation;
                m_cmd_SetFactoryDefaults.OnCommand += new CommandEventHandler(OnSetFactoryDefaults);
            }
        }

        /// <summary>
        /// Checks if a degasser is present and therefore a GDV module has to be included.
        /// </summary>
        /// <returns>If a degasser is connected then true, otherwise false.</returns>
        private bool DegasserIsPresent()
        {
            // Every variant except isocratic is treated as having a degasser, without checking the
            // registry.
            if (Driver.PumpType != PumpModelVariantEnums.Isocratic)
            {
                return true;
            }
            try
            {
                // A missing registry key makes Registry.GetValue return null, and the int cast
                // then throws. That exception, like any other, is swallowed and the method answers
                // false. A missing value yields the default 0, which is compared like any stored
                // type.
                int degasserType = (int)Microsoft.Win32.Registry.GetValue(Driver.Cfg.RegKey(), Driver.Cfg.RegValueDegasserType(), 0);
                return (degasserType != (int)VPUMP_HDegasserType.e_DummyPresent);
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Runs after CreateFlowHandlerItems, because it indexes m_FlowHandlerModule to attach each
        /// service device to its flow unit's DDK device.
        /// </summary>
        internal void CreateServiceLevelItems()
        {
            IVanquish_Module m_moduleDevelopment = new Pump4000_ModuleDevelopment();
            m_moduleDevelopment.Init(m_Driver, this, DDKMainDevice);
            m_Modules.Add(m_moduleDevelopment);

            m_serviceModuleMainDevice = new Pump4000_ModuleServiceMainDevice(m_Driver);
            if (m_serviceModuleMainDevice != null)
            {
                m_serviceModuleMainDevice.Init(m_Driver, this, DDKMainDevice);
                m_Modules.Add(m_serviceModuleMainDevice);
            }

            // Both arrays are sized from the driver's counts. A flow unit slot stays null when no
            // flow handler exists for it, which ServiceModuleFlowUnit and
            // ForcePressureUpperLimitMax tolerate.
            m_serviceModuleFlowDevice = new Pump4000_ModuleServiceFlowDevice[m_Driver.NumberOfFlowUnits];

            m_debugModulesPumpBlock = new IVanquish_Module[m_Driver.NumberOfPumpBlocks];
            for (int FlowUnitIndex = 0; FlowUnitIndex < m_Driver.NumberOfFlowUnits; FlowUnitIndex++)
            {
                if (m_FlowHandlerModule[FlowUnitIndex] != null)
                {
                    int FlowUnitIndex1Based = FlowUnitIndex + 1;
                    m_serviceModuleFlowDevice[FlowUnitIndex] = new Pump4000_ModuleServiceFlowDevice($"Flow{FlowUnitIndex1Based:d}", m_FlowHandlerModule[FlowUnitIndex].FlowHandlerType);
                    if (m_serviceModuleFlowDevice[FlowUnitIndex] != null)
                    {
                        m_serviceModuleFlowDevice[FlowUnitIndex].Init(m_Driver, this, m_FlowHandlerModule[FlowUnitIndex].DDKDevice);
                        m_Modules.Add(m_serviceModuleFlowDevice[FlowUnitIndex]);
                    }
                }
            }
            // Horizon pumps build each block with flow unit 1 fixed plus a 1-based block number;
            // other pumps pass only the block number.
            for (int BlockIndex = 0; BlockIndex < m_Driver.NumberOfPumpBlocks; BlockIndex++)
            {
                if (m_Driver.IsHorizonPump)
                {
                    m_debugModulesPumpBlock[BlockIndex] = new Pump4000_ModuleServicePumpBlock(1, BlockIndex + 1);
                }
                else
                {
                    m_debugModulesPumpBlock[BlockIndex] = new Pump4000_ModuleServicePumpBlock(BlockIndex + 1);
                }
                if (m_debugModulesPumpBlock[BlockIndex] != null)
                {
                    // Creates service device for pump block
                    if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
                    {
                        m_debugModulesPumpBlock[BlockIndex].Init(m_Driver, this, m_FlowHandlerModule[0].DDKDevice);
                    }
                    else
                    {
                        m_debugModulesPumpBlock[BlockIndex].Init(m_Driver, this, m_FlowHandlerModule[BlockIndex].DDKDevice);
                    }
                    m_Modules.Add(m_debugModulesPumpBlock[BlockIndex]);
                }
            }
        }

        /// <summary>
        /// Fills the two flow handler slots, then builds the per-channel eluent consumption modules
        /// and the per-unit waste consumption modules that depend on them.
        /// </summary>
        internal void CreateFlowHandlerItems()
        {
            m_FlowHandlerModule = new IVanquishPump_FlowHandlerModule[]
            {
                null,
                null
            };

            // With two flow units the symbols are prefixed Pump1 and Pump2; a single unit uses
            // Pump. The same prefix selects the configured instrument map below.
            string prefix = m_Driver.HasTwoFlowUnits ? "Pump1" : "Pump";

            if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
            {
                m_FlowHandlerModule[0] = new Pump4000_ModuleFlowHandlerHPG(m_Driver, prefix, 1);
            }
            else
            {
                m_FlowHandlerModule[0] = new Pump4000_ModuleFlowHandler(m_Driver, prefix, 1);
            }
            if (m_FlowHandlerModule[0] != null)
            {
                m_FlowHandlerModule[0].Init(m_Driver, this, DDKMainDevice);
                m_Modules.Add(m_FlowHandlerModule[0]);
                // A flow handler with its own locking support joins the same LockingManager, so
                // its lock changes also feed m_OverallLockedState.
                if (m_FlowHandlerModule[0].LockingSupport != null)
                {
                    m_FlowHandlerModule[0].LockingSupport.ConnectToLockManager(m_LockingManager);
                    m_FlowHandlerModule[0].LockingSupport.LockedByPropertyChanged += AnyLockedByPropertyChanged;
                }
            }

            if (m_Driver.HasTwoFlowUnits)
            {
                string prefix1 = "Pump2";
                if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
                {
                    m_FlowHandlerModule[1] = new Pump4000_ModuleFlowHandlerHPG(m_Driver, prefix1, 2);
                }
                else
                {
                    m_FlowHandlerModule[1] = new Pump4000_ModuleFlowHandler(m_Driver, prefix1, 2);
                }
                if (m_FlowHandlerModule[1] != null)
                {
                    m_FlowHandlerModule[1].Init(m_Driver, this, DDKMainDevice);
                    m_Modules.Add(m_FlowHandlerModule[1]);
                    if (m_FlowHandlerModule[1].LockingSupport != null)
                    {
                        m_FlowHandlerModule[1].LockingSupport.ConnectToLockManager(m_LockingManager);
                        m_FlowHandlerModule[1].LockingSupport.LockedByPropertyChanged += AnyLockedByPropertyChanged;
                    }
                }
            }
            // Fixed at two flow units by six solvent channels. Loops over this array must skip
            // null cells.
            m_eluentConsumption = new IEluentConsumptionModule[2, 6];
            // 8038240 VAN-30251 V04 Scouting: Eluent bottle level variance shown between flow units of same head.
            // As a work around for this issue the Share Eluent Bottles option is switched off as default.
            bool isEluentBottlesShared = Convert.ToBoolean(((ConfigurationParser)Driver.Cfg).DeviceParameter("MainDevice", "ShareEluentBottles", "false")) ? true : false;

            // With two flow units, each count is the number of component properties of that flow
            // handler. With one, flow unit 1 uses the configured solvent count for Pump, and flow
            // unit 2 stays 0, so no flow-unit-2 modules are built and no channel is ever shared.
            int numberOfChannelsFlowUnit1 = 0;
            int numberOfChannelsFlowUnit2 = 0;
            if (m_Driver.HasTwoFlowUnits)
            {
                numberOfChannelsFlowUnit1 = m_FlowHandlerModule[0].FlowHandler.ComponentProperties.Length;
                numberOfChannelsFlowUnit2 = m_FlowHandlerModule[1].FlowHandler.ComponentProperties.Length;
            }
            else
            {
                numberOfChannelsFlowUnit1 = m_Driver.Cfg.NumberOfSolvents("Pump");
            }

            // Uses the instrument map configured for this prefix. When that is 0 it falls back to
            // the DDK's map, and if that is also null the connection gets instrument 0.
            long instrumentMap = ((ConfigurationParser)m_Driver.Cfg).GetDeviceInstrumentMap(prefix);
            if (instrumentMap == 0)
            {
                if (m_DDK.InstrumentMap != null)
                {
                    instrumentMap = (long)m_DDK.InstrumentMap;
                }
            }
            SlmConnection slmConnectionUnit1 = new SlmConnection(m_Driver, (Mivotor.Chromeleon.DDK.InstrumentID)instrumentMap);
            SlmConnection slmConnectionUnit2 = null;

            // Eluent consumption evaluation modules
            for (int channelIndex = 0; channelIndex < 6; channelIndex++)
            {
                // A channel is shared only when sharing is enabled and both flow units have it.
                // Example: flow unit 1 has 4 channels, flow unit 2 has 2, and sharing is on:
                // channels 0 and 1 are shared, 2 and 3 are not.
                bool isShared = isEluentBottlesShared && channelIndex < numberOfChannelsFlowUnit1 && channelIndex < numberOfChannelsFlowUnit2;
                if (channelIndex < numberOfChannelsFlowUnit1)
                {
                    // HPG uses its own consumption module for flow unit 1, which receives only
                    // that flow handler. Flow unit 2 always gets the general module.
                    if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
                    {
                        m_eluentConsumption[0, channelIndex] = new Pump4000_ModuleHPGEluentConsumption(m_FlowHandlerModule[0], channelIndex, slmConnectionUnit1);
                    }
                    else
                    {
                        m_eluentConsumption[0, channelIndex] = new Pump4000_ModuleEluentConsumption(m_FlowHandlerModule, channelIndex, 0, isShared, slmConnectionUnit1);
                    }
                    if (m_eluentConsumption[0, channelIndex] != null)
                    {
                        (m_eluentConsumption[0, channelIndex] as IVanquish_Module).Init(m_Driver, this, m_FlowHandlerModule[0].DDKDevice);
                        m_Modules.Add(m_eluentConsumption[0, channelIndex] as IVanquish_Module);
                    }
                }
                if (channelIndex < numberOfChannelsFlowUnit2)
                {
                    // The flow-unit-2 connection is created once, at the first channel flow unit 2
                    // has. It is separate only when flow unit 2 reports a non-zero instrument
                    // different from flow unit 1's; otherwise flow unit 1's connection is reused.
                    if (slmConnectionUnit2 == null)
                    {
                        // If the second flow unit has been created and has an instrument ID, and it's a different instrument, use that
                        if ((m_FlowHandlerModule[1] != null) && (m_FlowHandlerModule[1].Instrument != 0) && (m_FlowHandlerModule[0].Instrument != m_FlowHandlerModule[1].Instrument))
                        {
                            slmConnectionUnit2 = new SlmConnection(m_Driver, m_FlowHandlerModule[1].Instrument);
                        }
                        else
                        {
                            slmConnectionUnit2 = slmConnectionUnit1;
                        }
                    }
                    m_eluentConsumption[1, channelIndex] = new Pump4000_ModuleEluentConsumption(m_FlowHandlerModule, channelIndex, 1, isShared, slmConnectionUnit2);
                    if (m_eluentConsumption[1, channelIndex] != null)
                    {
                        (m_eluentConsumption[1, channelIndex] as IVanquish_Module).Init(m_Driver, this, m_FlowHandlerModule[1].DDKDevice);
                        m_Modules.Add(m_eluentConsumption[1, channelIndex] as IVanquish_Module);
                    }
                }
            }

            // 8046769 VAN-30251 Chr50 SCR: Eluent consumption and waste - split out multiple pump flow units.
            // The Waste and eluent consumption for the base systems - isocratic and binary - have been split into seperate quantities
            // and seperate wellness functions for flow unit 1 and 2.
            // In fluent consumption, pump unit 1 calculates the lowering of the levels for the eluent bottles, and pump unit 2 does it for the waste bottles.
            bool isWasteBottlesShared = Convert.ToBoolean(((ConfigurationParser)Driver.Cfg).DeviceParameter("MainDevice", "ShareWasteBottles", "true")) ? true : false;
            // A waste module is built only for a flow unit that exists and has at least one
            // component. Both units use flow unit 1's connection.
            m_wasteConsumption = new Pump4000_ModuleWasteConsumption[2];
            for (int unitIndex = 0; unitIndex < 2; unitIndex++)
            {
                if (m_FlowHandlerModule[unitIndex] != null && m_FlowHandlerModule[unitIndex].FlowHandler.ComponentProperties.Length > 0)
                {
                    m_wasteConsumption[unitIndex] = new Pump4000_ModuleWasteConsumption(m_FlowHandlerModule, unitIndex, isWasteBottlesShared, slmConnectionUnit1);
                    if (m_wasteConsumption[unitIndex] != null)
                    {
                        m_wasteConsumption[unitIndex].Init(m_Driver, this, m_FlowHandlerModule[unitIndex].DDKDevice);
                        m_Modules.Add(m_wasteConsumption[unitIndex]);
                    }
                }
            }

        }

        /// <summary>
        /// Each Vanquish property is bound to a firmware symbol name through InitSymbol and added
        /// to m_Properties, which is how status responses reach it.
        /// </summary>
        internal void CreateInfoItems()
        {
            m_firmwareVersion = new Vanquish_PropertyString(m_DDK, DDKMainDevice, _SYM_PROP_FIRMWARE, Brimerel.Vanquish.Pump.Properties.Resources.HID_FirmwareVersion, AuditLevel.UserOperation, 9);
            if (m_firmwareVersion != null)
            {
                m_firmwareVersion.InitSymbol(this, "FWVersion", true);
                m_Properties.Add(m_firmwareVersion);
            }

            Mivotor.Chromeleon.Symbols.ITypeString type_SN = m_DDK.CreateString(16);
            m_serialNumber = new Vanquish_PropertyString(DDKMainDevice.CreateStandardProperty(Mivotor.Chromeleon.Symbols.StandardPropertyID.SerialNumber, type_SN));
            if (m_serialNumber != null)
            {
                m_serialNumber.Property.AuditLevel = AuditLevel.UserOperation;
                m_serialNumber.InitSymbol(this, "Serial", true);
                m_Properties.Add(m_serialNumber);
            }

            m_prop_Hardware_Revision = new Vanquish_PropertyInt(DDK, m_DDKMainDevice, "HardwareRevision", Brimerel.Vanquish.Pump.Properties.Resources.hidHardwareRevision,
                AuditLevel.ProfileModified, 0, 7);
            m_prop_Hardware_Revision.InitSymbol(this, "HardwareRevision", true);
            m_Properties.Add(m_prop_Hardware_Revision);

            m_prop_ModuleHardwareRevision = new Vanquish_PropertyString(m_DDK, DDKMainDevice, _SYM_PROP_MODULE_HARDWARE_REVISION, Brimerel.Vanquish.Pump.Properties.Resources.HID_ModuleHardwareRevision, AuditLevel.UserOperation, 12);
            if (m_prop_ModuleHardwareRevision != null)
            {
                m_prop_ModuleHardwareRevision.InitSymbol(this, "ModuleRevision", true);
                m_Properties.Add(m_prop_ModuleHardwareRevision);
                // Shows NotAvailable until the instrument reports a value for the ModuleRevision
                // symbol. The FpLib version below works the same way.
                m_prop_ModuleHardwareRevision.Property.Update("NotAvailable");
            }

            m_prop_CpuBoardRevision = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "CpuBoardRevision", Brimerel.Vanquish.Pump.Properties.Resources.HID_CpuBoardRevision,
                AuditLevel.ProfileModified, 0, 15);
            m_prop_CpuBoardRevision.InitSymbol(this, "CpuBoardRevision", true);
            m_Properties.Add(m_prop_CpuBoardRevision);

            m_prop_FpLibVersion = new Vanquish_PropertyString(m_DDK, DDKMainDevice, "FpLibVersion", Brimerel.Vanquish.Pump.Properties.Resources.HID_FpLibVersion, AuditLevel.ProfileModified, 12);
            m_prop_FpLibVersion.InitSymbol(this, "FpLibVersion", true);
            m_Properties.Add(m_prop_FpLibVersion);
            m_prop_FpLibVersion.Property.Update("NotAvailable");

            // Door info
            m_prop_DoorLeft = CmHelpers.PropertyHelpers.CreateIntProperty(m_DDK, m_DDKMainDevice, "DoorLeft", Brimerel.Vanquish.Pump.Properties.Resources.HID_PumpDoor, AuditLevel.LowLevelEvent, typeof(PumpDoorStatus), false);
            // Both door properties are updated only by UpdateDoorStatus, which decodes one Door
            // status value into the two flags.
            m_prop_DoorRight = CmHelpers.PropertyHelpers.CreateIntProperty(m_DDK, m_DDKMainDevice, "DoorRight", Brimerel.Vanquish.Pump.Properties.Resources.HID_PumpDoor, AuditLevel.LowLevelEvent, typeof(PumpDoorStatus), false);

            // The capillary driver type gets no LED bar property, so Disconnect and other users
            // check it for null.
            if (m_Driver.Cfg.PumpDriverType != VPUMP_DriverTypes.VanquishCapillary)
            {
                m_prop_LEDBar_Status = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "LEDBar_Status", Brimerel.Vanquish.Pump.Properties.Resources.HID_LEDBarStatus, AuditLevel.UserOperation, typeof(LEDBarStatus));
                if (m_prop_LEDBar_Status != null)
                {
                    m_prop_LEDBar_Status.InitSymbol(this, "LedBar.Status", true);
                    m_Properties.Add(m_prop_LEDBar_Status);
                }
            }

            // Only a local variable. After this point it is reachable only through m_Properties.
            Vanquish_PropertyInt m_prop_BuzzerVolume = new Vanquish_PropertyInt(m_DDK, DDKMainDevice, "BuzzerVolume", Brimerel.Vanquish.Pump.Properties.Resources.HID_BuzzerVolume, AuditLevel.UserOperation, typeof(BuzzerVolumeSteps));
            m_prop_BuzzerVolume.InitSymbol(this, "Buzzer.Volume", false);
            m_Properties.Add(m_prop_BuzzerVolume);

            // PAD
            m_keyMonitor = new KeyMonitor(DDKMainDevice);
            // The key monitor asks this class for display names by key index and receives every
            // status response at the end of DistributeDeviceResponse.
            m_keyMonitor.OnGetKeyNameFromIndex += keyMon_OnGetKeyNameFromIndex;
        }

        /// <summary>
        /// Depends on CreateFlowHandlerItems and CreateServiceLevelItems. It reads the flow
        /// handlers for device placement and the service flow devices for event subscription.
        /// </summary>
        internal void CreatePredictivePerformanceItems()
        {
            m_wellnessModuleMainDevice = new Pump4000_ModuleWellnessMainDevice();
            if (m_wellnessModuleMainDevice != null)
            {
                m_wellnessModuleMainDevice.Init(m_Driver, this, DDKMainDevice);
                m_Modules.Add(m_wellnessModuleMainDevice);
            }

            m_wellnessModulesFlowUnit = new Pump4000_ModuleWellnessFlowDevice[m_Driver.NumberOfFlowUnits];
            for (int FlowUnitIndex = 0; FlowUnitIndex < m_Driver.NumberOfFlowUnits; FlowUnitIndex++)
            {
                if (m_FlowHandlerModule[FlowUnitIndex] != null)
                {
                    int FlowUnitIndex1Based = FlowUnitIndex + 1;
                    m_wellnessModulesFlowUnit[FlowUnitIndex] = new Pump4000_ModuleWellnessFlowDevice(FlowUnitIndex1Based, m_FlowHandlerModule[FlowUnitIndex].FlowHandlerType);
                    if (m_wellnessModulesFlowUnit[FlowUnitIndex] != null)
                    {
                        m_wellnessModulesFlowUnit[FlowUnitIndex].Init(m_Driver, this, m_FlowHandlerModule[FlowUnitIndex].DDKDevice);
                        m_Modules.Add(m_wellnessModulesFlowUnit[FlowUnitIndex]);

                        // Wires the service flow device's valve-reset event to the wellness module
                        // of the same flow unit, so each unit's wellness data responds only to its
                        // own reset.
                        if (m_serviceModuleFlowDevice[FlowUnitIndex]!=null)
                        {
                            // Suscibe to cleared proportioning after a flush
                            m_serviceModuleFlowDevice[FlowUnitIndex].OnResetProportioningValves += m_wellnessModulesFlowUnit[FlowUnitIndex].OnResetPropValves;
                        }
                    }
                }
            }

            m_wellnessModulesPumpBlock = new IVanquish_Module[m_Driver.NumberOfPumpBlocks];
            for (int BlockIndex = 0; BlockIndex < m_Driver.NumberOfPumpBlocks; BlockIndex++)
            {
                if (m_Driver.IsHorizonPump)
                {
                    m_wellnessModulesPumpBlock[BlockIndex] = new Pump4000_ModuleWellnessPumpBlock(1, BlockIndex + 1);
                }
                else
                {
                    m_wellnessModulesPumpBlock[BlockIndex] = new Pump4000_ModuleWellnessPumpBlock(BlockIndex + 1);
                }
                if (m_wellnessModulesPumpBlock[BlockIndex] != null)
                {
                    // Creates wellness device for pump block
                    if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
                    {
                        m_wellnessModulesPumpBlock[BlockIndex].Init(m_Driver, this, m_FlowHandlerModule[0].DDKDevice);
                    }
                    else
                    {
                        m_wellnessModulesPumpBlock[BlockIndex].Init(m_Driver, this, m_FlowHandlerModule[BlockIndex].DDKDevice);
                    }
                    m_Modules.Add(m_wellnessModulesPumpBlock[BlockIndex]);
                }
            }

            // The low pressure leak test module only supported on Horizon and only from firmware >= 1.31
            // diagnostic device of flow mngr isn't null only in combination with supported firmware version
            if (m_Driver.IsHorizonPump && m_FlowHandlerModule[0].DiagnosticsDDKDevice != null)
            {
                // Not added to m_Modules, so it gets no Connect, Disconnect or status calls from
                // this class. It receives only the data packages forwarded by
                // DistributeDataPackage.
                m_horizonLeakTestModule = new Pump4000_ModuleHorizonLeakTest(m_FlowHandlerModule[0]);
                if (m_horizonLeakTestModule != null)
                {
                    m_horizonLeakTestModule.Init(m_Driver, this, m_FlowHandlerModule[0].DiagnosticsDDKDevice);
                }
            }
        }

        /// <summary>
        /// Needs m_FlowHandlerModule, because each channel is attached to the flow unit named by
        /// ChannelAttachedFlowUnit for its config section.
        /// </summary>
        internal void CreateChannelItems()
        {
            // Signal channels
            m_pumpChannels = new VanquishPump_SignalChannel[((ConfigurationParser)m_Driver.Cfg).NumberOfChannels(m_Driver.PumpType.ToString())];
            int index = 0;
            for (uint channel = 0; channel != m_pumpChannels.Length; channel++)
            {
                // Channel n checks the sections pressure_n and then motor_n, for example
                // pressure_1 and motor_1 when channel is 0. Each enabled section takes the next
                // free slot, so index can lag behind channel.
                string configSectionName = "pressure_" + (channel + (uint)1).ToString();
                if (((ConfigurationParser)Driver.Cfg).ChannelEnabled(configSectionName) == true)
                {
                    m_pumpChannels[index] = new VanquishPump_SignalChannel(configSectionName, m_FlowHandlerModule[m_Driver.Cfg.ChannelAttachedFlowUnit(configSectionName)].FlowUnitInternalName);
                    if (m_pumpChannels[index] != null)
                    {
                        m_pumpChannels[index].Init(m_Driver, this, m_FlowHandlerModule[m_Driver.Cfg.ChannelAttachedFlowUnit(configSectionName)].DDKDevice);
                        m_Modules.Add(m_pumpChannels[index]);
                        index++;
                    }
                }
                configSectionName = "motor_" + (channel + (uint)1).ToString();
                if (((ConfigurationParser)Driver.Cfg).ChannelEnabled(configSectionName) == true)
                {
                    m_pumpChannels[index] = new VanquishPump_SignalChannel(configSectionName, m_FlowHandlerModule[m_Driver.Cfg.ChannelAttachedFlowUnit(configSectionName)].FlowUnitInternalName);
                    if (m_pumpChannels[index] != null)
                    {
                        m_pumpChannels[index].Init(m_Driver, this, m_FlowHandlerModule[m_Driver.Cfg.ChannelAttachedFlowUnit(configSectionName)].DDKDevice);
                        m_Modules.Add(m_pumpChannels[index]);
                        index++;
                    }
                }
            }

            // Debug channels
            m_debugChl = new VanquishPump_ChannelDebug[((ConfigurationParser)m_Driver.Cfg).NumberOfDebugChannels];
            int index1 = 0;
            // For each debug slot, flow unit 1's instrument map is chosen when there is one flow
            // unit, when the 0-based channel is even (debug_1, debug_3, …), or when slot 1 is
            // null. Otherwise flow unit 2's map is used. Example with two flow units: channel 1,
            // which is debug_2, takes flow unit 2's map.
            for (uint channel = 0; channel != m_debugChl.Length; channel++)
            {
                // new in RQ Vanquish  VH-P10, VF-P10  2.00.02 / VH-P10-A, VF-P10-A  2.00.02 / VDCM-51 (P) #8074119 Debug channel MS1&MS2 is not linked to any Vanquish device:
                // Checks if the first (1-2) debug channels are assigned to a pump unit, instead of previous hard coded instrument map = 1
                long instrumentMap = m_Driver.NumberOfFlowUnits == 1 || channel % 2 == 0 || m_FlowHandlerModule[1] == null ? m_FlowHandlerModule[0].DDKDevice.InstrumentMap : m_FlowHandlerModule[1].DDKDevice.InstrumentMap;
                string configSectionName = "debug_" + (channel + (uint)1).ToString();
                if (((ConfigurationParser)Driver.Cfg).ChannelEnabled(configSectionName) == true)
                {
                    // Debug channels sit on the main device and stay out of m_Modules. They are
                    // connected, disconnected and fed status by their own loops.
                    m_debugChl[index1] = new VanquishPump_ChannelDebug(Driver.Cfg, configSectionName, instrumentMap);
                    if (m_debugChl[index1] != null)
                    {
                        m_debugChl[index1].Init(m_Driver, this, m_DDKMainDevice);
                        index1++;
                    }
                }
            }
        }

        /// <summary>
        /// Config sections pump_input_1 to pump_input_4 correspond to slots 0 to 3. The driver's
        /// input port is fetched with the 0-based index, and the module receives the 1-based
        /// number.
        /// </summary>
        internal void CreateInputItems()
        {
            m_inp = new VanquishModule_Input[4];
            for (uint inputsIndex = 0; inputsIndex != m_inp.Length; inputsIndex++)
            {
                string configSectionName = "pump_input_" + (inputsIndex + (uint)1).ToString();
                bool bInputEnabled = ((ConfigurationParser)Driver.Cfg).InputEnabled(configSectionName);
                if (bInputEnabled)
                {
                    Mivotor.Chromeleon.DDK.IInputPort_Provider inputUART = m_Driver.GetInputPort(inputsIndex);
                    m_inp[inputsIndex] = new VanquishModule_Input(inputUART,
                                                           (int)inputsIndex + 1,
                                                           ((ConfigurationParser)Driver.Cfg).InputName(configSectionName));
                    if (m_inp[inputsIndex] != null)
                    {
                        m_inp[inputsIndex].Init(Driver, this, DDKMainDevice);
                        m_Modules.Add(m_inp[inputsIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Config sections pump_relay_1 to pump_relay_4 correspond to slots 0 to 3. Each relay
        /// receives its 1-based number, configured name and I/O index, and disabled relays leave
        /// their slot null.
        /// </summary>
        internal void CreateRelayItems()
        {
            m_rel = new VanquishModule_Relay[4];
            for (uint iRel = 0; iRel != m_rel.Length; iRel++)
            {
                string configSectionName = "pump_relay_" + (iRel + (uint)1).ToString();
                bool bRelayEnabled = ((ConfigurationParser)Driver.Cfg).RelayEnabled(configSectionName);
                if (bRelayEnabled)
                {
                    m_rel[iRel] = new VanquishModule_Relay((int)iRel + 1,
                                                           ((ConfigurationParser)Driver.Cfg).RelayName(configSectionName),
                                                           ((ConfigurationParser)Driver.Cfg).IOIndex(configSectionName));
                    if (m_rel[iRel] != null)
                    {
                        m_rel[iRel].Init(Driver, this, DDKMainDevice);
                        m_Modules.Add(m_rel[iRel]);
                    }
                }
            }
        }

        /// <summary>
        /// Flow unit 1's module is created unconditionally. It reads m_FlowHandlerModule[0] without
        /// a null check, so CreateFlowHandlerItems must already have run.
        /// </summary>
        internal void CreateFluidicInfoModules()
        {
            m_FluidicInfoModule = new Pump4000_ModuleFluidicInformation[2];
            m_FluidicInfoModule[0] = new Pump4000_ModuleFluidicInformation(1, ((ConfigurationParser)m_Driver.Cfg).IsDemoMode);
            m_FluidicInfoModule[0].Init(m_Driver, this, m_FlowHandlerModule[0].DDKDevice);
            m_Modules.Add(m_FluidicInfoModule[0]);
            if (m_Driver.HasTwoFlowUnits)
            {
                m_FluidicInfoModule[1] = new Pump4000_ModuleFluidicInformation(2, ((ConfigurationParser)m_Driver.Cfg).IsDemoMode);
                m_FluidicInfoModule[1].Init(m_Driver, this, m_FlowHandlerModule[1].DDKDevice);
                m_Modules.Add(m_FluidicInfoModule[1]);
            }
        }

        /// <summary>
        /// Routing order is debug channels first, then unsolicited flow or gradient messages for a
        /// flow unit, which end processing. After that come the first matching property, every
        /// module, the doors, the alarm and the keypad.
        /// </summary>
        internal void DistributeDeviceResponse(VanquishCommPackage package)
        {
            foreach (VanquishPump_ChannelDebug cH in m_debugChl)
            {
                if (cH == null)
                {
                    break;
                }
                cH.OnStatusChange(package);
            }

            // For index 0 the prefix is ~Flow1, so an unsolicited "~Flow1.Grad…" goes to flow
            // handler 0 and the eluent modules, and an unsolicited "~Flow2.Flow…" goes to flow
            // handler 1 only.
            for (int index = 0; index < 2; index++)
            {
                string strCompareString = string.Format(@"~Flow{0:d}", (index + 1));
                if ((m_FlowHandlerModule[index] != null) && (package != null) && (package.IsUnsolicited == true))
                {
                    if ((package.Response.StartsWith(strCompareString + ".Flow")) || (package.Response.StartsWith(strCompareString + ".Grad")))
                    {
                        m_FlowHandlerModule[index].OnStatusChange(package);
                        // For RQ Vanquish B VH-P20, VF-P20 2.00.02 / VH-P20-A, VF-P20-A 2.00.02 / VDCM-51 (P) #9000563 Waste and eluent consumption ResourceException:
                        // Subscribing was removed because it caused an EDM bug on binary system. Instead of, the Vanquish_ModuleEluentConsumption is a child class of
                        // the Vanquish_ModuleFlowHandler.IGradientTableClient, similar as in Vanquish_ModuleConsumptionBase and for the Z-Series as well
                        if (package.Response.StartsWith(strCompareString + ".Grad"))
                        {
                            // Every eluent consumption cell is offered each gradient message, from
                            // both flow units; null cells are skipped.
                            foreach (IVanquish_Module iM in m_eluentConsumption)
                            {
                                if (iM != null)
                                {
                                    iM.OnStatusChange(package);
                                }
                            }
                        }
                        // Returning here means properties, modules, doors, alarm and keypad never
                        // see flow or gradient messages that a flow handler has consumed.
                        return;
                    }
                }
            }
            foreach (IVanquish_Property iP in m_Properties)
            {
                if ((iP != null) && iP.UpdateParameter(package))
                {
                    break;   // Property updated, do not look for any more properties.
                }
            }

            // Unlike the property scan, every module is offered the same package, whether or not
            // an earlier one handled it.
            foreach (IVanquish_Module iM in m_Modules)
            {
                if (iM != null)
                {
                    iM.OnStatusChange(package);
                }
            }

            UpdateDoorStatus(package);

            CheckAlarmState(package);

            if (m_keyMonitor != null)
            {
                m_keyMonitor.OnStatusChange(package);
            }
        }

        /// <summary>
        /// The package layout read here is a 4-character channel ID, integers read at offsets 4, 8
        /// and 12, and Base64 data from offset 16 to the end. Packages of 16 characters or fewer
        /// are only logged.
        /// </summary>
        internal void DistributeDataPackage(VanquishCommPackage package)
        {
            string strDataPackage = new string(package.DataPackage);
            m_Driver.DumpWithSource("Main", "DataPackage: '{0}'", strDataPackage.TrimEnd('\n'));
            if (package.DataPackage.Length > 16)
            {
                int? iColumn_pos = VanquishUtilities.ConvertToInteger(package.DataPackage, 4);
                int? iPacketSize = VanquishUtilities.ConvertToInteger(package.DataPackage, 8);
                int? iPacketData = VanquishUtilities.ConvertToInteger(package.DataPackage, 12);
                string strChannelId = new string(package.DataPackage, 0, 4);
                byte[] bBuffer = System.Convert.FromBase64CharArray(package.DataPackage, 16, package.DataPackage.Length - 16);
                // The first channel whose ChannelID starts with the 4-character ID gets the data,
                // and the search ends there. A match with unparsable header integers consumes the
                // package without delivering it.
                for (uint channel = 0; channel != m_pumpChannels.Length; channel++)
                {
                    if (Channel(channel) != null)
                    {
                        if ((Channel(channel).ChannelID != null) && (Channel(channel).ChannelID.StartsWith(strChannelId)))
                        {
                            if ((iColumn_pos != null) && (iPacketSize != null) && (iPacketData != null))
                            {
                                Channel(channel).OnDataPackageReceived((int)iColumn_pos, (int)iPacketSize, (int)iPacketData, bBuffer);
                            }
                            break;
                        }
                    }
                }
                // Runs for every package longer than 16 characters, even one already delivered to
                // a signal channel. The leak test module is present only on Horizon pumps with
                // diagnostics support.
                m_horizonLeakTestModule?.OnDataPackageReceived(strChannelId, (int)iColumn_pos, (int)iPacketSize, (int)iPacketData, bBuffer);
            }
        }

        /// <summary>
        /// Maps a source name to a DDK device: Flow1 and Flow2 give the flow handlers' devices, and
        /// Flow1.Blk1 or Flow1.Blk2, with or without Drv1 or Drv2, gives the matching wellness pump
        /// block. Any other name, any exception such as a missing slot, or a null result gives the
        /// main device.
        /// </summary>
        internal Mivotor.Chromeleon.Symbols.IDevice DeviceModules(string source)
        {
            Mivotor.Chromeleon.Symbols.IDevice device = null;

            try
            {
                switch (source)
                {
                    case "Flow1": device = m_FlowHandlerModule[0].DDKDevice; break;
                    case "Flow2": device = m_FlowHandlerModule[1].DDKDevice; break;
                    case "Flow1.Blk1":
                    case "Flow1.Blk1.Drv1":
                    case "Flow1.Blk1.Drv2": device = m_wellnessModulesPumpBlock[0].DDKDevice; break;
                    case "Flow1.Blk2":
                    case "Flow1.Blk2.Drv1":
                    case "Flow1.Blk2.Drv2": device = m_wellnessModulesPumpBlock[1].DDKDevice; break;
                    default: device = m_DDKMainDevice; break;
                }
            }
            catch
            {
                device = m_DDKMainDevice;
            }

            if (device == null)
            {
                device = m_DDKMainDevice;
            }
            return device;
        }

        /// <summary>
        /// Muting is implemented as writing 0 to the Alarm symbol. The property is cleared only
        /// after the instrument confirms success.
        /// </summary>
        private void OnMuteAlarm(CommandEventArgs args)
        {
            TaskSend(new VanquishCommPackage(_SYM_ALARM, 0, OnAlarmOffCommandCallback));
        }

        private void OnAlarmOffCommandCallback(VanquishCommPackage package)
        {
            if (package.Result != ECommunicationResults.Success)
            {
                m_DDKMainDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Pump.Properties.Resources.ERR_AlarmOffCommandFailed);
                ParseErrorMessage.ParseAndWriteMessage(this, package.Response);
                return;
            }
            m_prop_Alarm.Property.Update(0);
        }

        /// <summary>
        /// Sends the SetFactoryDefaults command. Nothing is updated locally afterwards; the
        /// callback only reports failure.
        /// </summary>
        private void OnSetFactoryDefaults(CommandEventArgs args)
        {
            TaskSend(new VanquishCommPackage(_SYM_SET_FACTORY_DEFAULTS, OnSetFactoryDefaultsCallback));
        }

        private void OnSetFactoryDefaultsCallback(VanquishCommPackage package)
        {
            if (package.Result != ECommunicationResults.Success)
            {
                m_DDKMainDevice.AuditMessage(AuditLevel.Error, Brimerel.Vanquish.Pump.Properties.Resources.ERR_SetFactoryDefaults);
                ParseErrorMessage.ParseAndWriteMessage(this, package.Response);
            }
        }

        /// <summary>
        /// Uses bit value 2 for the left door and 1 for the right. Example: left was open and the
        /// new value is 3, so the right door has just opened and the opened message is audited. If
        /// one door opens while the other closes in the same update, only the opened message is
        /// written.
        /// </summary>
        private void UpdateDoorStatus(VanquishCommPackage package)
        {
            if (package.IsStatusFromProperty("Door"))
            {
                bool wasLeftOpen = (m_prop_DoorLeft.Value != null) && (m_prop_DoorLeft.Value == 1);
                bool wasRightOpen = (m_prop_DoorRight.Value != null) && (m_prop_DoorRight.Value == 1);
                int? doorState = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                if (doorState != null)
                {
                    bool isLeftOpen = (doorState.Value & 2) > 0;
                    bool isRightOpen = (doorState.Value & 1) > 0;
                    m_prop_DoorLeft.Update(isLeftOpen ? 1 : 0);
                    m_prop_DoorRight.Update(isRightOpen ? 1 : 0);
                    if ((isLeftOpen && !wasLeftOpen) || (isRightOpen && !wasRightOpen))
                    {
                        m_DDKMainDevice.AuditMessage(AuditLevel.Message, Brimerel.Vanquish.Pump.Properties.Resources.Message_DoorOpened);
                        return;
                    }
                    if ((!isLeftOpen && wasLeftOpen) || (!isRightOpen && wasRightOpen))
                    {
                        m_DDKMainDevice.AuditMessage(AuditLevel.Message, Brimerel.Vanquish.Pump.Properties.Resources.Message_DoorClosed);
                    }
                }
            }
        }

        /// <summary>
        /// Audits a mute only on a seen transition from 1 to 0. The first report after connect only
        /// records the value, so it never produces the message.
        /// </summary>
        private void CheckAlarmState(VanquishCommPackage package)
        {
            if (package.IsStatusFromProperty(_SYM_ALARM))
            {
                int? alarmState = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                if (alarmState != null)
                {
                    if ((alarmState == 0) && (m_latestAlarmState != null) && (m_latestAlarmState == 1))
                    {
                        m_DDKMainDevice.AuditMessage(AuditLevel.Message, Brimerel.Vanquish.Pump.Properties.Resources.Message_AlarmMuted);
                    }
                    m_latestAlarmState = alarmState;
                }
            }
        }

        public Mivotor.Chromeleon.Symbols.IDevice DDKMainDevice
        {
            get { return m_DDKMainDevice; }
        }

        /// <summary>
        /// Part of the communication link interface; it follows the same mapping and fallbacks as
        /// DeviceModules.
        /// </summary>
        public Mivotor.Chromeleon.Symbols.IDevice GetDeviceFromSource(string source)
        {
            return DeviceModules(source);
        }

        /// <summary>
        /// Only the four drive sources of flow unit 1's two pump blocks get a label, Drive 1 or
        /// Drive 2. Every other source gets an empty string.
        /// </summary>
        public string GetPrefixFromSource(string source)
        {
            string description = "";

            try
            {
                switch (source)
                {
                    case "Flow1.Blk1.Drv1": description = Brimerel.Vanquish.Pump.Properties.Resources.HID_Drive1; break;
                    case "Flow1.Blk2.Drv1": description = Brimerel.Vanquish.Pump.Properties.Resources.HID_Drive1; break;
                    case "Flow1.Blk1.Drv2": description = Brimerel.Vanquish.Pump.Properties.Resources.HID_Drive2; break;
                    case "Flow1.Blk2.Drv2": description = Brimerel.Vanquish.Pump.Properties.Resources.HID_Drive2; break;
                    default: description = ""; break;
                }
            }
            catch
            {
                description = "";
            }

            return description;
        }

        public System.Resources.ResourceManager FirmwareErrorList
        {
            get { return m_Driver.ErrorCodesManager; }
        }

        /// <summary>
        /// All four overloads enqueue under the SyncRoot shared with ProcessSendQueue. They
        /// silently drop the command while no queue exists, that is before Connect or after
        /// Disconnect.
        /// </summary>
        public void TaskSend(string id)
        {
            if (m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(new VanquishCommPackage(id));
                }
            }
        }

        public void TaskSend(string id, int value)
        {
            if (m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(new VanquishCommPackage(id, value));
                }
            }
        }

        public void TaskSend(string id, string value)
        {
            if (m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(new VanquishCommPackage(id, value));
                }
            }
        }

        public void TaskSend(VanquishCommPackage cmd)
        {
            if (cmd != null && m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(cmd);
                }
            }
        }

        #region Formatters

        /// <summary>
        /// Unwraps an integer set-property value and throws ArgumentException when the expression
        /// left it undefined.
        /// </summary>
        private static int Int32FromIntEventArgs(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs args = e as SetIntPropertyEventArgs;
            if (!args.NewValue.HasValue)
            {
                throw new System.ArgumentException(Brimerel.Vanquish.Pump.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }

            return ((int)args.NewValue);
        }

        private static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
        {
            SetDoublePropertyEventArgs args = e as SetDoublePropertyEventArgs;
            if (!args.NewValue.HasValue)
            {
                throw new System.ArgumentException(Brimerel.Vanquish.Pump.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }

            return ((double)args.NewValue);
        }

        /// <summary>
        /// Rounds half away from zero to the given decimals, scales by 10 to the power of decimals,
        /// and casts, which truncates toward zero. Example: 1.25 with 1 decimal rounds to 1.3,
        /// scales to 13.0 and returns 13.
        /// </summary>
        private static int Int32FromDoubleEventArgs(SetPropertyEventArgs e, int decimals)
        {
            SetDoublePropertyEventArgs args = e as SetDoublePropertyEventArgs;
            if (!args.NewValue.HasValue)
            {
                throw new System.ArgumentException(Brimerel.Vanquish.Pump.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }

            double value = ((double)args.NewValue);

            // Round to number of decimals.
            value = System.Math.Round(value, decimals, System.MidpointRounding.AwayFromZero);
            // Convert to int
            value *= (System.Math.Pow(10.0, (double)decimals));

            return ((int)value);
        }

        #endregion

        #region Vanquish_Module Members
        /// <summary>
        /// Acquisition start and completion are forwarded as Sample.Start and Sample.End, except
        /// for the capillary driver type. Other broadcasts are ignored.
        /// </summary>
        internal void OnBroadcast(BroadcastEventArgs args)
        {
            switch (args.Broadcast)
            {
                case Broadcast.AcquisitionStart:
                    {
                        if (m_Driver.Cfg.PumpDriverType != VPUMP_DriverTypes.VanquishCapillary)
                        {
                            TaskSend("Sample.Start");
                        }
                        break;
                    }
                case Broadcast.AcquisitionComplete:
                    {
                        if (m_Driver.Cfg.PumpDriverType != VPUMP_DriverTypes.VanquishCapillary)
                        {
                            TaskSend("Sample.End");
                        }
                        break;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Attaches a run context matching the variant to each preflight. For non-HPG pumps it is
        /// sized by flow unit 1's component count.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
            {
                CmHelpers.HPGFlowHandlerRunContext ctx = new CmHelpers.HPGFlowHandlerRunContext(2, 3);
                args.RunContext.CustomData = ctx;
            }
            else
            {
                CmHelpers.FlowHandlerRunContext ctx = new CmHelpers.FlowHandlerRunContext(m_FlowHandlerModule[0].FlowHandler.ComponentProperties.Length);
                args.RunContext.CustomData = ctx;
            }
        }

        /// <summary>
        /// The firmware-download warning applies only to manual ready checks. The device list then
        /// holds the main, service and wellness devices plus each created relay's device, and is
        /// checked against other instruments.
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            if ((args.RunContext.IsReadyCheck == true) && m_Driver.DownloadingFirmware && args.RunContext.IsManual)
            {
                m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Brimerel.Vanquish.Pump.Properties.Resources.Err_ExecuteCommand_DownloadFirmware);
            }

            System.Collections.Generic.List<IDevice> devices = new System.Collections.Generic.List<IDevice>
            {
                m_DDKMainDevice,
                m_serviceModuleMainDevice.DDKDevice,
                m_wellnessModuleMainDevice.DDKDevice
            };
            for (int i = 0; i < m_rel.Length; i++)
            {
                if (m_rel[i] != null)
                {
                    devices.Add(m_rel[i].DDKDevice);
                }
            }
            CommonPreflightChecks.OtherInstrumentNotIdleCheck(devices, args.RunContext, m_FlowHandlerModule, m_DDK);
        }

        /// <summary>
        /// Each batch preflight starts by resetting every eluent and waste consumption module, so
        /// level estimates are computed per batch.
        /// </summary>
        private void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            foreach (IEluentConsumptionModule iM in m_eluentConsumption)
            {
                if (iM != null)
                {
                    iM.ResetForBatchPreflightBegin();
                }
            }
            foreach (Pump4000_ModuleWasteConsumption iM in m_wasteConsumption)
            {
                if (iM != null)
                {
                    iM.ResetForBatchPreflightBegin();
                }
            }
        }

        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if (m_Driver.DownloadingFirmware)
            {
                m_DDKMainDevice.AuditMessage(AuditLevel.Warning, Brimerel.Vanquish.Pump.Properties.Resources.Err_ExecuteCommand_DownloadFirmware);
            }
        }

        /// <summary>
        /// Acts only during manual ready checks while the alarm property reads 1. The message names
        /// the property as Owner.Name plus the property name when the owner differs from the
        /// device, and as the bare name otherwise.
        /// </summary>
        internal void PreflightCheckAlarm(IRunContext rc, IProperty prop)
        {
            if ((prop != null) && (prop.Device != null) && (rc != null) && (rc.IsReadyCheck == true) && (rc.IsManual == true) && (m_prop_Alarm != null) && (m_prop_Alarm.Property != null))
            {
                if (m_prop_Alarm.Property.Value != null)
                {
                    if ((int)m_prop_Alarm.Property.Value == 1)
                    {
                        string strMessage = prop.Name;
                        if ((prop.Owner != null) && (prop.Owner != prop.Device))
                        {
                            strMessage = prop.Owner.Name + "." + prop.Name;
                        }
                        prop.Device.AuditMessage(AuditLevel.Error, string.Format(Brimerel.Vanquish.Pump.Properties.Resources.Err_Pf_CannotSetWhileAlarmOn, strMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Returns "Unknown" until the instrument has reported a non-empty firmware version, which
        /// the version parsers below then fail to parse.
        /// </summary>
        internal string FirmwareVersionModule
        {
            get
            {
                if ((m_firmwareVersion != null) && (m_firmwareVersion.Property != null) && (string.IsNullOrEmpty(m_firmwareVersion.Property.Value) == false))
                {
                    return m_firmwareVersion.Property.Value;
                }
                else
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Parses the part before the first dot, through the driver's Main object. For "Unknown",
        /// Convert.ToInt32 throws FormatException, which is caught and yields null.
        /// </summary>
        internal int? FirmwareMajorVersion
        {
            get
            {
                try
                {
                    string[] vArray = m_Driver.Main.FirmwareVersionModule.Split('.');
                    if ((vArray != null) && (vArray.Length > 0) && (string.IsNullOrEmpty(vArray[0]) == false))
                    {
                        return System.Convert.ToInt32(vArray[0]);
                    }
                    else { return null; }
                }
                catch
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Returns true when the device firmware is at or above the requested version. Example:
        /// with firmware 1.59, asking for (1, 31) gives true and asking for (2, 0) gives false.
        /// Unknown firmware always gives false.
        /// </summary>
        internal bool IsFirmwareNewerOrEqual(int major, int minor)
        {
            try
            {
                if (FirmwareInfoAvailable == false)
                {
                    return false;
                }
                int currMajor = Driver.Main.FirmwareMajorVersion.Value;
                int currMinor = Driver.Main.FirmwareMinorVersion.Value;
                if (major < currMajor || (major == currMajor && minor <= currMinor))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// True only when both the major and the minor part parse. Example: "2" alone has no minor
        /// part, so the answer is false.
        /// </summary>
        internal bool FirmwareInfoAvailable
        {
            get
            {
                try
                {
                    if ((FirmwareVersionModule != null) && (FirmwareMajorVersion != null) && (FirmwareMinorVersion != null))
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
                return false;
            }
        }

        internal int? FirmwareMinorVersion
        {
            get
            {
                try
                {
                    string[] vArray = m_Driver.Main.FirmwareVersionModule.Split('.');
                    if ((vArray != null) && (vArray.Length > 1) && (string.IsNullOrEmpty(vArray[1]) == false))
                    {
                        return System.Convert.ToInt32(vArray[1]);
                    }
                    else
                    {
                        return null;
                    }
                }
                catch
                {
                }
                return null;
            }
        }

        /// <summary>
        /// A third dot-separated part gives the development number, so "1.59.3" gives 3. With only
        /// major and minor, as in "1.59", it gives 0, and without a parsable minor part it gives
        /// null.
        /// </summary>
        internal int? FirmwareDevVersion
        {
            get
            {
                try
                {
                    string[] vArray = m_Driver.Main.FirmwareVersionModule.Split('.');
                    if ((vArray != null) && (vArray.Length > 2) && (string.IsNullOrEmpty(vArray[2]) == false))
                    {
                        return System.Convert.ToInt32(vArray[2]);
                    }
                    else
                    {
                        int? minorVersion = FirmwareMinorVersion;
                        if (minorVersion != null)
                        {
                            return 0;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch
                {
                }
                return null;
            }
        }

        internal string SerialNumberModule
        {
            get
            {
                if ((m_serialNumber != null) && (m_serialNumber.Property != null) && (string.IsNullOrEmpty(m_serialNumber.Property.Value) == false))
                {
                    return m_serialNumber.Property.Value;
                }
                else
                {
                    return "Unknown";
                }
            }
        }

        internal string PumpTypeModule
        {
            get
            {
                if ((m_prop_modelNo != null) && (string.IsNullOrEmpty(m_prop_modelNo.Value) == false))
                {
                    return m_prop_modelNo.Value;
                }
                else
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Dequeues one command at a time under the lock and sends it outside the lock, so TaskSend
        /// callers are not blocked during a send. The loop stops as soon as a firmware flash
        /// starts, leaving the rest queued.
        /// </summary>
        internal void ProcessSendQueue()
        {
            VanquishCommPackage cmd;
            // A while loop, because the sending needs to ensure that all commands is send
            while (m_SendQueue != null && m_SendQueue.Count > 0 && Driver.Comm.EFirmwareDownloadStatus == EFirmwareDownloadStatus.NoFlashInProgress)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    cmd = m_SendQueue.Dequeue() as VanquishCommPackage;
                }
                if ((cmd != null) && (Driver.Comm != null))
                {
                    Driver.Comm.Send(cmd);
                }
            }
        }

        /// <summary>
        /// True when any existing flow handler reports a running sequence.
        /// </summary>
        internal bool IsSequenceRunning
        {
            get
            {
                if (m_FlowHandlerModule != null)
                {
                    foreach (IVanquishPump_FlowHandlerModule h in m_FlowHandlerModule)
                    {
                        if (h != null && h.SequenceRunning)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Forwards to the 0-based flow unit's service device, and does nothing for a missing
        /// array, an out-of-range index or a null slot.
        /// </summary>
        internal void ForcePressureUpperLimitMax(int index, VanquishCommPackage cmd)
        {
            if ((m_serviceModuleFlowDevice != null) && (m_serviceModuleFlowDevice.Length > index) && (m_serviceModuleFlowDevice[index] != null))
            {
                m_serviceModuleFlowDevice[index].ForcePressureUpperLimitMax(cmd);
            }
        }

        /// <summary>
        /// Set by Connect only after all modules connected and cleared first thing in Disconnect.
        /// UpdateReadyProperties reads it.
        /// </summary>
        internal bool Connected { get; private set; }

        internal KeyMonitor KeypadMonitor
        {
            get { return m_keyMonitor; }
        }

        /// <summary>
        /// Maps keypad indexes 1 to 5 to localized key names; any other index gets the unknown-key
        /// text.
        /// </summary>
        private string keyMon_OnGetKeyNameFromIndex(int index)
        {
            string result;
            switch (index)
            {
                case 1: result = Brimerel.Vanquish.Pump.Properties.Resources.KeyMuteAlarm; break;
                case 2: result = Brimerel.Vanquish.Pump.Properties.Resources.KeySelect; break;
                case 3: result = Brimerel.Vanquish.Pump.Properties.Resources.KeyDock; break;
                case 4: result = Brimerel.Vanquish.Pump.Properties.Resources.KeyPurge; break;
                case 5: result = Brimerel.Vanquish.Pump.Properties.Resources.KeyFlow; break;
                default: result = Brimerel.Vanquish.Pump.Properties.Resources.KeyUnknown; break;
            }
            return result;
        }

        #region BoardlinkHelpers
        /// <summary>
        /// Relies on Enum.GetNames and Enum.GetValues returning members in the same value order, so
        /// names[i] belongs with values[i]. A null type or enum type does nothing.
        /// </summary>
        public static void AddEnumerationsToSymbolType(Mivotor.Chromeleon.Symbols.ITypeInt type, System.Type enumType)
        {
            if ((type == null) || (enumType == null))
            {
                return;
            }
            string[] names = System.Enum.GetNames(enumType);
            System.Array values = System.Enum.GetValues(enumType);
            if (names != null && values != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    type.AddNamedValue(names[i], (int)values.GetValue(i));
                }
            }
        }

        #endregion

        #region Ready

        /// <summary>
        /// Creates the ready property for this device.
        /// </summary>
        private void CreateReadyProperties()
        {
            // Ready
            Mivotor.Chromeleon.Symbols.ITypeInt ready_type = m_DDK.CreateInt(0, 1);
            // Ready is a 0/1 integer with the names NotReady and Ready; UpdateReadyProperties
            // writes it.
            ready_type.AddNamedValue("NotReady", 0);
            ready_type.AddNamedValue("Ready", 1);
            m_prop_ready = m_DDKMainDevice.CreateStandardProperty(Mivotor.Chromeleon.Symbols.StandardPropertyID.Ready, ready_type);

            // Holds the cause text for not being ready and is left empty while ready.
            Mivotor.Chromeleon.Symbols.ITypeString type_notReadyCauses = m_DDK.CreateString(257);
            m_prop_notReadyCauses = m_DDKMainDevice.CreateProperty("NotReadyCauses", Brimerel.Vanquish.Pump.Properties.Resources.hidNotReadyCausesPumpModule, type_notReadyCauses);
        }

        /// <summary>
        /// Updates the status of the ready property.
        /// </summary>
        private void UpdateReadyProperties()
        {
            // Disconnection takes precedence: while disconnected the lock state is not examined,
            // so at most one cause is reported. While connected and unlocked the causes string is
            // empty.
            string strReadyCauses = string.Empty;
            bool bReady = true;

            if (!this.Connected)
            {
                bReady = false;
                strReadyCauses += Brimerel.Vanquish.Pump.Properties.Resources.NotReadyCauseDisconnected;
            }
            else if (m_OverallLockedState)
            {
                // When we're connected, lock state can make us not ready
                bReady = false;
                strReadyCauses += Brimerel.Vanquish.Pump.Properties.Resources.NotReadyCauseLocked;
            }
            m_prop_ready.Update(bReady ? 1 : 0);
            m_prop_notReadyCauses.Update(strReadyCauses);
        }

        #endregion

        /// <summary>
        /// Tests each single-bit mask 1, 2, 4 … 0x8000. The device counts as unlocked as soon as
        /// one instrument bit in the main device's map is not remote-user locked. Example: map 5
        /// covers instruments 1 and 4; if only 1 is locked, the device is not locked. A map with
        /// none of these bits set leaves the device locked.
        /// </summary>
        private void AnyLockedByPropertyChanged(object sender, VanquishModule_LockingSupport.LockedByEventArgs e)
        {
            for (int instrument = 1; instrument <= 0x8000; instrument = instrument << 1)  // Test Ultimate through eWPS HSPump
                if (((m_DDKMainDevice.InstrumentMap & instrument) != 0) && (m_LockingManager.GetLockState(instrument) != LockState.RemoteUserLocked))
                {
                    m_OverallLockedState = false;
                    UpdateReadyProperties();
                    return;
                }
            m_OverallLockedState = true;
            UpdateReadyProperties();
        }
    }
}
