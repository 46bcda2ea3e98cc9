/*
 * Publishes a pump's rear-seal wash and leak-sensor values as device properties, refreshes them
 * from unsolicited device packages, and raises audit messages at preflight when a leak is reported
 * or the wash system reads dry. Init must run before anything else: it creates the properties,
 * binds each to an instrument symbol, queues them for OnStatusChange and subscribes to preflight
 * and sequence events. Only when the constructor flag is set does it also create a writable
 * dry-check override and a grace-period property. The sequence start and end handlers record
 * whether a batch is running and when it last ended, and the dry check uses that to lower its
 * error to a warning.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using CmHelpers;
using Brimerel.Vanquish.Pump.Properties;

namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// The constructor flag decides whether the override and grace-period properties exist, and the
    /// string is prefixed to the instrument symbols of the per-seal values.
    /// </summary>
    internal class Pump4000_ModuleRearSeal : IVanquish_Module
    {
        /// <summary>
        /// These are the names the properties are published under; the instrument symbols they read
        /// are passed separately in Init.
        /// </summary>
        private const string _SYM_REAR_SEAL_WASH_INTERVAL = "RearSealWashInterval";
        private const string _SYM_REAR_SEAL_LEAK_COUNTER = "RearSealLeakCounter";
        private const string _SYM_REAR_SEAL_LEAK_CURRENT = "RearSealLeakCurrent";
        private const string _SYM_REAR_SEAL_WASH_PUMP = "RearSealWashPump";
        private const string _SYM_REAR_SEAL_WASH_STATUS = "RearSealWashStatus";
        private const string _SYM_LEAK_STATUS = "Leak";
        private const string _SYM_LEAK_SENSOR_MODE = "LeakSensorMode";
        private const string _SYM_OVERRIDE_DRY = "OverrideRearSealDry";
        private const string _SYM_REAR_SEAL_GRACE_PERIOD = "RearSealGracePeriod";
        private const string _SYM_REAR_SEAL_WASH_DURATION = "_RearSealWashDuration";

        private Vanquish_PropertyInt m_prop_RearSealWashPump;
        private Vanquish_PropertyInt m_prop_RearSealWashStatus;
        private Vanquish_PropertyInt m_prop_LeakStatus;
        private Vanquish_PropertyInt m_prop_LeakCurrentDrops;
        private Vanquish_PropertyDouble m_prop_LeakDropRate;
        private Vanquish_PropertyInt m_prop_LeakSensorMode;
        private Vanquish_PropertyInt m_prop_RearSealWashMonitoring;
        /// <summary>
        /// Plain DDK properties that Init creates only when m_isFlexPump is true and sets to null
        /// otherwise, so every reader checks them for null.
        /// </summary>
        private IIntProperty m_prop_overrideRearSealDry;
        private IIntProperty m_prop_RearSealGracePeriod;

        private IDriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink = null;
        /// <summary>
        /// Holds every bound property in creation order; OnStatusChange walks it to pass each
        /// unsolicited package to every property.
        /// </summary>
        private Queue<IVanquish_Property> m_ParameterQueue;

        private bool m_isFlexPump = false;
        private string m_internalSealName;
        /// <summary>
        /// Until the first sequence ends, m_BatchEndTimeUtc keeps DateTime's default, so the
        /// elapsed time measured from it is far beyond the 3600-second grace maximum.
        /// </summary>
        private bool m_batchIsRunning;
        private DateTime m_BatchEndTimeUtc;

        internal Pump4000_ModuleRearSeal(bool isRSPump, string intSealName)
        {
            m_isFlexPump = isRSPump;
            m_internalSealName = intSealName;
            m_batchIsRunning = false;
        }

        #region IVanquish_Module Members

        /// <summary>
        /// Both accessors return null until Init has stored the driver info.
        /// </summary>
        private IDDK DDK
        {
            get
            {
                if (m_DriverInfo == null)
                {
                    return null;
                }
                return m_DriverInfo.DDK;
            }
        }

        private IDevice MainDDKDevice
        {
            get
            {
                if (m_DriverInfo == null)
                {
                    return null;
                }
                return m_DriverInfo.DDKMainDevice;
            }
        }

        /// <summary>
        /// The per-seal properties bind to m_internalSealName plus a suffix such as "WashPump" or
        /// "LeakCurrent". Each property that is created is enqueued so that OnStatusChange can
        /// update it.
        /// </summary>
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo;
            m_CommLink = commLink;
            m_ParameterQueue = new Queue<IVanquish_Property>();

            m_prop_RearSealWashPump = new Vanquish_PropertyInt(DDK, MainDDKDevice, _SYM_REAR_SEAL_WASH_PUMP, Resources.HID_RearSealWashPump, AuditLevel.Service, typeof(RearSealWashPumpEnum));

            if (m_prop_RearSealWashPump != null)
            {
                m_prop_RearSealWashPump.InitSymbol(commLink, m_internalSealName + "WashPump", false);
                // Only the wash-pump property gets a ValueUpdated handler, which clears the
                // override when the pump reports 0.
                m_prop_RearSealWashPump.ValueUpdated += m_prop_RearSealWashPump_ValueUpdated;
                m_ParameterQueue.Enqueue(m_prop_RearSealWashPump);
            }

            m_prop_RearSealWashStatus = new Vanquish_PropertyInt(DDK, MainDDKDevice, _SYM_REAR_SEAL_WASH_STATUS, Resources.HID_RearSealWashStatus, AuditLevel.Analysis, typeof(RearSealWashStatusEnum));
            if (m_prop_RearSealWashStatus != null)
            {
                m_prop_RearSealWashStatus.InitSymbol(commLink, m_internalSealName + "WashStatus", true);
                m_ParameterQueue.Enqueue(m_prop_RearSealWashStatus);
            }

            m_prop_LeakStatus = new Vanquish_PropertyInt(DDK, MainDDKDevice, _SYM_LEAK_STATUS, Resources.HID_LeakStatus, AuditLevel.Analysis, typeof(LeakStatus));
            if (m_prop_LeakStatus != null)
            {
                // Leak status and sensor mode bind to fixed symbols that carry no seal-name
                // prefix.
                m_prop_LeakStatus.InitSymbol(commLink, _SYM_LEAK_STATUS, true);
                m_ParameterQueue.Enqueue(m_prop_LeakStatus);
            }
            
            m_prop_LeakSensorMode = new Vanquish_PropertyInt(DDK, MainDDKDevice, _SYM_LEAK_SENSOR_MODE, Resources.HID_LeakSensorMode, AuditLevel.Analysis, typeof(LeakSensorMode));
            if (m_prop_LeakSensorMode != null)
            {
                m_prop_LeakSensorMode.InitSymbol(commLink, "LeakSensor.Mode", false);
                m_ParameterQueue.Enqueue(m_prop_LeakSensorMode);
            }
            
            m_prop_LeakCurrentDrops = new Vanquish_PropertyInt(DDK, MainDDKDevice, _SYM_REAR_SEAL_LEAK_CURRENT, Resources.HID_LeakCounts, AuditLevel.Monitoring, 0, 1000000);
            if (m_prop_LeakCurrentDrops != null)
            {
                m_prop_LeakCurrentDrops.InitSymbol(commLink, m_internalSealName + "LeakCurrent", true);
                m_ParameterQueue.Enqueue(m_prop_LeakCurrentDrops);
            }

            // The drop rate is a double shown with two decimals in percent; InitSymbol
            // additionally gets 0.0 and 100.
            m_prop_LeakDropRate = new Vanquish_PropertyDouble(DDK, MainDDKDevice, _SYM_REAR_SEAL_LEAK_COUNTER, Resources.HID_LeakRate, AuditLevel.Monitoring, 0, 1000000, 2, UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.DimensionlessPerCent));
            if (m_prop_LeakDropRate != null)
            {
                m_prop_LeakDropRate.InitSymbol(commLink, m_internalSealName + "LeakCounter", true, 0.0d, 100d);
                m_ParameterQueue.Enqueue(m_prop_LeakDropRate);
            }

            if (m_isFlexPump)
            {
                // CheckPreflightDryWashingSystem and the ValueUpdated handler treat this as an
                // int, where 1 means the override is on.
                m_prop_overrideRearSealDry = MainDDKDevice.CreateBooleanProperty(_SYM_OVERRIDE_DRY, Resources.HID_OverrideRearSealDry, "Disabled", "Enabled");
                m_prop_overrideRearSealDry.AuditLevel = AuditLevel.Config;
                m_prop_overrideRearSealDry.Writeable = true;
                m_prop_overrideRearSealDry.OnSetProperty += new SetPropertyEventHandler(m_prop_overrideRearSealDry_OnSetProperty);

                UnitConversion convert = new UnitConversion();
                // Grace period is limited to 0 through 3600 seconds.
                ITypeInt gracePeriodTypeSpec = DDK.CreateInt(0, 3600);   // up to 1 hour
                gracePeriodTypeSpec.Unit = convert.PhysUnitName(UnitConversion.PhysUnitEnum.Second);

                m_prop_RearSealGracePeriod = MainDDKDevice.CreateProperty(_SYM_REAR_SEAL_GRACE_PERIOD, Resources.HID_RearSealGracePeriod, gracePeriodTypeSpec);
                m_prop_RearSealGracePeriod.AuditLevel = AuditLevel.Config;
                m_prop_RearSealGracePeriod.Writeable = true;
                m_prop_RearSealGracePeriod.OnSetProperty += new SetPropertyEventHandler(m_prop_RearSealGracePeriod_OnSetProperty);
                // Starts at 10 seconds, so a dry reading up to 10 seconds after a sequence ends
                // gives a warning instead of an error.
                m_prop_RearSealGracePeriod.Update(10);
            }
            else
            {
                m_prop_overrideRearSealDry = null;
                m_prop_RearSealGracePeriod = null;
            }
            
            // Uses the LeakSensorMode enum type as well, and binds to a fixed symbol.
            m_prop_RearSealWashMonitoring = new Vanquish_PropertyInt(DDK, MainDDKDevice, "RearSealWashMonitoring", Resources.HID_RearSealWashMonitoring, AuditLevel.Service, typeof(LeakSensorMode));
            if (m_prop_RearSealWashMonitoring != null)
            {
                m_prop_RearSealWashMonitoring.InitSymbol(commLink, "RearSealWashMonitoring", false);
                m_ParameterQueue.Enqueue(m_prop_RearSealWashMonitoring);
            }

            MainDDKDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(OnBatchPreflightEnd);
            MainDDKDevice.OnPreflightEnd += new PreflightEventHandler(OnPreflightEnd);

            MainDDKDevice.OnSequenceStart += MainDDKDevice_OnSequenceStart;
            MainDDKDevice.OnSequenceEnd += MainDDKDevice_OnSequenceEnd;
        }

        public bool Connect()
        {
            // Each connection starts with the override off; on pumps without the flag there is
            // nothing to reset.
            if (m_prop_overrideRearSealDry != null)
            {
                m_prop_overrideRearSealDry.Update(0);
            }
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get { return MainDDKDevice; }
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            // Solicited packages are ignored here, and each queued property takes its own value
            // from the package.
            if (package.IsUnsolicited)
            {
                foreach (IVanquish_Property prop in m_ParameterQueue)
                {
                    if (prop != null)
                    {
                        prop.UpdateParameter(package);
                    }
                }
            }
        }

        public void OnRevoked(IPort_User port)
        {
        }

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return null; }
        }

        #endregion

        private void OnPreflightEnd(PreflightEventArgs args)
        {
            // Check leak status only for pre-execution checks of runs that are neither manual nor emergency runs
            if (args.RunContext.IsPreExecCheck && !args.RunContext.IsManual && !args.RunContext.IsEmergency)
            {
                CheckPreflightLeak();
            }
        }

        /// <summary>
        /// Batch preflight runs the leak check without the run-context filter used in
        /// OnPreflightEnd, and it is the only path that runs the dry-wash check.
        /// </summary>
        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            CheckPreflightLeak();
            CheckPreflightDryWashingSystem();
        }

        private void CheckPreflightLeak()
        {
            // Only a leak status of exactly 1 raises the error; a missing property, a null value
            // or any other value is silent.
            if (m_prop_LeakStatus != null && m_prop_LeakStatus.Property != null 
                && m_prop_LeakStatus.Property.Value != null && m_prop_LeakStatus.Property.Value == 1)
            {
                DDKDevice.AuditMessage(AuditLevel.Error, Resources.Error_LeakDetected);
            }
        }

        /// <summary>
        /// Reports only when the wash status is 0 and the override property exists, which limits it
        /// to pumps built with the flag. Example: with a grace of 10 s, a sequence that ended 4 s
        /// ago gives a warning; one that ended 15 s ago, with the override at 0, gives an error.
        /// </summary>
        internal void CheckPreflightDryWashingSystem()
        {
            if (m_prop_RearSealWashStatus != null && m_prop_RearSealWashStatus.Property != null)
            {
                if (m_prop_RearSealWashStatus.Property.Value != null && m_prop_RearSealWashStatus.Property.Value == 0 && m_prop_overrideRearSealDry != null)
                {
                    // A running batch, a recent sequence end or an enabled override each lower the
                    // message to a warning.
                    if (BatchRunningOrWithinGracePeriod() || (m_prop_overrideRearSealDry.Value != null && m_prop_overrideRearSealDry.Value == 1))
                    {
                        DDKDevice.AuditMessage(AuditLevel.Warning, Resources.Warning_DryRearSealWashingSystem);
                    }
                    else
                    {
                        DDKDevice.AuditMessage(AuditLevel.Error, Resources.Error_DryRearSealWashingSystem);
                    }
                }
            }
        }

        private void MainDDKDevice_OnSequenceStart(SequencePreflightEventArgs args)
        {
            // Set when a sequence starts, so that BatchRunningOrWithinGracePeriod returns true
            // without looking at the clock.
            m_batchIsRunning = true;
        }

        private void MainDDKDevice_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            m_batchIsRunning = false;                
            // The UTC end time starts the grace window that BatchRunningOrWithinGracePeriod
            // measures against.
            m_BatchEndTimeUtc = DateTime.UtcNow;
        }

        private void m_prop_overrideRearSealDry_OnSetProperty(SetPropertyEventArgs args)      
        {
            // Only int-typed arguments are applied and any other kind is ignored; the new value is
            // stored as given.
            var typedArgs = args as SetIntPropertyEventArgs;
            if (typedArgs != null)
            {
                m_prop_overrideRearSealDry.Update(typedArgs.NewValue);
            }
        }

        private void m_prop_RearSealGracePeriod_OnSetProperty(SetPropertyEventArgs args)
        {
            var typedArgs = args as SetIntPropertyEventArgs;
            if (typedArgs != null)
            {
                m_prop_RearSealGracePeriod.Update(typedArgs.NewValue);
            }
        }

        /// <summary>
        /// Returns true during a batch; otherwise it compares the seconds since the last sequence
        /// end with the grace period. A missing property or null value gives a grace of 0, so
        /// outside a batch no time falls within it.
        /// </summary>
        private bool BatchRunningOrWithinGracePeriod()
        {
            double graceDuration = 0;
            if (m_prop_RearSealGracePeriod != null)
            {
                graceDuration = m_prop_RearSealGracePeriod.Value.GetValueOrDefault();
            }

            if (!m_batchIsRunning)
            {
                return (DateTime.UtcNow - (m_BatchEndTimeUtc)).TotalSeconds < graceDuration;
            }

            return true;
        }

        private void m_prop_RearSealWashPump_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            var  typedArgs = args as ValueUpdatedEventArgsInt;

            // Only an int update of 0 resets the override, so that a later dry reading outside a
            // batch and its grace period raises an error again.
            if ((typedArgs != null) && (m_prop_overrideRearSealDry != null) && (typedArgs.NewValue == 0))
            {
                m_prop_overrideRearSealDry.Update(0);
            }
        }
    }
}
