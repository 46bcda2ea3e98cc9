/*
 * Exposes the demo device's two serial-number parameters, giving only Shs a fixed demo value.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{

  // SerialNumbers ==> Only for demo device

  internal class DemoSerialNumbers : SerialNumbers
  {

    #region Constructors

    internal DemoSerialNumbers()
    {
      As = new StringParameterWrapper();
      Shs = new StringParameterWrapper();
      // As gets no value, so it keeps its wrapper's starting value.
      Shs.Value = "123Demo456";
    }

    #endregion Constructors

    #region Properties

    public StringParameter As { get; private set; }

    public StringParameter Shs { get; private set; }

    #endregion Properties
  }

}
