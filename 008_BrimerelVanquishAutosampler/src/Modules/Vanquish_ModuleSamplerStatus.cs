/*
 * Tracks one injection unit's state word and answers whether that unit may inject and, if not,
 * why. The constructor picks the symbol prefix from the unit number. Init creates the Status DDK
 * property under that prefix and sets it to Disconnected; after that, OnStatusChange updates it
 * from matching packages and audits entry into or exit from the service position. ReadyForInject
 * and NotReadyCause read the same value and reject the same thirteen states, so every state that
 * blocks injection has a non-empty cause. The boolean properties give quick checks on that value,
 * some on a masked group of bits and some on the exact value.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Utils;

using CmHelpers;
using static CmHelpers.UnitConversion;

namespace Brimerel.Vanquish.Autosampler.Modules
{
    #region ModuleSamplerStatus

    public class Vanquish_ModuleSamplerStatus : IVanquish_ModReadyCause, IVanquish_Module
    {
        #region Attributes

        // Driver
        //
        private IVanquishSampler_DriverInfo m_DriverInfo = null;

        // DDK Device
        //
        private IDevice m_DDKMainDevice = null;

        // communication link
        //
        private IVanquish_CommunicationLink m_CommLink = null;

        // Sub modules
        //
        private List<IVanquish_Module> m_subModules = null;

        // Config info param in symbols - this will used for identifying the proper sampler module
        //
        private string m_samplerCfgPrefix;

        // Property state
        //
        private Vanquish_PropertyInt m_deviceStatus = null;
        //

        #endregion

        #region Properties

        internal bool SamplerIsIdle { get { return ((m_deviceStatus.Property.Value ?? -1) & (int)SamplerStatusGroup.Combinded) == (int)SamplerStatus.Idle;        } }
        /// <summary>
        /// As in SamplerIsIdle, a missing value becomes -1, which has every bit set, so the masked
        /// result then equals the group mask itself. Masking ignores bits outside the group, unlike
        /// the exact comparisons below.
        /// </summary>
        internal bool InjectionUnitInServicePos { get { return ((m_deviceStatus.Property.Value ?? -1) & (int)SamplerStatusGroup.Combinded) == (int)SamplerStatus.InService;    } }
        internal bool SamplerIsUndocked { get { return ((m_deviceStatus.Property.Value ?? -1) & (int)SamplerStatusGroup.IsUndocked) == (int)SamplerStatus.IsUndocked;        } }

        /// <summary>
        /// These compare the whole value, so any extra bit set beside the state makes them false.
        /// </summary>
        internal bool InjectionUnitIsIdle { get { return (m_deviceStatus.Property.Value ?? -1) == (int)SamplerStatus.Idle;        } }
        internal bool InErrorState        { get { return (m_deviceStatus.Property.Value ?? -1) == (int)SamplerStatus.Error;       } }
        internal bool BarcodeScanRunning  { get { return (m_deviceStatus.Property.Value ?? -1) == (int)SamplerStatus.BarcodeScan; } }

        /// <summary>
        /// True only for the BarcodeScan and Initializing states, each compared exactly.
        /// </summary>
        internal bool CarouselIsRotating
        {
            get
            {
                int currentStateAsInt = m_deviceStatus.Property.Value ?? -1;
                return currentStateAsInt == (int)SamplerStatus.BarcodeScan || currentStateAsInt == (int)SamplerStatus.Initializing;
            }
        }

        #endregion

        #region Constructor

        public Vanquish_ModuleSamplerStatus(int injectionUnitNumber)
        {
            // Unit 1 uses the Sampler. prefix; every other number, such as 2 but also 0 or 3, maps
            // to Sampler2.
            m_samplerCfgPrefix = injectionUnitNumber == 1 ? "Sampler." : "Sampler2.";
            m_subModules = new List<IVanquish_Module>();
        }

        #endregion

        #region IVanquish_Module

        public void   Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driver as IVanquishSampler_DriverInfo;
            m_CommLink   = commLink;
            m_DDKMainDevice  = owner;

            // Init properties
            //
            m_deviceStatus = new Vanquish_PropertyInt(m_DriverInfo.DDK, owner, "Status",
                Resources.HID_SamplerStatus, AuditLevel.Option, typeof(SamplerStatus));

            if (m_deviceStatus != null)
            {
                // The symbol is the prefix plus Status, e.g. Sampler2.Status for unit 2. The
                // initial Disconnected value keeps ReadyForInject false until the hardware reports
                // otherwise.
                m_deviceStatus.InitSymbol(commLink, m_samplerCfgPrefix + "Status", true);
                m_deviceStatus.Property.Update((int)SamplerStatus.Disconnected);
            }

            // do not register this property at the comm link
            // the hw updates it's status only via package
            //
        }

        public bool Connect()
        {
            return true;
        }


        // VanquishModuleForSampler.Disconnect()
        //
        public bool Disconnect()
        {
            // Forcing Disconnected makes ReadyForInject return false and NotReadyCause report
            // Disconnected until new status arrives.
            if (m_deviceStatus != null && m_deviceStatus.Property != null)
                m_deviceStatus.Property.Update((int)SamplerStatus.Disconnected);

            return true;
        }


        // VanquishModuleForSampler.ReadyForInject()
        //
        public bool ReadyForInject()
        {
            // Not ready when there is no value, or when the value is not exactly one defined
            // SamplerStatus member. A value with additional bits set, such as a combination of
            // states, fails Enum.IsDefined and so blocks injection.
            if (m_deviceStatus != null && m_deviceStatus.Property != null && m_deviceStatus.Property.Value != null)
            {
                if (Enum.IsDefined(typeof(SamplerStatus), m_deviceStatus.Property.Value ?? -1))
                {
                    SamplerStatus currentStatus = (SamplerStatus)(m_deviceStatus.Property.Value ?? -1);

                    // these actions prevent injection
                    //
                    switch (currentStatus)
                    {
                        // Any defined state not listed below allows injection, so a new
                        // SamplerStatus member counts as ready unless it is added both to this
                        // list and to NotReadyCause.
                        default:
                            return true;

                        case SamplerStatus.Error:
                        case SamplerStatus.Disconnected:
                        case SamplerStatus.NotInitialized:
                        case SamplerStatus.Initializing:
                        case SamplerStatus.Aspirate:
                        case SamplerStatus.MoveToPort:
                        case SamplerStatus.MoveToVial:
                        case SamplerStatus.Preparing:
                        case SamplerStatus.InService:
                        case SamplerStatus.BarcodeScan:
                        case SamplerStatus.UserDefinedProgram:
                        case SamplerStatus.Diagnostic:
                        case SamplerStatus.Purge:
                            return false;
                    }
                }
            }

            return false;
        }


        // IVanquish_ModReadyCause.NotReadyCause
        // [IVanquish_ModReadyCause.NotReadyCause]
        //
        public string NotReadyCause
        {
            get
            {
                // No value or an undefined value gives UnknownStatus, which matches the false that
                // ReadyForInject returns in those cases.
                if (m_deviceStatus != null && m_deviceStatus.Property != null && m_deviceStatus.Property.Value != null)
                {
                    if (Enum.IsDefined(typeof(SamplerStatus), m_deviceStatus.Property.Value ?? -1))
                    {
                        SamplerStatus currentStatus = (SamplerStatus)(m_deviceStatus.Property.Value ?? -1);

                        switch (currentStatus)
                        {
                            case SamplerStatus.Disconnected:
                                return "Disconnected";

                            case SamplerStatus.Error:
                                return "InErrorState";

                            case SamplerStatus.Initializing:
                                return "Initializing";

                            case SamplerStatus.NotInitialized:
                                return "Uninitialized";

                            case SamplerStatus.Preparing:
                            case SamplerStatus.MoveToVial:
                            case SamplerStatus.Aspirate:
                            case SamplerStatus.MoveToPort:
                                return "Sampling";

                            case SamplerStatus.BarcodeScan:
                                return "InventoryScan";

                            case SamplerStatus.InService:
                                return "InServiceMode";

                            case SamplerStatus.UserDefinedProgram:
                                return "UserDefinedProgram";

                            case SamplerStatus.Diagnostic:
                                return "Diagnostic Test";

                            case SamplerStatus.Purge:
                                return "Purging";

                            // States that ReadyForInject accepts fall through to here and give an
                            // empty cause.
                            default:
                                return "";
                        }
                    }
                }
                return "UnknownStatus";
            }
        }


        public string ModuleName()
        {
            return "DeviceStatus";
        }


        public IDevice DDKDevice
        {
            get { return m_DDKMainDevice; }
        }


        /// <summary>
        /// One of the currently (!) subscribed RTP has just send a status update package for this module
        /// </summary>
        /// <param name="package"></param>
        ///
        public void OnStatusChange(VanquishCommPackage package)
        {
            // Only packages for this unit's own status symbol are handled.
            if (package.IsStatusFromProperty(m_deviceStatus.InternalSymbolName))
            {
                // Captured before the update so that a transition can be detected. For example,
                // InService followed by Idle gives wasPrevInService true and a false check
                // afterwards, so the operation-position warning is written. A repeat of the same
                // state writes neither warning.
                bool wasPrevInService = this.InjectionUnitInServicePos;

                m_deviceStatus.UpdateParameter(package);

                // The status is audited as its number ({0:d}) each time a matching package is
                // applied.
                m_DDKMainDevice.AuditMessage(AuditLevel.Service, string.Format("New Sampler status: {0:d}",
                    m_deviceStatus.Property.Value.Value));

                if (!wasPrevInService && this.InjectionUnitInServicePos)
                {
                    m_DDKMainDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Warning_SamplerInServicePosition);
                }
                else if (wasPrevInService && !this.InjectionUnitInServicePos)
                {
                    m_DDKMainDevice.AuditMessage(AuditLevel.Warning, AuditMessages.Warning_SamplerInOperationPosition);
                }
            }
        }


        public void OnRevoked(IPort_User port)
        {
        }

        #endregion


        #region IVanquish_ModuleParent

        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return m_subModules; }
        }
        #endregion
    }
    #endregion
}
