/*
 * Declares the sampler configuration bits and the door states. Each SamplerConfigurationFlags
 * value is a single bit, so one configuration word can hold several: Cooling with Table_Motor
 * gives 0x0101.
 */
using System.Diagnostics;

using Mivotor.Chromeleon.Symbols;


using Brimerel.Vanquish.Autosampler.Helper_Classes;

using Brimerel.Vanquish.Autosampler.Interfaces;

using Brimerel.Vanquish.Autosampler.Properties;
using Brimerel.Vanquish.Autosampler.ChargerControl;

using Brimerel.Vanquish.Autosampler.Modules;

using Brimerel.Vanquish.Communication;


namespace Brimerel.Vanquish.Autosampler
{
  #region enums

  /// <summary>
  /// divides the Sampler configuration bit by bit.
  /// </summary>
  internal enum SamplerConfigurationFlags
  {
    Cooling         = 0x0001,
    BarcodeReader   = 0x0002,
    Debug           = 0x0004,

    /// <summary>
    /// Motor bits occupy the second byte, and 0x0008 to 0x0080 are not assigned.
    /// </summary>
    Table_Motor         = 0x0100,
    Valve_1_Motor       = 0x0200,
    Needle_1_Motor      = 0x0400,
    Horizontal_1_Motor  = 0x0800,
    Meter_1_Motor       = 0x1000,
    Compression_1_Motor = 0x2000,
  }

  /// <summary>
  /// Closed is 0, so an unset or default value reads as Closed.
  /// </summary>
  internal enum SamplerDoorStatus
  {
    Closed  = 0,
    Open    = 1
  }
  #endregion //enums

}//Brimerel.Vanquish.Autosampler
