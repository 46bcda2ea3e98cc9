/*
 * Holds the demo device's purge parameters as three plain double wrappers, creating them and then
 * applying defaults.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{

  // Pruge ==> Only for demo device

  internal class DemoPurge : Purge
  {

    #region Constructors

    internal DemoPurge()
    {
      Time = new DoubleParameterWrapper();
      Flow = new DoubleParameterWrapper();
      TotalTime = new DoubleParameterWrapper();
      ApplyDefaultValues();
    }

    #endregion Constructors

    #region Properties

    public DoubleParameter Time { get; private set; }

    public DoubleParameter Flow { get; private set; }

    public DoubleParameter TotalTime { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Time is not set here, so it reads 0 from the auto-property default of
    /// DoubleParameterWrapper.Value.
    /// </summary>
    internal void ApplyDefaultValues()
    {
      Flow.Value = 30.0;
      TotalTime.Value = 1.0;
    }

    #endregion Methods
  }

}
