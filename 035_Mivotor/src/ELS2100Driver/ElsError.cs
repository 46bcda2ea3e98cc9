/*
 * Device fault codes: 0 means no error and 1 an unknown one. Codes 10 through 25 name specific
 * conditions, such as air temperature limits, vapour and leak sensor readings, fan failures,
 * temperature or flow excursions once stable, light-source errors and invalid temperature
 * readings.
 */
namespace Mivotor.ELS2100Driver
{
    internal enum ElsError : int
    {
        Err_NoError = 0,
        Err_UnknownError = 1,
        Err_AirTempLessEqual10 = 10,
        Err_AirTempGreaterEqual40 = 11,
        Err_OnBoardVaporSensorFailed = 12,
        Err_RearPanelVaporSensorFailed = 13,
        Err_DifferentialVaporSensorReadingGreater300 = 14,
        Err_LeakSensorReadingGreater200 = 15,
        Err_FanDriverICThermalShutdown = 16,
        Err_FanStopped = 17,
        Err_NebTempExceededThresholdWhenStable = 18,
        Err_EvapTempExceededThresholdWhenStable = 19,
        Err_LightSourceError = 20,
        Err_FlowRateExceededThresholdWhenStable = 21,
        Err_InvalidNebTempReading = 22,
        Err_InvalidEvapTempReading = 23,
        Err_FanFailureOnCooledEvaporator = 24,
        Err_EvaporatorTubeCurrentOutsideOfNormalRange = 25,
    }
}
