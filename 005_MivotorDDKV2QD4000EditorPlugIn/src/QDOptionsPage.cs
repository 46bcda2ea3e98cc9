/*
 * A detector options page that keeps an autozero Yes/No choice, a cell On/Off setting and channel
 * selection in step with steps in the method being edited. Initialize subscribes to page events by
 * edit mode. In quantitation mode, entering the page reads the method into the controls and
 * leaving writes them back. In instrument-method mode, leaving writes the channel scripts.
 * Finishing the wizard writes autozero, cell control and a Wait on ReadyForAcq, but only while the
 * detector is selected. Autozero is a command step in the run stage, and cell control is a
 * property step in the first device-commands time step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.CommonPages.Channels;
using Mivotor.Chromeleon.Help;
using iiem = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.Helpers;

namespace Mivotor.DDK.V2.QD4000.EditorPlugIn
{
    public partial class QDOptionsPage : UserControl, IInitPage
    {
        /// <summary>
        /// Only the positions matter: InitAutozero and CommitAutozero treat index 0 as Yes and
        /// index 1 as No, so reordering this array inverts their logic.
        /// </summary>
        private static readonly string[] m_AutozeroChoices =
        {
            "Yes",
            "No"
        };

        /// <summary>
        /// Taken from the page component in Initialize; it stays null until Initialize runs.
        /// </summary>
        private ISymbol m_DeviceSymbol;
        private IEditMethod m_EditMethod;
        private IPage m_Page;
        private readonly IDetector m_Detector;
        /// <summary>
        /// Symbol-table name of the command that WriteWaitForAcqReadyCommand looks up and inserts.
        /// </summary>
        private static readonly String m_CommandWait = "Wait";

        /// <summary>
        /// The parameterless constructor leaves m_Detector unset and the autozero list without a
        /// data source.
        /// </summary>
        public QDOptionsPage()
        {
            InitializeComponent();
        }

        public QDOptionsPage(IDetector detector)
        {
            if (null == detector)
                throw new ArgumentNullException("detector");

            m_Detector = detector;

            InitializeComponent();

            // The data source is bound after InitializeComponent because the combo box is created
            // there.
            autozero.DataSource = m_AutozeroChoices;
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            (page as iiem.Extensions.IPageHelpSupport).TopicId = HelpTopicId.Ioc_IntroQD;

            m_Page = page;
            m_EditMethod = editMethod;
            m_DeviceSymbol = m_Page.Component.Symbol;

            // Only one mode-specific event is subscribed, and modes other than these two get
            // neither.
            switch (m_EditMethod.Mode)
            {
                case EditMode.QuantitationMethod:
                    {
                        m_Page.Component.PageEnterEvent += OnPageEnter;
                        break;
                    }
                case EditMode.InstrumentMethod:
                    {
                        m_Page.Component.WizardFinishEvent += OnWizardFinish;
                        break;
                    }
            }

            // Leave and validation handlers are attached in every mode.
            m_Page.Component.PageLeaveEvent += OnPageLeave;
            m_Page.Component.PageValidationEvent += OnPageValidation;

            // Sets the initial Yes/No selection from the device symbol or the method before the
            // page is first shown.
            InitAutozero();

            m_ChannelControl.InitializeChannels(m_Page, m_EditMethod);
            collectionRate.Controller.ShowHelpBubble = false;

            INumericProperty dataCollRate = m_Page.Component.Symbol.Children["Data_Collection_Rate"] as INumericProperty;

            // A read-only rate cannot be chosen from the list, so the box becomes free-text and
            // shows the current value instead.
            if (!dataCollRate.Writeable)
            {
                collectionRate.DropDownStyle = ComboBoxStyle.DropDown;
                collectionRate.Text = dataCollRate.Value.ToString();
            }

            m_Detector.SelectedChanged += OnDetectorSelectedChanged;
        }

        /// <summary>
        /// In instrument-method mode, autozero and cell control are not written here;
        /// OnWizardFinish writes them instead.
        /// </summary>
        private void OnPageLeave(object sender, PageLeaveArgs e)
        {
            if (m_EditMethod.Mode == EditMode.QuantitationMethod)
            {
                CommitAutozero();
                WriteCellControl();
            }
            else
            {
                m_ChannelControl.WriteScripts();
            }
        }

        private void OnPageEnter(object sender, PageEnterArgs e)
        {
            if (m_EditMethod.Mode == EditMode.QuantitationMethod)
            {
                InitAutozero();
                ReadCellControl();
            }
        }

        /// <summary>
        /// Nothing is written for an unselected detector. The Wait step is added only when the
        /// device has a numeric ReadyForAcq property.
        /// </summary>
        private void OnWizardFinish(object sender, EventArgs e)
        {
            if (m_Detector.Selected)
            {
                CommitAutozero();
                WriteCellControl();
                if (m_Page.Component.Symbol.Children["ReadyForAcq"] is INumericProperty)
                {
                    // Add a Wait command on ReadyForAcq to the Initialization Stage
                    WriteWaitForAcqReadyCommand();
                }
            }
        }

        /// <summary>
        /// A new Wait step is added only if the first device-commands time step has no Wait step
        /// for this device's ReadyForAcq path, so finishing the wizard again adds no duplicate.
        /// </summary>
        private void WriteWaitForAcqReadyCommand()
        {
            ITimeStep initStage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, true);

            if (DDKHelper.FindStepInStage(m_CommandWait, initStage, GetSymbolPath(SymbolName.ReadyForAcq)) == null)
            {
                try
                {
                    ICommand commandWait = m_EditMethod.SymbolTable.Child(m_CommandWait) as ICommand;
                    ICommandStep commandStep = m_Page.Component.CreateStep(commandWait) as ICommandStep;

                    string readyForAcqSymbolPath = m_Page.Component.Symbol.Child(SymbolName.ReadyForAcq).Path;
                    // The Wait command's first parameter becomes the ReadyForAcq path. For
                    // example, a device symbol path "QD" gives "QD.ReadyForAcq". The text is
                    // parsed with validation before the step is added.
                    commandStep.Parameters[0].ValueExpression.Parse(readyForAcqSymbolPath, ExpressionParseOptions.Validate);
                    initStage.SymbolSteps.Add(commandStep);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Validation fails only when channels exist, none is selected and the user declines to
        /// continue; the failure message is empty.
        /// </summary>
        private void OnPageValidation(object sender, PageValidationArgs e)
        {
            if ((m_ChannelControl.ChannelCount > 0) && m_ChannelControl.NoChannelSelected && !m_ChannelControl.UserWantContinue())
            {
                e.Fail("");
            }
        }

        /// <summary>
        /// In instrument-method mode, Yes means only that the device offers an Autozero command. In
        /// quantitation mode, Yes requires an Autozero step already in the run stage. Any other
        /// mode selects No. Errors are traced and rethrown.
        /// </summary>
        private void InitAutozero()
        {
            try
            {
                bool found = false;
                if (m_EditMethod.Mode == EditMode.InstrumentMethod)
                {
                    if (m_DeviceSymbol.Children[SymbolName.Autozero] is ICommand)
                        found = true;
                }
                else if (m_EditMethod.Mode == EditMode.QuantitationMethod && m_DeviceSymbol.Children[SymbolName.Autozero] != null)
                {
                    ITimeStep runStage = DDKHelper.PrepareRunStage(m_EditMethod);
                    if (null != (DDKHelper.FindStepInStage(m_DeviceSymbol.Children[SymbolName.Autozero].Path, runStage)))
                        found = true;
                }
                autozero.SelectedIndex = found ? 0 : 1; // "Yes" : "No"
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Makes the run stage match the combo box. No removes an existing Autozero step, and Yes
        /// adds one only when none exists, so repeated calls leave at most one step. A device
        /// without an Autozero child is left untouched.
        /// </summary>
        private void CommitAutozero()
        {
            try
            {
                if (m_DeviceSymbol.Children[SymbolName.Autozero] == null)
                    return;
                ITimeStep runStage = DDKHelper.PrepareRunStage(m_EditMethod);
                ISymbolStep step = DDKHelper.FindStepInStage(m_DeviceSymbol.Children[SymbolName.Autozero].Path, runStage);

                if (1 == autozero.SelectedIndex) // "No" - 1
                {
                    // remove step
                    if (null != step)
                        step.Remove();
                }
                else
                {
                    // insert step
                    if (step == null)
                    {
                        ICommand command = m_Page.Component.Symbol.Child(SymbolName.Autozero) as ICommand;
                        ICommandStep commandStep = m_Page.Component.CreateStep(command) as ICommandStep;
                        runStage.SymbolSteps.Add(commandStep);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This does nothing unless CellControl is a numeric property. Otherwise it writes "1" when
        /// On is checked and "0" when it is not, updating the existing step or creating one in the
        /// first device-commands time step.
        /// </summary>
        private void WriteCellControl()
        {
            INumericProperty writable = m_Page.Component.Symbol.Children[SymbolName.CellControl] as INumericProperty;

            if (writable != null)
            {
                ITimeStep initStage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, true);
                IPropertyStep cellControlStep = DDKHelper.FindStepInStage(GetSymbolPath(SymbolName.CellControl), initStage) as IPropertyStep;
                string cellControlStepValue = m_RadioButtonOn.Checked ? SymbolName.Cell_On : SymbolName.Cell_Off;

                if (null == cellControlStep)
                {
                    cellControlStep = m_Page.Component.CreateStep(writable) as IPropertyStep;
                    cellControlStep.SymbolValue.BindingValue = cellControlStepValue;
                    initStage.SymbolSteps.Add(cellControlStep);
                }
                else
                {
                    cellControlStep.SymbolValue.BindingValue = cellControlStepValue;
                }
                
                // Only the voltage editor component is enabled here; the other temperature
                // controls are left as they are.
                m_PropertyTextBoxVoltage.EditorComponent.Enabled = m_RadioButtonOn.Checked;
            }
        }

        /// <summary>
        /// Builds a child path from the device path. For example, "QD" and "CellControl" give
        /// "QD.CellControl".
        /// </summary>
        private string GetSymbolPath(string symbolName)
        {
            return m_Page.Component.Symbol.Path + "." + symbolName;
        }

        private void ReadCellControl()
        {
            // Unlike the writers, this passes false to GetFirstTimeStepOfStage.
            ITimeStep initStage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.DeviceCommands, false);
            IPropertyStep cellControlStep = DDKHelper.FindStepInStage(GetSymbolPath(SymbolName.CellControl), initStage) as IPropertyStep;

            // With no CellControl step, the radio buttons and the enabled state of the controls
            // keep their current values.
            if (null != cellControlStep)
            {
                // Only the exact value "1" selects On; any other bound value selects Off.
                if (cellControlStep.SymbolValue.BindingValue == SymbolName.Cell_On)
                {
                    m_RadioButtonOn.Checked = true;
                }
                else
                {
                    m_RadioButtonOff.Checked = true;
                }

                EnableTemperatureComponents(m_RadioButtonOn.Checked);
            }
        }

        /// <summary>
        /// This handler is attached only to the On button. It still runs for both transitions,
        /// because checking Off unchecks On. When the cell is On, empty voltage and temperature
        /// boxes are filled with the device's online values as "N1". For example, 12.345 shows as
        /// "12.3" in an en-US culture.
        /// </summary>
        private void OnCellSelectionChanged(object sender, EventArgs e)
        {
            EnableTemperatureComponents(m_RadioButtonOn.Checked);

            // If ON and Voltage and Temp Compensation is empty, use default values.
            if (m_RadioButtonOn.Checked)
            {
                if (m_PropertyTextBoxVoltage.Text == string.Empty)
                {
                    INumericProperty property = m_Page.Component.Symbol.Children[SymbolName.Voltage] as INumericProperty;
                    if (property != null)
                    {
                        m_PropertyTextBoxVoltage.Text = property.OnlineValue.Value.ToString("N1", CultureInfo.CurrentCulture);
                    }
                }

                if (m_PropertyTextBoxTemp.Text == string.Empty)
                {
                    INumericProperty tempProperty = m_Page.Component.Symbol.Children[SymbolName.TemperatureCompensation] as INumericProperty;
                    if (tempProperty != null)
                    {
                        m_PropertyTextBoxTemp.Text = tempProperty.OnlineValue.Value.ToString("N1", CultureInfo.CurrentCulture);
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables both editors, their range labels and their captions together.
        /// </summary>
        private void EnableTemperatureComponents(bool enalbe)
        {
            m_PropertyTextBoxVoltage.Enabled = enalbe;
            m_PropertyTextBoxTemp.Enabled = enalbe;
            m_PropertyRangeLabelTemp.Enabled = enalbe;
            m_PropertyRangeLabelVoltage.Enabled = enalbe;
            m_LabelTemp.Enabled = enalbe;
            m_LabelVoltage.Enabled = enalbe;
        }

        /// <summary>
        /// In instrument-method mode, deselecting the detector hides the page and tells the channel
        /// control that there is no detector. Selecting it reverses both.
        /// </summary>
        private void OnDetectorSelectedChanged(object sender, EventArgs e)
        {
            // This is needed so that the templates defaulting tool will not show the disabled detector option.
            if (m_Page.Component.EditMethod.Mode == EditMode.InstrumentMethod)
            {
                m_Page.Visible = m_Detector.Selected;
                m_ChannelControl.NoDetector = !m_Detector.Selected;
            }
        }
    }

    /// <summary>
    /// Child symbol names under the device symbol. Cell_On and Cell_Off are the binding values
    /// written to, and compared against, the CellControl step.
    /// </summary>
    internal static class SymbolName
    {
        // properties
        public const String CellControl = "CellControl";
        public const String Cell_On = "1";
        public const String Cell_Off = "0";
        public const String Data_Collection_Rate = "Data_Collection_Rate";

        // commands
        public const String Autozero = "Autozero";
        public const String Voltage = "Voltage";
        public const String TemperatureCompensation = "Temperature_Compensation";

        public const String ReadyForAcq = "ReadyForAcq";
    }     // internal static class SymbolName
}
