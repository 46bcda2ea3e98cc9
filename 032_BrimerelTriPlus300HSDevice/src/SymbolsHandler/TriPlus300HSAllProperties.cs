/*
 * Builds the instrument's whole symbol tree on a DDK device, all at once in the constructor. That
 * tree covers read-only configuration values, live status values, method parameters, eighteen
 * per-vial oven structures and an abort command, each exposed through a property for the rest of
 * the driver to update or read. Configuration is copied out under the provider's lock before
 * symbols are made, and the barcode, sampler-type and carrier-gas-control settings decide which
 * optional symbols exist. Pressure limits are fixed in bar, converted to the configured unit, and
 * given a display precision looked up per unit. Builder order matters, because later steps read
 * types and symbols created by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using Brimerel.TriPlus300HS.Device.Properties;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.Units;
using Brimerel.TriPlus300HS.Configuration;
using GcUtils;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    /// <summary>
    /// Owns every symbol this driver publishes on its device. Symbols that depend on configuration
    /// are only assigned when their condition holds; otherwise the property keeps its default of
    /// null. Callers must check before use when barcode reading is off, the sampler type is None,
    /// or carrier gas control is None, Pressure or Flow, depending on the symbol.
    /// </summary>
    internal class TriPlus300HSAllProperties : ITriPlus300HSAllProperties
    {
        #region Members

        /// <summary>
        /// Factory for every value type (integer, double and string ranges) that the properties
        /// below are built on.
        /// </summary>
        private readonly IDDK m_DDK;
        /// <summary>
        /// Configuration source, read only inside its Lock accessor in a using block so the lock is
        /// released as soon as the needed values are copied out.
        /// </summary>
        private readonly ParametersProvider<ConfigurationParameters> m_Configuration;
        private readonly IDevice m_Device;
        /// <summary>
        /// Pressure unit that every converted pressure limit is expressed in; it must be one of the
        /// keys in m_PressureUnitPrecision, since the builders index that dictionary directly.
        /// </summary>
        private readonly Unit m_CurrentUnit;
        /// <summary>
        /// Shared named integer types, assigned by CreatePropertyType. They stay null until then,
        /// so every builder that attaches properties to them must run afterwards.
        /// </summary>
        private ITypeInt m_YesNoType;
        private ITypeInt m_ReadyNotReadyType;
        private ITypeInt m_OnOffType;
        /// <summary>
        /// Maps each supported pressure unit to the precision constant used when building pressure
        /// value types; filled in the constructor before any builder runs.
        /// </summary>
        private readonly Dictionary<Unit, int> m_PressureUnitPrecision;

        #endregion
        #region Constants
        
        /// <summary>
        /// Ramp count limit applied to the GC oven temperature ramp and to the carrier pressure and
        /// carrier flow ramps alike.
        /// </summary>
        private const int MaximumNumberOfRamps = 25;
        
        #endregion
        #region Static Method

        /// <summary>
        /// Builds a dotted path for a property by walking its owner chain upward and stopping at
        /// the symbol named "TriPlus300HS", which is left out of the result. A property named
        /// "Control" owned by the "OvenTemperature" struct, itself owned by "TriPlus300HS", yields
        /// "OvenTemperature.Control". A chain that never meets that name runs to the top owner,
        /// whose null Owner ends the loop, and includes every name on the way.
        /// </summary>
        public static string GeneratePropertyName(IProperty iProperty)
        {
            // The explicit interface cast throws InvalidCastException if the argument does not
            // implement ISymbol. A null argument stays null, skips the loop and gives an empty
            // string.
            var baseSymbol = (ISymbol)iProperty;
            var propertyNameBuilder = new StringBuilder();

            var symbolDepth = 0;

            while (baseSymbol != null)
            {
                // Stopping here keeps the device-level name out of the path. If the property
                // itself has that name, the result is empty.
                if (baseSymbol.Name == "TriPlus300HS")
                    break;
                // Each step prepends, so parents end up on the left. Only names found at depth 1
                // or more get a trailing dot, which is why the leaf name (depth 0) ends the string
                // without one.
                propertyNameBuilder.Insert(0,
                    symbolDepth > 0 ? string.Concat(baseSymbol.Name, ".") : baseSymbol.Name);
                baseSymbol = baseSymbol.Owner;
                symbolDepth++;
            }

            // Returns the collected names, empty when the first symbol checked already ends the
            // walk.
            return propertyNameBuilder.ToString();
        }

        #endregion
        #region Constructor/Destructor

        /// <summary>
        /// Constructor of the TriPlus300HSAllProperties class
        /// </summary>
        public TriPlus300HSAllProperties(IDDK ddk, IDevice device, ParametersProvider<ConfigurationParameters> configuration, Unit currentUnit)
        {
            // Dependencies are stored before any builder runs, because every Create* method below
            // reads these fields.
            m_DDK = ddk;
            m_Device = device;
            m_Configuration = configuration;
            m_CurrentUnit = currentUnit;

            // Only PSI, millibar and bar have entries. Any other current unit makes the later
            // m_PressureUnitPrecision[m_CurrentUnit] lookups throw KeyNotFoundException during
            // construction.
            m_PressureUnitPrecision = new Dictionary<Unit, int>()
            {
                {Unit.PSI, Constants.UnitPrecision.Unit_0},
                {Unit.Millibar, Constants.UnitPrecision.Unit_1},
                {Unit.Bar, Constants.UnitPrecision.Unit_2}
            };

            // Must come first: the yes/no, on/off and ready/not-ready types it creates are
            // attached to properties in all three builders that follow.
            CreatePropertyType();

            // Runs before the status and method builders because it creates PressureUnitProperty.
            // Both of those read its Value to label pressure types, so reversing the order would
            // dereference a null property.
            CreateConfigurationSymbols();
            // Also creates the vial-in-oven collection, which its own loop then fills with
            // symbols.
            CreateStatusSymbols();
            // Reads configuration again under its own lock, to decide which barcode and carrier
            // symbols to create.
            CreateMethodSymbols();

            // Created last; its audit level is raised to Advanced straight after creation.
            AbortAnalysis = m_Device.CreateCommand("AbortAnalysis", Resources.AbortAnalysisHelpText);
            AbortAnalysis.AuditLevel = AuditLevel.Advanced;
        }

        /// <summary>
        /// Creates the three two-valued integer types (0 and 1 only) that many properties share.
        /// Each named value binds a display word to the stored integer, so the integer is what
        /// Update and Value carry.
        /// </summary>
        private void CreatePropertyType()
        {
            // 0 is "No" and 1 is "Yes"; properties on this type are updated with 0 or 1, not
            // booleans.
            m_YesNoType = m_DDK.CreateInt(0, 1);
            m_YesNoType.AddNamedValue("No", 0);
            m_YesNoType.AddNamedValue("Yes", 1);

            // Used for the temperature zone and carrier "Control" switches, which all start at 0
            // (Off).
            m_OnOffType = m_DDK.CreateInt(0, 1);
            m_OnOffType.AddNamedValue("Off", 0);
            m_OnOffType.AddNamedValue("On", 1);
            
            // 0 means NotReady and 1 means Ready; used by the three temperature zones and by the
            // device-level ready property.
            m_ReadyNotReadyType = m_DDK.CreateInt(0, 1);
            m_ReadyNotReadyType.AddNamedValue("NotReady", 0);
            m_ReadyNotReadyType.AddNamedValue("Ready", 1);
        }

        #endregion
        #region Commands

        /// <summary>
        /// Allocates a fixed set of 18 empty vial holders; CreateStatusSymbols then attaches
        /// symbols to each one. The count of 18 also sets the upper bound of each holder's
        /// vial-number type.
        /// </summary>
        private void CreateVialinOvenProperties()
        {
            var vialCount = 18;
            var list = new VialInOvenProperties[vialCount];
            // The read-only collection wraps the array rather than copying it, so filling the
            // array afterwards in the loop below is visible through VialsInOvenProperties.
            VialsInOvenProperties = new ReadOnlyCollection<VialInOvenProperties>(list);
            for (var i = 0; i < vialCount; i++)
            {
                list[i] = new VialInOvenProperties();
            }
        }

        #endregion
        #region Custom Methods

        /// <summary>
        /// Create the symbols which define the method parameters of the sampler
        /// </summary>
        private void CreateMethodSymbols()
        {
            // Defaults that are overwritten under the lock below; they only matter for the
            // compiler's definite-assignment rule.
            var barcode = false;
            CarrierGasControlType carrierGasControl = 0;


            // Only the two values that choose which optional symbols exist are copied; the lock is
            // released before any symbol is created.
            using (var configurationAccessor = m_Configuration.Lock)
            {
                barcode = configurationAccessor.Parameters.Barcode;
                carrierGasControl = configurationAccessor.Parameters.CarrierGasControl;

            }
            #region Inject

            // Inject volume is an integer range of 1 to 120; the speed type is a 0 to 10000 double
            // labelled with the unit from Tools.UnitToString.
            var injVolume = m_DDK.CreateInt(1, 120);
            var injSpeed = m_DDK.CreateDouble(0, 10000, Constants.UnitPrecision.Unit_0);
            injSpeed.Unit = Tools.UnitToString(Unit.sounit);

            // The inject handler is built from the two types above. Its volume property is set to
            // Service audit level and given an initial value straight away.
            Inject = m_Device.CreateInjectHandler(injSpeed, injVolume);
            Inject.VolumeProperty.AuditLevel = AuditLevel.Service;
            Inject.VolumeProperty.Update(1000);

            #endregion
            #region trayDescriptionProperty

            // Free text of up to 10000 characters, exposed as the standard edit-info property at
            // Service audit level.
            var trayDescriptionType = m_DDK.CreateString(10000);
            TrayDescriptionProperty = m_Device.CreateStandardProperty(StandardPropertyID.EditInfo, trayDescriptionType);
            TrayDescriptionProperty.AuditLevel = AuditLevel.Service;


            // The dictionary is only created when absent and nothing is added here, so it starts
            // empty after construction.
            if (SupportedVialPositions == null)
            {
                SupportedVialPositions = new Dictionary<int, string>();
            }

            #endregion
            #region Oven Temperature

            var groupOvenTempHelpText = Resources.OvenTemperatureSetpointHint;

            // Each temperature zone struct holds the same four members: an integer setpoint, a
            // read-only ready flag, a read-only double reading and a writable on/off control. The
            // setpoint and reading are also wired as the struct's default set and get targets.
            var ovenStructure = m_Device.CreateStruct("OvenTemperature",
               Constants.EmptyString);


            // Oven Temperature Nominal Property

            var ovenTemperature = m_DDK.CreateInt(30, 300);

            ovenTemperature.Unit = Tools.UnitToString(Unit.DegreeCelsius);

            // Setpoint range is 30 to 300 whole degrees Celsius, held in an integer type, so
            // fractional setpoints cannot be stored; it starts at 30, the range minimum.
            OvenTemperatureNominalProperty = ovenStructure.CreateStandardProperty(
                StandardPropertyID.SampleTemperatureSetpoint,
                ovenTemperature);

            OvenTemperatureNominalProperty.HelpText = groupOvenTempHelpText;
            OvenTemperatureNominalProperty.Writeable = true;
            OvenTemperatureNominalProperty.AuditLevel = AuditLevel.Normal;

            OvenTemperatureNominalProperty.Update(30);

            // Makes the setpoint the member used when the struct itself is assigned a value.
            ovenStructure.DefaultSetProperty = OvenTemperatureNominalProperty;

            // OvenTemperatureReadyProperty

            OvenTemperatureReadyProperty = ovenStructure.CreateStandardProperty(
                StandardPropertyID.IsReady,
                m_ReadyNotReadyType);

            // Read-only to users; the driver changes it through Update. It starts at 1 (Ready) on
            // the shared ready/not-ready type.
            OvenTemperatureReadyProperty.HelpText = Resources.OvenTemperatureReadyHint;
            OvenTemperatureReadyProperty.Writeable = false;
            OvenTemperatureReadyProperty.AuditLevel = AuditLevel.Normal;

            OvenTemperatureReadyProperty.Update(1);

            // Oven Temperature Value Property

            var ovenTemperatureValue = m_DDK.CreateDouble(
                0,
                350,
                Constants.UnitPrecision.Unit_1);

            ovenTemperatureValue.Unit = Tools.UnitToString(Unit.DegreeCelsius);

            // The reading range of 0 to 350 °C is wider than the 30 to 300 setpoint range. The
            // reading starts at 30.0, matching the initial setpoint.
            OvenTemperatureValueProperty = ovenStructure.CreateStandardProperty(
                StandardPropertyID.SampleTemperature,
                ovenTemperatureValue);

            OvenTemperatureValueProperty.HelpText = Resources.OvenTemperatureValueHint;
            OvenTemperatureValueProperty.Writeable = false;
            OvenTemperatureValueProperty.AuditLevel = AuditLevel.Normal;

            OvenTemperatureValueProperty.Update(30.0);

            // Makes the reading the member returned when the struct itself is read.
            ovenStructure.DefaultGetProperty = OvenTemperatureValueProperty;

            // Oven Temperature Control Property

            OvenTemperatureControlProperty = ovenStructure.CreateProperty(
                "Control",
                Resources.OvenTemperatureControlHint,
                m_OnOffType);

            // Writable on/off switch on the shared type, starting at 0 (Off).
            OvenTemperatureControlProperty.Writeable = true;
            OvenTemperatureControlProperty.AuditLevel = AuditLevel.Normal;

            OvenTemperatureControlProperty.Update(0);

            #endregion
            #region Manifold Temperature

            var groupManifoldTempHelpText = Resources.ManifoldTemperatureSetpointHint;

            // Same four-member layout, ranges and start values as the oven zone; only the struct
            // name and help texts differ.
            var manifoldStructure =
                m_Device.CreateStruct("ManifoldTemperature",
                Constants.EmptyString);

            // Manifold Temperature Nominal Property

            var manifoldTempRange = m_DDK.CreateInt(30, 300);

            // Setpoint limits are 30 to 300 °C in whole degrees, like the oven.
            manifoldTempRange.Unit = Tools.UnitToString(Unit.DegreeCelsius);

            ManifoldTemperatureNominalProperty = manifoldStructure.CreateStandardProperty(
                StandardPropertyID.SampleTemperatureSetpoint,
                manifoldTempRange);
            ManifoldTemperatureNominalProperty.HelpText = groupManifoldTempHelpText;
            ManifoldTemperatureNominalProperty.Writeable = true;
            ManifoldTemperatureNominalProperty.AuditLevel = AuditLevel.Normal;

            ManifoldTemperatureNominalProperty.Update(30);

            manifoldStructure.DefaultSetProperty = ManifoldTemperatureNominalProperty;

            // Manifold Temperature Ready Property

            ManifoldTemperatureReadyProperty = manifoldStructure.CreateStandardProperty(
                StandardPropertyID.IsReady,
                m_ReadyNotReadyType);

            // Starts at 1 (Ready) and cannot be written by users.
            ManifoldTemperatureReadyProperty.HelpText = Resources.ManifoldTemperatureReadyHint;
            ManifoldTemperatureReadyProperty.Writeable = false;
            ManifoldTemperatureReadyProperty.Update(1);
            ManifoldTemperatureReadyProperty.AuditLevel = AuditLevel.Normal;

            // Manifold Temperature Value Property
            var manifoldTemperatureValue = m_DDK.CreateDouble(
                0,
                350,
                Constants.UnitPrecision.Unit_1);

            manifoldTemperatureValue.Unit = Tools.UnitToString(Unit.DegreeCelsius);

            // Reading range of 0 to 350 °C, starting at 30.0.
            ManifoldTemperatureValueProperty = manifoldStructure.CreateStandardProperty(
                StandardPropertyID.SampleTemperature,
                manifoldTemperatureValue);

            ManifoldTemperatureValueProperty.HelpText = Resources.ManifoldTemperatureValueHint;
            ManifoldTemperatureValueProperty.Writeable = false;
            ManifoldTemperatureValueProperty.AuditLevel = AuditLevel.Normal;
            ManifoldTemperatureValueProperty.Update(30.0);

            manifoldStructure.DefaultGetProperty = ManifoldTemperatureValueProperty;

            // Manifold Temperature Control Property

            ManifoldTemperatureControlProperty = manifoldStructure.CreateProperty(
                "Control",
                Resources.ManifoldTemperatureControlHint,
                m_OnOffType);

            // Off (0) at start, like the other zone controls.
            ManifoldTemperatureControlProperty.Writeable = true;
            ManifoldTemperatureControlProperty.AuditLevel = AuditLevel.Normal;
            ManifoldTemperatureControlProperty.Update(0);

            #endregion
            #region Transfer Line Temperature

            var transferLineTempHelpText = Resources.TransferLineTemperatureSetpointHint;

            // Third zone, built with the same four members, ranges and defaults as the oven and
            // manifold zones.
            var transferLineStructure = m_Device.CreateStruct(
                "TransferLineTemperature",
                Constants.EmptyString);

            // Transfer Line Temperature Nominal Property

            var transferLineTemperatureRange = m_DDK.CreateInt(30, 300);

            transferLineTemperatureRange.Unit = Tools.UnitToString(Unit.DegreeCelsius);

            // Setpoint from 30 to 300 °C in whole degrees, starting at 30.
            TransferLineTemperatureNominalProperty = transferLineStructure.CreateStandardProperty(
                StandardPropertyID.SampleTemperatureSetpoint,
                transferLineTemperatureRange);

            TransferLineTemperatureNominalProperty.HelpText = transferLineTempHelpText;
            TransferLineTemperatureNominalProperty.Writeable = true;
            TransferLineTemperatureNominalProperty.AuditLevel = AuditLevel.Normal;

            TransferLineTemperatureNominalProperty.Update(30);

            transferLineStructure.DefaultSetProperty = TransferLineTemperatureNominalProperty;

            // Transfer Line Temperature Ready Property

            TransferLineTemperatureReadyProperty = transferLineStructure.CreateStandardProperty(
                StandardPropertyID.IsReady,
                m_ReadyNotReadyType);

            // Starts Ready (1), so all three zones report ready before the driver writes any
            // device state.
            TransferLineTemperatureReadyProperty.HelpText = Resources.TransferLineTemperatureReadyHint;
            TransferLineTemperatureReadyProperty.Writeable = false;
            TransferLineTemperatureReadyProperty.AuditLevel = AuditLevel.Normal;
            TransferLineTemperatureReadyProperty.Update(1);

            // Transfer Line Temperature Value Property

            var transferLineTemperature = m_DDK.CreateDouble(
                0,
                350,
                Constants.UnitPrecision.Unit_1);

            transferLineTemperature.Unit = Tools.UnitToString(Unit.DegreeCelsius);

            // Reading range of 0 to 350 °C, starting at 30.0.
            TransferLineTemperatureValueProperty = transferLineStructure.CreateStandardProperty(
                StandardPropertyID.SampleTemperature,
                transferLineTemperature);

            TransferLineTemperatureValueProperty.HelpText = Resources.TransferLineTemperatureValueHint;
            TransferLineTemperatureValueProperty.Writeable = false;
            TransferLineTemperatureValueProperty.AuditLevel = AuditLevel.Normal;

            TransferLineTemperatureValueProperty.Update(30.0);

            transferLineStructure.DefaultGetProperty = TransferLineTemperatureValueProperty;

            // Transfer Line Temperature Control Property

            TransferLineTemperatureControlProperty = transferLineStructure.CreateProperty(
                "Control",
                Resources.TransferLineTemperatureControlHint,
                m_OnOffType);

            // Starts Off (0) and is writable.
            TransferLineTemperatureControlProperty.Writeable = true;
            TransferLineTemperatureControlProperty.AuditLevel = AuditLevel.Normal;
            TransferLineTemperatureControlProperty.Update(0);

            #endregion
            #region Loop Fill Mode

            // Three fill modes stored as 0, 1 and 2, starting at Standard (0).
            ITypeInt loopFillModeType = m_DDK.CreateInt(0, 2);

            loopFillModeType.AddNamedValue("Standard", 0);
            loopFillModeType.AddNamedValue("Pressure", 1);
            loopFillModeType.AddNamedValue("Custom", 2);

            LoopFillModeProperty = m_Device.CreateProperty("LoopFillMode",
                Resources.LoopFillModeHint,
                loopFillModeType);

            LoopFillModeProperty.Writeable = true;
            LoopFillModeProperty.AuditLevel = AuditLevel.Normal;

            LoopFillModeProperty.Update(0);

            #endregion
            #region Loop Pressure

            // The upper limit is fixed at 3.5 bar and converted into the configured unit, so the
            // range shown to users changes with that unit while the physical limit stays the same.
            var LoopPressureMaximum =
                PressureConversion.ConvertTo(3.5,
                Unit.Bar, m_CurrentUnit);

            // Precision comes from the per-unit table: PSI uses Unit_0, millibar Unit_1 and bar
            // Unit_2.
            ITypeDouble loopPressureType = m_DDK.CreateDouble(0,
                LoopPressureMaximum, m_PressureUnitPrecision[m_CurrentUnit]);
            // The unit label is the string shown by the PressureUnits configuration symbol, which
            // is why CreateConfigurationSymbols must already have run.
            loopPressureType.Unit = PressureUnitProperty.Value;

            LoopPressureProperty = m_Device.CreateProperty("LoopPressure",
                Resources.LoopPressureHint,
                loopPressureType);
            LoopPressureProperty.Writeable = true;
            LoopPressureProperty.AuditLevel = AuditLevel.Normal;
            
            LoopPressureProperty.Update(0);

            #endregion
            #region Loop Rate

            // Both limits are fixed in bar (0.1 and 25) and converted to the configured unit, in
            // the same way as the loop pressure.
            var loopRateMinimimum =
                PressureConversion.ConvertTo(0.1,
                Unit.Bar, m_CurrentUnit);

            var loopRateMaximum = PressureConversion.ConvertTo(25,
                Unit.Bar, m_CurrentUnit);

            var loopRateType = m_DDK.CreateDouble(loopRateMinimimum,
                loopRateMaximum, m_PressureUnitPrecision[m_CurrentUnit]);

            // The label is the pressure unit text followed by "/min", formatted with the invariant
            // culture. A unit shown as X gives "X/min".
            loopRateType.Unit = string.Format(CultureInfo.InvariantCulture, "{0}/min",
                PressureUnitProperty.Value);

            LoopRateProperty = m_Device.CreateProperty("LoopRate",
                Resources.LoopRateHint,
                loopRateType);

            LoopRateProperty.Writeable = true;
            LoopRateProperty.AuditLevel = AuditLevel.Normal;

            // Starts at the converted minimum, so the initial value always lies inside the range
            // whatever the unit.
            LoopRateProperty.Update(loopRateMinimimum);

            // Loop fill time is 0.2 to 5 minutes, starting at its minimum of 0.2.
            var loopFillTimeType = m_DDK.CreateDouble(0.2,
                5, Constants.UnitPrecision.Unit_2);
            loopFillTimeType.Unit = Tools.UnitToString(Unit.Minute);

            LoopFillTimeProperty = m_Device.CreateProperty("LoopFillTime",
                Resources.LoopFillTimeHint,
                loopFillTimeType);

            LoopFillTimeProperty.Writeable = true;
            LoopFillTimeProperty.AuditLevel = AuditLevel.Normal;

            LoopFillTimeProperty.Update(0.2);

            // Loop equilibration time is 0 to 999 minutes, starting at 0.
            var loopEquilibrationTimeType = m_DDK.CreateDouble(0,
                999, Constants.UnitPrecision.Unit_2);
            loopEquilibrationTimeType.Unit = Tools.UnitToString(Unit.Minute);

            LoopEquilibrationTimeProperty = m_Device.CreateProperty("LoopEquilibrationTime",
                Resources.LoopEquilibrationTimeHint,
                loopEquilibrationTimeType);

            LoopEquilibrationTimeProperty.Writeable = true;
            LoopEquilibrationTimeProperty.AuditLevel = AuditLevel.Normal;

            LoopEquilibrationTimeProperty.Update(0);
            
            // Vial equilibration time is 0.5 to 999 minutes, starting at its minimum of 0.5.
            var vialEquilibrationType = m_DDK.CreateDouble(0.5,
                999, Constants.UnitPrecision.Unit_2);
            vialEquilibrationType.Unit = Tools.UnitToString(Unit.Minute);

            VialEquilibrationTimeProperty = m_Device.CreateProperty(
                "VialEquilibrationTime",
                Resources.VialEquilibrationTimeHint,
                vialEquilibrationType);

            VialEquilibrationTimeProperty.Writeable = true;
            VialEquilibrationTimeProperty.AuditLevel = AuditLevel.Normal;

            VialEquilibrationTimeProperty.Update(0.5);

            #endregion
            #region Shaking

            // Four shaking levels stored as 0 to 3, starting at "No" (0).
            ITypeInt loopShake = m_DDK.CreateInt(0, 3);

            loopShake.AddNamedValue("No", 0);
            loopShake.AddNamedValue("Low", 1);
            loopShake.AddNamedValue("Medium", 2);
            loopShake.AddNamedValue("High", 3);

            ShakingProperty = m_Device.CreateProperty(
                "Shaking",
                Resources.ShakingHint,
                loopShake);
            ShakingProperty.Writeable = true;
            ShakingProperty.AuditLevel = AuditLevel.Normal;

            ShakingProperty.Update(0);

            #endregion
            #region InjectTime

            // Inject time is 0.1 to 999 minutes, starting at its minimum.
            var injectTimeType = m_DDK.CreateDouble(0.1,
                999, Constants.UnitPrecision.Unit_2);
            injectTimeType.Unit = Tools.UnitToString(Unit.Minute);

            InjectTimeProperty = m_Device.CreateProperty(
                "InjectTime",
                Resources.InjectTimeHint,
                injectTimeType);

            InjectTimeProperty.Writeable = true;
            InjectTimeProperty.AuditLevel = AuditLevel.Normal;

            InjectTimeProperty.Update(0.1);

            #endregion
            #region InjectionMode

            // Three injection modes stored as 0 to 2, starting at Standard (0).
            ITypeInt injectionMode = m_DDK.CreateInt(0, 2);

            injectionMode.AddNamedValue("Standard", 0);
            injectionMode.AddNamedValue("MHE", 1);
            injectionMode.AddNamedValue("MHI", 2);

            InjectionModeProperty = m_Device.CreateProperty(
                "InjectionMode",
                Resources.InjectionModeHint,
                injectionMode);

            InjectionModeProperty.Writeable = true;
            InjectionModeProperty.AuditLevel = AuditLevel.Normal;

            InjectionModeProperty.Update(0);

            #endregion
            #region VialVenting

            // Uses the shared yes/no type and starts at No (0).
            VialVentingProperty = m_Device.CreateProperty(
                "VialVenting",
                Resources.VialVentingHint,
                m_YesNoType);

            VialVentingProperty.Writeable = true;
            VialVentingProperty.AuditLevel = AuditLevel.Normal;

            VialVentingProperty.Update(0);

            #endregion
            #region Puncture

            // Two puncture modes stored as 0 and 1, starting at Single (0).
            ITypeInt puncture = m_DDK.CreateInt(0, 1);

            puncture.AddNamedValue("Single", 0);
            puncture.AddNamedValue("Multiple", 1);

            PunctureProperty = m_Device.CreateProperty(
                "Puncture",
                Resources.PunctureHint,
                puncture);

            PunctureProperty.Writeable = true;
            PunctureProperty.AuditLevel = AuditLevel.Normal;

            PunctureProperty.Update(0);

            #endregion
            #region InjectionNumber

            // The number of injections is a plain integer from 1 to 100 without named values,
            // starting at 1.
            ITypeInt injectionNumber = m_DDK.CreateInt(1, 100);

            InjectionNumberProperty = m_Device.CreateProperty(
                "NumberOfInjections",
                Resources.NumberOfInjectionHint,
                injectionNumber);

            InjectionNumberProperty.Writeable = true;
            InjectionNumberProperty.AuditLevel = AuditLevel.Normal;

            InjectionNumberProperty.Update(1);

            #endregion
            #region PurgeTime

            // The symbol is published as "PurgeTimeOffset", so scripts use that name rather than
            // the property's; 0 to 999 minutes, starting at 0.
            var purgeTimeType = m_DDK.CreateDouble(0,
                999, Constants.UnitPrecision.Unit_2);
            purgeTimeType.Unit = Tools.UnitToString(Unit.Minute);

            PurgeTimeProperty = m_Device.CreateProperty(
                "PurgeTimeOffset",
                Resources.PurgeTimeHint,
                purgeTimeType);

            PurgeTimeProperty.Writeable = true;
            PurgeTimeProperty.AuditLevel = AuditLevel.Normal;

            PurgeTimeProperty.Update(0);

            #endregion
            #region PurgeFlow

            // Purge flow is 30 to 300 in the millilitre-per-minute unit, starting at its minimum
            // of 30.
            var purgeFlowType = m_DDK.CreateDouble(30.0,
                300.0, Constants.UnitPrecision.Unit_1);
            purgeFlowType.Unit = Tools.UnitToString(Unit.MilliliterPerMinute);

            PurgeFlowProperty = m_Device.CreateProperty("PurgeFlow",
                Resources.PurgeFlowHint,
                purgeFlowType);

            PurgeFlowProperty.Writeable = true;
            PurgeFlowProperty.AuditLevel = AuditLevel.Normal;

            PurgeFlowProperty.Update(30.0);

            #endregion
            #region GCCycleTime

            // GC cycle time is 0.1 to 999 minutes, starting at 0.1.
            var cycleTimeType = m_DDK.CreateDouble(0.1,
                999, Constants.UnitPrecision.Unit_2);
            cycleTimeType.Unit = Tools.UnitToString(Unit.Minute);

            GCCycleTimeProperty = m_Device.CreateProperty(
                "GCCycleTime",
                Resources.GCCycleTimeHint,
                cycleTimeType);

            GCCycleTimeProperty.Writeable = true;
            GCCycleTimeProperty.AuditLevel = AuditLevel.Normal;

            GCCycleTimeProperty.Update(0.1);

            #endregion
            #region Barcode Reading and BarcodeReadErrorAction

            // The three barcode symbols exist only when barcode reading is enabled in
            // configuration.
            if (barcode)
            {
                BarcodeReadingProperty = m_Device.CreateProperty(
                    "BarcodeReading",
                    Resources.BarcodeReadingHint,
                    m_YesNoType);

                BarcodeReadingProperty.Writeable = true;
                BarcodeReadingProperty.AuditLevel = AuditLevel.Normal;

                // Barcode reading starts at No (0), so reading is off until a method turns it on.
                BarcodeReadingProperty.Update(0);

                ITypeInt barcodeReadErrorValueType = m_DDK.CreateInt(0, 2);
                barcodeReadErrorValueType.AddNamedValue("Skip", 0);
                barcodeReadErrorValueType.AddNamedValue("Ignore", 1);
                barcodeReadErrorValueType.AddNamedValue("Abort", 2);

                BarcodeReadErrorActionProperty = m_Device.CreateProperty(
                    "BarcodeReadErrorAction",
                    Resources.BarcodeReadErrorActionHint,
                    barcodeReadErrorValueType);

                BarcodeReadErrorActionProperty.Writeable = true;
                BarcodeReadErrorActionProperty.AuditLevel = AuditLevel.Expert;

                // Starts at 1 (Ignore). The error action is the only method parameter in this
                // builder set to Expert audit level.
                BarcodeReadErrorActionProperty.Update(1);

                // Holds up to 50 characters and starts empty; despite being a result value, it is
                // created writable.
                ITypeString barcodeValueType = m_DDK.CreateString(50);
                BarcodeValueProperty = m_Device.CreateProperty(
                    "BarcodeValue",
                    Resources.BarcodeValueHint,
                    barcodeValueType);

                BarcodeValueProperty.Writeable = true;
                BarcodeValueProperty.AuditLevel = AuditLevel.Normal;

                BarcodeValueProperty.Update(string.Empty);
            }
            else
            {
                // Both properties are set to null explicitly; BarcodeValueProperty is not assigned
                // in this branch and keeps its default.
                BarcodeReadingProperty = null;
                BarcodeReadErrorActionProperty = null;
            }

            #endregion
            #region Vial Size

            // Four vial sizes stored as 0 to 3, starting at "10_ml" (0). The stored integer, not
            // the text, is what Update and Value carry.
            ITypeInt vialSize = m_DDK.CreateInt(0, 3);

            vialSize.AddNamedValue("10_ml", 0);
            vialSize.AddNamedValue("20_ml", 1);
            vialSize.AddNamedValue("22_ml_High", 2);
            vialSize.AddNamedValue("22_ml", 3);

            VialSizeProperty = m_Device.CreateProperty(
                "VialSize",
                Resources.VialSizeHint,
                vialSize);

            VialSizeProperty.Writeable = true;
            VialSizeProperty.AuditLevel = AuditLevel.Normal;

            VialSizeProperty.Update(0);

            #endregion
            #region Pressurization mode

            // Four pressurization modes stored as 0 to 3. The start value 2 selects "Standard",
            // not the first entry.
            ITypeInt pressurizationModeValueType = m_DDK.CreateInt(0, 3);

            pressurizationModeValueType.AddNamedValue("Pressure", 0);
            pressurizationModeValueType.AddNamedValue("Flow", 1);
            pressurizationModeValueType.AddNamedValue("Standard", 2);
            pressurizationModeValueType.AddNamedValue("Volume", 3);

            PressurizationModeProperty = m_Device.CreateProperty(
                "PressurizationMode",
                Resources.PressurizationModeHint,
                pressurizationModeValueType);

            PressurizationModeProperty.Writeable = true;
            PressurizationModeProperty.AuditLevel = AuditLevel.Normal;

            PressurizationModeProperty.Update(2);

            #endregion
            #region AuxVolume

            #region Aux Volume Type Definition

            // Auxiliary volume is a whole number from 1 to 90 in the millilitre unit, starting at
            // 1.
            var auxVolumeValueType = m_DDK.CreateInt(1, 90);
            auxVolumeValueType.Unit = Tools.UnitToString(Unit.Milliliter);
            
            #endregion
            AuxVolumeProperty = m_Device.CreateProperty(
                "AuxVolume",
                Resources.AuxVolumeTypeHint,
                auxVolumeValueType);

            AuxVolumeProperty.Writeable = true;
            AuxVolumeProperty.AuditLevel = AuditLevel.Normal;

            AuxVolumeProperty.Update(1);

            #endregion
            #region AuxTime

            // Auxiliary time is 0.1 to 5 minutes, starting at 0.1.
            var auxTimeType = m_DDK.CreateDouble(0.1,
                5, Constants.UnitPrecision.Unit_2);
            auxTimeType.Unit = Tools.UnitToString(Unit.Minute);

            AuxTimeProperty = m_Device.CreateProperty(
                "AuxTime",
                Resources.AuxTimeHint,
                auxTimeType);

            AuxTimeProperty.Writeable = true;
            AuxTimeProperty.AuditLevel = AuditLevel.Normal;

            AuxTimeProperty.Update(0.1);

            #endregion
            #region AuxPressure

            // Limits are fixed at 0.2 and 4 bar and converted to the configured unit; the local
            // names describe these as the minimum and maximum.
            var auxMinMaxPressure = PressureConversion.ConvertTo(0.2,
                Unit.Bar, m_CurrentUnit);

            var auxMaxMaxPressure = PressureConversion.ConvertTo(4,
                Unit.Bar, m_CurrentUnit);

            ITypeDouble auxPressureValueType =
                m_DDK.CreateDouble(auxMinMaxPressure, auxMaxMaxPressure, m_PressureUnitPrecision[m_CurrentUnit]);
            // Labelled with the configured pressure unit text, like the other pressure types.
            auxPressureValueType.Unit = PressureUnitProperty.Value;

            AuxPressureProperty = m_Device.CreateProperty(
                "AuxPressure",
                Resources.AuxPressureHint,
                auxPressureValueType);

            AuxPressureProperty.Writeable = true;
            AuxPressureProperty.AuditLevel = AuditLevel.Normal;

            // Starts at the converted minimum, so it lies inside the range in any unit.
            AuxPressureProperty.Update(auxMinMaxPressure);

            #endregion
            #region AuxFlow

            // Auxiliary flow is an integer range of 10 to 300 in the millilitre-per-minute unit,
            // starting at 10.
            var auxFlowType = m_DDK.CreateInt(10, 300);
            auxFlowType.Unit = Tools.UnitToString(Unit.MilliliterPerMinute);

            AuxFlowProperty = m_Device.CreateProperty(
                "AuxFlow",
                Resources.AuxFlowHint,
                auxFlowType);

            AuxFlowProperty.Writeable = true;
            AuxFlowProperty.AuditLevel = AuditLevel.Normal;

            AuxFlowProperty.Update(10);

            #endregion
            #region PressureEquilibrationTime

            // Pressure equilibration time is 0.2 to 5 minutes, starting at its minimum.
            ITypeDouble pressureEquilibrationTimeType = m_DDK.CreateDouble(0.2,
                5, Constants.UnitPrecision.Unit_2);
            pressureEquilibrationTimeType.Unit = Tools.UnitToString(Unit.Minute);

            PressureEquilibrationTimeProperty = m_Device.CreateProperty(
                "PressureEquilibrationTime",
                Resources.PressureEquilibrationTimeHint,
                pressureEquilibrationTimeType);

            PressureEquilibrationTimeProperty.Writeable = true;
            PressureEquilibrationTimeProperty.AuditLevel = AuditLevel.Normal;

            PressureEquilibrationTimeProperty.Update(0.2);

            #endregion
            #region GC Not Ready Action

            // Four actions stored as 0 to 3. The start value 1 selects "Ignore", not the first
            // entry, "Abort".
            ITypeInt notReadyActionValueType = m_DDK.CreateInt(0, 3);

            notReadyActionValueType.AddNamedValue("Abort", 0);
            notReadyActionValueType.AddNamedValue("Ignore", 1);
            notReadyActionValueType.AddNamedValue("Wait", 2);
            notReadyActionValueType.AddNamedValue("Skip", 3);

            GCNotReadyActionProperty = m_Device.CreateProperty(
                "GCNotReadyAction",
                Resources.GCNotReadyActionHint,
                notReadyActionValueType);

            GCNotReadyActionProperty.Writeable = true;
            GCNotReadyActionProperty.AuditLevel = AuditLevel.Normal;

            GCNotReadyActionProperty.Update(1);

            #endregion

            // Both wait flags use the shared yes/no type and start at Yes (1).
            WaitForTransferLineTempReadyProperty = m_Device.CreateProperty(
                "WaitForTransferLineTempReady",
                Resources.WaitForTransfLineTempReadyHint,
                m_YesNoType);

            WaitForTransferLineTempReadyProperty.Writeable = true;
            WaitForTransferLineTempReadyProperty.AuditLevel = AuditLevel.Normal;

            WaitForTransferLineTempReadyProperty.Update(1);

            WaitForManifoldTempReadyProperty = m_Device.CreateProperty(
                "WaitForManifoldTempReady",
                Resources.WaitForManifoldTempReadyHint,
                m_YesNoType);

            WaitForManifoldTempReadyProperty.Writeable = true;
            WaitForManifoldTempReadyProperty.AuditLevel = AuditLevel.Normal;

            WaitForManifoldTempReadyProperty.Update(1);

            // Built before the carrier branches because both carrier branches attach it: the flow
            // branch uses it twice and the pressure branch once. Its range is 10 to 1000.
            var injectionFlowType = m_DDK.CreateDouble(10, 1000.0, Constants.UnitPrecision.Unit_2);
            injectionFlowType.Unit = Tools.UnitToString(Unit.MilliliterPerMinute);

            // Carrier pressure limits are fixed at 0.05 and 8.27 bar and converted to the
            // configured unit.
            var minpress =
                PressureConversion.ConvertTo(0.05,
                Unit.Bar, m_CurrentUnit);

            var maxpress =
                PressureConversion.ConvertTo(8.27,
                Unit.Bar, m_CurrentUnit);
            
            // Built whatever the control type, but only attached in the Flow branch (as
            // GCPressure) or the Pressure branch (as the nominal pressure).
            ITypeDouble carrierPressureNominalType =
                m_DDK.CreateDouble(minpress, maxpress, m_PressureUnitPrecision[m_CurrentUnit]);
            carrierPressureNominalType.Unit = PressureUnitProperty.Value;

            #region CarrierControl

            // The carrier control switch, flow mode, GC oven temperature with ramps, gas, column
            // data and maximum pressure exist only when carrier gas control is Pressure or Flow.
            if (carrierGasControl != CarrierGasControlType.None)
            {
                CarrierCtrlProperty = m_Device.CreateProperty(
                    "CarrierCtrl",
                    Resources.CarrierCtrlHint,
                    m_OnOffType);
                CarrierCtrlProperty.Writeable = true;
                CarrierCtrlProperty.AuditLevel = AuditLevel.Normal;

                CarrierCtrlProperty.Update(0);

                #region Flow Mode

                // Named values use each enum member's text and its integer value, so the stored
                // integer equals the FlowMode value that CarrierFlowModePropertyValue casts back.
                var flowModeType = m_DDK.CreateInt(0, 1);
                flowModeType.AddNamedValue(FlowMode.Constant.GetText() ,(int)FlowMode.Constant);
                flowModeType.AddNamedValue(FlowMode.Hold.GetText(), (int)FlowMode.Hold);

                FlowModeProperty = m_Device.CreateProperty("FlowMode",
                    Resources.ControlModeHint, flowModeType);
                FlowModeProperty.Writeable = true;
                FlowModeProperty.AuditLevel = AuditLevel.Normal;
                // Starts in Hold mode rather than Constant.
                FlowModeProperty.Update((int)FlowMode.Hold);

                #endregion

                #region Oven Temperature

                var gcOvenTempHelpText = Resources.GCOvenTempHint;

                // This struct is published as "Temperature", separate from the sampler's own
                // "OvenTemperature" struct.
                var gcOvenStructure =
                    m_Device.CreateStruct("Temperature",
                    Constants.EmptyString);


                // Oven Temperature Nominal Property

                var ovenTempeature = m_DDK.CreateDouble(-100, 500, Constants.UnitPrecision.Unit_1);

                ovenTempeature.Unit = Tools.UnitToString(Unit.DegreeCelsius);

                // A double setpoint from -100 to 500 °C, unlike the integer sampler zones. It
                // starts at 40 and is the struct's default set target.
                GCNominalTemperatureProperty = gcOvenStructure.CreateStandardProperty(
                    StandardPropertyID.SampleTemperatureSetpoint,
                    ovenTempeature);

                GCNominalTemperatureProperty.HelpText = gcOvenTempHelpText;
                // Enables ramp syntax on the setpoint; the ramp limits are attached to the struct
                // below.
                GCNominalTemperatureProperty.RampSyntax = true;
                GCNominalTemperatureProperty.Writeable = true;
                GCNominalTemperatureProperty.AuditLevel = AuditLevel.Normal;

                GCNominalTemperatureProperty.Update(40);
                gcOvenStructure.DefaultSetProperty = GCNominalTemperatureProperty;

                // Setup Ramp Syntax
                var ramp = new GcRampHelper.RampAttributes();
                // Starts from the helper's defaults, then overrides the ramp count and the rate
                // and isothermal-time settings below.
                ramp.ApplyDefaultValues();
                ramp.MaxRampNo = MaximumNumberOfRamps;
                ramp.RateDigits = 2;

                // Heating and cooling rates share the same 140 limit, with 2 rate digits and a
                // conversion factor of 1.
                var rateMax = 140f;
                ramp.CoolingRateMax = rateMax;
                ramp.RateMaximum = rateMax;
                ramp.IsoTimeMax = 999.0f;
                ramp.IsoTimeDigits = 2;
                // Isothermal times go up to 999 with 2 digits. The epsilon, rounding and step
                // values are set here only and are not set for the pressure and flow ramps.
                ramp.IsoTimeEpsilon = 0.005f;
                ramp.IsoTimeRound = 0.005f;
                ramp.IsoTimeStep = 0.01f;
                ramp.RateConversionFactor = 1;

                // The attributes are attached to the struct, not to the setpoint property.
                ramp.AttachGcRampAttributesToSymbol(gcOvenStructure);

                #endregion
                #region Carrier gas

                // Four gases, each named by its enum text and stored as the enum's integer; starts
                // at Helium.
                var carrierGasType = m_DDK.CreateInt(0, 3);
                carrierGasType.AddNamedValue(GasType.Helium.GetText(), (int)GasType.Helium);
                carrierGasType.AddNamedValue(GasType.Hydrogen.GetText(), (int)GasType.Hydrogen);
                carrierGasType.AddNamedValue(GasType.Nitrogen.GetText(),(int)GasType.Nitrogen);
                carrierGasType.AddNamedValue(GasType.Air.GetText(), (int)GasType.Air);

                CarrierGasProperty = m_Device.CreateProperty("CarrierGas",
                    Resources.CarrierGasHint, carrierGasType);
                CarrierGasProperty.Writeable = true;
                CarrierGasProperty.AuditLevel = AuditLevel.Normal;
                CarrierGasProperty.Update((int)GasType.Helium);

                #endregion
                #region Column Type

                // Two column types, named by their English text and stored as the enum integer,
                // starting at Capillary.
                var columnType = m_DDK.CreateInt(0, 1);
                columnType.AddNamedValue(ColumnTypeEnglishString.GetText(ColumnType.Capillary), (int)ColumnType.Capillary);
                columnType.AddNamedValue(ColumnTypeEnglishString.GetText(ColumnType.Packed), (int)ColumnType.Packed);

                CarrierColumnTypeProperty = m_Device.CreateProperty("ColumnType",
                    Resources.ColumnTypeHint, columnType);
                CarrierColumnTypeProperty.Writeable = true;
                CarrierColumnTypeProperty.AuditLevel = AuditLevel.Normal;
                CarrierColumnTypeProperty.Update((int)ColumnType.Capillary);

                #endregion
                #region Column Output

                // Two column outputs, stored the same way and starting at FID.
                var columnOutput = m_DDK.CreateInt(0, 1);
                columnOutput.AddNamedValue(ColumnOutputTypeEnglishString.GetText(ColumnOutputType.FID), (int)ColumnOutputType.FID);
                columnOutput.AddNamedValue(ColumnOutputTypeEnglishString.GetText(ColumnOutputType.MS), (int)ColumnOutputType.MS);

                CarrierColumnOutputProperty = m_Device.CreateProperty("ColumnOutput",
                    Resources.ColumnOutputHint, columnOutput);
                CarrierColumnOutputProperty.Writeable = true;
                CarrierColumnOutputProperty.AuditLevel = AuditLevel.Normal;
                CarrierColumnOutputProperty.Update((int)ColumnOutputType.FID);

                #endregion
                #region Column Diameter

                // Diameter is 0.01 to 0.75 in the millimetre unit, starting at 0.5.
                var columnDiameterValue = m_DDK.CreateDouble(0.01,0.75,Constants.UnitPrecision.Unit_2);
                columnDiameterValue.Unit = Tools.UnitToString(Unit.Millimeter);

                ColumnDiameterProperty = m_Device.CreateProperty("ColumnDiameter",
                    Resources.ColumnDiameterHint, columnDiameterValue);
                ColumnDiameterProperty.Writeable = true;
                ColumnDiameterProperty.AuditLevel = AuditLevel.Normal;
                ColumnDiameterProperty.Update(0.5);

                #endregion
                #region Column Length

                // Length is 1 to 200 in the metre unit, starting at 10.0.
                var columnLengthValue = m_DDK.CreateDouble(1, 200, Constants.UnitPrecision.Unit_1);
                columnLengthValue.Unit = Tools.UnitToString(Unit.Meter);

                ColumnLengthProperty = m_Device.CreateProperty("ColumnLength",
                    Resources.ColumnLengthHint,columnLengthValue);
                ColumnLengthProperty.Writeable = true;
                ColumnLengthProperty.AuditLevel = AuditLevel.Normal;
                ColumnLengthProperty.Update(10.0);

                #endregion
                #region Film Thickness

                // Film thickness is 0.01 to 50 in the micrometre unit, starting at 2.0.
                var filmThicknessValue = m_DDK.CreateDouble(0.01, 50, Constants.UnitPrecision.Unit_2);
                filmThicknessValue.Unit = Tools.UnitToString(Unit.Micrometer);

                FilmThicknessProperty = m_Device.CreateProperty("FilmThickness",
                    Resources.FilmThicknessHint, filmThicknessValue);
                FilmThicknessProperty.Writeable = true;
                FilmThicknessProperty.AuditLevel = AuditLevel.Normal;
                FilmThicknessProperty.Update(2.0);

                #endregion
                #region MaxPressure

                // Allowed maximum pressure spans 2 to 6 bar, converted to the configured unit. The
                // start value is the converted lower bound.
                var MinMaxPressure = PressureConversion.ConvertTo(
                    2,
                    Unit.Bar, m_CurrentUnit);

                var MaxMaxPressure = PressureConversion.ConvertTo(
                    6,
                    Unit.Bar, m_CurrentUnit);

                ITypeDouble maxPressureValue =
                    m_DDK.CreateDouble(MinMaxPressure, MaxMaxPressure, m_PressureUnitPrecision[m_CurrentUnit]);
                maxPressureValue.Unit = PressureUnitProperty.Value;

                MaxPressureProperty =
                    m_Device.CreateProperty("MaxPressure",
                    Resources.MaxPressureHint,
                    maxPressureValue);

                MaxPressureProperty.Writeable = true;
                MaxPressureProperty.AuditLevel = AuditLevel.Normal;
                MaxPressureProperty.Update(MinMaxPressure);

                #endregion
            }
            #endregion
            #region Shared with SHS Control

            // Flow control adds injection flow and time, a "Flow" struct with a nominal and an
            // actual member, and GC flow and pressure settings. Pressure control instead builds
            // "Pressure" and "Flow" structs, both with ramp limits. With None, none of these
            // exist.
            if (carrierGasControl == CarrierGasControlType.Flow)
            {
                // Injection flow
                InjectionFlowProperty = m_Device.CreateProperty("InjectionFlow",
                    Resources.InjectionFlowHint, injectionFlowType);
                // Shares injectionFlowType (10 to 1000) with the flow struct's nominal member and
                // starts at 30.0.
                InjectionFlowProperty.Writeable = true;
                InjectionFlowProperty.AuditLevel = AuditLevel.Normal;
                InjectionFlowProperty.Update(30.0);

                // Injection time
                var injectionTimeType = m_DDK.CreateDouble(0,
                    999, Constants.UnitPrecision.Unit_2);
                injectionTimeType.Unit = Tools.UnitToString(Unit.Minute);
                // Injection time is 0 to 999 minutes and starts at 0.5.
                InjectionTimeProperty = m_Device.CreateProperty("InjectionTime",
                    Resources.InjectionTimeHint, injectionTimeType);
                InjectionTimeProperty.Writeable = true;
                InjectionTimeProperty.AuditLevel = AuditLevel.Normal;
                InjectionTimeProperty.Update(0.5);

                // Carrier Flow
                var carrierFlowStructure =
                    m_Device.CreateStruct("Flow",
                    Constants.EmptyString);

                // The nominal member reuses the standard setpoint ID, so the struct has a set/get
                // pair like the temperature structs. Here it has no ramp syntax and starts at 40.
                CarrierNominalFlowProperty = carrierFlowStructure.CreateStandardProperty(
                    StandardPropertyID.SampleTemperatureSetpoint, 
                    injectionFlowType);

                CarrierNominalFlowProperty.HelpText = Resources.SHSFlowHint;
                CarrierNominalFlowProperty.Writeable = true;
                CarrierNominalFlowProperty.AuditLevel = AuditLevel.Normal;
                CarrierNominalFlowProperty.Update(40);

                // The actual flow reading is read-only, from 0 to 10000, starting at 0.
                ITypeDouble carrierFlowValue = m_DDK.CreateDouble(0, 10000, Constants.UnitPrecision.Unit_2);
                carrierFlowValue.Unit = Tools.UnitToString(Unit.MilliliterPerMinute);

                CarrierFlowProperty = carrierFlowStructure.CreateStandardProperty(
                    StandardPropertyID.SampleTemperature, 
                    carrierFlowValue);

                CarrierFlowProperty.Writeable = false;
                CarrierFlowProperty.AuditLevel = AuditLevel.Normal;
                CarrierFlowProperty.Update(0);

                // Assigning the struct sets the nominal flow, and reading it returns the actual
                // flow.
                carrierFlowStructure.DefaultSetProperty = CarrierNominalFlowProperty;
                carrierFlowStructure.DefaultGetProperty = CarrierFlowProperty;

                // GC Flow

                var carrierFlowType = m_DDK.CreateDouble(0.1,
                    100.0, Constants.UnitPrecision.Unit_2);
                carrierFlowType.Unit = Tools.UnitToString(Unit.MilliliterPerMinute);

                // GC flow is 0.1 to 100, starting at 10.0.
                GCFlowProperty = m_Device.CreateProperty("GCFlow",
                    Resources.GCFlowHint,
                    carrierFlowType);

                GCFlowProperty.Writeable = true;
                GCFlowProperty.AuditLevel = AuditLevel.Normal;
                GCFlowProperty.Update(10.0);

                // GC Pressure

                GCPressureProperty = m_Device.CreateProperty("GCPressure",
                    Resources.GCPressureHint,
                    carrierPressureNominalType);

                // Uses the carrier pressure type (0.05 to 8.27 bar, converted to the configured
                // unit).
                GCPressureProperty.Writeable = true;
                GCPressureProperty.AuditLevel = AuditLevel.Normal;
                // The start value is 0.1 bar converted to the current unit, so it lies inside that
                // range in any unit.
                GCPressureProperty.Update(PressureConversion.ConvertTo(0.1,
                    Unit.Bar, m_CurrentUnit));
            }
            else if (carrierGasControl == CarrierGasControlType.Pressure)
            {
                // Pressure mode publishes a "Pressure" struct with ramp syntax on its nominal
                // member, then a "Flow" struct that also has ramp syntax, unlike the Flow branch.
                var carrierPressureStructure =
                    m_Device.CreateStruct("Pressure",
                    Constants.EmptyString);

                CarrierNominalPressureProperty = carrierPressureStructure.CreateStandardProperty(
                    StandardPropertyID.SampleTemperatureSetpoint, 
                    carrierPressureNominalType);

                CarrierNominalPressureProperty.HelpText = Resources.SHSPressureHint;
                // Ramp syntax on the nominal pressure relies on the ramp attributes attached to
                // the struct further down.
                CarrierNominalPressureProperty.RampSyntax = true;
                CarrierNominalPressureProperty.Writeable = true;
                CarrierNominalPressureProperty.AuditLevel = AuditLevel.Normal;
                // The start value 1 is in the configured unit, not converted from bar.
                CarrierNominalPressureProperty.Update(1);

                // The actual pressure reading is read-only, from 0 to 10000 in the configured unit
                // and precision, starting at 0.
                var carrierPressureValue = m_DDK.CreateDouble(0, 10000, m_PressureUnitPrecision[m_CurrentUnit]);
                carrierPressureValue.Unit = PressureUnitProperty.Value;

                CarrierPressureProperty = carrierPressureStructure.CreateStandardProperty(
                    StandardPropertyID.SampleTemperature,
                    carrierPressureValue);

                CarrierPressureProperty.HelpText = Resources.CarrierPressureHint;
                CarrierPressureProperty.Writeable = false;
                CarrierPressureProperty.AuditLevel = AuditLevel.Normal;
                CarrierPressureProperty.Update(0);

                carrierPressureStructure.DefaultSetProperty = CarrierNominalPressureProperty;
                carrierPressureStructure.DefaultGetProperty = CarrierPressureProperty;

                // A separate ramp attribute set for pressure, sharing the same ramp count limit as
                // the oven temperature.
                var ramp = new GcRampHelper.RampAttributes();
                ramp.ApplyDefaultValues();
                ramp.MaxRampNo = MaximumNumberOfRamps;
                // Rate step and digits follow the unit: PSI uses step 1 with 0 digits, bar uses
                // step 0.0001 with 4 digits, and any other unit, such as millibar, uses step 0.01
                // with 2 digits.
                if (m_CurrentUnit == Unit.PSI)
                {
                    ramp.RateStep = 1;
                    ramp.RateDigits = 0;
                }
                else if (m_CurrentUnit == Unit.Bar)
                {
                    ramp.RateStep = 0.0001f;
                    ramp.RateDigits = 4;
                }
                else
                {
                    ramp.RateStep = 0.01f;
                    ramp.RateDigits = 2;
                }

                // The rate limit is 1 bar converted to the configured unit and cast to float; it
                // serves as both the heating and cooling limit.
                var rateMax = (float)PressureConversion.ConvertTo(1, Unit.Bar, m_CurrentUnit);
                ramp.CoolingRateMax = rateMax;
                ramp.RateMaximum = rateMax;
                ramp.IsoTimeMax = 999.0f;
                ramp.IsoTimeDigits = 2;
                // The rate conversion factor is 1 for PSI and 1000 for every other unit.
                ramp.RateConversionFactor = m_CurrentUnit == Unit.PSI ? 1 : 1000;

                ramp.AttachGcRampAttributesToSymbol(carrierPressureStructure);

                // This flow struct mirrors the Flow-branch layout, but its nominal member has ramp
                // syntax and starts at 10.
                var carrierFlowStructure =
                    m_Device.CreateStruct("Flow",
                    Constants.EmptyString);

                CarrierNominalFlowProperty = carrierFlowStructure.CreateStandardProperty(
                    StandardPropertyID.SampleTemperatureSetpoint, 
                    injectionFlowType);

                CarrierNominalFlowProperty.HelpText = Resources.SHSFlowHint;
                CarrierNominalFlowProperty.RampSyntax = true;
                CarrierNominalFlowProperty.Writeable = true;
                CarrierNominalFlowProperty.AuditLevel = AuditLevel.Normal;
                CarrierNominalFlowProperty.Update(10);

                // The actual flow reading is read-only, from 0 to 10000, starting at 0.
                var carrierFlowValue = m_DDK.CreateDouble(0, 10000, Constants.UnitPrecision.Unit_2);
                carrierFlowValue.Unit = Tools.UnitToString(Unit.MilliliterPerMinute);

                CarrierFlowProperty = carrierFlowStructure.CreateStandardProperty(
                    StandardPropertyID.SampleTemperature,
                    carrierFlowValue);

                CarrierFlowProperty.HelpText = Resources.CarrierFlowHint;
                CarrierFlowProperty.Writeable = false;
                CarrierFlowProperty.AuditLevel = AuditLevel.Normal;
                CarrierFlowProperty.Update(0);

                // As in the Flow branch, assigning the struct sets the nominal flow and reading it
                // returns the actual flow.
                carrierFlowStructure.DefaultSetProperty = CarrierNominalFlowProperty;
                carrierFlowStructure.DefaultGetProperty = CarrierFlowProperty;

                // A third ramp set, for flow, with 2 rate digits and its own limits.
                var rampFlow = new GcRampHelper.RampAttributes();
                rampFlow.ApplyDefaultValues();
                rampFlow.MaxRampNo = MaximumNumberOfRamps;
                rampFlow.RateDigits = 2;

                // Reuses the float variable from the pressure ramp, now with a fixed limit of 100
                // for both rate directions.
                rateMax = 100;
                rampFlow.CoolingRateMax = rateMax;
                rampFlow.RateMaximum = rateMax;
                rampFlow.IsoTimeMax = 999.0f;
                rampFlow.IsoTimeDigits = 2;

                rampFlow.AttachGcRampAttributesToSymbol(carrierFlowStructure);
            }
            #endregion
        }

        /// <summary>
        /// Create the symbols which define the status parameters of the sampler
        /// </summary>
        private void CreateStatusSymbols()
        {
            // Fills VialsInOvenProperties with 18 empty holders before the loop below reads its
            // Count and indexes into it.
            CreateVialinOvenProperties();

            // One double type from 0 to 100000 in minutes, shared by every elapsed, total and
            // cycle time symbol in this method, including the per-vial times.
            var hundredKDoubleValueType = m_DDK.CreateDouble(
                0,
                100000,
                Constants.UnitPrecision.Unit_2);

            hundredKDoubleValueType.Unit = Tools.UnitToString(Unit.Minute);

            // Twelve states stored as 0 to 11, starting at Ready (0). The driver writes the
            // integer, so it must stay within these values.
            var statusValueType = m_DDK.CreateInt(0, 11);
            statusValueType.AddNamedValue("Ready", 0);
            statusValueType.AddNamedValue("Waiting", 1);
            statusValueType.AddNamedValue("Running", 2);
            statusValueType.AddNamedValue("Pause", 3);
            statusValueType.AddNamedValue("Abort", 4);
            statusValueType.AddNamedValue("DemoMode", 5);
            statusValueType.AddNamedValue("Equilibration", 6);
            statusValueType.AddNamedValue("Pressurization", 7);
            statusValueType.AddNamedValue("LoopTime", 8);
            statusValueType.AddNamedValue("Injection", 9);
            statusValueType.AddNamedValue("Purge", 10);
            statusValueType.AddNamedValue("NotConnected", 11);

            StatusProperty = m_Device.CreateProperty(
                "Status",
                Resources.StatusHint,
                statusValueType);

            StatusProperty.Writeable = false;
            StatusProperty.AuditLevel = AuditLevel.Normal;
            StatusProperty.Update(0);

            // The device-level standard ready property starts at 0 (NotReady), unlike the three
            // temperature zones, which start Ready.
            ReadyProperty = m_Device.CreateStandardProperty(
                StandardPropertyID.IsReady,
                m_ReadyNotReadyType);

            ReadyProperty.HelpText = Resources.ReadyForInjectionHint;
            ReadyProperty.Writeable = false;
            ReadyProperty.AuditLevel = AuditLevel.Normal;
            ReadyProperty.Update(0);

            // The sampling position is 0 to 120, read-only, at Expert audit level, starting at 0.
            var samplingPositionType = m_DDK.CreateInt(0, 120);

            SamplingPositionProperty = m_Device.CreateProperty(
                "SamplingPosition",
                Resources.SamplingPositionHint,
                samplingPositionType);

            SamplingPositionProperty.Writeable = false;
            SamplingPositionProperty.AuditLevel = AuditLevel.Expert;
            SamplingPositionProperty.Update(0);

            // These cycle and time readings are all read-only and start at 0 on the shared minute
            // type.
            SHSCycleTimeProperty = m_Device.CreateProperty(
                "SHSCycleTime",
                Resources.SHSCycleTimeHint,
                hundredKDoubleValueType);

            SHSCycleTimeProperty.Writeable = false;
            SHSCycleTimeProperty.AuditLevel = AuditLevel.Normal;
            SHSCycleTimeProperty.Update(0);

            PiiTimeProperty = m_Device.CreateProperty(
                "PiiTime",
                Resources.PiiTimeHint,
                hundredKDoubleValueType);

            PiiTimeProperty.Writeable = false;
            PiiTimeProperty.AuditLevel = AuditLevel.Normal;
            PiiTimeProperty.Update(0);

            // Is valve vent

            IsVialVentingProperty = m_Device.CreateProperty(
                "IsVialVenting",
                Resources.IsVialVentingHint,
                m_YesNoType);

            IsVialVentingProperty.Writeable = false;
            IsVialVentingProperty.AuditLevel = AuditLevel.Expert;
            IsVialVentingProperty.Update(0);

            // Vial in a oven
            var vialinOvenCount = VialsInOvenProperties.Count;
            // Builds one structure per holder, 18 in all. Each holder gets a vial number, total
            // time, elapsed time and current-step text.
            for (var vialNumber = 0; vialNumber < vialinOvenCount; vialNumber++)
            {
                // Pads to two digits: index 0 gives "01", index 8 gives "09", index 9 gives "10"
                // and index 17 gives "18", so the structs are named VialInOven01 to VialInOven18.
                var shortcutNumber = vialNumber < 9 ? "0" + (vialNumber + 1) : string.Empty + (vialNumber + 1);
                var vialInOvenStructure =
                    m_Device.CreateStruct("VialInOven" + shortcutNumber,
                    Constants.EmptyString);

                // The whole per-vial structure, and each member below, is set to Advanced audit
                // level.
                vialInOvenStructure.AuditLevel = AuditLevel.Advanced;

                const int defaultValue = 0;
                // A new type per vial, ranging from 0 to the holder count (18). 0 is also the
                // start value written below.
                var vialInOvenNumberType = m_DDK.CreateInt(
                    0,
                    vialinOvenCount);
                // Each help text is formatted with the current culture and the 1-based vial
                // number, as are the other per-vial hints.
                VialsInOvenProperties[vialNumber].VialNumberProperty = vialInOvenStructure.CreateProperty(
                    "VialNumber",
                    string.Format(CultureInfo.CurrentCulture, Resources.VialNumberHint, vialNumber + 1),
                    vialInOvenNumberType);

                VialsInOvenProperties[vialNumber].VialNumberProperty.Writeable = false;
                VialsInOvenProperties[vialNumber].VialNumberProperty.AuditLevel = AuditLevel.Advanced;

                // The vial number is both the default get and the default set member of its
                // struct.
                vialInOvenStructure.DefaultGetProperty = VialsInOvenProperties[vialNumber].VialNumberProperty;
                vialInOvenStructure.DefaultSetProperty = VialsInOvenProperties[vialNumber].VialNumberProperty;

                // Update vialInOven Symbol
                VialsInOvenProperties[vialNumber].VialNumberProperty.Update(defaultValue);

                #region Total time

                // Total and elapsed times use the shared minute type and start at 0.
                VialsInOvenProperties[vialNumber].TotalTimeProperty = vialInOvenStructure.CreateProperty(
                    "TotalTime",
                    string.Format(CultureInfo.CurrentCulture, Resources.TotalTimeHint, vialNumber + 1),
                    hundredKDoubleValueType);
                VialsInOvenProperties[vialNumber].TotalTimeProperty.Writeable = false;
                VialsInOvenProperties[vialNumber].TotalTimeProperty.AuditLevel = AuditLevel.Advanced;

                VialsInOvenProperties[vialNumber].TotalTimeProperty.Update(0);

                #endregion
                #region Elapsed time

                VialsInOvenProperties[vialNumber].ElapsedTimeProperty = vialInOvenStructure.CreateProperty(
                    "ElapsedTime",
                    string.Format(CultureInfo.CurrentCulture, Resources.ElapsedTimeHint, vialNumber + 1),
                    hundredKDoubleValueType);
                VialsInOvenProperties[vialNumber].ElapsedTimeProperty.Writeable = false;
                VialsInOvenProperties[vialNumber].ElapsedTimeProperty.AuditLevel = AuditLevel.Advanced;

                VialsInOvenProperties[vialNumber].ElapsedTimeProperty.Update(0);

                #endregion
                #region Current step in vial

                // The current step is a text of up to 255 characters. Unlike its siblings, it gets
                // no initial Update here.
                var vialInOvenStepType = m_DDK.CreateString(255);

                VialsInOvenProperties[vialNumber].StepProperty = vialInOvenStructure.CreateProperty(
                    "CurrentStep",
                    string.Format(CultureInfo.CurrentCulture, Resources.CurrentStep, vialNumber + 1),
                    vialInOvenStepType);
                VialsInOvenProperties[vialNumber].StepProperty.Writeable = false;
                VialsInOvenProperties[vialNumber].StepProperty.AuditLevel = AuditLevel.Advanced;

                #endregion
            }

            // These time totals are all read-only, at Expert audit level, and start at 0.
            CycleTimeProperty = m_Device.CreateProperty(
                "CycleTime",
                Resources.CycleTimeHint,hundredKDoubleValueType);
            CycleTimeProperty.Writeable = false;
            CycleTimeProperty.AuditLevel = AuditLevel.Expert;

            CycleTimeProperty.Update(0);

            TotalCycleTimeProperty = m_Device.CreateProperty(
                "TotalCycleTime",
                Resources.TotalCycleTimeHint,
                hundredKDoubleValueType);
            TotalCycleTimeProperty.Writeable = false;
            TotalCycleTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalCycleTimeProperty.Update(0);

            ActualActionElapsedTimeProperty = m_Device.CreateProperty(
                "CurrentActionElapsedTime",
                Resources.CurrentActionElapsedTimeHint,
                hundredKDoubleValueType);
            ActualActionElapsedTimeProperty.Writeable = false;
            ActualActionElapsedTimeProperty.AuditLevel = AuditLevel.Expert;

            ActualActionElapsedTimeProperty.Update(0);

            TotalEquilibrationTimeProperty = m_Device.CreateProperty(
                "TotalEquilibrationTime",
                Resources.TotalEquilibrationTimeHint,
                hundredKDoubleValueType);
            TotalEquilibrationTimeProperty.Writeable = false;
            TotalEquilibrationTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalEquilibrationTimeProperty.Update(0);

            TotalPressurizationTimeProperty = m_Device.CreateProperty(
                "TotalPressurizationTime",
                Resources.TotalPressurizationTimeHint,
                hundredKDoubleValueType);
            TotalPressurizationTimeProperty.Writeable = false;
            TotalPressurizationTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalPressurizationTimeProperty.Update(0);

            TotalPressEquilibrationTimeProperty = m_Device.CreateProperty(
                "TotalPressEquilibrationTime",
                Resources.TotalPressEquilibrationTimeHint,
                hundredKDoubleValueType);
            TotalPressEquilibrationTimeProperty.Writeable = false;
            TotalPressEquilibrationTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalPressEquilibrationTimeProperty.Update(0);

            TotalLoopFillTimeProperty = m_Device.CreateProperty(
                "TotalLoopFillTime",
                Resources.TotalLoopFillTimeHint,
                hundredKDoubleValueType);
            TotalLoopFillTimeProperty.Writeable = false;
            TotalLoopFillTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalLoopFillTimeProperty.Update(0);

            TotalLoopEquilibrationTimeProperty = m_Device.CreateProperty(
                "TotalLoopEquilibrationTime",
                Resources.TotalLoopEquilibrationTimeHint,
                hundredKDoubleValueType);
            TotalLoopEquilibrationTimeProperty.Writeable = false;
            TotalLoopEquilibrationTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalLoopEquilibrationTimeProperty.Update(0);

            TotalInjectionTimeProperty = m_Device.CreateProperty(
                "TotalInjectionTime",
                Resources.TotalInjectionTimeHint,
                hundredKDoubleValueType);
            TotalInjectionTimeProperty.Writeable = false;
            TotalInjectionTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalInjectionTimeProperty.Update(0);

            TotalVialVentingTimeProperty = m_Device.CreateProperty(
                "TotalVialVentingTime",
                Resources.TotalVialVentingTimeHint,
                hundredKDoubleValueType);
            TotalVialVentingTimeProperty.Writeable = false;
            TotalVialVentingTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalVialVentingTimeProperty.Update(0);

            TotalPurgeTimeProperty = m_Device.CreateProperty(
                "TotalPurgeTime",
                Resources.TotalPurgeTimeHint,
                hundredKDoubleValueType);
            TotalPurgeTimeProperty.Writeable = false;
            TotalPurgeTimeProperty.AuditLevel = AuditLevel.Expert;

            TotalPurgeTimeProperty.Update(0);

            // Vial pressure is read in the configured unit and precision, from 0 to 10000, so
            // PressureUnitProperty must already exist.
            var currentVialPreassureValueType = m_DDK.CreateDouble(
                0,
                10000,
                m_PressureUnitPrecision[m_CurrentUnit]);

            currentVialPreassureValueType.Unit = PressureUnitProperty.Value;

            CurrentVialPressureProperty = m_Device.CreateProperty(
                "CurrentVialPressure",
                Resources.CurrentVialPressureHint,
                currentVialPreassureValueType);
            CurrentVialPressureProperty.Writeable = false;
            CurrentVialPressureProperty.AuditLevel = AuditLevel.Normal;

            CurrentVialPressureProperty.Update(0);

            // Auxiliary flow is read-only, from 0 to 10000 in the millilitre-per-minute unit,
            // starting at 0.
            var currentAuxFlowValueType =
                m_DDK.CreateDouble(0,
                10000, Constants.UnitPrecision.Unit_2);

            currentAuxFlowValueType.Unit = Tools.UnitToString(Unit.MilliliterPerMinute);

            CurrentAuxFlowProperty = m_Device.CreateProperty(
                "CurrentAuxFlow",
                Resources.CurrentAuxFlowHint,
                currentAuxFlowValueType);
            CurrentAuxFlowProperty.Writeable = false;
            CurrentAuxFlowProperty.AuditLevel = AuditLevel.Normal;

            CurrentAuxFlowProperty.Update(0);
        }

        /// <summary>
        /// Create configuration symbols
        /// These are readonly configuration symbols
        /// </summary>
        private void CreateConfigurationSymbols()
        {
            // Locals receive every configuration value under one lock, so symbols are created
            // after the lock is released.
            string ipAddress, shsFirmwareVersion, shsSerialNumber;
            PressureUnitType pressureUnit;
            ASSamplerType samplerType;
            TrayCapacityType trayCapacity;
            RelayStateType remoteReadyIn, remoteStartOut;
            LeakTestInRun leakTest;
            MissingVialInRun missingVial;
            WrongVialSizeInRun wrongVialSize;
            CarrierGasControlType carrierGasControl;

            // BarcodeActiveInConfiguration is the only value stored on the object here; the rest
            // are used once to fill the symbols below.
            using (var configurationAccessor = m_Configuration.Lock)
            {
                ipAddress = configurationAccessor.Parameters.IPAddress;
                shsFirmwareVersion = configurationAccessor.Parameters.SHSFirmwareVersion;
                shsSerialNumber = configurationAccessor.Parameters.SHSSerialNumber;
                pressureUnit = configurationAccessor.Parameters.PressureUnit;
                samplerType = configurationAccessor.Parameters.SamplerType;
                trayCapacity = configurationAccessor.Parameters.TrayCapacity;
                BarcodeActiveInConfiguration = configurationAccessor.Parameters.Barcode;
                remoteReadyIn = configurationAccessor.Parameters.ReadyIn;
                remoteStartOut = configurationAccessor.Parameters.StartOut;
                leakTest = configurationAccessor.Parameters.LeakTest;
                missingVial = configurationAccessor.Parameters.MissingVial;
                wrongVialSize = configurationAccessor.Parameters.WrongVialSize;
                carrierGasControl = configurationAccessor.Parameters.CarrierGasControl;
            }

            #region IPAddress

            // Configuration strings are shown as read-only string symbols of up to 255 characters,
            // at Advanced audit level.
            var ipAddressValueType = m_DDK.CreateString(255);

            var iPAddressProperty =
                m_Device.CreateProperty("IPAddress",
                Resources.IPAddressHint,
                ipAddressValueType);

            iPAddressProperty.Writeable = false;
            iPAddressProperty.AuditLevel = AuditLevel.Advanced;

            iPAddressProperty.Update(ipAddress);

            #endregion
            #region FirmwareVersion

            var firmwareVersion = m_DDK.CreateString(255);

            var shsFirmwareProperty =
                m_Device.CreateProperty("FirmwareVersion",
                Resources.FirmwareVersionHint,
                firmwareVersion);

            shsFirmwareProperty.Writeable = false;
            shsFirmwareProperty.AuditLevel = AuditLevel.Advanced;

            shsFirmwareProperty.Update(shsFirmwareVersion);

            #endregion
            #region SerialNumber

            var serialNumber = m_DDK.CreateString(255);

            var shsSerialProperty = m_Device.CreateProperty(
                "SerialNumber",
                Resources.SerialNumberHint,
                serialNumber);

            shsSerialProperty.Writeable = false;
            shsSerialProperty.AuditLevel = AuditLevel.Advanced;

            shsSerialProperty.Update(shsSerialNumber);

            #endregion
            #region Pressure Unit

            var pressureHelpText = Resources.PressureUnitsHint;
            var pressureUnitValueType = m_DDK.CreateString(255);

            // The method and status builders read this property's Value as the label for every
            // pressure type, so it must be created and updated here first.
            PressureUnitProperty =
                m_Device.CreateProperty("PressureUnits",
                pressureHelpText,
                pressureUnitValueType);

            PressureUnitProperty.Writeable = false;
            PressureUnitProperty.AuditLevel = AuditLevel.Advanced;

            // Stores the enum's English text rather than its integer, so the unit label does not
            // depend on the UI language.
            PressureUnitProperty.Update(PressureUnitTypeEnglishString.GetText(pressureUnit));

            #endregion
            #region AsTrayCapacity

            // The tray capacity symbol exists only when an autosampler type is configured;
            // otherwise the property stays null.
            if (samplerType != ASSamplerType.None)
            {
                AsTrayCapacityProperty = m_Device.CreateProperty(
                    "ASTrayCapacity",
                    Resources.ASTrayCapacityHint,
                    m_DDK.CreateString(255));

                AsTrayCapacityProperty.Writeable = false;
                AsTrayCapacityProperty.AuditLevel = AuditLevel.Advanced;

                AsTrayCapacityProperty.Update(TrayCapacityTypeEnglishString.GetText(trayCapacity));
            }

            #endregion

            // A separate False/True type (0 and 1) reports whether barcode reading is enabled in
            // configuration.
            var barcodeReaderValueType = m_DDK.CreateInt(0, 1);
            barcodeReaderValueType.AddNamedValue("False", 0);
            barcodeReaderValueType.AddNamedValue("True", 1);

            var iBarcodeReaderProperty =
                m_Device.CreateProperty("BarcodeReader",
                Resources.BarcodeReaderHint,
                barcodeReaderValueType);

            iBarcodeReaderProperty.Writeable = false;
            iBarcodeReaderProperty.AuditLevel = AuditLevel.Advanced;
            iBarcodeReaderProperty.Update(BarcodeActiveInConfiguration
                ? 1
                : 0);

            #region Ready In

            // Relay settings are published as the enum's English text, using the same helper for
            // ready-in and start-out.
            var remoteReadyInValueType = m_DDK.CreateString(255);

            var readyInProperty = m_Device.CreateProperty(
                "RemoteReadyIn",
                Resources.RemoteReadyInHint,
                remoteReadyInValueType);

            readyInProperty.Writeable = false;
            readyInProperty.AuditLevel = AuditLevel.Advanced;

            readyInProperty.Update(RelayStateTypeEnglishString.GetText(remoteReadyIn));

            #endregion
            #region StartOut

            var remoteStartOutValueType = m_DDK.CreateString(255);

            var remoteStartOutProperty = m_Device.CreateProperty(
                "RemoteStartOut",
                Resources.RemoteStartOutHint,remoteStartOutValueType);

            remoteStartOutProperty.Writeable = false;
            remoteStartOutProperty.AuditLevel = AuditLevel.Advanced;

            remoteStartOutProperty.Update(RelayStateTypeEnglishString.GetText(remoteStartOut));

            #endregion
            #region CarrierGasControl

            // Three named values built from the enum's own text and integer, so the stored value
            // equals the CarrierGasControlType cast.
            var carrierGasControlType = m_DDK.CreateInt(0, 2);
            carrierGasControlType.AddNamedValue(CarrierGasControlType.None.GetText(), (int)CarrierGasControlType.None);
            carrierGasControlType.AddNamedValue(CarrierGasControlType.Pressure.GetText(), (int)CarrierGasControlType.Pressure);
            carrierGasControlType.AddNamedValue(CarrierGasControlType.Flow.GetText(), (int)CarrierGasControlType.Flow);

            CarrierGasControlProperty = m_Device.CreateProperty("CarrierGasControl",
                Resources.CarrierGasControlHint, carrierGasControlType);

            CarrierGasControlProperty.Writeable = false;
            CarrierGasControlProperty.AuditLevel = AuditLevel.Advanced;

            CarrierGasControlProperty.Update((int)carrierGasControl);

            // Created read-only with no initial value; other parts of the driver must update it.
            AuxiliaryGasProperty = m_Device.CreateProperty(
                "AuxiliaryGas",
                Resources.AuxiliaryGasHint,m_DDK.CreateString(255));
            AuxiliaryGasProperty.Writeable = false;
            AuxiliaryGasProperty.AuditLevel = AuditLevel.Advanced;
            #endregion
            #region TemperatureConditioning

            // A read-only double from 0 to 16.65 minutes with no initial value set here.
            ITypeDouble temperatureConditioningType =
              m_DDK.CreateDouble(0,
                             16.65,
                             Constants.UnitPrecision.Unit_2);
            temperatureConditioningType.Unit = Tools.UnitToString(Unit.Minute);
            TemperatureConditioningProperty = m_Device.CreateProperty(
                "TemperatureConditioning",
                Resources.TemperatureconditioningHint,
                temperatureConditioningType);

            TemperatureConditioningProperty.Writeable = false;
            TemperatureConditioningProperty.AuditLevel = AuditLevel.Advanced;

            #endregion

            // The three in-run error actions are published as read-only English text from their
            // enums.
            var leakTestValueType = m_DDK.CreateString(255);

            var leakTestProperty =
                m_Device.CreateProperty("LeakTestErrorAction",
                Resources.LeakTestInRunHint,
                leakTestValueType);

            leakTestProperty.Writeable = false;
            leakTestProperty.AuditLevel = AuditLevel.Advanced;

            leakTestProperty.Update(LeakTestInRunEnglishString.GetText(leakTest));

            var missingVialValueType = m_DDK.CreateString(255);

            var missingVialProperty =
                m_Device.CreateProperty("MissingVialAction",
                Resources.MissingVialHint,missingVialValueType);

            missingVialProperty.Writeable = false;
            missingVialProperty.AuditLevel = AuditLevel.Advanced;

            missingVialProperty.Update(MissingVialInRunEnglishString.GetText(missingVial));

            var wrongVialValueType = m_DDK.CreateString(255);

            var wrongVialSizeProperty =
                m_Device.CreateProperty("WrongVialSizeAction",
                Resources.WrongVialSizeInRunHint,
                wrongVialValueType);

            wrongVialSizeProperty.Writeable = false;
            wrongVialSizeProperty.AuditLevel = AuditLevel.Advanced;

            wrongVialSizeProperty.Update(WrongVialSizeInRunEnglishString.GetText(wrongVialSize));
        }

        #endregion

        /// <summary>
        /// Reports the configured carrier gas control type, which also decides which carrier
        /// symbols exist.
        /// </summary>
        public IIntProperty CarrierGasControlProperty { get; private set; }
        
        #region General
        
        public IStringProperty AuxiliaryGasProperty { get; private set; }

        /// <summary>
        /// Its Value supplies the unit label for every pressure type, so it is assigned before any
        /// pressure symbol is created.
        /// </summary>
        public IStringProperty PressureUnitProperty { get; private set; }

        public IDoubleProperty TemperatureConditioningProperty { get; private set; }
        
        #endregion
        #region TemperatureProperties

        /// <summary>
        /// Sampler zone setpoints, ready flags and controls are integers; only the zone readings
        /// are doubles.
        /// </summary>
        public IIntProperty OvenTemperatureNominalProperty { get; private set; }
        public IIntProperty OvenTemperatureReadyProperty { get; private set; }
        public IDoubleProperty OvenTemperatureValueProperty { get; private set; }
        public IIntProperty OvenTemperatureControlProperty { get; private set; }
        public IIntProperty ManifoldTemperatureControlProperty { get; private set; }
        public IIntProperty ManifoldTemperatureNominalProperty { get; private set; }
        public IIntProperty ManifoldTemperatureReadyProperty { get; private set; }
        public IDoubleProperty ManifoldTemperatureValueProperty { get; private set; }
        public IIntProperty TransferLineTemperatureNominalProperty { get; private set; }
        public IIntProperty TransferLineTemperatureReadyProperty { get; private set; }
        public IDoubleProperty TransferLineTemperatureValueProperty { get; private set; }
        public IIntProperty TransferLineTemperatureControlProperty { get; private set; }

        #endregion
        #region HandleProperties
        
        /// <summary>
        /// Method parameters from CreateMethodSymbols; named choices hold the integer of their
        /// named value.
        /// </summary>
        public IIntProperty LoopFillModeProperty { get; private set; }
        public IDoubleProperty LoopPressureProperty { get; private set; }
        public IDoubleProperty LoopRateProperty { get; private set; }
        public IDoubleProperty LoopFillTimeProperty { get; private set; }
        public IDoubleProperty LoopEquilibrationTimeProperty { get; private set; }
        public IDoubleProperty VialEquilibrationTimeProperty { get; private set; }
        public IIntProperty ShakingProperty { get; private set; }
        public IDoubleProperty InjectTimeProperty { get; private set; }
        public IIntProperty InjectionModeProperty { get; private set; }
        public IIntProperty VialVentingProperty { get; private set; }
        public IIntProperty PunctureProperty { get; private set; }
        public IIntProperty InjectionNumberProperty { get; private set; }
        public IDoubleProperty PurgeTimeProperty { get; private set; }
        public IDoubleProperty PurgeFlowProperty { get; private set; }
        public IDoubleProperty GCCycleTimeProperty { get; private set; }
        /// <summary>
        /// The barcode properties are null when barcode reading is disabled in configuration.
        /// </summary>
        public IIntProperty BarcodeReadingProperty { get; private set; }
        public IStringProperty BarcodeValueProperty { get; private set; }
        public IIntProperty VialSizeProperty { get; private set; }
        public IIntProperty PressurizationModeProperty { get; private set; }
        public IIntProperty AuxVolumeProperty { get; private set; }
        public IDoubleProperty AuxTimeProperty { get; private set; }
        public IDoubleProperty AuxPressureProperty { get; private set; }
        public IIntProperty AuxFlowProperty { get; private set; }
        public IDoubleProperty PressureEquilibrationTimeProperty { get; private set; }
        public IIntProperty GCNotReadyActionProperty { get; private set; }
        public IIntProperty BarcodeReadErrorActionProperty { get; private set; }
        
        #endregion
        #region StatusProperties

        /// <summary>
        /// Status readings are read-only to users and updated by the driver.
        /// CarrierPressureProperty and CarrierFlowProperty depend on the carrier control type.
        /// </summary>
        public IIntProperty StatusProperty { get; private set; }
        public IIntProperty ReadyProperty { get; private set; }
        public IDoubleProperty CarrierPressureProperty { get; private set; }
        public IDoubleProperty CarrierFlowProperty { get; private set; }
        public IIntProperty SamplingPositionProperty { get; private set; }
        public IDoubleProperty SHSCycleTimeProperty { get; private set; }
        public IDoubleProperty PiiTimeProperty { get; private set; }
        public IIntProperty WaitForManifoldTempReadyProperty { get; private set; }
        public IIntProperty WaitForTransferLineTempReadyProperty { get; private set; }
        public IDoubleProperty CycleTimeProperty { get; private set; }
        public IDoubleProperty TotalCycleTimeProperty { get; private set; }
        public IDoubleProperty ActualActionElapsedTimeProperty { get; private set; }
        public IDoubleProperty TotalEquilibrationTimeProperty { get; private set; }
        public IDoubleProperty TotalPressurizationTimeProperty { get; private set; }
        public IDoubleProperty TotalPressEquilibrationTimeProperty { get; private set; }
        public IDoubleProperty TotalLoopFillTimeProperty { get; private set; }
        public IDoubleProperty TotalLoopEquilibrationTimeProperty { get; private set; }
        public IDoubleProperty TotalInjectionTimeProperty { get; private set; }
        public IDoubleProperty TotalVialVentingTimeProperty { get; private set; }
        public IDoubleProperty TotalPurgeTimeProperty { get; private set; }
        public IDoubleProperty CurrentVialPressureProperty { get; private set; }
        public IDoubleProperty CurrentAuxFlowProperty { get; private set; }
        #endregion    
        #region GC Properties

        /// <summary>
        /// These GC properties are all null when carrier gas control is None.
        /// </summary>
        public IIntProperty CarrierCtrlProperty { get; private set; }
        public IDoubleProperty GCNominalTemperatureProperty { get; private set; }
        public IIntProperty CarrierGasProperty { get; private set; }
        public IIntProperty CarrierColumnTypeProperty { get; private set; }
        public IIntProperty CarrierColumnOutputProperty { get; private set; }
        public IDoubleProperty ColumnDiameterProperty { get; private set; }
        public IDoubleProperty ColumnLengthProperty { get; private set; }
        public IDoubleProperty FilmThicknessProperty { get; private set; }
        public IDoubleProperty MaxPressureProperty { get; private set; }
        public IIntProperty FlowModeProperty { get; private set; }

        /// <summary>
        /// Converts between the stored FlowMode integer and the ShsFlowMode values used elsewhere
        /// in the driver. It needs FlowModeProperty, which exists only when carrier gas control is
        /// not None.
        /// </summary>
        public int CarrierFlowModePropertyValue
        {
            get
            {
                // An unset value reads as 0 instead of being converted.
                if (!FlowModeProperty.Value.HasValue)
                {
                    return 0;
                }
                return (int)((FlowMode)FlowModeProperty.Value.Value).ToShsFlowMode();
            }
            // Takes an ShsFlowMode integer, converts it to the FlowMode enum and stores its
            // integer in the property.
            set => FlowModeProperty.Update((int)((ShsFlowMode)value).ToCmFlowMode());
        }

        #endregion
        #region SHS Carrier prop

        /// <summary>
        /// InjectionFlowProperty, InjectionTimeProperty, GCFlowProperty and GCPressureProperty
        /// exist only with Flow control, and CarrierNominalPressureProperty only with Pressure
        /// control; CarrierNominalFlowProperty exists in both.
        /// </summary>
        public IDoubleProperty InjectionFlowProperty { get; private set; }
        public IDoubleProperty InjectionTimeProperty { get; private set; }
        public IDoubleProperty CarrierNominalFlowProperty { get; private set; }
        public IDoubleProperty CarrierNominalPressureProperty { get; private set; }
        public IDoubleProperty GCFlowProperty { get; private set; }
        public IDoubleProperty GCPressureProperty { get; private set; }

        #endregion
        #region Inject Handler and Ramp Properties
        
        /// <summary>
        /// The inject handler is built in CreateMethodSymbols from the speed and volume types.
        /// </summary>
        public IInjectHandler Inject { get; private set; }
        /// <summary>
        /// Gets the vial in oven properties.
        /// </summary>
        public ReadOnlyCollection<VialInOvenProperties> VialsInOvenProperties { get; private set; }
        #endregion
        #region Configuration

        /// <summary>
        /// Copied from configuration when the configuration symbols are built; it also fixes the
        /// published BarcodeReader value.
        /// </summary>
        public bool BarcodeActiveInConfiguration { get; private set; }

        #endregion
        #region Channel symbols

        /// <summary>Indicates if the Vial Vent is active: Yes (1) or No (0)</summary>
        public IIntProperty IsVialVentingProperty { get; set; }

        /// <summary>
        /// Store the valid vial positions
        /// </summary>
        public Dictionary<int, string> SupportedVialPositions { get; private set; }

        /// <summary>
        /// The tray description uses the standard edit-info property at Service audit level.
        /// </summary>
        public IStringProperty TrayDescriptionProperty { get; private set; }

        /// <summary>
        /// The tray capacity is null unless an autosampler type is configured.
        /// </summary>
        public IStringProperty AsTrayCapacityProperty { get; private set; }

      #endregion
      #region Commands
             
      /// <summary>
      /// Gets the abort analysis command
      /// </summary>
      public ICommand AbortAnalysis { get; set; }

      #endregion
    }
}
