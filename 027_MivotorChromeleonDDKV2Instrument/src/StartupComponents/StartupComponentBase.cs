using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  /// <summary>
  /// Base class for smartx startup components
  /// </summary>
  public class StartupComponentBase
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="startup">The <see cref="ISmartStartup"/> instance. Must not be null.</param>
    public StartupComponentBase(ISmartStartup startup)
    {
      // Checked before use because Tasks and Settings are read from it immediately.
      if (startup == null)
        throw new ArgumentNullException("startup");
      SmartX = startup;
      // Both references are captured once here, so a later change to SmartX.Tasks or
      // SmartX.Settings is not seen through these properties.
      Tasks = SmartX.Tasks;
      Settings = SmartX.Settings;
    }

    /// <summary>
    /// The <see cref="ISmartStartup"/> object
    /// </summary>
    public ISmartStartup SmartX { get; private set; }

    /// <summary>
    /// Shortcut to <see cref="ISmartXSettings"/>
    /// </summary>
    public ISmartXSettings Settings { get; private set; }

    /// <summary>
    /// Shortcut to <see cref="IStartupTaskCollection"/>
    /// </summary>
    public IStartupTaskCollection Tasks { get; private set; }
  }
}
