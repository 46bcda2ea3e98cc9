/*
 * Pairs a double-valued status with a ready flag for the demo device. One BooleanStatusWrapper
 * instance is exposed twice: read-only to consumers as IsReady, and as its concrete wrapper to
 * internal demo code so that code can change it.
 */
using MasterSHSControlLib;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
  #region Using Directives

  #endregion Using Directives

  /// <summary>
  ///  Wrapper class to implement IDoubleIsReadyStatus interfaces from MasterSHSControlLib
  /// </summary>
  internal class DoubleIsReadyStatusWrapper : DoubleIsReadyStatus
  {

    #region Constructors

    internal DoubleIsReadyStatusWrapper()
    {
      m_BooleanStatusWrapper = new BooleanStatusWrapper();
    }

    #endregion Constructors

    #region Properties

    public BooleanStatus IsReady
    {
      get
      {
        return m_BooleanStatusWrapper;
      }
    }

    /// <summary>
    /// Returns the same object as IsReady. Internal callers use this property to reach SetValue
    /// without a cast.
    /// </summary>
    internal BooleanStatusWrapper BooleanStatusWrapper
    {
      get
      {
        return m_BooleanStatusWrapper;
      }
    }

    #endregion Properties

    #region Fields

    private readonly BooleanStatusWrapper m_BooleanStatusWrapper;

    #endregion Fields
  }

}
