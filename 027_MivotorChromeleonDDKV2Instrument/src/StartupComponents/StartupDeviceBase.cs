namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  /// <summary>
  /// Abstract base class for all startup components for a device (DGP, WCP, AS, ...)
  /// </summary>
  public abstract class StartupDeviceBase : StartupComponentBase
  {
    /// <summary>
    /// Creates the startup components
    /// </summary>
    public abstract void CreateComponents();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="startup">the smartx startup instance</param>
    public StartupDeviceBase(ISmartStartup startup) : base(startup)
    {
    }
  }
}
