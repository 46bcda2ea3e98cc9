/*
 * Supplies the demo device's auxiliary-gas and pressure-equilibration parameters. The constructor
 * builds one wrapper per property and the auxiliary-mode choice table, then calls
 * ApplyDefaultValues. That order is required because ApplyDefaultValues writes through the
 * wrappers and would fail on unassigned properties.
 */
using MasterSHSControlLib;
using System.Collections.Generic;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{

  // Pressures ==> Only for demo device

  internal class DemoPressures : Pressures
  {
    #region Constructors

    internal DemoPressures()
    {
      // AuxiliaryFlow is a ready-parameter wrapper. It also implements DoubleParameter, which is
      // what lets ApplyDefaultValues set its number.
      AuxiliaryFlow = new DoubleReadyParameterWrapper();

      // Mode keys 0 to 3 map to the labels Pressure, Flow, Standard and Volume. AuxiliaryMode
      // holds the integer key.
      var auxiliaryModeValues = new Dictionary<int, string>(4)
                                {
                                       { 0, "Pressure" },
                                       { 1, "Flow" },
                                       { 2, "Standard" },
                                       { 3, "Volume" }
                                };
      AuxiliaryMode = new ChoiceParameterWrapper(auxiliaryModeValues);
      AuxiliaryPressure = new DoubleParameterWrapper();
      AuxiliaryTime = new DoubleParameterWrapper();
      AuxiliaryVolume = new DoubleParameterWrapper();
      PressureEquilibrationTime = new DoubleParameterWrapper();
      ApplyDefaultValues();
    }

    #endregion Constructors

    #region Properties

    public DoubleReadyParameter AuxiliaryFlow { get; private set; }

    public ChoiceParameter AuxiliaryMode { get; private set; }

    public DoubleParameter AuxiliaryPressure { get; private set; }

    public DoubleParameter AuxiliaryTime { get; private set; }

    public DoubleParameter AuxiliaryVolume { get; private set; }

    public DoubleParameter PressureEquilibrationTime { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Sets fixed demo numbers: volume 1.0, time 0.1, pressure 0.2, flow 10.0 and equilibration
    /// time 0.2. AuxiliaryFlow is typed DoubleReadyParameter, so its Value is reached through a
    /// DoubleParameter cast. The wrapper forwards that value to its inner DoubleParameterWrapper.
    /// AuxiliaryMode is left unset.
    /// </summary>
    internal void ApplyDefaultValues()
    {
      AuxiliaryVolume.Value = 1.0;
      AuxiliaryTime.Value = 0.1;
      AuxiliaryPressure.Value = 0.2;
      (AuxiliaryFlow as DoubleParameter).Value = 10.0;
      PressureEquilibrationTime.Value = 0.2;
    }

    #endregion Methods
  }

}
