using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using System.Xml.Serialization;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX
{
    #region Node Types

    /// <summary>
    /// The different categories for registering devices to SmartX.
    /// </summary>
    public enum DeviceCategory
    {
        /// <summary>
        /// Numbers are explicit and non-contiguous, and declaration order does not follow them:
        /// FractionCollector (0x8031) is declared last but sits between Suppressor and MSDetector.
        /// Never use a category as a dense index or combine members as flags.
        /// </summary>
        None = 0,
        Pump = 0x2,
        Sampler = 0x3,
        ColumnCompartment = 0x4,
        UvDetector = 0x5,
        FlDetector = 0x7000,
        RiDetector = 0x7250,
        CaDetector = 0x7500,
        CDDetector = 0x8000,
        QDDetector = 0x8010,
        EDDetector = 0x8020,
        Suppressor = 0x8030,
        MSDetector = 0x8040,
        FractionCollector = 0x8031,
    }

    /// <summary>
    /// Property Value Node Interface
    ///   DefaultValue: the default value (used if no value is given by the BaseMethod, online value or the user)
    ///   ValueState: Unknown -> DefaultValue -> BaseMethod -> Online -> User
    ///   Value: the symbol value (value + constraint + type + defaulnt value + range) of this property
    /// </summary>
    public interface ISmartXValueNode : ISmartXSettingsNode
    {
        /// <summary>
        /// This is read-only here, so only the node itself decides when a value counts as changed
        /// by the user.
        /// </summary>
        bool ValueModifiedByUser { get; }

        ISymbolValue Value { get; }

        object DefaultValue { get; set; }

        void SetDefaultValueLimitToRange(object value);

        /// <summary>
        /// Set the default value including a unit. If the value is a IProperty then the default value must be in a convertable unit, otherwise this 
        /// does nothing.
        /// </summary>
        /// <param name="value">numeric value</param>
        /// <param name="unit">unit of value</param>
        void SetDefaultValue(double value, string unit);

        /// <summary>
        /// The progression in the summary matches the numeric order of ValueState, from Unknown = 0
        /// up to User = 4. An ordered comparison such as ValueState &gt;= BaseMethod therefore
        /// follows that sequence.
        /// </summary>
        ValueState ValueState { get; }

        bool IsReadyOnly { get; set; }

        /// <summary>
        /// This is nullable, so callers must handle null instead of assuming every value is
        /// numeric.
        /// </summary>
        double? ValueAsDouble { get; }

        string ValueAsString { get; }

        object CheckedValue { get; set; }

        object UncheckedValue { get; set; }

        /// <summary>
        /// The caller names the source of the new value through newState, which is one of the
        /// ValueState members.
        /// </summary>
        void UpdateValue(Object value, ValueState newState);

        event EventHandler<SmartXUpdateValueArgs> OnUpdateValue;
    }

    /// <summary>
    /// A Property in a GUI. This can be an editable property like InjectionVolume or a read-only property like Pressure.
    ///    UseMeThodValue: TRUE if the Value is initialized from the BaseMethod (e.g. the 'Equilibration' property)
    ///    UseOnlineValue: TRUE if the Value is initalized with the online value of the instrument panel (e.g. the 'Pressure' property when using the online value for Purging).
    /// </summary>
    public interface ISmartXPropertyNode : ISmartXValueNode, ISmartXSettingsNode
    {
        /// <summary>
        /// The DDK property, e.g. Pump.NumA
        /// </summary>
        IProperty Property { get; set; }

        /// <summary>
        /// The two flags are independent setters here, and the interface itself does not stop both
        /// from being true at once.
        /// </summary>
        bool UseMethodValue { get; set; }

        bool UseOnlineValue { get; set; }

        event EventHandler<SmartXUpdateValueArgs> ReadFromMethod;
    }
    #endregion

    #region Node collections

    /// <summary>
    /// The collection interface to ISmartXSettingsNode
    /// </summary>
    public interface ISmartXSettingsNodeCollection : IEnumerable<ISmartXSettingsNode>
    {
        /// <summary>
        /// The interface offers no removal, so nodes only enter through Add. IndexOf returns an int
        /// position.
        /// </summary>
        void Add(ISmartXSettingsNode item);

        int IndexOf(ISmartXSettingsNode item);

        int Count { get; }
    }
    #endregion

    /// <summary>
    /// Base settings node for SmartX settings, can provide children nodes
    /// </summary>
    public interface ISmartXSettingsNode
    {
        string DisplayName { get; set; }

        string HelpText { get; set; }

        /// <summary>
        /// Whether or not the node is edible: a category is disabled if it is not selected in a single selection group, a property is disabled if a category is disabled or the property may not be contained in a method (e.g. Pump.FlowRamping.Final)
        /// if Enabled is false the xml value cannot be overwritten from a method at startup or shutdown  
        /// </summary>
        bool Active { get; }

        /// <summary>
        /// This is a reaadonly information for controlls, wheter or not the SmartXSettings should update control values
        /// depending on the properties beeing Selectable or Enabled.
        /// </summary>
        bool CanCreateSteps { get; }

        /// <summary>
        /// Enables a method to set the value for an element in the GUI. The Value of a not enabled node is loaded by a method at system start.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Selected is used to activate a SmartXSettings from a method.
        /// </summary>
        bool Selected { get; }

        /// <summary>
        /// Disables the selection for this item. Used to disable a property/category based on a system limitation
        /// </summary>
        bool Selectable { get; }

        /// <summary>
        /// The argument is named for the initial selection state (see DefaultSelected). Selectable
        /// itself has no setter in this interface.
        /// </summary>
        void SetSelectable(bool defaultIsSelected);
 	
        /// <summary>
        /// Initial value for Selected
        /// </summary>
        bool DefaultSelected { get; }

        event EventHandler<SmartXUpdateValueArgs> OnUpdateSelected;

        void UpdateDefaultSelected(bool selected);

        ISmartXSettingsNodeCollection Children { get; }

        /// <summary>
        /// This is a plain string here, whereas FindNode and CreateCategoryNode take a SettingsID
        /// value.
        /// </summary>
        string SettingsID { get; }

        bool IsAdvancedSetting { get; set; }

        IBaseMethod BaseMethod { get; }

        string CompatibilitySettingsID { get; set; }

        event EventHandler EnabledChanged;

        event EventHandler SelectedChanged;

        event EventHandler ActiveChanged;
    }

    /// <summary>
    /// Returned by ISmartXSettings.RegisterDevice, which takes the category and device symbol that
    /// this node reports.
    /// </summary>
    public interface ISmartXDeviceNode : ISmartXSettingsNode
    {
        /// <summary>
        /// Gets the Category assigned to this instrument
        /// </summary>
        DeviceCategory DeviceCategory { get; }

        /// <summary>
        /// Gets the DriverID assigned to this device during registration
        /// </summary>
        string DriverID { get; }

        /// <summary>
        /// This returns the Device symbol assigned to this node
        /// </summary>
        ISymbol DeviceSymbol { get; }

        ISmartXSettingsNode FindNode(SettingsID id);
    }

    public interface ISmartXCategoryNode : ISmartXSettingsNode
    {
        void EnableErrorHandling();
        IConstraintError Error { get; }
    }

    /// <summary>
    /// Interface to a parameter that is shown in the Smart X settings window and can be edited by the user.
    /// This is a composite container, that provides a default value.
    /// </summary>
    public interface ISmartXCustomDialogNode : ISmartXSettingsNode
    {
        string XmlCustomData { get; set; }

        bool CustomDataModified { get; }

        event EventHandler LaunchCustomDialog;

        /// <summary>
        /// HandledEventHandler lets a subscriber set Handled to true, so the raiser can tell
        /// whether the reset was dealt with.
        /// </summary>
        event HandledEventHandler ResetToDefault;
    }

    public interface ISmartXCustomGradientNode : ISmartXSettingsNode
    {
        ICustomGradientData GetGradientData();
    }

    /// <summary>
    /// The SmartX settings interface given to the SmartXPlugin when loaaded
    /// </summary>
    public interface ISmartXSettings
    {
        /// <summary>
        /// discreteValues pairs each string label with its double value; range and unit are passed
        /// separately.
        /// </summary>
        ITypeNumeric CreateNumericType(IRange<double> range, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues);
        ITypeNumeric CreateNumericType(IRange<double> range, int digits, string unit);

        ITypeNumeric CreateRackPositionType(IDevice samplerDevice);

        ITypeString CreateStringType();

        ITypeString CreateStringType(IEnumerable<KeyValuePair<string, string>> discreteValues);

        /// <summary>
        /// Creates a new instance of a range for ranges of doubles
        /// </summary>
        IRange<double> CreateRange(double minimum, double maximum);

        ISmartXDeviceNode RegisterDevice(DeviceCategory category, ISymbol deviceSymbol);

        ISmartXCategoryNode CreateCategoryNode(SettingsID id, string displayName);

        /// <summary>
        /// This overload identifies the category by device symbol and userId instead of a
        /// SettingsID, and it also takes a help text.
        /// </summary>
        ISmartXCategoryNode CreateCategoryNode(ISymbol deviceSymbol, string userId, string displayName, string helpText);

        ISmartXParameterNode CreateParameterNode(SettingsID id, string displayName, IType type, object defaultValue);

        /// <summary>
        /// Property nodes can be created from an IProperty alone, from a SettingsID plus an
        /// IProperty, or from a property path string.
        /// </summary>
        ISmartXPropertyNode CreatePropertyNode(IProperty property, string displayName, object defaultValue);
        ISmartXPropertyNode CreatePropertyNode(IProperty property, string displayName);

        ISmartXPropertyNode CreatePropertyNode(SettingsID id, IProperty property, string displayName, object defaultValue);

        ISmartXPropertyNode CreatePropertyNode(String propertyPath, string displayName, object defaultValue);

        ISmartXCustomGradientNode CreateCustomGradientNode(SettingsID id, ISymbol flowDevice, string displayName);

        ISmartXCustomDialogNode CreateCustomDialogNode(SettingsID id, string displayName);

        /// <summary>
        /// Returns the registered devices for a category
        /// </summary>
        IEnumerable<ISymbol> GetRegisteredDevices(DeviceCategory category);

        /// <summary>
        /// Returns the node of the registered device for a category
        /// </summary>
        IEnumerable<ISmartXDeviceNode> GetRegisteredDeviceNodes(DeviceCategory category);

        /// <summary>
        /// Creates a single selection group for a collection of nodes. The top one is initialially selected. 
        /// </summary>
        void CreateSingleSelectionGroup(IEnumerable<ISmartXSettingsNode> controlledNodes, ISmartXSettingsNode initalSelectedNode);
    }
}
