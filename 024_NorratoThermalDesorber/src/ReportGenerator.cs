namespace Norrato.ThermalDesorber
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using Norrato.TOFDS.Instrument;
    using Norrato.TOFDS.Instrument.BonanzaTD;

    /// <summary>
    /// Report Generator class to update log file 
    /// </summary>
    internal class ReportGenerator
    {
        #region Public Methods
        /// <summary>
        /// Method to update report data in log file
        /// </summary>
        /// <param name="cfg">
        /// Reference NorratoTDConfig object
        /// </param>
        /// <param name="instrumentInfo">
        /// Instrument Information
        /// </param>
        /// <returns>
        /// Report generated
        /// </returns>
        public static string GetReport(NorratoTDConfig cfg, object instrumentInfo)
        {
            // Create a new System.Text.StringBuilder, setting the initial capacity to 1024 chars.
            StringBuilder sb = new StringBuilder(1024);

            // Create a new connection to the instrument. Assume that the user doesn't want to
            // go online for this, so use the quick version if possible
            NewInstrumentSetup tdsetup = (NewInstrumentSetup)BonanzaTDInstrument.InstrumentConnectionSetup(null, cfg.BonanzaInstrumentConfig);

            // All lines use the invariant culture, so the log reads the same on any locale: 2.5
            // prints as "2.5", never "2,5", and bools print as "True"/"False".
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tDevice name: {0}", cfg.DeviceName);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tPressure unit: [{0}]", CmHelpers.UnitConversionEx.PhysUnitName(cfg.SelectedPressureUnit));
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tDebug logging enabled: {0}", cfg.EnableLogging);
            sb.AppendLine();
            // Device variables are printed in the order the setup enumerates them, between the
            // fixed header lines and the standby values.
            foreach (KeyValuePair<string, string> varPair in tdsetup.ConfigurationVariables)
            {
                // Do not print module configuration
                string variableCaption = string.Empty;
                string variableUnit = string.Empty;
                Type variableType = null;
                // These only seed the ref arguments; the description call may overwrite any of
                // them.
                double minValue = double.MinValue;
                double maxValue = double.MaxValue;
                List<string> availableValues = new List<string>();
                // We don't care about doublevalidation, minValue and maxValue don't change
                tdsetup.ConfigurationVariableDescription(varPair.Key, ref variableCaption, ref variableUnit, ref variableType, ref minValue, ref maxValue, ref availableValues);

                switch (varPair.Key)
                {
                    case "Add to configured":
                        // Only relevant to the Connection-dlg
                        // Nothing to show in this case
                        break;

                    // The value of this entry is not printed; each non-empty string in its
                    // available-values list becomes one "Installed module" line.
                    case "Remove from configured":
                        // Print out modules
                        foreach (string mod in availableValues)
                        {
                            // Blank entries in the list produce no line.
                            if (!string.IsNullOrEmpty(mod))
                            {
                                sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tInstalled module: {0}", mod);
                                sb.AppendLine();
                            }
                        }

                        break;

                    default:
                        // The bracketed unit appears only when the description supplied one, e.g.
                        // "Caption: 5 [min]" versus "Caption: 5".
                        if (string.IsNullOrEmpty(variableUnit))
                        {
                            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\t{0}: {1}", variableCaption, varPair.Value);
                        }
                        else
                        {
                            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\t{0}: {1} [{2}]", variableCaption, varPair.Value, variableUnit);
                        }

                        sb.AppendLine();
                        break;
                }
            }

            // Standby values come from cfg, not from the setup, and their units are fixed text
            // here.
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tStandby timeout: {0} [min]", cfg.StandbyTimeout);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tStandby split on: {0}", cfg.StandbySplitOn);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tStandby split flow: {0} [mL/min]", cfg.StandbySplitFlow);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tStandby flow path temp: {0} [°C]", cfg.StandbyFlowPathTemp);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tStandby trap low temp: {0} [°C]", cfg.StandbyTrapLowTemp);
            sb.AppendLine();
            // This line is printed whether or not any module is installed.
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tStandby kori trap low temp: {0} [°C]", cfg.StandbyKoriTrapLowTemp);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tEnable peltier timeout: {0}", cfg.EnablePeltierTimeout);
            sb.AppendLine();
            sb.AppendFormat(CultureInfo.InvariantCulture, "\t\tPeltier timeout: {0} [min]", cfg.PeltierTimeout);
            sb.AppendLine();
            return sb.ToString();
        }
        #endregion
    }
}
