/*
 * Supplies the demo device's three heated-zone setpoints, each with an enable flag. The
 * constructor creates the wrappers and then sets every setpoint to a default.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{

  // Temperatures ==> Only for demo device

  internal class DemoTemperatures : Temperatures
  {
    #region Constructors

    internal DemoTemperatures()
    {
      // Each setpoint is a ready-parameter wrapper, which carries a number and a separate
      // ReadyConditions flag.
      ManifoldTemperature = new DoubleReadyParameterWrapper();
      ManifoldTemperatureEnable = new BooleanParameterWrapper();
      OvenTemperature = new DoubleReadyParameterWrapper();
      OvenTemperatureEnable = new BooleanParameterWrapper();
      TransferLineTemperature = new DoubleReadyParameterWrapper();
      TransferLineTemperatureEnable = new BooleanParameterWrapper();
      ApplyDefaultValues();
    }

    #endregion Constructors

    #region Properties

    public DoubleReadyParameter ManifoldTemperature { get; private set; }

    public BooleanParameter ManifoldTemperatureEnable { get; private set; }

    public DoubleReadyParameter OvenTemperature { get; private set; }

    public BooleanParameter OvenTemperatureEnable { get; private set; }

    public DoubleReadyParameter TransferLineTemperature { get; private set; }

    public BooleanParameter TransferLineTemperatureEnable { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Sets the manifold, oven and transfer-line setpoints to 30.0 each. It casts to
    /// DoubleParameter because the DoubleReadyParameter type does not expose Value directly. The
    /// enable flags are left unchanged.
    /// </summary>
    internal void ApplyDefaultValues()
    {
      (ManifoldTemperature as DoubleParameter).Value = 30.0;
      (OvenTemperature as DoubleParameter).Value = 30.0;
      (TransferLineTemperature as DoubleParameter).Value = 30.0;
    }

    #endregion Methods
  }

}
