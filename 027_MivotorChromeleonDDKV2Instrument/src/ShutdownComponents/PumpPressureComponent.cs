using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;
using System.ComponentModel;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
  /// <summary>
  /// Settings Component for a device with Pressure properties
  /// Typically used for the Pump.
  /// Adds settings nodes in the "Device initialization"-page (final pressure limits) 
  /// and "Final Settings"-dialogPage (final pressure limits) of the Chromeleon user interface.
  /// </summary>
  public class PumpPressureComponent : ShutdownComponentBase
  {
    private const string SymbolNamePressureUpperLimit = "Pressure.UpperLimit";
    private const string SymbolNamePressureLowerLimit = "Pressure.LowerLimit";
    private const DeviceCategory Category = DeviceCategory.Pump;
    /// <summary>
    /// Shared by all instances, and it shows the limit difference with its unit in the error
    /// message.
    /// </summary>
    private static readonly NumericFormatInfo PressureValueFormat;

    private readonly INumericProperty m_PressureUpperLimit;
    private readonly INumericProperty m_PressureLowerLimit;
    private readonly ISymbol m_DeviceSymbol;
    private readonly ISmartXSettingsNode m_ParentNode;
    private readonly double m_PressureMinDiff;
    private INumericProperty m_Flow;
    private ISmartXValueNode m_FinalFlowSettings;

    static PumpPressureComponent()
    {
      PressureValueFormat = new NumericFormatInfo();
      PressureValueFormat.UseUnits = true;
    }

    #region ISettingsEditor Members

    /// <summary>
    /// Constructor to specify actual SmartX class, symbol of device, parent node in the auto generated GUI tree and final flow settings node (may be <code>null</code>)
    /// </summary>
    /// <param name="smartX">Associated SmartX(Shutdown or SmartStandby)</param>
    /// <param name="deviceSymbol">Symbol of device (typically the pump)</param>
    /// <param name="parentNode">Parent node which the new nodes are added to</param>
    /// <param name="finalFlowSettings">Flow parameter for which the relative pressures are calculated</param>
    public PumpPressureComponent(ISmartX smartX,
                                 ISymbol deviceSymbol,
                                 ISmartXSettingsNode parentNode,
                                 ISmartXValueNode finalFlowSettings)
      : base(smartX)
    {
      if (deviceSymbol == null) { throw new ArgumentNullException("deviceSymbol"); }
      if (parentNode == null) { throw new ArgumentNullException("parentNode"); }

      m_DeviceSymbol = deviceSymbol;
      m_ParentNode = parentNode;

      // use 0.5 MPa difference for upper- and lower limit
      m_PressureMinDiff = 5;

      // May be null, in which case the lower limit is set to 0. The subscription happens before
      // the limit symbols are checked.
      m_FinalFlowSettings = finalFlowSettings;
      if (m_FinalFlowSettings != null)
      {
        (m_FinalFlowSettings.Value as INotifyPropertyChanged).PropertyChanged += FinalFlowValue_PropertyChanged;
      }

      m_PressureLowerLimit = m_DeviceSymbol.Child(SymbolNamePressureLowerLimit) as INumericProperty;
      m_PressureUpperLimit = m_DeviceSymbol.Child(SymbolNamePressureUpperLimit) as INumericProperty;
      // A device lacking either limit symbol gets no nodes or tasks, and LowerLimitSettings and
      // UpperLimitSettings stay null.
      if ((m_PressureLowerLimit == null) || (m_PressureUpperLimit == null))
      {
        return;
      }

      // Flow is needed to scale the lower limit, so a pump with limits but no flow symbol is
      // rejected.
      m_Flow = GenericPump.GetFlowSymbol(m_DeviceSymbol);
      if (m_Flow == null)
      {
        throw new ArgumentException("Has no valid flow symbol", "deviceSymbol");
      }


      // CreateTasks passes the nodes built by CreateSettings, so this order is required.
      CreateSettings();
      CreateTasks();
    }

    public ISmartXPropertyNode LowerLimitSettings { get; private set; }
    public ISmartXPropertyNode UpperLimitSettings { get; private set; }

    private void CreateSettings()
    {
      var pressureCategory = Settings.CreateCategoryNode(
        new SettingsID(m_DeviceSymbol, "PressureCategory"), Resources.StartupSettingsPressure);
      pressureCategory.HelpText = Resources.ShutdownPressureLimitsHelpText;
      m_ParentNode.Children.Add(pressureCategory);

      // pressures
      LowerLimitSettings = Settings.CreatePropertyNode(m_PressureLowerLimit, Resources.StartupSettingsPressureLowerLimit, null);
      LowerLimitSettings.HelpText = Resources.ShutdownPressureLowerLimitHelpText;
      LowerLimitSettings.UseMethodValue = true;
      LowerLimitSettings.ReadFromMethod += LowerLimitSettings_ReadFromMethod;

      UpperLimitSettings = Settings.CreatePropertyNode(m_PressureUpperLimit, Resources.StartupSettingsPressureUpperLimit, null);
      UpperLimitSettings.HelpText = Resources.ShutdownPressureUpperLimitHelpText;
      UpperLimitSettings.UseMethodValue = true;

      pressureCategory.Children.Add(LowerLimitSettings);
      pressureCategory.Children.Add(UpperLimitSettings);

      // add constraint: upper- must be at least <DiffInMPa> larger than lower-limit
      var pressureLimitsConstraint = new ValueConstraintChecker(UpperLimitSettings, LowerLimitSettings);

      // convert min difference into the unit of the pressure limits, for the check and its message
      double minDifference = TypeHelper.ConvertUnitOfConstant(m_PressureLowerLimit.ValueType as ITypeNumeric, "bar", m_PressureMinDiff, true);
      // Converted from bar, so 5 bar appears as 0.5 when the limit's type is in MPa.
      string formattedDifference = (m_PressureLowerLimit.ValueType as ITypeNumeric).ToString(minDifference, PressureValueFormat);
      string errorMessage = string.Format(Resources.PressureLimitError, formattedDifference);

      pressureLimitsConstraint.SetConstraint(ValueConstraintChecker.Val1GreaterEqualVal2(minDifference), errorMessage);
    }

    private void LowerLimitSettings_ReadFromMethod(object sender, SmartXUpdateValueArgs e)
    {
      // Only update pressure if user hasn't changed the value in the tree informed by the state: 
      // When user has changed  something, the state must be "read from control". 
      // When state is "read from control" don't override user input.
      if (UpdateLowerLimitSettings())
      {
        // Handled only when a value was written. After a user edit, the event is left unhandled.
        e.Handled = true;
      }
    }

    private void FinalFlowValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if ((e.PropertyName == "Value") && (LowerLimitSettings != null))
      {
        // Recalculates on every final flow value change, subject to the user-edit check.
        UpdateLowerLimitSettings();
      }
    }

    /// <summary>
    /// Calculate lower pressure limit based on final flow and base flow
    /// </summary>
    private bool UpdateLowerLimitSettings()
    {
      // A value the user modified is never overwritten.
      if (LowerLimitSettings.ValueModifiedByUser)
      {
        return false;
      }

      if (m_FinalFlowSettings == null)
      {
        // Without a final flow node, the lower limit is 0.
        ApplyPressureLowerLimitValue(0, ValueState.Default);
      }
      else
      {
        var baseFlow = SmartX.PlugIn.BaseMethod.GetLastValidPropertyValue(m_Flow);
        var basePressure = SmartX.PlugIn.BaseMethod.GetLastValidPropertyValue(LowerLimitSettings.Property as INumericProperty);

        // A base flow of 0 or less cannot scale the pressure. That case, a missing base value, or
        // a final flow that creates no step all fall back to 0.
        if ((baseFlow == null) || (baseFlow.Value <= 0) || (basePressure == null) || !m_FinalFlowSettings.CanCreateSteps)
        {
          ApplyPressureLowerLimitValue(0, ValueState.Default);
        }
        else
        {
          // Pressure scales linearly with flow and is capped at the base pressure. Example: base
          // 200 at flow 1.0 with final flow 0.2 gives 40, and final flow 1.5 gives 300, which is
          // capped to 200.
          var pressure = basePressure.Value * m_FinalFlowSettings.ValueAsDouble.Value / baseFlow.Value;
          if (pressure > basePressure.Value)
          {
            pressure = basePressure.Value;
          }

          ApplyPressureLowerLimitValue(pressure, ValueState.BaseMethod);
        }
      }
      return true;
    }

    /// <summary>
    /// Apply pressure for LowerLimit setting node, which is limited automatically in valid range.
    /// </summary>
    private void ApplyPressureLowerLimitValue(double pressure, ValueState newValueState)
    {
      IType type = LowerLimitSettings.Property.ValueType;
      // Rounded to the type's precision, then clipped into its valid range.
      pressure = TypeHelper.RoundValue(type, pressure);
      pressure = TypeHelper.ClipValueToRange(type, pressure);

      LowerLimitSettings.UpdateValue(pressure, ValueState.BaseMethod);
    }

    /// <summary>
    /// Create the tasks with empty steps. 
    /// Tasks are run for the different system states, independent from constraints and enabled state.
    /// </summary>
    private void CreateTasks()
    {
      // Both limits are written in the InitialSettings stage of whichever SmartX was passed in.
      Tasks.Add(new SimplePropertyTask(LowerLimitSettings, SmartShutdownStage.InitialSettings.ToString()), DeviceCategory.Pump);
      Tasks.Add(new SimplePropertyTask(UpperLimitSettings, SmartShutdownStage.InitialSettings.ToString()), DeviceCategory.Pump);
    }

    #endregion
  }
}
