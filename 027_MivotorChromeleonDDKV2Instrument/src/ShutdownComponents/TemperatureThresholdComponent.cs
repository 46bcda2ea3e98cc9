/*
 * Adds an optional temperature threshold to a shutdown or standby method for one device. It
 * creates a selectable category holding a threshold property node whose default is 40 clipped to
 * the temperature property's range. It adds a TemperatureThresholdTask that reads that node. A
 * warning text is built once, with the limit of 50 formatted in the property's units, and it is
 * shown both when the threshold exceeds 50 and when the category is active but not selected. When
 * a nominal temperature node is supplied, a further checker links it to the threshold node and
 * reports a final-flow temperature conflict. The constructor creates settings before the checkers
 * and the task, because both use TempThresholdNode.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Properties;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public class TemperatureThresholdComponent : ShutdownComponentBase
    {       
        private ISymbol DeviceSymbol { get; set; }
        private ISmartXSettingsNode ParentNode { get; set; }

        private ISmartXValueNode TempNominalNode { get; set; }
        private INumericProperty TempValueProperty { get; set; }

        /// <summary>
        /// Default threshold before clipping to the property's range.
        /// </summary>
        private const double DefaultTempThreshold = 40.0;
        /// <summary>
        /// Threshold values above this give a warning, not an error.
        /// </summary>
        private const double TempThresholdWarningLimit = 50.0;
        private double m_DefaultTempThreshold;
        private string m_TempThresholdWarningLimitText;

        public TemperatureThresholdComponent(ISmartX smartX,
                                             ISymbol deviceSymbol,
                                             ISmartXSettingsNode parentNode,
                                             ISmartXValueNode tempNominalNode,
                                             INumericProperty temperatureProperty)
                : base(smartX)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");
            if (temperatureProperty == null)
                throw new ArgumentNullException("temperatureProperty");

            // Clipping keeps the default inside the property range; for example, a range maximum
            // of 30 would turn 40 into 30.
            m_DefaultTempThreshold = TypeHelper.ClipValueToRange(temperatureProperty.ValueType, DefaultTempThreshold);
            this.TempValueProperty = temperatureProperty;

            this.DeviceSymbol = deviceSymbol;
            this.ParentNode = parentNode;
            this.TempNominalNode = tempNominalNode;

            NumericFormatInfo formatInfo = new DDK.V2.Symbols.NumericFormatInfo();
            formatInfo.UseUnits = true;
            // An 'as' cast followed by a call, so a value type that is not ITypeNumeric throws
            // NullReferenceException here.
            string temp = (TempValueProperty.ValueType as ITypeNumeric).ToString( TempThresholdWarningLimit, formatInfo);
            m_TempThresholdWarningLimitText = string.Format(Resources.ShutdownThresholdTempWarning, temp);
            this.CreateSettings();
            this.CreateConstraintCheckers();
            this.CreateTasks();   
        }

        public ISmartXCategoryNode CategoryNode { get; private set; }
        public ISmartXPropertyNode TempThresholdNode { get; private set; }

        private void CreateSettings()
        {
            var settingsId = new SettingsID(DeviceSymbol, "UseTemperatureThreshold");
            CategoryNode = Settings.CreateCategoryNode(settingsId, Resources.ShutdownCategoryTemperatureThreshold);
            CategoryNode.HelpText = Resources.ShutdownCategoryTemperatureThresholdHelpText;
            CategoryNode.IsAdvancedSetting = false;
            CategoryNode.SetSelectable(true);
            CategoryNode.EnableErrorHandling();
            ParentNode.Children.Add(CategoryNode);

            // Sets the warning for the initial state; the handlers below keep it current
            // afterwards.
            this.UpdateThresholdDisabledWarning();
            CategoryNode.ActiveChanged += new EventHandler(CategoryNode_ActiveChanged);
            CategoryNode.SelectedChanged += new EventHandler(CategoryNode_SelectedChanged);

            settingsId = new SettingsID(DeviceSymbol, "ThresholdTemperature");
            TempThresholdNode = Settings.CreatePropertyNode(settingsId, TempValueProperty,Resources.ShutdownTemperatureThreshold, m_DefaultTempThreshold);
            TempThresholdNode.HelpText = Resources.ShutdownTemperatureThresholdHelpText;
            // This node's value is set with UseMethodValue turned off.
            TempThresholdNode.UseMethodValue = false;
            CategoryNode.Children.Add(TempThresholdNode);
        }

        void CategoryNode_SelectedChanged(object sender, EventArgs e)
        {
            this.UpdateThresholdDisabledWarning();
        }

        void CategoryNode_ActiveChanged(object sender, EventArgs e)
        {
            this.UpdateThresholdDisabledWarning();
        }

        private void UpdateThresholdDisabledWarning()
        {
            // Warns only when the category is active but unselected; every other combination
            // clears the category error.
            if (CategoryNode.Active && !CategoryNode.Selected)
            {
                CategoryNode.Error.SetError(m_TempThresholdWarningLimitText, ConstraintErrorSeverity.Warning);
            }
            else
            {
                CategoryNode.Error.ResetError();
            }
        }
        private void CreateConstraintCheckers()
        {
            // Checkers are added in order, so a nominal conflict comes before the high-threshold
            // warning.
            PriorityConstraintChecker priorityChecker = new PriorityConstraintChecker();

            ValueConstraintChecker thresholdTempToFinalFlow = null;
            // The nominal node is optional and is not null-checked in the constructor.
            if (this.TempNominalNode != null)
            {
                thresholdTempToFinalFlow = new ValueConstraintChecker(
                                                this.TempNominalNode,
                                                this.TempThresholdNode);
                // The constraint compares the nominal node (first value) with the threshold node
                // (second value) using Val1LowerEqualVal2 with 0.0.
                thresholdTempToFinalFlow.SetConstraint(
                            ValueConstraintChecker.Val1LowerEqualVal2(0.0),
                            Resources.ShutdownSettingsFinalFlowTempConflict);
                priorityChecker.Add(thresholdTempToFinalFlow);
            }

            ConstantValueConstraintChecker warnCondition = new ConstantValueConstraintChecker(TempThresholdNode);
            // For example, a threshold of 45 passes, while 55 raises the warning text at Warning
            // severity.
            warnCondition.SetConstraint(new ConstantValueConstraint(
                                            (double val) => (val <= TempThresholdWarningLimit)),
                                            m_TempThresholdWarningLimitText);
            warnCondition.Severity = ConstraintErrorSeverity.Warning;
            priorityChecker.Add(warnCondition);
        }

        private void CreateTasks()
        {
            // The task is filed under ColumnCompartment whatever category the device has.
            this.Tasks.Add(new TemperatureThresholdTask(this.TempThresholdNode), DeviceCategory.ColumnCompartment);
        }
    }
}
