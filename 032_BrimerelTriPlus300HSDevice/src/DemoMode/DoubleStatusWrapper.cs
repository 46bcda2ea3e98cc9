/*
 * Holds a read-only double status value for the demo device. Consumers read it through the library
 * interface, while demo code changes it through the internal SetValue.
 */
using MasterSHSControlLib;
using System.Globalization;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
  #region Using Directives

  #endregion Using Directives

  /// <summary>
  /// Wrapper class to implement IDoubleStatus interfaces from MasterSHSControlLib
  /// </summary>
  internal class DoubleStatusWrapper : DoubleStatus
  {

    #region Properties

    public string ToStringValue
    {
      get
      {
        // Uses the default numeric format under the invariant culture, so 2.5 reads "2.5" in any
        // locale. Unlike DoubleParameterWrapper, there is no fixed precision.
        return m_CurrentValue.ToString(CultureInfo.InvariantCulture);
      }
    }

    public double Value
    {
      get
      {
        return m_CurrentValue;
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// SetValue is the only way to change the value, and it is internal. Until it is called, the
    /// status reads 0.
    /// </summary>
    internal void SetValue(double newValue)
    {
      m_CurrentValue = newValue;
    }
    #endregion Methods

    #region Fields

    private double m_CurrentValue;

    #endregion Fields
  }

}
