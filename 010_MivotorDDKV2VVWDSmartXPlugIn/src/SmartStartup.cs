/*
 * Sets up the SmartX startup part for a UV detector. The constructor registers the device in the
 * startup settings and builds a UVDetectorDeviceComponent from the channel structs and the
 * property descriptions. It then overrides the noise and drift defaults and adds startup tasks for
 * autozero, lamps, wavelength verification, demo file and calibration. Most tasks get a lambda
 * that reads DeviceNode.Selected, or the lamp nodes' CanCreateSteps, each time the task is asked,
 * not once at setup. Channel settings nodes and lamp nodes are read only after
 * m_DeviceComponent.CreateComponents has run.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.VVWD.SmartXPlugIn
{
  class SmartStartup : StartupComponentBase
  {
    private const string SmartXDemoFilename = "SmartStartup.vvwd";
    private const string DefaultDemoFilename = "demo.vvwd";

    private const double DefaultNoiseUpperLimit = 0.05;
    private const double DefaultDriftUpperLimit = 1.0;

    /// <summary>
    /// Used as the default of each lamp's minimum-intensity parameter node, in the units of the
    /// intensity Value property.
    /// </summary>
    private const double DefaultLampMinIntensity = 30.0;

    private UVDetectorDeviceComponent m_DeviceComponent;
    /// <summary>
    /// Set once in the constructor from the SerialNo online value. The demo-file task's lambda
    /// reads this field, so it cannot change later for this instance.
    /// </summary>
    private bool m_IsDriverInDemoMode;
    private ISmartXPlugIn m_PlugIn;

    private ISymbol DeviceSymbol { get; set; }
    private ISmartXSettingsNode DeviceNode { get; set; }

    const DeviceCategory Category = DeviceCategory.UvDetector;

    public SmartStartup(ISmartXPlugIn plugIn)
      : base(plugIn.SmartStartup)
    {
      m_PlugIn = plugIn;
      DeviceSymbol = plugIn.Symbol;

      // The Selected state of DeviceNode gates the autozero, wavelength-verification, demo-file
      // and calibration tasks.
      DeviceNode = plugIn.SmartStartup.Settings.RegisterDevice(
                      Category,
                      DeviceSymbol);

      // m_PlugIn is assigned above, so GetDeviceProperties can read DriverID whenever its lazy
      // iterator is enumerated.
      m_DeviceComponent = new UVDetectorDeviceComponent(
                              plugIn.SmartStartup,
                              DeviceSymbol,
                              DeviceNode,
                              GetChannels(),
                              GetChannelProperties(),
                              GetDeviceProperties());

      // The path is the device name plus "_Wellness". The as-cast yields null if VISLampOnTime is
      // not a numeric property.
      m_DeviceComponent.VisLampOnTimeProperty = DeviceSymbol.Child(DeviceSymbol.Name + "_Wellness").Child("VISLampOnTime") as INumericProperty;
      m_DeviceComponent.UvLampOnTimeProperty = DeviceSymbol.Child(DeviceSymbol.Name + "_Wellness").Child("UVLampOnTime") as INumericProperty;

      m_DeviceComponent.CreateComponents();

      // hide/show UV/Vis lamp if channel has wavelength outside min. UV/min Vis wavelength region
      m_DeviceComponent.MaxUvWavelength = 901; // just a bit larger than 900 nm
      m_DeviceComponent.MinVisWavelength = 345; // just a bit smaller than 350 nm

      // Noise limit
      {
        // Skips the override when the component built no node for this channel property. Otherwise
        // the node stops taking the method value and gets DefaultNoiseUpperLimit as its default.
        var node = m_DeviceComponent.GetChannelSettingsNode("Noise.UpperLimit");
        if (node != null)
        {
          node.UseMethodValue = false;
          node.DefaultValue = DefaultNoiseUpperLimit;
        }
      }

      // Drift limit
      {
        var node = m_DeviceComponent.GetChannelSettingsNode("Drift.UpperLimit");
        if (node != null)
        {
          node.UseMethodValue = false;
          node.DefaultValue = DefaultDriftUpperLimit;
        }
      }
      // Both helpers use m_DeviceComponent, so they must run after it has been built above.
      CreateAutozeroComponents();
      CreateLampComponents();

      // Runs for wake-up, system start and system recondition, unlike the StartupAlways tasks
      // below.
      Tasks.Add(new WavelengthVerificationTask(DeviceSymbol, () => DeviceNode.Selected),
                    DeviceCategory.UvDetector, StartupScope.WakeUp | StartupScope.SystemStart | StartupScope.SystemRecondition);

      IStringProperty serialNoProperty = DeviceSymbol.Child("SerialNo") as IStringProperty;
      // The comparison ignores case, so "simulationmode" also counts as demo mode.
      m_IsDriverInDemoMode = serialNoProperty.OnlineValue.Equals("SimulationMode", System.StringComparison.CurrentCultureIgnoreCase);

      DetectorDemoFileTask detectorDemoFileTask = new DetectorDemoFileTask(DeviceSymbol,
                                                                          () => m_IsDriverInDemoMode && DeviceNode.Selected,
                                                                          SmartXDemoFilename,
                                                                          DefaultDemoFilename);
      Tasks.Add(detectorDemoFileTask,
                DeviceCategory.UvDetector,
                StartupScope.StartupAlways);

      Tasks.Add(new CalibrationTask(DeviceSymbol, () => DeviceNode.Selected),
                DeviceCategory.UvDetector, StartupScope.StartupAlways);
    }

    void CreateLampComponents()
    {
      // The update and wait tasks are added only if at least one lamp node exists. Even then,
      // IsAnyLampOn decides at step time whether they create steps.
      if (m_DeviceComponent.UvLampNode != null || m_DeviceComponent.VisLampNode != null)
      {
        // Create the task to update the Intensity Settings
        ICommand updateCommand = DeviceSymbol.Child("UpdateLampIntensity") as ICommand;
        Tasks.Add(new SimpleCommandTask(IsAnyLampOn, SmartStartupStage.LampCheck.ToString(), updateCommand), DeviceCategory.UvDetector);

        // Add a wait if the lamps are turned on
        ICommand waitCommand = SmartX.PlugIn.BaseMethod.SymbolTable.Child("Wait") as ICommand;
        // The path of the Ready property is passed as the Wait command's argument.
        string ready = DeviceSymbol.Child("Ready").Path; // The wait is only required if part is turning on

        SimpleCommandTask waitTask = new SimpleCommandTask(IsAnyLampOn, SmartStartupStage.LampCheck.ToString(), waitCommand, ready);
        // 0.1 minutes is the same delay LampCheckTask adds to the stage time before its intensity
        // If block.
        waitTask.TimeOffset = MethodTime.FromMinutes(0.1);
        Tasks.Add(waitTask, DeviceCategory.UvDetector, StartupScope.StartupAlways);
      }


      if (m_DeviceComponent.UvLampNode != null)
      {
        // A UV check is created only when the UV lamp node exists and the device has a
        // UVRelIntensity struct. Otherwise that lamp is silently skipped.
        IStruct lampIntensity = DeviceSymbol.Child("UVRelIntensity") as IStruct;
        if (lampIntensity != null)
        {
          CreateLampCheckComponent(m_DeviceComponent.UvLampNode, lampIntensity, Properties.Resources.LampNameUv);
        }
      }

      if (m_DeviceComponent.VisLampNode != null)
      {
        IStruct lampIntensity = DeviceSymbol.Child("VISRelIntensity") as IStruct;
        if (lampIntensity != null)
        {
          CreateLampCheckComponent(m_DeviceComponent.VisLampNode, lampIntensity, Properties.Resources.LampNameVis);
        }
      }
    }


    /// <summary>
    /// For example, with no UV lamp node and a Vis node whose CanCreateSteps is true, onUv is
    /// false, onVis is true, and the result is true.
    /// </summary>
    bool IsAnyLampOn()
    {
      bool onUv = m_DeviceComponent.UvLampNode != null && m_DeviceComponent.UvLampNode.CanCreateSteps;
      bool onVis = m_DeviceComponent.VisLampNode != null && m_DeviceComponent.VisLampNode.CanCreateSteps;

      return (onUv || onVis);
    }



    /// <summary>
    /// The parameter node is keyed by the lamp's Value property, defaults to 30.0 and is attached
    /// under the lamp node. LampCheckTask then compares Value against this node's value, or against
    /// the struct's Limit if the node cannot create steps.
    /// </summary>
    ISmartXParameterNode CreateLampCheckComponent(ISmartXSettingsNode parentNode, IStruct lampIntensity, string lampName)
    {
      INumericProperty intensity = lampIntensity.Child("Value") as INumericProperty;

      var id = new SettingsID(intensity);

      // Create the task to create the lamp check steps (only if the settings node is selected)
      var minIntensityNode = Settings.CreateParameterNode(id, Properties.Resources.StartupSettingMinLampIntensity, intensity.ValueType, DefaultLampMinIntensity);
      // The node cannot be selected on its own, so the parent lamp node alone decides whether the
      // check runs.
      minIntensityNode.SetSelectable(false);
      parentNode.Children.Add(minIntensityNode);
      // The lambda captures parentNode, so the check follows the lamp node's current state each
      // time.
      Tasks.Add(new LampCheckTask(DeviceSymbol, () => parentNode.CanCreateSteps, lampIntensity, minIntensityNode, lampName),
                    DeviceCategory.UvDetector, StartupScope.StartupAlways);

      return minIntensityNode;
    }

    void CreateAutozeroComponents()
    {
      // Create Autozero Task

      var readyProperty = DeviceSymbol.Child("Ready") as INumericProperty;

      // The task is given the Ready property and the Autozero stage name, and is gated by device
      // selection.
      var autozeroTask = new AutoZeroTask(DeviceSymbol, readyProperty, () => DeviceNode.Selected, SmartStartupStage.Autozero.ToString());
      SmartX.Tasks.Add(autozeroTask, DeviceCategory.UvDetector, StartupScope.StartupAlways);
    }

    void CreateCalibrateComponents()
    {
    }

    IEnumerable<ISymbol> GetChannels()
    {
      // Only struct children that have a Wavelength child count as channels. A struct without one
      // is left out.
      return DeviceSymbol.ChildrenOfType(SymbolType.Struct).Where(symbol => symbol.Child("Wavelength") != null);
    }

    IEnumerable<UVDetectorDeviceComponent.PropertyDescription> GetChannelProperties()
    {
      yield return new UVDetectorDeviceComponent.PropertyDescription("Wavelength", Properties.Resources.StartupSettingChannelWavelength);
      // Dotted names address nested properties inside each channel struct, and
      // GetChannelSettingsNode looks up the same strings.
      yield return new UVDetectorDeviceComponent.PropertyDescription("Noise.UpperLimit", Properties.Resources.StartupSettingNoiseLimit);
      yield return new UVDetectorDeviceComponent.PropertyDescription("Drift.UpperLimit", Properties.Resources.StartupSettingDriftLimit);
    }

    IEnumerable<UVDetectorDeviceComponent.PropertyDescription> GetDeviceProperties()
    {
      yield return new UVDetectorDeviceComponent.PropertyDescription("Data_Collection_Rate", Properties.Resources.StartupSettingDCR);
      yield return new UVDetectorDeviceComponent.PropertyDescription("ResponseTime", Properties.Resources.StartupSettingResponseTime);

      // PeakWidth is offered only for this exact driver ID, using a case-sensitive
      // invariant-culture comparison.
      if (this.m_PlugIn.DriverID.Equals("Brimerel.Vanquish.VWD", System.StringComparison.InvariantCulture))
      {
          yield return new UVDetectorDeviceComponent.PropertyDescription("PeakWidth", Properties.Resources.StartupSettingPeakWidth);
      }
    }
  }
}
