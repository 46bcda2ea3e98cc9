/*
 * Gathers the device's string keys as named constants in one internal static class, so code in
 * this assembly can refer to each key by name instead of repeating a literal. Because they are
 * const, C# copies each value into every place that uses it at compile time, so a changed value
 * takes effect only where code is rebuilt.
 */
namespace Brimerel.TriPlus300HS
{
    internal static class SymbolsKeys
    {
        /// <summary>
        /// The string value, not the identifier, is the key: renaming a constant leaves the key
        /// unchanged, while editing its string changes it for every user.
        /// </summary>
        public const string BarcodeReading = "BarcodeReading";
        /// <summary>
        /// Its value matches the last part of this class's namespace, but the two are written
        /// separately, so changing one leaves the other as it is.
        /// </summary>
        public const string DeviceName = "TriPlus300HS";
        public const string OvenTemperatureName = "OvenTemperature";
        /// <summary>
        /// Nominal, Ready, Value and Control name no quantity, so each is one shared string rather
        /// than separate oven, manifold and transfer line versions.
        /// </summary>
        public const string NominalName = "Nominal";
        public const string ReadyName = "Ready";
        public const string ValueName = "Value";
        public const string ControlName = "Control";
        public const string ManifoldTemperatureName = "ManifoldTemperature";
        public const string TransferLineTemperatureName = "TransferLineTemperature";
        public const string LoopFillModeName = "LoopFillMode";
        public const string LoopPressureName = "LoopPressure";
        public const string LoopRateName = "LoopRate";
        public const string LoopFillTimeName = "LoopFillTime";
        public const string LoopEquilibrationTimeName = "LoopEquilibrationTime";
        public const string VialEquilibrationTimeName = "VialEquilibrationTime";
        public const string ShakingName = "Shaking";
        /// <summary>
        /// InjectTime here and InjectionTime further down are different strings, so the two
        /// constants are not interchangeable.
        /// </summary>
        public const string InjectTimeName = "InjectTime";
        public const string InjectionModeName = "InjectionMode";
        public const string VialVentingName = "VialVenting";
        public const string PunctureName = "Puncture";
        public const string NumberOfInjectionsName = "NumberOfInjections";
        /// <summary>
        /// The identifier says PurgeTime but the value is PurgeTimeOffset; anything matching on the
        /// key sees only the value.
        /// </summary>
        public const string PurgeTimeName = "PurgeTimeOffset";
        public const string PurgeFlowName = "PurgeFlow";
        public const string GCCycleTimeName = "GCCycleTime";
        public const string BarcodeReadErrorActionName = "BarcodeReadErrorAction";
        public const string VialSizeName = "VialSize";
        public const string PressurizationModeName = "PressurizationMode";
        public const string AuxVolumeName = "AuxVolume";
        public const string AuxTimeName = "AuxTime";
        public const string AuxPressureName = "AuxPressure";
        public const string AuxFlowName = "AuxFlow";
        public const string PressureEquilibrationTimeName = "PressureEquilibrationTime";
        public const string GCNotReadyActionName = "GCNotReadyAction";
        public const string WaitForTransferLineTempReadyName = "WaitForTransferLineTempReady";
        public const string WaitForManifoldTempReadyName = "WaitForManifoldTempReady";
        public const string CarrierModeName = "CarrierMode";
        public const string CarrierCtrlName = "CarrierCtrl";
        public const string CarrierGasName = "CarrierGas";
        public const string ColumnTypeName = "ColumnType";
        public const string ColumnOutputName = "ColumnOutput";
        public const string ColumnDiameterName = "ColumnDiameter";
        public const string ColumnLengthName = "ColumnLength";
        public const string FilmThicknessName = "FilmThickness";
        public const string MaxPressureName = "MaxPressure";
        public const string InjectionFlowName = "InjectionFlow";
        public const string InjectionTimeName = "InjectionTime";
        /// <summary>
        /// The SHS part of these identifiers is absent from their values, which are just Flow and
        /// Pressure, distinct from GCFlow, GCPressure and the Carrier keys.
        /// </summary>
        public const string SHSFlowName = "Flow";
        public const string SHSPressureName = "Pressure";
        public const string GCFlowName = "GCFlow";
        public const string GCPressureName = "GCPressure";

        /// <summary>
        /// Here too identifier and value differ: ControlModeName holds FlowMode and GCOvenTempName
        /// holds Temperature.
        /// </summary>
        public const string ControlModeName = "FlowMode";
        public const string GCOvenTempName = "Temperature";

        /// <summary>
        /// From here on identifiers drop the Name suffix and each equals its own value.
        /// </summary>
        public const string Status = "Status";
        public const string CarrierPressure = "CarrierPressure";
        public const string CarrierFlow = "CarrierFlow";
        public const string SamplingPosition = "SamplingPosition";
        public const string SHSCycleTime = "SHSCycleTime";
        public const string PiiTime = "PiiTime";
        public const string IsVialVenting = "IsVialVenting";

        /// <summary>
        /// Though named a prefix, nothing in this class builds on it; VialNumber is a separate key.
        /// </summary>
        public const string VialInOvenPrefix = "VialInOven";
        public const string VialNumber = "VialNumber";

        public const string TotalTime = "TotalTime";
        public const string ElapsedTime = "ElapsedTime";

        public const string CurrentStep = "CurrentStep";
        public const string CycleTime = "CycleTime";
        public const string TotalCycleTime = "TotalCycleTime";
        public const string CurrentActionElapsedTime = "CurrentActionElapsedTime";
        public const string TotalEquilibrationTime = "TotalEquilibrationTime";
        public const string TotalPressurizationTime = "TotalPressurizationTime";
        /// <summary>
        /// This value shortens Pressure to Press, unlike PressureEquilibrationTimeName above, so
        /// the two keys differ.
        /// </summary>
        public const string TotalPressEquilibrationTime = "TotalPressEquilibrationTime";
        public const string TotalLoopFillTime = "TotalLoopFillTime";
        public const string TotalLoopEquilibrationTime = "TotalLoopEquilibrationTime";
        public const string TotalInjectionTime = "TotalInjectionTime";
        public const string TotalVialVentingTime = "TotalVialVentingTime";
        public const string TotalPurgeTime = "TotalPurgeTime";
        public const string CurrentVialPressure = "CurrentVialPressure";
        public const string CurrentAuxFlow = "CurrentAuxFlow";

        /// <summary>
        /// BarcodeValue, BarcodeReading and BarcodeReader are three different keys.
        /// </summary>
        public const string BarcodeValue = "BarcodeValue";

        public const string IPAddress = "IPAddress";
        public const string FirmwareVersion = "FirmwareVersion";
        public const string SerialNumber = "SerialNumber";
        public const string PressureUnits = "PressureUnits";
        public const string ASTrayCapacity = "ASTrayCapacity";

        public const string BarcodeReader = "BarcodeReader";
        public const string RemoteReadyIn = "RemoteReadyIn";
        public const string RemoteStartOut = "RemoteStartOut";

        /// <summary>
        /// CarrierGasControl, CarrierCtrl and CarrierGas are separate strings; picking the wrong
        /// one names a different key.
        /// </summary>
        public const string CarrierGasControl = "CarrierGasControl";
        public const string AuxiliaryGas = "AuxiliaryGas";
        public const string TemperatureConditioning = "TemperatureConditioning";
        public const string LeakTestErrorAction = "LeakTestErrorAction";

        public const string MissingVialAction = "MissingVialAction";
        /// <summary>
        /// No two constants here share a value; a new constant must use a string not already
        /// present to keep that so.
        /// </summary>
        public const string WrongVialSizeAction = "WrongVialSizeAction";
    }
}
