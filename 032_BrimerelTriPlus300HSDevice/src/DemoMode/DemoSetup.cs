/*
 * Builds the demo device's setup parameters from the driver configuration. The constructor takes
 * the configuration lock once, copies enum-typed settings into choice wrappers as integer keys,
 * and fixes barcode and master-control flags to true. Field initializers run before the
 * constructor body, so every wrapper already exists when the body writes to it. The properties
 * only return these readonly fields. LoopSize and TempConditioningTime are never written here and
 * keep their wrappers' starting values.
 */
using MasterSHSControlLib;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{

  // Setup ==> Only for demo device

  internal class DemoSetup : Setup
  {

    #region Constructors

    internal DemoSetup(ParametersProvider<ConfigurationParameters> configuration)
    {
      // Every configuration read happens inside this using block, before the accessor is disposed
      // at its end. No configuration value is read after the constructor returns.
      using (ParametersProvider<ConfigurationParameters>.Accessor accessor = configuration.Lock)
      {
        // Each enum setting is cast to int because the choice wrappers store integer keys. The
        // cast keeps the enum member's underlying number.
        m_CarrierControl.Value = (int)accessor.Parameters.CarrierGasControl;
        // Barcode support and master-control mode are not taken from the configuration. They are
        // always true in the demo.
        m_EnableBarcode.Value = true;
        m_IsMasterAsControl.Value = true;
        m_PressureUnits.Value = (int)accessor.Parameters.PressureUnit;
        // Ready-in and start-out are two separate relay settings with the same enum type, copied
        // into two distinct wrappers.
        m_RemoteLogicReady.Value = (int)accessor.Parameters.ReadyIn;
        m_RemoteLogicStartOut.Value = (int)accessor.Parameters.StartOut;
        // The configuration names no stripping gas; the demo's is helium.
        m_StrippingGas.Value = (int)GasType.Helium;
        m_TrayCapacity.Value = (int)accessor.Parameters.TrayCapacity;
      }
    }

    #endregion Constructors

    #region Properties

    public ChoiceParameter CarrierControl
    {
      get
      {
        return m_CarrierControl;
      }
    }

    public BooleanParameter EnableBarcode
    {
      get
      {
        return m_EnableBarcode;
      }
    }

    public BooleanParameter IsMasterASControl
    {
      get
      {
        return m_IsMasterAsControl;
      }
    }

    public ChoiceParameter PressureUnit
    {
      get
      {
        return m_PressureUnits;
      }
    }

    public ChoiceParameter RemoteLogicReady
    {
      get
      {
        return m_RemoteLogicReady;
      }
    }

    public ChoiceParameter RemoteLogicStartout
    {
      get
      {
        return m_RemoteLogicStartOut;
      }
    }

    public ChoiceParameter StrippingGas
    {
      get
      {
        return m_StrippingGas;
      }
    }

    public DoubleParameter TempConditioningTime
    {
      get
      {
        return m_TempConditioningTime;
      }
    }

    public ChoiceParameter TrayCapacity
    {
      get
      {
        return m_TrayCapacity;
      }
    }

    public ChoiceParameter LoopSize
    {
      get
      {
        return m_LoopSize;
      }
    }
    #endregion Properties

    #region Fields

    /// <summary>
    /// Each choice wrapper is built from an enum type, which defines the keys it offers. The
    /// integer keys assigned in the constructor must come from that same enum.
    /// </summary>
    private readonly ChoiceParameterWrapper m_CarrierControl = new ChoiceParameterWrapper(typeof(CarrierGasControlType));
    private readonly ChoiceParameterWrapper m_PressureUnits = new ChoiceParameterWrapper(typeof(PressureUnitType));
    /// <summary>
    /// Both remote-logic fields use RelayStateType but are separate instances, so setting one never
    /// affects the other.
    /// </summary>
    private readonly ChoiceParameterWrapper m_RemoteLogicReady = new ChoiceParameterWrapper(typeof(RelayStateType));
    private readonly ChoiceParameterWrapper m_RemoteLogicStartOut = new ChoiceParameterWrapper(typeof(RelayStateType));
    private readonly ChoiceParameterWrapper m_StrippingGas = new ChoiceParameterWrapper(typeof(GasType));
    private readonly ChoiceParameterWrapper m_TrayCapacity = new ChoiceParameterWrapper(typeof(TrayCapacityType));
    private readonly ChoiceParameterWrapper m_LoopSize = new ChoiceParameterWrapper(typeof(LoopSizeType));
    private readonly BooleanParameterWrapper m_IsMasterAsControl = new BooleanParameterWrapper();
    private readonly BooleanParameterWrapper m_EnableBarcode = new BooleanParameterWrapper();
    /// <summary>
    /// No code in this class assigns this field, so TempConditioningTime keeps the
    /// DoubleParameterWrapper default of 0.
    /// </summary>
    private readonly DoubleParameterWrapper m_TempConditioningTime = new DoubleParameterWrapper();
    #endregion Fields
  }

}
