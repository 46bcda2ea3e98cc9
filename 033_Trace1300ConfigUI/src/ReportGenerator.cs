/*
 * Builds a plain-text, tab-indented summary of a Trace 1300 configuration for display. GetReport
 * writes the instrument-wide settings at one tab, then hands each installed module collection to a
 * per-module helper along with an indent level that deepens for nested entries. Each module helper
 * first runs the same skip test for null or unused modules. It then starts its block with the
 * header from GetModuleReport (name, kind, location, and optional firmware and serial number) and
 * adds its own lines. Numeric ranges go through GetPropertyConfig, which formats the limits to the
 * module's configured number of decimals. The helpers share no state, so they can be called in any
 * order.
 */
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using CmHelpers;
using GcUtils;
using GcUtils.ConfigurationHelper;
using Trace1300Utils;
using GcUtils.Defines;
using Mivotor.Chromeleon.DDK;

namespace Trace1300.ConfigUI
{
    /// <summary>
    /// The label text is marked as not meant for translation, and the AppendFormat calls use the
    /// invariant culture, so numbers in the report look the same on every machine locale.
    /// </summary>
    [Localizable(false)]
    internal static class ReportGenerator
    {
        /// <summary>
        /// Returns one tab per indent level, so level 2 gives "\t\t". A level of zero or below
        /// gives an empty string because the loop never runs.
        /// </summary>
        private static string GetLevel(int level)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < level; i++)
            {
                sb.Append("\t");
            }
            return sb.ToString();
        }

        /// <summary>
        /// This is the common skip rule: a null module, or one whose IsUsed flag is false, produces
        /// no report text at all.
        /// </summary>
        private static bool IgnoreModule(ModuleConfig cfg)
        {
            return cfg == null || ! cfg.IsUsed;
        }

        /// <summary>
        /// Returns an empty string for a null configuration. Otherwise it builds the text top-down:
        /// general settings, the hardware handshake signals one level deeper, the front and back
        /// instruments and dual control, then a blank line, then oven, inlets, columns, detectors,
        /// aux heaters, aux modules, relays and finally the valve oven. instrumentInfo may be null,
        /// and then instruments are shown by their numeric vector.
        /// </summary>
        internal static string GetReport(Trace1300Config cfg, IInstrumentInfo instrumentInfo)
        {
            // Top-level entries are indented by one tab, and nested sections use level + 1 and
            // deeper.
            int level = 1;

            if (cfg == null)
            {
                return string.Empty;
            }
            // The builder is created outside the try, so whatever was appended before an exception
            // is still returned.
            StringBuilder sb = new StringBuilder(1024);
            try
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Main firmware version: {1}", GetLevel(level), cfg.MainFirmwareVersion);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Network Address: {1}", GetLevel(level), cfg.IpAddress);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}TCP Port: {1}", GetLevel(level), cfg.TCPPort);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}TCP Timeout: {1} [sec]", GetLevel(level), cfg.TimeoutInSec);
                sb.AppendLine();
                // The model text depends only on IsEntryLevelGc.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Device model: {1}", GetLevel(level), cfg.IsEntryLevelGc ? "TRACE1300E" : "TRACE1300/1310");
                sb.AppendLine();
                // The operation mode is shown through GetUserFriendlyDemoMode as Off, Read, Write
                // or Unknown.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Simulation mode: {1}", GetLevel(level), GetUserFriendlyDemoMode(cfg.OperationMode));
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Powerline frequency: {1} [Hz]", GetLevel(level), cfg.PowerlineFrequency);
                sb.AppendLine();
                // GetUnitName already returns the unit with a leading space and brackets, so this
                // line shows the colon's space plus that space before the bracketed unit.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Pressure unit: {1}", GetLevel(level), GetUnitName(cfg.SelectedPressureUnit));
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Simulation file: {1}", GetLevel(level), cfg.SelectedSimulationFileName);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Lock front panel: {1}", GetLevel(level), cfg.LockPanel);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Cryo gas type: {1}", GetLevel(level), cfg.UsedCryoType);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}H2 Sensor: {1}", GetLevel(level), cfg.HydrogenSensorInstalled ? "Installed" : "Not Installed");
                sb.AppendLine();
                // This is a header line only; the six signal entries below are indented one extra
                // tab under it.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Hardware handshake settings: ", GetLevel(level));
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Remote start in: {1}", GetLevel(level + 1), cfg.SignalSettings.RemoteStartIn);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}End of run out: {1}", GetLevel(level + 1), cfg.SignalSettings.EndRunOut);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Inhibit ready: {1}", GetLevel(level + 1), cfg.SignalSettings.InhibitReady);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}GC ready out: {1}", GetLevel(level + 1), cfg.SignalSettings.GCReadyOutSignal);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Start of run out: {1}", GetLevel(level + 1), cfg.SignalSettings.StartRunOut);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Prep-run out: {1}", GetLevel(level + 1), cfg.SignalSettings.PrepRunOut);
                sb.AppendLine();

                // By default the raw timebase vectors are shown as invariant numbers; these are
                // used when no instrument info is available.
                var timebaseFront = cfg.FrontTimebaseVector.ToString(CultureInfo.InvariantCulture);
                var timebaseBack = cfg.BackTimebaseVector.ToString(CultureInfo.InvariantCulture);

                if (instrumentInfo != null)
                {
                    // With instrument info, each vector is cast to an InstrumentID and replaced by
                    // that instrument's name.
                    timebaseFront = instrumentInfo.GetInstrumentName((Mivotor.Chromeleon.DDK.InstrumentID)cfg.FrontTimebaseVector);
                    timebaseBack = instrumentInfo.GetInstrumentName((InstrumentID)cfg.BackTimebaseVector);
                }

                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Front instrument: {1}", GetLevel(level), timebaseFront);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Back instrument: {1}", GetLevel(level), timebaseBack);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}FlexibleDualControl: {1}", GetLevel(level), cfg.EnableFlexibleDualControl ? "Enabled" : "Disabled");
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}DualTimeout: {1}", GetLevel(level), cfg.DualTimeout);
                sb.AppendLine();

                // modules

                sb.AppendLine();
                // GetOvenReport returns empty text when the oven is missing or unused, so nothing
                // is appended in that case.
                sb.Append(GetOvenReport(cfg.OvenConfig, level));
                // Each collection is null-checked on its own. A null list simply leaves out that
                // module kind, while the helpers skip unused entries inside a list.
                if (cfg.InstalledInletConfigs != null)
                {
                    foreach (InletConfig inletCfg in cfg.InstalledInletConfigs)
                    {
                        // AppendLine adds a line break after each inlet block to separate it from
                        // the next entry. For a skipped inlet it still adds an empty line.
                        sb.AppendLine(GetInletReport(inletCfg, level));
                    }
                }
                if (cfg.InstalledColumnConfigs != null)
                {
                    foreach (ColumnConfig colCfg in cfg.InstalledColumnConfigs)
                    {
                        // Top-level columns pass null for the line, so no "Line:" entry is
                        // written. Only aux columns inside an aux module get numbered lines.
                        var line = GetColumnReport(colCfg, level, null);
                        sb.AppendLine(line);
                    }
                }
                if (cfg.InstalledDetectorConfigs != null)
                {
                    foreach (DetectorConfig detCfg in cfg.InstalledDetectorConfigs)
                    {
                        // The detector, aux-heater, aux-module and relay helpers end their own
                        // text with a blank line, so plain Append is used here.
                        sb.Append(GetDetectorReport(detCfg, level));
                    }
                }
                if (cfg.InstalledAuxTempConfigs != null)
                {
                    foreach (Trace1300AuxTemperatureConfig atCfg in cfg.InstalledAuxTempConfigs)
                    {
                        sb.Append(GetAuxTempReport(atCfg, level));
                    }
                }
                if (cfg.InstalledAuxModuleConfigs != null)
                {
                    foreach (AuxModuleConfig atmCfg in cfg.InstalledAuxModuleConfigs)
                    {
                        sb.Append(GetAuxModuleReport(atmCfg, level));
                    }
                }
                if (cfg.InstalledRelayConfigs != null)
                {
                    foreach (RelayConfig rCfg in cfg.InstalledRelayConfigs)
                    {
                        sb.Append(GetRelayReport(rCfg, level));
                    }
                }
                // ConfigUi.IsValveConfigSupported decides, for the whole configuration, whether
                // valves can be listed. GetValveOvenReport uses that result to choose between
                // valves and relays.
                sb.Append(GetValveOvenReport(ConfigUi.IsValveConfigSupported(cfg), cfg.ValveOvenConfig, level));
            }
            catch (System.Exception ex)
            {
                // Any exception while reading the configuration is only written to the trace
                // output. The partial report built so far is returned instead of the exception
                // propagating.
                Trace.WriteLine(ex.Message);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Lists the aux oven header, then its aux heaters one level deeper, then either its valves
        /// or its relays. Valves are listed only when they are supported and the valve list has at
        /// least one entry; in every other case the relay list is used, if present.
        /// </summary>
        private static string GetValveOvenReport(bool isValveConfigSupported, ValveOvenConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            // Seeding the builder with the header text keeps the module header first in every
            // per-module block.
            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            
            if (cfg.InstalledAuxTempConfigs != null)
            {
                foreach (Trace1300AuxTemperatureConfig atCfg in cfg.InstalledAuxTempConfigs)
                {
                    sb.Append(GetAuxTempReport(atCfg, level + 1));
                }
            }
            if (isValveConfigSupported)
            {
                // An empty valve list falls back to relays, the same as an unsupported
                // configuration.
                if ((cfg.InstalledValveConfigs != null) && (cfg.InstalledValveConfigs.Count > 0))
                {
                    foreach (Trace1300ValveConfig tr in cfg.InstalledValveConfigs)
                    {
                        sb.Append(GetValveReport(tr, level + 1));
                    }
                }
                else if (cfg.InstalledRelayConfigs != null)
                {
                    foreach (RelayConfig relayConfig in cfg.InstalledRelayConfigs)
                    {
                        sb.Append(GetRelayReport(relayConfig, level + 1));
                    }
                }
            }
            else if (cfg.InstalledRelayConfigs != null)
            {
                foreach (RelayConfig relayConfig in cfg.InstalledRelayConfigs)
                {
                    sb.Append(GetRelayReport(relayConfig, level + 1));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The oven block shows the header, whether cryogenics are installed, and the temperature
        /// range.
        /// </summary>
        private static string GetOvenReport(TraceOvenConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Oven cryogenics installed: {1}", GetLevel(level + 1), cfg.HasCryogenics);
            sb.AppendLine();
            // GetPropertyConfig already ends in a line break, so AppendLine here leaves a blank
            // line that closes the oven block. When TemperatureConfig is null it still adds one
            // line break.
            sb.AppendLine(GetPropertyConfig(cfg.TemperatureConfig, "Temperature", level + 1));
            return sb.ToString();
        }

        /// <summary>
        /// The relay block holds the header and the index, followed by a separator line.
        /// </summary>
        private static string GetRelayReport(RelayConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Index: {1}", GetLevel(level + 1), cfg.Index);
            sb.AppendLine();
            // This second line break gives the blank separator line between relay blocks.
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// The valve block matches the relay block but also lists the valve type before the blank
        /// separator line.
        /// </summary>
        private static string GetValveReport(Trace1300ValveConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Index: {1}", GetLevel(level + 1), cfg.Index);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Valve type: {1}", GetLevel(level + 1), cfg.ValveType);
            sb.AppendLine();
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// The aux heater block holds the header, index, heater type and temperature range, then
        /// ends with a blank line.
        /// </summary>
        private static string GetAuxTempReport(Trace1300AuxTemperatureConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Index: {1}", GetLevel(level + 1), cfg.Index);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Heater type: {1}", GetLevel(level + 1), cfg.AuxHeaterType);
            sb.AppendLine();
            sb.Append(GetPropertyConfig(cfg.TemperatureConfig, "Temperature", level + 1));
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Builds the shared header for every module block: the name and kind at the given level,
        /// the location one level deeper, and the firmware version and serial number only when they
        /// are non-empty. A skipped module returns empty text, so callers that seed their builder
        /// from it get no header.
        /// </summary>
        private static string GetModuleReport(ModuleConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(1024);
            // For example, a used column named "Col1" at level 1 begins "\tModule name: Col1
            // (Column)", followed by "\t\tLocation: …".
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Module name: {1} ({2})", GetLevel(level), cfg.ModuleName, GetModuleType(cfg));
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Location: {1}", GetLevel(level + 1), cfg.Location);
            sb.AppendLine();
            if (!string.IsNullOrEmpty(cfg.FirmwareVersion))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Firmware version: {1}", GetLevel(level + 1), cfg.FirmwareVersion);
                sb.AppendLine();
            }
            if (!string.IsNullOrEmpty(cfg.SerialNumber))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Serial number: {1}", GetLevel(level + 1), cfg.SerialNumber);
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Picks a readable kind by testing the runtime type in the order shown. The first matching
        /// test wins, so a type that derives from several listed bases gets the earliest label, and
        /// anything unmatched is "Unknown".
        /// </summary>
        private static string GetModuleType(ModuleConfig cfg)
        {
            if (cfg is OvenConfig)
            {
                return "Oven";
            }
            if (cfg is InletConfig)
            {
                return "Inlet";
            }
            if (cfg is ColumnConfig)
            {
                return "Column";
            }
            if (cfg is DetectorConfig)
            {
                return "Detector";
            }
            if (cfg is AuxTemperatureConfig)
            {
                return "Auxiliary Heater";
            }
            if (cfg is AuxModuleConfig)
            {
                return "Auxiliary Carrier Module";
            }
            if (cfg is AuxCarrierConfig)
            {
                return "Auxiliary Carrier";
            }
            if (cfg is RelayConfig)
            {
                return "Valve/Event";
            }
            if (cfg is ValveOvenConfig)
            {
                return "Aux Oven";
            }
            return "Unknown";
        }

        private static string GetInletReport(InletConfig icfg, int level)
        {
            if (IgnoreModule(icfg))
            {
                return string.Empty;
            }
            // Inlet-specific details exist only on TraceInletConfig. For any other used inlet type
            // the cast gives null, GetModuleReport then returns empty text, and this method
            // returns an empty string.
            TraceInletConfig inletCfg = icfg as TraceInletConfig;
            StringBuilder sb = new StringBuilder(GetModuleReport(inletCfg, level));
            if (inletCfg != null)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Inlet type: {1}", GetLevel(level + 1), inletCfg.Type);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Has cryogenics: {1}", GetLevel(level + 1), inletCfg.HasCryogenics);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Supports backflush: {1}", GetLevel(level + 1), inletCfg.SupportsBackFlush);
                sb.AppendLine();
                // Helium saving and the gas sampling valve are reported only for the AtasCis inlet
                // type.
                if (inletCfg.Type == InletType.AtasCis)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Supports Helium Saving: {1}", GetLevel(level + 1), inletCfg.SupportsHeConservation);
                    sb.AppendLine();
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Has Gas Sampling Valve: {1}", GetLevel(level + 1), inletCfg.HasGasSamplingValve);
                    sb.AppendLine();
                }
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Carrier gas type: {1}", GetLevel(level + 1), inletCfg.UsedGasType);
                sb.AppendLine();
                // A range line is left out when its config is null, because GetPropertyConfig
                // returns empty text for null.
                sb.Append(GetPropertyConfig(inletCfg.FlowConfig, "Flow", level + 1));
                sb.Append(GetPropertyConfig(inletCfg.PressureConfig, "Pressure", level + 1));
                sb.Append(GetPropertyConfig(inletCfg.TemperatureConfig, "Temperature", level + 1));
                sb.Append(GetPropertyConfig(inletCfg.PressureRateConfig, "Pressure Rate", level + 1));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The detector block holds the header, the type, gas types chosen by detector kind, signal
        /// scaling when present, the three flow ranges and the temperature range, then ends with a
        /// blank line.
        /// </summary>
        private static string GetDetectorReport(DetectorConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Detector type: {1}", GetLevel(level + 1), cfg.Type);
            sb.AppendLine();
            // For Gdi detectors the three gases are labelled Gas1 to Gas3, and the ADC full scale
            // is read from the GDIConfig view of the configuration.
            if (cfg.Type == DetectorType.Gdi)
            {
                GDIConfig gdiCfg = cfg as GDIConfig;
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Gas1 type: {1}", GetLevel(level + 1), cfg.SelectedFuelFlowGasType);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Gas2 type: {1}", GetLevel(level + 1), cfg.SelectedUtilFlowGasType);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Gas3 type: {1}", GetLevel(level + 1), cfg.SelectedMakeUpFlowGasType);
                sb.AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}ADC full scale: {1}", GetLevel(level + 1), gdiCfg.SelectedAdcFullScale);
                sb.AppendLine();
            }
            else if (cfg.Type != DetectorType.FID &&
                cfg.Type != DetectorType.TCD &&
                cfg.Type != DetectorType.ECD &&
                cfg.Type != DetectorType.PDHID)
            {
                // Only detectors other than Gdi, FID, TCD, ECD and PDHID list their makeup gas
                // here.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Makeup gas type: {1}", GetLevel(level + 1), cfg.SelectedMakeUpFlowGasType);
                sb.AppendLine();
            }
            if (cfg.SignalConfig != null)
            {
                sb.Append(GetSignalConfig(cfg.SignalConfig, level + 1));
            }
            // Both branches report the same three flow configs; only the labels differ for Gdi.
            if (cfg.Type == DetectorType.Gdi)
            {
                sb.Append(GetPropertyConfig(cfg.FuelFlowConfig, "Gas1 flow", level + 1));
                sb.Append(GetPropertyConfig(cfg.UtilFlowConfig, "Gas2 flow", level + 1));
                sb.Append(GetPropertyConfig(cfg.MakeUpFlowConfig, "Gas3 flow", level + 1));
            }
            else
            {
                sb.Append(GetPropertyConfig(cfg.FuelFlowConfig, "Fuel flow", level + 1));
                sb.Append(GetPropertyConfig(cfg.UtilFlowConfig, "Util flow", level + 1));
                sb.Append(GetPropertyConfig(cfg.MakeUpFlowConfig, "Make-up flow", level + 1));
            }
            sb.Append(GetPropertyConfig(cfg.TemperatureConfig, "Temperature", level + 1));
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// The optional line number is written only when it has a value. Aux columns pass 0, 1 or
        /// 2, and top-level columns pass null.
        /// </summary>
        private static string GetColumnReport(ColumnConfig cfg, int level, int? line)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            if (line.HasValue)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Line: {1}", GetLevel(level + 1), line);
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// The aux module block holds the header and index, then three aux carriers and three aux
        /// columns, each group under its own heading and two levels deep.
        /// </summary>
        private static string GetAuxModuleReport(AuxModuleConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Index: {1}", GetLevel(level + 1), cfg.Index);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Auxiliary Carriers:", GetLevel(level + 1));
            sb.AppendLine();
            sb.Append(GetAuxCarrierReport(cfg.AuxPressure1, level + 2));
            sb.Append(GetAuxCarrierReport(cfg.AuxPressure2, level + 2));
            sb.Append(GetAuxCarrierReport(cfg.AuxPressure3, level + 2));
            // When all three carriers are skipped (null or unused), the heading would stand empty,
            // so a "None" entry is written instead. The columns below follow the same rule.
            if (IgnoreModule(cfg.AuxPressure1) && IgnoreModule(cfg.AuxPressure2) && IgnoreModule(cfg.AuxPressure3))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}None", GetLevel(level + 2));
                sb.AppendLine();
            }
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Auxiliary Columns:", GetLevel(level + 1));
            sb.AppendLine();
            // Columns are numbered 0 to 2 in the order AuxColumn1 to AuxColumn3.
            sb.Append(GetColumnReport(cfg.AuxColumn1, level + 2, 0));
            sb.Append(GetColumnReport(cfg.AuxColumn2, level + 2, 1));
            sb.Append(GetColumnReport(cfg.AuxColumn3, level + 2, 2));
            if (IgnoreModule(cfg.AuxColumn1) && IgnoreModule(cfg.AuxColumn2) && IgnoreModule(cfg.AuxColumn3))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}None", GetLevel(level + 2));
                sb.AppendLine();
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// The carrier block holds the header and the carrier's line, then a blank separator line.
        /// </summary>
        private static string GetAuxCarrierReport(AuxCarrierConfig cfg, int level)
        {
            if (IgnoreModule(cfg))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(GetModuleReport(cfg, level));
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Line: {1}", GetLevel(level + 1), cfg.Line);
            sb.AppendLine();
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Writes one line of the form "name: lower...upper unit" at the given level, or nothing
        /// for a null config.
        /// </summary>
        private static string GetPropertyConfig(PropertyConfig cfg, string propertyName, int level)
        {
            if (cfg == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            // Builds the format string in two passes: the doubled braces survive as single braces,
            // and Digits is inserted as the precision. With Digits = 2 the result is "{0}{1}:
            // {2:f2}...{3:f2}{4}".
            string format = string.Format("{{0}}{{1}}: {{2:f{0}}}...{{3:f{0}}}{{4}}", cfg.Digits);
            // Continuing that example, a level-2 "Temperature" range with limits 40 and 450 prints
            // two tabs, then "Temperature: 40.00...450.00", then the bracketed unit from
            // GetUnitName.
            sb.AppendFormat(CultureInfo.InvariantCulture, format, GetLevel(level), propertyName, cfg.LowerLimit, cfg.UpperLimit, GetUnitName(cfg.UserDefinedUnit));
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Writes the detector's signal scaling as unit, factor and offset, one line each at the
        /// given level.
        /// </summary>
        private static string GetSignalConfig(SignalConfig cfg, int level)
        {
            if (cfg == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Unit: {1}", GetLevel(level), GetUnitName(cfg.UserDefinedUnit));
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Factor: {1}", GetLevel(level), cfg.Factor);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}Offset: {1}", GetLevel(level), cfg.Offset);
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the Latin unit text from UnitConversionEx.PhysUnitLatin in brackets with a leading
        /// space, so callers can append it straight after a number.
        /// </summary>
        private static string GetUnitName(UnitConversion.PhysUnitEnum unit)
        {
            return string.Format(" [{0}]", UnitConversionEx.PhysUnitLatin(unit));
        }

        /// <summary>
        /// Online maps to Off (no simulation), and the two offline modes map to Read and Write. Any
        /// other value shows as "Unknown".
        /// </summary>
        private static string GetUserFriendlyDemoMode(OperationMode mode)
        {
            switch (mode)
            {
                case OperationMode.Online:
                    return "Off";
                case OperationMode.OfflineRead:
                    return "Read";
                case OperationMode.OfflineWrite:
                    return "Write";
                default:
                    return "Unknown";
            }
        }
    }
}
