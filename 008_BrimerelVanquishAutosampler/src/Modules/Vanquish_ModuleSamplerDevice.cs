/*
 * Holds the state of one sampler injection unit and builds it up. The state covers the driver
 * info, DDK devices, communication link, a queue of module properties, child modules, wait handles
 * and locks, and references to command and property symbols. The constructor takes the unit number
 * and tray configuration. It chooses the internal USB prefixes from the number and subscribes to
 * tray description updates. CreateSamplerStatusModule later creates the status module and adds its
 * child modules, then itself, to m_subModules. It reads m_DriverInfo and m_DDKSamplerDevice when
 * called, so whatever those fields hold at that moment is what the status module receives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Timers;

using Mivotor.Chromeleon;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Autosampler.Interfaces;

using Timer = System.Timers.Timer;


namespace Brimerel.Vanquish.Autosampler.Modules
{    
    internal partial class Vanquish_ModuleSamplerDevice : IVanquishSampler_InjectionUnit, IVanquish_Module, IUDPInformation
    {
        #region Private Fields

        private IVanquishSampler_DriverInfo m_DriverInfo;
        private IDevice m_DDKMainDevice;
        private IDevice m_DDKSamplerDevice;
        private IVanquish_CommunicationLink m_CommLink;
        private readonly Queue<IVanquish_Property> m_PropertyQueue;
        private readonly List<IVanquish_Module> m_subModules;
        private string m_cfgDeviceName;

        /// <summary>
        /// Starts at the moment the object is constructed, not at the first ready update.
        /// </summary>
        private DateTime m_lastReadyUpdate = DateTime.Now;
        private IPumpStrokePort_User m_pumpStrokeSyncPort;
        private int m_injectionUnitNumber;
        private readonly string m_internalUSBId;
        private readonly string m_internalValveUSBId;
        private IInjectHandler m_injectHandler;

        /// <summary>
        /// Created in the signaled state, so a wait on it returns at once until something resets
        /// it.
        /// </summary>
        private readonly ManualResetEvent m_gotUDPNotRunning = new ManualResetEvent(true);
        private readonly Vanquish_ModuleTrays m_trayCfg;

        private bool m_bSamplingRunning;
        private SamplePreparationStatus m_SamplingPrepStatus;

        private Vanquish_ModuleSamplerStatus m_samplerStatus;
        private readonly object m_automaticCleanupSync = new object();
        private string m_FallbackSampleGuid = string.Empty;
        private string m_NextInjectionGuid = string.Empty;
        private readonly object m_spfSyncObject = new object();

        /// <summary>
        /// Starts unsignaled; each Set releases a single waiter and then resets automatically.
        /// </summary>
        private readonly AutoResetEvent m_injectHasReturned = new AutoResetEvent(false);

        private bool m_bIsConnected;

        /// <summary>
        /// Nullable, so null stands for no position held, which is distinct from position 0.
        /// </summary>
        private int? m_pendingPosition;
        private int? m_posFromInjectTableUpdate;

        private bool m_bAbortAfterThisSampleRequested;
        private bool m_bCleanupRunning;
        private bool m_bIdleVolumeUpdateReady;
        private bool m_bIdleVolumeUpdateRunning;
        private bool m_GotInjectResponse;

        private bool m_OnHold;
        private bool m_bValveSwitching;
        private bool m_bMissedStrokeSync;
        private bool m_bSupportHPGSync;
        private bool m_bNominalHPGSyncVal;
        private VAS_ModelIDs m_cfgModelID;

        private string m_TraysForChargerUsage;

        /// <summary>
        /// Three-valued: besides true and false, null stands for no outcome stored.
        /// </summary>
        private bool? m_lastUDPRunSucceeded;
        private bool m_bValidPositionCheckAtSampleStart;

        /// <summary>
        /// The interval is 1000 ms. A System.Timers.Timer stays disabled until it is started, so
        /// creating it here fires nothing.
        /// </summary>
        private readonly Timer m_getPressureValueTimer = new Timer(1000d);
        private readonly object m_PressureUpdateParamSetLock = new object();
        private string m_PressureUpdateInstrumentName;
        private readonly object m_currentPressureLock = new object();
        private double? m_currentPressure;
        private double? m_lastPressureResult;
        private double? m_lastPFPressureResult;
        /// <summary>
        /// Both pressure events start unsignaled and reset after releasing one waiter, so a Set
        /// made before anyone waits is consumed by the next wait.
        /// </summary>
        private readonly AutoResetEvent m_gotPressureResponse = new AutoResetEvent(false);
        private readonly AutoResetEvent m_gotPreflightPressureResponse = new AutoResetEvent(false);

        /// <summary>
        /// A non-generic SortedList keeps its entries ordered by key, and a duplicate key passed to
        /// Add throws.
        /// </summary>
        private readonly SortedList m_busyReasons = new SortedList();
        private int m_noBusyTasks;

        private readonly object m_syncIdleVolumeSettingCalls = new object();
        private readonly object m_hpgStrokeCallSyncObj = new object();
        private readonly AutoResetEvent m_syncIDReceivedEvent = new AutoResetEvent(false);

        #region Symbols
        ///////////////////
        // Symbols

        // Commands

        private ICommand m_cmd_PrepThisSample;

        private ICommand m_cmd_PrepNextSample;
        private ISequencePreflight m_currentSequencePf;

        private Thread m_samplingAfterPrepThread;
        private bool m_bTriggerWaitSwitchingValveAbort;
        private bool m_bWaitingForStrokeSync;
        private bool m_bStrokeSyncErrorOccured;
        private bool m_bSamplingThreadRunning;
        private bool m_abortErrorPingForSamplingThread;

        private ICommand m_cmd_Cleanup;
        private bool m_bAutomaticCleanupRunning;

        private ICommand m_cmd_Wash;

        private ICommand m_cmd_AbortInject;
        private ICommand m_cmd_MyInject;

        private ICommand m_cmd_SwitchValve;

        // Properties

        private Vanquish_PropertyInt m_prop_SampleHeight;

        private IStringProperty m_prop_ModelNo;

        private IIntProperty m_prop_Ready;
        private IStringProperty m_prop_NotReadyCauses;

        private IIntProperty m_prop_Busy;

        private IStringProperty m_prop_TrayDescription;

        private Vanquish_PropertyInt m_prop_InjectWashMode;
        private Vanquish_PropertyDouble m_prop_InjectWashTime;
        private Vanquish_PropertyDouble m_prop_DrawSpeed;
        private Vanquish_PropertyInt m_prop_InjectWashUpMode;
        private Vanquish_PropertyInt m_prop_InjectWashUpSpeed;
        private IDoubleProperty m_prop_WashPortPurgeSpeed;
        private Vanquish_PropertyDouble m_prop_DispenseSpeed;
        private Vanquish_PropertyDouble m_prop_DrawDelay;
        private Vanquish_PropertyInt m_prop_PunctureOffset;

        private Vanquish_PropertyInt m_prop_ValveDesign;
        private Vanquish_PropertyDouble m_prop_LoopVolume;
        private Vanquish_PropertyDouble m_prop_NominalLoopVolume;
        private IDoubleProperty m_prop_IdleVolume;
        private IDoubleProperty m_prop_DefaultIdleVolumeFirmware;
        private IDoubleProperty m_prop_DefaultIdleVolumeDriver;

        private Vanquish_PropertyInt m_prop_WashPump;
        private IDoubleProperty m_prop_WashPumpSpeed;
        private IIntProperty m_prop_SyncWithPump;
        private Vanquish_PropertyInt m_prop_HPGSyncWithPump;
        private int m_lastSyncID;
        private bool m_bLastHPGSyncPropertyFound;
        private IStringProperty m_prop_PumpName;

        private Vanquish_PropertyInt m_prop_ValvePosition;
        private Vanquish_PropertyString m_prop_ValveSerialNo;

        private IIntProperty m_prop_TrayShakeCycles;
        private IIntProperty m_prop_TrayShakeAmplitude;
        private IIntProperty m_prop_InjectResponseLink;
        private IIntProperty m_prop_InjectionUnitLocation;
        private IIntProperty m_prop_InjectMode;
        private IIntProperty m_prop_DebugInjectResponseMode;
        private IStringProperty m_prop_Fluidics;

        #endregion

        private bool m_bUnitLockedForExternalRackTransfer;
        #endregion

        #region Convenience Properties

        /// <summary>
        /// Prefers the firmware default over the driver default. For example, if the firmware value
        /// is null and the driver value is 25, the result is 25. If neither property exists or both
        /// values are null, the result is null.
        /// </summary>
        private double? DefaultIdleVolume
        {
            get
            {
                if (m_prop_DefaultIdleVolumeFirmware != null && m_prop_DefaultIdleVolumeFirmware.Value != null)
                    return m_prop_DefaultIdleVolumeFirmware.Value;

                if (m_prop_DefaultIdleVolumeDriver != null && m_prop_DefaultIdleVolumeDriver.Value != null)
                    return m_prop_DefaultIdleVolumeDriver.Value;

                return null;
            }
        }

        public bool IsCore
        {
            get
            {
                // True only for the HV_A and HV_D model IDs; every other configured model counts
                // as not Core.
                return m_cfgModelID == VAS_ModelIDs.HV_A || m_cfgModelID == VAS_ModelIDs.HV_D;
            }
        }

        /// <summary>
        /// Returns true, if the injection valve design is supposed to have a hook groove (HV or Core).
        /// </summary>
        private bool HasHookGroove 
        {
            // IsCore selects which valve design value counts as a match. A Core model returns true
            // only for CORE, and any other model only for HV, so a Core model set to HV yields
            // false. m_prop_ValveDesign must already be assigned, or this getter throws a
            // NullReferenceException.
            get { return (IsCore && m_prop_ValveDesign.Property.Value == (int)VAS_ValveHookGrooveConfig.CORE) ||
                         (!IsCore && m_prop_ValveDesign.Property.Value == (int)VAS_ValveHookGrooveConfig.HV);
                }
        }
        
        #endregion

        #region Initialization
        /// <summary>
        /// Only unit number 1 maps to "Sampler." and "Valve1.". Any other number, for example 2 or
        /// 3, maps to "Sampler2." and "Valve2.". trayCfg must be non-null, because subscribing to
        /// its event dereferences it.
        /// </summary>
        public Vanquish_ModuleSamplerDevice(int injectionUnitNumber, Vanquish_ModuleTrays trayCfg)
        {
            m_injectionUnitNumber = injectionUnitNumber;
            m_trayCfg = trayCfg;
            m_PropertyQueue = new Queue<IVanquish_Property>();
            m_subModules = new List<IVanquish_Module>();
            m_internalUSBId = injectionUnitNumber == 1 ? "Sampler." : "Sampler2.";
            m_internalValveUSBId = injectionUnitNumber == 1 ? "Valve1." : "Valve2.";
            m_trayCfg.TrayDescriptionUpdateAvailable += new OnUpdateTrayDescription(m_trayCfg_TrayDescriptionUpdateAvailable);
        }

        private void CreateSamplerStatusModule()
        {
            // The status module is built with the same injection unit number, so it addresses the
            // same unit as this device.
            m_samplerStatus = new Vanquish_ModuleSamplerStatus(m_injectionUnitNumber);
            if (m_samplerStatus != null)
            {
                // The driver info is passed twice, the second time through an `as` cast. If it
                // does not implement IVanquish_CommunicationLink, that second argument is null.
                m_samplerStatus.Init(m_DriverInfo, m_DriverInfo as IVanquish_CommunicationLink, m_DDKSamplerDevice);
                // Children are added before the status module itself, so in m_subModules each
                // child precedes its parent. AddRange appends in the order ChildModules yields
                // them.
                m_subModules.AddRange(m_samplerStatus.ChildModules);
                m_subModules.Add(m_samplerStatus);
            }
        }

        #endregion

        #region IUDPInformation

        #endregion
    }
}
