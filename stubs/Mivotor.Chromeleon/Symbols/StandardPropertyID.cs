// Stand-in for the host kit's StandardPropertyID: properties whose name and meaning the host knows.
// The parts spell the same property in several ways; the aliases share its value.
namespace Mivotor.Chromeleon.Symbols
{
    public enum StandardPropertyID
    {
        Elements_ModelNo,
        IntControl_Ready,
        CurrentLimitValueRO,
        CurrentReadbackRO,
        SerialNumber,
        Fluidics,
        LowerLimit,
        HighLimit,
        ErrorLimit,
        WarningLimit,
        TrayDescription,
        Temperature,
        TemperatureSetpoint,
        InjectBlankInjectionOption,
        EditInfo,
        IsReady = IntControl_Ready,
        SampleTemperature = CurrentReadbackRO,
        SampleTemperatureSetpoint = CurrentLimitValueRO,
        Model = Elements_ModelNo, DeviceModel = Elements_ModelNo, DeviceModelNumber = Elements_ModelNo, SymbolModelCode = Elements_ModelNo,
        ModelInfo = Elements_ModelNo, DeviceSubType = Elements_ModelNo,
        Ready = IntControl_Ready, SymbolReadyForInject = IntControl_Ready,
        Value = CurrentReadbackRO, UsedValue = CurrentReadbackRO,
        DeviceSerialNumber = SerialNumber, SymbolSerialNumber = SerialNumber,
        SymbolFluidics = Fluidics,
        Low = LowerLimit,
        TemperatureValue = Temperature, TemperatureEx = Temperature,
    }
}
