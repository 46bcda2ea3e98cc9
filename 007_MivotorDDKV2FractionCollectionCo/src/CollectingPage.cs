using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;
using PropertyStepCheckBox = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox;
using PropertyStepTextBox = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// The page displayed on the Instrument Method's <b>Fraction Collection</b> tab for the collecting pump settings.
    /// </summary>
    /// <remarks>
    /// Objects of this class encapsulate all user interaction and component behavior of the Fraction Collection component edit property page.
    /// </remarks>
    public partial class CollectingPage : FractionCollectionPageBase, IInitPage
    {
#pragma warning disable 649

        private IEditMethod m_EditMethod;
        private IPage m_Page;

        private readonly ISymbol m_DeviceSymbol;

        private PumpSelectorController m_PumpSelectionController;
        private IPumpDescription m_PumpDescription;
        private double? m_PumpFlow;
        private ISymbol m_TubePositonSymbol;
        private double? m_OriginalTubePositionValue;
        private bool m_FractionPooling;
        private bool m_InUpdateControls;
        private bool m_IsChangedByUserManually;
        private const double DetectorDelayTime = 0.04;        // minutes 
        /// <summary>
        /// The factor is 1000 × 10 / 600, about 16.67. Delay volume and delay time are converted
        /// with it in both directions, so any change to it shifts every estimated value on this
        /// page.
        /// </summary>
        private const double ConversionFactor = 1000.0 * 10.0 / 600.0; // flow rate is ml/min, while volume is uL
        private const string DelayVolume = "DelayVolume";


        /// <summary>
        /// Initializes an object of the <see cref="CollectingPage"/> class.
        /// </summary>
        /// <param name="deviceSymbol">The symbol of the Fraction Collection component for which the page object should be initialized.</param>
        /// <param name="context"></param>
        public CollectingPage(ISymbol deviceSymbol, FractionCollectionContext context)
            : base(context)
        {
            m_DeviceSymbol = deviceSymbol;

            context.FractionCollectionModeChanged += OnFractionCollectionModeChanged;

            InitializeComponent();
        }



        /// <summary>
        /// Initializes the page with the host's page object and the edited method: looks up the
        /// tube position symbol, binds the range labels and the pump selection, wires the property
        /// step controllers and subscribes to the page events.
        /// </summary>
        /// <param name="page">The page object the host made for this control.</param>
        /// <param name="editMethod">The edited method.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;
            Context.EditMethod = editMethod;
            Logic.Initialize(page.Component, editMethod);

            m_TubePositonSymbol = m_DeviceSymbol.Child("TubePosition");
            new PropertyRangeTextController(page.Component, m_RangeLabelTubeMaxVolume, m_DeviceSymbol.Child("TubeMaxVolume") as IProperty);
            new PropertyRangeTextController(page.Component, m_RangeLabelMaxTubesPerFraction, m_DeviceSymbol.Child("MaxTubesPerFraction") as IProperty);
            new PropertyRangeTextController(page.Component, m_RangeLabelTotalNumberInstalled, m_DeviceSymbol.Child("TotalNumberInstalled") as IProperty);
            InitPumpSelectionController();

            WireUpChangedEventFor(m_TextBoxTubeMaxVolume);
            WireUpChangedEventFor(m_TextBoxMaxTubesPerFraction);
            WireUpChangedEventFor(m_TextBoxTotalNumberInstalled);
            WireUpChangedEventFor(m_TextBoxTubeChangeDuration);
            WireUpChangedEventFor(m_TextBoxDelayTime);
            WireUpChangedEventFor(m_TextBoxDelayVolume);
            WireUpChangedEventFor(m_TubeWrappingCheckBox);

            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;
            m_Page.Component.PageValidationEvent += Component_PageValidationEvent;
            m_Page.Component.DeviceViewSessionLeaveEvent += Component_DeviceViewSessionLeaveEvent;

            UpdatePageEnabled(updateScript: false);
        }

        /// <summary>
        /// Gets or sets the delay mode.
        /// </summary>
        public DelayMode DelayMode
        { 
            get
            {
                return Context.DelayMode;
            } 
            set
            {
                Context.DelayMode = value;
            } 
        }

       /// <summary>
        /// Wires up the PropertyStepController.PropertyStepConnected and PropertyStepController.PropertyStepDisconnecting events
        /// for the controller of the specified property step text box.
        /// </summary>
        private void WireUpChangedEventFor(PropertyStepTextBox propertyStepTextBox)
        {
            WireUpChangedEventFor(propertyStepTextBox.Controller);
        }

        /// <summary>
        /// Wires up the PropertyStepController.PropertyStepConnected and PropertyStepController.PropertyStepDisconnecting events
        /// for the specified property step text controller.
        /// </summary>
        private void WireUpChangedEventFor(PropertyStepTextController propertyStepTextController)
        {
            propertyStepTextController.PropertyStepConnected += TextBoxController_PropertyStepConnected;
            propertyStepTextController.PropertyStepDisconnecting += TextBoxController_PropertyStepDisconnecting;
        }

        /// <summary>
        /// Wires up the PropertyStepController.PropertyStepConnected and PropertyStepController.PropertyStepDisconnecting events
        /// for the controller of the specified property step check box.
        /// </summary>
        private void WireUpChangedEventFor(PropertyStepCheckBox propertyStepCheckBox)
        {
            propertyStepCheckBox.Controller.PropertyStepConnected += CheckBoxController_PropertyStepConnected;
            propertyStepCheckBox.Controller.PropertyStepDisconnecting += CheckBoxController_PropertyStepDisconnecting;
        }

        /// <summary>
        /// Initializes the pump selection controller.
        /// </summary>
        private void InitPumpSelectionController()
        {
            var pumpDeviceSymbol = m_DeviceSymbol.Child("PumpDevice") as IStringProperty;
            m_PumpSelectionController = new PumpSelectorController(m_Page.Component, pumpDeviceSymbol, m_comboBoxPumpDevice, null, m_CheckBoxSyncWithPumpDummy);
            m_PumpSelectionController.SelectedPumpChanged += PumpSelectionController_SelectedPumpChanged;
        }

        /// <summary>
        /// Updates the page's controls to reflect the current values, etc.
        /// </summary>
        private void UpdateControls()
        {
            // The guard keeps the Checked assignments below from re-entering the radio button and
            // pooling check box handlers. Those handlers would otherwise rewrite the delay boxes
            // or mark the method modified.
            m_InUpdateControls = true;

            // Pooling can be turned on only when a tube position symbol exists.
            m_PerformFractionPoolingCheckBox.Enabled = m_TubePositonSymbol != null;
            m_PerformFractionPoolingCheckBox.Checked = m_FractionPooling;
           
            // In time mode, the simulated volume is visible next to the entered time. In volume
            // mode, the simulated time is visible next to the entered volume. Each radio button
            // and its range label follow the same condition.
            m_RadioButtonDelayTime.Checked=m_RangeLabelDelayTime.Enabled= m_TextBoxDelayVolumeSimulation.Visible= (DelayMode == DelayMode.Time);
            m_RadioButtonDelayVolume.Checked = m_RangeLabelDelayVolume.Enabled = m_TextBoxDelayTimeSimulation.Visible =(DelayMode == DelayMode.Volume);

            m_InUpdateControls = false;
        }

        /// <summary>
        /// Allows the given property step's symbol value to be a null value.
        /// </summary>
        private void AllowNullValue(PropertyStepTextBox propertyStepTextBox)
        {
            var symbolValue = propertyStepTextBox.Controller.SymbolValue as INumericSymbolValue;
            if (symbolValue != null)
            {
                symbolValue.AllowNullValue = true;
                
                //Initialize TextBox with BindingValue
                if (m_EditMethod.Mode == EditMode.UserDefined && string.IsNullOrEmpty(symbolValue.BindingValue))
                {
                    var controllerBindingValue = symbolValue.BindingValue;
                    symbolValue.BindingValue = controllerBindingValue;
                }
            }
        }

        /// <summary>
        /// Updates the simulated delay value based on the delay time/volume value and the selected radio button.
        /// </summary>
        private void UpdateDelayTimeOrVolumeSimulation()
        {
            var delayTimeValue = Logic.NumericPropertyValue("DelayTime");
            var delayVolumeValue = Logic.NumericPropertyValue(DelayVolume);
            if (DelayMode == DelayMode.Time)
            {
                // The displayed volume is only a preview and is not written to the method. It is
                // formatted with the delay volume symbol's own data type so it matches the delay
                // volume box.
                delayVolumeValue = FractionCollectionLogic.SafelyConvertToVolume(delayTimeValue, m_PumpFlow);
                if (delayVolumeValue.HasValue)
                {
                    var delayVolumeSymbol = m_TextBoxDelayVolume.Controller.SymbolValue as INumericSymbolValue;
                    var delayVolumeProperty = delayVolumeSymbol.Symbol as INumericProperty;
                    m_TextBoxDelayVolumeSimulation.Text = delayVolumeProperty.DataType.ToString(delayVolumeValue.Value, FormatInfo.DefaultFormat);
                }
                else
                {
                    m_TextBoxDelayVolumeSimulation.Text = string.Empty;
                }
            }
            else if (DelayMode == DelayMode.Volume)
            {
                // The displayed time is only a preview and is not written to the method. It is
                // cleared when the conversion yields no value.
                delayTimeValue = FractionCollectionLogic.SafelyConvertToTime(delayVolumeValue, m_PumpFlow);
                if (delayTimeValue.HasValue)
                {
                    var delayTimeSymbol = m_TextBoxDelayTime.Controller.SymbolValue as INumericSymbolValue;
                    var delayTimeProperty = delayTimeSymbol.Symbol as INumericProperty;
                    m_TextBoxDelayTimeSimulation.Text = delayTimeProperty.DataType.ToString(delayTimeValue.Value, FormatInfo.DefaultFormat);
                }
                else
                {
                    m_TextBoxDelayTimeSimulation.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the property steps with the specified symbol belongs to the device symbol.
        /// </summary>
        private List<ISymbolStep> GetPropertySteps(ISymbol deviceSymbol, string symbolName)
        {
            var symbolSteps = new List<ISymbolStep>();

            foreach (var stage in m_EditMethod.Stages)
            {
                foreach (var timeStep in stage.TimeSteps)
                {
                    foreach (var symbolStep in timeStep.SymbolSteps)
                    {
                        // A step matches by parent reference and symbol name across every stage
                        // and time step, so one call may return several steps.
                        if (symbolStep.Symbol.Parent == deviceSymbol && symbolStep.Symbol.Name == symbolName)
                        {
                            symbolSteps.Add(symbolStep);
                        }
                    }
                }
            }

            return symbolSteps;
        }

        /// <summary>
        /// Evaluates the current value of the selected tube position symbol.
        /// </summary>
        /// <returns>nullable double. The evaluated value of the tube position.</returns>
        private double? EvaluateTubePositionValue()
        {
            return FractionCollectionLogic.NumericPropertyValue(m_EditMethod, m_TubePositonSymbol);
        }

        /// <summary>
        /// Sets the initial value on the tube position.
        /// </summary>
        /// <param name="symbol">INumericProperty. The tube position symbol.</param>
        /// <param name="tubePositionValue">nullable double. The tube position value.</param>
        private void SetInitialPropertyStepValue(ISymbol symbol, double? tubePositionValue)
        {
            // The initial value lives in the DoNotUse stage at MethodTime.Initial.
            // DeleteInitialPropertyStep looks for the step in the same place.
            Logic.SetNumericPropertyValue(symbol, SeparationMethodStage.DeviceCommands, MethodTime.Initial, tubePositionValue);
        }

        /// <summary>
        /// Deletes the property step if symbol has one.
        /// </summary>
        /// <param name="symbol">ISymbol. The symbol.</param>
        private void DeleteInitialPropertyStep(ISymbol symbol)
        {
            if (symbol == null)
            {
                return;
            }

            // This assumes the DoNotUse stage has at least one time step; First() throws
            // otherwise. Only the first time step is searched.
            var initialStep = m_EditMethod.Stages.GetStage(SeparationMethodStage.DeviceCommands, true)
                .TimeSteps.First().SymbolSteps.FirstOrDefault(
                    delegate(ISymbolStep step)
                    {
                        return step.Symbol == symbol;
                    }
                    );

            if (initialStep != null)
            {
                initialStep.Remove();
            }
        }

        /// <summary>
        /// Updates the OffsetVolume and OffsetTime property steps of the detection channels.
        /// </summary>
        private void UpdateDetectionChannelOffsetPropertySteps()
        {
            // Offset steps on detection channels are converted only in ByPeak mode. In other
            // modes, existing OffsetTime or OffsetVolume steps are left untouched.
            if (Context.FractionCollectionMode != FractionCollectionMode.ByPeak) return;

            foreach (var detectionChannelSymbol in Logic.GetDetectionChannelSymbols())
            {
                // Get the detection channel symbol and properties
                var allOffsetVolumeSteps = GetPropertySteps(detectionChannelSymbol, "OffsetVolume");
                var allOffsetTimeSteps = GetPropertySteps(detectionChannelSymbol, "OffsetTime");

                // Update the offset values.
                if (DelayMode == DelayMode.Time)
                {
                    var offsetTimeSymbol = detectionChannelSymbol.Child("OffsetTime");

                    // GetPropertySteps returns a new list, so removing steps inside this loop does
                    // not change the collection being enumerated.
                    foreach (var offsetVolumePropertyStep in allOffsetVolumeSteps.OfType<IPropertyStep>())
                    {
                        // Copy the volume value
                        var offsetTimeValue =
                            FractionCollectionLogic.SafelyConvertToTime(offsetVolumePropertyStep.ValueExpression.ValueAsConstantDouble, m_PumpFlow);
                        var offsetVolumeTimeStep = offsetVolumePropertyStep.TimeStep;

                        // Find corresponding time step.
                        var offsetTimePropertyStep = offsetVolumeTimeStep.SymbolSteps.FirstOrDefault(
                           symbolStep => symbolStep.Symbol.Parent == offsetVolumePropertyStep.Symbol.Parent && symbolStep.Symbol.Name == "OffsetTime")
                           as IPropertyStep;

                        // Create property step if needed.
                        if (offsetTimePropertyStep == null)
                        {
                            // A new step takes the converted value, or 0 when the conversion
                            // yields no value. If the time step already holds an offset in the
                            // target unit, that value is kept and the converted one is discarded.
                            offsetTimePropertyStep = m_Page.Component.CreateStep(offsetTimeSymbol) as IPropertyStep;
                            offsetVolumeTimeStep.SymbolSteps.Add(offsetTimePropertyStep);

                            // Set value only for created new step, otherwise Method becomes dirty.
                            offsetTimePropertyStep.ValueExpression.ValueAsConstantDouble = offsetTimeValue.GetValueOrDefault();
                        }

                        // Remove old step
                        offsetVolumePropertyStep.Remove();
                    }
                }
                else if (DelayMode == DelayMode.Volume)
                {
                    var offsetVolumeSymbol = detectionChannelSymbol.Child("OffsetVolume");

                    foreach (var offsetTimePropertyStep in allOffsetTimeSteps.OfType<IPropertyStep>())
                    {
                        // Copy the time value
                        var offsetVolumeValue =
                            FractionCollectionLogic.SafelyConvertToVolume(offsetTimePropertyStep.ValueExpression.ValueAsConstantDouble, m_PumpFlow);
                        var offsetTimeTimeStep = offsetTimePropertyStep.TimeStep;

                        // Find corresponding time step.
                        var offsetVolumePropertyStep = offsetTimeTimeStep.SymbolSteps.FirstOrDefault(
                           symbolStep => symbolStep.Symbol.Parent == offsetTimePropertyStep.Symbol.Parent && symbolStep.Symbol.Name == "OffsetVolume")
                           as IPropertyStep;

                        // Create property step if needed.
                        if (offsetVolumePropertyStep == null)
                        {
                            offsetVolumePropertyStep = m_Page.Component.CreateStep(offsetVolumeSymbol) as IPropertyStep;
                            offsetTimeTimeStep.SymbolSteps.Add(offsetVolumePropertyStep);

                            // Set value only for created new step, otherwise Method becomes dirty.
                            offsetVolumePropertyStep.ValueExpression.ValueAsConstantDouble = offsetVolumeValue.GetValueOrDefault();
                        }

                        // Remove old step
                        offsetTimePropertyStep.Remove();
                    }
                }
            }
        }


        /// <summary>
        /// Updates the delay time and (automatically) the delay volume.
        /// </summary>
        private void UpdateDelayTimeAndVolumeAutomatically()
        {
            // Once the user has typed into a delay box or clicked a delay radio button, the
            // estimate is skipped for the rest of this page's life. Nothing in this class resets
            // the flag.
            if (m_IsChangedByUserManually) return;

            // Check the conditions.
            if (m_EditMethod.Mode != EditMode.UserDefined || !Logic.IsUseCustomizedSecureDelayTime()) return;

            var pumpFlow = Logic.GetPumpDeviceFlow();
            if (!FractionCollectionLogic.IsSpecified(pumpFlow)) return;

            var delayVolumeTubing = Logic.GetDelayVolumeTubing();
            if (!delayVolumeTubing.HasValue) return;

            // Estimate the delay volume from the specified values (pump flow and delay volume tubing).
            string channelName = Logic.GetAppropriateChannelName(Context.SelectedChannelName);
            var detectorResponseTime = Logic.GetDetectorResponseTime(channelName);
            // A missing detector response time counts as 0, so only the fixed 0.04 detector delay
            // is subtracted.
            double detResponseTime = detectorResponseTime.HasValue ? detectorResponseTime.Value : 0;
            // Example: tubing volume 100, no detector response time (0), flow 1.0 gives 100 − (0 +
            // 0.04) × 1.0 × 16.67 = 100 − 0.67 = 99.33. The result can be negative when the tubing
            // volume is small or the flow is high.
            double autoCalculatedDelayVolume =
                    delayVolumeTubing.Value - (detResponseTime + DetectorDelayTime) * pumpFlow.Value * ConversionFactor;

            var delayVolumeProperty = m_DeviceSymbol.Child(DelayVolume) as INumericProperty;
            m_TextBoxDelayVolumeSimulation.Text = 
                delayVolumeProperty.DataType.ToString(autoCalculatedDelayVolume, FormatInfo.DefaultFormat);

            // Show a warning message if the auto-calculation fails, otherwise update the delay time.
            if (autoCalculatedDelayVolume < 0)
            {
                // Display a hint and reset to defaul delay time, if the delay time tubing length is not in range.
                if (Logic.IsDelayVolumeDeterminationError(delayVolumeTubing.Value))
                {
                    MessageBox.Show(this, Resources.DelayVolumeDeterminationError,  Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this, Resources.InappropriateSettingForAutoFilledDelayVolume, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }


                // When the estimate is negative, the entered delay time is shown as the simulated
                // time, and the page keeps its delay mode and boxes: no negative volume is written.
                if (!string.IsNullOrEmpty(m_TextBoxDelayTime.Text))
                {
                    m_TextBoxDelayTimeSimulation.Text = m_TextBoxDelayTime.Text;
                }
                return;
            }
            else
            {
                // This is the inverse of the volume estimate. Example: 99.33 / 1.0 / 16.67 is
                // about 5.96. It is reached only when the volume is zero or positive and the flow
                // passed the IsSpecified check.
                double autoCalculatedDelayTime = autoCalculatedDelayVolume / pumpFlow.Value / ConversionFactor;
                var delayTimeSymbol = m_TextBoxDelayTime.Controller.SymbolValue as INumericSymbolValue;
                var delayTimeProperty = delayTimeSymbol.Symbol as INumericProperty;
                m_TextBoxDelayTimeSimulation.Text = delayTimeProperty.DataType.ToString(autoCalculatedDelayTime, FormatInfo.DefaultFormat);
            }

            // Checking the volume radio button runs RadioButtonDelayVolume_CheckedChanged. That
            // handler switches DelayMode and copies the simulated volume into the delay volume
            // box. When the button is already checked, the handler would do nothing, so the copy
            // is done here directly.
            if (!m_RadioButtonDelayVolume.Checked)
            {
                m_RadioButtonDelayVolume.Checked = true;
            }
            else
            {
                m_TextBoxDelayVolume.Text = m_TextBoxDelayVolumeSimulation.Text;
            }
        }

        /// <summary>
        /// Depending on whether the fraction collection mode is set to <see cref="FractionCollectionMode.Always"/> or not,
        /// this page is either disabled (<see cref="FractionCollectionMode.Off"/>) or 
        /// enabled (<see cref="FractionCollectionMode.Always"/> and <see cref="FractionCollectionMode.ByPeak"/>).
        /// </summary>
        /// <param name="updateScript">Specifies whether the script is to be updated with the current value.</param>
        private void UpdatePageEnabled(bool updateScript)
        {
            var enabled = false;
            if (Context != null)
                enabled = Context.FractionCollectionMode != FractionCollectionMode.Off;

            m_Page.Enabled = enabled;

            // Only mode changes push the enabled state to the component. Callers that pass false
            // change the page's enabled state alone.
            if (updateScript)
            {
                m_Page.Component.Enabled = m_Page.Enabled;
            }
        }

        /// <summary>
        /// Handles the Component.PageEnter event.
        /// </summary>
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            GetPreviewLayoutFromContext();
            m_PumpDescription = m_PumpSelectionController.GetSelectedPump();
            Context.PumpDescription = m_PumpDescription;
            m_PumpFlow = Logic.GetPumpDeviceFlow(m_PumpDescription);
            m_OriginalTubePositionValue = EvaluateTubePositionValue();
            // Fraction pooling counts as on exactly when the method already holds an initial tube
            // position value.
            m_FractionPooling = m_OriginalTubePositionValue != null;
            DelayMode = Logic.EvaluateDelayMode();

            AllowNullValue(m_TextBoxDelayTime);
            AllowNullValue(m_TextBoxDelayVolume);

            // Order matters. The pump flow must be read first because the simulation uses it.
            // UpdateControls must run before the automatic estimate, because that estimate may
            // toggle the radio button and relies on the controls already matching DelayMode.
            UpdateDelayTimeOrVolumeSimulation();
            UpdateControls();
            StartSimulation();
            UpdateDelayTimeAndVolumeAutomatically();
        }

        /// <summary>
        /// Handles the Component.PageValidation event.
        /// </summary>
        private void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            // This mirrors the check in RadioButtonDelayVolume_CheckedChanged. A method left in
            // volume mode fails validation while the pump flow is unknown.
            if (m_EditMethod.Mode == EditMode.UserDefined && DelayMode == DelayMode.Volume && // DelayMode.Volume implies need to compute delay volume from pump delay time
                // If also in Chromeleon simulation mode and no pump flow is known, cannot compute delay volume.
                !FractionCollectionLogic.IsSpecified(m_PumpFlow))
            {
                e.Fail(Resources.Cant_use_delay_volume_as_pump_flow_is_unknown, m_TextBoxDelayVolume);
            }
        }

        /// <summary>
        /// Handles the Component.PageLeave event.
        /// </summary>
        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            CancelSimulation();
            SetPreviewLayoutToContext();

            // Set or remove the initial Tube Position value.
            if (m_FractionPooling)
            {
                // Calculate default tube position.
                var defaultTubePositionValue = m_OriginalTubePositionValue ?? 1.0;
                SetInitialPropertyStepValue(m_TubePositonSymbol, defaultTubePositionValue);
            }
            else
            {
                // The initial step is deleted only if one existed on entry. This avoids touching
                // the method when pooling was never on.
                if (m_TubePositonSymbol != null && m_OriginalTubePositionValue != null)
                {
                    // Remove positon value if fraction pooling was switched off
                    DeleteInitialPropertyStep(m_TubePositonSymbol);
                }
            }
        }

        /// <summary>
        /// Handles the Component.DeviceInstanceViewSessionLeaveEvent event.
        /// </summary>
        private void Component_DeviceViewSessionLeaveEvent(object sender, SessionEventArgs e)
        {
            // The detector response time is stored or removed only when the customized secure
            // delay time is in use.
            if (!Logic.IsUseCustomizedSecureDelayTime())
            {
                return;
            }

            var symbolFcDetResponseTime = m_DeviceSymbol.Child("DetectorResponseTime");

            if (Context.FractionCollectionMode == FractionCollectionMode.Off)
            {
                // With collection switched off, the stored response time is removed instead of
                // being recomputed.
                DeleteInitialPropertyStep(symbolFcDetResponseTime);
                return;
            }
            
            // Collect related info.
            string channelName = Logic.GetAppropriateChannelName(Context.SelectedChannelName);

            // Set the related parameters.
            Logic.SetFcDetectorResponseTime(channelName, symbolFcDetResponseTime);
        }

        ///<summary>
        /// Called on FractionCollectionModeChanged event raised by
        /// the fraction collection Device Editor
        ///</summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event arguments</param>
        void OnFractionCollectionModeChanged(object sender, EventArgs e)
        {
            UpdatePageEnabled(updateScript: true);
        }

        /// <summary>
        /// Handles the PumpSelectionController.SelectedPumpChanged event.
        /// </summary>
        private void PumpSelectionController_SelectedPumpChanged(object sender, EventArgs e)
        {
            m_PumpDescription = m_PumpSelectionController.GetSelectedPump();
            // Flow, simulation and post-run checks are redone only when the selected pump actually
            // differs from the one stored in the context.
            if (Context.PumpDescription != m_PumpDescription)
            {
                Context.PumpDescription = m_PumpDescription;
                m_PumpFlow = Logic.GetPumpDeviceFlow(m_PumpDescription);
                UpdateDelayTimeOrVolumeSimulation();
                Logic.CheckPostRunFcProperty();
                StartSimulation();
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the _SeparationMethodPropertyStepTextBox.Controller.SymbolValue and DelayVolume symbolvalue
        /// </summary>
        private void OnSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null argument is treated as a full refresh. Otherwise only BindingValue changes
            // are handled.
            if (e != null && e.PropertyName != "BindingValue")
            {
                return;
            }

            var symbolValue = sender as INumericSymbolValue;
            // Everytime the DelayTime or DelayVolume setting is changed, update the simulated delay time/volume and the detection channel offset property steps.
            if (symbolValue.Symbol.Name == "DelayTime" || symbolValue.Symbol.Name == DelayVolume)
            {
                // A cleared delay box gives a null value. In that case the simulation text keeps
                // its previous content instead of being recomputed.
                if (symbolValue.Value != null)
                {
                    UpdateDelayTimeOrVolumeSimulation();
                    Logic.CheckPostRunFcProperty();
                }
            }

            StartSimulation();
        }

        /// <summary>
        /// Handles the CheckedChanged event of the RadioButtonDelayTime radio button.
        /// </summary>
        private void RadioButtonDelayTime_CheckedChanged(object sender, EventArgs e)
        {
            if (m_InUpdateControls) return;

            if (m_RadioButtonDelayTime.Checked && DelayMode != DelayMode.Time)
            {
                DelayMode = DelayMode.Time;
                UpdateControls();

                // When no simulated time is available, the delay time box is filled with 5.0 so
                // the time mode never starts empty.
                String tempBindingvalue = string.IsNullOrEmpty(m_TextBoxDelayTimeSimulation.Text)
                                               ? "5.0"
                                               : m_TextBoxDelayTimeSimulation.Text;

                m_TextBoxDelayTime.Text = tempBindingvalue;
                // Only the active mode's box keeps a value. The other is cleared, which
                // AllowNullValue permits.
                m_TextBoxDelayVolume.Text = string.Empty;

                // Since one is time or one is volume mode, seel the conversion factor as how to calculate offset time or offset volume property steps are effected
                UpdateDetectionChannelOffsetPropertySteps();
                IsChangedByUserManually(sender);
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the RadioButtonDelayVolume radio button.
        /// </summary>
        private void RadioButtonDelayVolume_CheckedChanged(object sender, EventArgs e)
        {
            if (m_InUpdateControls) return;

            if (m_RadioButtonDelayVolume.Checked && DelayMode != DelayMode.Volume)
            {
                // Volume mode is refused only when both the pump flow and a simulated volume are
                // missing. A previously computed volume is enough to switch.
                if (!FractionCollectionLogic.IsSpecified(m_PumpFlow) && string.IsNullOrEmpty(m_TextBoxDelayVolumeSimulation.Text))
                {
                    MessageBox.Show(this, Resources.Cant_use_delay_volume_as_pump_flow_is_unknown, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    // DelayMode is still Time here, so the time radio button handler only
                    // re-checks the button and changes no values.
                    m_RadioButtonDelayTime.Checked = true;
                    return;
                }

                DelayMode = DelayMode.Volume;
                UpdateControls();
                // The derived volume becomes the entered value. An empty simulation text leaves
                // the delay volume box empty.
                m_TextBoxDelayVolume.Text = m_TextBoxDelayVolumeSimulation.Text;
                m_TextBoxDelayTime.Text = string.Empty;

                // Since one is time or one is volume mode, seel the conversion factor as how to calculate offset time or offset volume property steps are effected
                UpdateDetectionChannelOffsetPropertySteps();
                IsChangedByUserManually(sender);
            }
        }

        /// <summary>
        /// Handles the Controller.PropertyStepConnected event (of _PropertyStepController).
        /// </summary>
        private void TextBoxController_PropertyStepConnected(object sender, EventArgs e)
        {
            var symbolValue = (sender as PropertyStepTextController).SymbolValue;
            symbolValue.PropertyChanged += OnSettingChanged;
        }

        /// <summary>
        /// Handles the Controller.PropertyStepDisconnecting event (of _PropertyStepController).
        /// </summary>
        private void TextBoxController_PropertyStepDisconnecting(object sender, EventArgs e)
        {
            var symbolValue = (sender as PropertyStepTextController).SymbolValue;
            symbolValue.PropertyChanged -= OnSettingChanged;
        }

        /// <summary>
        /// Handles the Controller.PropertyStepConnected event (of _PropertyStepCheckBoxController).
        /// </summary>
        private void CheckBoxController_PropertyStepConnected(object sender, EventArgs e)
        {
            var symbolValue = (sender as PropertyStepCheckBoxController).SymbolValue;
            symbolValue.PropertyChanged += OnSettingChanged;
        }

        /// <summary>
        /// Handles the Controller.PropertyStepDisconnecting event (of _PropertyStepCheckBoxController).
        /// </summary>
        private void CheckBoxController_PropertyStepDisconnecting(object sender, EventArgs e)
        {
            var symbolValue = (sender as PropertyStepCheckBoxController).SymbolValue;
            symbolValue.PropertyChanged -= OnSettingChanged;
        }

        /// <summary>
        /// Handles the CheckedChanged event of the m_PerformFractionPoolingCheckBox check box.
        /// </summary>
        private void PerformFractionPoolingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_InUpdateControls) return;

            // The pooling check box is not bound to a property step, so the method is marked
            // modified by hand. The tube position itself is written only on page leave.
            m_FractionPooling = m_PerformFractionPoolingCheckBox.Checked;
            m_EditMethod.SetModified();
        }
        /// <summary>
        /// Handles the TextChanged event for auto-validation.
        /// </summary>
        private void TextBoxDelayTimeOrVolume_TextChanged(object sender, EventArgs e)
        {
            IsChangedByUserManually(sender);
        }

        /// <summary>
        /// Check wether delay time or volume textboxes are changed by users manually.
        /// </summary>
        private void IsChangedByUserManually(object sender)
        {
            var textbox = sender as System.Windows.Forms.Control;

            // Focus separates user input from programmatic Text or Checked changes. Assignments
            // made by this page, such as copying the simulated value into a delay box, do not set
            // the flag as long as that control lacks focus.
            if (textbox != null && textbox.Focused)
            {
                m_IsChangedByUserManually = true;
            }
        }

    }
}
