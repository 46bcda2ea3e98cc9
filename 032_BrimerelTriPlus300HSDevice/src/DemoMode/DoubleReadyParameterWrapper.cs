/*
 * Implements both the ready-parameter and the plain double-parameter interfaces for the demo
 * device. Every numeric member forwards to a private DoubleParameterWrapper, so Value, precision,
 * limits and text stay identical whichever interface a caller uses. ReadyConditions is a separate
 * boolean wrapper unrelated to the number.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
  #region Using Directives

  #endregion Using Directives

  /// <summary>
  /// Wrapper class to implement IDoubleReadyParameter interfaces from MasterSHSControlLib
  /// </summary>
  internal class DoubleReadyParameterWrapper : DoubleReadyParameter, DoubleParameter
  {

    #region Constructors

    /// <summary>
    /// Both inner wrappers are created here and never replaced, because their fields are readonly.
    /// </summary>
    internal DoubleReadyParameterWrapper()
    {
      m_ReadyConditions = new BooleanParameterWrapper();
      m_DoubleParameter = new DoubleParameterWrapper();
    }

    #endregion Constructors

    #region Properties

    public BooleanParameter ReadyConditions
    {
      get
      {
        return m_ReadyConditions;
      }
    }

    public double Max { get { return m_DoubleParameter.Max; } }
    public double Min { get { return m_DoubleParameter.Min; } }
    /// <summary>
    /// The text uses the inner wrapper's precision. Setting DecimalPrecision to 1 makes a Value of
    /// 30 read "30.0".
    /// </summary>
    public string ToStringValue { get { return m_DoubleParameter.ToStringValue; } }
    public double Value { get { return m_DoubleParameter.Value; } set { m_DoubleParameter.Value = value; } }
    public short DecimalPrecision { get { return m_DoubleParameter.DecimalPrecision; } set { m_DoubleParameter.DecimalPrecision = value; } }
    #endregion Properties

    #region Fields

    private readonly BooleanParameterWrapper m_ReadyConditions;
    private readonly DoubleParameterWrapper m_DoubleParameter;
    #endregion Fields

  }

}
