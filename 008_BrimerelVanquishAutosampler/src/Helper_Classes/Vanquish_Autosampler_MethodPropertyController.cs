/*
 * Tracks, during method preflight, which sample-height properties and Inject commands a method
 * uses for up to two injection units, then writes audit messages about conflicting or missing
 * needle heights. MethodPropertyController owns a TrackedProperties snapshot and one
 * ControllerNeedleHeightInMethod flag holder. InitializePropertiesForPreflightEndMethodReadyCheck
 * replaces the snapshot with live symbol values or with empty ones. TrackOnPreflightEnd is called
 * once per program step to set flags. CheckOnPreflightEnd then reads the flags and the snapshot to
 * decide which warnings and errors to raise. The tracking methods only ever set flags to true, so
 * the flags build up across every step passed in.
 */
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    using System;

    internal class TrackedProperties
    {
        // Field
        private readonly Int32?[] m_InjectionUnitSampleHeights = new Int32?[2];

        // Properties

        internal Int32? InjectionUnit1SampleHeightValue
        {
            // Slot 0 of the array belongs to injection unit 1.
            get { return m_InjectionUnitSampleHeights[0]; }
            set { m_InjectionUnitSampleHeights[0] = value; }
        }

        internal Int32? InjectionUnit2SampleHeightValue
        {
            // Slot 1 of the array belongs to injection unit 2.
            get { return m_InjectionUnitSampleHeights[1]; }
            set { m_InjectionUnitSampleHeights[1] = value; }
        }

        // Constructors

        internal TrackedProperties()
        {
        }
        
        /// <summary>
        /// When useCurrentSymbolTreeValues is false, both heights stay null, and a null height
        /// prevents CheckMethodHasNoNeedleHeight from warning for that unit.
        /// </summary>
        internal TrackedProperties(bool useCurrentSymbolTreeValues, VanquishSampler_MainDevice mainDevice)
        {
            if (useCurrentSymbolTreeValues)
            {
                // Units are counted from 1 while the array and the Samplers list are zero based,
                // so unit n is stored in slot n - 1.
                for (int injUnit = 1; injUnit <= 2; injUnit++)
                {
                    // A unit is skipped when it has no sampler device or that device has no
                    // SampleHeight symbol, which leaves its slot null; the explicit cast throws if
                    // the device has another type.
                    if (mainDevice.SamplerDevice(injUnit) != null && ((Modules.Vanquish_ModuleSamplerDevice)mainDevice.SamplerDevice(injUnit)).SampleHeight != null)
                    {
                        m_InjectionUnitSampleHeights[injUnit - 1] = ((Modules.Vanquish_ModuleSamplerDevice)mainDevice.Samplers[injUnit - 1]).SampleHeight.Property.Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records, for each of the two injection units, whether the scanned method assigns the
    /// tray-wide sample height, the unit's own sample height, and an Inject on that unit.
    /// </summary>
    internal class ControllerNeedleHeightInMethod
    {
        // Field
        private readonly VanquishSampler_MainDevice m_MainDevice;
        /// <summary>
        /// Set by MethodPropertyController.TrackSampleHeight when a step assigns the tray-wide
        /// sample height property.
        /// </summary>
        internal bool FoundGlobalSampleHeight;
        // Two SamplerDevices - two InjectionUnits
        internal readonly bool[] FoundInjectionUnitSampleHeight = new bool[2];
        /// <summary>
        /// Index 0 is unit 1 and index 1 is unit 2, the same mapping used by
        /// FoundInjectionUnitSampleHeight.
        /// </summary>
        internal readonly bool[] FoundInject = new bool[2];

        // Constructor
        internal ControllerNeedleHeightInMethod(VanquishSampler_MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        // Methods

        internal void CheckHasMoreThanOneNeedleHeightInMethod()
        {
            // Each unit is checked on its own, so one call can emit zero, one or two errors.
            string msg;
            // InjectionUnit1
            if (this.FoundGlobalSampleHeight && this.FoundInjectionUnitSampleHeight[0] && this.FoundInject[0])
            {
                string fullNameNeedleHeightInjectionUnit1 = VanquishUtilities.GetSymbolPathAndName(
                    ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(1)).SampleHeight.Property);
                // The tray sample-height property is dereferenced without a null check; within
                // this file the global flag is set only when that property exists.
                string fullNameNeedleHeight = VanquishUtilities.GetSymbolPathAndName(m_MainDevice.TrayConfiguration.SampleHeightProperty.Property);
                msg = String.Format(Properties.AuditMessages.Error_InstrumentMethodContainsMoreThanOneNeedleHeight_F, fullNameNeedleHeight, fullNameNeedleHeightInjectionUnit1);
                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, msg);
            }
            // InjectionUnit2
            if (this.FoundGlobalSampleHeight && this.FoundInjectionUnitSampleHeight[1] && this.FoundInject[1])
            {
                string fullNameNeedleHeightInjectionUnit2 = VanquishUtilities.GetSymbolPathAndName(
                    ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(2)).SampleHeight.Property);
                string fullNameNeedleHeight = VanquishUtilities.GetSymbolPathAndName(m_MainDevice.TrayConfiguration.SampleHeightProperty.Property);
                msg = String.Format(Properties.AuditMessages.Error_InstrumentMethodContainsMoreThanOneNeedleHeight_F, fullNameNeedleHeight, fullNameNeedleHeightInjectionUnit2);
                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, msg);
            }
        }

        internal void CheckMethodHasNoNeedleHeight(TrackedProperties trackedProperties)
        {
            // Example: with no height assigned anywhere, an Inject on unit 1 and a unit 1 snapshot
            // value of 1500, a warning names unit 1's height symbol. A value of 2000 or null
            // produces no warning.
            string msg;
            // SampleHeights - Global and InjectionUnit1
            if (!this.FoundGlobalSampleHeight && !this.FoundInjectionUnitSampleHeight[0] && !this.FoundInjectionUnitSampleHeight[1] && this.FoundInject[0] && trackedProperties.InjectionUnit1SampleHeightValue.HasValue && (trackedProperties.InjectionUnit1SampleHeightValue != 2000))
            {
                string fullNameNeedleHeightInjectionUnit1 = VanquishUtilities.GetSymbolPathAndName(
                    ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(1)).SampleHeight.Property);
                msg = String.Format(Properties.AuditMessages.Warning_InstrumentMethodContainsNoNeedleHeight_F, fullNameNeedleHeightInjectionUnit1);
                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning, msg);
            }
            // SampleHeights - Global and InjectionUnit2
            if (!this.FoundGlobalSampleHeight && !this.FoundInjectionUnitSampleHeight[0] && !this.FoundInjectionUnitSampleHeight[1] && this.FoundInject[1] && trackedProperties.InjectionUnit2SampleHeightValue.HasValue && (trackedProperties.InjectionUnit2SampleHeightValue != 2000))
            {
                string fullNameNeedleHeightInjectionUnit2 = VanquishUtilities.GetSymbolPathAndName(
                    ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(2)).SampleHeight.Property);
                msg = String.Format(Properties.AuditMessages.Warning_InstrumentMethodContainsNoNeedleHeight_F, fullNameNeedleHeightInjectionUnit2);
                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning, msg);
            }
        }
    }

    /// <summary>
    /// Keeps track of properties we're interested in, checks and modifies them during method preflight.
    /// </summary>
    internal class MethodPropertyController
    {
        // Field
        private readonly VanquishSampler_MainDevice m_MainDevice;
        /// <summary>
        /// Used here only to read NumberOfInjectionUnits in CheckOnPreflightEnd.
        /// </summary>
        private readonly SamplerConfigurationParser m_ConfigParser;

        /// <summary>
        /// Starts as an empty snapshot with both heights null; until it is replaced, no
        /// missing-height warning can be raised.
        /// </summary>
        private TrackedProperties m_TrackedProperties;
        private readonly ControllerNeedleHeightInMethod m_ControllerNoNeedleHeightInMethod;
        private readonly IRunContext m_RunContext;

        // Properties

        // Private

        private TrackedProperties TrackedProperties
        {
            get { return m_TrackedProperties; }
        }
        private ControllerNeedleHeightInMethod ControllerNoNeedleHeightInMethod
        {
            get { return m_ControllerNoNeedleHeightInMethod; }
        }


        // Constructor

        internal MethodPropertyController(SamplerConfigurationParser cfg, VanquishSampler_MainDevice mainDevice, IRunContext runContext)
        {
            this.m_MainDevice = mainDevice;
            this.m_RunContext = runContext;
            this.m_TrackedProperties = new TrackedProperties();
            // One flag holder is created per controller and is shared by every step tracked
            // through it.
            this.m_ControllerNoNeedleHeightInMethod = new ControllerNeedleHeightInMethod(this.m_MainDevice);

            m_ConfigParser = cfg;
        }
        

        // Methods

        internal void InitializePropertiesForPreflightEndMethodReadyCheck()
        {
            // Live symbol values are read only for automated, non-semantic ready checks; any other
            // context gets null heights.
            bool useCurrentSymbolTreeValues = !this.m_RunContext.IsManual && !this.m_RunContext.IsSemanticCheck && this.m_RunContext.IsReadyCheck;
            InitializeTrackedProperties(useCurrentSymbolTreeValues);
        }

        private void InitializeTrackedProperties(bool useCurrentSymbolTreeValues)
        {
            this.m_TrackedProperties = new TrackedProperties(useCurrentSymbolTreeValues, m_MainDevice);
        }

        /// <summary>
        /// Call this once for each program step before CheckOnPreflightEnd; an assignment step runs
        /// all three height trackers, and a command step runs both Inject trackers.
        /// </summary>
        internal void TrackOnPreflightEnd(IProgramStep step)
        {
            var propertyAssignmentStep = step as IPropertyAssignmentStep;
            if (propertyAssignmentStep != null)
            {
                TrackSampleHeight(propertyAssignmentStep);
                TrackInjectionUnit1SampleHeight(propertyAssignmentStep);
                TrackInjectionUnit2SampleHeight(propertyAssignmentStep);
            }

            var commandStep = step as ICommandStep;
            if (commandStep != null)
            {
                TrackInjectionUnit1Inject(commandStep);
                TrackInjectionUnit2Inject(commandStep);
            }
        }

        private void TrackSampleHeight(IPropertyAssignmentStep assignmentStep)
        {
            if (assignmentStep == null || m_MainDevice.TrayConfiguration.SampleHeightProperty == null)
            {
                return;
            }
            // The match is by reference to the property object, so an assignment to a same-named
            // property on another device does not count.
            if (assignmentStep.Value.Property == this.m_MainDevice.TrayConfiguration.SampleHeightProperty.Property)
            {
                this.ControllerNoNeedleHeightInMethod.FoundGlobalSampleHeight = true;
            }
        }

        private void TrackInjectionUnit1SampleHeight(IPropertyAssignmentStep assignmentStep)
        {
            // On a setup without a second sampler, or one with no SampleHeight symbol, this
            // returns early and the unit's flag stays false.
            if (assignmentStep == null || m_MainDevice.SamplerDevice(1) == null || ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(1)).SampleHeight == null)
            {
                return;
            }
            if (assignmentStep.Value.Property == ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(1)).SampleHeight.Property)
            {
                this.ControllerNoNeedleHeightInMethod.FoundInjectionUnitSampleHeight[0] = true;
            }
        }

        private void TrackInjectionUnit2SampleHeight(IPropertyAssignmentStep assignmentStep)
        {
            if (assignmentStep == null || m_MainDevice.SamplerDevice(2) == null || ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(2)).SampleHeight == null)
            {
                return;
            }
            if (assignmentStep.Value.Property == ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(2)).SampleHeight.Property)
            {
                this.ControllerNoNeedleHeightInMethod.FoundInjectionUnitSampleHeight[1] = true;
            }
        }
        
        private void TrackInjectionUnit1Inject(ICommandStep cmdStep)
        {
            if (cmdStep == null || m_MainDevice.SamplerDevice(1) == null)
            {
                return;
            }
            // The comparison is with the unit's own InjectCommand object, so an Inject issued to
            // the other unit sets only that unit's flag.
            if (cmdStep.Command == ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(1)).InjectCommand)
            {
                this.ControllerNoNeedleHeightInMethod.FoundInject[0] = true;
            }
        }

        private void TrackInjectionUnit2Inject(ICommandStep cmdStep)
        {
            if (cmdStep == null || m_MainDevice.SamplerDevice(2) == null)
            {
                return;
            }
            if (cmdStep.Command == ((Modules.Vanquish_ModuleSamplerDevice)m_MainDevice.SamplerDevice(2)).InjectCommand)
            {
                this.ControllerNoNeedleHeightInMethod.FoundInject[1] = true;
            }
        }

        internal void CheckOnPreflightEnd()
        {
            // The checks run only for sample runs outside a semantic check and only when more than
            // one injection unit is configured.
            if (!this.m_RunContext.IsSemanticCheck && this.m_RunContext.IsSample && (this.m_ConfigParser.NumberOfInjectionUnits > 1))
            {
                // The missing-height warnings are written before the more-than-one-height errors;
                // both read the flags gathered by TrackOnPreflightEnd.
                this.ControllerNoNeedleHeightInMethod.CheckMethodHasNoNeedleHeight(this.TrackedProperties);
                this.ControllerNoNeedleHeightInMethod.CheckHasMoreThanOneNeedleHeightInMethod();
            }
        }
    }
}
