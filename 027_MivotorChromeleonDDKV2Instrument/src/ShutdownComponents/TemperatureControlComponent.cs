/*
 * Adds temperature control for one device to a shutdown or standby method. It builds a selectable
 * category node keyed by the TempCtrl property, holding a property node for the Temperature
 * struct's Nominal member. It adds a TempOnOffTask driven by the category's Active and Selected
 * state, and a SimplePropertyTask that applies the nominal value at the InitialSettings stage. One
 * constructor finds the Temperature struct and TempCtrl on the device symbol and the other takes
 * them directly; both end in Construct, which reads Nominal and the optional limits and then
 * builds nodes and tasks. Checking the nominal value against limits cached from the base method is
 * wired only when CheckAgainstLimits is true.
 */
using System;

using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public class TemperatureControlComponent : ShutdownComponentBase
    {
        public ISmartXCategoryNode TempCtrlNode { get; private set; }
        public ISmartXPropertyNode TempNominalNode { get; private set; }
        public INumericProperty NominalTemperature { get; private set; }
        /// <summary>
        /// Gates the limit-validation wiring in CreateComponents, which runs from the constructor
        /// while this is still false.
        /// </summary>
        private bool CheckAgainstLimits = false;
        private ISmartXSettingsNode m_ParentNode;
        private bool m_DefaultSelected;
        private DeviceCategory m_Category;
        private INumericSymbolValue m_TempNominalSymbolValue;
        private INumericProperty m_UpperLimit;
        private INumericProperty m_LowerLimit;
        private INumericProperty m_TempCtrl;
        /// <summary>
        /// Null until a base method change supplies them; a null bound is not checked.
        /// </summary>
        private double? CurrentLowerLimit, CurrentUpperLimit;

        public TemperatureControlComponent(ISmartX smartX,
                                           ISymbol deviceSymbol,
                                           ISmartXSettingsNode parentNode,
                                           DeviceCategory category,
                                           bool defaultSelected)
            : base(smartX)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            m_ParentNode = parentNode;
            m_DefaultSelected = defaultSelected;
            m_Category = category;

            // "Temperature" must be an IStruct, and a missing or differently typed child throws
            // ArgumentException.
            IStruct temperatureStruct = deviceSymbol.Child("Temperature") as IStruct;
            if (temperatureStruct == null)
                throw new ArgumentException("Device doesn't have a temperature struct.", "deviceSymbol");
            m_TempCtrl = deviceSymbol.Child("TempCtrl") as INumericProperty;
            if (m_TempCtrl == null)
                throw new ArgumentException("Device doesn't have a numeric TempCtrl property.", "deviceSymbol");
            Construct(temperatureStruct);
        }

        public TemperatureControlComponent(ISmartX smartX,
                                           INumericProperty tempControlProperty,
                                           IStruct temperatureStruct,
                                           ISmartXSettingsNode parentNode,
                                           DeviceCategory category,
                                           bool defaultSelected)
            : base(smartX)
        {
            if (temperatureStruct == null)
                throw new ArgumentNullException("temperatureStruct");
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");
            if (tempControlProperty == null)
                throw new ArgumentNullException("tempControlProperty");
            m_ParentNode = parentNode;
            m_DefaultSelected = defaultSelected;
            m_Category = category;
            m_TempCtrl = tempControlProperty;
            Construct(temperatureStruct);
        }

        private void Construct(IStruct temperatureStruct)
        {
            // Nominal is required, but UpperLimit and LowerLimit may be absent and stay null.
            this.NominalTemperature = temperatureStruct.Child("Nominal") as INumericProperty;
            if (NominalTemperature == null)
                throw new ArgumentException("Temperature struct doesn't have a Nominal member.", "temperatureStruct");
            m_UpperLimit = temperatureStruct.Child("UpperLimit") as INumericProperty;
            m_LowerLimit = temperatureStruct.Child("LowerLimit") as INumericProperty;

            CreateComponents();
        }

        /// <summary>
        /// Caches the last valid limit values of the new base method, so later validation compares
        /// against the method being edited.
        /// </summary>
        private void PlugIn_BaseMethodChanged(object sender, SmartXMethodChangedArgs e)
        {
            if (m_LowerLimit != null)
                CurrentLowerLimit = e.Method.GetLastValidPropertyValue(m_LowerLimit);
            if (m_UpperLimit != null)
                CurrentUpperLimit = e.Method.GetLastValidPropertyValue(m_UpperLimit);
        }

        private void CreateComponents()
        {
            // The category's settings ID comes from the TempCtrl property.
            var settingsId = new SettingsID(m_TempCtrl);
            this.TempCtrlNode = this.Settings.CreateCategoryNode(settingsId,
                                                                 Resources.TemperatureControl);
            // The default selection is the constructor's defaultSelected argument.
            this.TempCtrlNode.SetSelectable(m_DefaultSelected);
            m_ParentNode.Children.Add(this.TempCtrlNode);

            this.TempNominalNode = this.Settings.CreatePropertyNode(this.NominalTemperature,
                                                                    Resources.TemperatureNominal);
            TempCtrlNode.Children.Add(this.TempNominalNode);
            // An 'as' cast, so this is null if the node's value is not numeric.
            m_TempNominalSymbolValue = this.TempNominalNode.Value as INumericSymbolValue;
            // Wiring needs at least one limit property, yet CheckConstraints does nothing unless
            // both exist.
            if (CheckAgainstLimits &&
                (m_UpperLimit != null || m_LowerLimit != null))
            {
                this.SmartX.PlugIn.BaseMethodChanged += PlugIn_BaseMethodChanged;
                m_TempNominalSymbolValue.OnValidation += NominalValue_OnValidation;
            }

            // Both lambdas read the category state each time the task evaluates them.
            this.Tasks.Add(
                new TempOnOffTask(() => this.TempCtrlNode.Active,
                                  () => this.TempCtrlNode.Selected,
                                  m_TempCtrl),
                m_Category);

            Tasks.Add(
                new SimplePropertyTask(this.TempNominalNode, SmartShutdownStage.InitialSettings.ToString()),
                m_Category);
        }

        private void NominalValue_OnValidation(object sender, ValidationEventArgs e)
        {
            CheckConstraints();
        }
        
        /// <summary>
        /// Clears any earlier error, skips values that already failed validation or are empty, then
        /// tests the lower bound before the upper one and sets at most one error. For example, with
        /// limits 4 and 40, a nominal of 45 gets NominalValueOutOfLimits and a nominal of 20 ends
        /// with no error.
        /// </summary>
        internal void CheckConstraints()
        {
            if (m_UpperLimit == null || m_LowerLimit == null)
                return;

            // Resetting first removes a stale error once the value returns inside the limits.
            m_TempNominalSymbolValue.ConstraintError.ResetError();
            if (m_TempNominalSymbolValue.ValidationState.Failed || !m_TempNominalSymbolValue.Value.HasValue)
                return;

            var nominal = m_TempNominalSymbolValue.Value.Value;
            if (CurrentLowerLimit.HasValue && nominal < CurrentLowerLimit.Value)
            {
                m_TempNominalSymbolValue.ConstraintError.SetError(Resources.NominalValueOutOfLimits);
                return;
            }
            if (CurrentUpperLimit.HasValue && nominal > CurrentUpperLimit.Value)
            {
                m_TempNominalSymbolValue.ConstraintError.SetError(Resources.NominalValueOutOfLimits);
                return;
            }
        }
    }
}
