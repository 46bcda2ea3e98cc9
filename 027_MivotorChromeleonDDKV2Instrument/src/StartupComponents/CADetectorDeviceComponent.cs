/*
 * Builds the startup-dialog settings and startup tasks for one detector device and keeps track of
 * which of its channels the current base method uses. The constructor stores the device, its
 * channels and the property descriptions, then subscribes to base-method changes and to update
 * requests on the parent settings node. CreateComponents adds general tasks, then a channel
 * selector with per-channel property nodes, then device-level property nodes, registering each
 * node with a task and a lookup dictionary. When the base method changes, the used-channel list is
 * rebuilt, and the selection handlers read that list to pick defaults.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using ISymbol = Mivotor.Chromeleon.DDK.V2.Symbols.Client.ISymbol;
using INumericProperty = Mivotor.Chromeleon.DDK.V2.Symbols.Client.INumericProperty;
using IProperty = Mivotor.Chromeleon.DDK.V2.Symbols.Client.IProperty;
using ISymbolExtensions = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ISymbolExtensions;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	public class CADetectorDeviceComponent : StartupDeviceBase
	{
		#region Public types

		/// <summary>
		/// Holds a device channel property name and a corresponding 
		/// display name for the Startup Dialog.
		/// </summary>
		public struct PropertyDescription
		{
			#region Constructors

			/// <summary>
			/// Chaining to this() zero-initializes the struct so the auto-properties may be
			/// assigned inside the constructor.
			/// </summary>
			public PropertyDescription(string propertyName, string displayName) : this()
			{
				PropertyName = propertyName;
				DisplayName = displayName;
			}

			#endregion

			#region Public properties

			public string PropertyName { get; set; }
			public string DisplayName { get; set; }
			#endregion
		}

		#endregion

		#region SymbolNames

		internal static class SymbolName
		{
			public const string DataCollectionRate = "Data_Collection_Rate";
			public const string Autozero = "Autozero";
			public const string Ready = "Ready";
			public const string NoiseUpperLimit = "Noise.UpperLimit";
			public const string DriftUpperLimit = "Drift.UpperLimit";
			public const string AcqOn = "AcqOn";
			public const string GasState = "GasState";
		}

		#endregion

		#region Private members

		/// <summary>
		/// Every task this component adds is filed under this category.
		/// </summary>
		private const DeviceCategory Category = DeviceCategory.CaDetector;

		private SymbolSelector m_ChannelSelector;
		private readonly List<PropertyDescription> m_ChannelPropertyDescriptions;
		private readonly List<PropertyDescription> m_DevicePropertyDescriptions;
		/// <summary>
		/// Channel order here defines the sort order of used channels in ChannelCompare.
		/// </summary>
		private readonly List<ISymbol> m_Channels;
		private readonly Dictionary<string, ISmartXPropertyNode> m_ChannelProperties = new Dictionary<string, ISmartXPropertyNode>();
		private readonly Dictionary<string, ISmartXPropertyNode> m_DeviceProperties = new Dictionary<string, ISmartXPropertyNode>();
		/// <summary>
		/// Set only by PlugIn_BaseMethodChanged; both selection handlers read it.
		/// </summary>
		private ICollection<ISymbol> m_UsedChannels;

		#endregion

		#region Private properties

		private ISymbol DeviceSymbol { get; set; }
		private ISmartXSettingsNode ParentNode { get; set; }
	
		#endregion

		#region Constructors

		public CADetectorDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentSettingsNode,
			IEnumerable<ISymbol> channels, IEnumerable<PropertyDescription> channelProperties, IEnumerable<PropertyDescription> deviceProperties)
			: base(startup)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}
			if (parentSettingsNode == null)
			{
				throw new ArgumentNullException("parentSettingsNode");
			}
			if (channels == null)
			{
				throw new ArgumentNullException("channels");
			}
			if (channelProperties == null)
			{
				throw new ArgumentNullException("channelProperties");
			}
			if (deviceProperties == null)
			{
				throw new ArgumentNullException("deviceProperties");
			}

			DeviceSymbol = deviceSymbol;
			ParentNode = parentSettingsNode;
			// Null when the device has no GasState child or when that child is not a numeric
			// property; CreateGeneralComponents adds the gas task only when it is non-null.
			GasState = DeviceSymbol.Child("GasState") as INumericProperty;

			// The arguments are copied into new lists, so later changes to the caller's sequences
			// do not reach this component.
			m_ChannelPropertyDescriptions = new List<PropertyDescription>(channelProperties);
			m_DevicePropertyDescriptions = new List<PropertyDescription>(deviceProperties);
			m_Channels = new List<ISymbol>(channels);
			startup.PlugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;
			ParentNode.OnUpdateSelected += ParentNode_OnUpdateSelected;
		}

		#endregion

		#region StartupDeviceBase

		/// <summary>
		/// General tasks come first, then the channel selector with its child nodes, then device
		/// properties, which are added to the parent node after the selector.
		/// </summary>
		public override void CreateComponents()
		{
			CreateGeneralComponents();
			CreateChannelComponents();
			CreateDeviceProperties();
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets the node for the specified channel property, or null if not found.
		/// </summary>
		///
		/// <param name="propertyName">
		/// The name of a channel property.
		/// </param>
		public ISmartXPropertyNode GetChannelSettingsNode(string propertyName)
		{
			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}

			ISmartXPropertyNode node;
			// A missing name leaves node at its default null, which is returned.
			m_ChannelProperties.TryGetValue(propertyName, out node);
			return node;
		}

		/// <summary>
		/// Gets the node for the specified device property, or null if not found.
		/// </summary>
		///
		/// <param name="propertyName">
		/// The name of a device property.
		/// </param>
		public ISmartXPropertyNode GetDeviceSettingsNode(string propertyName)
		{
			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}

			ISmartXPropertyNode node;
			m_DeviceProperties.TryGetValue(propertyName, out node);
			return node;
		}

		//swith on gas task
		private INumericProperty GasState { get; set; }

		#endregion

		#region Methods

		private void CreateGeneralComponents()
		{
			if (DeviceWakeUpTask.CanUseTask(DeviceSymbol))
			{
				Tasks.Add(new DeviceWakeUpTask(DeviceSymbol, ParentNode), Category,
					StartupScope.WakeUp | StartupScope.SystemStart | StartupScope.SystemRecondition);
			}
			// The lambda reads ParentNode.CanCreateSteps each time it is invoked rather than
			// capturing its value now. The task spans PrePurge to Purge with a five-minute time.
			Tasks.Add(new StageDelayTask(() => ParentNode.CanCreateSteps, SmartStartupStage.PrePurge, SmartStartupStage.Purge, MethodTime.FromMinutes(5.0)), Category, StartupScope.StartupAlways);

			//add switch on gas task for detectors where it is defined
			if (GasState != null)
				((ISmartXTaskCollection)Tasks).Add(new SwitchOnGasTask(GasState), Category);
		}

		private void ParentNode_OnUpdateSelected(object sender, SmartXUpdateValueArgs e)
		{
			// The parent node's default selection follows whether the base method acquires on any
			// channel of this detector.
			ParentNode.UpdateDefaultSelected(IsAnyChannelUsed);
		}

		private void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e)
		{
			// Keeps only steps whose symbol sits directly under one of this detector's channels.
			var steps = new List<ISymbolStep>(SmartX.PlugIn.BaseMethod.GetAllSymbolSteps().Where(step => m_Channels.Contains(step.Symbol.Parent)));

			m_UsedChannels = GetUsedChannels(steps);
		}

		private bool IsAnyChannelUsed
		{
			get { return m_UsedChannels.Count > 0; }
		}

		private void CreateChannelComponents()
		{
			var id = new SettingsID(DeviceSymbol, "ChannelSelection");
			// The selector is added even with no channels, but the acquisition, equilibration and
			// per-channel property tasks below are created only when there is at least one
			// channel.
			m_ChannelSelector = new SymbolSelector(Settings, id, Resources.StartupSettingChannelSelection, m_Channels);
			m_ChannelSelector.SettingsNode.HelpText = Resources.StartupSettingsChannelSelectorHelpText;
			ParentNode.Children.Add(m_ChannelSelector.SettingsNode);

			m_ChannelSelector.SettingsNode.OnUpdateValue += ChannelSelectorNode_OnUpdateValue;

			if (m_Channels.Count > 0)
			{
				this.Tasks.Add(new AcquisitionTask(ParentNode, m_ChannelSelector), Category, StartupScope.StartupAlways);
				this.Tasks.Add(new EquilibrationTask(SmartX, ParentNode, m_ChannelSelector), Category, StartupScope.StartupAlways);

				string stage = SmartStartupStage.InitDetector.ToString();

				foreach (var pd in m_ChannelPropertyDescriptions)
				{
					// Descriptions with a null or empty property name are skipped; a repeated name
					// makes the dictionary Add below throw ArgumentException.
					if (!string.IsNullOrEmpty(pd.PropertyName))
					{
						var node = new ChannelPropertySettings(Settings, DeviceSymbol, pd.DisplayName, m_ChannelSelector, pd.PropertyName);
						AddChannelNode(node.SettingsNode);
						Tasks.Add(new SimplePropertyTask(node.SettingsNode, stage), Category, StartupScope.StartupAlways);
						m_ChannelProperties.Add(pd.PropertyName, node.SettingsNode);
					}
				}
			}
		}

		private void AddChannelNode(ISmartXSettingsNode node)
		{
			m_ChannelSelector.SettingsNode.Children.Add(node);
		}

		/// <summary>
		/// When the channel selector is updated, set the default value to the first used channel.
		/// </summary>
		private void ChannelSelectorNode_OnUpdateValue(object sender, SmartXUpdateValueArgs e)
		{
			if (m_UsedChannels.FirstOrDefault() != null)
			{
				// Picks the first used channel in m_Channels order. Marking the event handled
				// happens only here, so with no used channel the update is left to other handling.
				m_ChannelSelector.SettingsNode.UpdateValue(m_UsedChannels.First().Name, ValueState.BaseMethod);
				e.Handled = true;
			}
		}

		private void CreateDeviceProperties()
		{
			string stage = SmartStartupStage.InitDetector.ToString();

			foreach (var pd in m_DevicePropertyDescriptions)
			{
				if (!string.IsNullOrEmpty(pd.PropertyName))
				{
					var symbol = DeviceSymbol.Child(pd.PropertyName) as IProperty;
					// Names that are not found, or not IProperty children of the device, are
					// skipped without error.
					if (symbol != null)
					{
						var node = Settings.CreatePropertyNode(symbol, pd.DisplayName, null);
						ParentNode.Children.Add(node);
						Tasks.Add(new SimplePropertyTask(node, stage), Category, StartupScope.StartupAlways);
						m_DeviceProperties.Add(pd.PropertyName, node);
					}
				}
			}
		}

		private ICollection<ISymbol> GetUsedChannels(IEnumerable<ISymbolStep> allChannelsSteps)
		{
			var usedChannels = new List<ISymbol>();

			// Only steps on a symbol named AcqOn count, and each parent channel is added once
			// however many such steps it has.
			foreach (var step in allChannelsSteps.Where(step => ISymbolExtensions.EqualsName(step.Symbol, "AcqOn")))
			{
				ISymbol channel = step.Symbol.Parent;
				if (!usedChannels.Contains(channel))
				{
					usedChannels.Add(channel);
				}
			}
			usedChannels.Sort(ChannelCompare);
			return usedChannels;
		}

		private int ChannelCompare(ISymbol channelA, ISymbol channelB)
		{
			// Example with m_Channels [A, B, C] and used channels found as C then A: indices 2 and
			// 0 sort them to [A, C]. A channel absent from m_Channels gets index -1 and sorts
			// before all others.
			int indexA = m_Channels.IndexOf(channelA);
			int indexB = m_Channels.IndexOf(channelB);

			if (indexA < indexB) return -1;
			if (indexA > indexB) return 1;
			return 0;
		}
		#endregion
	}
}
