/*
 * Builds the startup settings nodes and tasks for one sampler device. CreateComponents adds, in a
 * fixed order, the wake-up and optional shared-device tasks, temperature control, acquisition per
 * channel, and the prime/wash settings with the purge task. Valve switching follows only for types
 * other than AS. New category nodes are appended to DeviceNode's children in call order. Tasks go
 * into the shared task collection from the base class, under the sampler category and, where
 * given, startup scopes. Which parts appear depends on SamplerType and on which child symbols the
 * device has.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
  /// <summary>
  /// Provides the startup components for a sampler (AS, CTC, RS, ETC)
  /// </summary>
  public class SamplerDeviceComponent : StartupDeviceBase
  {
    /// <summary>
    /// Home of symbols for device
    /// </summary>
    internal static class SymbolName
    {
      /// <summary>
      /// Child symbol names looked up on the device symbol.
      /// </summary>
      public const string ModelVariant = "ModelVariant";
      public const string Temperature = "Temperature";
      public const string PrimeSyringeNumber = "PrimeSyringeNumber";
      public const string WashVolume = "WashVolume";
      public const string WashBufferLoop = "WashBufferLoop";
      public const string Volume = "Volume";
      public const string SwitchInjectValveNumber = "SwitchInjectValveNumber";
      public const string DispSpeed = "DispSpeed";
      public const string WashSpeed = "WashSpeed";
      public const string WasteSpeed = "WasteSpeed";
      public const string SyringeVolume = "Syringe";
      public const string Wash = "Wash";
    }

    /// <summary>
    /// Applied to the needle wash volume node through SetDefaultValueLimitToRange.
    /// </summary>
    private const double DefaultNeedleWashVolume = 150.0;
    /// <summary>
    /// Default for the Volume parameter of the WashBufferLoop command (AS type only).
    /// </summary>
    private const double DefaultBufferLoopWashVolume = 300.0;
    /// <summary>
    /// Used only by the general tasks; the other methods pass DeviceCategory.Sampler directly,
    /// which is the same value.
    /// </summary>
    private const DeviceCategory Category = DeviceCategory.Sampler;

    private ISymbol DeviceSymbol { get; set; }
    private ISmartXSettingsNode DeviceNode { get; set; }
    private SamplerPurgeTask.SamplerType SamplerType { get; set; }
    // each sampler type has its own sets of default values for some settings
    private IDictionary<string, double> DefaultPropertyValues { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="startup">The smartx instance</param>
    /// <param name="deviceSymbol">The symbol of the device</param>
    /// <param name="parentSettingsNode">The parent node for every setting in this component</param>
    /// <param name="samplerType">The sampler type</param>
    /// <param name="defaultPropertyValues">The sampler specific default values</param>
    public SamplerDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentSettingsNode,
      SamplerPurgeTask.SamplerType samplerType, IDictionary<string, double> defaultPropertyValues) : base(startup)
    {
      // No null checks here; only the startup argument is checked, in the base constructor.
      DeviceSymbol = deviceSymbol;
      DeviceNode = parentSettingsNode;
      SamplerType = samplerType;
      DefaultPropertyValues = defaultPropertyValues;
    }

    /// <inheritdoc/>
    public override void CreateComponents()
    {
      // The order determines the order of the child nodes this class appends to DeviceNode and the
      // order of task registration.
      CreateGeneralComponents();
      CreateTemperatureComponents();
      CreateChannelComponents();
      CreatePurgeComponents();

      // AS samplers never get the valve switch setting. Other types get it only if the device has
      // the optional symbol.
      if (SamplerType != SamplerPurgeTask.SamplerType.AS)
      {
        CreateValveSwitchTasks();
      }
    }

    /// <summary>
    /// Creates general startup components intended to be used for every sampler
    /// </summary>
    private void CreateGeneralComponents()
    {
      // Registered for wake-up, system start and recondition by OR-ing the scope flags.
      Tasks.Add(new DeviceWakeUpTask(DeviceSymbol, DeviceNode), Category, StartupScope.WakeUp | StartupScope.SystemStart | StartupScope.SystemRecondition);
      if (SharedDeviceTask.CanUseTask(DeviceSymbol))
      {
        // The lambda reads DeviceNode.CanCreateSteps each time it is evaluated, not once here.
        Tasks.Add(SharedDeviceTask.CreateTaskForStartup(DeviceSymbol, () => DeviceNode.CanCreateSteps), Category, StartupScope.WakeUp | StartupScope.SystemStart | StartupScope.SystemRecondition);
      }
    }

    /// <summary>
    /// Creates the temperature control startup components
    /// </summary>
    private void CreateTemperatureComponents()
    {
      // Temperature control is created only when the device has a Temperature child.
      if (DeviceSymbol.Child(SymbolName.Temperature) != null)
      {
        TemperatureControlSettings setting = new TemperatureControlSettings(SmartX, DeviceNode, DeviceSymbol, DeviceSymbol.Child(SymbolName.Temperature));
        // Shown as a regular rather than an advanced setting.
        setting.TempCtrl.IsAdvancedSetting = false;
        setting.TempCtrl.HelpText = Resources.StartupSettingSamplerTempControlHelpText;

        // Uses the SetTemperature stage name and runs for every startup scope via StartupAlways.
        Tasks.Add(new TemperatureControlTask(setting, SmartStartupStage.SetTemperature.ToString()),
                            DeviceCategory.Sampler, StartupScope.StartupAlways);
      }
    }

    /// <summary>
    /// Creates the channel control settings
    /// </summary>
    private void CreateChannelComponents()
    {
      // One AcquisitionTask per channel, each bound to that fixed channel and gated by DeviceNode.
      // No scope is passed here.
      foreach (ISymbol channel in GetChannels())
      {
        // acquisition on and off for every channel
        Tasks.Add(new AcquisitionTask(DeviceNode, channel), DeviceCategory.Sampler);
      }
    }

    /// <summary>
    /// Generates the startup components for purge
    /// </summary>
    private void CreatePurgeComponents()
    {
      // prime syringe setting
      ISmartXCategoryNode syringeCategory = Settings.CreateCategoryNode(
        new SettingsID(DeviceSymbol, "EnablePrimeSyringe"), Resources.StartupSettingPrimeSyringe);
      syringeCategory.HelpText = Resources.StartupSettingPrimeSyringeHelpText;
      // enable this node by default
      syringeCategory.SetSelectable(true);
      // Selectable, so the user can enable or disable the prime syringe step.
      DeviceNode.Children.Add(syringeCategory);

      IProperty primeSyringeNumber = DeviceSymbol.Child(SymbolName.PrimeSyringeNumber) as IProperty;
      // 5.0 is passed as the default prime syringe number.
      ISmartXPropertyNode primeNode = Settings.CreatePropertyNode(primeSyringeNumber, Resources.StartupSettingPrimeSyringeNumber, 5.0);
      syringeCategory.Children.Add(primeNode);

      // needle wash
      ISmartXCategoryNode washCategory = Settings.CreateCategoryNode(new SettingsID(DeviceSymbol, "WashNeedleCategory"),
                                                                     Resources.StartupSettingsWashNeedle);
      washCategory.HelpText = Resources.StartupSettingsWashNeedleHelpText;
      washCategory.SetSelectable(true);
      DeviceNode.Children.Add(washCategory);

      INumericProperty washVolumeProperty = DeviceSymbol.Child(SymbolName.WashVolume) as INumericProperty;
      // No default is passed here; the default of 150 is set on the next line.
      ISmartXPropertyNode washVolumeNode = Settings.CreatePropertyNode(washVolumeProperty, Resources.StartupSettingWashNeedleVolume, null);
      washVolumeNode.SetDefaultValueLimitToRange(DefaultNeedleWashVolume);
      washCategory.Children.Add(washVolumeNode);

      // Stays null for every type except AS, and that null is passed on to the purge task.
      ISmartXParameterNode washBufferLoopVolumeNode = null;
      // Only AS samplers get the buffer loop wash category.
      if (SamplerType == SamplerPurgeTask.SamplerType.AS)
      {
        // buffer loop wash
        ISmartXCategoryNode washBufferLoopCategory = Settings.CreateCategoryNode(new SettingsID(DeviceSymbol, "WashBufferLoop"),
                                                                     Resources.StartupSettingWashBufferLoop);
        washBufferLoopCategory.HelpText = Resources.StartupSettingWashBufferLoopHelpText;
        washBufferLoopCategory.SetSelectable(true);
        DeviceNode.Children.Add(washBufferLoopCategory);

        ICommand washBufferLoopCommand = DeviceSymbol.Child(SymbolName.WashBufferLoop) as ICommand;
        // Wraps the Volume parameter of the WashBufferLoop command as a settings node with default
        // 300.
        var washBufferLoop = new CommandParameterSetting(Settings, new SettingsID(DeviceSymbol, "WashBufferLoopVolume"),
                                                         washBufferLoopCommand, SymbolName.Volume, Resources.StartupSettingWashBufferLoopVolume,
                                                         DefaultBufferLoopWashVolume);
        washBufferLoopVolumeNode = washBufferLoop.SettingsNode;
        washBufferLoopCategory.Children.Add(washBufferLoopVolumeNode);
      }

      // the task
      SamplerPurgeTask purgeTask = new SamplerPurgeTask(DeviceSymbol, primeNode, washBufferLoopVolumeNode, washVolumeNode, SamplerType, DefaultPropertyValues);

      // The purge task gets the prime, buffer loop and needle wash nodes plus the type-specific
      // defaults, and runs for every startup scope.
      Tasks.Add(purgeTask, DeviceCategory.Sampler, StartupScope.StartupAlways);
    }

    /// <summary>
    /// Creates the switch inject valve numeric parameter
    /// </summary>
    private void CreateValveSwitchTasks()
    {
      // "optional" symbol
      IProperty switchInjectValveNumber = DeviceSymbol.Child(SymbolName.SwitchInjectValveNumber) as IProperty;
      // Without this symbol no category node and no task are created.
      if (switchInjectValveNumber == null)
      {
        return;
      }

      // inject valve
      ISmartXCategoryNode switchInjectValveCategoty = Settings.CreateCategoryNode(new SettingsID(DeviceSymbol, "SwitchInjectValveCategory"),
                                                                                  Resources.StartupSettingsSwitchInjectValve);
      switchInjectValveCategoty.SetSelectable(true);
      DeviceNode.Children.Add(switchInjectValveCategoty);

      ISmartXPropertyNode switchInjectValveNode = Settings.CreatePropertyNode(switchInjectValveNumber,
                                                    Resources.StartupSettingsSwitchInjectValveNumber, 3.0);
      switchInjectValveCategoty.Children.Add(switchInjectValveNode);

      // No scope is passed for this task.
      Tasks.Add(new SwitchInjectValveTask(DeviceSymbol, switchInjectValveNode), DeviceCategory.Sampler);
    }

    /// <summary>
    /// Finds the translated sampler channels
    /// </summary>
    /// <returns>List of channels</returns>
    private IEnumerable<ISymbol> GetChannels()
    {
      // Lazily yields only channels whose audit level is at least AllUsers, so channels below that
      // level get no AcquisitionTask.
      foreach (var child in DeviceSymbol.ChildrenOfType(SymbolType.Channel))
      {
        if (child.AuditLevel >= AuditLevel.AllUsers)
        {
          yield return child;
        }
      }
    }
  }
}
