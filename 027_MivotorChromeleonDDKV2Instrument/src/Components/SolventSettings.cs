using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components
{
    /// <summary>
    /// Keeps solvent concentrations at 100 %. Writable solvents the user did not edit take base
    /// method values, clipped so the total never exceeds 100, and the read-only solvent takes the
    /// remainder.
    /// </summary>
    public abstract class SolventSettings
    {
        protected SolventSettings(ISmartX smartX, ISymbol deviceSymbol, string settingsIdPrefix)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (smartX == null)
                throw new ArgumentNullException("smartX");

            DeviceSymbol = deviceSymbol;
            m_SmartX = smartX;

            // Descriptions and nodes must exist before Init, which sorts them and sizes the value
            // arrays by their count.
            CreateGenericSolventDescriptions(deviceSymbol, settingsIdPrefix);
            Init();
        }

        private void Init()
        {
            // m_ReadValues and m_AutomaticValues are indexed by position in this sorted list, so
            // the list must not be reordered after Init.
            m_SolventDescriptions.Sort(SolventDescription.Compare);
            foreach (var description in m_SolventDescriptions)
            {
                description.SettingsNode.Value.PropertyChanged += OnWritableValuePropertyChanged;
                description.SettingsNode.OnUpdateValue += OnWritableNodeUpdateValue;
            }
            if (m_ReadOnlySolvent != null && m_ReadOnlySolvent.SettingsNode != null)
            {
                m_ReadOnlySolvent.SettingsNode.OnUpdateValue += OnReadOnlyNodeUpdateValue;
            }

            m_ReadValues = new double?[m_SolventDescriptions.Count];
            m_AutomaticValues = new double[m_SolventDescriptions.Count];

            m_SmartX.PlugIn.BaseMethodChanged += OnBaseMethodChanged;

            // HeadCount must be set before CreateConstraintChecker, which branches on it.
            HeadCount = MethodSolventValueHelper.GetPumpHeadCount(DeviceSymbol);
            CreateConstraintChecker();
        }

        /// <summary>
        /// Creates a list of generic solvent descriptions based on
        /// the data from the underlying ISymbol object
        /// </summary>
        private void CreateGenericSolventDescriptions(ISymbol deviceSymbol, string prefix)
        {
            // Only writable solvents go into this list. The read-only solvent is kept apart in
            // m_ReadOnlySolvent.
            m_SolventDescriptions.AddRange(SolventDescription.CreateDescriptionsFromDevice(deviceSymbol, true));
            foreach (SolventDescription description in m_SolventDescriptions)
            {
                description.SettingsNode = m_SmartX.Settings.CreateParameterNode(
                    CreateSettingsId(deviceSymbol, description, prefix),
                    MethodSolventValueHelper.GetSolventDisplayName(m_SmartX, description.Symbol),
                    description.SolventProperty.DataType,
                    0.0);
            }

            m_ReadOnlySolvent = SolventDescription.CreateReadyOnlyDescriptionFromDevice(DeviceSymbol);

            m_ReadOnlySolvent.SettingsNode = m_SmartX.Settings.CreateParameterNode(
                CreateSettingsId(deviceSymbol, m_ReadOnlySolvent, prefix),
                MethodSolventValueHelper.GetSolventDisplayName(m_SmartX, m_ReadOnlySolvent.Symbol),
                m_ReadOnlySolvent.SolventProperty.DataType,
                0.0
                );
            // Display only. User edits are reverted in OnReadOnlyNodeUpdateValue.
            m_ReadOnlySolvent.SettingsNode.IsReadyOnly = true;
        }

        private SettingsID CreateSettingsId(ISymbol deviceSymbol, SolventDescription desc, string prefix)
        {
            // Without a prefix the id comes from the solvent property. With one it is device plus
            // prefix and symbol name, e.g. prefix "P" and name "S1" give "PS1".
            if (string.IsNullOrEmpty(prefix))
                return new SettingsID(desc.SolventProperty);
            else
                return new SettingsID(deviceSymbol, string.Format("{0}{1}", prefix, desc.Symbol.Name));
        }

        private void UpdateDisplayNames()
        {
            foreach (var description in SolventDescriptions)
            {
                description.SettingsNode.DisplayName = MethodSolventValueHelper.GetSolventDisplayName(m_SmartX, description.Symbol);
            }
        }

        /// <summary>
        /// Creates the constraint checker which checks whether the user modified solvent values are correct.
        /// </summary>
        private void CreateConstraintChecker()
        {
            // Only writable solvents are summed against 100.0. The read-only solvent is excluded
            // because it takes the remainder.
            MultiConstraintChecker compositeConstraintChecker = new MultiConstraintChecker(GetSolventSymbolValues());
            compositeConstraintChecker.SetConstraint(
                MultiConstraintChecker.SumIsLowerThanConstant(100.0),
                Resources.SolventSumOutOfRange);

            // With more than one pump head, a per-head check is chained after the sum check,
            // linked in both directions.
            if (HeadCount > 1)
            {
                PumpHeadConstraintChecker pumpHeadConstraintChecker = new PumpHeadConstraintChecker(
                    m_SolventDescriptions, m_ReadOnlySolvent.Symbol, MethodSolventValueHelper.PumpHeadOfSolvent);
                compositeConstraintChecker.NextConstraintChecker = pumpHeadConstraintChecker;
                pumpHeadConstraintChecker.PreviousConstraintChecker = compositeConstraintChecker;
            }
        }

        /// <summary>
        /// Returns each head once, in the order first seen, for solvents above zero. Head 0 is
        /// appended when the sum is below 100, e.g. 60 % on head 1 gives [1, 0].
        /// </summary>
        public IList<int> GetUsedPumpHeads()
        {
            List<int> usedPumpHeads = new List<int>();

            double sum = 0;
            foreach (SolventDescription desc in m_SolventDescriptions)
            {
                if (desc.SettingsNode != null)
                {
                    if (desc.SettingsNode.ValueAsDouble.HasValue)
                    {
                        if (desc.SettingsNode.ValueAsDouble.Value > 0)
                        {
                            int pumpHead = MethodSolventValueHelper.PumpHeadOfSolvent(desc.Symbol);
                            if (!usedPumpHeads.Contains(pumpHead))
                                usedPumpHeads.Add(pumpHead);

                            sum += desc.SettingsNode.ValueAsDouble.Value;
                        }
                    }
                }
            }

            // Depending on the solvent concentration in percent:
            // If the value is 100 percent: All solvents must have a non zero value. If not the additional solvent must be added automatically.
            // If the value is less than 100 percent: The rest must be filled with the additional read only solvent.
            // The read only solvent is always from pump head 0 (hardcoded in device)
            if (sum < 100.0 && !usedPumpHeads.Contains(0))
                usedPumpHeads.Add(0);

            return usedPumpHeads;
        }

        /// <summary>
        /// Gets all used solvent symbols independent from pump head.
        /// </summary>
        public IEnumerable<IStruct> GetUsedSolvents()
        {
            // Yields writable solvents above zero in sorted order, then the read-only solvent if
            // they sum below 100, e.g. 70 and 20 yield both plus the read-only one at 10 %.
            double sum = 0;
            foreach (SolventDescription desc in m_SolventDescriptions)
            {
                if (desc.SettingsNode.ValueAsDouble.HasValue)
                {
                    if (desc.SettingsNode.ValueAsDouble.Value > 0)
                    {
                        sum += desc.SettingsNode.ValueAsDouble.Value;
                        yield return desc.Symbol;
                    }
                }
            }
            if (sum < 100)
                yield return m_ReadOnlySolvent.Symbol;
        }

        public int HeadCount { get; private set; }

        public ISymbol DeviceSymbol { get; private set; }

        /// <summary>
        /// Adds the settings nodes managed by this instance to the settings tab node.
        /// </summary>
        /// <param name="parentNode">parent settings node to which all nodes are added</param>
        public virtual void AddSettingsNodesToParent(ISmartXSettingsNode parentNode)
        {
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            if (m_ReadOnlySolvent != null)
                parentNode.Children.Add(m_ReadOnlySolvent.SettingsNode);
            foreach (SolventDescription desc in m_SolventDescriptions)
                parentNode.Children.Add(desc.SettingsNode);
        }

        public IList<SolventDescription> SolventDescriptions
        {
            get { return m_SolventDescriptions; }
        }

        #region event handling

        private void OnBaseMethodChanged(object sender, SmartXMethodChangedArgs e)
        {
            // Clearing every slot first ensures a solvent absent from the new method reads as null
            // instead of keeping the previous method's value.
            for (int i = 0; i < m_ReadValues.Length; i++)
            {
                m_ReadValues[i] = null;
            }

            ReadValuesFromBaseMethod(m_ReadValues, e.Method);
            UpdateAutomaticValues();
            UpdateDisplayNames();
        }

        /// <summary>
        /// Called if read only solvent is modified by the user.
        /// </summary>
        private void OnReadOnlyNodeUpdateValue(object sender, SmartXUpdateValueArgs e)
        {
            // revert modification in SmartX tab
            UpdateReadOnlyNode();
            // Handled keeps the framework from applying the user's value after the revert.
            e.Handled = true;
        }

        /// <summary>
        /// Called if one of the writable solvent values is modified by the user.
        /// </summary>
        private void OnWritableNodeUpdateValue(object sender, SmartXUpdateValueArgs e)
        {
            // The sender is matched by reference against each writable node. An unknown sender is
            // ignored.
            int index = m_SolventDescriptions.FindIndex(desc => desc.SettingsNode == sender);
            if (index < 0)
                return;

            // Revert the modified value
            ((ISmartXValueNode)sender).UpdateValue(m_AutomaticValues[index], ValueState.BaseMethod);
            e.Handled = true;
        }

        /// <summary>
        /// Automatic values needs to be updated if the user modifies
        /// a values which is not set to Auto.
        /// </summary>
        private void OnWritableValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value matter. Other property notifications are ignored.
            if (e.PropertyName != "Value")
                return;

            // Precondition: the sender is the Value object of one of the writable nodes.
            SolventDescription description = m_SolventDescriptions.Find(desc => desc.SettingsNode.Value == sender);
            ISmartXValueNode node = description.SettingsNode;

            // User-edited nodes keep their values. All other writable nodes get fresh automatic
            // values, and the read-only node gets the remainder.
            if (node.ValueModifiedByUser)
            {
                UpdateAutomaticValues();
                for (int index = 0; index < m_SolventDescriptions.Count; index++)
                {
                    ISmartXValueNode n = m_SolventDescriptions[index].SettingsNode;
                    if (!n.ValueModifiedByUser)
                        n.UpdateValue(m_AutomaticValues[index], ValueState.BaseMethod);
                }
                UpdateReadOnlyNode();
            }
        }

        #endregion

        /// <summary>
        /// Updates the value of the solvent setting node  which is not editable by the customer.
        /// The missing concentration will be set automatically.
        /// </summary>
        private void UpdateReadOnlyNode()
        {
            if (m_ReadOnlySolvent != null && m_ReadOnlySolvent.SettingsNode != null)
                m_ReadOnlySolvent.SettingsNode.UpdateValue(m_ReadOnlyValue, ValueState.BaseMethod);
        }

        /// <summary>
        /// Example: the user sets A=30, and B and C read 50 and 40. B gets 50 (sum 80), C is
        /// clipped to 20 (sum 100), and the read-only solvent gets 0.
        /// </summary>
        private void UpdateAutomaticValues()
        {
            // Sum of all the values which have been modified by the user
            double sum = m_SolventDescriptions.Where(desc => HasValidUserModifiedValue(desc)).Select(desc => desc.SettingsNode.ValueAsDouble.Value).Sum();

            m_AutomaticValues.Initialize();
            for (int i = 0; i < m_SolventDescriptions.Count; ++i)
            {
                if (m_SolventDescriptions[i].SettingsNode.ValueModifiedByUser)
                {
                    continue;
                }
                double? read = m_ReadValues[i];
                // Filling runs in name order, so earlier solvents win when clipping. If user
                // values alone exceed 100, every automatic value is 0.
                if (sum > 100 || !read.HasValue)
                    m_AutomaticValues[i] = 0;
                else if (sum + read.Value > 100)
                {
                    m_AutomaticValues[i] = 100 - sum;
                    sum = 100;
                }
                else
                {
                    m_AutomaticValues[i] = read.Value;
                    sum += read.Value;
                }
            }

            // The remainder is never negative: user values above 100 give 0.
            m_ReadOnlyValue = sum >= 100 ? 0.0 : 100 - sum;
        }

        /// <summary>
        /// Determines if the specified SolventDescription defines a valid user modified solvent value of all solvent properties.
        /// </summary>
        /// <returns>true if valid concentration value has been set by user, otherwise false</returns>
        private static bool HasValidUserModifiedValue(SolventDescription desc)
        {
            // User-edited nodes without a number do not count toward the user sum.
            return desc.SettingsNode.ValueModifiedByUser && desc.SettingsNode.ValueAsDouble.HasValue;
        }

        /// <summary>
        /// Gets all managed settings nodes.
        /// </summary>
        private IEnumerable<INumericSymbolValue> GetSolventSymbolValues()
        {
            foreach (SolventDescription desc in m_SolventDescriptions)
            {
                // One entry per writable solvent, in sorted order. `as` gives null if a value is
                // not numeric.
                yield return desc.SettingsNode.Value as INumericSymbolValue;
            }
        }

        #region abstract methods

        /// <summary>
        /// Derived classes are required to implement this method.
        /// A new value can be read from the instrument method for every
        /// solvent property.
        /// </summary>
        /// <param name="readValues">all read values based on the solvent property index</param>
        /// <param name="method">method were the values are read from</param>
        protected abstract void ReadValuesFromBaseMethod(double?[] readValues, IBaseMethod method);

        #endregion

        private List<SolventDescription> m_SolventDescriptions = new List<SolventDescription>();
        /// <summary>
        /// Values read from the base method; one value per solvent
        /// </summary>
        private double?[] m_ReadValues;

        private double[] m_AutomaticValues;

        private ISmartX m_SmartX;

        private SolventDescription m_ReadOnlySolvent;
        private double m_ReadOnlyValue;
    }
}
