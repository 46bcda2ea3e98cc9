/*
 * Builds the startup settings and tasks for a UV detector and works out default lamp and shutter
 * choices from the current base method. CreateComponents adds the general, lamp, channel and
 * device-property settings nodes under the parent node and registers the matching startup tasks.
 * When the base method changes, PlugIn_BaseMethodChanged finds which channels acquire data and
 * which wavelengths they use. It stores the used channels and the default lamp and shutter flags
 * in fields. The OnUpdateSelected and OnUpdateValue handlers then push those stored values into
 * the settings nodes, so they read whatever the latest base-method change computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
    /// <summary>
    /// Every task is registered under the UvDetector category. The wavelength thresholds can be
    /// changed through the public properties before the base method is evaluated.
    /// </summary>
    public class UVDetectorDeviceComponent : StartupDeviceBase
    {
        private const DeviceCategory Category = DeviceCategory.UvDetector;
        /// <summary>
        /// Wavelengths below this value need the UV lamp. With the default of 400 nm, 300 nm
        /// selects UV and 450 nm selects visible.
        /// </summary>
        private const double DefaultMaxUvWavelength = 400.0;  // nm
        /// <summary>
        /// Wavelengths above this value need the visible lamp. The band from 355 to 400 nm overlaps
        /// the UV limit and needs both lamps.
        /// </summary>
        private const double DefaultMinVisWavelength = 355.0; // nm
        private const double DefaultLampWarmupTime = 40.0; // min        
        /// <summary>
        /// These two limits form the range of the warm-up time parameter node built in
        /// CreateLampWarmupSettingsNode.
        /// </summary>
        private const double MinimumLampWarmupTime = 0.0; // min            
        private const double MaximumLampWarmupTime = 300.0; // min    

        private SymbolSelector m_ChannelSelector;
        /// <summary>
        /// Keyed by property name; Dictionary.Add throws if two descriptions share a name.
        /// </summary>
        private readonly Dictionary<string, ISmartXPropertyNode> m_ChannelProperties = new Dictionary<string, ISmartXPropertyNode>();
        private readonly Dictionary<string, ISmartXPropertyNode> m_DeviceProperties = new Dictionary<string, ISmartXPropertyNode>();
        private readonly List<PropertyDescription> m_ChannelPropertyDescriptions;
        private readonly List<PropertyDescription> m_DevicePropertyDescriptions;
        private readonly List<ISymbol> m_Channels;
        /// <summary>
        /// Null when the device has no LCTrace child that carries a BunchWidth symbol; Get3DChannel
        /// picks this channel.
        /// </summary>
        private readonly ISymbol m_3DChannel;

        /// <summary>
        /// The three default flags are recomputed on each base-method change and read by the node
        /// update handlers.
        /// </summary>
        private bool m_DefaultUseUvLamp;
        private bool m_DefaultUseVisLamp;
        private bool m_DefaultOpenShutter;
        /// <summary>
        /// Holds the channels that have an AcqOn step, in m_Channels order. It is assigned only in
        /// PlugIn_BaseMethodChanged.
        /// </summary>
        private ICollection<ISymbol> m_UsedChannels;
        private bool m_Is3DChannelUsed;

        private ISymbol DeviceSymbol { get; set; }
        private ISmartXSettingsNode ParentNode { get; set; }
        public double MaxUvWavelength { get; set; }
        public double MinVisWavelength { get; set; }
        public double DefaultLampWarmUpTimeMinutes { get; set; }
        public ISmartXSettingsNode UvLampNode { get; private set; }
        public ISmartXSettingsNode VisLampNode { get; private set; }
        public ISmartXSettingsNode OpenShutterNode { get; private set; }
        /// <summary>
        /// These are filled from the device only if still null when CreateLampComponents runs, so a
        /// caller can assign them beforehand.
        /// </summary>
        public INumericProperty UvLampOnTimeProperty { get; set; }
        public INumericProperty VisLampOnTimeProperty { get; set; }

        public UVDetectorDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentSettingsNode,
          IEnumerable<ISymbol> channels, IEnumerable<PropertyDescription> channelProperties, IEnumerable<PropertyDescription> deviceProperties) : base(startup)
        {
            // Every argument is required. The sequences are copied into lists, so later changes to
            // the caller's collections have no effect here.
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (parentSettingsNode == null)
                throw new ArgumentNullException("parentSettingsNode");
            if (channels == null)
                throw new ArgumentNullException("channels");
            if (channelProperties == null)
                throw new ArgumentNullException("channelProperties");
            if (deviceProperties == null)
                throw new ArgumentNullException("deviceProperties");

            DeviceSymbol = deviceSymbol;
            ParentNode = parentSettingsNode;
            m_ChannelPropertyDescriptions = new List<PropertyDescription>(channelProperties);
            m_DevicePropertyDescriptions = new List<PropertyDescription>(deviceProperties);
            m_Channels = new List<ISymbol>(channels);
            m_3DChannel = Get3DChannel();
            MaxUvWavelength = DefaultMaxUvWavelength;
            MinVisWavelength = DefaultMinVisWavelength;
            // Set before CreateComponents, so a caller can override it in between and the warm-up
            // node picks up the new default.
            DefaultLampWarmUpTimeMinutes = DefaultLampWarmupTime;

            // Subscribing here lets the default flags and used channels be recomputed whenever the
            // base method changes.
            startup.PlugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;
            ParentNode.OnUpdateSelected += ParentNode_OnUpdateSelected;
        }

        public override void CreateComponents()
        {
            // The order decides the order of the parent node's children: lamp, shutter and warm-up
            // nodes, then the channel selector, then the device property nodes.
            CreateGeneralComponents();
            CreateLampComponents();
            CreateChannelComponents();
            CreateDeviceProperties();
        }

        /// <summary>
        /// Returns null when no channel property node was created under that name, for example when
        /// the device has no channels.
        /// </summary>
        public ISmartXPropertyNode GetChannelSettingsNode(string propertyName)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            ISmartXPropertyNode node;
            m_ChannelProperties.TryGetValue(propertyName, out node);
            return node;
        }

        /// <summary>
        /// Returns null when the name was not in the descriptions or the device has no IProperty
        /// child by that name.
        /// </summary>
        public ISmartXPropertyNode GetDeviceSettingsNode(string propertyName)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            ISmartXPropertyNode node;
            m_DeviceProperties.TryGetValue(propertyName, out node);
            return node;
        }

        private void CreateGeneralComponents()
        {
            // The wake-up task is added only when DeviceWakeUpTask.CanUseTask accepts the device
            // symbol.
            if (DeviceWakeUpTask.CanUseTask(DeviceSymbol))
                Tasks.Add(new DeviceWakeUpTask(DeviceSymbol, ParentNode), Category, StartupScope.WakeUp | StartupScope.SystemStart | StartupScope.SystemRecondition);
            // Registers a StageDelayTask between the LampOn and CalibrateDetector stages with a
            // ten-minute duration, gated by ParentNode.CanCreateSteps.
            Tasks.Add(new StageDelayTask(() => ParentNode.CanCreateSteps, SmartStartupStage.LampOn, SmartStartupStage.CalibrateDetector, MethodTime.FromMinutes(10)), Category, StartupScope.StartupAlways);
        }

        private void CreateLampComponents()
        {
            // Each lookup yields null when the device lacks that child or the child is not
            // numeric; that part of the lamp settings is then skipped.
            var shutter = DeviceSymbol.Child("Shutter") as INumericProperty;
            var uvDevice = DeviceSymbol.Child(SymbolName.UV_Lamp) as INumericProperty;
            var visDevice = DeviceSymbol.Child(SymbolName.Visible_Lamp) as INumericProperty;

            if (UvLampOnTimeProperty == null) UvLampOnTimeProperty = DeviceSymbol.Child(SymbolName.UvLampOnTime) as INumericProperty;
            if (VisLampOnTimeProperty == null) VisLampOnTimeProperty = DeviceSymbol.Child(SymbolName.VisLampOnTime) as INumericProperty;

            // A single warm-up node is shared by the UV and visible warm-up tasks. It is created
            // when either lamp-on-time property exists.
            ISmartXParameterNode warmupNode = null;
            if (UvLampOnTimeProperty != null || VisLampOnTimeProperty != null)
            {
                warmupNode = CreateLampWarmupSettingsNode();
            }

            if (uvDevice != null)
            {
                string helpText = string.Format(Resources.StartupSettingsTurnOnLampHelpText, Resources.UvLamp);
                UvLampNode = CreateLampOnSettingsNode(uvDevice, Resources.StartupSettingTurnOnUVLamp, helpText);
                UvLampNode.OnUpdateSelected += UvLampNode_OnUpdateSelected;
                Tasks.Add(new SwitchOnLampTask(uvDevice, UvLampNode), Category, StartupScope.StartupAlways);

                // A warm-up task is added only when both the lamp and its on-time property exist;
                // an on-time property without its lamp adds no task.
                if (UvLampOnTimeProperty != null)
                {
                    Tasks.Add(new LampWarmupTask(warmupNode, UvLampNode, UvLampOnTimeProperty), Category, StartupScope.StartupAlways);
                }
            }

            if (visDevice != null)
            {
                string helpText = string.Format(Resources.StartupSettingsTurnOnLampHelpText, Resources.VisLamp);
                VisLampNode = CreateLampOnSettingsNode(visDevice, Resources.StartupSettingTurnOnVisLamp, helpText);
                VisLampNode.OnUpdateSelected += VisLampNode_OnUpdateSelected;
                Tasks.Add(new SwitchOnLampTask(visDevice, VisLampNode), Category, StartupScope.StartupAlways);

                if (VisLampOnTimeProperty != null)
                {
                    Tasks.Add(new LampWarmupTask(warmupNode, VisLampNode, VisLampOnTimeProperty), Category, StartupScope.StartupAlways);
                }
            }

            if (shutter != null)
            {
                string helpText = Resources.StartupSettingsOpenShutterHelpText;
                OpenShutterNode = CreateOpenShutterSettingsNode(shutter, Resources.StartupSettingOpenShutter, helpText);
                OpenShutterNode.OnUpdateSelected += OpenShutterNode_OnUpdateSelected;
                Tasks.Add(new OpenShutterTask(shutter, OpenShutterNode), Category, StartupScope.StartupAlways);
            }

            // Added last, so the warm-up node follows the lamp and shutter nodes under the parent.
            if (warmupNode != null)
            {
                ParentNode.Children.Add(warmupNode);
            }
        }

        /// <summary>
        /// Builds a category node keyed by the lamp property, attaches it to the parent node and
        /// returns it so the caller can wire its selection handler.
        /// </summary>
        private ISmartXSettingsNode CreateLampOnSettingsNode(INumericProperty lampOnProperty, string displayName, string helpText)
        {
            var settingsId = new SettingsID(lampOnProperty);
            var node = Settings.CreateCategoryNode(settingsId, displayName);
            node.HelpText = helpText;
            node.SetSelectable(false);
            node.IsAdvancedSetting = false;
            ParentNode.Children.Add(node);
            return node;
        }

        /// <summary>
        /// Does the same as CreateLampOnSettingsNode but keys the node by the shutter property.
        /// </summary>
        private ISmartXSettingsNode CreateOpenShutterSettingsNode(INumericProperty shutterProperty, string displayName, string helpText)
        {
            var settingsId = new SettingsID(shutterProperty);
            var node = Settings.CreateCategoryNode(settingsId, displayName);
            node.HelpText = helpText;
            node.SetSelectable(false);
            node.IsAdvancedSetting = false;
            ParentNode.Children.Add(node);
            return node;
        }

        /// <summary>
        /// Builds a numeric parameter limited to 0 to 300 minutes whose default is
        /// DefaultLampWarmUpTimeMinutes. The caller adds it to the parent node.
        /// </summary>
        private ISmartXParameterNode CreateLampWarmupSettingsNode()
        {
            var settingsId = new SettingsID(DeviceSymbol, "WarmUpTime");
            IRange<double> range = Settings.CreateRange(MinimumLampWarmupTime, MaximumLampWarmupTime);
            ITypeNumeric type = Settings.CreateNumericType(range, 3, "min");
            var node = Settings.CreateParameterNode(settingsId, Resources.StartupSettingLampWarmupTime, type, DefaultLampWarmUpTimeMinutes);
            node.HelpText = Resources.StartupSettingLampWarmupTimeHelpText;
            return node;
        }

        /// <summary>
        /// A lamp counts as installed when CreateLampComponents created its node, which happens
        /// only when the device has that lamp symbol.
        /// </summary>
        private bool IsVisLampInstalled { get { return VisLampNode != null; } }
        private bool IsUvLampInstalled { get { return UvLampNode != null; } }
        /// <summary>
        /// The three lamp and shutter handlers push the defaults computed by the latest base-method
        /// change into their nodes.
        /// </summary>
        private void OpenShutterNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            OpenShutterNode.UpdateDefaultSelected(m_DefaultOpenShutter);
        }

        private void VisLampNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            VisLampNode.UpdateDefaultSelected(m_DefaultUseVisLamp);
        }

        private void UvLampNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            UvLampNode.UpdateDefaultSelected(m_DefaultUseUvLamp);
        }

        /// <summary>
        /// The parent node is selected by default only when the base method uses a channel or the
        /// 3D channel.
        /// </summary>
        private void ParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
        {
            ParentNode.UpdateDefaultSelected(IsAnyChannelUsed);
        }

        private void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e)
        {
            // Only steps whose symbol belongs to one of the known channels are kept.
            var baseMethodChannelSteps = new List<ISymbolStep>(SmartX.PlugIn.BaseMethod.GetAllSymbolSteps()
                .Where(step => m_Channels.Contains(step.Symbol.Parent)));

            m_UsedChannels = GetUsedChannels(baseMethodChannelSteps);

            LampType channelLampTypes = GetLampTypeUsedByChannels(baseMethodChannelSteps);
            var lampType3DChannel = LampType.None;

            if (m_3DChannel != null)
            {
                var baseMethod3DChannelSteps = new List<ISymbolStep>(SmartX.PlugIn.BaseMethod.GetAllSymbolSteps()
                .Where(step => step.Symbol.Parent == m_3DChannel));

                // The 3D channel counts as used only when its steps include an AcqOn symbol. Only
                // then are its wavelengths examined.
                m_Is3DChannelUsed = baseMethod3DChannelSteps.Any(step => step.Symbol.EqualsName("AcqOn"));
                if (m_Is3DChannelUsed)
                {
                    lampType3DChannel = GetLampTypeUsedBy3DChannel(baseMethod3DChannelSteps);
                }
            }
            else
            {
                m_Is3DChannelUsed = false;
            }

            // The lamp flags from the single channels and the 3D channel are OR-ed. For example,
            // Uv (1) | Vis (2) gives 3, which passes both checks below.
            int lampsNeeded = (int)channelLampTypes | (int)lampType3DChannel;

            m_DefaultUseUvLamp = false;
            m_DefaultUseVisLamp = false;
            // The shutter defaults to open whenever the base method changes, regardless of which
            // lamps are needed.
            m_DefaultOpenShutter = true;

            // A lamp defaults to on only when a wavelength needs it and the device has that lamp
            // node.
            if ((lampsNeeded & (int)LampType.Uv) == (int)LampType.Uv)
            {
                // UV
                if (IsUvLampInstalled)
                {
                    m_DefaultUseUvLamp = true;
                }
            }

            if ((lampsNeeded & (int)LampType.Vis) == (int)LampType.Vis)
            {
                // VIS
                if (IsVisLampInstalled)
                {
                    m_DefaultUseVisLamp = true;
                }
            }
        }

        /// <summary>
        /// Relies on m_UsedChannels, which is only assigned once PlugIn_BaseMethodChanged has run.
        /// </summary>
        private bool IsAnyChannelUsed
        {
            get { return m_Is3DChannelUsed || m_UsedChannels.Count > 0; }
        }

        private void CreateChannelComponents()
        {
            // The selector node is created and added even when there are no channels; the
            // acquisition, equilibration and property tasks need at least one channel.
            var settingsId = new SettingsID(DeviceSymbol, "ChannelSelection");
            m_ChannelSelector = new SymbolSelector(Settings, settingsId, Resources.StartupSettingChannelSelection, m_Channels);
            m_ChannelSelector.SettingsNode.HelpText = Resources.StartupSettingsChannelSelectorHelpText;

            ParentNode.Children.Add(m_ChannelSelector.SettingsNode);
            m_ChannelSelector.SettingsNode.OnUpdateValue += ChannelSelectorNode_OnUpdateValue;

            if (m_Channels.Count > 0)
            {
                Tasks.Add(new AcquisitionTask(ParentNode, m_ChannelSelector), Category, StartupScope.StartupAlways);
                Tasks.Add(new EquilibrationTask(SmartX, ParentNode, m_ChannelSelector), Category, StartupScope.StartupAlways);
                var stage = SmartStartupStage.InitDetector.ToString();
                foreach (var description in m_ChannelPropertyDescriptions)
                {
                    // Descriptions with a null or empty property name are skipped, so they get
                    // neither a node nor a task.
                    if (!string.IsNullOrEmpty(description.PropertyName))
                    {
                        var channelPropertySettings = new Components.ChannelPropertySettings(Settings, DeviceSymbol, description.DisplayName, m_ChannelSelector, description.PropertyName);
                        // Channel property nodes become children of the selector node rather than
                        // of the parent node.
                        AddChannelNode(channelPropertySettings.SettingsNode);
                        Tasks.Add(new SimplePropertyTask(channelPropertySettings.SettingsNode, stage), Category, StartupScope.StartupAlways);
                        m_ChannelProperties.Add(description.PropertyName, channelPropertySettings.SettingsNode);
                    }
                }
            }
        }

        private void AddChannelNode(ISmartXSettingsNode node)
        {
            m_ChannelSelector.SettingsNode.Children.Add(node);
        }

        /// <summary>
        /// Forces the selector to the first used channel, which is the lowest one in m_Channels
        /// order, marked as a base-method value. With no used channel the event is left unhandled.
        /// </summary>
        private void ChannelSelectorNode_OnUpdateValue(object sender, SmartXUpdateValueArgs e)
        {
            var firstUsedChannel = m_UsedChannels.FirstOrDefault();
            if (firstUsedChannel != null)
            {
                m_ChannelSelector.SettingsNode.UpdateValue(firstUsedChannel.Name, ValueState.BaseMethod);
                e.Handled = true;
            }
        }

        private void CreateDeviceProperties()
        {
            var stage = SmartStartupStage.InitDetector.ToString();
            foreach (var description in m_DevicePropertyDescriptions)
            {
                if (!string.IsNullOrEmpty(description.PropertyName))
                {
                    // A description gets a node and an InitDetector-stage task only if the device
                    // has a child by that name that is an IProperty.
                    var property = DeviceSymbol.Child(description.PropertyName) as IProperty;
                    if (property != null)
                    {
                        var node = Settings.CreatePropertyNode(property, description.DisplayName);
                        ParentNode.Children.Add(node);
                        Tasks.Add(new SimplePropertyTask(node, stage), Category, StartupScope.StartupAlways);
                        m_DeviceProperties.Add(description.PropertyName, node);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the UV and visible flags in private properties set by the constructor.
        /// </summary>
        internal struct UsedLamps
        {
            public UsedLamps(bool uvLamp, bool visLamp)
                : this()
            {
                UvLamp = uvLamp;
                VisLamp = visLamp;
            }

            private bool UvLamp { get; set; }
            private bool VisLamp { get; set; }
        }

        /// <summary>
        /// Pairs a device or channel symbol name with the label shown for its settings node.
        /// </summary>
        public struct PropertyDescription
        {
            public PropertyDescription(string propertyName, string displayName) : this()
            {
                PropertyName = propertyName;
                DisplayName = displayName;
            }

            public string PropertyName { get; set; }
            public string DisplayName { get; set; }
        }

        /// <summary>
        /// A flag set, so a value can name both lamps at once (Uv | Vis = 3).
        /// </summary>
        [Flags]
        internal enum LampType
        {
            None = 0,
            Uv = 1,
            Vis = 2
        }

        /// <summary>
        /// Uses both the wavelength range and the discrete reference wavelengths and combines the
        /// results. With the default limits, a range from 200 to 600 nm gives Uv (200 &lt; 400) and
        /// Vis (600 &gt; 355).
        /// </summary>
        private LampType GetLampTypeUsedBy3DChannel(IList<ISymbolStep> baseMethod3DChannelSteps)
        {
            var lampType = LampType.None;

            var minWavelength3DChannel = GetMin3DWavelength(baseMethod3DChannelSteps);
            var maxWavelength3DChannel = GetMax3DWavelength(baseMethod3DChannelSteps);
            // The range is used only when both a minimum and a maximum constant value exist.
            if (minWavelength3DChannel.HasValue && maxWavelength3DChannel.HasValue)
            {
                if (minWavelength3DChannel < MaxUvWavelength) lampType |= LampType.Uv;
                if (maxWavelength3DChannel > MinVisWavelength) lampType |= LampType.Vis;
            }

            var waveLengths = GetUsed3DDiscreteWavelengths(baseMethod3DChannelSteps);
            if(waveLengths.Any())
            {
                lampType |= CheckLampsUsedByDiscreteWavelengths(waveLengths);
            }

            return lampType;
        }

        /// <summary>
        /// When channels acquire but none has a constant wavelength or reference wavelength, UV
        /// alone is assumed.
        /// </summary>
        private LampType GetLampTypeUsedByChannels(IList<ISymbolStep> baseMethodChannelSteps)
        {
            if (!m_UsedChannels.Any())
                return LampType.None;

            var discreteWaveLengths = new List<double>(GetUsedDiscreteWavelengths(baseMethodChannelSteps));

            if (discreteWaveLengths.Any())
            {
                return CheckLampsUsedByDiscreteWavelengths(discreteWaveLengths);
            }
            else
            {
                return LampType.Uv;
            }
        }

        /// <summary>
        /// Each wavelength can add flags. With the defaults, 254 nm adds Uv, 500 nm adds Vis, and
        /// 380 nm lies in both bands and adds both. Empty input returns None.
        /// </summary>
        private LampType CheckLampsUsedByDiscreteWavelengths(IEnumerable<double> waveLengths)
        {
            var type = LampType.None;
            if (waveLengths.Any())
            {
                if (waveLengths.Any(val => val > MaxUvWavelength))
                {
                    type |= LampType.Vis;
                }

                if (waveLengths.Any(val => val < MinVisWavelength))
                {
                    type |= LampType.Uv;
                }

                if (waveLengths.Any(val => val >= MinVisWavelength && val <= MaxUvWavelength))
                {
                    type |= LampType.Uv | LampType.Vis;
                }
            }

            return type;
        }
        /// <summary>
        /// Get the wavelengths used by the step list.
        /// </summary>
        /// <returns>List of the used wavelengths.</returns>
        private IEnumerable<double> GetUsedDiscreteWavelengths(IList<ISymbolStep> baseMethodChannelSteps)
        {
            // This is a lazy iterator, so it runs against m_UsedChannels when enumerated; the
            // caller copies it into a list at once. Only constant values are kept.
            foreach (var step in baseMethodChannelSteps
                .Where(step => step.Symbol.EqualsName(SymbolName.Wavelength) && m_UsedChannels.Contains(step.Symbol.Parent)))
            {
                IValueExpression valueExpression = (step as IPropertyStep).ValueExpression;
                double? actValue = valueExpression.ValueAsConstantDouble;
                if (actValue.HasValue)
                    yield return actValue.Value;
            }

            // A reference wavelength whose formatted value is "Off", in any case, is skipped even
            // if it has a numeric constant.
            foreach (var step in baseMethodChannelSteps
                .Where(step => step.Symbol.EqualsName(SymbolName.RefWavelength) && m_UsedChannels.Contains(step.Symbol.Parent)))
            {
                IValueExpression valueExpression = (step as IPropertyStep).ValueExpression;
                double? actValue = valueExpression.ValueAsConstantDouble;
                var actValueString = valueExpression.Format(ExpressionFormatOptions.UseFormat);
                if (actValue.HasValue && !actValueString.Equals("Off", StringComparison.InvariantCultureIgnoreCase))
                    yield return actValue.Value;

            }
        }
        /// <summary>
        /// This yields nothing unless the 3D channel was marked used, and only reference
        /// wavelengths are read here. The range comes from GetMin3DWavelength and
        /// GetMax3DWavelength.
        /// </summary>
        private IEnumerable<double> GetUsed3DDiscreteWavelengths(IList<ISymbolStep> baseMethod3DChannelSteps)
        {
            if (m_Is3DChannelUsed)
            {
                foreach (var step in baseMethod3DChannelSteps
                .Where(step => step.Symbol.EqualsName(SymbolName.RefWavelength)))
                {
                    IValueExpression valueExpression = (step as IPropertyStep).ValueExpression;
                    double? actValue = valueExpression.ValueAsConstantDouble;
                    var actValueString = valueExpression.Format(ExpressionFormatOptions.UseFormat);
                    if (actValue.HasValue && !actValueString.Equals("Off", StringComparison.InvariantCultureIgnoreCase))
                        yield return actValue.Value;
                }
            }
        }

        /// <summary>
        /// Enumerable.Min over nullable doubles ignores nulls and returns null when no step has a
        /// constant value, which makes the range check in GetLampTypeUsedBy3DChannel skip.
        /// </summary>
        private double? GetMin3DWavelength(IList<ISymbolStep> baseMethod3DChannelSteps)
        {
            double? min3DWavelength = baseMethod3DChannelSteps
                .Where(step => step.Symbol.EqualsName(SymbolName.MinWavelength))
                    .Min(step => (step as IPropertyStep).ValueExpression.ValueAsConstantDouble);
            return min3DWavelength;
        }
        /// <summary>
        /// Returns null under the same conditions as GetMin3DWavelength.
        /// </summary>
        private double? GetMax3DWavelength(IList<ISymbolStep> baseMethod3DChannelSteps)
        {
            double? max3DWavelength = baseMethod3DChannelSteps
                .Where(step => step.Symbol.EqualsName(SymbolName.MaxWavelength))
                    .Max(step => (step as IPropertyStep).ValueExpression.ValueAsConstantDouble);
            return max3DWavelength;
        }

        /// <summary>
        /// Gathers each channel with an AcqOn step once, then sorts them into the order of
        /// m_Channels.
        /// </summary>
        private ICollection<ISymbol> GetUsedChannels(IEnumerable<ISymbolStep> allChannelsSteps)
        {
            var list = new List<ISymbol>();
            foreach (var step in allChannelsSteps.Where(step => step.Symbol.EqualsName(SymbolName.AcqOn)))
            {
                var channel = step.Symbol.Parent;
                if (!list.Contains(channel))
                {
                    list.Add(channel);
                }
            }

            list.Sort(ChannelCompare);
            return list;
        }

        /// <summary>
        /// Orders channels by their position in m_Channels. The steps passed in were already
        /// filtered to those channels, so every index is found.
        /// </summary>
        private int ChannelCompare(ISymbol channelA, ISymbol channelB)
        {
            int index1 = m_Channels.IndexOf(channelA);
            int index2 = m_Channels.IndexOf(channelB);

            if (index1 < index2)
                return -1;

            if (index1 > index2)
                return 1;

            return 0;
        }

        /// <summary>
        /// Takes the first LCTrace child that has a BunchWidth child, or null if there is none.
        /// </summary>
        private ISymbol Get3DChannel()
        {
            var channel = DeviceSymbol.ChildrenOfType(SymbolType.LCTrace).FirstOrDefault(symbol => symbol.Child(SymbolName.BunchWidth) != null);
            return channel;
        }

        /// <summary>
        /// Holds the symbol names looked up on the device and channel symbols.
        /// </summary>
        internal static class SymbolName
        {
            public const string Data_Collection_Rate = "Data_Collection_Rate";
            public const string Autozero = "Autozero";
            public const string AutoZero_Done = "AZ_Done";
            public const string Ready = "Ready";
            public const string Shutter = "Shutter";
            public const string UV_Lamp = "UV_Lamp";
            public const string Visible_Lamp = "Visible_Lamp";
            public const string Noise_UpperLimit = "Noise.UpperLimit";
            public const string Drift_UpperLimit = "Drift.UpperLimit";
            public const string Wavelength = "Wavelength";
            public const string RefWavelength = "RefWavelength";
            public const string BunchWidth = "BunchWidth";
            public const string AcqOn = "AcqOn";
            public const string UvLampOnTime = "UVLampOnTime";
            public const string VisLampOnTime = "VISLampOnTime";
            public const string MinWavelength = "MinWavelength";
            public const string MaxWavelength = "MaxWavelength";
        }
    }
}
