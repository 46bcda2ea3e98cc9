using System;
using System.Collections.Generic;

namespace Brimerel.TriPlus300HS.Configuration
{
    /// <summary>The device's pressure unit, in the device's numbering (Setup.PressureUnit).</summary>
    public enum PressureUnitType
    {
        Bar,
        Psi,
        Kpa
    }

    /// <summary>Who controls the carrier gas: nobody, by pressure or by flow (Setup.CarrierControl).</summary>
    public enum CarrierGasControlType
    {
        None,
        Pressure,
        Flow
    }

    /// <summary>Whether an autosampler is controlled through the headspace sampler.</summary>
    public enum ASSamplerType
    {
        None,
        AS
    }

    public enum TrayCapacityType
    {
        SixtyVials,
        OneTwentyVials
    }

    /// <summary>Remote start-out and ready-in relay behaviour.</summary>
    public enum RelayStateType
    {
        Disabled,
        Enabled,
        Alert
    }

    /// <summary>
    /// The actions the driver offers when a run meets a leak test failure, a missing or a wrong-sized vial,
    /// numbered as the device's actions (ActionFromProtocol).
    /// </summary>
    public enum LeakTestInRun
    {
        Skip = 0,
        Ignore = 1,
        Abort = 3
    }

    public enum MissingVialInRun
    {
        Skip = 0,
        Ignore = 1,
        Abort = 3
    }

    public enum WrongVialSizeInRun
    {
        Skip = 0,
        Ignore = 1,
        Abort = 3
    }

    public enum GasType
    {
        Helium,
        Hydrogen,
        Nitrogen,
        Air
    }

    public enum ColumnType
    {
        Capillary,
        Packed
    }

    public enum ColumnOutputType
    {
        FID,
        MS,
        SplitSplitless
    }

    /// <summary>The flow mode as the method symbols name it.</summary>
    public enum FlowMode
    {
        Constant,
        Hold
    }

    /// <summary>The flow mode in the device's numbering.</summary>
    public enum ShsFlowMode
    {
        Linear,
        Pressure
    }

    /// <summary>The device's flow mode values by the names its choice texts carry.</summary>
    public enum FlowModeStrings
    {
        LinearW,
        PressureW
    }

    /// <summary>What the compatibility check of a stored configuration against the instrument's can report.</summary>
    public enum FeatureToCheck
    {
        SerialNumber,
        Firmware,
        ValidFirmware,
        CompatibleFirmware,
        PressureUnit,
        SamplerType,
        Barcode,
        TrayCapacity,
        CarrierGasControl,
        MissingVial_ActionIsValid,
        LeakTest_ActionIsValid,
        WrongVialSize_ActionIsValid,
        ReadyIn_ActionIsValid,
        StartOut_ActionIsValid
    }

    /// <summary>The English texts of the configuration values, as the symbols and the audit trail show them.</summary>
    public static class ConfigurationTexts
    {
        private static readonly Dictionary<Enum, string> Texts = new Dictionary<Enum, string>
        {
            { PressureUnitType.Bar, "bar" }, { PressureUnitType.Psi, "psi" }, { PressureUnitType.Kpa, "kPa" },
            { CarrierGasControlType.None, "None" }, { CarrierGasControlType.Pressure, "Pressure" }, { CarrierGasControlType.Flow, "Flow" },
            { TrayCapacityType.SixtyVials, "60 vials" }, { TrayCapacityType.OneTwentyVials, "120 vials" },
            { RelayStateType.Disabled, "Disabled" }, { RelayStateType.Enabled, "Enabled" }, { RelayStateType.Alert, "Alert" },
            { GasType.Helium, "Helium" }, { GasType.Hydrogen, "Hydrogen" }, { GasType.Nitrogen, "Nitrogen" }, { GasType.Air, "Air" },
            { ColumnType.Capillary, "Capillary" }, { ColumnType.Packed, "Packed" },
            { ColumnOutputType.FID, "FID" }, { ColumnOutputType.MS, "MS" }, { ColumnOutputType.SplitSplitless, "Split/Splitless" },
            { FlowMode.Constant, "Constant" }, { FlowMode.Hold, "Hold" },
        };

        /// <summary>The value's English text; a value with none shows its name.</summary>
        public static string GetText(this Enum value)
        {
            string text;
            return Texts.TryGetValue(value, out text) ? text : value.ToString();
        }

        public static ShsFlowMode ToShsFlowMode(this FlowMode mode)
        {
            return mode == FlowMode.Hold ? ShsFlowMode.Pressure : ShsFlowMode.Linear;
        }

        public static FlowMode ToCmFlowMode(this ShsFlowMode mode)
        {
            return mode == ShsFlowMode.Pressure ? FlowMode.Hold : FlowMode.Constant;
        }
    }

    public static class PressureUnitTypeEnglishString { public static string GetText(PressureUnitType value) { return value.GetText(); } }
    public static class ColumnTypeEnglishString { public static string GetText(ColumnType value) { return value.GetText(); } }
    public static class ColumnOutputTypeEnglishString { public static string GetText(ColumnOutputType value) { return value.GetText(); } }
    public static class TrayCapacityTypeEnglishString { public static string GetText(TrayCapacityType value) { return value.GetText(); } }
    public static class RelayStateTypeEnglishString { public static string GetText(RelayStateType value) { return value.GetText(); } }
    public static class LeakTestInRunEnglishString { public static string GetText(LeakTestInRun value) { return value.GetText(); } }
    public static class MissingVialInRunEnglishString { public static string GetText(MissingVialInRun value) { return value.GetText(); } }
    public static class WrongVialSizeInRunEnglishString { public static string GetText(WrongVialSizeInRun value) { return value.GetText(); } }
}
