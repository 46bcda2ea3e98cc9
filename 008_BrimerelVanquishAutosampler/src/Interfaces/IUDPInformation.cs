using Mivotor.Chromeleon.Symbols;

using Brimerel.Vanquish.Autosampler.Helper_Classes;
using Brimerel.Vanquish.Autosampler.Modules;

namespace Brimerel.Vanquish.Autosampler.Interfaces
{
  /// <summary>
  /// Helps discriminate the information source used for position genaration.
  /// If the position is used for next injection position generation the next
  /// injection status information has to be used for tray switchover during UDP processing.
  /// If it is used for the current injection the current injection status has to
  /// be taken care off.
  /// </summary>
  internal enum PositionGenerationType
  {
    /// <summary>
    /// Position generation for UDP Dispense step with PositionGenerationType
    /// </summary>
    UdpDispense,

    /// <summary>
    /// Position generation for UDP Draw step.
    /// </summary>
    UdpDraw,

    /// <summary>
    /// Position generation for UDP InVialMix step.
    /// </summary>
    UdpInVialMix,
    AutomaticGeneration,
  }


  /// <summary>
  /// Represents the consequences of messages being send to or coming from
  /// the sampler driver.
  /// </summary>
  internal interface IUDPInformation
  {
    ITypeDouble TypeSampleVolume
    {
      get;
    }

    ITypeInt TypeSamplePosition(PositionGenerationType ePositionGenerationType);

    /// <summary>
    /// Write-only: callers report the state to the implementer and cannot read it back through this
    /// interface.
    /// </summary>
    bool UDPRunning
    {
      set;
    }

    /// <summary>
    /// Write-only, like UDPRunning.
    /// </summary>
    bool UDPSuccess
    {
      set;
    }

    void InitiatePressureUpdate();

    /// <summary>
    /// chargerTray is nullable, so callers must handle a null result.
    /// </summary>
    void EnsureRackTransfersCompleted(int position, out TrayColorIndex? chargerTray);

    /// <summary>
    /// Both out values are nullable. Check HasValue on each before using it.
    /// </summary>
    bool GetPositionAndVolumeForNextInjection(out int? position, out double? volume);

    bool GetPositionAndVolumeForThisInjection(out int? position, out double? volume);

    bool IdleVolumeUpdateRunning
    {
      get;
    }

    SamplePreparationStatus SamplePreparationStatus
    {
      get;
    }
  }
}
