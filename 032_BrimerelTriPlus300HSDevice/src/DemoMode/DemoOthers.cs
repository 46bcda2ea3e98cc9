/*
 * Supplies the demo device's miscellaneous parameters: barcode reading, GC time and vial type. The
 * constructor creates the wrappers, fills the vial choice table and then applies defaults.
 */
using MasterSHSControlLib;
using System.Collections.Generic;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{

  // Others ==> Only for demo device

  internal class DemoOthers : Others
  {

    #region Constructors

    internal DemoOthers()
    {
      BarcodeReading = new BooleanParameterWrapper();
      GcTime = new DoubleParameterWrapper();

      // The vial choice keys are the integers 0 to 3, and each maps to a display label. The Vial
      // parameter stores one of these keys, not the label.
      var theConfigurationVialValues = new Dictionary<int, string>(4)
                                       {
                                              { 0, "10_ml" },
                                              { 1, "20_ml" },
                                              { 2, "22_ml_high" },
                                              { 3, "22_ml" }
                                       };
      Vial = new ChoiceParameterWrapper(theConfigurationVialValues);
      ApplyDefaultValues();
    }

    #endregion Constructors

    #region Properties

    public BooleanParameter BarcodeReading { get; private set; }

    public DoubleParameter GcTime { get; private set; }

    /// <summary>
    /// Contains the key to the current configuration vial value
    /// </summary>
    public ChoiceParameter Vial { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Only GcTime gets a default, 0.1. BarcodeReading and Vial keep whatever their wrappers start
    /// with. Calling this again puts GcTime back to 0.1 without touching the other two.
    /// </summary>
    internal void ApplyDefaultValues()
    {
      GcTime.Value = 0.1;
    }

    #endregion Methods
  }

}
