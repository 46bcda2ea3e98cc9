/*
 * Holds a double parameter value in memory for the demo device, with unbounded limits and a
 * decimal precision that controls its text form.
 */
using MasterSHSControlLib;
using System.Globalization;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
  #region Using Directives

  #endregion Using Directives

  /// <summary>
  /// Wrapper class to implement IDoubleParameter interfaces from MasterSHSControlLib
  /// </summary>
  internal class DoubleParameterWrapper : DoubleParameter
  {
    /// <summary>
    /// Min and Max span the whole double range, so no assigned value is ever outside the limits.
    /// </summary>
    public double Max { get { return double.MaxValue; } }

    public double Min { get { return double.MinValue; } }

    public string ToStringValue
    {
      get
      {
        // Formats with "F" plus DecimalPrecision under the invariant culture. For example, 0.1
        // with precision 2 gives "0.10". With the default precision 0, 0.1 gives "0".
        return Value.ToString(string.Format("F{0}", DecimalPrecision), CultureInfo.InvariantCulture);
      }
    }



    public double Value { get; set; }

    public short DecimalPrecision { get;  set; }
  }

}
