/*
 * Exposes one pump flow unit as a DDK device with flow, composition, curve, motor, purge, mixer,
 * pressure and ready properties, turns their settings into text commands on the communication
 * link, and updates them from unsolicited firmware status lines. Flow and composition set and ramp
 * handlers do not send anything themselves: they store a segment for the current time step and
 * raise m_bRampTransactionRequired, and the next OnSync sends all stored segments between BeginTxn
 * and Commit. The requested flow mode lives in m_nominalFlowMode and is changed only through
 * TaskSetFlowMode, while run broadcasts, purge and motor handlers choose between the running,
 * hold, stop and purge variants. Preflight handlers keep per-flow-unit state in the run context
 * and check pressure limits, the flow/pressure footprint and curve usage. Init must run before
 * Connect, and Connect blocks until the firmware has reported a flow mode once.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Globalization;
using System.Xml;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using CmHelpers;
using Brimerel.Vanquish.Pump.Helper_Classes;
using Brimerel.Vanquish.Pump.Modules;
using Brimerel.Vanquish.Utils.Modules;

namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// Root object of a FlowHandler according to DDK conception
    /// </summary> 
    internal class Pump4000_ModuleFlowHandler : IVanquishPump_FlowHandlerModule, IVanquish_Module, IVanquish_ModReadyCause
    {
        #region private classes
        /// <summary>
        /// Immutable pair of optional mixer values handed to the mixer update thread; a null member
        /// means that mixer keeps the value its property currently shows (see
        /// UpdateStaticMixerThreadFunc).
        /// </summary>
        internal class FluidicDescUpdate
        {
            private int? m_statVal;
            private int? m_capVal;

            internal FluidicDescUpdate( int? statVal, int? capVal )
            {
                m_statVal = statVal;
                m_capVal = capVal;
            }

            internal int? StaticMixer
            {
                get
                {
                    return m_statVal;
                }
            }
            internal int? CapillaryMixer
            {
                get
                {
                    return m_capVal;
                }
            }
        }
        #endregion private classes

        #region private member variables
        /// <summary>
        /// Built near the end of Init from m_FlowHandler; it is given the motor and curve
        /// properties and is connected and disconnected together with this module.
        /// </summary>
        private CmHelpers.IFlowRampHandler     m_rampHandler;                      // Object to handle the equate ramps

        private VanquishPump_Driver            m_Driver;                           // The main driver of the Pump system (Mainboard)
        private IVanquish_CommunicationLink    m_CommLink;

        private Mivotor.Chromeleon.Symbols.IDevice         m_PumpDevice;            // top DDK device object (Device "Pump")
        private string                         m_CfgFlowUnitInternalName;          // The internal name of the FlowUnit as configured
        private int                            m_NumberOfSolvents;    
        private string                         m_FlowUnit = "ml/min";               // The flow unit to be used
        /// <summary>
        /// Computed once in Init from the configured flow unit; firmware flow values are divided by
        /// it on the way in (StatusChangeWorker) and ramp values are multiplied by it on the way
        /// out (SendFlowRampStep).
        /// </summary>
        private double                         m_FlowFactor = 1.0;                 // The flow conversion factor between FlowUnit and uL/min
        private double                         m_FlowMinimum = 0.0;                // The flow range minimum value
        private double                         m_FlowMaximum = 5.0;                // The flow range maximum value
        private int                            m_FlowDigits = 4;                   // The number of digits for rounding
        private IFlowHandler                   m_FlowHandler = null;               // FlowHandler object for pump
        private PressFlowFootprintDefinition   m_pressFlowFootprint = null;
        private CmHelpers.UnitConversion       m_flowUnitConverter = null;
        private Mivotor.Chromeleon.Symbols.ITypeDouble     m_flowType = null;
        
        /// <summary>
        /// Flow unit index used in every "FlowN." command prefix; the flow handler preflight data
        /// and the ramp handler use it minus one, the custom preflight data uses it unchanged.
        /// </summary>
        private int                            m_FlowIdx = 0;
        private bool                           m_bRampTransactionRequired = false; // At least one new segment is available, transaction must commit
        
        /// <summary>
        /// Indexed by component position (0 = A); marks components beyond the configured solvent
        /// count that have already received a zero gradient point in OnSync.
        /// </summary>
        private bool[]                         m_sendOnce = null;                  // keep track if a ramp is already send to FluidicsLib
        private bool                           m_bFlowStopped = false;             // stopflow prevents injection
        private bool                           m_bFlowHolded = false;              // Hold pump
        private bool                           m_bFlowStoppedUnsolicited = false;  // flow is stopped unsolicited but shouldn't be stopping the pump (LPG curve issue in firmware)
        /// <summary>
        /// Set by every set and ramp handler together with the segment fields below; only written,
        /// the segments carry their own start times.
        /// </summary>
        private Mivotor.Chromeleon.Symbols.RetentionTime           m_thisStepRetentionTime = null;             // Retentiontime for ramp segments next recognized sync
        private CmHelpers.RampSegment          m_thisTimeStep_FlowRampSegment = null;          // ramp segment happens at next recognized sync
        /// <summary>
        /// Six slots, indexed like the components (0 = A), filled by the set and ramp handlers and
        /// emptied by CleanupThisTimeStepRamps after each committed transaction.
        /// </summary>
        private CmHelpers.RampSegment[]        m_thisTimeStep_ComponentRampSegment = null;     // ramp segment happens at next recognized sync

        /// <summary>
        /// Last segments actually sent; AddConsistencyRampsLPG reads them to find the composition
        /// sum the firmware is currently running toward.
        /// </summary>
        private CmHelpers.RampSegment          m_currentFlowRampSegment = null;
        private CmHelpers.RampSegment[]        m_currentComponentRampSegment = null;
        /// <summary>
        /// Set with m_latestPGMWithClock in OnTransferPreflightToRun; TaskSetFlowMode measures
        /// elapsed time from here to time-stamp flow mode commands.
        /// </summary>
        private DateTime                       m_latestBaseTimeReset;
        /// <summary>
        /// Non-null only while a clock-driven program is active; cleared on clock stop and on a
        /// zero-length constant ramp, after which flow mode changes are sent without a time.
        /// </summary>
        private RunContextInfo                 m_latestPGMWithClock = null;
        /// <summary>
        /// Mode that OnSetPurgeProperty and the hold/unsolicited-stop paths restore when a purge
        /// ends; starts as StopFlow.
        /// </summary>
        private FlowModeEnums                  m_modeBeforePurge;

        private List<IVanquish_Module>         m_Modules;
        private List<IVanquish_Property>       m_Properties;
        private Vanquish_PropertyDouble        m_prop_MaxRampUp;       // maximum flow ramp upgoing
        private Vanquish_PropertyDouble        m_prop_MaxRampDown;     // maximum flow ramp down

        private Pump4000_ModulePressure        m_ModulePressure;

        private IIntProperty                   m_prop_ready;                           // ready state (int 1/0)
        private IStringProperty                m_prop_notReadyCauses;
        private IIntProperty                   m_prop_MotorOn;                         // flow on or off
        private IIntProperty                   m_prop_Curve = null;                    // equation shape for next ramp (range 1 to 9)
        private Vanquish_PropertyInt           m_prop_FlowMode;                        // Property for getting flowMode

        private bool                           m_bIsConnected = false;
        /// <summary>
        /// Cleared by the first OnFlowModeUpdated call and set again by Disconnect;
        /// WaitForFlowModeInit polls it during Connect.
        /// </summary>
        private bool                           m_waitForFlowModeInit = true;
        /// <summary>
        /// Mode last requested through TaskSetFlowMode; OnSetFlowModeCallback resets it to the mode
        /// property value when the firmware rejects the request.
        /// </summary>
        private FlowModeEnums                  m_nominalFlowMode;
        /// <summary>
        /// Mode to return to when a hold ends (EndHold or Error broadcast); captured only on the
        /// first hold so repeated holds do not overwrite it with a hold mode.
        /// </summary>
        private FlowModeEnums                  m_flowModeBeforeHold;
        private IStringProperty                m_prop_modelNo;
        private IIntProperty                   m_prop_modelVariant;
        private IIntProperty                   m_prop_HeadType = null;
        private IStringProperty                m_serialNumber;
        private IIntProperty                   m_prop_StaticMixerType;                  // static mixing chamber
        private IIntProperty                   m_prop_CapillaryMixerType = null;        // capillary mixer
        private IStringProperty                m_prop_Fluidics;
        /// <summary>
        /// Lock held by UpdateStaticMixerThreadFunc so that mixer configuration commands run one at
        /// a time.
        /// </summary>
        public object                          m_mixerConfigCallsSyncObj = new object();

        // purge
        private IIntProperty                   m_prop_Purge;                           // purge (create injection packages volume) off or on
        private Vanquish_PropertyInt           m_prop_PurgeTime;                       // purge time [s]
        private Vanquish_PropertyDouble        m_prop_PurgeFlow;                       // purge flow
        private Vanquish_PropertyInt           m_prop_PurgeViaSamplerEnabled;
        private Vanquish_PropertyInt           m_prop_PurgeViaSamplerAvailable;
        private IStringProperty                m_prop_PurgeViaSamplerNotAvailableReasons;
        /// <summary>
        /// Start time of the latest purge; compared with PurgeTime when a hold during purge ends.
        /// </summary>
        private DateTime                       m_latestPurgeStart;

        // used for ssi key handling
        private bool                           m_SequenceRunning;

        // Double Flow mode on LPG
        private Nullable<double>               m_FlowRangeMax = null;
        /// <summary>
        /// Reset by the mixer update thread before sending and set by OnUpdateStaticMixerCB in all
        /// cases, ending the thread's wait early.
        /// </summary>
        private bool                           m_bGotMixerUpdateCallback = false;
        #endregion private member variables

        #region Constructor
        
        /// <summary>
        /// Initializes the instance members of Driver class
        /// it is safe to call the IDigitalDevice interface as it was created before this constructor is called
        /// </summary>
        internal Pump4000_ModuleFlowHandler( VanquishPump_Driver driver, string intPumpName, int flowIdx )
        {
            // Only stores configuration-derived values; properties, events and child modules are
            // created later in Init.
            m_Driver = driver;
            m_CfgFlowUnitInternalName = intPumpName;
            m_NumberOfSolvents = m_Driver.Cfg.NumberOfSolvents( m_CfgFlowUnitInternalName );
            m_FlowIdx = flowIdx;
            m_bFlowStopped = false;
            m_bFlowHolded = false;
            m_flowUnitConverter = new UnitConversion();
            // Fixed size of six regardless of solvent count, because OnSync and
            // CleanupThisTimeStepRamps walk indices up to 5 and build letters A to F from them.
            m_thisTimeStep_ComponentRampSegment = new RampSegment[ 6 ];
            m_currentComponentRampSegment = new RampSegment[ 6 ];
            m_sendOnce = new bool[ 6 ];
            m_modeBeforePurge = FlowModeEnums.StopFlow;
            m_bFlowStoppedUnsolicited = false;
        }

        #endregion Constructor

        #region Initialization
        /// <summary>
        /// Initialize fields in the Module
        /// </summary>
        /// <param name="driverInfo">Driver Information, normally added to the module</param>
        public void Init( IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner )
        {
            // Kept for the command sends made from Connect, the event handlers and the mixer
            // thread.
            m_CommLink = commLink;

            // m_FlowRangeMax is only set in double flow mode (default 50.0 if not configured); its
            // non-null value is what enables CheckDoubleFlowMode.
            if ( m_Driver.Cfg.IsInDoubleFlowMode )
                m_FlowRangeMax = m_Driver.Cfg.DoubleLimitParameter( m_CfgFlowUnitInternalName, "Flow",
                                                                    "RangeMaximum", 50.0 );

            m_Modules = new List<IVanquish_Module>();
            m_Properties = new List<IVanquish_Property>();

            //create device for pump on instrument ( from configuration )
            long instr = m_Driver.Cfg.GetDeviceInstrumentMap( m_CfgFlowUnitInternalName );
            // An instrument map of 0 from the configuration means none was configured, so the map
            // supplied by the DDK driver info is used when present.
            if ( instr == 0 )
            {
                if ( driverInfo.DDK.InstrumentMap.HasValue )
                    instr = driverInfo.DDK.InstrumentMap.Value;
            }

            string pumpDeviceName = m_Driver.Cfg.DeviceParameter( m_CfgFlowUnitInternalName, "Device Name", "Pump" );
            m_PumpDevice = m_Driver.DDK.CreateDeviceOnInstrument( pumpDeviceName, "", instr );
            if ( m_PumpDevice != null )
            {
                m_PumpDevice.SetOwner( owner );

                // Must precede any call to UpdateReadyProperties, which Connect, Disconnect and
                // OnStatusChange make.
                CreateReadyProperties();

                // The motor property is a boolean view of the flow mode: OnFlowModeUpdated writes
                // it from firmware reports and OnSetPropertyMotorOn turns user writes into flow
                // mode requests.
                m_prop_MotorOn = m_PumpDevice.CreateBooleanProperty( "Motor",
                                 Properties.Resources.HID_Motor,
                                 "Off",
                                 "On" );
                m_prop_MotorOn.AuditLevel = (AuditLevel)( DeviceSymbol.AL_TraceFile |
                                                          DeviceSymbol.AL_InstrumentFile |
                                                          DeviceSymbol.AL_InstrumentLog );
                m_prop_MotorOn.Writeable = true;
                m_prop_MotorOn.OnSetProperty += new SetPropertyEventHandler( OnSetPropertyMotorOn );
                m_prop_MotorOn.OnPreflightSetProperty += new SetPropertyEventHandler( m_prop_MotorOn_OnPreflightSetProperty );

                //Flow Handler
                m_FlowDigits = m_Driver.Cfg.IntLimitParameter( m_CfgFlowUnitInternalName, 
                    "Flow", "Precision", 
                    3 );
                // Default unit is configured, if not set it to ml/min.
                m_FlowUnit = m_Driver.Cfg.LimitParameter( m_CfgFlowUnitInternalName, 
                    "Flow", "Unit", "ml/min" );
                // Flow range, precision and unit come from the configuration, with 0.0 to 5.0
                // ml/min and the given digit defaults when absent; the DDK double type built from
                // them bounds every flow entry.
                m_FlowMinimum = m_Driver.Cfg.DoubleLimitParameter( m_CfgFlowUnitInternalName, 
                    "Flow", "Minimum", 
                    0.0 );
                m_FlowMaximum = m_Driver.Cfg.DoubleLimitParameter( m_CfgFlowUnitInternalName,
                    "Flow", "Maximum", 
                    5.0 );
                // Converts 1.0 of the configured flow unit into the firmware unit named by the
                // enum; the result scales all flow values exchanged with the firmware.
                m_FlowFactor = m_flowUnitConverter.PhysUnitConvert(
                    m_flowUnitConverter.PhysUnitFindName(m_FlowUnit), UnitConversion.PhysUnitEnum.ulpers, 1.0 );
                m_flowType = m_Driver.DDK.CreateDouble( m_FlowMinimum, m_FlowMaximum, m_FlowDigits );
                m_flowType.Unit = m_FlowUnit;
                m_FlowHandler = m_PumpDevice.CreateFlowHandler( m_flowType, m_NumberOfSolvents, 1 );
                m_FlowHandler.FlowNominalProperty.OnSetProperty += new SetPropertyEventHandler( this.OnSetTotalFlow );
                m_FlowHandler.FlowNominalProperty.OnPreflightSetProperty += new SetPropertyEventHandler( this.OnPreflightSetFlowProperty );
                // The nominal flow starts at the configured minimum until the firmware reports a
                // nominal value.
                m_FlowHandler.FlowNominalProperty.Update( m_FlowMinimum );
                m_FlowHandler.FlowNominalProperty.OnSetRamp += new SetRampEventHandler( OnSetRamp );
                m_FlowHandler.FlowNominalProperty.OnPreflightSetRamp += new SetRampEventHandler( OnPreflightSetFlowRamp );

                // Solvent numbers run from 1 here while the property arrays are 0-based, hence
                // every array access uses i-1.
                for ( int i = 1; i <= m_NumberOfSolvents; i++ )    // Flow Handler Indices back to "normal" counting
                {
                    // Updating given name in component properties
                    string solventName = m_Driver.Cfg.SolventName(  m_CfgFlowUnitInternalName, i );
                    m_FlowHandler.EquateProperties[i-1].Update(solventName);

                    // Only B and later are writable with set and ramp handlers; A has none because
                    // UpdateGradientAPnt always derives it as 100 minus the others.
                    if ( i > 1 )
                    {
                        m_FlowHandler.ComponentProperties[i-1].OnSetProperty += new SetPropertyEventHandler( OnSetPropertyGradient );
                        m_FlowHandler.ComponentProperties[i-1].OnSetRamp += new SetRampEventHandler( OnSetRamp );
                        m_FlowHandler.ComponentProperties[i-1].OnPreflightSetRamp += new SetRampEventHandler( OnPreflightSetGradRamp );
                    }
                    else
                        m_FlowHandler.ComponentProperties[i-1].Writeable = false;

                    // Initial composition is 100 % A and 0 % for every other solvent.
                    m_FlowHandler.ComponentProperties[i-1].Update( i == 1 ? 100.0 : 0.0 );

                    string fwNameUsed = m_Driver.Cfg.SolventName(  m_CfgFlowUnitInternalName, i-1 );
                    m_FlowHandler.EquateProperties[i-1].Update(fwNameUsed);
                }

                // Runtime and preflight events of the device drive ramp transactions (OnSync),
                // broadcasts, run transfer and all preflight checks.
                m_PumpDevice.OnSync += new RuntimeEventHandler( m_PumpDevice_OnSync );
                m_PumpDevice.OnLatch += new RuntimeEventHandler( m_PumpDevice_OnLatch );
                m_PumpDevice.OnBroadcast += new BroadcastEventHandler( OnBroadcast );
                m_PumpDevice.OnTransferPreflightToRun += new PreflightEventHandler( OnTransferPreflightToRun );
                m_PumpDevice.OnPreflightBegin += new PreflightEventHandler( OnPreflightBegin );
                m_PumpDevice.OnPreflightEnd += new PreflightEventHandler( OnPreflightEnd );
                m_PumpDevice.OnPreflightLatch += new PreflightEventHandler( OnPreflightLatch );
                m_PumpDevice.OnPreflightSync += new PreflightEventHandler( OnPreflightSync );

                m_PumpDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler( m_PumpDevice_OnBatchPreflightEnd );
                m_PumpDevice.OnSequenceStart += new SequencePreflightEventHandler( m_PumpDevice_OnSequenceStart );
                m_PumpDevice.OnSequenceEnd += new SequencePreflightEventHandler( m_PumpDevice_OnSequenceEnd );

                // Builds one selector per solvent: with four solvents the list is "%A", "%B",
                // "%C", "%D".
                List<string> solventSelectors = new List<string>(); // Firmware Solvent Names ( %A ... %D )
                for ( int i = 0; i < m_NumberOfSolvents; i++ )
                    solventSelectors.Add( string.Format( "%{0}", (char)('A' + i) ) );
                // The diagnostics device gets the same instrument map and is registered as a child
                // module, so it takes part in connect, status change and readiness.
                m_diagnosticsDevice = new Pump4000_DiagnosticsDevice( m_CfgFlowUnitInternalName, m_FlowIdx, solventSelectors, 
                                                                      instr, m_Driver.Cfg.IsDemoMode );
                m_diagnosticsDevice.Init( driverInfo, commLink, m_PumpDevice );
                m_Modules.Add( m_diagnosticsDevice );
            }


            ITypeInt curveType;
            // Curve values are limited to 1 to 9; the property only exists when the configuration
            // says this flow unit has a curve, and m_prop_Curve stays null otherwise.
            curveType = m_Driver.DDK.CreateInt( 1, 9 );
            // create property for curve shape
            if ( m_Driver.Cfg.HasCurve( m_CfgFlowUnitInternalName ) )
            {
                m_prop_Curve = m_PumpDevice.CreateProperty( "Curve",
                                                       Properties.Resources.HID_Curve,
                                                       curveType );
                // Ramp syntax lets the curve be set as a ramp; m_prop_Curve_OnSetRamp then uses
                // only the ramp's end value.
                m_prop_Curve.RampSyntax = true;
                m_prop_Curve.OnPreflightSetProperty += new SetPropertyEventHandler( m_prop_Curve_OnPreflightSetProperty );
                m_prop_Curve.OnPreflightSetRamp += new SetRampEventHandler( m_prop_Curve_OnPreflightSetRamp );
                m_prop_Curve.OnSetProperty += new SetPropertyEventHandler( m_prop_Curve_OnSetProperty );
                m_prop_Curve.OnSetRamp += new SetRampEventHandler( m_prop_Curve_OnSetRamp );
            }
            else
            {
                m_prop_Curve = null;
            }

            // Pressure module for this flow unit, addressed by the "FlowN" prefix; its preflight
            // limit events feed the footprint and limit checks in this class.
            m_ModulePressure = new Pump4000_ModulePressure( m_CfgFlowUnitInternalName,
                "Pressure", 
                string.Format( "Flow{0:d}", m_FlowIdx ) );
            if ( m_ModulePressure != null )
            {
                m_ModulePressure.Init( m_Driver, commLink, DDKDevice );
                m_ModulePressure.OnPreflightSetUpperPressure += new PressurePreflightSet( m_ModulePressure_OnPreflightSetUpperPressure );
                m_ModulePressure.OnPreflightSetLowerPressure += new PressurePreflightSet( m_ModulePressure_OnPreflightSetLowerPressure );
                m_Modules.Add( m_ModulePressure );
            }

            // conversionFactor converts 1 ml/min into the configured flow unit; a zero result
            // falls back to 1.0 because it is used as a divisor below.
            UnitConversion uc = new UnitConversion();
            UnitConversion.PhysUnitEnum flowUnitEnum = uc.PhysUnitFindName( m_FlowUnit );
            double conversionFactor = uc.PhysUnitConvert( UnitConversion.PhysUnitEnum.mlpermin, flowUnitEnum, 1.0 );
            if ( conversionFactor == 0.0 ) conversionFactor = 1.0;
            // Digits and unit suffix of the ramp-rate properties depend only on whether the flow
            // unit resolves to the barpers enum value.
            int digits = flowUnitEnum == UnitConversion.PhysUnitEnum.barpers ? 0 : 2;
            string unitSuffix = flowUnitEnum == UnitConversion.PhysUnitEnum.barpers ? uc.PhysUnitName( UnitConversion.PhysUnitEnum.barperminute ) :
                                                                                      uc.PhysUnitName( UnitConversion.PhysUnitEnum.barpersquareminute );

            // Property for getting maximum flow change ramp upgoing
            m_prop_MaxRampUp = new Vanquish_PropertyDouble( m_Driver.DDK, m_PumpDevice,
                                                            "MaximumFlowRampUp",
                                                            Properties.Resources.HID_MaxFlowRampUp,
                                                            (AuditLevel)DeviceSymbol.AL_InstrumentLog,
                                                            0.0, 9999.99 * conversionFactor, digits,
                                                            unitSuffix, typeof( MaxRampSpeedEnums ) );
            if ( m_prop_MaxRampUp != null )
            {
                m_prop_MaxRampUp.UseRounding = true;
                // The last argument is 1250/3 divided by the unit factor, about 416.667 when the
                // flow unit is ml/min.
                m_prop_MaxRampUp.InitSymbol( commLink, String.Format( "Flow{0:d}.MaximumFlowRampUp", m_FlowIdx ),
                                             false, 0.0, 1250.0 / 3.0 / conversionFactor );
                m_Properties.Add( m_prop_MaxRampUp );
            }

            // Property for getting maximum flow change ramp downgoing
            m_prop_MaxRampDown = new Vanquish_PropertyDouble( m_Driver.DDK, m_PumpDevice,
                                                              "MaximumFlowRampDown",
                                                              Properties.Resources.HID_MaxFlowRampDown,
                                                              (AuditLevel)DeviceSymbol.AL_InstrumentLog,
                                                              0.0, 9999.99 * conversionFactor, digits,
                                                              unitSuffix, typeof( MaxRampSpeedEnums ) );
            if ( m_prop_MaxRampDown != null )
            {
                // Unlike the upward ramp property, rounding here is enabled only for the barpers
                // unit.
                m_prop_MaxRampDown.UseRounding = flowUnitEnum == UnitConversion.PhysUnitEnum.barpers ? true : false;
                m_prop_MaxRampDown.InitSymbol( commLink, String.Format( "Flow{0:d}.MaximumFlowRampDown", m_FlowIdx ), 
                    false, 0.0, 1250.0/3.0/conversionFactor );
                m_Properties.Add( m_prop_MaxRampDown );
            }

            // Purge on/off; user writes go through OnSetPurgeProperty while OnFlowModeUpdated
            // mirrors the firmware's purge modes back into it.
            m_prop_Purge = DDKDevice.CreateBooleanProperty( "Purge",
                                                            Properties.Resources.HID_Purge,
                                                            "Off",
                                                            "On" );
            m_prop_Purge.OnPreflightSetProperty += new SetPropertyEventHandler( OnPreflightSetPurgeProperty );
            m_prop_Purge.OnSetProperty += new SetPropertyEventHandler(OnSetPurgeProperty);

            // Purge duration is limited to 0 to 3600 seconds; EndHold uses it to decide whether an
            // interrupted purge has already run its time.
            m_prop_PurgeTime = new Vanquish_PropertyInt( m_Driver.DDK, m_PumpDevice,
                                                         "PurgeTime",
                                                         Properties.Resources.HID_PurgeTime,
                                                         (AuditLevel)DeviceSymbol.AL_InstrumentLog,
                                                         0, 3600,
                                                         UnitConversionEx.PhysUnitName( UnitConversion.PhysUnitEnum.seconds ) );
            m_prop_PurgeTime.InitSymbol( commLink, String.Format( "Flow{0:d}.PurgeTime", m_FlowIdx ),
                                         false, 0, 1000 );
            m_Properties.Add( m_prop_PurgeTime );

            // The maximum purge flow comes from the configuration in ml/min and is scaled into the
            // configured unit; the symbol uses m_FlowFactor like the other flow values.
            m_prop_PurgeFlow = new Vanquish_PropertyDouble( m_Driver.DDK, m_PumpDevice,
                                                            "PurgeFlow",
                                                            Properties.Resources.HID_PurgeFlow,
                                                            (AuditLevel)DeviceSymbol.AL_InstrumentLog,
                                                            0.0,
                                                            m_Driver.Cfg.MaxPurge( m_CfgFlowUnitInternalName ) * conversionFactor,
                                                            3,
                                                            m_FlowUnit );
            m_prop_PurgeFlow.InitSymbol( commLink, String.Format( "Flow{0:d}.PurgeFlow", m_FlowIdx ),
                                         false, 0.0, m_FlowFactor );
            m_Properties.Add( m_prop_PurgeFlow );

            // Starts as 0 ("No") until the firmware reports otherwise.
            m_prop_PurgeViaSamplerEnabled = new Vanquish_PropertyInt(
                DDKDevice.CreateBooleanProperty( "PurgeViaSamplerEnabled",
                                                 Properties.Resources.HID_PurgeViaSamplerEnabled,
                                                 "No", "Yes" ) );
            m_prop_PurgeViaSamplerEnabled.InitSymbol( commLink, String.Format( "Flow{0:d}.PurgeViaSamplerEnabled", m_FlowIdx ),
                                         0, false );
            m_prop_PurgeViaSamplerEnabled.Property.AuditLevel = (AuditLevel)DeviceSymbol.AL_InstrumentLog;
            m_prop_PurgeViaSamplerEnabled.Property.Update( 0 );

            m_prop_PurgeViaSamplerAvailable = new Vanquish_PropertyInt(
                DDKDevice.CreateBooleanProperty( "PurgeViaSamplerAvailable",
                                                 Properties.Resources.HID_PurgeViaSamplerAvailable,
                                                 "No", "Yes" ) );
            // The last InitSymbol argument is the negation of demo mode; StatusChangeWorker
            // updates this property together with the reason text.
            m_prop_PurgeViaSamplerAvailable.InitSymbol( commLink, String.Format( "Flow{0:d}.PurgeViaSamplerAvailability", m_FlowIdx ),
                                         0, !m_Driver.Cfg.IsDemoMode );
            m_prop_PurgeViaSamplerAvailable.Property.AuditLevel = (AuditLevel)DeviceSymbol.AL_InstrumentLog;
            m_prop_PurgeViaSamplerAvailable.Property.Update( 0 );

            m_prop_PurgeViaSamplerNotAvailableReasons =
                CmHelpers.PropertyHelpers.CreateStringProperty( m_Driver.DDK, DDKDevice, "PurgeViaSamplerNotAvailableReasons",
                                                   Properties.Resources.HID_PurgeViaSamplerNotAvailableReasons,
                                                   (AuditLevel)( DeviceSymbol.AL_Log | DeviceSymbol.AL_InstrumentLog ), 200, false );
            // Until the first availability report arrives the reason text is the bit 14
            // diagnostics text.
            m_prop_PurgeViaSamplerNotAvailableReasons.Update( Properties.Resources.DiagnosticsNotReady_Bit14 );

            // The LED bar child module is only created for the FlexPump driver type.
            if ( m_Driver.Cfg.PumpDriverType == VPUMP_DriverTypes.FlexPump )
            {
                VanquishModule_LedBar ledbar = new VanquishModule_LedBar( string.Empty, m_FlowIdx, false );
                if ( ledbar != null )
                {
                    ledbar.Init( m_Driver, m_CommLink, m_PumpDevice );
                    m_Modules.Add( ledbar );
                }
            }

            // Range runs from StopFlowHold to Running; firmware reports arrive through
            // ValueUpdated, which is what ends the wait in WaitForFlowModeInit.
            m_prop_FlowMode = new Vanquish_PropertyInt( m_Driver.DDK, m_PumpDevice,
                "FlowMode", Properties.Resources.HID_FlowMode, 
                (AuditLevel)( DeviceSymbol.AL_InstrumentLog | DeviceSymbol.AL_Log ),
                (int)FlowModeEnums.StopFlowHold, (int)FlowModeEnums.Running, null, typeof( FlowModeEnums ) );
            if ( m_prop_FlowMode != null )
            {
                m_prop_FlowMode.InitSymbol( commLink, String.Format( "Flow{0:d}.Mode", m_FlowIdx ), true );
                m_Properties.Add( m_prop_FlowMode );
                m_prop_FlowMode.ValueUpdated += new ValueUpdatedEventHandler( OnFlowModeUpdated );
            }

            // Capillary mixer from -1 to 3 restricted to named values; -1 stands for not yet known
            // and is rejected by the preflight check when a user sets it.
            m_prop_CapillaryMixerType = 
                CmHelpers.PropertyHelpers.CreateIntProperty( m_Driver.DDK, m_PumpDevice,
                    "CapillaryMixer", 
                    Properties.Resources.HID_CapillaryMixer, 
                    (AuditLevel)( DeviceSymbol.AL_InstrumentLog | DeviceSymbol.AL_Log),
                    -1, 3, true );
            m_Driver.AddNamedValues( m_prop_CapillaryMixerType.ValueType as ITypeInt, typeof( CapillaryMixerTypes ), "VPUMP_" );
            m_prop_CapillaryMixerType.DataType.NamedValuesOnly = true;
            m_prop_CapillaryMixerType.AuditLevel = (AuditLevel)( DeviceSymbol.AL_InstrumentLog | DeviceSymbol.AL_Log );
            m_prop_CapillaryMixerType.OnSetProperty += new SetPropertyEventHandler(OnSetCapillaryMixerType);
            m_prop_CapillaryMixerType.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetMixerTypeProperty);
            m_prop_CapillaryMixerType.Update( -1 );

            // Static mixer from -1 to 6, handled like the capillary mixer; both setters send one
            // combined MixerType command.
            m_prop_StaticMixerType = CmHelpers.PropertyHelpers.CreateIntProperty( m_Driver.DDK, m_PumpDevice,
                "StaticMixer", Properties.Resources.HID_StaticMixer, 
                (AuditLevel)(DeviceSymbol.AL_InstrumentLog | DeviceSymbol.AL_Log ),
                -1, 6, true );
            m_Driver.AddNamedValues( m_prop_StaticMixerType.ValueType as ITypeInt, typeof( MixingChamberTypes ), "VPUMP_" );
            m_prop_StaticMixerType.DataType.NamedValuesOnly = true;
            m_prop_StaticMixerType.AuditLevel = (AuditLevel)( DeviceSymbol.AL_InstrumentLog | DeviceSymbol.AL_Log );
            m_prop_StaticMixerType.OnSetProperty += new SetPropertyEventHandler(OnSetStaticMixerType);
            m_prop_StaticMixerType.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetMixerTypeProperty);
            m_prop_StaticMixerType.Update( -1 );

            // With two flow units, index 1 is reported at the bottom location and every other
            // index at the top.
            if ( m_Driver.HasTwoFlowUnits )
            {
                Vanquish_PropertyInt locationProp = new Vanquish_PropertyInt( m_Driver.DDK, m_PumpDevice,
                                                  "Location", Properties.Resources.HID_Location,
                                                  (AuditLevel)DeviceSymbol.AL_InstrumentFile, (int)PumpLocation.Top, (int)PumpLocation.Bottom,
                                                  "", typeof( PumpLocation ) );
                if ( locationProp != null )
                {
                    locationProp.InitSymbol( commLink, "", true );
                    locationProp.Property.Update( m_FlowIdx == 1 ?
                                                                (int)PumpLocation.Bottom :
                                                                (int)PumpLocation.Top);
                }
            }

            // Model number comes from the main device subtype in the configuration, in an
            // 11-character string type.
            ITypeString modelNoType = m_Driver.DDK.CreateString( 11 );
            m_prop_modelNo = DDKDevice.CreateStandardProperty( StandardPropertyID.DeviceSubType, modelNoType );
            string mainDeviceSubtype = m_Driver.Cfg.DeviceParameter( "MainDevice",
                "Subtype", "VH-P10-A" );
            m_prop_modelNo.Update( mainDeviceSubtype );

            ITypeInt modelVariantType = m_Driver.DDK.CreateInt( 0, 5 );
            VanquishPump_MainDevice.AddEnumerationsToSymbolType( modelVariantType, typeof( PumpModelVariantEnums ) );
            m_prop_modelVariant = DDKDevice.CreateProperty( "ModelVariant", 
                                                       Properties.Resources.HID_ModelVariant, 
                                                       modelVariantType );

            // The DGP pump type is reported as variant 2; every other type is reported by its own
            // enum value.
            if ( m_Driver.PumpType == PumpModelVariantEnums.DGP )
                m_prop_modelVariant.Update( 2 );
            else
                m_prop_modelVariant.Update( (int)m_Driver.PumpType );

            // Head type only exists for flex and core pumps; its range covers every defined head
            // type and it starts at 3.
            if ( m_Driver.IsFlexPump || m_Driver.IsCorePump )
            {
                ITypeInt headTypeType = m_Driver.DDK.CreateInt( 0, 
                    System.Enum.GetValues( typeof( PumpHeadTypeEnums ) ).Length - 1 );
                VanquishPump_MainDevice.AddEnumerationsToSymbolType( headTypeType, typeof( PumpHeadTypeEnums ) );
                m_prop_HeadType = DDKDevice.CreateProperty( "HeadType", Properties.Resources.HID_HeadType, headTypeType );
                m_prop_HeadType.AuditLevel = (AuditLevel)( DeviceSymbol.AL_InstrumentLog | DeviceSymbol.AL_Log );
                m_prop_HeadType.Update( 3 );
            }

            // Read-only serial number, filled in Connect from the main module.
            ITypeString serialNumberType = m_Driver.DDK.CreateString( 16 );
            m_serialNumber = DDKDevice.CreateStandardProperty( StandardPropertyID.DeviceSerialNumber, serialNumberType );
            m_serialNumber.AuditLevel = (AuditLevel)DeviceSymbol.AL_InstrumentFile;
            m_serialNumber.Writeable = false;

            // m_rampHandler to handle equates
            m_rampHandler = CmHelpers.FlowRampHandler.CreateFlowRampHandler( m_FlowHandler, 
                m_Driver.Cfg.NumberOfSolvents( m_CfgFlowUnitInternalName ), m_FlowIdx - 1 );
            m_rampHandler.FlowValuesUpdated += 
                new CmHelpers.FlowUpdatedEventHandler( m_rampHandler_FlowValuesUpdated );
            m_rampHandler.MotorOnProperty = m_prop_MotorOn;
            m_rampHandler.CurveProperty = m_prop_Curve;
            int[] selMask = new int[m_Driver.Cfg.NumberOfSolvents( m_CfgFlowUnitInternalName )];
            for ( int i = 0; i < selMask.Length; i++ )
                selMask[i] = i;
            m_rampHandler.SolventSelectorMask = selMask;
            // The footprint depends on the pressure unit of the pressure module; the first and
            // third arguments stay 5.0 and 8.0 while the second and fourth scale with the unit
            // (1034/800 bar, 15000/11603 in pounds per square inch, 103/80 in MPa).
            UnitConversion.PhysUnitEnum pressUnitEnum = uc.PhysUnitFindLatin( PressureModule.PressureUnit );
            if ( m_Driver.IsFlexPump )
            {
                switch ( pressUnitEnum )
                {
                    case UnitConversion.PhysUnitEnum.bar:
                        {
                            m_pressFlowFootprint = new PressFlowFootprintDefinition( 5.0, 1034.0, 8.0, 800.0 );
                        }
                        break;
                    case UnitConversion.PhysUnitEnum.lbpersqinch:
                        {
                            m_pressFlowFootprint = new PressFlowFootprintDefinition( 5.0, 15000.0, 8.0, 11603.0 );
                        }
                        break;
                    case UnitConversion.PhysUnitEnum.mpa:
                        {
                            m_pressFlowFootprint = new PressFlowFootprintDefinition( 5.0, 103.0, 8.0, 80.0 );
                        }
                        break;
                    // Any other pressure unit, and pump types other than flex or core, leave the
                    // footprint null, which makes CheckPressureAndFlowFootprint accept every
                    // combination.
                    default:
                        m_pressFlowFootprint = null;
                        break;
                }
            }
            else if ( m_Driver.IsCorePump )
            {
                switch ( pressUnitEnum )
                {
                    case UnitConversion.PhysUnitEnum.bar:
                        {
                            m_pressFlowFootprint = new PressFlowFootprintDefinition( 5.0, 1034.0, 8.0, 800.0 );
                        }
                        break;
                    case UnitConversion.PhysUnitEnum.lbpersqinch:
                        {
                            m_pressFlowFootprint = new PressFlowFootprintDefinition( 5.0, 15000.0, 8.0, 11603.0 );
                        }
                        break;
                    case UnitConversion.PhysUnitEnum.mpa:
                        {
                            m_pressFlowFootprint = new PressFlowFootprintDefinition( 5.0, 103.0, 8.0, 80.0 );
                        }
                        break;
                    default:
                        m_pressFlowFootprint = null;
                        break;
                }
            }
            else
                m_pressFlowFootprint = null;

            // Init SSIkey handling
            LockingSupport = new VanquishModule_LockingSupport( string.Format( "Flow{0:d}", m_FlowIdx ), m_Driver.Cfg.IsDemoMode );
            LockingSupport.Init( driverInfo, commLink, m_PumpDevice );
            m_Modules.Add( LockingSupport );            

            // Created last because the description needs the device names set up above; this first
            // build omits serial and mixer volume and is used to size the property.
            CreateFluidicProperty();

            // In demo mode no firmware callbacks arrive, so the ramp handler itself updates
            // nominal flow, actual flow and compositions.
            if ( m_Driver.Cfg.IsDemoMode )
            {
                m_rampHandler.UpdateFlowNominal = true;
                m_rampHandler.UpdateFlowActual = true;
                m_rampHandler.UpdateSolventCompositions = true;
            }
        }

        /// <summary>
        /// Connect to FluidicsLib hardware
        /// </summary>
        public bool Connect()
        {
            for ( int i = 0; i < 3; i++ )
                m_sendOnce[i] = false;

            //connect all modules
            foreach ( IVanquish_Module module in m_Modules )
            {
                if ( module != null )
                    module.Connect();
            }

            // The at time of connection last known ramp is always zero length
            m_currentFlowRampSegment = new RampSegment( m_FlowHandler.FlowNominalProperty, new RetentionTime( 0.0 ) );
            for ( int i = 0; i < m_NumberOfSolvents; i++ )
            {
                if ( m_FlowHandler.ComponentProperties[i] != null )
                    m_currentComponentRampSegment[i] = new RampSegment( m_FlowHandler.ComponentProperties[i], new RetentionTime( 0.0 ) );
            }


            // Update simulated data if we are in demo mode ( No callbacks from Mainboard, so start simulation directly as Constant)
            if ( m_Driver.Cfg.IsDemoMode )
            {
                if ( m_FlowIdx == 1 )
                    m_rampHandler.FlowValuesUpdated += new CmHelpers.FlowUpdatedEventHandler( m_Driver.VirtualComm.FlowUpdatedEventHandler1 );
                else
                    m_rampHandler.FlowValuesUpdated += new CmHelpers.FlowUpdatedEventHandler( m_Driver.VirtualComm.FlowUpdatedEventHandler2 );
            }

            if (m_prop_Curve != null)
            {
                // Workaround: Set curve to transient to enable first chromatography step.
                // The first equation will be ignored by the firmware.
                // This is necessary if the equations are changed witout a method change. The brisk pump syncronizes this 
                // at the first sample and the first equation is the active EC at the moment of Init().
                // Do not change it, as this is still here to enable curve setting for a first step when the method has
                // changed as the syncronization to match first injection to start of gradient is not clear at all.
                m_prop_Curve.Update(5);
            }
            // Blocks until the firmware has reported a flow mode (up to 50 × 100 ms); on timeout
            // it throws, so Connect never returns false.
            WaitForFlowModeInit();
            if ( m_prop_FlowMode.Property.Value.HasValue )
            {
                // Reconciles the firmware mode with the local hold flag by value parity: held with
                // an odd value asks for value - 1 (or StopFlowHold if flow is stopped), not held
                // with an even value asks for value + 1 except 6, which asks for StopFlow;
                // otherwise the reported mode is adopted as nominal.
                int intVal = m_prop_FlowMode.Property.Value.Value;
                if ( m_bFlowHolded && intVal % 2 != 0 )
                {
                    if ( !m_bFlowStopped )
                        TaskSetFlowMode( (FlowModeEnums)(intVal - 1) );
                    else
                        TaskSetFlowMode( FlowModeEnums.StopFlowHold );
                }
                else if ( !m_bFlowHolded && intVal % 2 == 0 )
                {
                    if ( intVal != 6 )
                        TaskSetFlowMode( (FlowModeEnums)(intVal + 1) );
                    else
                        TaskSetFlowMode( FlowModeEnums.StopFlow );
                }
                else
                    m_nominalFlowMode = (FlowModeEnums)m_prop_FlowMode.Property.Value.Value;

                // The mode to restore after a purge is derived from the current mode: Purge
                // returns to Running, PurgeHold to Hold, and any other mode to itself.
                if ( m_nominalFlowMode == FlowModeEnums.Purge )
                    m_modeBeforePurge = FlowModeEnums.Running;
                else if ( m_nominalFlowMode == FlowModeEnums.PurgeHold )
                    m_modeBeforePurge = FlowModeEnums.Hold;
                else
                    m_modeBeforePurge = m_nominalFlowMode;
            }
            m_rampHandler.Connect();
            
            m_serialNumber.Update( m_Driver.Main.SerialNumberModule );

            // Send Pump Name to Target
            m_CommLink.TaskSend( $"Flow{(int)m_FlowIdx}.Name=\"{m_FlowHandler.FlowNominalProperty.Device.Name}\"" );

            // Resets the purge start so the EndHold purge time check does not use a time from
            // before this connection.
            m_latestPurgeStart = DateTime.Now;

            // Updating Fluidics
            m_prop_Fluidics.Update( GetFluidicDescription() );

            // Connected must be set before UpdateReadyProperties, which otherwise always reports
            // the disconnected cause.
            m_bIsConnected = true;
            UpdateReadyProperties();

            return true;
        }

        /// <summary>
        /// Disconnect the module: Everything is reseted to initialization status, except preconfigured default settings
        /// </summary>
        public bool Disconnect()
        {
            // Marked disconnected first so the ready properties show the disconnected cause while
            // the rest is torn down.
            m_bIsConnected = false;
            UpdateReadyProperties();

            m_bFlowStoppedUnsolicited = false;

            m_rampHandler.Disconnect();
            // The next Connect will again wait for a fresh flow mode report.
            m_waitForFlowModeInit = true;

            //disconnect all modules which may be registered to the module
            foreach ( IVanquish_Module module in m_Modules )
            {
                if ( module != null )
                    module.Disconnect();
            }

            return true;
        }
        #endregion Initialization

        #region Diagnose
        /// <summary>
        /// Purging in either variant is the only local reason this unit blocks an injection; child
        /// modules are checked separately in UpdateReadyProperties.
        /// </summary>
        public bool ReadyForInject()
        {
            return !(m_nominalFlowMode == FlowModeEnums.Purge 
                     || m_nominalFlowMode == FlowModeEnums.PurgeHold);
        }
        public string ModuleName()
        {
            return "";
        }
        #endregion Diagnose

        #region Properties
        /// <summary>
        /// Gets the DDK device of this module
        /// </summary>
        public IDevice DDKDevice
        {
            get { return m_PumpDevice; }
        }

        /// <summary>
        /// This PROCEDURE shall be called whenever a status changed request was received from the hardware ( STATUSCHANGE )
        /// </summary>
        /// <param name="package">The communication package for status change which is filled in the Communication thread and 
        /// evaluated by main thread</param>
        public void OnStatusChange( VanquishCommPackage package )
        {
            // Properties are updated first so the ready state is computed from the new values.
            StatusChangeWorker( package );
            UpdateReadyProperties();
        }
        private void StatusChangeWorker( VanquishCommPackage package )
        {
            // Only unsolicited firmware lines are parsed here; each recognized pattern returns, so
            // a matched line is offered neither to m_Properties nor to the child modules.
            if ( package.IsUnsolicited )
            {
                string pattern1 = string.Format( "~Flow{0:d}.Value=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern1 ) )
                {
                    // Flow arrives as an integer in firmware units and is divided by m_FlowFactor,
                    // e.g. 500 with a factor of 1000 becomes 0.5.
                    double? value = VanquishUtilities.GetIntParameterFromResponse( package.Response );
                    value = value / m_FlowFactor;
                    m_FlowHandler.FlowValueProperty.Update( value );
                    return;
                }
                string pattern2 = string.Format( "~Flow{0:d}.Nominal=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern2 ) )
                {
                    double? nominalFlow = VanquishUtilities.GetIntParameterFromResponse( package.Response );
                    nominalFlow = nominalFlow / m_FlowFactor;
                    m_FlowHandler.FlowNominalProperty.Update( nominalFlow );

                    return;
                }
                string pattern3 = string.Format( "~Flow{0:d}.MixerType=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern3 ) )
                {
                    // A MixerType line without a parsable value falls through to the remaining
                    // patterns instead of returning.
                    int? value = VanquishUtilities.GetIntParameterFromResponse( package.Response );
                    if ( value.HasValue )
                    {
                        UpdateNewMixerTypeValues( value.Value );
                        return;
                    }
                }
                string pattern5 = string.Format( "~Flow{0:d}.GradBCD=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern5 ) )
                {
                    // GradBCD carries Base64-encoded values for B, C, D in that order; entry i-1
                    // belongs to component i, the loop stops at the first empty entry, and A is
                    // recomputed afterwards.
                    string[] sValues = VanquishUtilities.GetStringParametersFromResponse( package.Response, VanquishUtilities.StringEncodingMode.Base64 );
                    for ( int i = 1; i < m_NumberOfSolvents; i++ )
                    {
                        if ( string.IsNullOrEmpty( sValues[i - 1] ) || m_FlowHandler.ComponentProperties[i] == null )
                            break;

                        double? value = Convert.ToDouble( sValues[i - 1] ) / VanquishPump_Constants.c_gradFactor;
                        m_FlowHandler.ComponentProperties[i].Update( value );
                    }
                    UpdateGradientAPnt();
                    return;
                }
                string pattern6 = string.Format( "~Flow{0:d}.GradBPnt=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern6 ) && m_NumberOfSolvents > 1 )
                {
                    // Single-point lines for B, C or D only apply when the unit has that many
                    // solvents and the property exists; otherwise the line falls through to the
                    // generic property updates.
                    double? value = VanquishUtilities.GetIntParameterFromResponse( package.Response ) / VanquishPump_Constants.c_gradFactor;
                    if ( m_FlowHandler.ComponentProperties[1] != null )
                    {
                        m_FlowHandler.ComponentProperties[1].Update( value );
                        UpdateGradientAPnt();
                        return;
                    }
                }
                string pattern7 = string.Format( "~Flow{0:d}.GradCPnt=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern7 ) && m_NumberOfSolvents > 2 )
                {
                    double? value = VanquishUtilities.GetIntParameterFromResponse( package.Response ) / VanquishPump_Constants.c_gradFactor;
                    if ( m_FlowHandler.ComponentProperties[2] != null )
                    {
                        m_FlowHandler.ComponentProperties[2].Update( value );
                        UpdateGradientAPnt();
                        return;
                    }
                }
                string pattern8 = string.Format( "~Flow{0:d}.GradDPnt=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern8 ) && m_NumberOfSolvents > 3 )
                {
                    double? value = VanquishUtilities.GetIntParameterFromResponse( package.Response ) / VanquishPump_Constants.c_gradFactor;
                    if ( m_FlowHandler.ComponentProperties[3] != null )
                    {
                        m_FlowHandler.ComponentProperties[3].Update( value );
                        UpdateGradientAPnt();
                        return;
                    }
                }
                string pattern9 = string.Format( "~Flow{0:d}.PurgeViaSamplerAvailability=", m_FlowIdx );
                if ( package.Response.StartsWith( pattern9 ) )
                {
                    // The first parameter updates the availability property, the parameter at
                    // position 1 is the bit mask of not-available reasons.
                    m_prop_PurgeViaSamplerAvailable.UpdateParameter( package );
                    int? reasonValue = VanquishUtilities.GetIntParameterFromResponse( package.Response, 1 );
                    PurgeViaSamplerNotAvailableReasons_StatusChanged( reasonValue );
                    return;
                }

                // Any other unsolicited line is offered to every registered property, each of
                // which picks out its own symbol.
                foreach ( IVanquish_Property property in m_Properties )
                {
                    if ( property != null )
                        property.UpdateParameter( package );
                }
            }

            // Child modules see every package, solicited or not, unless an earlier branch
            // returned.
            foreach ( IVanquish_Module module in m_Modules )
            {
                if ( null != module )
                    module.OnStatusChange( package );
            }

        }

        /// <summary>
        /// Called when it is detected that the instrument cannot launch methods any more, but the data pump needs to shut down
        /// </summary>
        public void OnRevoked( IPort_User port )
        {
            // Revocation is only forwarded; this unit has no own state to release.
            foreach ( IVanquish_Module module in m_Modules )
            {
                if ( null != module )
                    module.OnRevoked( port );
            }
        }

        /// <summary>
        /// A is derived as 100 minus the sum of all other components with a value, e.g. B = 30 and
        /// C = 20 give A = 50; a sum above 100 sets A to 0 instead of a negative value.
        /// </summary>
        private void UpdateGradientAPnt()
        {
            double sum = 0.0;
            for ( int i = 1; i < m_NumberOfSolvents; i++ )
            {
                if ( m_FlowHandler.ComponentProperties[i] != null )
                {
                    if ( m_FlowHandler.ComponentProperties[(int)i].Value.HasValue )
                        sum += m_FlowHandler.ComponentProperties[(int)i].Value.Value;
                }
            }

            if ( sum <= 100 )
            {
                m_FlowHandler.ComponentProperties[0].Update( 100.0 - sum );
            }
            else
            {
                m_FlowHandler.ComponentProperties[0].Update( 0.0 );
            }
        }
        #endregion Properties	

        #region IVanquish_Module

        /// <summary>
        /// Enables the retrieval of inner-defined modules if there are some
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                return m_Modules;
            }
        }

        public string NotReadyCause
        {
            get
            {
                // Copied once so the switch and the returned text refer to the same mode.
                FlowModeEnums flowMode = m_nominalFlowMode;
                switch ( flowMode )
                {
                    case FlowModeEnums.Purge:
                    case FlowModeEnums.PurgeHold:
                        return Properties.Resources.NotReadyCausePurging;
                    default:
                        break;
                }

                return string.Empty;
            }
        }

        #endregion IVanquish_Module

        #region flowhandler

        /// <summary>
        /// Subscribed in Init but intentionally left empty.
        /// </summary>
        private void m_rampHandler_FlowValuesUpdated( object sender, CmHelpers.FlowUpdatedEventArgs args )
        {
            // Attention: Do not do anything here, as this is called in main thread
        }

        /// <summary>
        /// Attaches a fresh PreflightFlowUnit under this flow index to the flow handler run
        /// context; the pressure limits are seeded from the pressure module only for pre-execution
        /// checks and manual ready checks, and stay null otherwise until the program sets them.
        /// </summary>
        private void OnPreflightBegin( PreflightEventArgs args )
        {
            if ( args.RunContext != null)
            {
                // Set up a new runContext custom data section for this solvent unit if necessary
                FlowHandlerRunContext rc = args.RunContext.CustomData as FlowHandlerRunContext;
                if ( rc != null )
                {
                    PreflightFlowUnit pfUnit = new PreflightFlowUnit();
                    if ( args.RunContext.IsPreExecCheck || (args.RunContext.IsReadyCheck && args.RunContext.IsManual ) )
                    {
                        pfUnit.currentUpperPressLimit = PressureModule.PressureCurrentUpperLimit;
                        pfUnit.currentLowerPressLimit = PressureModule.PressureCurrentLowerLimit;
                    }
                    rc.SetCustomData( m_FlowIdx, pfUnit );
                }
            }
        }

        private void OnPreflightEnd( PreflightEventArgs args )
        {
            // Does nothing when the run context carries no flow handler data for this unit.
            CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( args.RunContext.CustomData );
            if ( pfData == null )
                return;

            // In a program, setting the curve in some time steps but not in others that change
            // solvents is reported as an error.
            if ( !args.RunContext.IsManual && pfData.bTimestampWithoutCurveSetting )
            {
                if ( pfData.bCurveSetInThisPGM )
                    m_PumpDevice.AuditMessage( AuditLevel.Error, Properties.Resources.PF_Error_CurveAlwaysOrNever );
            }

            // Always runs the common maximum ramp time check, independent of the curve result.
            CommonPreflightChecks.PreflightCheckForMaximumRampTime( args, m_PumpDevice );
        }

        /// <summary>
        /// Records the new lower limit for this time stamp; when the upper limit was set in the
        /// same time stamp both are checked together right away, otherwise OnPreflightSync checks
        /// the single change.
        /// </summary>
        private void m_ModulePressure_OnPreflightSetLowerPressure( SetPropertyEventArgs args )
        {
            if ( args != null && args.RunContext != null )
            {
                SetDoublePropertyEventArgs newLowerLimitArgs = args as SetDoublePropertyEventArgs;
                PreflightFlowUnit pfFlowUnit = GetFlowHandlerCustomPreflightData( args.RunContext.CustomData ) as PreflightFlowUnit;
                if ( newLowerLimitArgs != null && pfFlowUnit != null )
                {
                    if ( newLowerLimitArgs.NewValue.HasValue )
                    {
                        pfFlowUnit.currentLowerPressLimit = newLowerLimitArgs.NewValue;
                        pfFlowUnit.lowerLimitSetThisTimeStamp = true;
                        if ( pfFlowUnit.upperLimitSetThisTimeStamp && pfFlowUnit.lowerLimitSetThisTimeStamp )
                            pfFlowUnit.issuedPressureError =
                                PressureModule.CheckPressureLimits( pfFlowUnit.currentLowerPressLimit.Value,
                                                                    pfFlowUnit.currentUpperPressLimit.Value );
                    }
                }
            }
        }

        /// <summary>
        /// Records the new upper limit and checks it against the flow/pressure footprint; when the
        /// flow is ramping at this time the previous upper limit is checked as well, because the
        /// old limit still applies during the ramp.
        /// </summary>
        private void m_ModulePressure_OnPreflightSetUpperPressure( SetPropertyEventArgs args )
        {
            if ( args != null && args.RunContext != null )
            {
                PreflightFlowUnit pfFlowUnit = GetFlowHandlerCustomPreflightData( args.RunContext.CustomData ) as PreflightFlowUnit;
                CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( args.RunContext.CustomData );
                if ( pfFlowUnit != null )
                {
                    // Saved before the new value overwrites it, for the second footprint check
                    // below.
                    double? oldUpperPressureLimit = pfFlowUnit.currentUpperPressLimit;

                    bool bFlowRampWillChange = false;
                    RetentionTime retTime = ( args.RetentionTime != null ) ? args.RetentionTime : new RetentionTime();

                    SetDoublePropertyEventArgs newUpperLimitArgs = args as SetDoublePropertyEventArgs;
                    if ( newUpperLimitArgs != null )
                    {
                        if ( newUpperLimitArgs.NewValue.HasValue )
                        {
                            pfFlowUnit.currentUpperPressLimit = newUpperLimitArgs.NewValue.Value;
                            pfFlowUnit.upperLimitSetThisTimeStamp = true;
                            if ( pfFlowUnit.upperLimitSetThisTimeStamp && pfFlowUnit.lowerLimitSetThisTimeStamp )
                                pfFlowUnit.issuedPressureError =
                                    PressureModule.CheckPressureLimits( pfFlowUnit.currentLowerPressLimit.Value,
                                                                        pfFlowUnit.currentUpperPressLimit.Value );
                        }
                    }

                    RetentionTime rt = ( args.RetentionTime != null ) ? args.RetentionTime : new RetentionTime();
                    double flowAtThisTimeStep = 0.0;
                    // Flow at this step comes from the program's flow ramp when there is one,
                    // otherwise from the nominal flow during a ready check, and stays 0.0
                    // otherwise, which skips the footprint check.
                    if ( pfData != null && pfData.m_flowRamp != null )
                    {
                        flowAtThisTimeStep = pfData.m_flowRamp.ValueAt( rt );
                        if ( pfData.m_flowRamp.IsActiveRampAt( retTime ) && !pfData.m_flowRamp.IsConstant )
                            bFlowRampWillChange = true;
                    }
                    else if ( args.RunContext.IsReadyCheck )
                    {
                        if ( m_FlowHandler.FlowNominalProperty.Value.HasValue )
                            flowAtThisTimeStep = m_FlowHandler.FlowNominalProperty.Value.Value;
                    }

                    // The footprint check runs only for positive flow in non-manual runs, and only
                    // until the first footprint warning of this run.
                    if ( flowAtThisTimeStep > 0.0 && !args.RunContext.IsManual &&
                         !pfFlowUnit.issuedFootprintErrorPress &&
                         newUpperLimitArgs != null )
                    {
                        if ( newUpperLimitArgs.NewValue.HasValue )
                        {
                            pfFlowUnit.issuedFootprintErrorPress = CheckPressureAndFlowFootprint( ( double )newUpperLimitArgs.NewValue.Value, flowAtThisTimeStep, false, retTime );
                            if ( bFlowRampWillChange && oldUpperPressureLimit.HasValue && !pfFlowUnit.issuedFootprintErrorPress )
                            {
                                pfFlowUnit.issuedFootprintErrorPress = CheckPressureAndFlowFootprint( oldUpperPressureLimit.Value, flowAtThisTimeStep, false, retTime );
                            }
                        }
                    }
                }
            }
        }

        private void OnPreflightLatch( PreflightEventArgs args )
        {
            // At each latch the per-time-stamp flags are reset: curve set, ramp count and which
            // pressure limits were set.
            CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( args.RunContext.CustomData );
            if ( pfData != null )
            {
                pfData.bCurveSetInThisTimestamp = false;
                pfData.noOfRamps = 0;
            }

            PreflightFlowUnit pfFlowUnit = GetFlowHandlerCustomPreflightData( args.RunContext.CustomData ) as PreflightFlowUnit;
            if ( pfFlowUnit != null )
            {
                pfFlowUnit.lowerLimitSetThisTimeStamp = false;
                pfFlowUnit.upperLimitSetThisTimeStamp = false;
            }
        }

        private void OnPreflightSync( PreflightEventArgs args )
        {
            CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( args.RunContext.CustomData );

            // A time step that set a solvent without setting the curve is flagged for the check in
            // OnPreflightEnd.
            if ( pfData != null && pfData.bAtLeastOneSolventSetAtThisTimeStep && !pfData.bCurveSetInThisTimestamp )
                pfData.bTimestampWithoutCurveSetting = true;

            // check the pressure limits for validity (if both have to be set this time stamp)
            PreflightFlowUnit pfFlowUnit = GetFlowHandlerCustomPreflightData( args.RunContext.CustomData ) as PreflightFlowUnit;
            if ( pfFlowUnit != null )
            {
                // Exactly one limit set in this time stamp is checked here against the stored
                // other limit; both set are already checked in the setters, neither set needs no
                // check.
                if ( pfFlowUnit.lowerLimitSetThisTimeStamp ^ pfFlowUnit.upperLimitSetThisTimeStamp ) // exclusive or
                {
                    if ( pfFlowUnit.currentLowerPressLimit.HasValue && pfFlowUnit.currentUpperPressLimit.HasValue )
                    {
                        pfFlowUnit.issuedPressureError =
                            PressureModule.CheckPressureLimits( pfFlowUnit.currentLowerPressLimit.Value,
                                                                pfFlowUnit.currentUpperPressLimit.Value );
                    }
                }
            }
        }

        /// <summary>
        /// A curve ramp counts as setting the curve, both for the whole program and for the current
        /// time stamp.
        /// </summary>
        private void m_prop_Curve_OnPreflightSetRamp( SetRampEventArgs args )
        {
            IRunContext runContext = args.RunContext;
            if ( runContext != null )
            {
                CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( runContext.CustomData );
                if ( pfData != null )
                {
                    pfData.bCurveSetInThisPGM = true;
                    pfData.bCurveSetInThisTimestamp = true;
                }
            }
        }

        private void m_prop_Curve_OnPreflightSetProperty( SetPropertyEventArgs args )
        {
            IRunContext runContext = args.RunContext;
            if ( runContext != null )
            {
                CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( runContext.CustomData );
                if ( pfData != null )
                {
                    pfData.bCurveSetInThisPGM = true;
                    pfData.bCurveSetInThisTimestamp = true;
                }
            }
        }


        /// <summary>
        /// Checks alarm settings for any flow value; for positive flow it checks the rear seal
        /// washing in manual ready checks and the footprint against the current upper limit in
        /// non-manual runs, at most once per run.
        /// </summary>
        private void OnPreflightSetFlowProperty( SetPropertyEventArgs args )
        {
            SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
            if ( doubleArgs.NewValue.HasValue )
            {
                //check preflight alarm settings
                m_Driver.Main.PreflightCheckAlarm( args.RunContext, args.Property );
                if ( doubleArgs.NewValue.Value > 0.0 )
                {
                    if ( m_Driver.Main.RearSealModule != null && doubleArgs.RunContext.IsReadyCheck &&
                         doubleArgs.RunContext.IsManual )
                    {
                        m_Driver.Main.RearSealModule.CheckPreflightDryWashingSystem();
                    }

                    PreflightFlowUnit pfFlowUnit = GetFlowHandlerCustomPreflightData( args.RunContext.CustomData ) as PreflightFlowUnit;
                    if ( pfFlowUnit != null && pfFlowUnit.currentUpperPressLimit.HasValue )
                    {
                        if ( !args.RunContext.IsManual && !pfFlowUnit.issuedFootprintErrorFlow )
                        {
                            RetentionTime retTime = ( args.RetentionTime != null ) ? args.RetentionTime : new RetentionTime();
                            pfFlowUnit.issuedFootprintErrorFlow = CheckPressureAndFlowFootprint( pfFlowUnit.currentUpperPressLimit.Value,
                                                                                                 doubleArgs.NewValue.Value, true,
                                                                                                 retTime );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the ramp, then applies the alarm and footprint checks to the ramp's start value;
        /// unlike the property check this footprint check is not limited to non-manual runs.
        /// </summary>
        private void OnPreflightSetFlowRamp( SetRampEventArgs args )
        {
            OnPreflightSetRamp( args );

            //check preflight alarm settings
            SetDoubleRampEventArgs doubleRampArgs = args as SetDoubleRampEventArgs;
            if ( doubleRampArgs.StartValue.HasValue )
            {
                m_Driver.Main.PreflightCheckAlarm( args.RunContext, args.Property );
                if ( doubleRampArgs.StartValue.Value > 0.0 )
                {
                    PreflightFlowUnit pfFlowUnit = GetFlowHandlerCustomPreflightData( args.RunContext.CustomData ) as PreflightFlowUnit;
                    if ( pfFlowUnit != null && pfFlowUnit.currentUpperPressLimit.HasValue )
                    {
                        if ( !pfFlowUnit.issuedFootprintErrorFlow )
                        {
                            RetentionTime retTime = ( args.RetentionTime != null ) ? args.RetentionTime : new RetentionTime();
                            pfFlowUnit.issuedFootprintErrorFlow = CheckPressureAndFlowFootprint( pfFlowUnit.currentUpperPressLimit.Value,
                                                                                                 doubleRampArgs.StartValue.Value, true,
                                                                                                 retTime );
                        }
                    }
                }
            }
        }

        private void OnPreflightSetGradRamp( SetRampEventArgs args )
        {
            this.m_Driver.DumpWithSource( m_PumpDevice.Name, "Got PreflightRamp: {0} at {1}, Duration {2}",
                                          args.Property.Name,
                                          args.RetentionTime.Minutes, args.Duration.Minutes );
            OnPreflightSetRamp( args );
        }

        /// <summary>
        /// Counts ramps per time stamp in the flow handler preflight data; OnPreflightLatch resets
        /// the count.
        /// </summary>
        private void OnPreflightSetRamp( SetRampEventArgs args )
        {
            IRunContext runContext = args.RunContext;
            if ( runContext != null )
            {
                FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( runContext.CustomData );
                if ( pfData != null )
                    pfData.noOfRamps++;
            }
        }

        /// <summary>
        /// Flow handler preflight data is indexed 0-based (flow index minus one); returns null when
        /// the blob is not a FlowHandlerRunContext.
        /// </summary>
        private CmHelpers.FlowHandlerPreflightData GetFlowHandlerPreflightData( object blob )
        {
            FlowHandlerRunContext pfData = blob as FlowHandlerRunContext;
            if ( pfData != null )
                return pfData.FlowHandlerPreflightData( m_FlowIdx - 1 );
            return null;
        }

        /// <summary>
        /// Custom data is stored under the unchanged flow index by OnPreflightBegin, so both
        /// lookups must use the same index rules.
        /// </summary>
        private object GetFlowHandlerCustomPreflightData( object blob )
        {
            FlowHandlerRunContext pfData = blob as FlowHandlerRunContext;
            if ( pfData != null )
                return pfData.CustomData( m_FlowIdx );
            return null;
        }

        /// <summary>
        /// Walks the batch in order, carrying the curve from one entry to the next: an entry that
        /// sets solvents without setting a curve errors when the carried curve is anything but 5.
        /// It then replays each entry's pressure limit assignments and checks the limits at every
        /// latch step, starting from the current module limits and stopping after the first error
        /// in the batch.
        /// </summary>
        private void m_PumpDevice_OnBatchPreflightEnd( BatchPreflightEventArgs args )
        {
            // check that there is ONE curve for all samples in this batch
            if ( m_prop_Curve != null )
            {
                int? curveEquation = m_prop_Curve.Value;
                int entryNumber = 0;
                double lowerLimit = PressureModule.PressureCurrentLowerLimit;
                double upperLimit = PressureModule.PressureCurrentUpperLimit;
                bool issuedPressureError = false;
                foreach ( IBatchEntryPreflight entryPreflight in args.BatchPreflight.Entries )
                {
                    entryNumber++;
                    if ( entryPreflight != null && entryPreflight.RunContext != null )
                    {
                        CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( entryPreflight.RunContext.CustomData );
                        if ( pfData != null )
                        {
                            if ( pfData.bCurveSetInThisPGM )
                                curveEquation = pfData.nCurveSetAtThisTimeStep;
                            else
                            {
                                if ( pfData.AtLeastOneSolventSet && curveEquation.HasValue && curveEquation.Value != 5 )
                                    m_PumpDevice.AuditMessage( AuditLevel.Error, String.Format( Properties.Resources.PF_Err_NoCurveSet, entryNumber, args.BatchPreflight.Entries.Count ) );
                            }

                            // now check limits
                            PreflightFlowUnit pfFlowUnit = GetFlowHandlerCustomPreflightData( entryPreflight.RunContext.CustomData ) as PreflightFlowUnit;
                            // Entries that already reported a pressure error during their own
                            // preflight are skipped to avoid a duplicate message.
                            if ( entryPreflight.RunContext != null && pfFlowUnit != null && !issuedPressureError )
                            {
                                if ( !pfFlowUnit.issuedPressureError )
                                {
                                    foreach ( IProgramStep progStep in entryPreflight.RunContext.ProgramSteps )
                                    {
                                        IPropertyAssignmentStep pa = progStep as IPropertyAssignmentStep;
                                        ILatchStep latch = progStep as ILatchStep;

                                        if ( pa != null && pa.Property == PressureModule.UpperLimitProperty )
                                        {
                                            IDoublePropertyValue val = pa.Value as IDoublePropertyValue;
                                            if ( val.Value.HasValue )
                                                upperLimit = val.Value.Value;
                                        }
                                        else if ( pa != null && pa.Property == PressureModule.LowerLimitProperty )
                                        {
                                            IDoublePropertyValue val = pa.Value as IDoublePropertyValue;
                                            if ( val.Value.HasValue )
                                                lowerLimit = val.Value.Value;
                                        }
                                        else if ( latch != null && !issuedPressureError )
                                        {
                                            issuedPressureError = PressureModule.CheckPressureLimits( lowerLimit, upperLimit );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void m_PumpDevice_OnLatch( RuntimeEventArgs args )
        {

        }

        /// <summary>
        /// Sends everything collected since the last sync as one firmware transaction: BeginTxn,
        /// the flow segment, composition segments B onward, zero points for unused components, LPG
        /// consistency corrections, then Commit, after which the flag is cleared.
        /// </summary>
        private void m_PumpDevice_OnSync( RuntimeEventArgs args )
        {
            if ( m_bRampTransactionRequired )
            {
                // prepare ramps for flow and each solvent
                RetentionTime retTime = new RetentionTime();     // Retentiontime for ramp segments

                VanquishCommPackage vanCmd = new VanquishCommPackage(
                    String.Format( "Flow{0:d1}.BeginTxn=1", m_FlowIdx ), OnSendRampSegmentCallback );
                m_CommLink.TaskSend( vanCmd );

                // Composition segments use the curve property value, or 5 when there is no curve
                // property or it has no value; the flow segment below always uses 5.
                int curve = m_prop_Curve != null ?
                    ( m_prop_Curve.Value.HasValue ? m_prop_Curve.Value.Value : 5 ) :
                    5;
                if ( m_thisTimeStep_FlowRampSegment != null )
                {
                    SendFlowRampStep( m_thisTimeStep_FlowRampSegment, 5 );
                    retTime = m_thisTimeStep_FlowRampSegment.StartTime;
                    m_currentFlowRampSegment = m_thisTimeStep_FlowRampSegment;

                    // A new flow segment restarts a stopped pump: StopFlow becomes Running,
                    // StopFlowHold becomes Hold (with Running as the mode after the hold), and an
                    // unsolicited stop resumes the nominal mode, with purge modes mapped to
                    // Running or Hold.
                    if ( m_nominalFlowMode == FlowModeEnums.StopFlow )
                    {
                        TaskSetFlowMode( FlowModeEnums.Running );
                        m_bFlowStoppedUnsolicited = false;
                    }
                    else if ( m_nominalFlowMode == FlowModeEnums.StopFlowHold )
                    {
                        TaskSetFlowMode( FlowModeEnums.Hold );
                        if ( m_flowModeBeforeHold == FlowModeEnums.StopFlow )
                            m_flowModeBeforeHold = FlowModeEnums.Running;
                        m_bFlowStoppedUnsolicited = false;
                    }
                    else if ( m_bFlowStoppedUnsolicited )
                    {
                        if ( m_nominalFlowMode == FlowModeEnums.Purge )
                            TaskSetFlowMode( FlowModeEnums.Running );
                        else if ( m_nominalFlowMode == FlowModeEnums.PurgeHold )
                            TaskSetFlowMode( FlowModeEnums.Hold );
                        else
                            TaskSetFlowMode( m_nominalFlowMode );
                        m_bFlowStoppedUnsolicited = false;
                        if ( m_flowModeBeforeHold == FlowModeEnums.Purge )
                            m_flowModeBeforeHold = FlowModeEnums.Running;
                    }
                }
                // Starts at 1 because A is never sent; indices up to 5 cover components B to F.
                for ( int i = 1; i < 6; i++ )  // For Device B-D
                {
                    if ( m_thisTimeStep_ComponentRampSegment[i] != null )
                    {
                        SendCompositionRampStep( i, m_thisTimeStep_ComponentRampSegment[i], curve );
                        retTime = m_thisTimeStep_ComponentRampSegment[i].StartTime;
                        m_currentComponentRampSegment[i] = m_thisTimeStep_ComponentRampSegment[i];
                    }

                    // Hack for missing Gradxxx command on graphics pump device (Should be default aside of A)
                    if ( i >= m_NumberOfSolvents && !m_sendOnce[i] )
                    {
                        string cmd = String.Format( "Flow{0:d1}.Grad{1}Pnt=0", m_FlowIdx, (char)( 'A' + i ) );
                        m_CommLink.TaskSend( new VanquishCommPackage( cmd, OnSendRampSegmentCallback ) );
                        m_sendOnce[i] = true;
                    }
                }
                // Runs after the current segments were updated above, and in every case ends by
                // clearing this step's segments.
                AddConsistencyRamps( curve );

                // Commit all
                vanCmd = new VanquishCommPackage( String.Format( "Flow{0:d1}.Commit=", m_FlowIdx ), OnSendRampSegmentCallback );
                m_CommLink.TaskSend( vanCmd );

                m_bRampTransactionRequired = false;
                System.Diagnostics.Trace.TraceInformation( "Received Sync with Ramp: {0:f3}\n", retTime.Minutes );
            }
        }

        /// <summary>
        /// Checks that all non zero ramps together should sum up exactly to 100.0 if possible
        /// If they do not, and there is at least one solvent kept at a right constant value,
        /// these are corrected
        /// </summary>
        private void AddConsistencyRamps( int curve )
        {
            // Only the LPG model IDs get composition corrections; all others just discard this
            // step's segments.
            Brimerel.Vanquish.Utils.VPUMP_ModelIDs id = m_Driver.Cfg.PumpModelID;
            switch ( id )
            {
                case VPUMP_ModelIDs.VIBR:
                case VPUMP_ModelIDs.LPG_isocratic:
                case VPUMP_ModelIDs.LPG_VG9101_1:
                    {
                        AddConsistencyRampsLPG( curve );
                    }
                    break;
                default:
                    CleanupThisTimeStepRamps();
                    break;
            }
        }

        /// <summary>
        /// Checks that all non zero ramps together should sum up exactly to 100.0
        /// If they do not, and there is at least one solvent kept at a right constant value,
        /// these are corrected
        /// </summary>
        private void AddConsistencyRampsLPG( int curve )
        {
            // Sums the current values of B onward and remembers the last component that received a
            // new constant segment in this step; that segment's start time and duration are reused
            // for corrections.
            double sumCurrent = 0.0;
            int copyFrom = 0;

            for ( int i = 1; i < m_NumberOfSolvents; i++ )
            {
                sumCurrent += m_currentComponentRampSegment[i].StartValue;
                if ( m_thisTimeStep_ComponentRampSegment[i] != null && m_thisTimeStep_ComponentRampSegment[i].IsConstant )
                    copyFrom = i;
            }
            // Only when the sum exceeds 100 and a constant template exists, unchanged constant
            // components are reduced. Example: B held at 60, C newly set to 50 gives 110; B is
            // sent at 50 with C's timing and the sum becomes 100.
            if ( sumCurrent > 100.0 )
            {
                for ( int i = 1; i < m_NumberOfSolvents && sumCurrent > 100.0 && copyFrom > 0; i++ )
                {
                    if ( m_thisTimeStep_ComponentRampSegment[i] == null && m_currentComponentRampSegment[i] != null &&
                         m_currentComponentRampSegment[i].IsConstant )
                    {
                        if ( m_currentComponentRampSegment[i].EndValue > sumCurrent - 100.0 )
                        {
                            // The remaining excess fits into this component, so only the excess is
                            // removed and the loop ends.
                            SendCompositionCorrectionStep( i, copyFrom, -( sumCurrent - 100.0 ), curve );
                            sumCurrent = 100.0;
                        }
                        else
                        {
                            // The excess is larger than this component, so it is brought to zero
                            // and the rest is taken from later components.
                            SendCompositionCorrectionStep( i, copyFrom, -m_currentComponentRampSegment[i].EndValue, curve );
                            sumCurrent -= m_currentComponentRampSegment[i].EndValue;
                        }
                    }
                }
            }
            CleanupThisTimeStepRamps();
        }

        /// <summary>
        /// Builds the corrected segment from the component's current start value plus the
        /// (negative) correction, with the template component's duration and start time, and
        /// records it as the component's current segment.
        /// </summary>
        private void SendCompositionCorrectionStep( int compIdx, int copyFrom, double correctionValue, int curve )
        {
            RampSegment segment =
                new RampSegment( m_currentComponentRampSegment[compIdx].StartValue + correctionValue,
                                  m_thisTimeStep_ComponentRampSegment[copyFrom].Duration,
                                  m_FlowHandler.ComponentProperties[compIdx],
                                  m_thisTimeStep_ComponentRampSegment[copyFrom].StartTime );
            SendCompositionRampStep( compIdx, segment, curve );
            m_currentComponentRampSegment[compIdx] = segment;
        }


        /// <summary>
        /// Empties all six slots, not just the configured solvents, then traces the current
        /// segments.
        /// </summary>
        private void CleanupThisTimeStepRamps() // could be also inline, but for more context understanding ...
        {
            m_thisTimeStep_FlowRampSegment = null;
            for ( int i = 0; i < 6; i++ )
                m_thisTimeStep_ComponentRampSegment[i] = null;

            System.Diagnostics.Trace.WriteLine( " ---- Current Ramp Info -----------------" );
            for ( int i = 0; i < m_NumberOfSolvents; i++ )
            {
                if ( m_currentComponentRampSegment[i] != null )
                {
                    System.Diagnostics.Trace.TraceInformation( "Property {0}: Start {1:f3}, End {2:f3}, Duration = {3:f3}\n",
                                                               m_currentComponentRampSegment[i].Property.Owner.Name,
                                                               m_currentComponentRampSegment[i].StartValue,
                                                               m_currentComponentRampSegment[i].EndValue,
                                                               m_currentComponentRampSegment[i].Duration );
                }
            }
            System.Diagnostics.Trace.WriteLine( " ---- Current Ramp Info End -----------------" );
        }

        /// <summary>
        /// Maps run broadcasts onto flow modes: clock start releases hold variants, clock stop
        /// resets the gradient and forgets the program clock, Hold stops the flow while holding,
        /// ErrorClear/Reset switch to the hold variant of the current mode, and EndHold/Error
        /// restore the mode saved before the hold.
        /// </summary>
        private void OnBroadcast( BroadcastEventArgs args )
        {
            m_Driver.DumpWithSource( m_PumpDevice.Name, "Broadcast: {0}",
                                     args.Broadcast.ToString() );
            switch ( args.Broadcast )
            {
                // if we get a clock start, start pumping
                case Broadcast.ClockStart:
                    m_Driver.DumpWithSource( m_PumpDevice.Name, "Received Clock Start" );
                    // A clock start clears both local flags before the hold variants are released.
                    m_bFlowStopped = false;
                    m_bFlowHolded = false;

                    switch( m_nominalFlowMode )
                    {
                        case FlowModeEnums.Hold:
                            TaskSetFlowMode( FlowModeEnums.Running );
                            break;
                        case FlowModeEnums.StopFlowHold:
                            TaskSetFlowMode( FlowModeEnums.StopFlow );
                            break;
                        case FlowModeEnums.PurgeHold:
                            TaskSetFlowMode( FlowModeEnums.Purge );
                            break;

                    }
                    break;
                // if we got a clock stop, stop pumping
                case Broadcast.ClockStop:
                    m_Driver.DumpWithSource( m_PumpDevice.Name, "Received Clock Stop" );

                    // reset gradient ( Analytical Heads only )
                    string cmd = string.Format( "Flow{0:d}.GradReset={1:d}", m_FlowIdx, 0 );
                    // Resets the gradient with parameter 0 and forgets the program clock, so later
                    // mode changes are sent without a time stamp.
                    m_CommLink.TaskSend( new VanquishCommPackage( cmd, OnSendCommandCallback ) );
                    m_latestPGMWithClock = null;
                    if ( m_Driver.Cfg.IsDebugMode )
                        DDKDevice.AuditMessage( AuditLevel.InstrumentFile, "Send GradReset:" );
                    if ( m_nominalFlowMode == FlowModeEnums.Hold )
                    {
                        TaskSetFlowMode( FlowModeEnums.Running );
                    }

                    break;
                case Broadcast.Hold:
                    // Only the first hold records the mode to return to; an unsolicited stop is
                    // remembered as StopFlow so the hold end does not restart flow.
                    if ( !m_bFlowHolded )       // update this when we hold for the second time
                    {
                        if ( !m_bFlowStoppedUnsolicited )
                            m_flowModeBeforeHold = m_nominalFlowMode;
                        else
                            m_flowModeBeforeHold = FlowModeEnums.StopFlow;
                    }
                    m_bFlowStopped = true;
                    m_bFlowHolded = true;
                    // Stop at least hold anyway as requested
                    switch( m_nominalFlowMode )
                    {
                        case FlowModeEnums.StopFlowHold:
                            break;
                        default:
                            TaskSetFlowMode( FlowModeEnums.StopFlowHold );
                            break;
                    }
                    break;
                case Broadcast.ErrorClear:
                case Broadcast.Reset:
                    if ( !m_bFlowHolded )       // update this when we hold for the second time
                    {
                        if ( !m_bFlowStoppedUnsolicited )
                            m_flowModeBeforeHold = m_nominalFlowMode;
                        else
                            m_flowModeBeforeHold = FlowModeEnums.StopFlow;
                    }
                    m_bFlowHolded = true;

                    // Running goes to Hold, StopFlow or an unsolicited stop goes to StopFlowHold,
                    // Purge goes to PurgeHold; other modes are left unchanged.
                    if ( m_nominalFlowMode == FlowModeEnums.Running && !m_bFlowStoppedUnsolicited )
                        TaskSetFlowMode( FlowModeEnums.Hold );
                    else if ( m_nominalFlowMode == FlowModeEnums.StopFlow || m_bFlowStoppedUnsolicited )
                        TaskSetFlowMode( FlowModeEnums.StopFlowHold );
                    else if ( m_nominalFlowMode == FlowModeEnums.Purge )
                        TaskSetFlowMode( FlowModeEnums.PurgeHold );
                    break;
                case Broadcast.EndHold:
                case Broadcast.Error:
	                // Cleared for Error as well, so the next hold records a fresh mode.
	                m_bFlowHolded = false;          // make it sure also for error, which is not a real hold
                    if ( m_bFlowStopped )
                    {
                        m_bFlowStopped = false;
                    }
                    if ( (int)m_nominalFlowMode == 0 || m_nominalFlowMode == FlowModeEnums.Hold )
                    {
                        TaskSetFlowMode( m_flowModeBeforeHold );
                    }
                    else if ( m_nominalFlowMode == FlowModeEnums.PurgeHold )
                    {
                        // When a held purge ends after its configured time has passed since the
                        // purge start, the pre-purge mode is restored instead of purging again;
                        // e.g. purge time 60 s and hold ended after 90 s.
                        if ( m_flowModeBeforeHold == FlowModeEnums.Purge && m_prop_PurgeTime != null && m_prop_PurgeTime.Property.Value.HasValue )
                        {
                            if ( ( DateTime.Now - m_latestPurgeStart ).TotalSeconds > m_prop_PurgeTime.Property.Value.Value )
                                TaskSetFlowMode( m_modeBeforePurge );
                            else
                                TaskSetFlowMode( m_flowModeBeforeHold );
                        }
                        else
                            TaskSetFlowMode( m_flowModeBeforeHold );
                    }
                    break;
            }
        }

        /// <summary>
        /// For a program with a start time and a positive length this sets the firmware base time,
        /// resets the gradient, optionally starts flow at the initial value, and records the
        /// program so TaskSetFlowMode can time-stamp later mode changes.
        /// </summary>
        private void OnTransferPreflightToRun( PreflightEventArgs args )
        {
            RunContextInfo rcInfo = new RunContextInfo( args.RunContext );

            if ( rcInfo != null && rcInfo.PGMStartTime != null && rcInfo.PGMEndTime != null && (rcInfo.PGMEndTime - rcInfo.PGMStartTime) > 0 )
            {
                // if method has speed ramps, the clock has to be re-initialized
                string cmdString = m_FlowIdx == 1 ?
                    string.Format( "SetBaseTime={0:d}", rcInfo.PGMStartTime.Value * 10 ) :
                    string.Format( "SetBaseTime=,{0:d}", rcInfo.PGMStartTime.Value * 10 );
                m_CommLink.TaskSend( new VanquishCommPackage( cmdString, OnSendCommandCallback ) );
                if ( m_Driver.Cfg.IsDebugMode )
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, $"Send SetBaseTime: { cmdString }" );

                // first command for a program with clock
                cmdString = String.Format( "Flow{0:d}.GradReset", m_FlowIdx );
                m_CommLink.TaskSend( new VanquishCommPackage( cmdString, 0, OnSendCommandCallback ) );
                if ( m_Driver.Cfg.IsDebugMode )
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, "Send GradReset:" );

                // Hack to insert a step, as FL cannot cope with flow 0 initial ramps
                double? initialFlow = rcInfo.GetInitialFlowValue( m_FlowHandler.FlowNominalProperty );
                CmHelpers.FlowHandlerPreflightData pfData = GetFlowHandlerPreflightData( args.RunContext.CustomData );
                if ( args.RunContext.IsSample && pfData != null && initialFlow.HasValue && initialFlow.Value > 0.0 )  // this is the only case where the hack makes sense
                {
                    if ( m_nominalFlowMode == FlowModeEnums.StopFlow || m_bFlowStoppedUnsolicited )
                    {
	                    RetentionTime retTime = new RetentionTime( rcInfo.PGMStartTime.Value );
                        RampSegment segment = new RampSegment( initialFlow.Value, 0, m_FlowHandler.FlowNominalProperty, retTime );
                        SendFlowRampStep( segment, 5 );
                        TaskSetFlowMode( FlowModeEnums.Running );
                        m_bFlowStoppedUnsolicited = false;
                    }
                }

                // Both fields are set together; TaskSetFlowMode requires both to send timed mode
                // commands.
                m_latestPGMWithClock = rcInfo;
                m_latestBaseTimeReset = DateTime.Now;
            }
            else
            {
                // Programs without valid start and end times leave the clock state untouched and
                // are only logged in debug mode for non-manual runs.
                if ( rcInfo == null )                                       // Program has to have start and end times
                {
                    if ( m_Driver.Cfg.IsDebugMode && args.RunContext != null && !args.RunContext.IsManual )
                    {
                        this.m_Driver.DumpWithSource( m_PumpDevice.Name, "No valid rcInfo at sample time!" );
                        DDKDevice.AuditMessage( AuditLevel.InstrumentFile, "No valid rcInfo at sample time!" );
                    }
                }
                else
                {
                    // error but do not disturb valid clock_start, in case we do not want to stop right now
                    if ( m_Driver.Cfg.IsDebugMode && rcInfo.PGMStartTime == null && !args.RunContext.IsManual )
                    {
                        this.m_Driver.DumpWithSource( m_PumpDevice.Name, "No valid PGM start time at sample time!" );
                        DDKDevice.AuditMessage( AuditLevel.InstrumentFile, "No valid PGM start time at sample time!" );
                    }
                    if ( m_Driver.Cfg.IsDebugMode && rcInfo.PGMEndTime == null && !args.RunContext.IsManual )
                    {
                        this.m_Driver.DumpWithSource( m_PumpDevice.Name, "No valid PGM end time at sample time!" );
                        DDKDevice.AuditMessage( AuditLevel.InstrumentFile, "No valid PGM end time at sample time!" );
                    }
                }

            }
        }

        /// <summary>
        /// Callback for SetBaseTimeCommand
        /// </summary>
        /// <param name="package">Command (unused)</param>
        public void OnSendCommandCallback( VanquishCommPackage package )
        {
        }

        /// <summary>
        /// Gets the current instantenous equate on the system
        /// </summary>
        /// <param name="eluentIdx">the index of the equate to get, 0 based</param>
        /// <returns>name of the eluent</returns>
        public string GetCurrentEluentName( int eluentIdx )
        {
            // Returns an empty string for indices at or beyond the solvent count or without an
            // equate property.
            if ( eluentIdx < m_NumberOfSolvents && m_FlowHandler.EquateProperties[eluentIdx] != null )
            {
                return m_FlowHandler.EquateProperties[eluentIdx].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// The value is converted from ml/min into the configured flow unit and stored as a
        /// zero-length segment for the next sync, e.g. with a conversion factor of 1000, 0.5
        /// becomes 500.
        /// </summary>
        public void OnSetExternalFlow( RetentionTime ret, double newValue )
        {
            double oldVal = m_flowUnitConverter.PhysUnitConvert( UnitConversion.PhysUnitEnum.mlpermin, m_flowUnitConverter.PhysUnitFindName( m_FlowUnit ), 1.0 );
            m_thisTimeStep_FlowRampSegment =
                new RampSegment( newValue * oldVal, 0, m_FlowHandler.FlowNominalProperty, ret );
            m_thisStepRetentionTime = ret;
            m_bRampTransactionRequired = true;
        }

        /// <summary>
        /// Component 0 (A) is skipped because it is always derived; each other value becomes a
        /// zero-length segment sent at the next sync.
        /// </summary>
        public void OnSetExternalFlowAndComposition( RetentionTime ret, double newFlowVal, double[] newComp )
        {
            OnSetExternalFlow( ret, newFlowVal );
            for ( int i = 1; i < newComp.Length; i++ )
            {
                m_thisTimeStep_ComponentRampSegment[i] =
                    new RampSegment( newComp[i], 0, m_FlowHandler.FlowNominalProperty, ret );
                m_thisStepRetentionTime = ret;
                m_bRampTransactionRequired = true;
            }
        }

        /// <summary>
        /// Passes the value straight to the property, which sends it to the firmware.
        /// </summary>
        public void OnSetMaximumFlowRampUp( double newVal )
        {
            m_prop_MaxRampUp.SendNewValue( newVal );
        }

        public void OnSetMaximumFlowRampDown( double newVal )
        {
            m_prop_MaxRampDown.SendNewValue( newVal );
        }

        /// <summary>
        /// Only records the new flow as this step's segment; an empty value is ignored and nothing
        /// is sent until the next sync.
        /// </summary>
        private void OnSetTotalFlow( SetPropertyEventArgs args )
        {
            SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
            if ( !doubleArgs.NewValue.HasValue )
                return;

            m_thisTimeStep_FlowRampSegment = new RampSegment( doubleArgs );
            m_thisStepRetentionTime = args.RetentionTime;
            m_bRampTransactionRequired = true;
        }

        private void OnSetPropertyGradient( SetPropertyEventArgs args )
        {
            // The component index comes from the second character of the owner's name, e.g. a name
            // whose second character is 'C' gives 2.
            int devIdx = args.Property.Owner.Name[1] - 'A';
            OnSetNewComposition( devIdx, args );
        }

        /// <summary>
        /// Same pattern as the total flow: record the segment, send at the next sync, ignore empty
        /// values.
        /// </summary>
        private void OnSetNewComposition( int compIdx, SetPropertyEventArgs args )
        {
            SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
            if ( !doubleArgs.NewValue.HasValue )
                return;

            m_thisTimeStep_ComponentRampSegment[compIdx] = new RampSegment( doubleArgs );
            m_thisStepRetentionTime = args.RetentionTime;
            m_bRampTransactionRequired = true;
        }
        
        /// <summary>
        /// Records a flow or composition ramp for the next sync. A ramp of zero duration with equal
        /// start and end values marks the end of a clock program and clears m_latestPGMWithClock;
        /// composition ramps without an end value are not stored, although the transaction flag is
        /// still set.
        /// </summary>
        private void OnSetRamp( SetRampEventArgs args )
        {
            SetDoubleRampEventArgs doubleArgs = args as SetDoubleRampEventArgs;
            m_Driver.DumpWithSource( m_PumpDevice.Name, "GetRamp for: {0}, at {1:f}, Duration: {2:f}, Value: {3:f} -> {4:f}",
                            doubleArgs.Property.Owner.Name,
                            ( (SetPropertyEventArgs)doubleArgs ).RetentionTime.Minutes, 
                            ( (SetRampEventArgs)doubleArgs ).Duration.Minutes, 
                            doubleArgs.StartValue, doubleArgs.EndValue );
            // Update RunContext if this is a clock_start_step
            if ( doubleArgs.Duration.HundredthSeconds == 0 && doubleArgs.StartValue == doubleArgs.EndValue )
            {
                m_Driver.DumpWithSource( m_PumpDevice.Name, "EndOfRampPGM: {0}",
                    doubleArgs.Property.Owner.Name );
                m_latestPGMWithClock = null;
            }

            if ( doubleArgs.Property == m_FlowHandler.FlowNominalProperty )
            {
                m_thisTimeStep_FlowRampSegment = new RampSegment( doubleArgs );
                m_thisStepRetentionTime = args.RetentionTime;
            }
            else
            {
                for ( int i = 1; i < m_FlowHandler.ComponentProperties.Length; i++ )
                {
                    if ( doubleArgs.Property == m_FlowHandler.ComponentProperties[i] )
                    {
                        if ( doubleArgs.EndValue.HasValue )
                        {
                            m_thisTimeStep_ComponentRampSegment[i] = new RampSegment( doubleArgs );
                            m_thisStepRetentionTime = args.RetentionTime;
                            break;
                        }
                    }
                }
            }
            m_bRampTransactionRequired = true;
        }

        private void SendFlowRampStep( RampSegment segment, int curve )
        {
            // Assuming ml/min as flow units, so we can just pass prefix "Flow"
            string ident = string.Format( "Flow{0:d1}.FlowPnt", m_FlowIdx );
            SendRampStep( ident, segment, curve, m_FlowFactor );
            m_Driver.DumpWithSource( m_PumpDevice.Name, "Flow Ramp sent: {0:f3} -> {1:f3} ({2:f3} min) Curve: {3:d}",
                                     segment.StartValue, segment.EndValue, segment.Duration, curve );
        }

        private void SendCompositionRampStep( int compIdx, RampSegment segment, int curve )
        {
            // Assuming % as flow units, so we can just pass prefix "FlowA"
            string ident = string.Format( "Flow{0:d1}.Grad{1}Pnt",
                                          m_FlowIdx, new String( Convert.ToChar( compIdx + 'A' ), 1 ) );
            SendRampStep( ident, segment, curve, VanquishPump_Constants.c_gradFactor );
            m_Driver.DumpWithSource( m_PumpDevice.Name, "Composition Ramp sent: {0:f3} -> {1:f3} ({2:f3} min) Curve: {3:d}",
                                     segment.StartValue, segment.EndValue, segment.Duration, curve );
        }

        /// <summary>
        /// A constant segment becomes one point "ident=value"; a ramp becomes two points
        /// "value,time,curve" at the start and at start plus duration, times in milliseconds.
        /// Example: 0.5 to 1.0 from 2 min for 3 min with factor 1000 and curve 5 sends
        /// "=500,120000,5" and "=1000,300000,5".
        /// </summary>
        private void SendRampStep( string ident, RampSegment segment, int curve, double factor )
        {
            if ( segment.IsConstant )
            {
                string cmdPnt = string.Format( "{0}={1:d}",
                                               ident,
                                               Convert.ToInt32( segment.StartValue * factor ) );
                m_CommLink.TaskSend( new VanquishCommPackage( cmdPnt,
                                                              OnSendRampSegmentCallback ) );
                if ( m_Driver.Cfg.IsDebugMode )
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, $"Send C Ramp: {cmdPnt}" );
            }
            else
            {
                string cmdPnt = string.Format( "{0}={1:d},{2:d},{3:d}",
                                               new object[] { ident,
                                               Convert.ToInt32( segment.StartValue * factor ),
                                               Convert.ToInt32( ( segment.StartTime.Minutes ) * 60.0 * 1000.0 ),
                                               curve } );
                m_CommLink.TaskSend( new VanquishCommPackage( cmdPnt,
                                                              OnSendRampSegmentCallback ) );
                if ( m_Driver.Cfg.IsDebugMode )
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, $"Send Ramp S: {cmdPnt}" );

                cmdPnt = string.Format( "{0}={1:d},{2:d},{3:d}",
                                        new object[] { ident,
                                        Convert.ToInt32( segment.EndValue * factor ),
                                        Convert.ToInt32((segment.StartTime.Minutes + segment.Duration ) * 60.0 * 1000.0),
                                        curve });
                m_CommLink.TaskSend( new VanquishCommPackage( cmdPnt, 
                                                              OnSendRampSegmentCallback ) );
                if ( m_Driver.Cfg.IsDebugMode )
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, $"Send Ramp E: {cmdPnt}" );
            }
        }

        /// <summary>
        /// Only the ramp's end value is kept as the curve; it takes effect for composition segments
        /// at the next sync.
        /// </summary>
        private void m_prop_Curve_OnSetRamp( SetRampEventArgs args )
        {
            SetDoubleRampEventArgs doubleArgs = args as SetDoubleRampEventArgs;
            if ( doubleArgs != null )
            {
                if ( doubleArgs.EndValue.HasValue )
                {
                    int curve = Convert.ToInt32( doubleArgs.EndValue.Value );
                    m_prop_Curve.Update( curve );
                }
            }
        }
        /// <summary>
        /// Stored locally only; OnSync reads it when it sends composition segments.
        /// </summary>
        private void m_prop_Curve_OnSetProperty( SetPropertyEventArgs args )
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    m_prop_Curve.Update( intArgs.NewValue.Value );
                }
            }
        }

        /// <summary>
        /// Shared callback for every ramp and transaction command: a firmware error aborts with the
        /// parsed reason and logs the command, no error and communication errors are silent, and
        /// any other result aborts with an unknown-error text.
        /// </summary>
        public void OnSendRampSegmentCallback( VanquishCommPackage cmd )
        {
            string reason;
            string source;
            AuditLevel level;

            switch ( cmd.Result )
            {
                case ECommunicationResults.FirmwareError_PossibleCritical:
                    ParseErrorMessage.ParseMessage( cmd.Response, m_CommLink.FirmwareErrorList, out reason, out source, out level );
                    string prefix = m_CommLink.GetPrefixFromSource( source );
                    DDKDevice.AuditMessage( AuditLevel.Abort, string.Format( Properties.Resources.ErrSetRampSegment_F,
                                                                             prefix + reason ) );
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, string.Format( "Command was {0}", cmd.SendString ) );
                    break;
                case ECommunicationResults.NoError:
                case ECommunicationResults.CommunicationError:
                    break;
                default:
                    DDKDevice.AuditMessage( AuditLevel.Abort, string.Format( Properties.Resources.ErrSetRampSegment_F,
                                                                             Properties.Resources.UnknownError ) );
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, string.Format( "Command was {0}", cmd.SendString ) );
                    break;
            }
        }

        /// <summary>
        /// Switching purge on remembers Running or StopFlow as the mode to return to, starts Purge,
        /// records the start time and freezes actual-flow updates; switching it off restores the
        /// remembered mode.
        /// </summary>
        private void OnSetPurgeProperty( SetPropertyEventArgs args )
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    if ( intArgs.NewValue.Value > 0)
                    {
                        // save mode before purge: Running or StopFlow
                        m_modeBeforePurge = ( m_prop_FlowMode.Property.Value.HasValue && m_prop_FlowMode.Property.Value.Value == (int)FlowModeEnums.Running ? 
                                                        FlowModeEnums.Running : FlowModeEnums.StopFlow );

                        TaskSetFlowMode( FlowModeEnums.Purge );
                        m_latestPurgeStart = DateTime.Now;
                        // update is now turned off, flow will remain at the set value during the purge
                        m_rampHandler.UpdateFlowActual = false;
                    }
                    else
                        TaskSetFlowMode( m_modeBeforePurge );
                }
            }
        }

        /// <summary>
        /// For a manual ready check that turns purge on, checks rear seal washing and warns when
        /// the pressure is not known to be at least 10 bar, unless purge via the sampler is
        /// available.
        /// </summary>
        private void OnPreflightSetPurgeProperty( SetPropertyEventArgs args )
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    m_Driver.Main.PreflightCheckAlarm( args.RunContext, args.Property );
                    if ( intArgs.NewValue.Value == 1 /* Purge actvated */ && intArgs.RunContext.IsReadyCheck && intArgs.RunContext.IsManual )
                    {
                        if ( m_Driver.Main.RearSealModule != null )
                        {
                            m_Driver.Main.RearSealModule.CheckPreflightDryWashingSystem();
                        }
                        // now show a warning if the backpressure is very low (usually means: not in-line/ no column)
                        if ( !(PressureModule.CurrentPressureInBar.HasValue && PressureModule.CurrentPressureInBar.Value >= 10.0) )
                        {
                            if ( !m_prop_PurgeViaSamplerAvailable.Property.Value.HasValue || m_prop_PurgeViaSamplerAvailable.Property.Value.Value != 1 )
                            {
                                m_PumpDevice.AuditMessage( AuditLevel.Warning,
                                                           Properties.Resources.PF_Warn_StartPurge );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true after writing a warning when a flow or upper pressure limit lies outside
        /// the linear footprint between the two corner points; returns false without a footprint,
        /// or when the limit is at or below the minimum pressure.
        /// </summary>
        internal bool CheckPressureAndFlowFootprint( double pressUpperLimit, double flow, bool setFlow, RetentionTime ret )
        {
            if ( m_pressFlowFootprint == null )
                return false;

            if ( pressUpperLimit <= m_pressFlowFootprint.m_MinPress )
                return false;

            if ( setFlow )                          // We want to set the flow
            {
                if ( pressUpperLimit >= m_pressFlowFootprint.m_MinPress )
                {
                    // Maximum flow falls linearly with the upper limit. Example with MinPress 100,
                    // MaxPress 200, FlowStartMinPress 10, FlowEndMaxPress 5: a limit of 150 gives
                    // 10 - (5 / 100) * 50 = 7.5.
                    double maxFlow = m_pressFlowFootprint.m_FlowStartMinPress - ( ( m_pressFlowFootprint.m_FlowStartMinPress - m_pressFlowFootprint.m_FlowEndMaxPress ) /
                                     ( m_pressFlowFootprint.m_MaxPress - m_pressFlowFootprint.m_MinPress ) )
                                     * ( pressUpperLimit - m_pressFlowFootprint.m_MinPress );

                    if ( maxFlow < flow )
                    {
                        string s = String.Empty;
                        // A missing or initial retention time selects the message without a time.
                        if ( ret == null || ret.Initial )
                            s = string.Format( Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_FlowSet, new object[] { (double)flow, maxFlow, pressUpperLimit, PressureModule.PressureUnit } );
                        else
                            s = string.Format( Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_FlowSet_Time, new object[] { (double)flow, maxFlow, pressUpperLimit, PressureModule.PressureUnit, ret.Minutes } );

                        DDKDevice.AuditMessage( AuditLevel.Warning, s );
                        return true;
                    }
                }
            }
            else                                        // We want to set the pressure limit
            {
                // Maximum pressure for a given flow on the same line, rounded down and clamped to
                // MinPress. With the numbers above, flow 7.5 gives 200 - 20 * 2.5 = 150, and flow
                // 12 gives 60, which is raised to 100.
                double maxPressure = m_pressFlowFootprint.m_MaxPress + ( ( m_pressFlowFootprint.m_MinPress - m_pressFlowFootprint.m_MaxPress ) /
                                     ( m_pressFlowFootprint.m_FlowStartMinPress - m_pressFlowFootprint.m_FlowEndMaxPress ) )
                                     * ( flow - m_pressFlowFootprint.m_FlowEndMaxPress );
                maxPressure = Math.Floor( maxPressure );

                if ( maxPressure < m_pressFlowFootprint.m_MinPress )
                    maxPressure = m_pressFlowFootprint.m_MinPress;

                if ( maxPressure < pressUpperLimit )
                {
                    string s = String.Empty;
                    if ( ret == null || ret.Initial )
                        s = string.Format( Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_PressSet, new object[] { pressUpperLimit, maxPressure, (double)flow, PressureModule.PressureUnit } );
                    else
                        s = string.Format( Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_PressSet_Time, new object[] { pressUpperLimit, maxPressure, (double)flow, PressureModule.PressureUnit, ret.Minutes } );

                    DDKDevice.AuditMessage( AuditLevel.Warning, s );
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// In double flow mode, checks that the larger of A and its complement times the flow does
        /// not exceed m_FlowRangeMax, writing an abort message when it does; without a configured
        /// range or time step data it returns false.
        /// </summary>
        internal bool CheckDoubleFlowMode( CmHelpers.FlowHandlerPreflightData pfData, bool isManual, bool IsReadyCheck )
        {
            if ( m_FlowRangeMax == null || pfData == null || pfData.retTimeThisTimestep == null )
                return false;
            // Outside ready checks, a program without flow and gradient ramps needs no check.
            if ( !IsReadyCheck )       // Program but no ramps, so not check required here
            {
                if ( pfData.m_flowRamp == null || pfData.m_gradientRamps == null || pfData.m_gradientRamps[1] == null )
                    return false;
            }

            bool bError = false;

            double? oldALimit = null;
            // Percent A comes from the current A property without a B ramp, from the ramp data at
            // a timed step, and from 100 minus B's start value at the initial step.
            if ( pfData.m_gradientRamps[1] == null )
                oldALimit = m_FlowHandler.ComponentProperties[0].Value;                 // This is the current value, so treat as constant later
            else if ( !pfData.retTimeThisTimestep.Initial )
                oldALimit = pfData.PercentAAt( pfData.retTimeThisTimestep );
            else
                oldALimit = 100.0 - pfData.m_gradientRamps[1].StartValue;
            if ( oldALimit != null )
            {
                bool activeIsLower = false;
                // Only the larger share matters, so A below 50 is mirrored, e.g. 30 becomes 70,
                // and activeIsLower restores the original split in the message.
                if ( oldALimit.Value < 50.0 )
                {
                    oldALimit = 100.0 - oldALimit;                                   // We don't care if A is smaller, it is symmetric in double flow mode
                    activeIsLower = true;
                }

                double flow = 0.0;
                if ( pfData.m_flowRamp != null )
                    flow = pfData.m_flowRamp.ValueAt( pfData.retTimeThisTimestep );                                     // Current flow value
                else
                    flow = (double)m_FlowHandler.FlowNominalProperty.Value;

                // Example: flow 80 with A at 70 gives 56, which exceeds a range of 50 and aborts;
                // the message also passes 5000 divided by the A share, here about 71.4.
                double oldPowerA = flow * oldALimit.Value / 100.0;

                if ( oldPowerA > m_FlowRangeMax )
                {
                    string txt = !pfData.retTimeThisTimestep.Initial ? String.Format( Properties.Resources.Err_Pf_DoubleFlowMode, flow, pfData.retTimeThisTimestep.Minutes, activeIsLower ? 100.0 - oldALimit : oldALimit,
                                                                                      activeIsLower ? oldALimit : 100.0 - oldALimit,        // Handling equilibria
                                                                                      5000.0 / oldALimit.Value ) 
                                                                     : String.Format( Properties.Resources.Err_Pf_DoubleFlowMode_NoRetention, flow, activeIsLower ? 100.0 - oldALimit : oldALimit,
                                                                                      activeIsLower ? oldALimit : 100.0 - oldALimit,        // Handling equilibria
                                                                                      5000.0 / oldALimit.Value );

                    m_PumpDevice.AuditMessage( AuditLevel.Abort, txt );
                    bError = true;
                }
            }
            return bError;
        }
        /// <summary>
        /// Polls every 100 ms and throws after 50 tries (about 5 seconds), so Connect fails with an
        /// exception rather than a false return.
        /// </summary>
        private void WaitForFlowModeInit()
        {
            int entryCount = 0;
            while ( m_waitForFlowModeInit && entryCount < 50 )
            {
                Thread.Sleep( 100 );
                entryCount++;
            }
            if ( entryCount >= 50 )
            {
                throw new Exception( Properties.Resources.error_connect_set_flow_Mode );
            }
        }

        /// <summary>
        /// Send the command to set the new flow mode
        /// </summary>
        /// <param name="newMode">new flow mode</param>
        private void TaskSetFlowMode( FlowModeEnums newMode )
        {
            // save old nominal flow mode for book-keeping
            FlowModeEnums oldFlowMode = m_nominalFlowMode;
            // set new nominal flow mode
            m_nominalFlowMode = newMode;

            // With a program clock the mode is sent with a time: milliseconds since the base time
            // reset plus the program start times 10, e.g. 2500 ms after reset with start 150 gives
            // "mode,4000".
            if ( m_latestBaseTimeReset != null && m_latestPGMWithClock != null )
            {
                TimeSpan diff = DateTime.Now - m_latestBaseTimeReset;
                string ident = string.Format( "Flow{0:d}.Mode", m_FlowIdx );
                string data = string.Format( "{0:d},{1:d}", (int)newMode,
                                             Convert.ToInt64( diff.TotalMilliseconds ) + Convert.ToInt64( m_latestPGMWithClock.PGMStartTime * 10 ) );
                m_CommLink.TaskSend( new VanquishCommPackage( ident, data,
                                                              OnSetFlowModeCallback ) );
                string txt = string.Format( "New flow mode ({1:d}): {0}, old nominal {2}", m_nominalFlowMode.ToString(),
                                                                 Convert.ToInt64( diff.TotalMilliseconds ) + Convert.ToInt64( m_latestPGMWithClock.PGMStartTime * 10 ),
                                                                 oldFlowMode.ToString());
                this.m_Driver.DumpWithSource( m_PumpDevice.Name, txt );
                if ( m_Driver.Cfg.IsDebugMode )
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, txt);
            }
            else    // No information about PGM start and end time available, so change immediately
            {
                string ident = string.Format( "Flow{0:d}.Mode", m_FlowIdx );
                m_CommLink.TaskSend( new VanquishCommPackage( ident, (int)newMode,
                                                              OnSetFlowModeCallback ) );
                string txt = string.Format( "New flow mode (no time): {0}, old nominal {1}", m_nominalFlowMode.ToString(), oldFlowMode.ToString() );
                this.m_Driver.DumpWithSource( m_PumpDevice.Name, txt );
                if ( m_Driver.Cfg.IsDebugMode )
                    DDKDevice.AuditMessage( AuditLevel.InstrumentFile, txt );
            }
        }

        public void OnSetFlowModeCallback( VanquishCommPackage cmd )
        {
            string reason;
            string source;
            AuditLevel level;

            // A response containing ".Mode=OK" or ".Mode=." counts as accepted; anything else,
            // including no response, is audited with the parsed level or as an abort.
            if ( !cmd.HasResponse || ( !cmd.Response.Contains( ".Mode=OK" ) && !cmd.Response.Contains( ".Mode=." ) ) )
            {
                // retrieve error details first before writing errors
                if ( !ParseErrorMessage.ParseMessage( cmd.Response, m_CommLink.FirmwareErrorList, out reason, out source, out level ) )
                {
                    reason = Properties.Resources.CauseUnknown;                      // just in case...
                    level = AuditLevel.Abort;
                }
                string prefix = m_CommLink.GetPrefixFromSource( source );
                string s = string.Format( Properties.Resources.ErrorSetFlowMode, prefix + reason );
                DDKDevice.AuditMessage( level, s );

                // Falls back to the firmware-reported mode, but only if it is a defined enum
                // value.
                int? nominalFlowMode = m_prop_FlowMode.Property.Value;
                if ( nominalFlowMode.HasValue )
                {
                    if ( Enum.IsDefined( typeof( FlowModeEnums ), nominalFlowMode.Value ) )
                        m_nominalFlowMode = ( FlowModeEnums )nominalFlowMode.Value;
                }
            }
        }

        /// <summary>
        /// Mirrors firmware flow mode reports into the purge and motor properties, records
        /// unsolicited stops and purge ends, and always releases WaitForFlowModeInit.
        /// </summary>
        public void OnFlowModeUpdated( object sender, ValueUpdatedEventArgs args )
        {
            ValueUpdatedEventArgsInt intArgs = args as ValueUpdatedEventArgsInt;
            if ( intArgs.NewValue == (int)FlowModeEnums.Purge || intArgs.NewValue == (int)FlowModeEnums.PurgeHold )
            {
                m_prop_Purge.Update( 1 );    // 1 is Purging
            }
            else
            {
                // was purging, should not anymore: log purging stopped
                if ( m_prop_Purge.Value.HasValue && m_prop_Purge.Value.Value == 1 )
                {
                    // Check if the purge was initiated via an active Valve-Switching-Step in the autosampler grammar
                    m_PumpDevice.AuditMessage( m_prop_PurgeViaSamplerAvailable.Property.Value.HasValue && m_prop_PurgeViaSamplerAvailable.Property.Value.Value == 1 ?
                                               AuditLevel.Normal : AuditLevel.Warning,
                                               Properties.Resources.StoppedPurging );

                    if ( args.Unsolicited && m_nominalFlowMode == FlowModeEnums.Purge )
                        m_nominalFlowMode = m_modeBeforePurge;
                }

                m_prop_Purge.Update( 0 );

                // update simulated data, if simulation runs
                m_rampHandler.UpdateFlowActual = m_Driver.Cfg.IsDemoMode;
            }

            if ( intArgs.NewValue == (int)FlowModeEnums.StopFlow || intArgs.NewValue == (int)FlowModeEnums.StopFlowHold )
            {
                bool wasOn = m_prop_MotorOn.Value.HasValue ? ( m_prop_MotorOn.Value.Value == 1 ) : false;
                m_prop_MotorOn.Update( 0 );
                // A stop reported without request while the motor was on and the nominal mode was
                // not a stop marks the flow as stopped unsolicited; purge modes are then mapped to
                // their pre-purge equivalents so the next flow segment can resume.
                if ( wasOn && args.Unsolicited && m_nominalFlowMode != FlowModeEnums.StopFlow &&  (int)m_nominalFlowMode != 0 )
                {
                    m_Driver.DumpWithSource( m_PumpDevice.Name, "Detected Unsolicited StopFlow" );
                    m_bFlowStoppedUnsolicited = true;
                    if ( m_nominalFlowMode == FlowModeEnums.Purge )
                    {
                        m_nominalFlowMode = m_modeBeforePurge;
                    }
                    else if ( m_nominalFlowMode == FlowModeEnums.PurgeHold )
                    {
                        m_nominalFlowMode = FlowModeEnums.Hold;
                        m_flowModeBeforeHold = m_modeBeforePurge ;
                    }
                }
            }
            else
            {
                m_prop_MotorOn.Update( 1 );
            }
            // Cleared on every report, so the first report after connecting ends the wait.
            m_waitForFlowModeInit = false;
        }

        /// <summary>
        /// Motor on requests Running, or Hold while a hold is active; off requests StopFlow or
        /// StopFlowHold. Switching on clears the unsolicited-stop flag.
        /// </summary>
        private void OnSetPropertyMotorOn( SetPropertyEventArgs args )
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    if ( !m_bFlowHolded )
                    {
                        TaskSetFlowMode( (FlowModeEnums)(intArgs.NewValue.Value > 0 ? (int)FlowModeEnums.Running : (int)FlowModeEnums.StopFlow) );
                    }
                    else
                    {
                        TaskSetFlowMode( (FlowModeEnums)(intArgs.NewValue.Value > 0 ? (int)FlowModeEnums.Hold : (int)FlowModeEnums.StopFlowHold) );
                    }
                    if ( intArgs.NewValue.Value > 0 )
                        m_bFlowStoppedUnsolicited = false;
                }
            }
        }

        /// <summary>
        /// Checks alarm settings for any value, and rear seal washing when the motor is switched on
        /// in a manual ready check.
        /// </summary>
        private void m_prop_MotorOn_OnPreflightSetProperty( SetPropertyEventArgs args )
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    m_Driver.Main.PreflightCheckAlarm( args.RunContext, args.Property );
                }
            }
            SetIntPropertyEventArgs intArgs1 = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs1.NewValue.HasValue )
                {
                    if ( intArgs1.NewValue.Value == 1 && m_Driver.Main.RearSealModule != null && intArgs1.RunContext.IsReadyCheck && intArgs1.RunContext.IsManual )
                    {
                        m_Driver.Main.RearSealModule.CheckPreflightDryWashingSystem();
                    }
                }
            }
        }

        /// <summary>
        /// Turns the reason bit mask into a comma-separated list of resource texts, one per set bit
        /// 0 to 30, with an unknown-bit text for bits without a resource. Example: 5 gives the
        /// texts for bits 0 and 2; a null value leaves no bit set and the property ends as empty
        /// text.
        /// </summary>
        private void PurgeViaSamplerNotAvailableReasons_StatusChanged( int? newValue )
        {
            if ( !newValue.HasValue || newValue.Value == 0 )
                m_prop_PurgeViaSamplerNotAvailableReasons.Update( "" );

            StringBuilder reasons = new StringBuilder();
            for ( int bit = 0; bit < 31; bit++ )
            {
                int mask = 1 << bit;
                if ( ( newValue & mask ) == mask )
                {
                    if ( reasons.Length > 0 )
                        reasons.Append( ", " );

                    string resourceName = string.Format( "DiagnosticsNotReady_Bit{0}", bit );
                    string reason = Properties.Resources.ResourceManager.GetString( resourceName, Properties.Resources.Culture );
                    if ( string.IsNullOrEmpty( reason ) )
                        reason = string.Format( Properties.Resources.DiagnosticsNotReady_Unknown, bit );
                    reasons.Append( reason );
                }
            }
            m_prop_PurgeViaSamplerNotAvailableReasons.Update( reasons.ToString() );
        }

        #endregion flowhandler

        #region Flowhandler specific indexer and function for Purge

        /// <summary>
        /// Implement these in the corresponding class, so we can get data from outside and still use the interface
        /// </summary>
        private Pump4000_DiagnosticsDevice m_diagnosticsDevice = null;
        /// <summary>
        /// Yields the diagnostics device as the only consumer, even when it was not created.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ISolventInformationConsumer> SolventInformationConsumers
        {
            get
            {
                yield return m_diagnosticsDevice;
            }
        }

        /// <summary>
        /// Null when Init did not create the diagnostics device.
        /// </summary>
        public Mivotor.Chromeleon.Symbols.IDevice DiagnosticsDDKDevice
        {
            get
            {
                if ( m_diagnosticsDevice == null )
                    return null;
                return m_diagnosticsDevice.DDKDevice;
            }
        }

        public IFlowHandler FlowHandler
        {
            get
            {
                return m_FlowHandler;
            }
        }

        public CmHelpers.IEluentConsumptionCalculation MyEluentConsumptionHandler
        {
            get
            {
                return m_rampHandler;
            }
        }

        public EFlowHandlerType FlowHandlerType
        {
            get
            {
                return EFlowHandlerType.Normal;
            }
        }

        public int FlowIndex
        {
            get
            {
                return m_FlowIdx;
            }
        }

        public Pump4000_ModulePressure PressureModule
        {
            get
            {
                return m_ModulePressure;
            }
        }

        public Brimerel.Vanquish.Utils.Modules.VanquishModule_LockingSupport LockingSupport
        {
            get;
            private set;
        }

        public string FlowUnitInternalName
        {
            get
            {
                return m_CfgFlowUnitInternalName;
            }
        }

        /// <summary>
        /// Any stored value is cast without a range check; no value gives Unknown.
        /// </summary>
        public MixingChamberTypes StaticMixer
        {
            get
            {
                if ( m_prop_StaticMixerType != null )
                {
                    if ( m_prop_StaticMixerType.Value.HasValue )
                    {
                        return ( MixingChamberTypes ) m_prop_StaticMixerType.Value.Value;
                    }
                }
                return MixingChamberTypes.Unknown;
            }
        }

        /// <summary>
        /// Values that are not defined enum members, such as the initial -1, give Unknown.
        /// </summary>
        internal CapillaryMixerTypes CapillaryMixer
        {
            get
            {
                if ( m_prop_CapillaryMixerType != null )
                {
                    if ( m_prop_CapillaryMixerType.Value.HasValue )
                    {
                        if ( Enum.IsDefined( typeof( CapillaryMixerTypes ), m_prop_CapillaryMixerType.Value.Value ) )
                            return (CapillaryMixerTypes)m_prop_CapillaryMixerType.Value.Value;
                    }
                }
                return CapillaryMixerTypes.Unknown;
            }
        }
        #endregion Flowhandler specific indexer and function for Purge

        #region Purge
        public bool SequenceRunning
        {
            get { return m_SequenceRunning; }
        }

        public InstrumentID Instrument
        {
            get
            {
                // Casts the DDK instrument map to the instrument enum through int.
                return ( InstrumentID )(int) DDKDevice.InstrumentMap;
            }
        }
        #endregion Purge

        #region private
        /////////////////////////////////////////////////////////////////////////
        /////////////////////////// private  ////////////////////////////////////
        /////////////////////////////////////////////////////////////////////////
        private void m_PumpDevice_OnSequenceStart( SequencePreflightEventArgs args )
        {
            // Set and cleared by sequence start and end events only.
            m_SequenceRunning = true;
        }

        private void m_PumpDevice_OnSequenceEnd( SequencePreflightEventArgs args )
        {
            m_SequenceRunning = false;
        }

        /// <summary>
        /// Ready is 0 (NotReady) or 1 (Ready); the causes string holds up to 257 characters.
        /// </summary>
        private void CreateReadyProperties()
        {
            ITypeInt readyType = m_Driver.DDK.CreateInt( 0, 1 );
            readyType.AddNamedValue( "NotReady", 
                                     0 ); 
            readyType.AddNamedValue( "Ready", 
                                     1 ); 
            m_prop_ready = m_PumpDevice.CreateStandardProperty( StandardPropertyID.Ready, readyType );
            
            // not ready causes property, contains a list of module causes for reporting 
            ITypeString notReadyCausesType = m_Driver.DDK.CreateString( 257 );
            m_prop_notReadyCauses = m_PumpDevice.CreateProperty( "NotReadyCauses",
                                                                 Properties.Resources.hidNotReadyCausesFlowUnit,
                                                                 notReadyCausesType );
        }

        /// <summary>
        /// Disconnected means not ready with the disconnected cause; otherwise the unit's own purge
        /// state is combined with every child module that is not ready, whose causes are appended
        /// with the resource delimiter, e.g. "purging text" + delimiter + "child cause".
        /// </summary>
        private void UpdateReadyProperties()
        {
            string notReadyCauses;
            bool isReady = true;
            if ( !m_bIsConnected )
            {
                isReady = false;
                notReadyCauses = Properties.Resources.NotReadyCauseDisconnected;
            }
            else
            {
                isReady = ReadyForInject();
                notReadyCauses = NotReadyCause;

                // add causes reported in seperate modules to own causes, if module implements IVanquish_ModReadyCause interface
                string delim = string.IsNullOrEmpty( notReadyCauses ) ? string.Empty : Properties.Resources.Delimiter;
                foreach ( IVanquish_Module module in m_Modules )
                {
                    if ( module != null && !module.ReadyForInject() )
                    {
                        isReady = false;
                        string cause = string.Empty;
                        IVanquish_ModReadyCause moduleWithCause = module as IVanquish_ModReadyCause;
                        if ( moduleWithCause != null )
                        {
                            cause = moduleWithCause.NotReadyCause;
                        }
                        else if ( module is VanquishModule_LockingSupport )
                        {
                            cause = Properties.Resources.NotReadyCauseLocked;
                        }
                        if ( !string.IsNullOrEmpty( cause ) )
                        {
                            notReadyCauses += delim;
                            notReadyCauses += cause;
                            delim = Properties.Resources.Delimiter;
                        }
                    }
                }
            }

            // Report properties as computed
            m_prop_ready.Update( isReady ? 1 : 0 );
            m_prop_notReadyCauses.Update( notReadyCauses );
        }


        #endregion private

        private void OnPreflightSetMixerTypeProperty( SetPropertyEventArgs args )
        {
            CheckMixerTypeForValidValue( args );
        }

        /// <summary>
        /// Negative mixer values (the unknown marker -1) are rejected with an abort and false;
        /// everything else passes.
        /// </summary>
        private bool CheckMixerTypeForValidValue( SetPropertyEventArgs args )
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    if ( intArgs.NewValue.Value < 0 )
                    {
                        string msg = string.Format( Properties.Resources.Error_NoUnknownMixerTypeAllowed, args.Property.Name );
                        m_PumpDevice.AuditMessage( Mivotor.Chromeleon.Symbols.AuditLevel.Abort, msg );
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sends only the capillary value; the static value is taken from the current property in
        /// the update thread.
        /// </summary>
        private void OnSetCapillaryMixerType( SetPropertyEventArgs args )
        {
            if ( !CheckMixerTypeForValidValue( args ) )
                return;

            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    UpdateStaticMixer( null, intArgs.NewValue.Value );
                }
            }
        }

        /// <summary>
        /// Sends only the static value; the capillary value is taken from the current property in
        /// the update thread.
        /// </summary>
        private void OnSetStaticMixerType( SetPropertyEventArgs args )
        {
            if ( !CheckMixerTypeForValidValue( args ) )
                return;

            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ( intArgs != null )
            {
                if ( intArgs.NewValue.HasValue )
                {
                    UpdateStaticMixer( intArgs.NewValue.Value, null );
                }
            }
        }

        /// <summary>
        /// Each call starts its own thread so the property handler returns immediately; the lock in
        /// the thread function runs the updates one after another.
        /// </summary>
        private void UpdateStaticMixer( int? staticValue, int? capValue )
        {
            FluidicDescUpdate fd = new FluidicDescUpdate( staticValue, capValue );
            System.Threading.ParameterizedThreadStart deleg = new ParameterizedThreadStart( UpdateStaticMixerThreadFunc );
            Thread updateThread = new Thread( deleg );
            updateThread.Start( fd );
        }

        private void UpdateStaticMixerThreadFunc( object obj )
        {
            System.Threading.Monitor.Enter( m_mixerConfigCallsSyncObj );
            try
            {
                // Reset before sending, so the wait below only ends on this command's callback or
                // after two seconds.
                m_bGotMixerUpdateCallback = false;
                FluidicDescUpdate fd = obj as FluidicDescUpdate;
                if ( fd != null )
                {
                    int mValue = 0;
                    int cValue = 0;
                    // A value not passed in is taken from its property when positive, otherwise 0
                    // is sent for it.
                    if ( !fd.StaticMixer.HasValue )
                    {
                        if ( m_prop_StaticMixerType != null )
                        {
                            if ( m_prop_StaticMixerType.Value.HasValue )
                            {
                                if ( m_prop_StaticMixerType.Value.Value > 0 )
                                    mValue = m_prop_StaticMixerType.Value.Value;
                            }
                        }
                    }
                    else
                        mValue = fd.StaticMixer.Value;
                    if ( !fd.CapillaryMixer.HasValue )
                    {
                        if ( m_prop_CapillaryMixerType != null )
                        {
                            if ( m_prop_CapillaryMixerType.Value.HasValue )
                            {
                                if ( m_prop_CapillaryMixerType.Value.Value > 0 )
                                    cValue = m_prop_CapillaryMixerType.Value.Value;
                            }
                        }
                    }
                    else
                        cValue = fd.CapillaryMixer.Value;
                    // Static mixer in the low 16 bits, capillary mixer shifted by 16, e.g. static
                    // 3 and capillary 2 give 3 + 131072 = 131075.
                    int val = mValue + ( cValue << 16 );
                    string cmd = string.Format( "Flow{0:d}.MixerType", m_FlowIdx );

                    VanquishCommPackage cmdPkg = new VanquishCommPackage(
                        cmd, val, OnUpdateStaticMixerCB );
                    m_CommLink.TaskSend( cmdPkg );

                    // Wait for the callback (at most 2 seconds)
                    DateTime start = DateTime.UtcNow;
                    // Polls every 50 ms for at most two seconds; the lock stays held until then so
                    // a following update does not overlap.
                    TimeSpan ts;
                    do
                    {
                        ts = DateTime.UtcNow - start;
                        System.Threading.Thread.Sleep( 50 );
                    } while ( !m_bGotMixerUpdateCallback && ts.TotalSeconds < 2.0 );
                }
            }
            catch ( Exception x )
            {
                m_Driver.DumpException( m_PumpDevice.Name, x );
            }
            finally
            {
                System.Threading.Monitor.Exit( m_mixerConfigCallsSyncObj );
            }
        }

        /// <summary>
        /// On success the mixer properties are refreshed from the returned value and the fluidic
        /// description rebuilt; on failure firmware errors are written out and an abort raised. The
        /// finally block always releases the waiting thread.
        /// </summary>
        private void OnUpdateStaticMixerCB( VanquishCommPackage cmd )
        {
            try
            {
                if ( cmd != null && cmd.Result == ECommunicationResults.NoError )
                {
                    UpdateNewMixerTypeValues( Convert.ToInt32( cmd.Value ) );
                    m_prop_Fluidics.Update( GetFluidicDescription() );
                }
                else
                {
                    if ( cmd.Result == ECommunicationResults.FirmwareError_PossibleCritical )
                        ParseErrorMessage.ParseAndWriteMessage( m_CommLink, cmd.Response );

                    m_PumpDevice.AuditMessage( AuditLevel.Abort, Properties.Resources.Error_SettingStaticMixer );
                }
            }
            catch ( Exception x )
            {
                m_Driver.DumpException( m_PumpDevice.Name, x );
            }
            finally
            {
                m_bGotMixerUpdateCallback = true;
            }
        }

        /// <summary>
        /// Reverses the packing of UpdateStaticMixerThreadFunc: the low 16 bits give the static
        /// mixer and bits 16 to 30 the capillary mixer, all-ones in either field meaning -1; e.g.
        /// 131075 gives static 3 and capillary 2.
        /// </summary>
        private void UpdateNewMixerTypeValues( int newFWVal )
        {
            int statVal = newFWVal & 0x0000FFFF;
            if ( statVal == ( 1 << 16 ) - 1 ) // If it was -1
                statVal = -1;
            int capVal = (newFWVal & 0x7FFF0000) >> 16;      // MSB not currently in use
            if ( capVal == ( 1 << 15 ) - 1 ) // If it was -1
                capVal = -1;

            m_prop_StaticMixerType.Update( statVal );
            m_prop_CapillaryMixerType.Update( capVal );
        }

        /// <summary>
        /// The string type is sized from the description without serial number and mixer volume,
        /// plus 10 spare characters, for the later full updates.
        /// </summary>
        private void CreateFluidicProperty()
        {
            string fluidicDescription = GetFluidicDescription( true );
            ITypeString strType = m_Driver.DDK.CreateString( fluidicDescription.Length + 10 );
            m_prop_Fluidics = m_PumpDevice.CreateStandardProperty( StandardPropertyID.Fluidics, strType );
            m_prop_Fluidics.AuditLevel = (AuditLevel)DeviceSymbol.AL_InstrumentFile;
            m_prop_Fluidics.Update( fluidicDescription );
            
        }

        /// <summary>
        /// Fills the fluidics XML template from resources with device names, flow prefix and
        /// composition symbols, dropping compositions beyond the solvent count; the full form also
        /// adds serial and mixer volume. Any failure is logged and gives "&lt;Fluidics /&gt;".
        /// </summary>
        private string GetFluidicDescription(bool isCheckForLength = false )
        {
            string descStr = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml( Properties.Resources.Fluidics_LPG );

                // Driver
                XmlElement driverElem = doc.DocumentElement.SelectSingleNode( "Driver" ) as XmlElement;
                XmlAttribute nameAttr = driverElem.Attributes["name"];
                nameAttr.Value = m_Driver.MainDDKDevice.Name;
                if ( !isCheckForLength )
                {
                    XmlAttribute serialAttr = driverElem.Attributes["serial"];
                    serialAttr.Value = m_Driver.Main.SerialNumberModule;
                }

                // Objects
                XmlElement objElem = driverElem.SelectSingleNode( "Objects" ) as XmlElement;
                nameAttr = objElem.Attributes["name"];
                nameAttr.Value = DDKDevice.Name;

                // FlowUnit
                XmlElement flowUnitElem = objElem.SelectSingleNode( "FlowUnit[@name=\"LPGUnit\"]" ) as XmlElement;
                XmlElement symElem = flowUnitElem.SelectSingleNode( "Symbol" ) as XmlElement;
                symElem.Attributes["device"].Value = m_Driver.MainDDKDevice.Name + "." + DDKDevice.Name;
                XmlElement tokenElem = flowUnitElem.SelectSingleNode( "Token" ) as XmlElement;
                tokenElem.Attributes["prefix"].Value = string.Format( "Flow{0:d}", m_FlowIdx );

                // Compositions
                foreach ( XmlElement compElem in flowUnitElem.SelectNodes( "Composition" ).Cast<XmlElement>().ToList() )
                {
                    symElem = compElem.SelectSingleNode( "Symbol" ) as XmlElement;
                    if ( symElem != null )
                    {
                        string prop = symElem.Attributes["property"].InnerText;
                        // The composition index is the second character of the property name minus
                        // 'A', so a name whose second character is 'C' gives 2 and is removed when
                        // there are only two solvents.
                        int propIdx = prop[1] - 'A';        // assumption is that flow Properties are FlowA ... FlowD
                        if ( propIdx < m_NumberOfSolvents )
                        {
                            symElem.Attributes["device"].Value = m_Driver.MainDDKDevice.Name + "." + DDKDevice.Name;
                        }

                        else
                        {
                            compElem.ParentNode.RemoveChild( compElem );
                        }
                    }
                }

                // Capillary (mixer volume)
                if ( !isCheckForLength )
                {
                    XmlElement capElem = objElem.SelectSingleNode( "Capillary[@name=\"Mixer\"]" ) as XmlElement;
                    // The volume is only written when the template has a mixer capillary with a
                    // volume attribute and the static mixer is known; otherwise the template value
                    // stays.
                    if ( capElem != null && capElem.Attributes["volume"] != null && StaticMixer != MixingChamberTypes.Unknown )
                    {
                        // Each static mixer sets a chamber volume and a paired capillary volume; a
                        // capillary mixer of 25 or 50 µl overrides the paired value, e.g. 150 µl
                        // static with a 25 µl capillary gives "175 µl".
                        int volume = 350;    // static
                        int capvolume = 50;  // On-Capillary
                        switch ( StaticMixer )
                        {
                            case MixingChamberTypes.None:
                                volume = 0;
                                capvolume = 0;
                                break;
                            case MixingChamberTypes.VPUMP_InlineFilter_10ul:
                                volume = 10;
                                capvolume = 25;
                                break;
                            case MixingChamberTypes.VPUMP_75ul:
                                volume = 75;
                                capvolume = 25;
                                break;
                            case MixingChamberTypes.VPUMP_150ul:
                                volume = 150;
                                capvolume = 50;
                                break;
                            case MixingChamberTypes.VPUMP_350ul:
                                volume = 350;
                                capvolume = 50;
                                break;
                            case MixingChamberTypes.VPUMP_750ul:
                                volume = 750;
                                capvolume = 50;
                                break;
                            case MixingChamberTypes.VPUMP_1500ul:
                                volume = 1500;
                                capvolume = 50;
                                break;
                        }

                        switch ( CapillaryMixer )
                        {
                            case CapillaryMixerTypes.VPUMP_50ul:
                                capvolume = 50;
                                break;
                            case CapillaryMixerTypes.VPUMP_25ul:
                                capvolume = 25;
                                break;
                            case CapillaryMixerTypes.Default:
                            case CapillaryMixerTypes.None:
                                break;
                        }

                        capElem.Attributes["volume"].Value = string.Format( System.Globalization.CultureInfo.InvariantCulture,
                                                                            "{0:d} µl", volume + capvolume );
                    }
                }

                // Connections
                XmlElement connElem = driverElem.SelectSingleNode( "Connections" ) as XmlElement;
                nameAttr = connElem.Attributes["name"];
                // The name attribute is added when the template has none, then always set to the
                // device name.
                if ( nameAttr == null )
                {
                    nameAttr = doc.CreateAttribute( "name" );
                    connElem.Attributes.Append( nameAttr );
                }
                nameAttr.Value = DDKDevice.Name;

                descStr = doc.DocumentElement.OuterXml;
            }
            catch ( Exception x )
            {
                m_Driver.DumpWithSource( m_PumpDevice.Name, "Error creating the fluidic description." );
                m_Driver.DumpException( m_PumpDevice.Name, x );
                descStr = "<Fluidics />";
            }

            return descStr;
        }
    }

}
