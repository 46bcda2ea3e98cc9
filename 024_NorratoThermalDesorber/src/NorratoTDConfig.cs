using CmHelpers;

namespace Norrato.ThermalDesorber
{
    /// <summary>
    /// The thermal desorber's configuration as the plug-in and its driver share it: the vendor setup's XML, the ports it
    /// uses, the property entries the driver made from it, and the options and standby values of the plug-in's tabs.
    /// Public properties, so that the tabs bind to them and the configuration XML carries them.
    /// </summary>
    public class NorratoTDConfig
    {
        public NorratoTDConfig()
        {
            DeviceName = "TD";
            SelectedPressureUnit = UnitConversion.PhysUnitEnum.PhysUnitEnum_BAR;
            SupportPressureUnits = new[]
            {
                UnitConversion.PhysUnitEnum.PhysUnitEnum_BAR, UnitConversion.PhysUnitEnum.PhysUnitEnum_KiloPascal, UnitConversion.PhysUnitEnum.PhysUnitEnum_PSI,
            };
            BonanzaInstrumentConfig = string.Empty;
            StandbyTimeout = 30;
            StandbySplitFlow = 2;
            StandbyFlowPathTemp = 50;
            StandbyTrapLowTemp = 25;
            StandbyKoriTrapLowTemp = 25;
            PeltierTimeout = 10;
            CanisterLinesTemp = 30;
            StandbyTube = 1;
        }

        /// <summary>The vendor setup (<c>NewInstrumentSetup.ToXml</c>).</summary>
        public string BonanzaInstrumentConfig { get; set; }

        /// <summary>The serial ports the setup uses; null when it only simulates.</summary>
        public string[] UsedComPorts { get; set; }

        /// <summary>The driver's property entries for this setup (its answer to UpdateBonanzaPropertyValues).</summary>
        public string PropertyEntriesXML { get; set; }

        public string DeviceName { get; set; }

        public UnitConversion.PhysUnitEnum SelectedPressureUnit { get; set; }

        public UnitConversion.PhysUnitEnum[] SupportPressureUnits { get; set; }

        public bool EnableLogging { get; set; }

        public int StandbyTimeout { get; set; }

        public bool StandbySplitOn { get; set; }

        public int StandbySplitFlow { get; set; }

        public int StandbyFlowPathTemp { get; set; }

        public int StandbyTrapLowTemp { get; set; }

        public int StandbyKoriTrapLowTemp { get; set; }

        public bool EnablePeltierTimeout { get; set; }

        public int PeltierTimeout { get; set; }

        public int CanisterLinesTemp { get; set; }

        public int StandbyTube { get; set; }
    }
}
