/*
 * Exposes a pump's degasser as three DDK properties (an on/off control, a vacuum state and a
 * pressure reading) tied to the communication link under the internal degasser name. Init must run
 * first: it creates each property, calls InitSymbol on it, queues it and subscribes to the
 * device's batch preflight end event. OnStatusChange then walks that queue so each property
 * updates itself from every incoming status package. When a batch preflight ends, a degasser
 * control value of 0 raises a warning audit message.
 */
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Pump.Properties;
using CmHelpers; // UnitConversionEx

namespace Brimerel.Vanquish.Pump.Modules
{
    class Pump4000_ModuleDegasser : IVanquish_Module
    {
        private const string _SYM_DEGASSER_CTRL = "Degasser";
        private const string _SYM_DEGASSER_VACUUM = "DegasserVacuum";
        private const string _SYM_DEGASSER_PRESSURE = "DegasserPressure";

        private IDriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink;
        private IDevice m_DDKDevice;
        private readonly string m_InternalDegasserName;
        /// <summary>
        /// Holds the properties in creation order; it is only iterated here and never dequeued, so
        /// it acts as a fixed list.
        /// </summary>
        private readonly Queue<IVanquish_Property> m_parameterQueue;

        //Kernel parameters
        private Vanquish_PropertyInt m_prop_DegasserCtrl;
        private Vanquish_PropertyInt m_prop_DegasserVacuum;
        private Vanquish_PropertyInt m_prop_DegasserPressure;

        //Constructors
        internal Pump4000_ModuleDegasser(string internalDegasserName)
        {
            // Symbol paths are built from this name: the control uses it unchanged, while vacuum
            // and pressure append ".Vacuum" and ".Pressure".
            m_InternalDegasserName = internalDegasserName;
            m_parameterQueue = new Queue<IVanquish_Property>();
        }

        /// <summary>
        /// Initializes communication link
        /// </summary>
        /// <param name="driver">Driver plugin interface</param>
        /// <param name="commLink">The communication link object which stores connection configurations</param>
        /// <param name="owner">DDK-Maintained device which owns this module</param>
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driver;
            m_CommLink = commLink;
            m_DDKDevice = owner;

            // The control takes its values from BoolEnums and is read and audited on connect, with
            // an audit on each new value.
            m_prop_DegasserCtrl = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKDevice, _SYM_DEGASSER_CTRL, Resources.HID_DegasserCtrl,
                PropEvents.AUDIT_ON_NEW | PropEvents.READ_ON_CONNECT | PropEvents.AUDIT_ON_CONNECT, typeof(BoolEnums));
            if (m_prop_DegasserCtrl != null)
            {
                m_prop_DegasserCtrl.InitSymbol(commLink, m_InternalDegasserName, false);

                m_parameterQueue.Enqueue(m_prop_DegasserCtrl);
            }

            // Unlike the other two properties, vacuum carries only REMOTE_EVENT, without the
            // read-on-connect or audit flags.
            m_prop_DegasserVacuum = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKDevice, _SYM_DEGASSER_VACUUM, Resources.HID_DegasserVacuum,
                PropEvents.REMOTE_EVENT, typeof(DegasserVacuumEnums));
            if (m_prop_DegasserVacuum != null)
            {
                m_prop_DegasserVacuum.InitSymbol(commLink, m_InternalDegasserName + ".Vacuum", true);
                m_parameterQueue.Enqueue(m_prop_DegasserVacuum);
            }

            // Pressure is limited to 0 to 204700 and labelled with the psi unit name.
            m_prop_DegasserPressure = new Vanquish_PropertyInt(m_DriverInfo.DDK, m_DDKDevice, _SYM_DEGASSER_PRESSURE, Resources.HID_DegasserPressure,
                PropEvents.AUDIT_ON_NEW | PropEvents.READ_ON_CONNECT | PropEvents.AUDIT_ON_CONNECT, 0, 204700,
                UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.psi));
            if (m_prop_DegasserPressure != null)
            {
                m_prop_DegasserPressure.InitSymbol(commLink, m_InternalDegasserName + ".Pressure", true, 0, 1);
                m_parameterQueue.Enqueue(m_prop_DegasserPressure);
            }

            // Init has no guard against repeat calls, so a second call would add another handler
            // and enqueue the properties again, doubling updates and warnings.
            m_DDKDevice.OnBatchPreflightEnd += OnBatchPreflightEnd;
        }

        /// <summary>
        /// Connect, Disconnect and ReadyForInject do no work and always report success.
        /// </summary>
        public bool Connect()
        {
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
            // An empty string is returned as this module's name.
            return "";
        }

        /// <summary>
        /// Gets the DDK-managed device associated with this object, if any
        /// </summary>
        public IDevice DDKDevice
        {
            get
            {
                return m_DDKDevice;
            }
        }

        /// <summary>
        /// Handles status change for module
        /// </summary>
        /// <param name="package">The new status package</param>
        public void OnStatusChange(VanquishCommPackage package)
        {
            // Update kernel parameters
            foreach (IVanquish_Property prop in m_parameterQueue)
            {
                if (prop != null)
                {
                    // Each property works out for itself what to take from the package.
                    prop.UpdateParameter(package);
                }
            }
        }

        /// <summary>
        /// Called when the port is destroyed or demanded elsewhere in system
        /// </summary>
        /// <param name="port">Port which received event</param>
        public void OnRevoked(IPort_User port)
        {
            // NOP. nothing to do here
        }

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                // Returns null rather than an empty sequence, so callers must check before
                // enumerating.
                return null;
            }
        }

        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if (m_prop_DegasserCtrl != null && m_prop_DegasserCtrl.Property != null)
            {
                // The value is nullable; until one has been read, no warning is raised.
                int? degasserCtrl = m_prop_DegasserCtrl.Property.Value;
                // Only a value of exactly 0 triggers the warning; any other value passes silently.
                if (degasserCtrl.HasValue && degasserCtrl.Value == 0)
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Warning, Resources.ReadyCheck_Warn_DegasserOff);
                }
            }
        }
    }
}
